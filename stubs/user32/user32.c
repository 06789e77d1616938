/* Stand-in for the Windows user32.dll functions that Form2TeX (001_ClipboadUtility) calls, for Mono on
   an X server: built as user32.dll in the program's folder, where Mono looks first. A window handle is
   an X window: the desktop is the root window, the top-level windows are its children in stacking
   order, a window is visible when it is viewable and its text is its WM_NAME. This host sends no
   clipboard messages, so the clipboard listener functions only accept the window. */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define GW_HWNDNEXT 2
#define GW_CHILD 5

static Display *dpy;
static XErrorHandler saved;

/* X errors of these calls (a window that is gone) give the failure result, as user32 would. */
static int ignore(Display *d, XErrorEvent *e)
{
	return 0;
}

static Display *begin(void)
{
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	saved = XSetErrorHandler(ignore);
	return dpy;
}

static int end(int result)
{
	if (dpy)
		XSync(dpy, False);
	XSetErrorHandler(saved);
	return result;
}

/* The children of w from bottom to top; 0 when w is gone. */
static unsigned children(Window w, Window **list)
{
	Window root, parent;
	unsigned n = 0;

	*list = NULL;
	if (!XQueryTree(dpy, w, &root, &parent, list, &n))
		n = 0;
	return n;
}

static int viewable(Window w)
{
	XWindowAttributes a;

	return XGetWindowAttributes(dpy, w, &a) && a.map_state == IsViewable;
}

int AddClipboardFormatListener(void *hwnd)
{
	return 1;
}

int RemoveClipboardFormatListener(void *hwnd)
{
	return 1;
}

int GetDesktopWindow(void)
{
	if (!begin())
		return end(0);
	return end(DefaultRootWindow(dpy));
}

int GetWindow(int hwnd, int cmd)
{
	Window *list, root, parent, *up;
	unsigned n, i, m;
	int found = 0;

	if (!begin())
		return end(0);
	if (cmd == GW_CHILD)
	{
		n = children(hwnd, &list);
		if (n > 0)
			found = list[n - 1];
		if (list)
			XFree(list);
	}
	else if (cmd == GW_HWNDNEXT && XQueryTree(dpy, hwnd, &root, &parent, &up, &m))
	{
		if (up)
			XFree(up);
		n = children(parent, &list);
		for (i = 1; i < n; i++)
			if (list[i] == (Window)hwnd)
				found = list[i - 1];
		if (list)
			XFree(list);
	}
	return end(found);
}

int IsWindowVisible(int hwnd)
{
	if (!begin())
		return end(0);
	return end(viewable(hwnd));
}

int GetWindowText(int hwnd, char *text, int max)
{
	char *name = NULL;
	int length = 0;

	if (!begin() || max <= 0)
		return end(0);
	if (XFetchName(dpy, hwnd, &name) && name)
	{
		strncpy(text, name, max - 1);
		text[max - 1] = 0;
		length = strlen(text);
		XFree(name);
	}
	else
		text[0] = 0;
	return end(length);
}

/* The class name is not compared: X windows have none in this sense. */
int FindWindow(const char *cls, const char *title)
{
	Window *list;
	char *name;
	unsigned n;
	int found = 0;

	if (!begin())
		return end(0);
	n = children(DefaultRootWindow(dpy), &list);
	while (n > 0 && !found)
	{
		n--;
		name = NULL;
		if (XFetchName(dpy, list[n], &name) && name)
		{
			if (strcmp(name, title) == 0)
				found = list[n];
			XFree(name);
		}
	}
	if (list)
		XFree(list);
	return end(found);
}

int SetForegroundWindow(int hwnd)
{
	if (!begin() || !viewable(hwnd))
		return end(0);
	XRaiseWindow(dpy, hwnd);
	XSetInputFocus(dpy, hwnd, RevertToParent, CurrentTime);
	return end(1);
}
