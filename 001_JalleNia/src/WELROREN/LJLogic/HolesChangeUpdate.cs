/*
 * An external application whose OnStartup and OnShutdown do nothing and report Succeeded to Revit.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;

namespace WELROREN.LJLogic
{
    public class HolesChangeUpdate : IExternalApplication
    {
        #region IExternalApplication 成员

        public Result OnShutdown(UIControlledApplication application)
        {

            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        #endregion
    }

}
