/*
 * Measures a path of points picked in the active view and reports its length and enclosed area.
 * Excute shows FormMeasureTools modelessly, opens a transaction, picks a start point, then uses
 * XLineJig to pick successive end points. It draws a detail line for each segment and updates the
 * form's length and area boxes. When the path returns to its start, the user places a text note
 * with both totals. Afterwards DeleteDetailLines removes the drawn lines if checkBox1 is checked,
 * and the transaction is committed; any path that skips the commit rolls it back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using WELROREN.Command.FormCmd;
using WELROREN.Command.Comprehensive;
using System.Windows.Forms;

namespace WELROREN.Command.LJLogic {
    public class LogicMeasureTools {
        private UIApplication uiapp;

        private Document doc;

        private UIDocument uiDoc;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LogicMeasureTools(UIApplication m_uiApp) {
            RuntimeSupport.RuntimeInitializer.Initialize();
              
            uiapp = m_uiApp;
            doc = uiapp.ActiveUIDocument.Document;
            uiDoc = uiapp.ActiveUIDocument;
        }

        /// <summary>
        /// Win32 SendMessage bound to its ANSI entry point; Excute sends to the Revit window handle
        /// held by cmdMeasureTools, not to the hWndRevit parameter.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA" )]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Excute(JalleNia.CloudFamily.Utils.HYWindowHandle hWndRevit) {
            Transaction transaction = null;
            FormMeasureTools formMeasureTools = new FormMeasureTools();
            ElementSet delDetails = new ElementSet();
            formMeasureTools.Show(hWndRevit);
            int Mtype = 7;
            SendMessage( cmdMeasureTools.hWndRevit.Handle, Mtype, IntPtr.Zero, IntPtr.Zero );
            
            formMeasureTools.textBox1.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9896);
            formMeasureTools.textBox2.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9896);
            formMeasureTools.checkBox1.Checked = true;
            // Detail lines drawn while measuring are created inside this transaction, so they
            // exist only if it is committed.
            transaction = new Transaction(doc, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9906));
            transaction.Start();
            Selection selection = uiDoc.Selection;
            try {
                XYZ xyz = selection.PickPoint(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9918));
                // Copy of the first point, used to detect when the path closes on its start.
                XYZ startPoint3 = new XYZ(xyz.X, xyz.Y, xyz.Z);
                double num = 0.0;
                double num2 = 0.0;
                int num3 = 0;
                Line line = null;
                Line line2 = null;
                List<XYZ> list = new List<XYZ>();
                list.Add(xyz);
                using (TelviNex.XLineJig jig = new TelviNex.XLineJig(uiDoc)) {
                    for (;;) {
                        try {
                            // Measuring continues only while the form is visible, so closing the
                            // form stops it before the next pick.
                            if (formMeasureTools.Visible) {
                                TelviNex.ViewAssist.ViewValidating(uiDoc.Document, uiDoc.ActiveView);
                                jig.StartPoint = (xyz);
                                XYZ xyz2 = jig.PickEndPoint(xyz,NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9944));
                                // Picking the current point again ends measuring after a message;
                                // segments already drawn still go through cleanup and commit.
                                if (xyz.IsAlmostEqualTo(xyz2)) {
                                    System.Windows.MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9972));
                                    break;
                                }
                                list.Add(xyz2);
                                DetailLine detailLine = JalleNia.CloudFamily.Utils.RevitToolsHelp.DrawDetailLine(doc, xyz, xyz2);
                                delDetails.Insert(detailLine);
                                num3 = num3 + 1;
                                // Each segment is converted from feet to metres and rounded to 3
                                // places before summing, so a 10-foot segment adds 3.048.
                                num += System.Math.Round((detailLine.Location as LocationCurve).Curve.Length * 0.3048, 3);
                                // Odd-numbered segments go to line2 and even ones to line, so both
                                // are set from the second segment on.
                                if (num3 % 2 == 0) {
                                    line = (detailLine.Location as LocationCurve).Curve as Line;
                                }
                                else if (num3 % 2 == 1) {
                                    line2 = (detailLine.Location as LocationCurve).Curve as Line;
                                }

                                if (num3 >= 2) {
                                    if (line != null && line2 != null) {
                                        double num4 = System.Math.Round(line2.Length * 0.3048, 3);
                                        double num5 = System.Math.Round(line.Length * 0.3048, 3);
                                        double radian = line2.Direction.AngleTo(line.Direction);
                                        // Area is computed from all picked points once there are
                                        // at least three, scaled by 0.3048 squared; a CalArea
                                        // result of 100 becomes 9.29.
                                        num2 = System.Math.Round(JalleNia.CloudFamily.Utils.CommonHelp.CalArea(list) * 0.3048 * 0.3048, 3);
                                        formMeasureTools.textBox2.Text = num2.ToString();
                                    }
                                }
                                // The end point becomes the next segment's start, chaining
                                // segments into one path.
                                xyz = xyz2;
                                formMeasureTools.textBox1.Text = num.ToString();
                                // Returning to the first point closes the path: the user picks
                                // where the text note with both totals goes, then measuring ends.
                                if (startPoint3.IsAlmostEqualTo(xyz2)) {
                                    XYZ xyz3 = selection.PickPoint(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9998));
                                    JalleNia.CloudFamily.RevitAPI2016.RevitVersionExtension.GetTextNode(doc, doc.ActiveView, xyz3, XYZ.BasisX, XYZ.BasisY, 0.24384000000000003, TextAlignFlags.TEF_ALIGN_LEFT, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10026) + num.ToString() + NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10036) + num2 + NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10052));
                                    break;
                                }

                                continue;
                            }

                            break;
                        }
                        catch (Exception) {
                            // Any error, a cancelled jig pick included, only ends the loop, so
                            // deletion and commit below still run.
                            break;
                        }
                    }
                }

                // Deletion happens in the open transaction before Commit; checkBox1 is checked by
                // default, so drawn lines are removed unless the user clears it.
                DeleteDetailLines(formMeasureTools.checkBox1.Checked, delDetails, uiapp);
                formMeasureTools.Close();
                doc.Regenerate();
                transaction.Commit();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) {
                // The loop catches its own errors, so a cancellation here comes from the
                // start-point pick or a later step; no commit happens and the finally rolls back.
                formMeasureTools.Close();
                DeleteDetailLines(formMeasureTools.checkBox1.Checked, delDetails, uiapp);
            }
            catch (Exception) {
                formMeasureTools.Close();
            }
            finally {
                // Every path that did not reach Commit ends here with a rollback that discards all
                // lines drawn.
                if (transaction != null && transaction.GetStatus() != TransactionStatus.Committed) {
                    formMeasureTools.Close();
                    transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Returns false without deleting when flag is false or dets is empty; otherwise deletes
        /// each element from the active document and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeleteDetailLines(bool flag, ElementSet dets, UIApplication uiApp) {
            bool result;
            if (!flag) {
                result = false;
            }
            else if (dets.Size < 1) {
                result = false;
            }
            else {
                System.Collections.IEnumerator enumerator = dets.GetEnumerator();
                while (enumerator.MoveNext()) {
                    Element element = enumerator.Current as Element;
                    uiApp.ActiveUIDocument.Document.Delete(element.Id);
                }

                result = true;
            }

            return result;
        }
    }
}
