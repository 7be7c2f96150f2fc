using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace TelviNex
{
    /// <summary>
    /// WindowHandle class used to encapsulte window handle and 
    /// implement IWin32Window.
    /// </summary>
    public class WindowHandle : IWin32Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="h">窗口句柄</param>
        public WindowHandle(IntPtr h)
        {
            // The handle is stored as given; a zero handle is accepted and wrapped unchanged.
            mHwnd = h;
        }

        #region IWin32Window 接口实现
        //这和直接从 Form 继承并 override Handle 属性是一样的
        public IntPtr Handle => mHwnd;

        #endregion

        /// <summary>
        /// 获得当前窗口句柄
        /// </summary>
        /// <returns></returns>
        public static WindowHandle GetCurrentWindowHandle()
        {
            //获取当前进程的主窗口句柄
            Process p = Process.GetCurrentProcess();
            // MainWindowHandle is zero when the process has no visible main window, and that zero
            // is returned wrapped like any other handle.
            IntPtr h = p.MainWindowHandle;
            return new WindowHandle(h);
        }

        private IntPtr mHwnd = default(IntPtr);
    }
}
