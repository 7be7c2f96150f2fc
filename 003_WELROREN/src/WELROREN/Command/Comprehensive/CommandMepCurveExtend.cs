/*
 * Repeats a grip-style extend of MEP curves until the user breaks out. Each pass opens its own
 * transaction and lets ExtendElementsHelper select and group the elements. The user then picks a
 * start point, and a StretchElementsJig supplies the end direction and length. The helper finally
 * extends and moves the picked elements by the resulting vector.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using WELROREN.ExtendElementSet;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;
namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 风管延长命令
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CommandMepCurveExtend : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            Selection sel = uiDoc.Selection;
            // The loop has no normal exit; it ends only when something inside throws, such as a
            // cancelled pick, and the command then reports Succeeded.
            while (true)
            {
                Transaction tran = new Transaction(doc, "夹点延长");
                try
                {
                    tran.Start();
                    XYZ startPoint = null;
                    XYZ EndPoint = null;
                    ExtendElementsHelper extendeleementHelper = new ExtendElementsHelper(uiDoc);
                    // When selection and grouping return false, this pass is rolled back and the
                    // loop starts again with a fresh transaction.
                    if (extendeleementHelper.SelectAndGroupExtendingElements())
                    {
                        startPoint = sel.PickPoint("点击延长点");
                        if (startPoint != null)
                        {
                            using (Lj.ExtendElementSet.StretchElementsJig jig = new Lj.ExtendElementSet.StretchElementsJig(uiDoc))
                            {
                                jig.StartPoint = startPoint;
                                jig.DrawSize = true;
                                // DoEvents lets pending Windows Forms messages be processed before
                                // the jig starts prompting and drawing.
                                Application.DoEvents();
                                jig.SetPromptState("", false, true);
                                jig.OutSideLines = extendeleementHelper.InterectElemsLine;
                                jig.InSideLines = extendeleementHelper.InsideElemsLine;
                                jig.GetHoriAndVertLines();

                                double realLength = jig.PickEndPoint(startPoint, "单击鼠标左键关闭移动命令");
                                // The jig's direction is normalized and scaled by the measured
                                // length; for example, a vector (3, 4, 0) with realLength 2 gives
                                // (1.2, 1.6, 0).
                                XYZ MovingVector = jig.MovingVector.Normalize() * realLength;

                                extendeleementHelper.ExtendAndMovePickedElements(MovingVector);
                                jig.Dispose();
                            }
                        }
                        tran.Commit();
                    }
                    else tran.RollBack();
                }
                catch (Exception e)
                {
                    // Changes from the interrupted pass are discarded before the loop is left.
                    tran.RollBack();
                    break;
                }


            }

            return Result.Succeeded;
        }
    }
}
