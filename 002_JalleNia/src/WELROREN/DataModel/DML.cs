using System.Collections.Generic;

namespace WELROREN.DataModel
{
    /// <summary>
    /// Lower-case names mirror the service reply's fields; data stays null when the reply carries
    /// none.
    /// </summary>
    public class TvNodes 
    {
        public int code { get; set; }
        public string msg { get; set; }
        public List<TvNode> data { get; set; }
    }

    /// <summary>
    /// A node's parentId refers to another node's id, so the flat list can be built into the
    /// category tree.
    /// </summary>
    public class TvNode
    {

        public int id { get; set; }
        public int parentId { get; set; }
        public string categoryName { get; set; }
        public string categoryCode { get; set; }
        public int seq { get; set; }
        public string createUser { get; set; }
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

    /// <summary>
    /// Every slot defaults to 0, so an unset offset looks the same as a real zero.
    /// </summary>
    public class LayoutLocation
    {
        public int SlotA { get; set; }
        public int SlotB { get; set; }
        public int SlotD { get; set; }
        public int SlotG { get; set; }
        public int SlotE { get; set; }
        public int SlotH { get; set; }
        public int SlotI { get; set; }
        public int SlotC { get; set; }
        public int SlotRf { get; set; }
        public int SlotQf { get; set; }
        public int SlotJ { get; set; }
        public int SlotK { get; set; }
    }
    public class RoomStruct
    {

        /// <summary>
        /// Null until assigned, so readers must check it before use.
        /// </summary>
        public Autodesk.Revit.DB.Element eElemnet { get; set; } = null;

    }
}
