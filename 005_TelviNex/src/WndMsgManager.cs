using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TelviNex
{
    /// <summary>
    /// Base of the jigs: lays the transparent JigForm over the active view's window and passes
    /// its mouse, paint, key and focus messages on as events. Dispose closes the form.
    /// </summary>
    public class WndMsgManager : IDisposable
    {
        public delegate void FocusChangeEvent(object sender, bool bHadFocus);

        public event MouseEventHandler OnMouseActivity;
        public event PaintEventHandler OnPaintEvent;
        public event KeyEventHandler OnKeyDownEvent;
        public event FocusChangeEvent OnFocusEvent;
        public event EventHandler OnMouseLeaveFormClientEvent;
        public event EventHandler OnMouseMoveIntoFormClientEvent;

        public WndMsgManager(UIDocument uiDoc)
        {
            UiDoc = uiDoc;
            ViewActive = uiDoc.ActiveView;
            SketchPlane = ViewActive.SketchPlane;
            UiViewActive = uiDoc.GetOpenUIViews().First(v => v.ViewId.IntegerValue == ViewActive.Id.IntegerValue);
            JigPen = new System.Drawing.Pen(System.Drawing.Color.Black, 1);

            // The form covers the view's window exactly, so its client points are the view's.
            Autodesk.Revit.DB.Rectangle rect = UiViewActive.GetWindowRectangle();
            JigForm = new JigTransparentForm();
            JigForm.StartPosition = FormStartPosition.Manual;
            JigForm.Bounds = new System.Drawing.Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            JigForm.KeyPreview = true;
            JigForm.MouseMove += (sender, e) => { OnMouseActivity?.Invoke(sender, e); JigForm.Invalidate(); };
            JigForm.Paint += (sender, e) => OnPaintEvent?.Invoke(sender, e);
            JigForm.KeyDown += (sender, e) => OnKeyDownEvent?.Invoke(sender, e);
            JigForm.Activated += (sender, e) => OnFocusEvent?.Invoke(sender, true);
            JigForm.Deactivate += (sender, e) => OnFocusEvent?.Invoke(sender, false);
            JigForm.MouseLeave += (sender, e) => OnMouseLeaveFormClientEvent?.Invoke(sender, e);
            JigForm.MouseEnter += (sender, e) => OnMouseMoveIntoFormClientEvent?.Invoke(sender, e);
            JigForm.Show();
            // The prompt dialog is owned by this client window.
            m_hMDIActiveChildClientWnd = JigForm.Handle;
        }

        public void Dispose()
        {
            JigForm.Close();
            JigForm.Dispose();
            JigPen.Dispose();
        }

        /// <summary> Picks a point in the view; null when the pick is cancelled. </summary>
        protected XYZ PickPointOrNull(string strPrompt)
        {
            try
            {
                return UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                return null;
            }
        }

        public UIDocument UiDoc { get; }

        public UIView UiViewActive { get; }

        public Autodesk.Revit.DB.View ViewActive { get; }

        public SketchPlane SketchPlane { get; }

        /// <summary> The overlay the previews are painted on. </summary>
        public System.Windows.Forms.Form JigForm { get; }

        public System.Drawing.Pen JigPen { get; }

        public IntPtr m_hMDIActiveChildClientWnd;
    }
}
