/* Stand-in for a desktop's system tray (openbox has none): an XEmbed tray that owns
   _NET_SYSTEM_TRAY_S0 and docks each icon that asks for it, at the top right of the screen.
   It goes to the background once it owns the selection, so programs started after it find it.
   Built and started by stubs/run-in-env. */
#include <X11/Xlib.h>
#include <unistd.h>

int main(void)
{
    Display *d = XOpenDisplay(NULL);
    if (!d)
        return 1;
    Window root = DefaultRootWindow(d);
    XSetWindowAttributes attributes = { .override_redirect = True, .background_pixel = WhitePixel(d, DefaultScreen(d)) };
    Window tray = XCreateWindow(d, root, DisplayWidth(d, DefaultScreen(d)) - 24, 0, 24, 24, 0, CopyFromParent,
                                InputOutput, CopyFromParent, CWOverrideRedirect | CWBackPixel, &attributes);
    XMapWindow(d, tray);
    Atom selection = XInternAtom(d, "_NET_SYSTEM_TRAY_S0", False), opcode = XInternAtom(d, "_NET_SYSTEM_TRAY_OPCODE", False);
    XSetSelectionOwner(d, selection, tray, CurrentTime);
    XClientMessageEvent manager = { .type = ClientMessage, .window = root, .message_type = XInternAtom(d, "MANAGER", False),
                                    .format = 32, .data.l = { CurrentTime, selection, tray } };
    XSendEvent(d, root, False, StructureNotifyMask, (XEvent *)&manager);
    XSync(d, False);
    if (fork())
        _exit(0);
    for (;;)
    {
        XEvent e;
        XNextEvent(d, &e);
        /* SYSTEM_TRAY_REQUEST_DOCK (opcode 0): the icon's window is in data.l[2]. */
        if (e.type == ClientMessage && e.xclient.message_type == opcode && e.xclient.data.l[1] == 0)
        {
            Window icon = e.xclient.data.l[2];
            XReparentWindow(d, icon, tray, 0, 0);
            XResizeWindow(d, icon, 24, 24);
            XMapWindow(d, icon);
            XFlush(d);
        }
    }
}
