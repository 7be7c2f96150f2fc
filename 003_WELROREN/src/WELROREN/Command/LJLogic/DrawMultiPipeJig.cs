/*
 * Revit jigs that preview geometry on screen while the user picks points. Each Draw override turns
 * the cursor client point into model coordinates and draws XLine2D segments back in client space;
 * QuickLocateJip and DrawMultiPipeJig first snap that point through JigFuncs according to the
 * current ResetPoint mode. IndependentTagJig slides a set of lines perpendicular to their own
 * direction as the cursor drags. DrawMultiPipeJig adds the snapped cursor to the picked vertices
 * for one repaint, builds offset runs from PipeIntervals through DrawMultiPipeUtility, draws them
 * and then removes the cursor point again.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using TelviNex;
using WELROREN.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Linq;
using System.Windows.Forms;

namespace WELROREN.Command.LJLogic;

/// <summary>
/// Per-line input and output for IndependentTagJig: m_line is the source line, m_lstLine holds
/// extra lines drawn shifted with it, and Draw writes the shifted preview of m_line into m_lineNew.
/// </summary>
public class DimDataClass
{
	public Line m_line
	{
		get;
		set;
	}

	public Line m_lineNew
	{
		get;
		set;
	}

	public List<Line> m_lstLine
	{
		get;
		set;
	}

	public ReferenceArray m_refArray
	{
		get;
		set;
	}

	public bool m_VercialPipe
	{
		get;
		set;
	}
}
public class QuickLocateJip : XLineJig
{
	public QuickLocateJip(UIDocument uiDoc)
		: base(uiDoc)
	{
		base.JigStage = TelviNex.XLineJig.EStage.eStartOper;
	}

	public override void Draw(PaintEventArgs paintEventArgs)
	{
		base.Draw(paintEventArgs);
		// Snapping happens only once the end-point stage is active and a cursor position exists.
		if (m_ptCur.IsEmpty || paintEventArgs == null || base.JigStage != XLineJig.EStage.eEndPt)
		{
			return;
		}
		XYZ xYZ = Client2Revit(m_ptCur);
		XYZ pt = xYZ;
		if (base.ResetPoint == XUiJigBase.EResetPoint.rpOrthogonal)
		{
			// Writing the snapped point back into m_ptCur moves the cursor itself, so the point is
			// projected onto the LineAngle direction from StartPoint.
			XYZ projectPoint = JigFuncs.GetProjectPoint(base.UiDoc, xYZ, base.StartPoint, base.LineAngle);
			m_ptCur = Revit2Client(projectPoint);
		}
		else if (base.ResetPoint == XUiJigBase.EResetPoint.rpHorizontal)
		{
			XYZ orthoPoint = JigFuncs.GetOrthoPoint(base.UiDoc, xYZ, base.StartPoint);
			m_ptCur = Revit2Client(orthoPoint);
		}
		else if (base.ResetPoint == XUiJigBase.EResetPoint.rpAuto)
		{
			XYZ axisPoint = JigFuncs.GetAxisPoint(base.UiDoc, xYZ, base.StartPoint, 1.0 * (Math.PI / 180.0));
			if (axisPoint != null)
			{
				pt = axisPoint;
			}
		}
	}
}
public class IndependentTagJig : XUiJigBase
{
	public XYZ StartPoint { get; set; }

	public XYZ DimPoint { get; set; }

	private Document m_Document { get; set; }

	private List<DimDataClass> m_lstDimData { get; set; }

	public XYZ DirMove { get; set; }

	public IndependentTagJig(UIDocument uiDoc, List<DimDataClass> lstDimData)
		: base(uiDoc)
	{
		m_Document = uiDoc.Document;
		m_lstDimData = lstDimData;
	}

	/// <summary>
	/// PickPoint throws when the user cancels, so a cancelled pick returns null.
	/// </summary>
	public XYZ PickStartPoint(string strPrompt = "请确定标注起点：")
	{
		try
		{
			StartPoint = base.UiDoc.Selection.PickPoint(strPrompt);
		}
		catch
		{
			StartPoint = null;
		}
		return StartPoint;
	}

	public XYZ PickDimPoint(XYZ ptStart, string strPrompt = "请确定标注位置：")
	{
		try
		{
			// StartPoint is set before picking because Draw measures the drag from it while
			// PickPoint is running.
			StartPoint = ptStart;
			DimPoint = base.UiDoc.Selection.PickPoint(strPrompt);
		}
		catch
		{
			DimPoint = null;
		}
		return DimPoint;
	}

	public override void Draw(PaintEventArgs paintEventArgs)
	{
		base.Draw(paintEventArgs);
		if (m_ptCur.IsEmpty)
		{
			return;
		}
		XYZ end = Client2Revit(m_ptCur);
		XGraphics graphics = new XGraphics(paintEventArgs.Graphics, base.JigPen);
		XLine2D xLine2D = new XLine2D(Revit2Client(StartPoint), Revit2Client(end));
		xLine2D.Draw(graphics);
		// Draw expects StartPoint to have been set by one of the pick methods.
		DirMove = end - StartPoint;
		XYZ dirDrag = DirMove;
		for (int i = 0; i < m_lstDimData.Count; i++)
		{
			DimDataClass dimDataClass = m_lstDimData[i];
			Line line = dimDataClass.m_line;
			// The perpendicular to the line within the view plane; only the part of the drag along
			// it moves the line.
			XYZ xYZ = line.Direction.CrossProduct(m_Document.ActiveView.ViewDirection);
			double angle = xYZ.AngleOnPlaneTo(dirDrag, m_Document.ActiveView.ViewDirection);
			// Projects the drag onto that perpendicular: a drag of length 10 at 60° to it gives an
			// offset of 10·cos60° = 5. DirMove is overwritten for each line, so after Draw it
			// holds the offset of the last line.
			DirMove = xYZ.Normalize() * dirDrag.GetLength() * Math.Cos(angle);
			XYZ xYZ2 = line.GetEndPoint(0) + DirMove;
			XYZ endPoint = line.GetEndPoint(1);
			XYZ pt = endPoint + DirMove;
			xLine2D = new XLine2D(Revit2Client(xYZ2), Revit2Client(pt));
			xLine2D.Draw(graphics);
			dimDataClass.m_lineNew = Line.CreateBound(xYZ2, pt);
			foreach (Line item in dimDataClass.m_lstLine)
			{
				SetDrawLine(graphics, xLine2D, item, DirMove);
			}
		}
	}

	private void SetDrawLine(XGraphics graphics, XLine2D xLine2D, Line line, XYZ Dir)
	{
		try
		{
			// The view scale divided by 100 is the trim unit, so at scale 1:100 the unit is 1 ft.
			double num = m_Document.ActiveView.Scale;
			num /= 100.0;
			XYZ endPoint = line.GetEndPoint(0);
			XYZ endPoint2 = line.GetEndPoint(1);
			XYZ xYZ = (endPoint + endPoint2) / 2.0;
			XYZ xYZ2 = (xYZ - endPoint).Normalize();
			// Each end is pulled toward the middle by two units and back against the drag by one
			// unit. At 1:100 a 10 ft line becomes 6 ft long before the Dir shift. If any step
			// throws, that line is simply not drawn.
			endPoint += (2.0 * xYZ2 - Dir.Normalize()) * num;
			endPoint2 -= (2.0 * xYZ2 + Dir.Normalize()) * num;
			endPoint += Dir;
			endPoint2 += Dir;
			xLine2D = new XLine2D(Revit2Client(endPoint), Revit2Client(endPoint2));
			xLine2D.Draw(graphics);
		}
		catch
		{
		}
	}
}
/// <summary>
/// One straight segment of a previewed pipe run, with an optional pipe attached to it.
/// </summary>
public class LineInfo
{
	public XYZ StartPoint { get; set; }

	public XYZ EndPoint { get; set; }

	public Pipe pipe { get; set; }

	public LineInfo(XYZ first, XYZ end)
	{
		StartPoint = first;
		EndPoint = end;
	}
}
public class DrawMultiPipeJig : PELineJig
{
	/// <summary>
	/// Vertices the user has already picked.
	/// </summary>
	public List<XYZ> PointsList;

	/// <summary>
	/// Offset runs produced by the last Draw, one inner list per run.
	/// </summary>
	public List<List<LineInfo>> PipeLines;

	/// <summary>
	/// Starts as rpPipe, so the first Shift press switches from auto snapping to pipe snapping.
	/// </summary>
	private XUiJigBase.EResetPoint m_OldResetPoint;

	public List<double> PipeIntervals { get; set; }

	public UIDocument UIDoc { get; set; }

	public DrawMultiPipeJig(UIDocument uiDoc)
		: base(uiDoc)
	{
		PointsList = new List<XYZ>();
		PipeLines = new List<List<LineInfo>>();
		m_OldResetPoint = XUiJigBase.EResetPoint.rpPipe;
		PipeIntervals = new List<double>();
		UIDoc = uiDoc;
		base.ResetPoint = XUiJigBase.EResetPoint.rpAuto;
		base.OnKeyDownEvent += DrawMultiPipeJig_OnKeyDownEvent;
	}

	private void DrawMultiPipeJig_OnKeyDownEvent(object sender, KeyEventArgs e)
	{
		// Shift swaps between rpAuto and the mode that was in use before it.
		if (e.KeyCode != Keys.ShiftKey)
		{
			return;
		}
		if (base.ResetPoint == XUiJigBase.EResetPoint.rpAuto)
		{
			base.ResetPoint = m_OldResetPoint;
			return;
		}
		m_OldResetPoint = base.ResetPoint;
		base.ResetPoint = XUiJigBase.EResetPoint.rpAuto;
	}

	public override void Draw(PaintEventArgs paintEventArgs)
	{
		if (m_ptCur.IsEmpty || paintEventArgs == null)
		{
			return;
		}
		try
		{
			XYZ xYZ = Client2Revit(m_ptCur);
			XGraphics graphics = new XGraphics(paintEventArgs.Graphics, base.JigPen);
			XYZ currentPoint = null;
			bool flag = false;
			if (PointsList.Count > 0)
			{
				// The cursor takes the Z of the first vertex, so the preview stays at the height
				// of the first vertex.
				currentPoint = new XYZ(xYZ.X, xYZ.Y, PointsList[0].Z);
				if (base.ResetPoint == XUiJigBase.EResetPoint.rpAuto)
				{
					// Auto mode snaps to 22.5° steps from the last vertex. In this mode an
					// unsnapped cursor is not added to PointsList but is still passed to
					// DrawMultiLines as the current point.
					XYZ axisPoint = JigFuncs.GetAxisPoint(base.UiDoc, currentPoint, PointsList[PointsList.Count - 1], 22.5 * (Math.PI / 180.0));
					if (axisPoint != null)
					{
						currentPoint = axisPoint;
						PointsList.Add(currentPoint);
					}
				}
				else
				{
					// Other modes snap within 1°. An unsnapped cursor is added only when no
					// existing vertex is almost equal to it.
					XYZ axisPoint2 = JigFuncs.GetAxisPoint(UIDoc, currentPoint, PointsList[PointsList.Count - 1], 1.0 * (Math.PI / 180.0));
					if (axisPoint2 != null)
					{
						currentPoint = axisPoint2;
						PointsList.Add(currentPoint);
					}
					else if (PointsList.Where((XYZ s) => s.IsAlmostEqualTo(currentPoint)).Count() == 0)
					{
						PointsList.Add(currentPoint);
					}
				}
				flag = true;
			}
			PipeLines = DrawMultiPipeUtility.DrawMultiLines(PointsList, null, currentPoint, PipeIntervals, false);
			foreach (List<LineInfo> pipeLine in PipeLines)
			{
				foreach (LineInfo item in pipeLine)
				{
					XLine2D xLine2D = new XLine2D(Revit2Client(item.StartPoint), Revit2Client(item.EndPoint));
					xLine2D.Draw(graphics);
				}
			}
			XGraphics xGraphics = new XGraphics(paintEventArgs.Graphics, base.JigPen);
			Color color = xGraphics.m_pen.Color;
			xGraphics.m_pen.Color = DragLineColor;
			XLine2D xLine2D2 = new XLine2D(Revit2Client(StartPoint), Revit2Client(currentPoint));
			xLine2D2.Draw(xGraphics);
			xGraphics.m_pen.Color = color;
			if (DrawSize)
			{
				// The length of the first segment of the first run, converted from feet to
				// millimetres: 3.2808 ft gives "1000".
				double num = PipeLines[0][0].StartPoint.DistanceTo(PipeLines[0][0].EndPoint);
				string text = $"{num * 304.8:f0}";
				PELineJig.DrawLineSize(Revit2Client(PipeLines[0][0].StartPoint), Revit2Client(PipeLines[0][0].EndPoint), text, graphics);
			}
			if (flag)
			{
				// Takes the temporary cursor point back out so it does not persist between
				// repaints.
				PointsList.Remove(currentPoint);
			}
		}
		catch (Exception ex)
		{
			ex.ToString();
			throw ex;
		}
	}

	public XYZ PickEndPoint(XYZ ptStart, string strPrompt = "请确定直线终点：")
	{
		try
		{
			// eEndPt turns on the end-point preview while PickPoint waits.
			base.JigStage = EStage.eEndPt;
			StartPoint = ptStart;
			EndPoint = base.UiDoc.Selection.PickPoint(strPrompt);
			EndPoint = GetResetPoint(StartPoint, EndPoint);
		}
		catch
		{
			// When the pick ends because the user typed into the prompt box, the typed value is a
			// length in millimetres along the cursor direction.
			if (m_prompDlg != null && base.CmdEndType == XUiJigBase.ECmdEndType.cetByTextBox)
			{
				base.CmdEndType = XUiJigBase.ECmdEndType.cetNoName;
				XYZ ptOriginal = Client2Revit(m_ptCur);
				Line line = Line.CreateUnbound(ptOriginal, base.UiDoc.ActiveView.ViewDirection);
				// Projecting StartPoint onto the view-direction line through the cursor gives the
				// cursor position at the depth of StartPoint.
				ptOriginal = line.Project(StartPoint).XYZPoint;
				ptOriginal = GetResetPoint(StartPoint, ptOriginal);
				string inputValue = m_prompDlg.GetInputValue();
				// A typed value of 1524 becomes 5 ft, so EndPoint lies 5 ft from StartPoint in the
				// snapped direction.
				double num = Convert.ToDouble(inputValue) / 304.8;
				XYZ xYZ = (ptOriginal - StartPoint).Normalize();
				EndPoint = StartPoint + xYZ * num;
			}
			else
			{
				EndPoint = null;
			}
		}
		base.JigStage = EStage.eNoOper;
		return EndPoint;
	}

	/// <summary>
	/// Applies the current snap mode to the point the user picked. When the auto or pipe snap finds
	/// no axis, or the mode is some other value, the picked point is returned unchanged.
	/// </summary>
	public XYZ GetResetPoint(XYZ ptBase, XYZ ptUser)
	{
		XYZ pt = ptUser;
		if (base.ResetPoint == XUiJigBase.EResetPoint.rpOrthogonal)
		{
			pt = JigFuncs.GetProjectPoint(base.UiDoc, ptUser, ptBase, LineAngle);
		}
		else if (base.ResetPoint == XUiJigBase.EResetPoint.rpHorizontal)
		{
			pt = JigFuncs.GetOrthoPoint(base.UiDoc, ptUser, ptBase);
		}
		else if (base.ResetPoint == XUiJigBase.EResetPoint.rpAuto)
		{
			XYZ axisPoint = JigFuncs.GetAxisPoint(base.UiDoc, ptUser, ptBase, 22.5 * (Math.PI / 180.0));

			if (axisPoint != null)
				pt = axisPoint;
		}
		else if (base.ResetPoint == XUiJigBase.EResetPoint.rpPipe)
		{
			XYZ axisPoint2 = JigFuncs.GetAxisPoint(base.UiDoc, ptUser, ptBase, 1.0 * (Math.PI / 180.0));

			if (axisPoint2 != null)
				pt = axisPoint2;
		}
		return pt;
	}

	public void Dispose()
	{
		base.Dispose();
		// The font, text format and brush are static members of PELineJig, so disposing them here
		// affects every jig that uses them.
		PELineJig.SizeFont.Dispose();
		PELineJig.TextFormat.Dispose();
		PELineJig.SizeTextBrush.Dispose();
		base.OnKeyDownEvent -= DrawMultiPipeJig_OnKeyDownEvent;
	}

	/// <summary>
	/// Orders pipes by the distance from their location line to currentPoint, farthest first. An
	/// empty list gives null rather than an empty list, and each pipe's location must be a
	/// LocationCurve holding a Line.
	/// </summary>
	protected List<Pipe> sortPipes(List<Pipe> originList, XYZ currentPoint)
	{
		List<Pipe> result = null;
		if (originList.Count > 0)
		{
			result = originList.OrderByDescending((Pipe a) => ((a.Location as LocationCurve).Curve as Line).Distance(currentPoint)).ToList();
		}
		return result;
	}
}
