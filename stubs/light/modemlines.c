/*
 * Part of the stand-in for the USB-serial LED status light (see light.py).
 *
 * Mono's SerialPort.Open reads and sets the DTR/RTS modem lines with ioctl TIOCMGET and
 * TIOCMSET, which a Linux pseudo-terminal refuses with ENOTTY. Loaded with LD_PRELOAD, this
 * answers those two calls for a pseudo-terminal with no lines set, as a USB-serial light would.
 *
 * gcc -shared -fPIC -o modemlines.so modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
