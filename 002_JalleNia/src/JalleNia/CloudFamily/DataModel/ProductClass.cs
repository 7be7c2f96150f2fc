namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 数据库中风管管件表模型
    /// </summary>
    public class Fitting
    {
        /*Public Properties */

        /// <summary>
        /// 弯头
        /// </summary>
        public string Elbow { get; set; }

        /// <summary>
        /// 三通
        /// </summary>
        public string Tee { get; set; }

        /// <summary>
        /// 交叉头
        /// </summary>
        public string Cross { get; set; }

        /// <summary>
        /// 分支接头
        /// </summary>
        public string TakeOff { get; set; }

        /// <summary>
        /// 变径管
        /// </summary>
        public string Transition { get; set; }

        /// <summary>
        /// 调节阀
        /// </summary>
        public string TYDF { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Fitting()
        {/*相关字段的初始化*/
            // All names start as empty strings rather than null, so a new Fitting can be read or
            // compared without null checks.
            Elbow = "";
            Tee = "";
            Cross = "";
            TakeOff = "";
            Transition = "";
            TYDF = "";
        }
    }

    /// <summary>
    /// 包括矩形管件和圆风管件的模型类
    /// </summary>
    public class DuctFittingSet
    {
        /// <summary>
        /// 矩形风管管件
        /// </summary>
        public Fitting RectFitting { get; set; }
        
        /// <summary>
        /// 圆形风管管件
        /// </summary>
        public Fitting RoundFitting { get; set; }
        
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public DuctFittingSet()
        {/*相关字段的初始化*/
            // Both fitting sets are created here, so a new instance never has a null RectFitting
            // or RoundFitting, and callers can set fitting names without creating them first.
            RectFitting=new Fitting();
            RoundFitting=new Fitting();
        }

    }
}
