/* Stand-in for a serial device's modem lines (LD_PRELOAD=libptyshim.so).
 * A pty has no DTR/RTS/CTS/DSR/CD, so TIOCMGET/SET/BIS/BIC fail with ENOTTY and
 * Mono's SerialPort.Open() throws. When that happens, pretend the lines exist:
 * remember DTR/RTS as set, and report CTS, DSR and CD as asserted. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DTR | TIOCM_RTS;   /* output lines as last set */

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc, *bits;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = real(fd, request, arg);
    if (rc == 0 || errno != ENOTTY || !arg)
        return rc;
    bits = arg;
    switch (request) {
    case TIOCMGET: *bits = lines | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR; break;
    case TIOCMSET: lines = *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIS: lines |= *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIC: lines &= ~*bits; break;
    default: return rc;
    }
    errno = 0;
    return 0;
}
