/*
 * Stand-in for the user32 entry points the jigs call (NativeInterop.NativeMethods), for Mono on
 * Linux, where Mono's dllmap (NativeWin.dll.config) points User32.dll/user32 at this library.
 * Simplifies: window longs are kept in a small table (nothing reads the styles back into X11);
 * capture and focus are only remembered; no key is ever down and a synthetic key event is dropped
 * (the host answers picks from its queue, so there is no pending pick for it to end). Client and
 * screen points are converted for real through X11, loaded when first needed (Mono's WinForms
 * window handles are X11 window ids); without a display the point stays as it is.
 */
#include <dlfcn.h>
#include <stdint.h>

typedef struct { int x, y; } POINT;
typedef void *(*open_display_fn)(const char *);
typedef unsigned long (*root_window_fn)(void *);
typedef int (*translate_fn)(void *, unsigned long, unsigned long, int, int, int *, int *, unsigned long *);
typedef int (*error_handler_fn)(void *, void *);
typedef error_handler_fn (*set_error_handler_fn)(error_handler_fn);
typedef int (*sync_fn)(void *, int);

static struct { intptr_t hwnd; int index; intptr_t value; } longs[64];
static int longs_next;
static intptr_t capture_hwnd, focus_hwnd;
static void *display;
static unsigned long root_window;
static translate_fn translate;
static set_error_handler_fn set_error_handler;
static sync_fn sync_display;
static int x_failed;

static int find_long(intptr_t hwnd, int index)
{
    for (int i = 0; i < 64; i++)
        if (longs[i].hwnd == hwnd && longs[i].index == index)
            return i;
    return -1;
}

uint32_t GetWindowLong(intptr_t hwnd, int index)
{
    int i = find_long(hwnd, index);
    return i < 0 ? 0 : (uint32_t)longs[i].value;
}

intptr_t SetWindowLong(intptr_t hwnd, int index, intptr_t value)
{
    int i = find_long(hwnd, index);
    intptr_t old = i < 0 ? 0 : longs[i].value;
    if (i < 0)
    {
        i = longs_next;
        longs_next = (longs_next + 1) % 64;
    }
    longs[i].hwnd = hwnd;
    longs[i].index = index;
    longs[i].value = value;
    return old;
}

static int on_x_error(void *dpy, void *event)
{
    x_failed = 1;
    return 0;
}

/* Moves the point from window `from` to window `to` (0 = the root, i.e. the screen). */
static int translate_point(unsigned long from, unsigned long to, POINT *pt)
{
    if (!display)
    {
        void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
        open_display_fn open_display = x11 ? (open_display_fn)dlsym(x11, "XOpenDisplay") : 0;
        display = open_display ? open_display(0) : 0;
        if (!display)
            return 0;
        translate = (translate_fn)dlsym(x11, "XTranslateCoordinates");
        set_error_handler = (set_error_handler_fn)dlsym(x11, "XSetErrorHandler");
        sync_display = (sync_fn)dlsym(x11, "XSync");
        root_window_fn root = (root_window_fn)dlsym(x11, "XDefaultRootWindow");
        root_window = root(display);
    }
    int x, y;
    unsigned long child;
    x_failed = 0;
    error_handler_fn old = set_error_handler(on_x_error);
    int ok = translate(display, from ? from : root_window, to ? to : root_window, pt->x, pt->y, &x, &y, &child);
    sync_display(display, 0);
    set_error_handler(old);
    if (!ok || x_failed)
        return 0;
    pt->x = x;
    pt->y = y;
    return 1;
}

int ClientToScreen(intptr_t hwnd, POINT *pt) { return hwnd && translate_point((unsigned long)hwnd, 0, pt); }

int ScreenToClient(intptr_t hwnd, POINT *pt) { return hwnd && translate_point(0, (unsigned long)hwnd, pt); }

intptr_t SetCapture(intptr_t hwnd)
{
    intptr_t old = capture_hwnd;
    capture_hwnd = hwnd;
    return old;
}

intptr_t ReleaseCapture(void)
{
    capture_hwnd = 0;
    return 1;
}

intptr_t SetFocus(intptr_t hwnd)
{
    intptr_t old = focus_hwnd;
    focus_hwnd = hwnd;
    return old;
}

int GetKeyState(int virtual_key) { return 0; }

void keybd_event(unsigned char virtual_key, unsigned char scan_code, int flags, int extra_info) {}
