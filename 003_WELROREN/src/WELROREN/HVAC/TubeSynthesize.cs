/*
 * Holds five independent boolean flags with no logic of their own, and each starts false until a
 * caller sets it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.DataModel;
using WELROREN.PluginRevitAPI;
using WELROREN.Utils;

namespace WELROREN.HVAC
{
    /// <summary>
    /// Nothing checks the flags against each other, so any combination is allowed, including all
    /// false.
    /// </summary>
    public class TubeSynthesize
    {
        public bool Pipe { get; set; }
        public bool Duct { get; set; }
        public bool CableTray { get; set; }
        public bool Conduit { get; set; }
        public bool BeOffset { get; set; }
    }
}
