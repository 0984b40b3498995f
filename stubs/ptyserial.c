/*
 * Stand-in for a serial port's modem lines, LD_PRELOADed into the program. The panel is played
 * through a pseudo-terminal, which has no modem lines, so Mono's SerialPort.Open fails on it
 * when it sets DTR/RTS. This wraps ioctl: TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC that fail
 * with ENOTTY report success instead (TIOCMGET: no line set). Nothing else changes.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg != NULL)
            *(int *)arg = 0;
        errno = 0;
        rc = 0;
    }
    return rc;
}
