/*
 * Stand-in for Windows' user32.dll, for running RALLALIA under Mono on X11 (Xvfb).
 * Mono's own user32 mapping lacks FindWindow and RegisterWindowMessage; a shared library
 * named user32.dll beside the exe is probed first, so this one is built there.
 * Only the members the project calls: RegisterWindowMessage, FindWindow, PostMessage.
 */
#include <string.h>
#include <stdint.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

static Display *display;

/* One connection for the life of the process, so the atoms it makes stay on the server. */
static Display *open_display(void)
{
    if (!display)
        display = XOpenDisplay(NULL);
    return display;
}

/* The same number for the same name in every process on one display, from 0xC000 up. */
unsigned int RegisterWindowMessage(const char *name)
{
    Display *d = open_display();
    if (!d || !name)
        return 0;
    return 0xC000 + (unsigned int)XInternAtom(d, name, False);
}

/* A client leader (ICCCM: WM_CLIENT_LEADER naming itself) only holds properties for its
 * program, often under the same name, and is no window of the program's: it is skipped. */
static int is_client_leader(Display *d, Window w)
{
    Atom type;
    int format;
    unsigned long items, left;
    unsigned char *data = NULL;
    int leader = 0;
    if (XGetWindowProperty(d, w, XInternAtom(d, "WM_CLIENT_LEADER", False), 0, 1, False,
                           XA_WINDOW, &type, &format, &items, &left, &data) == Success && data) {
        leader = items == 1 && *(Window *)data == w;
        XFree(data);
    }
    return leader;
}

/* The top-level window titled title, as the handle Mono's message loop takes:
 * its first child, the form's client window. 0 when there is none. */
intptr_t FindWindow(const char *class_name, const char *title)
{
    Display *d = open_display();
    Window root, parent, *children, *inner;
    unsigned int count, inner_count, i;
    intptr_t found = 0;
    (void)class_name;
    if (!d || !title || !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count && !found; i++) {
        char *name = NULL;
        if (XFetchName(d, children[i], &name) && name) {
            if (strcmp(name, title) == 0 && !is_client_leader(d, children[i])
                && XQueryTree(d, children[i], &root, &parent, &inner, &inner_count)) {
                if (inner_count > 0)
                    found = (intptr_t)inner[0];
                if (inner)
                    XFree(inner);
            }
            XFree(name);
        }
    }
    if (children)
        XFree(children);
    return found;
}

/* Sends hwnd the ClientMessage that Mono's X11 loop hands to the form's WndProc. */
int PostMessage(intptr_t hwnd, unsigned int msg, uintptr_t wparam, intptr_t lparam)
{
    Display *d = open_display();
    XEvent event;
    if (!d || !hwnd)
        return 0;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = (Window)hwnd;
    event.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)hwnd;
    event.xclient.data.l[1] = (long)msg;
    event.xclient.data.l[2] = (long)wparam;
    event.xclient.data.l[3] = (long)lparam;
    if (!XSendEvent(d, (Window)hwnd, False, NoEventMask, &event))
        return 0;
    XFlush(d);
    return 1;
}
