/*
 * Colours rooms or spaces in Revit with filled regions and can label each one with its name and
 * height. Excute first asks, through an OK/Cancel box, whether to add labels. Then, inside a
 * single transaction, it walks the RoomInfo list. Entries with one particular room name are
 * handled per family instance, using parking outline curves and a height from RevitHelper. All
 * other entries use the room or space boundary of item.elem.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.FormCmd;

namespace WELROREN.Command.LJLogic
{
    public class LogicSetRoomColor
    {
        private UIApplication m_uiApp;
        List<RoomInfo> m_lstInfo;
        private Document m_doc;
        /// <summary>
        /// Stores the RoomInfo list to colour and takes the document from the active UI document.
        /// </summary>
        public LogicSetRoomColor(UIApplication m_uiApp, List<RoomInfo> m_lstInfo)
        {
            this.m_uiApp = m_uiApp;
            this.m_lstInfo = m_lstInfo;
            m_doc = this.m_uiApp.ActiveUIDocument.Document;
        }

        public void Excute()
        {
            bool isMarkHeight = false;
            // OK turns labels on. Cancel only turns them off, and the colouring still runs.
            var result = MessageBox.Show("是否标注高度？", "提示", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                isMarkHeight = true;
            }
            Transaction trans = new Transaction(m_doc, "区域填色");
            trans.Start();
            foreach (var item in m_lstInfo)
            {
                // Errors are caught per entry, so one failing entry does not stop the rest. Work
                // done before the error stays, for example a region created before a failing
                // label, because the transaction is still committed.
                try
                {
                    // Equals makes this an exact, case-sensitive match on the whole room name.
                    if (item.roomName.Equals("QT_机械停车"))
                    {
                        foreach (var elem in item.elems)
                        {
                            // Each family instance supplies its own outline curves, and the height
                            // is worked out from those curves.
                            var curves = RevitHelper.GetParkingCurves(elem as FamilyInstance);
                            var height = RevitHelper.GetHeightElement(m_uiApp, curves);

                            // The filled region takes its colour from item.roomColor.
                            SectionPipeRecognition.SectionMepCurveHelper.CreateFilledRegion(m_doc, curves, item.roomColor);
                            if (isMarkHeight)
                            {
                                var name = FamilyHelper.GetFamilyName(elem as FamilyInstance);
                                // The label sits at the instance's location point, with the family
                                // name and the height on separate lines.
                                var point = (elem.Location as LocationPoint).Point;
                                RevitHelper.DrawText(m_doc, point, "Name:" + name + "\n高度:" + height);
                            }
                        }
                    }
                    else
                    {
                        // Other entries colour one element's boundary and label it with
                        // item.roomName and item.Height.
                        var curves = RevitToolsHelp.GetSpaceOrRoomBoundaryCurve(item.elem);
                        SectionPipeRecognition.SectionMepCurveHelper.CreateFilledRegion(m_doc, curves, item.roomColor);
                        if (isMarkHeight)
                        {
                            var name = item.roomName;
                            var point = (item.elem.Location as LocationPoint).Point;
                            RevitHelper.DrawText(m_doc, point, "Name:" + name + "\n高度:" + item.Height);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // A single commit keeps every region and label created above, including those from
            // entries that later failed.
            trans.Commit();
        }
    }
}
