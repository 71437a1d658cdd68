/* Stand-in for Windows' user32.dll under Mono/X11 (libuser32.so beside the exe).
 * SendMessage does nothing (no rich-text underline), HideCaret/ShowCaret succeed,
 * PrintWindow copies a window's on-screen pixels (children included) into the
 * libgdiplus Graphics that Mono's Graphics.GetHdc() hands out as the "HDC". */
#include <X11/Xlib.h>
#include <X11/Xutil.h>

typedef void GpGraphics, GpImage;
int GdipGetDC(GpGraphics *g, void **hdc);
int GdipReleaseDC(GpGraphics *g, void *hdc);
int GdipCreateBitmapFromScan0(int w, int h, int stride, int fmt, unsigned char *scan0, GpImage **bmp);
int GdipDrawImageI(GpGraphics *g, GpImage *img, int x, int y);
int GdipDisposeImage(GpImage *img);

int SendMessage(void *hwnd, int msg, int wparam, void *lparam) { return 0; }
int HideCaret(void *hwnd) { return 1; }
int ShowCaret(void *hwnd) { return 1; }

static Display *dpy;
static XErrorHandler prev;
static int on_error(Display *d, XErrorEvent *e)
{
    return (d == dpy || !prev) ? 0 : prev(d, e);   /* ignore errors on our own connection */
}

static int max(int a, int b) { return a > b ? a : b; }
static int min(int a, int b) { return a < b ? a : b; }

int PrintWindow(void *hwnd, void *hdc, unsigned int flags)
{
    XWindowAttributes wa, ra;
    XImage *img = NULL;
    GpImage *bmp = NULL;
    Window w = (Window)hwnd, child;
    int ok = 0, rx, ry, x0, y0, x1, y1;

    if (!hdc || (!dpy && !(dpy = XOpenDisplay(NULL))))
        return 0;
    prev = XSetErrorHandler(on_error);
    XSync(dpy, False);
    /* Only a viewable window, and only its part inside the screen, can be read. */
    if (XGetWindowAttributes(dpy, w, &wa) && wa.map_state == IsViewable &&
        XGetWindowAttributes(dpy, wa.root, &ra) &&
        XTranslateCoordinates(dpy, w, wa.root, 0, 0, &rx, &ry, &child)) {
        x0 = max(0, -rx); y0 = max(0, -ry);
        x1 = min(wa.width, ra.width - rx); y1 = min(wa.height, ra.height - ry);
        if (x1 > x0 && y1 > y0)
            img = XGetImage(dpy, w, x0, y0, x1 - x0, y1 - y0, AllPlanes, ZPixmap);
    }
    XSync(dpy, False);
    XSetErrorHandler(prev);
    if (!img)
        return 0;
    if (img->bits_per_pixel == 32) {
        for (int y = 0; y < img->height; y++)
            for (int x = 0; x < img->width; x++)
                img->data[y * img->bytes_per_line + 4 * x + 3] = (char)0xFF;  /* BGRX -> BGRA */
        /* The Graphics is busy while its HDC is out: release it, draw, take it back. */
        if (GdipReleaseDC(hdc, hdc) == 0) {
            if (GdipCreateBitmapFromScan0(img->width, img->height, img->bytes_per_line, 0x26200A,
                                          (unsigned char *)img->data, &bmp) == 0) {
                ok = GdipDrawImageI(hdc, bmp, x0, y0) == 0;
                GdipDisposeImage(bmp);
            }
            GdipGetDC(hdc, &hdc);
        }
    }
    XDestroyImage(img);
    return ok;
}
