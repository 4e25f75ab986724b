/* Stand-in for the Windows desktop's user32.dll, which these machines lack: the five functions
   that LORDELIN.Shared.HelperUtils calls, answered from the X server named by DISPLAY. The window
   that has the input focus is the foreground window; its WM_CLASS class is the class name, its
   _NET_WM_PID the process id and its title (_NET_WM_NAME, else WM_NAME) the window text.
   Built on Linux as libuser32.dll.so, which DllImport("user32.dll") finds beside the program. */
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static int ignore_error(Display *display, XErrorEvent *error)
{
    (void)display;
    (void)error;
    return 0;
}

/* A window that has gone away makes the queries fail instead of ending the program. */
static Display *open_display(void)
{
    XSetErrorHandler(ignore_error);
    return XOpenDisplay(NULL);
}

/* The window's title as UTF-8, or NULL; free it with free(). */
static char *window_title(Display *display, Window window)
{
    XTextProperty property;
    char **list = NULL, *title = NULL;
    int count = 0;
    if (!XGetTextProperty(display, window, &property, XInternAtom(display, "_NET_WM_NAME", False)) &&
        !XGetWMName(display, window, &property))
        return NULL;
    if (Xutf8TextPropertyToTextList(display, &property, &list, &count) >= Success && count > 0)
        title = strdup(list[0]);
    if (list)
        XFreeStringList(list);
    XFree(property.value);
    return title;
}

intptr_t GetForegroundWindow(void)
{
    Display *display = open_display();
    Window focus = None;
    int revert;
    if (!display)
        return 0;
    XGetInputFocus(display, &focus, &revert);
    XCloseDisplay(display);
    return focus == None || focus == PointerRoot ? 0 : (intptr_t)focus;
}

/* CharSet.Unicode: the buffer holds UTF-16 code units; WM_CLASS is Latin-1. */
int GetClassName(intptr_t window, uint16_t *buffer, int max_count)
{
    if (max_count <= 0)
        return 0;
    Display *display = open_display();
    XClassHint hint = { NULL, NULL };
    int length = 0;
    if (display && window && XGetClassHint(display, (Window)window, &hint))
    {
        for (; hint.res_class[length] && length < max_count - 1; length++)
            buffer[length] = (unsigned char)hint.res_class[length];
        XFree(hint.res_name);
        XFree(hint.res_class);
    }
    buffer[length] = 0;
    if (display)
        XCloseDisplay(display);
    return length;
}

/* On Windows no window gives process 0, the idle process, which cannot be inspected; .NET on
   Linux takes 0 for the calling process. So a window whose process is unknown gets an id above
   every Linux pid_max, which no process has. */
#define NO_PROCESS 0x7FFFFFFFu

/* Returns the thread id, which for a process's main thread is its process id. */
uint32_t GetWindowThreadProcessId(intptr_t window, uint32_t *process_id)
{
    Display *display = open_display();
    Atom type;
    int format;
    unsigned long count, remaining;
    unsigned char *data = NULL;
    *process_id = NO_PROCESS;
    if (display && window &&
        XGetWindowProperty(display, (Window)window, XInternAtom(display, "_NET_WM_PID", False), 0, 1, False,
                           XA_CARDINAL, &type, &format, &count, &remaining, &data) == Success &&
        data && count == 1)
        *process_id = (uint32_t)*(unsigned long *)data;
    if (data)
        XFree(data);
    if (display)
        XCloseDisplay(display);
    return *process_id == NO_PROCESS ? 0 : *process_id;
}

/* CharSet.Auto is UTF-8 here, so lengths count UTF-8 bytes. */
int GetWindowTextLength(intptr_t window)
{
    Display *display = open_display();
    char *title = display && window ? window_title(display, (Window)window) : NULL;
    int length = title ? (int)strlen(title) : 0;
    free(title);
    if (display)
        XCloseDisplay(display);
    return length;
}

int GetWindowText(intptr_t window, char *buffer, int max_count)
{
    Display *display = open_display();
    char *title = display && window ? window_title(display, (Window)window) : NULL;
    int length = title ? (int)strlen(title) : 0;
    if (max_count <= 0)
        length = 0;
    else
    {
        if (length > max_count - 1)
            length = max_count - 1;
        memcpy(buffer, title ? title : "", (size_t)length);
        buffer[length] = 0;
    }
    free(title);
    if (display)
        XCloseDisplay(display);
    return length;
}
