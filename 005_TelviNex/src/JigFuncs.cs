/*
 * Provides geometry and Win32 helpers for interactive point picking in the active Revit view. A
 * cursor point is first dropped onto the plane through an origin by PointToPlane. It is then
 * projected onto unbound lines through that origin, built from the view's RightDirection and
 * UpDirection and optionally rotated about ViewDirection, to get fixed-angle, orthogonal or
 * snapped-axis points. Other helpers convert screen and client pixels, estimate model length per
 * pixel, split packed mouse words and read key state through NativeMethods. JigWindowHandle wraps
 * a raw window handle so it can be passed where an IWin32Window is expected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;
using NativeInterop;
using View = Autodesk.Revit.DB.View;
using System.Windows;


namespace TelviNex
{
    public class JigFuncs
    {
        /// <summary>
        /// 从LPARAM中获取X坐标
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int16 LOWORD(int value)
        {
            // 获取低16位
            Int16 xPos = (Int16)(value & 0xFFFF);
            // The cast to Int16 keeps the sign, so a low word of 0xFFFF yields -1, as happens for
            // positions left of the primary screen.
            return xPos;
        }

        /// <summary>
        /// 从LPARAM中获取Y坐标
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int16 HIWORD(int value)
        {
            // 获取高16位
            Int16 yPos = (Int16)(value >> 16);
            // The shift is arithmetic, and the cast keeps only the high word's sign-bearing value;
            // for example 0xFFFE0010 gives -2.
            return yPos;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetProjectPoint(UIDocument UIDoc, XYZ ptUser, XYZ ptOrigin, double dLineAngle)
        {
            View view = UIDoc.ActiveView;

            // Rotating the view's right direction about the view normal by dLineAngle radians
            // gives the line direction; an angle of 0 means horizontal on screen.
            Transform ts = Transform.CreateRotation(view.ViewDirection, dLineAngle);
            XYZ vt = ts.OfVector(view.RightDirection);

            Line line = Line.CreateUnbound(ptOrigin, vt);
            XYZ ptPlane = PointToPlane(ptOrigin, view.ViewDirection, ptUser);
            return line.Project(ptPlane).XYZPoint;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetOrthoPoint(UIDocument UIDoc, XYZ ptUser, XYZ ptOrigin)
        {
            View view = UIDoc.ActiveView;

            Line lineH = Line.CreateUnbound(ptOrigin, view.RightDirection);
            Line lineV = Line.CreateUnbound(ptOrigin, view.UpDirection);

            XYZ ptPlane = PointToPlane(ptOrigin, view.ViewDirection, ptUser);
            XYZ ptHProject = lineH.Project(ptPlane).XYZPoint;
            XYZ ptVProject = lineV.Project(ptPlane).XYZPoint;
            // The nearer of the two axis projections wins; on an exact tie the vertical projection
            // is returned.
            if (ptPlane.DistanceTo(ptHProject) < ptPlane.DistanceTo(ptVProject))
            {
                return ptHProject;
            }
            return ptVProject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetAxisPoint(UIDocument UIDoc, XYZ ptUser, XYZ ptOrigin, double dMinAngle = 1d * Math.PI / 180)
        {
            XYZ ptPlane = PointToPlane(ptOrigin, UIDoc.ActiveView.ViewDirection, ptUser);

            double dis = ptPlane.DistanceTo(ptOrigin);
            // Points almost on the origin give null because no direction can be judged from them.
            if (dis < 0.0032808398950131233)
            {
                return null;
            }

            View view = UIDoc.ActiveView;

            Line lineH = Line.CreateUnbound(ptOrigin, view.RightDirection);
            XYZ ptProject = lineH.Project(ptPlane).XYZPoint;
            // Candidates are tried in a fixed order: horizontal, vertical, then the two 45-degree
            // diagonals, and the first match wins. A candidate needs a projection more than 0.1
            // from the origin and a deviation below dMinAngle (1 degree by default).
            if (ptProject.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(ptProject, ptOrigin, ptPlane) < dMinAngle)
            {
                return ptProject;
            }

            Line lineV = Line.CreateUnbound(ptOrigin, view.UpDirection);
            ptProject = lineV.Project(ptPlane).XYZPoint;
            if (ptProject.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(ptProject, ptOrigin, ptPlane) < dMinAngle)
            {
                return ptProject;
            }

            Transform ts = Transform.CreateRotation(view.ViewDirection, Math.PI / 4);
            XYZ vt = ts.OfVector(view.RightDirection);
            lineH = Line.CreateUnbound(ptOrigin, vt);
            ptProject = lineH.Project(ptPlane).XYZPoint;
            if (ptProject.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(ptProject, ptOrigin, ptPlane) < dMinAngle)
            {
                return ptProject;
            }

            // Rotating UpDirection by the same 45 degrees yields the other diagonal, at 135
            // degrees from right.
            vt = ts.OfVector(view.UpDirection);
            lineV = Line.CreateUnbound(ptOrigin, vt);
            ptProject = lineV.Project(ptPlane).XYZPoint;
            if (ptProject.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(ptProject, ptOrigin, ptPlane) < dMinAngle)
            {
                return ptProject;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Get3PtAngle(XYZ pt1, XYZ ptOrigin, XYZ pt2)
        {
            XYZ v1 = pt1 - ptOrigin;
            XYZ v2 = pt2 - ptOrigin;
            // AngleTo returns an unsigned angle from 0 to pi, so deviations on either side of an
            // axis count the same.
            return v1.AngleTo(v2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Screen2Client(IntPtr hWnd, ref System.Drawing.Point pt)
        {
            return NativeMethods.ScreenToClient(hWnd, ref pt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Client2Screen(IntPtr hWnd, ref System.Drawing.Point pt)
        {
            return NativeMethods.ClientToScreen(hWnd, ref pt);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double RevitToScreenScale(UIView uiView, View view)
        {
            IList<XYZ> corners = uiView.GetZoomCorners();
            XYZ lowerLeft = corners[0];
            XYZ upperRight = corners[1];
            // The zoom corners are mapped into the crop box's frame so that their Y difference
            // measures the visible height along the view's up direction.
            Transform tr = view.CropBox.Transform.Inverse;

            lowerLeft = tr.OfPoint(lowerLeft);
            upperRight = tr.OfPoint(upperRight);

            int left = 0;
            int up = 0;
            int right = 0;
            int bottom = 0;
            GetRevitWndRectangle(uiView, ref left, ref up, ref right, ref bottom);

            double dScale;
            // This gives model length per pixel. For example, 50 units of visible height over a
            // 500-pixel-tall window gives 0.1.
            dScale = (upperRight.Y - lowerLeft.Y) / (bottom - up);
            return dScale;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetRevitWndRectangle(UIView view, ref int left, ref int top, ref int right, ref int bottom)
        {
            Autodesk.Revit.UI.Rectangle rect = view.GetWindowRectangle();
            left = rect.Left;
            top = rect.Top;
            right = rect.Right;
            bottom = rect.Bottom;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ PointToPlane(XYZ ptPlaneOrigin, XYZ vtPlane, XYZ ptUser)
        {
            // Projecting the plane origin onto the line through ptUser along the plane normal
            // gives ptUser moved along that normal into the plane.
            Line line = Line.CreateUnbound(ptUser, vtPlane);

            return line.Project(ptPlaneOrigin).XYZPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PointAtLineLeft(System.Drawing.Point ptCheck, System.Drawing.Point ptStart, System.Drawing.Point ptEnd)
        {
            Transform ts = Transform.CreateRotation(XYZ.BasisZ, XUiJigBase.TwoPointAngle(ptStart, ptEnd));
            XYZ axisX = ts.OfVector(XYZ.BasisX);

            Transform ts1 = Transform.CreateRotation(XYZ.BasisZ, XUiJigBase.TwoPointAngle(ptStart, ptCheck));
            XYZ vt = ts1.OfVector(XYZ.BasisX);

            // Both directions come from XUiJigBase.TwoPointAngle as unit vectors in XY. Their
            // cross product points along +Z only when the check direction turns counterclockwise
            // from the line direction.
            XYZ normal = axisX.CrossProduct(vt).Normalize();
            return normal.IsAlmostEqualTo(XYZ.BasisZ);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetKeyState(Keys keys)
        {
            // The high bit, 0x8000, of the returned state is set while the key is held down.
            return (NativeMethods.GetKeyState((int)keys) & 0x8000) != 0;
        }

    }

    public class JigWindowHandle : IWin32Window
    {
        /// <summary>
        /// Zero until the constructor stores the handle that Handle later returns.
        /// </summary>
        private IntPtr m_hWnd = new IntPtr(0);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JigWindowHandle(System.IntPtr h)
        {
            m_hWnd = h;
        }

        public IntPtr Handle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_hWnd;
            }
        }
    }
}
