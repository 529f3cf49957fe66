/* Stand-in for a fix that Mono 6.8 lacks, so that System.IO.Ports.SerialPort can open a pty (the
 * socat pair EcuSim answers on). Opening a port, Mono reads and sets the modem lines (DTR, RTS)
 * with ioctl TIOCMGET/TIOCMSET; a pty has none, Linux answers ENOTTY and Open throws "Inappropriate
 * ioctl for device". Later Mono versions take that answer as success for pseudo-ttys; loaded with
 * LD_PRELOAD, this does the same and passes every other ioctl through unchanged.
 *
 *   gcc -shared -fPIC -o /tmp/libptyshim.so stubs/EcuSim/ptyshim.c -ldl
 *   LD_PRELOAD=/tmp/libptyshim.so mono ...
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        /* No modem lines: all of them read as off, and setting them does nothing. */
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
