/*
 * Draws the preview for routing several parallel pipes onward from existing pipes. The first paint
 * orders the source pipes, then derives StartFromPoint on the first one and the run spacing into
 * PipeIntervals; later paints reuse that state. Each paint appends the snapped cursor to
 * PointsList, builds the parallel segments with DrawMultiPipeUtility, draws them in screen
 * coordinates and removes the point again.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelviNex;
using WELROREN.Common;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;

namespace WELROREN.Command.LJLogic
{
    public class DrawMultiPipeFromExistJig : DrawMultiPipeJig
    {
        /// <summary>
        /// Start vertex, set on the first paint; it is also the snap reference until PointsList has
        /// points.
        /// </summary>
        public XYZ StartFromPoint { get; set; }

        public bool IsFirstExecution { get; set; }

        public bool IsAddFromPoint { get; set; }

        public PipeFromInfo InfoOfPipeFrom { get; set; }

        public double? SettingDistance { get; set; }


        public DrawMultiPipeFromExistJig(UIDocument uiDoc) : base(uiDoc)
        {
            PipeIntervals = new List<double>();
            IsFirstExecution = true;
            IsAddFromPoint = true;
        }

        public override void Draw(System.Windows.Forms.PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs); //请求重绘

            if (!this.m_ptCur.IsEmpty && paintEventArgs != null)
            {
                try
                {
                    XYZ currentPoint = base.Client2Revit(this.m_ptCur); //当前点
                    XGraphics g = new XGraphics(paintEventArgs.Graphics,
                        base.JigPen);

                    XYZ lastPoint = null;
                    // IsFirstExecution is cleared later in this same paint, so the sorting, the
                    // start point and the intervals are computed only once.
                    if (InfoOfPipeFrom != null && InfoOfPipeFrom.PipesFrom.Count > 0 && IsFirstExecution)
                    {
                        InfoOfPipeFrom.SortedPipes = sortPipes(InfoOfPipeFrom.PipesFrom, InfoOfPipeFrom.PointFrom);
                        if (InfoOfPipeFrom.SortedPipes != null && InfoOfPipeFrom.SortedPipes.Count > 0)
                        {
                            var firstPipe = InfoOfPipeFrom.SortedPipes[0];
                            var firstLine = (firstPipe.Location as LocationCurve).Curve as Line;
                            var first = firstLine.GetEndPoint(0);
                            var second = firstLine.GetEndPoint(1);

                            // Orient toward negative Y, or toward positive X when the line is
                            // parallel to X: (0,0)→(0,10) gives (0,10), flipped to (0,-10);
                            // (10,0)→(0,0) gives (-10,0), where Y is zero and X negative, so it
                            // becomes (10,0).
                            var dirc = second - first;
                            if (CommonHelp.GreaterThan(dirc.Y, 0))
                            {
                                dirc = first - second;
                            }

                            if (CommonHelp.IsEqual(dirc.Y, 0))
                            {
                                if (CommonHelp.LessThan(dirc.X, 0))
                                {
                                    dirc = first - second;
                                }
                            }
                            var result = firstLine.Project(InfoOfPipeFrom.PointFrom);
                            var originPoint = result.XYZPoint;
                            var diff = originPoint - InfoOfPipeFrom.PointFrom;
                            // PointFrom plus diff is the foot point, so the start lies past it
                            // along dirc by the point's distance to the line: for a line along X
                            // with dirc (1,0,0) and PointFrom (5,3,0), the foot is (5,0,0), the
                            // distance is 3 and the start is (8,0,0).
                            StartFromPoint = InfoOfPipeFrom.PointFrom.Add(diff).Add(dirc.Normalize() * result.Distance);

                            lastPoint = new XYZ(currentPoint.X, currentPoint.Y, StartFromPoint.Z);
                            // Cleared first so the offsets match only the current sorted pipes.
                            var pipeInfos = DrawMultiPipeUtility.GetPipeInfo(UiDoc.Document, InfoOfPipeFrom.SortedPipes, SettingDistance);
                            PipeIntervals.Clear();
                            foreach (var item in pipeInfos)
                            {
                                PipeIntervals.Add(item.offSet);
                            }
                        }

                    }

                    bool isAdd = false;
                    // Keep the preview level at the Z of the first placed point, or at the Z of
                    // the start point before any point is placed.
                    if (this.PointsList.Count > 0 || IsFirstExecution)
                    {
                        if (this.PointsList.Count > 0)
                        {
                            lastPoint = new XYZ(currentPoint.X, currentPoint.Y, PointsList[0].Z);
                        }
                        else
                        {
                            lastPoint = new XYZ(currentPoint.X, currentPoint.Y, StartFromPoint.Z);
                        }
                        // Snap relative to the last placed vertex, or to StartFromPoint when none
                        // is placed; a null result keeps the raw position.
                        var axisPoint = DrawMultiPipeUtility.GetAxisPoint(UiDoc,
                            lastPoint, PointsList.Count > 0 ? PointsList[PointsList.Count - 1] : StartFromPoint);
                        if (axisPoint != null)
                        {
                            lastPoint = axisPoint;
                        }

                        // Temporary vertex for this paint only; it is removed after drawing so
                        // PointsList keeps just the placed points.
                        this.PointsList.Add(lastPoint);
                        isAdd = true;
                        IsFirstExecution = false;
                    }

                    PipeLines = DrawMultiPipeUtility.DrawMultiLines(PointsList, StartFromPoint,
                        lastPoint, PipeIntervals, IsAddFromPoint);

                    foreach (var item1 in PipeLines)
                    {
                        foreach (var item2 in item1)
                        {
                            // Segments are in model coordinates and are converted to client points
                            // for drawing.
                            XLine2D tempLine = new XLine2D(Revit2Client(item2.StartPoint), Revit2Client(item2.EndPoint));
                            tempLine.Draw(g);
                        }
                    }

                    if (isAdd)
                    {
                        this.PointsList.Remove(lastPoint);
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    throw ex;
                }
            }
        }
    }

    /// <summary>
    /// Source pipes and picked point for the jig; SortedPipes is overwritten on the jig's first
    /// paint.
    /// </summary>
    public class PipeFromInfo
    {
        public List<Pipe> PipesFrom { get; set; }

        public XYZ PointFrom { get; set; }

        public Pipe LocatedPipe { get; set; }
        public List<Pipe> SortedPipes { get; set; }
    }
}
