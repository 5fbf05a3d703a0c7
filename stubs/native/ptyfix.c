/*
 * ptyfix: stands in for the modem-line and serial-driver ioctls that a real serial port answers and a
 * pseudo-terminal does not. Loaded with LD_PRELOAD, it lets TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC and
 * TIOCGSERIAL/TIOCSSERIAL succeed on a pseudo-terminal slave (/dev/pts/N), so that Mono's SerialPort.Open
 * (which sets DTR and RTS, and a custom divisor for rates such as 1000000 baud) works on the port of the
 * stand-in device (stubs/device). The modem lines read as all set; serial settings read as zero.
 * Every other call, and these calls on anything else, go to the C library unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <linux/serial.h>

static int is_pty_slave(int fd)
{
	struct stat st;
	/* Unix98 pseudo-terminal slaves have the character device majors 136 to 143. */
	return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int result;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result < 0 && errno == ENOTTY && is_pty_slave(fd)
	    && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC
	        || request == TIOCGSERIAL || request == TIOCSSERIAL)) {
		if (request == TIOCMGET)
			*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
		if (request == TIOCGSERIAL)
			memset(arg, 0, sizeof(struct serial_struct));
		errno = 0;
		return 0;
	}
	return result;
}
