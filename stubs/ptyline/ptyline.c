/*
 * Stand-in for a serial line's modem signals on a pseudo-terminal, for running the serial link against
 * the stand-in scale on a socat pty pair under Mono on Linux. Mono's SerialPort sets DTR and RTS when it
 * opens a port; a pty has no modem lines and refuses those ioctls, so the open fails. Preloaded
 * (LD_PRELOAD=libptyline.so), this lets the modem-line ioctls on a pty succeed as on a line with the
 * signals wired, and passes every other ioctl through unchanged.
 * Built by ZaldetorIOLib.csproj: gcc -shared -fPIC -o libptyline.so ptyline.c -ldl
 */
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
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret < 0 && errno == ENOTTY &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}
