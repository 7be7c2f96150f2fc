/*
 * Provides window and process helpers: wrap a raw window handle as an IWin32Window owner, restore
 * and bring forward another process's main window, launch a file by path, and hide a form from the
 * taskbar.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// 该类实现了IWin32Window接口,保存窗体的句柄并实现Handle属性,可用于窗体的模式调用.
    /// </summary>
    public class HYWindowHandle : IWin32Window
    {
        private IntPtr _hwnd;

        public HYWindowHandle(IntPtr h)
        {
            // The handle is stored as given and Handle returns it unchanged, so a native handle
            // can serve as the owner of a modal form.
            this._hwnd = h;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }

    /// <summary>
    /// 进程处理函数
    /// </summary>
    public class HYProcessTools
    {
        /// <summary>
        /// 处理重叠实例
        /// </summary>
        /// <param name="instance"></param>
        public static void HandleRunningInstance(Process instance)
        {
            // The window is restored first so that it is visible when it is brought to the
            // foreground on the next line.
            ShowWindowAsync(instance.MainWindowHandle, 1); ////SW_SHOWNORMAL
            SetForegroundWindow(instance.MainWindowHandle);
        }

        /// <summary>
        /// 处理重叠实例
        /// </summary>
        /// <param name="fileName"></param>
        public static void HandleRunningInstance(String fileName)
        {
            // Null, empty or missing paths return silently, so Process.Start is never reached with
            // them.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return;
            }

            Process instance =  Process.Start(fileName);
        }

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);


        /// <summary>
        /// 设置form不在任务栏显示
        /// </summary>
        /// <param name="form"></param>
        public void ShowInTaskbarChange(Form form)
        {
            form.ShowInTaskbar = false;
        }

    }
}
