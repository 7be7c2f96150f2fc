/*
 * Holds the data that links one terminal to a duct: the duct, the terminal's duct connector, its
 * location point and three derived points used to draw the link. It only stores values. Callers
 * fill the properties, and the constructor starts the connector and every point as null, with the
 * position type at -1.
 */
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public class ConnVerticalTerminal
    {
        /// <summary>
        /// 枚举
        /// </summary>
        protected int positionType;
        /// <summary>
        /// 相连风管
        /// </summary>
        public Duct ConnDuct { get ; set ; }
        /// <summary>
        /// 位置类型：-1为Other,1为StartNode,2为EndNode
        /// </summary>
        public int PositionType { get => positionType; set => positionType = value; }
        /// <summary>
        /// 终端的风管连接件
        /// </summary>
        public Connector Connector { get ; set ; }
        /// <summary>
        /// 终端的定位点
        /// </summary>
        public XYZ LocationPoint { get ; set ; }
        /// <summary>
        /// 连接线在主风管上的点坐标
        /// </summary>
        public XYZ PointOnDuct { get ; set ; }
        /// <summary>
        /// 终端连接件面上的点
        /// </summary>
        public XYZ PointOnFace { get; set; }
        /// <summary>
        /// 终端连接件的坐标点连线点
        /// </summary>
        public XYZ TerminalLinePoint { get; set; }
        /// <summary>
        /// A new instance therefore reads as not yet located. Callers must set the points before
        /// reading them, since none is computed here.
        /// </summary>
        public ConnVerticalTerminal()
        {
            positionType = -1;
            Connector = null;
            LocationPoint = null;
            PointOnDuct = null;
            PointOnFace = null;
            TerminalLinePoint = null;
        }
    }
}
