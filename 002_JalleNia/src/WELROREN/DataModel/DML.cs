/*
 * Plain data containers with no behavior. One is a wrapper holding an integer code, a message and
 * a list of category nodes, and another is the category node itself. One records equipment
 * placement values, one carries twelve double properties, and the last holds a single Revit
 * element.
 */
using System.Collections.Generic;

namespace WELROREN.DataModel
{
    public class TvNodes 
    {
        public int code { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Left null until assigned, since no initializer creates an empty list.
        /// </summary>
        public List<TvNode> data { get; set; }
    }

    public class TvNode
    {

        public int id { get; set; }
        public int parentId { get; set; }
        public string categoryName { get; set; }
        public string categoryCode { get; set; }
        public int seq { get; set; }
        public string createUser { get; set; }
        /// <summary>
        /// Times are kept as raw strings, so no parsing or format check happens here.
        /// </summary>
        public string createTime { get; set; }
        public string updateTime { get; set; }
        public string updateUser { get; set; }
    }

    public class EquipmentData
    {
        public int id { get; set; }
        public string ProjectGuid { get; set; }
        public string LineType { get; set; }
        public int Height { get; set; }
        public int Width {get;set;}
        public bool HAlign { get; set; }
        public int Xlocation { get; set; }
        public int Ylocation { get; set; }
        public string LineSystemName { get; set; }
        public int projectID { get; set; }
        public int HeatPreservation { get; set; }
        public int SectionLevel { get; set; }
    }

    public class LayoutLocation
    {
        public double a { get; set; }
        public double b { get; set; }
        public double d { get; set; }
        public double g { get; set; }
        public double e { get; set; }
        public double h { get; set; }
        public double i { get; set; }
        public double c { get; set; }
        public double rf { get; set; }
        public double qf { get; set; }
        public double j { get; set; }
        public double k { get; set; }
    }
    public class RoomStruct
    {

        /// <summary>
        /// Starts as null explicitly, so readers must check before using the element.
        /// </summary>
        public Autodesk.Revit.DB.Element eElemnet { get; set; } = null;

    }
}
