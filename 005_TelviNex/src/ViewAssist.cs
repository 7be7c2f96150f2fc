/*
 * Gives the active view a sketch plane so point picking can work in it. It handles only views
 * whose exact runtime type is ViewPlan or ViewSection, because GetType comparison would send a
 * subclass to the false branch. When the plane is missing, it is built from the view's origin,
 * right and up directions and committed in its own transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.RevitAPI2016;

//20180724 Create Detail Line Revit 2018

namespace TelviNex
{
    public class ViewAssist
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ViewValidating(Document doc, View activeView)
        {
            if (activeView.GetType() == typeof(ViewPlan))
            {
                ViewPlan viewPlan = activeView as ViewPlan;

                if (viewPlan.SketchPlane == null)
                {
                    var plan = viewPlan.Origin.CreatePlanByOriginAndBasis(viewPlan.RightDirection, viewPlan.UpDirection);

                    // This opens its own transaction, so callers must call it before they start
                    // theirs, as the commands do.
                    var t = new Transaction(doc);
                    t.Start("创建工作平面");

                    activeView.SketchPlane = SketchPlane.Create(doc, plan);

                    t.Commit();
                }

                // True is returned whether or not a plane had to be created.
                return true;
            }
            else if (activeView.GetType() == typeof(ViewSection))
            {
                ViewSection viewSection = activeView as ViewSection;
                if (viewSection.SketchPlane == null)
                {
                    var plan = viewSection.Origin.CreatePlanByOriginAndBasis(viewSection.RightDirection, viewSection.UpDirection);

                    var t = new Transaction(doc);
                    t.Start("创建工作平面");

                    activeView.SketchPlane = SketchPlane.Create(doc, plan);

                    t.Commit();
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
