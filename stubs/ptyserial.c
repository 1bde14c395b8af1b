/* Stand-in for a serial adapter's modem-control lines, which a pty lacks: Mono's SerialPort.Open sets DTR and RTS
   with TIOCMGET/TIOCMSET. Loaded by LD_PRELOAD, where those fail with ENOTTY it answers success (no line set). */
#define _GNU_SOURCE
#include <asm/ioctls.h>
#include <dlfcn.h>
#include <errno.h>

int ioctl(int fd, unsigned long request, int *argument)
{
    static int (*real)(int, unsigned long, int *);
    if (!real)
        real = (int (*)(int, unsigned long, int *))dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, argument);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *argument = 0;
        result = 0;
    }
    return result;
}
