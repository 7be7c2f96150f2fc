/*
 * Holds a pipe, its system type, pipe type, diameter, level offset and centre offset as public
 * fields; the empty constructor leaves references null and numbers zero.
 */
using Autodesk.Revit.DB.Plumbing;
using System.Runtime.CompilerServices;


namespace WELROREN.Command.LJLogic
{
    public class DrawPipeStruct
    {
        //管道
        public Pipe Pipe;
        //管道系统配置
        public PipingSystemType pipingSystem;
        //管道类型
        public PipeType pipeType;//管道类型 
        //管径
        public double pipeDiameter;
        //标高偏移值
        public double levelOffSet;
        //中心偏移值 
        public double offSet;
        // 构造函数配置数据
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DrawPipeStruct()
        {
        }
    }
}
