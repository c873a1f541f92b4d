/*
 * Stand-in for the Windows libraries that OpenGLV and Cherry call (User32, GDI32, Kernel32 and
 * the WGL part of opengl32), for running under Mono on Linux. It is not part of Cherry: it does
 * just enough over Xlib/GLX for the code to run, and every gl* and glu* call is handed on to
 * Mesa's libGL.so.1 and libGLU.so.1, which this library links against (Mono's dlsym on this
 * library finds them through its dependencies). A window handle here is Mono's X window id.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <GL/glx.h>
#include <dlfcn.h>
#include <strings.h>

static Display *dpy;

static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

static Display *display(void)
{
    if (!dpy) {
        dpy = XOpenDisplay(NULL);
        XSetErrorHandler(ignore_error);
    }
    return dpy;
}

void *GetDC(void *hwnd) { return hwnd; }
int ReleaseDC(void *hwnd, void *dc) { return 1; }
int ChoosePixelFormat(void *dc, void *pfd) { return 1; }
int SetPixelFormat(void *dc, int format, void *pfd) { return 1; }
int DescribePixelFormat(void *dc, int format, unsigned size, void *pfd) { return 1; }

void *wglCreateContext(void *dc)
{
    XWindowAttributes wa;
    XVisualInfo tmpl, *vi;
    GLXContext ctx;
    int n;
    if (!dc || !display() || !XGetWindowAttributes(dpy, (Window)dc, &wa))
        return NULL;
    tmpl.visualid = XVisualIDFromVisual(wa.visual);
    vi = XGetVisualInfo(dpy, VisualIDMask, &tmpl, &n);
    if (!vi)
        return NULL;
    ctx = glXCreateContext(dpy, vi, NULL, True);
    XFree(vi);
    return ctx;
}

int wglMakeCurrent(void *dc, void *rc)
{
    if (!display())
        return 0;
    if (!dc || !rc)
        return glXMakeCurrent(dpy, None, NULL);
    return glXMakeCurrent(dpy, (GLXDrawable)dc, (GLXContext)rc);
}

int wglDeleteContext(void *rc)
{
    if (!rc || !display())
        return 0;
    if (glXGetCurrentContext() == (GLXContext)rc)
        glXMakeCurrent(dpy, None, NULL);
    glXDestroyContext(dpy, (GLXContext)rc);
    return 1;
}

void SwapBuffers(void *dc)
{
    Display *d = glXGetCurrentDisplay();
    if (d && dc) {
        glXSwapBuffers(d, (GLXDrawable)dc);
        XSync(d, False);
    }
}

void *LoadLibrary(const char *name)
{
    void *h = dlopen(name, RTLD_NOW | RTLD_GLOBAL);
    if (!h && strcasecmp(name, "opengl32") == 0)
        h = dlopen("libGL.so.1", RTLD_NOW | RTLD_GLOBAL);
    return h;
}

void *GetProcAddress(void *handle, const char *name) { return dlsym(handle, name); }

/* The high bit is set while the key is down; only the Shift and Control keys are known. */
short GetAsyncKeyState(int vk)
{
    char keys[32];
    KeySym sym;
    KeyCode kc;
    switch (vk) {
    case 0x10: case 0xA0: sym = XK_Shift_L; break;
    case 0xA1: sym = XK_Shift_R; break;
    case 0x11: case 0xA2: sym = XK_Control_L; break;
    case 0xA3: sym = XK_Control_R; break;
    default: return 0;
    }
    if (!display())
        return 0;
    kc = XKeysymToKeycode(dpy, sym);
    XQueryKeymap(dpy, keys);
    return (keys[kc / 8] & (1 << (kc % 8))) ? (short)0x8000 : 0;
}
