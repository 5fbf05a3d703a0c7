/*
 * Stand-in for the J-Link ARM probe library (JLinkARM), with the entry points that
 * Segger.JLinkArm.JLinkArmImport declares, over simulated probes and their targets.
 *
 * The probes on the USB bus are listed in the plain file <tmp>/ulpbt-jlink/probes, one decimal
 * serial number per line (<tmp> is $TMPDIR, or /tmp). The stand-in device writes it when it starts
 * (stubs/device/JLinkRegistry.cs); a test may write it too.
 * Each probe's target keeps its memory in the file <tmp>/ulpbt-jlink/<serial>.img, made when the
 * probe is first opened: flash (256 KiB at 0x00000000, erased = 0xFF) followed by RAM (16 KiB at
 * 0x20000000). Peripheral registers (0x40000000 to 0x5FFFFFFF) are words kept in this process
 * from the last write; a reset clears them. Other addresses are not mapped.
 * The core runs or is halted: Reset leaves it halted after the reset delay, Go runs it.
 * The JTAG pins TMS and TCK keep the level last set.
 * EMU_GetList fills entries of 8 bytes: the serial number, then the host interface (1 = USB).
 * Errors are negative results (Open returns its own static error text, NULL on success).
 * nrfjprog.c includes this file (with JLINK_API defined static) for the same probes and targets.
 */
#include <fcntl.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#ifndef JLINK_API
#define JLINK_API
#endif

#define JL_VERSION 50000
#define JL_FLASH_SIZE 0x40000u
#define JL_RAM_BASE 0x20000000u
#define JL_RAM_SIZE 0x4000u
#define JL_PERIPH_BASE 0x40000000u
#define JL_PERIPH_END 0x60000000u
#define JL_HOSTIF_USB 1
#define JL_MAX_PROBES 32

struct jl_device_info
{
	int32_t SizeOfStruct;
	const char *Name;
};

struct jl_reg
{
	uint32_t addr;
	uint32_t value;
};

static const char *jl_devices[] = { "Cortex-M0" };
static int jl_device = 0;

static uint32_t jl_selected_sn;
static int jl_have_selection;
static int jl_fd = -1;
static uint32_t jl_open_sn;
static int jl_connected;
static int jl_halted;
static int jl_reset_delay_ms;
static int jl_tif;
static uint32_t jl_speed_khz;
static int jl_tms, jl_tck;
static struct jl_reg jl_regs[256];
static int jl_nregs;

static void jl_dir(char *buf, size_t size)
{
	const char *tmp = getenv("TMPDIR");
	snprintf(buf, size, "%s/ulpbt-jlink", tmp && *tmp ? tmp : "/tmp");
}

/* Reads the probe list; returns how many probes are attached (at most max are stored). */
static int jl_list(uint32_t *out, int max)
{
	char path[PATH_MAX], line[64];
	int n = 0;
	FILE *f;
	jl_dir(path, sizeof path);
	strncat(path, "/probes", sizeof path - strlen(path) - 1);
	f = fopen(path, "r");
	if (!f)
		return 0;
	while (fgets(line, sizeof line, f))
	{
		char *end;
		unsigned long sn = strtoul(line, &end, 10);
		if (end == line)
			continue;
		if (n < max)
			out[n] = (uint32_t)sn;
		n++;
	}
	fclose(f);
	return n;
}

static int jl_attached(uint32_t sn)
{
	uint32_t list[JL_MAX_PROBES];
	int i, n = jl_list(list, JL_MAX_PROBES);
	for (i = 0; i < n && i < JL_MAX_PROBES; i++)
		if (list[i] == sn)
			return 1;
	return 0;
}

static int jl_open_image(uint32_t sn)
{
	char path[PATH_MAX];
	int fd;
	jl_dir(path, sizeof path);
	snprintf(path + strlen(path), sizeof path - strlen(path), "/%u.img", sn);
	fd = open(path, O_RDWR);
	if (fd < 0)
	{
		static uint8_t flash[JL_FLASH_SIZE], ram[JL_RAM_SIZE];
		fd = open(path, O_RDWR | O_CREAT | O_EXCL, 0666);
		if (fd < 0)
			return open(path, O_RDWR);
		memset(flash, 0xFF, sizeof flash);
		if (write(fd, flash, sizeof flash) != sizeof flash || write(fd, ram, sizeof ram) != sizeof ram)
		{
			close(fd);
			return -1;
		}
	}
	return fd;
}

/* File offset of a range of target memory in the image, or -1. */
static long jl_offset(uint32_t addr, uint32_t len)
{
	if ((uint64_t)addr + len <= JL_FLASH_SIZE)
		return addr;
	if (addr >= JL_RAM_BASE && (uint64_t)addr + len <= (uint64_t)JL_RAM_BASE + JL_RAM_SIZE)
		return JL_FLASH_SIZE + (addr - JL_RAM_BASE);
	return -1;
}

static int jl_is_reg(uint32_t addr, uint32_t len)
{
	return addr >= JL_PERIPH_BASE && addr < JL_PERIPH_END && len == 4 && (addr & 3) == 0;
}

static int jl_read(uint32_t addr, uint8_t *data, uint32_t len)
{
	long off;
	int i;
	if (!jl_connected)
		return -1;
	if (jl_is_reg(addr, len))
	{
		uint32_t v = 0;
		for (i = 0; i < jl_nregs; i++)
			if (jl_regs[i].addr == addr)
				v = jl_regs[i].value;
		for (i = 0; i < 4; i++)
			data[i] = (uint8_t)(v >> (8 * i));
		return 0;
	}
	off = jl_offset(addr, len);
	if (off < 0 || pread(jl_fd, data, len, off) != (ssize_t)len)
		return -1;
	return 0;
}

static int jl_write(uint32_t addr, const uint8_t *data, uint32_t len)
{
	long off;
	int i;
	if (!jl_connected)
		return -1;
	if (jl_is_reg(addr, len))
	{
		uint32_t v = data[0] | data[1] << 8 | data[2] << 16 | (uint32_t)data[3] << 24;
		for (i = 0; i < jl_nregs; i++)
			if (jl_regs[i].addr == addr)
				break;
		if (i == (int)(sizeof jl_regs / sizeof jl_regs[0]))
			return -1;
		if (i == jl_nregs)
			jl_nregs++;
		jl_regs[i].addr = addr;
		jl_regs[i].value = v;
		return 0;
	}
	off = jl_offset(addr, len);
	if (off < 0 || pwrite(jl_fd, data, len, off) != (ssize_t)len)
		return -1;
	return 0;
}

JLINK_API int JLINKARM_EMU_SelectByUSBSN(uint32_t serialNumber)
{
	if (!jl_attached(serialNumber))
		return -1;
	jl_selected_sn = serialNumber;
	jl_have_selection = 1;
	return 0;
}

JLINK_API uint8_t JLINKARM_SelectUSB(short port)
{
	uint32_t list[JL_MAX_PROBES];
	int n = jl_list(list, JL_MAX_PROBES);
	if (port < 0 || port >= n || port >= JL_MAX_PROBES)
		return 1;
	jl_selected_sn = list[port];
	jl_have_selection = 1;
	return 0;
}

JLINK_API int JLINKARM_EMU_GetList(int hostIFs, uint32_t *connectInfo, int maxInfos)
{
	uint32_t list[JL_MAX_PROBES];
	int i, n;
	if (!(hostIFs & JL_HOSTIF_USB))
		return 0;
	n = jl_list(list, JL_MAX_PROBES);
	for (i = 0; connectInfo && i < n && i < maxInfos && i < JL_MAX_PROBES; i++)
	{
		connectInfo[2 * i] = list[i];
		connectInfo[2 * i + 1] = JL_HOSTIF_USB;
	}
	return n;
}

JLINK_API void JLINKARM_Close(void)
{
	if (jl_fd >= 0)
		close(jl_fd);
	jl_fd = -1;
	jl_connected = 0;
}

JLINK_API const char *JLINKARM_Open(void)
{
	uint32_t list[JL_MAX_PROBES];
	uint32_t sn;
	int n = jl_list(list, JL_MAX_PROBES);
	if (jl_have_selection)
	{
		if (!jl_attached(jl_selected_sn))
			return "The selected emulator is not connected";
		sn = jl_selected_sn;
	}
	else if (n == 0)
		return "No emulator found";
	else
		sn = list[0];
	if (jl_fd >= 0 && jl_open_sn == sn)
		return NULL;
	JLINKARM_Close();
	jl_fd = jl_open_image(sn);
	if (jl_fd < 0)
		return "Could not open the target memory";
	if (jl_open_sn != sn)
		jl_nregs = 0;
	jl_open_sn = sn;
	jl_halted = 0;
	return NULL;
}

JLINK_API int JLINKARM_Connect(void)
{
	if (jl_fd < 0)
		return -1;
	jl_connected = 1;
	return 0;
}

JLINK_API uint8_t JLINKARM_IsConnected(void)
{
	return (uint8_t)jl_connected;
}

JLINK_API int JLINKARM_DEVICE_GetInfo(int deviceIndex, struct jl_device_info *info)
{
	int count = (int)(sizeof jl_devices / sizeof jl_devices[0]);
	if (deviceIndex < 0)
		return count;
	if (deviceIndex >= count || !info || info->SizeOfStruct < (int32_t)sizeof *info)
		return -1;
	info->Name = jl_devices[deviceIndex];
	return 0;
}

JLINK_API uint32_t JLINKARM_GetDLLVersion(void)
{
	return JL_VERSION;
}

JLINK_API int JLINKARM_GetSN(void)
{
	return jl_fd >= 0 ? (int)jl_open_sn : -1;
}

JLINK_API void JLINKARM_SetResetDelay(int delayMs)
{
	jl_reset_delay_ms = delayMs;
}

JLINK_API int JLINKARM_Reset(void)
{
	if (!jl_connected)
		return -1;
	if (jl_reset_delay_ms > 0)
		usleep((useconds_t)jl_reset_delay_ms * 1000);
	jl_nregs = 0;
	jl_halted = 1;
	return 0;
}

JLINK_API uint8_t JLINKARM_IsHalted(void)
{
	return (uint8_t)jl_halted;
}

JLINK_API uint8_t JLINKARM_Halt(void)
{
	if (!jl_connected)
		return 1;
	jl_halted = 1;
	return 0;
}

JLINK_API void JLINKARM_Go(void)
{
	if (jl_connected)
		jl_halted = 0;
}

JLINK_API int JLINKARM_TIF_Select(int tifInterface)
{
	if (tifInterface != 0 && tifInterface != 1)	/* 0 JTAG, 1 SWD */
		return 1;
	jl_tif = tifInterface;
	return 0;
}

JLINK_API void JLINKARM_SetSpeed(uint32_t speed)
{
	jl_speed_khz = speed;
}

JLINK_API void JLINKARM_ClrTMS(void) { jl_tms = 0; }
JLINK_API void JLINKARM_SetTMS(void) { jl_tms = 1; }
JLINK_API void JLINKARM_ClrTCK(void) { jl_tck = 0; }
JLINK_API void JLINKARM_SetTCK(void) { jl_tck = 1; }

/* Knows "device = <name>" (the target device, one of jl_devices). */
JLINK_API int JLINKARM_ExecCommand(const char *command, char *error, int bufferSize)
{
	const char *msg = NULL;
	int i;
	if (strncasecmp(command, "device", 6) == 0 && strchr(command, '='))
	{
		const char *name = strchr(command, '=') + 1;
		while (*name == ' ')
			name++;
		msg = "Unknown device";
		for (i = 0; i < (int)(sizeof jl_devices / sizeof jl_devices[0]); i++)
			if (strcasecmp(name, jl_devices[i]) == 0)
			{
				jl_device = i;
				msg = NULL;
			}
	}
	else
		msg = "Unknown command";
	if (error && bufferSize > 0)
		snprintf(error, (size_t)bufferSize, "%s", msg ? msg : "");
	return msg ? -1 : 0;
}

JLINK_API int JLINKARM_ReadMem(uint32_t address, uint32_t numBytes, uint8_t *pData)
{
	return jl_read(address, pData, numBytes);
}

/* Typed reads: little-endian items; each status is 0 when read; returns the items read, or -1. */
static int jl_read_items(uint32_t address, uint32_t numItems, void *pData, uint8_t *pStatus, int width)
{
	uint32_t i, n;
	int j;
	for (i = 0; i < numItems; i++)
	{
		uint8_t b[4];
		uint32_t v = 0;
		if (jl_read(address + i * width, b, (uint32_t)width) != 0)
			break;
		for (j = 0; j < width; j++)
			v |= (uint32_t)b[j] << (8 * j);
		if (width == 1)
			((uint8_t *)pData)[i] = (uint8_t)v;
		else if (width == 2)
			((uint16_t *)pData)[i] = (uint16_t)v;
		else
			((uint32_t *)pData)[i] = v;
		if (pStatus)
			pStatus[i] = 0;
	}
	n = i;
	for (; i < numItems; i++)
		if (pStatus)
			pStatus[i] = 1;
	return n == 0 && numItems > 0 ? -1 : (int)n;
}

JLINK_API int JLINKARM_ReadMemU8(uint32_t address, uint32_t numItems, uint8_t *pData, uint8_t *pStatus)
{
	return jl_read_items(address, numItems, pData, pStatus, 1);
}

JLINK_API int JLINKARM_ReadMemU16(uint32_t address, uint32_t numItems, uint16_t *pData, uint8_t *pStatus)
{
	return jl_read_items(address, numItems, pData, pStatus, 2);
}

JLINK_API int JLINKARM_ReadMemU32(uint32_t address, uint32_t numItems, uint32_t *pData, uint8_t *pStatus)
{
	return jl_read_items(address, numItems, pData, pStatus, 4);
}

JLINK_API int JLINKARM_WriteMem(uint32_t address, uint32_t numBytes, const uint8_t *pData)
{
	return jl_write(address, pData, numBytes) == 0 ? (int)numBytes : -1;
}

static int jl_write_item(uint32_t address, uint32_t v, int width)
{
	uint8_t b[4];
	int j;
	for (j = 0; j < width; j++)
		b[j] = (uint8_t)(v >> (8 * j));
	return jl_write(address, b, (uint32_t)width);
}

JLINK_API int JLINKARM_WriteU8(uint32_t address, uint8_t data)
{
	return jl_write_item(address, data, 1);
}

JLINK_API int JLINKARM_WriteU16(uint32_t address, uint16_t data)
{
	return jl_write_item(address, data, 2);
}

JLINK_API int JLINKARM_WriteU32(uint32_t address, uint32_t data)
{
	return jl_write_item(address, data, 4);
}
