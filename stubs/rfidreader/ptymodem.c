/* Stand-in for the modem control lines (DTR/RTS) of a real serial port, for use with
 * rfidreader.py: a pty has none, and Mono's SerialPort.Open sets RTS through TIOCMGET/TIOCMSET,
 * which a pty refuses (ENOTTY). Preloaded into mono (LD_PRELOAD=.../ptymodem.so), it lets those
 * modem-line calls succeed on a pty; every other ioctl goes to the C library unchanged.
 * Build: gcc -shared -fPIC -o ptymodem.so ptymodem.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl) real_ioctl = dlsym(RTLD_NEXT, "ioctl");
    r = real_ioctl(fd, request, arg);
    if (r == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg) *(int *)arg = 0;
        return 0;
    }
    return r;
}
