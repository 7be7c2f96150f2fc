using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 风机相关参数
    /// </summary>
    public class FanCoilParameter
    {
        /// <summary>
        /// 构件（如风管、管道等ElementId）
        /// </summary>
        public Autodesk.Revit.DB.ElementId ElementId { get; set; }

        /// <summary>
        /// 连接点
        /// </summary>
        public Autodesk.Revit.DB.XYZ ConnPoint { get; set; }

        /// <summary>
        /// 连接件（如风管、管道或风机的连接件）
        /// </summary>
        public Autodesk.Revit.DB.Connector Connector { get; set; }

        /// <summary>
        /// 延长点
        /// </summary>
        public Autodesk.Revit.DB.XYZ ExtendPoint { get; set; }

        /// <summary>
        /// 拐点
        /// </summary>
        public Autodesk.Revit.DB.XYZ TurnPoint { get; set; }

        /// <summary>
        /// 风机到风管管段的位置关系（-2： 风机右侧， -1： 风机在风管中心线上， 1： 风机左侧，以面向风机排风面为基准）
        /// </summary>
        public int IndexOfPipe { get; set; }

        /// <summary>
        /// 排风方向与竖直方向的关系（1： 与竖直方向一致， 2：与竖直方向相反， 3： 与水平方向一致， 4： 与水平方向相反)
        /// </summary>
        public int ReDirection { get; set; }

        /// <summary>
        /// 风机与对应风管连接件间位置关系（1： 在左侧， 2： 在正对面， 3： 在右侧， 4： 在中间)
        /// </summary>
        public int PositionFlag { get; set; }

        /// <summary>
        ///标识用户是否开启了“自动匹配”按钮  （ 如果为真，就说明点击了自动匹配按钮，则插入的风机族的批量修改的方式为自动（以毛截为参考），否则为手动） 
        ///注意：启用“自动匹配”按钮时，必须在一个风管管段上放置风机，以便于从风管连接件处获得风机连接件的偏移距离，才能自动调整风机的排风方向，否则
        ///系统将按照预设的偏移数值，进行调整风机的排风方向。
        /// </summary>
        public int IndexOfElement { get; set; }

        /// <summary>
        /// 风机连接件到风管管端的距离
        /// </summary>
        public double DistanceOfEnd { get; set; }

        /// <summary>
        /// 风管中心线与风机前视图的相交点
        /// </summary>
        public Autodesk.Revit.DB.XYZ PointOnPipe { get; set; }

        /// <summary>
        /// 风管中心线与风机前视图的相交点在风管表面的正交投影点
        /// </summary>
        public Autodesk.Revit.DB.XYZ PointOnFace { get; set; }

        /// <summary>
        /// 风管转弯点在其中心线上的投影点
        /// </summary>
        public Autodesk.Revit.DB.XYZ TurnPointOnPipe { get; set; }

        /// <summary>
        /// 风管转弯点在其管道上的正交投影点
        /// </summary>
        public Autodesk.Revit.DB.XYZ TurnPointOnFace { get; set; }

        /// <summary>
        /// 水平面参考（注意：该方向水平垂直于风机的排风方向，该向量为PointOnFace与TurnPointOnFace之间的向量在水平面的投影向量）
        /// </summary>
        public Autodesk.Revit.DB.XYZ HorizontalVector { get; set; }

        /// <summary>
        /// 竖直面参考（注意：该方向平行于排风方向，该向量为PointOnFace与TurnPointOnFace之间的向量在竖直方向的投影向量）
        /// </summary>
        public Autodesk.Revit.DB.XYZ VerticalVector { get; set; }
    }
}
