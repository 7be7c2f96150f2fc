/*
 * Previews pipes drawn outward from existing pipes, between a fixed start point and the cursor. A
 * Shift key handler toggles between axis snapping (eNONE) and a second constraint mode kept in
 * eResetPointTemp. While the jig is in the end-point stage, each paint adjusts the cursor
 * according to the mode, asks DrawMultiPipeUtility for the segment groups and draws them. It can
 * also label the first segment's length in millimetres.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelviNex;
using WELROREN.Common;
using System;
using System.Collections.Generic;

namespace WELROREN.Command.LJLogic
{
    public class DrawPipeFromExistJig : PELineJig
    {
        public List<ExistingPipeStruct> ExistPipeStructs { get; set; }

        // 设置的管道间距
        public double? SettingDistance { get; set; }

        public DeriPipeOffSet DeriPipeOffSet { get; set; }

        /// <summary>
        /// Segments of the latest preview, grouped as DrawMutilFromExistingPipes returns them and
        /// replaced on every end-stage paint.
        /// </summary>
        public List<List<LineInfo>> PipeLines;

        public DrawPipeFromExistJig(UIDocument uiDoc, XUiJigBase.EResetPoint eResetPoint) : base(uiDoc)
        {
            PipeLines = new List<List<LineInfo>>();

            eResetPointTemp = eResetPoint == XUiJigBase.EResetPoint.eNONE ? default(XUiJigBase.EResetPoint) : eResetPoint;
            JigStage = EStage.eNoOper;
            ResetPoint = eResetPoint;
            // The jig always starts in eNONE; the mode passed to the constructor is reached only
            // by pressing Shift.
            ResetPoint = XUiJigBase.EResetPoint.eNONE;
            this.OnKeyDownEvent += CBF;
        }

        private XUiJigBase.EResetPoint eResetPointTemp;

        /// <summary>
        /// Shift swaps modes. From any other mode it stores that mode and switches to eNONE; from
        /// eNONE it restores the stored one. Before anything is stored, that is the mode passed to
        /// the constructor, or default(EResetPoint) when that mode is eNONE.
        /// </summary>
        private void CBF(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.ShiftKey)
            {
                if(this.ResetPoint == XUiJigBase.EResetPoint.eNONE)
                {
                    this.ResetPoint = this.eResetPointTemp;
                }
                else
                {
                    this.eResetPointTemp = this.ResetPoint;
                    this.ResetPoint = XUiJigBase.EResetPoint.eNONE;
                }
            }
        }

        public override void Draw(System.Windows.Forms.PaintEventArgs paintEventArgs)
        {
            if (!this.m_ptCur.IsEmpty)
            {
                // Previews only in the end-point stage.
                if (JigStage == EStage.eEndPt)
                {
                    XYZ currentPoint = base.Client2Revit(this.m_ptCur); //当前点

                    XYZ endPoint = currentPoint;
                    if (ResetPoint == XUiJigBase.EResetPoint.eNONE)
                    {
                        // Axis snap with a π/8 (22.5°) tolerance argument; a null result keeps the
                        // raw point.
                        var viewPoint1 = JigFuncs.GetAxisPoint(UiDoc, currentPoint, StartPoint, Math.PI / 8);
                        if (viewPoint1 != null)
                        {
                            endPoint = viewPoint1;
                        }
                    }
                    else if(ResetPoint == XUiJigBase.EResetPoint.ePtOnLine)
                    {
                        // These two modes move the cursor, not endPoint: this paint's segments use
                        // the raw point, and the constrained point becomes currentPoint on the
                        // next paint.
                        var viewPoint1 = JigFuncs.GetProjectPoint(UiDoc, currentPoint, StartPoint, LineAngle);
                        m_ptCur = Revit2Client(viewPoint1);
                    }
                    else if (ResetPoint == XUiJigBase.EResetPoint.ePtOnLineOrtho)
                    {
                        var viewPoint1 = JigFuncs.GetOrthoPoint(UiDoc, currentPoint, StartPoint);
                        m_ptCur = Revit2Client(viewPoint1);
                    }

                    // Rebuilt on every paint from the existing pipes between StartPoint and
                    // endPoint, using DeriPipeOffSet and SettingDistance.
                    PipeLines = DrawMultiPipeUtility
                       .DrawMutilFromExistingPipes(ExistPipeStructs, StartPoint, endPoint,
                       DeriPipeOffSet, SettingDistance);
                    XGraphics g = new XGraphics(paintEventArgs.Graphics,
                        base.JigPen);
                    foreach (var item1 in PipeLines)
                    {
                        foreach (var item2 in item1)
                        {
                            XLine2D tempLine = new XLine2D(Revit2Client(item2.StartPoint), Revit2Client(item2.EndPoint));
                            tempLine.Draw(g);
                        }
                    }

                    if (DrawSize)
                    {
                        // Needs at least one group holding at least one segment. The length in
                        // feet times 304.8 gives millimetres, so a 1 ft segment prints 304.8.
                        double dist = PipeLines[0][0].StartPoint.DistanceTo(PipeLines[0][0].EndPoint);
                        string strLength = $"{dist * 304.8}";
                        PELineJig.DrawLineSize(Revit2Client(PipeLines[0][0].StartPoint), Revit2Client(PipeLines[0][0].EndPoint), strLength, g);
                    }
                }
            }
    }
   }
}
