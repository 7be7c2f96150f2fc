using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JetBrains.Annotations;
using WELROREN.DataModel;
using WELROREN.DataModel.Extensions;
using WELROREN.DataModel.Extensions.Common;
using WELROREN.DataModel.Extensions.Math;
using WELROREN.DataModel.Geometry.Arc;
using WELROREN.DataModel.Geometry.Line;
using WELROREN.DataModel.Geometry.Point;
using WELROREN.DataModel.Geometry.Vector;
using WELROREN.DataModel.HVAC.Entity.Object;
using WELROREN.DataModel.LJComponent.HVAC;
using WELROREN.HVAC.HStyle;
using WELROREN.HVAC.Model;
using WELROREN.HVAC.UI.Form.FormStock.FormAPConnectorCutLine;
using WELROREN.HVAC.UI.Form.FormStock.FormCalculation.CalculationBase;
using WELROREN.HVAC.UI.Form.FormStock.FormCalculation.CalculationTubePipe;
using WELROREN.HVAC.UI.Form.FormStock.FormResult;
using WELROREN.HVAC.Utils;
using WELROREN.Jig;
using WELROREN.PluginRevitAPI;
using WELROREN.Utils;

namespace WELROREN.HVAC
{
    /// <summary>
    /// Options for one combined routing step. Every flag starts false, so a new instance selects no
    /// kind of run and no offset until set.
    /// </summary>
    public class TubeSynthesize
    {
        /// <summary>
        /// The four kind flags are independent, so any mix, including none, can be chosen.
        /// </summary>
        public bool Pipe { get; set; }
        public bool Duct { get; set; }
        public bool CableTray { get; set; }
        public bool Conduit { get; set; }
        public bool BeOffset { get; set; }
    }
}
