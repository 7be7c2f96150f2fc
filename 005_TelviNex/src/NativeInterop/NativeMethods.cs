/*
 * Declares Win32 functions from user32 and gdi32 for window lookup, painting, input, coordinate
 * conversion and window-style or window-procedure changes, along with the structs and callback
 * delegates their signatures need. The class holds no state and no logic: each member maps
 * straight onto a native export, and callers such as JigTransparentForm pair a read with a write,
 * such as GetWindowLong before SetWindowLong.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Text;

#pragma warning disable IDE0060 // 删除未使用的参数

namespace NativeInterop
{
    internal class NativeMethods
    {
        /// <summary>
        /// With CharSet.Ansi and ExactSpelling false, the runtime looks for the plain export name
        /// and also the name with an A suffix, so the text functions below bind to their ANSI
        /// versions.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
        /// <summary>
        /// The device context returned by GetDC belongs to the window's class or system cache and
        /// is normally handed back with ReleaseDC when the caller is done.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("Gdi32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr GetBkColor(IntPtr hdc);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWndChildAfter, string className, string windowName);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr FindWindow(string className, string windowName);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr GetLastActivePopup(IntPtr hWnd);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr AnyPopup();
        /// <summary>
        /// The StringBuilder needs a capacity of at least maxCount; the return value is the number
        /// of characters copied, and 0 means an empty title or a failure.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int SetWindowText(IntPtr hWnd, string text);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr ReleaseCapture();
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr SetCapture(IntPtr hWnd);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr SetFocus(IntPtr hWnd);
        /// <summary>
        /// flags takes keybd_event bits such as 0x2 for key-up; a key-down call is normally
        /// followed by a matching key-up call.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern void keybd_event(byte virtualKey, byte scanCode, int flags, int extraInfo);
        /// <summary>
        /// For all three enumerators, the callback returns true to go on to the next window and
        /// false to stop the enumeration early.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr EnumThreadWindows(IntPtr threadId, WindowEnumProc callback, IntPtr lParam);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr EnumWindows(WindowEnumProc callback, IntPtr lParam);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr EnumChildWindows(IntPtr hWndParent, WindowEnumProc callback, IntPtr lParam);
        /// <summary>
        /// The only declaration here with SetLastError true, so after a 0 return
        /// Marshal.GetLastWin32Error holds the failure code.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr WindowFromPoint(Point point);
        /// <summary>
        /// keyState must be a 256-byte array, one entry per virtual-key code, and the high bit of
        /// an entry is set while that key is down.
        /// </summary>
        [DllImport("user32 ", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int GetKeyboardState(byte[] keyState);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int GetKeyState(int virtualKey);
        /// <summary>
        /// ToAscii writes up to two characters into charBuffer and returns how many it wrote; a
        /// negative or zero value means no single translated character.
        /// </summary>
        [DllImport("user32 ", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int ToAscii(int virtualKey, int scanCode, byte[] keyState, byte[] charBuffer, int flags);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CallWindowProc(IntPtr prevWndFunc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// ClientToScreen and ScreenToClient convert the Point in place through the ref parameter
        /// and return false on failure.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool ClientToScreen(IntPtr hWnd, ref Point point);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool ScreenToClient(IntPtr hWnd, ref Point point);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr newLong);
        /// <summary>
        /// A delegate passed as a window procedure must stay referenced by the caller for as long
        /// as the window uses it, or the garbage collector may free it while native code still
        /// calls it.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int index, WindowProc newProc);
        /// <summary>
        /// user32 exports SetWindowLongPtr only in its 64-bit build, so a 32-bit process has to use
        /// the SetWindowLong overloads above.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int index, IntPtr newLong);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int index, WindowProc newProc);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CallWindowProc(IntPtr prevWndFunc, IntPtr hWnd, IntPtr msg, IntPtr wParam, IntPtr lParam);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern IntPtr DefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int SendMessageA(IntPtr hWnd, int msg, IntPtr wParam, StringBuilder lParam);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// GetWindowRect fills screen coordinates of the whole window, while GetClientRect gives
        /// client coordinates whose Left and Top are 0.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int GetWindowRect(IntPtr hWnd, out NativeRect rect);
        [DllImport("User32.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
        public static extern int GetClientRect(IntPtr hWnd, out NativeRect rect);
        /// <summary>
        /// BeginPaint and EndPaint are paired inside WM_PAINT handling, passing the same
        /// PaintStruct to both.
        /// </summary>
        [DllImport("User32.dll",CharSet = CharSet.Auto)]
        public static extern IntPtr BeginPaint(IntPtr hWnd, ref PaintStruct paint);
        [DllImport("User32.dll",CharSet = CharSet.Auto)]
        public static extern bool EndPaint(IntPtr hWnd, ref PaintStruct paint);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr UpdateWindow(IntPtr hWnd);
        /// <summary>
        /// Returns uint so that callers can OR style bits such as 0x80000 into the result without
        /// sign handling.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern uint GetWindowLong(IntPtr hWnd, int index);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);
        /// <summary>
        /// colorKey is a COLORREF in 0x00BBGGRR order, alpha ranges 0 to 255, and flags picks which
        /// applies: 1 for the color key, 2 for alpha.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SetLayeredWindowAttributes(IntPtr hWnd, int colorKey, int alpha, int flags);
        /// <summary>
        /// Four ints in the native RECT order; struct fields are laid out sequentially by default,
        /// so the field order must not change.
        /// </summary>
        public struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        /// <summary>
        /// Mirrors the native PAINTSTRUCT: the eight Reserved ints take the place of its 32
        /// reserved bytes so that the struct keeps its native size.
        /// </summary>
        public struct PaintStruct
        {
            public IntPtr Hdc;
            public int Erase;
            /// <summary>
            /// Rectangle is also four ints, so the native right and bottom edges arrive in its
            /// Width and Height fields rather than a size.
            /// </summary>
            public Rectangle PaintArea;
            public int Restore;
            public int IncUpdate;
            public int Reserved1;
            public int Reserved2;
            public int Reserved3;
            public int Reserved4;
            public int Reserved5;
            public int Reserved6;
            public int Reserved7;
            public int Reserved8;
        }
        /// <summary>
        /// Matches the native window procedure; its IntPtr result goes back to the system as the
        /// message's result.
        /// </summary>
        public delegate IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        public delegate bool WindowEnumProc(IntPtr hwnd, IntPtr lParam);
    }
}

#pragma warning restore IDE0060 // 删除未使用的参数
