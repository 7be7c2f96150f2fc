/*
 * Wraps a native window handle as an IWin32Window and can build one from the current process's
 * main window, so it can be passed where WinForms expects an IWin32Window.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace WELROREN.Units;

public class WindowHandle : IWin32Window
{
    private nint m_hWnd;

    public WindowHandle(nint h)
    {
        m_hWnd = h;
    }

    public nint Handle => m_hWnd;

    public static WindowHandle GetCurrentWindowHandle()
    {
        var currentProcess = Process.GetCurrentProcess();
        var hWnd = currentProcess.MainWindowHandle;
        return new WindowHandle(hWnd);
    }
}
