/*
 * Provides the base for interactive jigs drawn over the active Revit view. It hooks the mouse,
 * paint, key and focus events raised by WndMsgManager, keeps the last cursor position, and hands
 * painting to the virtual Draw and keys to the virtual Key. SetPromptState creates a prompt dialog
 * on first need. The dialog follows the cursor while it is inside JigForm and receives keys and
 * focus changes only while visible, and Dispose unhooks the events and frees it. Model points,
 * screen pixels and JigForm client pixels are converted through the view's crop-box transform and
 * zoom corners, and static helpers measure distances and angles in screen space, where Y grows
 * downward.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.RevitAPI2016;
using NativeInterop;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TelviNex
{
    /// <summary>
    /// Subclasses supply the preview by overriding Draw and may change key handling through Key.
    /// The base Draw draws nothing and the base CreateCurves returns null.
    /// </summary>
    public class XUiJigBase : WndMsgManager, System.IDisposable
    {
        #region Public Methods
        /// <summary>
        /// The four handlers are attached once here and removed in Dispose with new delegates of
        /// the same target and method, which event removal matches by equality.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XUiJigBase(Autodesk.Revit.UI.UIDocument uiDoc)
            : base(uiDoc)
        {
            m_prompDlg = null;
            m_ptCur = System.Drawing.Point.Empty;
            OnMouseActivity += new System.Windows.Forms.MouseEventHandler(this.OnJigMouseActivity);
            OnPaintEvent += new System.Windows.Forms.PaintEventHandler(this.OnJigPaint);
            OnKeyDownEvent += new System.Windows.Forms.KeyEventHandler(OnKeyDown);
            OnFocusEvent += new TelviNex.WndMsgManager.FocusChangeEvent(OnJigFocusChange);
        }

        /// <summary>
        /// Calls base.Dispose before unhooking the handlers, then disposes the prompt dialog and
        /// clears the field, so a second call finds it null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            base.Dispose();
            OnMouseActivity -= new MouseEventHandler(this.OnJigMouseActivity);
            OnPaintEvent -= new PaintEventHandler(this.OnJigPaint);
            OnKeyDownEvent -= new System.Windows.Forms.KeyEventHandler(OnKeyDown);
            OnFocusEvent -= new TelviNex.WndMsgManager.FocusChangeEvent(OnJigFocusChange);
            if (m_prompDlg != null)
            {
                m_prompDlg.Dispose();
                m_prompDlg = null;
            }
        }
        /// <summary>
        /// Either flag keeps a prompt dialog: the first call creates it on the MDI child client
        /// window, and later calls only update its text and modes. With both flags false, the
        /// dialog is disposed and the field cleared. When the window handle is zero the call
        /// returns at once, so an existing dialog keeps its previous state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPromptState(string strPrompt, bool isAutoPrompt, bool isShowControlPromptRect)
        {
            if (isAutoPrompt || isShowControlPromptRect)
            {
                if (m_hMDIActiveChildClientWnd == System.IntPtr.Zero)
                {
                    return;
                }

                if (m_prompDlg == null)
                {
                    // Revit's Color carries only red, green and blue, so the three-argument
                    // FromArgb builds a fully opaque colour.
                    Autodesk.Revit.DB.Color backGroundColor = UiDoc.Application.Application.BackgroundColor;
                    System.Drawing.Color backColor = System.Drawing.Color.FromArgb(backGroundColor.Red, backGroundColor.Green, backGroundColor.Blue);
                    m_prompDlg = new PromptDlg(m_hMDIActiveChildClientWnd, backColor);
                }

                m_prompDlg.SetDlgState(strPrompt, isAutoPrompt, isShowControlPromptRect);
            }
            else
            {
                if (m_prompDlg != null)
                {
                    m_prompDlg.Dispose();
                    m_prompDlg = null;
                }
            }
        }
        /// <summary>
        /// Euclidean distance in pixels, rounded by Convert.ToInt32, which rounds halves to even.
        /// (0,0) to (3,4) gives 5, and (0,0) to (1,1) gives 1.414, rounded to 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int TwoPointDist(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            int nDX = pt1.X - pt2.X;
            int nDY = pt1.Y - pt2.Y;

            double doubleDist = System.Math.Sqrt(nDX * nDX + nDY * nDY);

            return System.Convert.ToInt32(doubleDist);
        }
        /// <summary>
        /// Direction from ptFrom to ptTo in radians, counter-clockwise from +X as seen on screen,
        /// with Y flipped because screen Y grows downward. Right is 0, up (negative Y) is PI/2,
        /// left is PI and down is 3PI/2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double TwoPointAngle(System.Drawing.Point ptFrom, System.Drawing.Point ptTo)
        {
            int nDX = ptTo.X - ptFrom.X;
            int nDY = ptTo.Y - ptFrom.Y;
            // Vertical and horizontal cases come first so the slope divisions below never divide
            // by zero. Equal points land here with nDY 0 and yield PI/2.
            if (nDX == 0)
            {
                return (nDY > 0) ? (System.Math.PI * 1.5) : (System.Math.PI * 0.5);
            }

            if (nDY == 0)
            {
                return (nDX > 0) ? 0.0 : System.Math.PI;
            }

            double doubleDX = nDX;
            double doubleDY = nDY;

            double angle = 0.0;
            // Each quadrant rebuilds the angle from the arctangent of the absolute slope. (1,1)
            // gives 2PI - PI/4 = 7PI/4, (1,-1) gives PI/4, (-1,1) gives PI + PI/4 = 5PI/4, and
            // (-1,-1) gives PI - PI/4 = 3PI/4.
            if (nDX > 0)
            {
                if (nDY > 0)
                {
                    angle = System.Math.PI * 2 - System.Math.Atan(doubleDY / doubleDX);
                }
                else
                {
                    angle = System.Math.Atan((0.0 - doubleDY) / doubleDX);
                }
            }
            else
            {
                if (nDY > 0)
                {
                    angle = System.Math.PI + System.Math.Atan(doubleDY / (0.0 - doubleDX));
                }
                else
                {
                    angle = System.Math.PI - System.Math.Atan(doubleDY / doubleDX);
                }
            }

            // Change the range 
            return GetStandardAngle(angle);
        }
        /// <summary>
        /// Folds an angle into 0 to 2PI. The cast truncates toward zero, so whole turns are removed
        /// and a still-negative remainder gets one turn added. 7.0 becomes 0.717, -7.0 becomes
        /// -0.717 and then 5.566, and exactly 2PI becomes 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetStandardAngle(double dAngle)
        {
            // 转为(0->2PI)区间
            int nCount = (int)(dAngle / (2.0 * System.Math.PI));
            double result = dAngle - nCount * 2.0 * System.Math.PI;
            if (result < 0.0)
            {
                result += (2.0 * System.Math.PI);
            }

            return result;
        }
        /// <summary>
        /// Uses TwoPointAngle's convention: it moves nDistance pixels along dAngle, subtracting the
        /// sine part because screen Y grows downward. From (100,100) with PI/2 and 10 the result is
        /// (100,90), and each component is rounded separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Point OffsetPoint(System.Drawing.Point ptFrom, double dAngle, int nDistance)
        {
            int tX = System.Convert.ToInt32(nDistance * System.Math.Cos(dAngle));
            int tY = System.Convert.ToInt32(nDistance * System.Math.Sin(dAngle));
            return new System.Drawing.Point(ptFrom.X + tX, ptFrom.Y - tY);
        }
        /// <summary>
        /// Orders the pair in place so pt1 has the smaller X. When X is equal, pt1 takes the larger
        /// Y, so (5,3),(5,8) becomes (5,8),(5,3). Equal points stay as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SortTwoPoint(ref System.Drawing.Point pt1, ref System.Drawing.Point pt2)
        {
            if (pt1.X == pt2.X)
            {
                if (pt1.Y < pt2.Y)
                {
                    System.Drawing.Point ptTemp = pt1;
                    pt1 = pt2;
                    pt2 = ptTemp;
                }

                return;
            }

            if (pt1.X > pt2.X)
            {
                System.Drawing.Point ptTemp = pt1;
                pt1 = pt2;
                pt2 = ptTemp;
            }
        }
        /// <summary>
        /// Maps a model point to JigForm client pixels by way of Revit2Screen. An exception here
        /// yields Point.Empty. A failure inside Revit2Screen does not reach this catch, because
        /// that method returns Point.Empty itself, which is then converted as screen (0,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Drawing.Point Revit2Client(Autodesk.Revit.DB.XYZ point)
        {
            try
            {
                System.Drawing.Point ptRecv = this.Revit2Screen(point);
                JigFuncs.Screen2Client(JigForm.Handle, ref ptRecv);
                return ptRecv;
            }
            catch
            {
            }
            return System.Drawing.Point.Empty;
        }

        /// <summary>
        /// Reverse path: client pixels become screen pixels, and Screen2Revit maps them to the view
        /// plane. A failure here or in Screen2Revit gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.XYZ Client2Revit(System.Drawing.Point point)
        {
            try
            {
                JigFuncs.Client2Screen(JigForm.Handle, ref point);
                return this.Screen2Revit(point);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Works in the crop box's own coordinates. The point and both zoom corners go through the
        /// inverse crop transform, and the scale is window width over the corners' X span. Pixel Y
        /// is measured down from the second corner's Y, and the point's depth is dropped. Example:
        /// left 100, right 1100 and corner X 0 to 50 give 20 px per unit, so X 10 lands at pixel
        /// 300. With top 50, corner Y 30 and point Y 25, the pixel Y is 50 + 5 * 20 = 150.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Drawing.Point Revit2Screen(Autodesk.Revit.DB.XYZ point)
        {
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            try
            {
                GetRevitWndRectangle(UiViewActive, ref left, ref top, ref right, ref bottom);
                Autodesk.Revit.DB.Transform trans = ViewActive.CropBox.Transform.Inverse;
                IList<Autodesk.Revit.DB.XYZ> zoomCorners = UiViewActive.GetZoomCorners();
                Autodesk.Revit.DB.XYZ ptIn = trans.OfPoint(point);
                Autodesk.Revit.DB.XYZ ptCorner1 = trans.OfPoint(zoomCorners[0]);
                Autodesk.Revit.DB.XYZ ptCorner2 = trans.OfPoint(zoomCorners[1]);

                double dScale = (double)(right - left) / (ptCorner2.X - ptCorner1.X);

                int nX = left + System.Convert.ToInt32((ptIn.X - ptCorner1.X) * dScale);
                int nY = top + System.Convert.ToInt32((ptCorner2.Y - ptIn.Y) * dScale);

                return new System.Drawing.Point(nX, nY);
            }
            catch
            {
            }
            return System.Drawing.Point.Empty;
        }
        /// <summary>
        /// Gets the window rectangle that Revit2Screen and Screen2Revit treat as the view's pixel
        /// extent. The as cast leaves the reference unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetRevitWndRectangle(Autodesk.Revit.UI.UIView view, ref int left, ref int top, ref int right, ref int bottom)
        {
            Autodesk.Revit.UI.UIView myView = view as Autodesk.Revit.UI.UIView;
            RevitVersionExtension.GetRevitWndRectangle(myView, ref left, ref top, ref right, ref bottom);
        }
        /// <summary>
        /// Reverses Revit2Screen, but takes its scale (units per pixel) from the corners' Y span
        /// over the window height, and measures Y up from the bottom edge. The result is built at Z
        /// 0 in crop-box coordinates, then mapped back through the crop transform. Example: top 50,
        /// bottom 650 and corner Y 0 to 30 give 0.05 units per pixel, so pixel Y 350 becomes 300 *
        /// 0.05 = 15.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.XYZ Screen2Revit(System.Drawing.Point point)
        {
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            try
            {
                GetRevitWndRectangle(UiViewActive, ref left, ref top, ref right, ref bottom);
                Autodesk.Revit.DB.Transform trans = ViewActive.CropBox.Transform.Inverse;
                IList<Autodesk.Revit.DB.XYZ> zoomCorners = UiViewActive.GetZoomCorners();
                Autodesk.Revit.DB.XYZ ptCorner1 = trans.OfPoint(zoomCorners[0]);
                Autodesk.Revit.DB.XYZ ptCorner2 = trans.OfPoint(zoomCorners[1]);

                double dScale = (ptCorner2.Y - ptCorner1.Y) / (bottom - top);

                double dX = ptCorner1.X + (point.X - left) * dScale;
                double dY = ptCorner1.Y + (bottom - point.Y) * dScale;

                Autodesk.Revit.DB.XYZ ptInfo = new Autodesk.Revit.DB.XYZ(dX, dY, 0);
                Autodesk.Revit.DB.Transform transform = ViewActive.CropBox.Transform;
                return transform.OfPoint(ptInfo);
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Records the cursor in client pixels. A prompt dialog, if any, is placed 2 pixels right
        /// of and above the cursor while the cursor in screen pixels lies strictly inside JigForm,
        /// and hidden otherwise. If it would cross JigForm's right edge, it is pulled left by the
        /// overflow. With right 1000, cursor X 950 and width 100, the overflow is 102 - 50 = 52, so
        /// X is 900 and the dialog ends at 1000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJigMouseActivity(object e, System.Windows.Forms.MouseEventArgs g)
        {
            m_ptCur = g.Location;

            if (m_prompDlg != null)
            {
                System.Drawing.Size ofstSize = new System.Drawing.Size(2, 2);
                System.Drawing.Point recvPoint = m_ptCur;
                JigFuncs.Client2Screen(JigForm.Handle, ref recvPoint);

                if (JigForm.Left < recvPoint.X && JigForm.Right > recvPoint.X && JigForm.Top < recvPoint.Y && JigForm.Bottom > recvPoint.Y)
                {
                    if (JigForm.Right - recvPoint.X < m_prompDlg.Width + ofstSize.Width)
                    {
                        int nXoffset = m_prompDlg.Width + ofstSize.Width - (JigForm.Right - recvPoint.X);
                        m_prompDlg.Location = new System.Drawing.Point(recvPoint.X + ofstSize.Width - nXoffset, recvPoint.Y - m_prompDlg.Height - ofstSize.Height);
                        m_prompDlg.DlgVisible(true);
                    }
                    else
                    {
                        m_prompDlg.Location = new System.Drawing.Point(recvPoint.X + ofstSize.Width, recvPoint.Y - m_prompDlg.Height - ofstSize.Height);
                        m_prompDlg.DlgVisible(true);
                    }
                }
                else
                {
                    m_prompDlg.DlgVisible(false);
                }

                // The dialog's mouse-move callback runs only while the dialog is visible and the
                // callback is assigned.
                if (m_prompDlg.Visible && m_prompDlg.MouseMoveArgs != null)
                {
                    m_prompDlg.MouseMoveArgs();
                }
            }
        }

        /// <summary>
        /// Key runs first, so the end type is set, and on Enter the synthetic Escape is sent,
        /// before the visible prompt dialog handles the same key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            Key(e);
            if (m_prompDlg != null && m_prompDlg.Visible)
            {
                m_prompDlg.OnKeyDown(sender, e);
            }
        }

        /// <summary>
        /// Only a visible prompt dialog is told of focus changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJigFocusChange(object e, bool g)
        {
            if (m_prompDlg != null && m_prompDlg.Visible)
            {
                m_prompDlg.OnFocusChangeEvent(e, g);
            }
        }

        /// <summary>
        /// Draw runs for drafting views, and otherwise only when the sketch plane's normal is
        /// parallel to the view direction, either way round. The screen mappings drop depth, so
        /// only a work plane facing the viewer maps as drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJigPaint(object e, System.Windows.Forms.PaintEventArgs g)
        {
            if (ViewActive is Autodesk.Revit.DB.ViewDrafting)
            {
                Draw(g);
            }
            else
            {
                XYZ viewDirection = ViewActive.ViewDirection.Normalize();
                XYZ planNormal = SketchPlane.GetPlane().Normal;
                if (planNormal.IsAlmostEqualTo(viewDirection) || planNormal.IsAlmostEqualTo(viewDirection.Negate()))
                {
                    Draw(g);
                }
            }
        }
        /// <summary>
        /// Sends a synthetic Escape key press and release to end the pending PickPoint. Flag 2 is
        /// the key-up flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndCommand()
        {
            byte escapeKey = 27;
            int keyDownFlags = 0;
            int keyUpFlags = 2;
            NativeMethods.keybd_event(escapeKey, 0, keyDownFlags, 0);
            NativeMethods.keybd_event(escapeKey, 0, keyUpFlags, 0);
        }
        /// <summary>
        /// Called from OnJigPaint with JigForm's paint arguments. Subclasses override it to draw
        /// their preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Draw(System.Windows.Forms.PaintEventArgs paintEventArgs)
        {
        }

        /// <summary>
        /// Enter ends the pick only when a prompt dialog exists and holds a non-empty value:
        /// CmdEndType becomes eEnter and EndCommand synthesises Escape. Enter without such a value
        /// leaves CmdEndType unchanged, Escape records eEscape, and any other key resets it to
        /// eOther.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Key(System.Windows.Forms.KeyEventArgs keyArg)
        {
            if (keyArg.KeyCode == System.Windows.Forms.Keys.Return)
            {
                if (m_prompDlg != null && !string.IsNullOrEmpty(m_prompDlg.GetInputValue()))
                {
                    CmdEndType = ECmdEndType.eEnter;
                    EndCommand();
                }
            }
            else if (keyArg.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                CmdEndType = ECmdEndType.eEscape;
            }
            else
            {
                CmdEndType = ECmdEndType.eOther;
            }
        }

        /// <summary>
        /// The base version returns null, not an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<Autodesk.Revit.DB.Curve> CreateCurves()
        {
            return null;
        }
        /// <summary>
        /// Draws two dashed extension lines beyond the segment's ends, not the segment itself. Each
        /// runs outward from a base point along the segment's direction for 50 times the factor
        /// JigFuncs.RevitToScreenScale gives for the active view. The pen copies JigPen's colour
        /// and width so JigPen is not altered, and it is disposed after both lines are drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawAxisLine(System.Drawing.Graphics graphis, XYZ ptBase1, XYZ ptBase2)
        {
            double dLength = 50.0 * JigFuncs.RevitToScreenScale(UiViewActive, ViewActive);
            XYZ vtNormalized = (ptBase2 - ptBase1).Normalize();
            XYZ ptAxisStart = ptBase1 - vtNormalized * dLength;
            XYZ ptAxisEnd = ptBase2 + vtNormalized * dLength;

            System.Drawing.Point pt1 = Revit2Client(ptBase1);
            System.Drawing.Point pt2 = Revit2Client(ptBase2);
            System.Drawing.Point pt3 = Revit2Client(ptAxisStart);
            System.Drawing.Point pt4 = Revit2Client(ptAxisEnd);
            System.Drawing.Pen pen = new System.Drawing.Pen(JigPen.Color, JigPen.Width);
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            XGraphics xGraphic = new XGraphics(graphis, pen);
            XLine2D xLine1 = new XLine2D(pt1, pt3);
            XLine2D xLine2 = new XLine2D(pt2, pt4);
            xLine1.Draw(xGraphic);
            xLine2.Draw(xGraphic);
            pen.Dispose();
        }
        #endregion
        #region Fields
        /// <summary>
        /// Set by SetPromptState and disposed there or in Dispose. Null means there is no prompt,
        /// and each use in this class checks for that first.
        /// </summary>
        public PromptDlg m_prompDlg;

        /// <summary> The user's form shown beside the jig (null when there is none). </summary>
        public System.Windows.Forms.Form m_UserForm;

        /// <summary>
        /// Last cursor position in JigForm client pixels, updated on each mouse event. It is
        /// Point.Empty until the first one.
        /// </summary>
        protected System.Drawing.Point m_ptCur;

        /// <summary>
        /// Backing field of CmdEndType. It starts as eOther, the zero member.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ECmdEndType cmdEndType;

        #endregion

        /// <summary>
        /// eRtUnknown is the zero member, so an unset value reads as unknown.
        /// </summary>
        public enum EJigResult
        {
            eRtUnknown,
            eRtOk,
            eRtCancel
        }

        /// <summary>
        /// How the last pick ended. The other names are those the 003 and 004 jigs read: the
        /// typed-value end (eEnter) and its reset afterwards (eOther).
        /// </summary>
        public enum ECmdEndType
        {
            eOther,
            eEscape,
            eEnter,
            eKeyWord,
            /// <summary>
            /// Each alias shares a number with one of the first four members, so CmdEndType ==
            /// ePrompt is true whenever eEnter was set. For a shared value, ToString may return any
            /// of its names.
            /// </summary>
            cetByTextBox = eEnter, eJigUserForm = eEnter, ePrompt = eEnter, InputValue = eEnter,
            cetNoName = eOther, eNoEndState = eOther, eContinue = eOther, Normal = eOther
        }

        /// <summary>
        /// How a picked point is reset against the base point: kept (eNoOper), projected on the
        /// line at LineAngle (eByAngle, JigFuncs.GetProjectPoint), put on the nearer of the view's
        /// horizontal and vertical (eByOrtho, GetOrthoPoint), or snapped to the polar axes
        /// (eByAxis, GetAxisPoint). The other names are those the 003 and 004 jigs use, each given
        /// the mode its code runs for it.
        /// </summary>
        public enum EResetPoint
        {
            eNoOper,
            eByAngle,
            eByOrtho,
            eByAxis,
            /// <summary>
            /// Since each alias equals one of the four modes, a switch over EResetPoint may list
            /// only one name per value. A second case for another name of the same mode does not
            /// compile.
            /// </summary>
            eNOReset = eNoOper, Point = eNoOper, rpPipe = eNoOper,
            eProjectPoint = eByAngle, eResetPolar = eByAngle, rpOrthogonal = eByAngle, ePtOnLine = eByAngle,
            eOrthoPoint = eByOrtho, eResetOrtho = eByOrtho, rpHorizontal = eByOrtho, ePtOnLineOrtho = eByOrtho,
            eAxisPoint = eByAxis, eResetAxis = eByAxis, rpAuto = eByAxis, eNONE = eByAxis, ExactEnd = eByAxis
        }

        /// <summary>
        /// Plain wrapper over cmdEndType. Key writes it on each key it handles, and the public
        /// setter lets other code reset it.
        /// </summary>
        public ECmdEndType CmdEndType
        {
            get
            {
                return this.cmdEndType;
            }
            set
            {
                this.cmdEndType = value;
            }
        }
    }

}
