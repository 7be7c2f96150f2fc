/*
 * Holds an existing pipe for comparison with its directions, distance and serial number; the
 * constructor sets verticalDirection to a zero vector, distance and serialNumber to zero,
 * pipeDirection to null.
 */
using WELROREN.Command.FormCmd;
using JalleNia.CloudFamily.Utils;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.DB;

namespace WELROREN.Command.LJLogic
{
    public class ExistingPipeStruct
    {
        //已存在要比较的管道
        public Pipe pipe;
        //已存创建管道向方向
        public XYZ verticalDirection;

        public double distance;

        public XYZ pipeDirection;

        public int serialNumber;

        public ExistingPipeStruct()
        {
            verticalDirection = new XYZ();
            distance = 0;
            serialNumber = 0;
            pipeDirection = null;
        }
    }
}
