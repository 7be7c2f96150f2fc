/*
 * Edits the pipe layout across a section the user marks. The picked points define a line and a
 * width, and the horizontal MEP curves found there become section data bounded by the next level
 * up. FrmProjectLineLayout edits that data, and on OK the elements are moved in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WELROREN.Common;
using TelviNex;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using SolteRia.LineLayout;
using SectionPipeRecognition;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 管线截面修改
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdSectionModify : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;
            Selection sel = uiApp.ActiveUIDocument.Selection;
            sel.SetElementIds(new List<ElementId>());
            Process rvtProcess = Process.GetCurrentProcess();
            IntPtr parenthWnd = rvtProcess.MainWindowHandle;
            WindowHandle hWndRevit = new WindowHandle(parenthWnd);
            List<XYZ> clickPoints = SectionMepCurveHelper.PickRegionPoints(uiApp, hWndRevit);
            // Exactly six points are required, but only the first four are read: points 0 and 1
            // define the section line, and the distance from point 2 to point 3 gives its width.
            if (clickPoints.Count != 6)
            {
                return Result.Failed;
            }
            MepCurveHelp.LineExtend ext = new MepCurveHelp.LineExtend(clickPoints[0], clickPoints[1]);
            double dis = clickPoints[2].DistanceTo(clickPoints[3]);
            List<Element> eles = SectionMepCurveHelper.GetHorizontalMepCurves(doc, ext, dis);
            if (eles.Count() == 0)
            {
                MessageBox.Show("未找到管线，请检查参数配置文件");
                return Result.Failed;
            }
            SectionMepCurveHelper curveCollest = new SectionMepCurveHelper();
            double cusEleveation = RevitToolsHelp.GetCurrentdElevation(doc);
            // The level above the current elevation bounds the section height; with the current
            // level at 0 ft and the next level at 12 ft, the form receives 12 ft.
            double upLevel = RevitToolsHelp.GetUpLevelByElevation(doc, cusEleveation).Elevation;
            DataModel.RoomInfoSeciton section = curveCollest.GetSectionInfo(upLevel, eles, ext, dis);

            // dis is in feet, Revit's internal unit, and multiplying by 304.8 converts it to
            // millimetres, so 2 ft becomes 609.6 mm.
            FrmProjectLineLayout form = new FrmProjectLineLayout(section, 1, sel, doc, uiApp, "切割", dis * 304.8, upLevel - cusEleveation);
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Transaction tran = new Transaction(doc, "截面修改");
                tran.Start();
                // The form's allRoomInfo drives the move rather than the original section, so the
                // edits made in the dialog are what get applied.
                curveCollest.MoveSectionElements(doc, form.allRoomInfo, ext, dis);
                tran.Commit();
            }


            return Result.Succeeded;
        }
    }
}
