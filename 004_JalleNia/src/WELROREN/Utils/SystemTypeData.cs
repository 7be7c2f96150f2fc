/*
 * Plain data holders with auto-properties and no behaviour: a system, material and type name
 * triple, a location record with project, building, level, a selection id and a description, and a
 * rule that pairs a system string with integer minimum and maximum heights.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using WELROREN.DataModel;

namespace WELROREN.Utils
{
    public class SystemTypeData
    {
        public string SystemName { get; set; }
        public string MaterialName { get; set; }

        public string TypeName { get; set; }
    }

    public class LocationInfo
    {
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 楼栋
        /// </summary>
        public string Locationname { get; set; }
        /// <summary>
        /// 楼层
        /// </summary>
        public string LevelName { get; set; }

        public int SelectId { get; set; }

        public string Describe { get; set; }
    }

    /// <summary>
    /// Nothing here keeps minHeight at or below maxHeight; any ordering rule is left to the code
    /// using these values.
    /// </summary>
    public class RuleInfo
    {
        public int id { get; set; }

        public string strSystem { get; set; }

        public int minHeight { get; set; }

        public int maxHeight { get; set; }
    }
}
