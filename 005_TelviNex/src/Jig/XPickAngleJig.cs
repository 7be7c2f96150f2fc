/*
 * Runs an interactive jig that lets the user pick an angle around a base point in a Revit view.
 * PickAnglePoint asks Revit for a point, converts it and the base point to client pixels, and
 * measures the angle between them. While the cursor moves, Draw paints a zero-angle reference line
 * and a drag line from the base point. It then calls DrawPickAngle, which adds an arc and a
 * rotated degree label. The font, format, brush, colour and radius are static, so each new
 * instance replaces them for all instances.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
// específico de Revit
using XDocument = Autodesk.Revit.DB.Document;
using XPoint = System.Drawing.Point;
using Color = System.Drawing.Color;

namespace TelviNex.Jig
{
    public class XPickAngleJig :
        XUiJigBase, IDisposable
    {
        /// <summary>
        /// Sizes follow the primary screen height: a 1080 px screen gives ArcRadius 108 and a 14.04
        /// px font. The text brush takes JigPen's colour at construction.
        /// </summary>
        public XPickAngleJig(UIDocument uiDoc, XYZ ptBase)
          : base(uiDoc)
        {
            BasePoint = ptBase;
            DragLineColor = Color.FromArgb(175, 222, 239);
            int fScreenHeight = Screen.PrimaryScreen.Bounds.Height;
            ArcRadius = (int)(0.1 * fScreenHeight);   //0.1倍屏幕高度
            SizeFont = new Font("Tahoma",
                                 0.013f * fScreenHeight,
                                  GraphicsUnit.Pixel);
            TextFormat = new StringFormat(StringFormatFlags.NoClip);
            TextFormat.Alignment = StringAlignment.Center;
            TextFormat.LineAlignment = StringAlignment.Center;
            SizeLineColor = Color.FromArgb(126, 163, 255);
            SizeTextBrush = new SolidBrush(JigPen.Color);
        }

        /// <summary>
        /// Releases the base jig first, then the font, string format and brush created in the
        /// constructor.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
            SizeFont.Dispose();
            TextFormat.Dispose();
            SizeTextBrush.Dispose();
        }

        /// <summary>
        /// Any exception returns false with dAngle untouched, including the one PickPoint throws
        /// when the pick is cancelled, because the assignment is the last step.
        /// </summary>
        public bool PickAnglePoint(
            string strPrompt, ref double dAngle)
        {
            try
            {
                XYZ ptPicked = UiDoc.Selection.PickPoint(strPrompt);
                XPoint ptRevitBase = Revit2Client(BasePoint);
                // The angle is measured in client pixels from the base point to the picked
                // point.
                dAngle = TwoPointAngle(ptRevitBase, Revit2Client(ptPicked));
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);
            // Nothing is drawn until a cursor position has been recorded.
            if (m_ptCur.IsEmpty) return;
            XPoint ptRevitBase = Revit2Client(BasePoint);
            // Closer than 2 pixels, the base-to-cursor direction is too short to draw.
            if (TwoPointDist(ptRevitBase, m_ptCur) < 2) return;
            XGraphics xGraph = new XGraphics(
                  paintEventArgs.Graphics, JigPen);
            Color crOld = xGraph.m_pen.Color;
            xGraph.m_pen.Color = DragLineColor;
            double dAngle = TwoPointAngle(ptRevitBase, m_ptCur);
            // The reference line runs 50 px past the arc radius.
            int nLen = ArcRadius + 50;
            XPoint ptZero = OffsetPoint(ptRevitBase, 0, nLen);
            XLine2D Line1 = new XLine2D(ptRevitBase, ptZero);
            Line1.Draw(xGraph);
            XPoint ptCur = m_ptCur;
            // A cursor inside that length is pushed out along the same angle. With radius 108, a
            // cursor 60 px away still gets a 158 px line that crosses the arc.
            if (TwoPointDist(ptRevitBase, m_ptCur) <
                                          nLen)
            {
                ptCur = OffsetPoint(ptRevitBase, dAngle, nLen);
            }
            XLine2D Line2 = new XLine2D(ptRevitBase, ptCur);
            Line2.Draw(xGraph);
            // 绘制角度及标注样式与 XPickDistJig类似 2019-10-25
            DrawPickAngle(ptRevitBase, ArcRadius, dAngle, xGraph);
            // JigPen is shared, so its colour is put back after drawing.
            xGraph.m_pen.Color = crOld;
        }

        public XYZ BasePoint
        {
            get;
            set;
        }

        public Color DragLineColor
        {
            get;
            set;
        }

        public static int ArcRadius
        {
            get;
            set;
        }

        public static Font SizeFont
        {
            get;
            set;
        }

        public static StringFormat TextFormat
        {
            get;
            set;
        }

        public static SolidBrush SizeTextBrush
        {
            get;
            set;
        }

        public static Color SizeLineColor
        {
            get;
            set;
        }

        private void DrawPickAngle(
                               XPoint ptBase, int arcRadius,
                               double dAngle, XGraphics g)
        {
            // Angles below one degree in radians, and negative ones, get no arc or label.
            if (dAngle < 0.01745329251994329577) return;  // < 1度
            Color crOld = g.m_pen.Color;
            g.m_pen.Color = SizeLineColor;
            XPoint ptA = OffsetPoint(ptBase, 0.0, arcRadius);
            XPoint ptB = OffsetPoint(ptBase, dAngle, arcRadius);
            // ptC lies at half the angle, between the arc's two ends ptA and ptB.
            XPoint ptC = OffsetPoint(ptBase,
                           dAngle / 2.0, arcRadius);
            XArc2D arc = new XArc2D(ptBase, ptA,
                                    ptB, ptC, arcRadius);
            arc.Draw(g);
            // 画文字
            // 沿圆弧中心角方向样式的角度文字标注  2019-10-23
            double dAngle2 = dAngle / Math.PI * 180.0;
            // The label sits on the bisector, one font height outside the arc.
            XPoint ptText1 = OffsetPoint(ptBase,
                   dAngle / 2.0, arcRadius + SizeFont.Height);
            PointF ptText = new PointF(ptText1.X, ptText1.Y);
            // Adding π and halving gives the bisector plus a quarter turn, so the text runs along
            // the arc. Between π/2 and 3π/2 it would read upside down, so it gets another half
            // turn. For example, dAngle π/2 gives 3π/4, which becomes 7π/4 before normalising.
            double dRotateAngle =
                        (dAngle + Math.PI) / 2.0;
            if (dRotateAngle > (0.5 * Math.PI) &&
                dRotateAngle < (1.5 * Math.PI))
            {
                dRotateAngle =
                     GetStandardAngle(dRotateAngle + Math.PI);
            }
            // Y轴方向与旋转轴方向相反
            float fRoatetAngle =
                   -(float)(dRotateAngle / Math.PI * 180);
            g.m_graphics.TextRenderingHint =
                              TextRenderingHint.SingleBitPerPixel;
            // Graphics.Transform returns a copy, so rotating matrix leaves matrixSave intact. That
            // copy restores the unrotated transform after the label is drawn.
            Matrix matrixSave = g.m_graphics.Transform;
            Matrix matrix = g.m_graphics.Transform;
            matrix.RotateAt(fRoatetAngle, ptText);
            string myAngle = string.Format("角度=<{0:0.0}d", dAngle2);
            g.m_graphics.Transform = matrix;
            g.m_graphics.DrawString(myAngle, SizeFont,
                                SizeTextBrush, ptText, TextFormat);
            g.m_graphics.Transform = matrixSave;
            g.m_pen.Color = crOld;
        }
    }
}
