/* Stand-in for the modem-control lines of a serial cable (for garmin_device.py's terminal).
 * Mono's SerialPort reads and sets DTR/RTS with TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC when it opens
 * a port; a pseudo-terminal has no such lines and refuses with ENOTTY. Loaded with LD_PRELOAD,
 * this keeps those lines per descriptor in memory for pseudo-terminals and passes every other
 * ioctl through. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int lines[1024];

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pseudo-terminal slaves have majors 136-143 */
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    if (fd >= 0 && fd < 1024 && is_pty(fd)) {
        int *bits = (int *)arg;
        switch (request) {
        case TIOCMGET: *bits = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return 0;
        case TIOCMSET: lines[fd] = *bits; return 0;
        case TIOCMBIS: lines[fd] |= *bits; return 0;
        case TIOCMBIC: lines[fd] &= ~*bits; return 0;
        }
    }
    return real_ioctl(fd, request, arg);
}
