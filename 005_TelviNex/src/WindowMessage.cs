/*
 * Gives names to Win32 window message codes so message handling code can use a readable member,
 * cast to int, instead of a raw number. Each member sets its value explicitly.
 */
using System.Windows.Forms;

namespace TelviNex
{
    public enum WindowMessage
    {
        WM_DESTROY = 0x0002,
        WM_SIZE = 0x0005,
        WM_ERASEBKGND = 0x0014,
        WM_KEYDOWN = 0x0100,
        WM_KEYUP = 0x0101,
        /// <summary>
        /// Members are not in numeric order; that does no harm, because each value is written out.
        /// </summary>
        WM_KILLFOCUS = 0x0008,
        WM_LBUTTONDBLCLK = 0x0203,
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_MOUSEWHEEL = 0x020A,
        WM_MOUSEMOVE = 0x0200,
        WM_PAINT = 0x000F,
        WM_RBUTTONDBLCLK = 0x0206,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONUP = 0x0205,
        WM_SETFOCUS = 0x0007,
        WM_SETCURSOR = 0x0020,
        WM_WINDOWPOSCHANGING = 0x0046,
        WM_WINDOWPOSCHANGED = 0x0047,
        /// <summary>
        /// The MDI members map the Win32 messages sent to an MDI client window.
        /// </summary>
        WM_MDICREATE = 0x0220,
        WM_MDIDESTROY = 0x0221,
        WM_MDIACTIVATE = 0x0222,
        WM_MDIRESTORE = 0x0223,
        WM_MDINEXT = 0x0224,
        WM_MDIMAXIMIZE = 0x0225,
        WM_MDITILE = 0x0226,
        WM_MDICASCADE = 0x0227,
        WM_MDIICONARRANGE = 0x0228,
        WM_MDIGETACTIVE = 0x0229,
        WM_MDISETMENU = 0x0230,
        WM_NCACTIVATE = 0x0086

    }
}
