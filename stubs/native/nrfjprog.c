/*
 * Stand-in for the nrfjprog programming library (nrfjprog.dll), with the entry points of
 * Ulpbt.NrfjprogImport that callers reach: open_dll/close_dll, enum_usb_emu_serial_numbers,
 * select_emu, pin_reset(_ignore_pall), halt, go, unchecked_read_u32/unchecked_write_u32,
 * erase_all and write_and_verify_hex_file_from_path.
 *
 * Like the library it stands in for, it works through the J-Link probe library: it includes
 * JLinkARM.c, so it sees the same simulated probes and targets (the probe list in
 * <tmp>/ulpbt-jlink/probes, one serial number per line, written by the stand-in device; each
 * target's memory in <tmp>/ulpbt-jlink/<serial>.img, flash first). open_dll needs the J-Link
 * library file it is given to exist.
 * erase_all sets the whole flash to 0xFF. write_and_verify_hex_file_from_path reads an Intel HEX
 * file (records 00 data, 01 end of file, 02 extended segment address, 04 extended linear address,
 * 03/05 start address; every record's checksum checked) in full before it writes anything;
 * writing flash can only clear bits, as on the chip, and the result is read back and compared.
 * Errors are the codes of Ulpbt.NrfjprogError.
 */
#define JLINK_API static
#include "JLinkARM.c"

enum
{
	SUCCESS = 0,
	JLINKARM_DLL_NOT_FOUND = 1,
	JLINKARM_DLL_NOT_OPEN = 3,
	EMULATOR_COULD_NOT_BE_OPENED = 4,
	OUT_OF_MEMORY = 5,
	COULD_NOT_CONNECT = 7,
	JLINKARM_DLL_ERROR = 8,
	INVALID_OPERATION = 10,
	INVALID_PARAMETER = 11,
	INVALID_HEX_FILE = 13,
	FILE_IO_ERROR = 15,
	VERIFICATION_FAILED = 16,
	NOT_ALLOWED_BY_NVMC = 18
};

typedef void (*log_callback)(const char *message);
typedef void (*error_callback)(int code);

static int dll_open;
static int emu_selected;
static log_callback log_cb;

/* UTF-16 (as the caller marshals LPWStr) to UTF-8; the BMP is enough for paths. */
static void from_utf16(const uint16_t *w, char *out, size_t size)
{
	size_t n = 0;
	for (; *w && n + 4 < size; w++)
	{
		if (*w < 0x80)
			out[n++] = (char)*w;
		else if (*w < 0x800)
		{
			out[n++] = (char)(0xC0 | (*w >> 6));
			out[n++] = (char)(0x80 | (*w & 0x3F));
		}
		else
		{
			out[n++] = (char)(0xE0 | (*w >> 12));
			out[n++] = (char)(0x80 | ((*w >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (*w & 0x3F));
		}
	}
	out[n] = 0;
}

static void nrf_log(const char *message)
{
	if (log_cb)
		log_cb(message);
}

uint32_t open_dll(const uint16_t *jlink_arm_dll_path, log_callback log, error_callback err)
{
	char path[PATH_MAX];
	(void)err;
	if (dll_open)
		return INVALID_OPERATION;
	if (!jlink_arm_dll_path)
		return INVALID_PARAMETER;
	from_utf16(jlink_arm_dll_path, path, sizeof path);
	if (access(path, R_OK) != 0)
		return JLINKARM_DLL_NOT_FOUND;
	log_cb = log;
	dll_open = 1;
	nrf_log("J-Link library opened");
	return SUCCESS;
}

void close_dll(void)
{
	if (!dll_open)
		return;
	JLINKARM_Close();
	emu_selected = 0;
	dll_open = 0;
	log_cb = NULL;
}

uint32_t enum_usb_emu_serial_numbers(uint32_t *serial_numbers, uint32_t serial_numbers_len, uint32_t *num_available)
{
	uint32_t info[2 * JL_MAX_PROBES];
	int i, n;
	if (!dll_open)
		return JLINKARM_DLL_NOT_OPEN;
	if (!num_available || (serial_numbers_len > 0 && !serial_numbers))
		return INVALID_PARAMETER;
	n = JLINKARM_EMU_GetList(JL_HOSTIF_USB, info, JL_MAX_PROBES);
	for (i = 0; i < n && i < JL_MAX_PROBES && (uint32_t)i < serial_numbers_len; i++)
		serial_numbers[i] = info[2 * i];
	*num_available = (uint32_t)n;
	return SUCCESS;
}

uint32_t select_emu(uint32_t serial_number, uint32_t speed_in_khz)
{
	const char *error;
	if (!dll_open)
		return JLINKARM_DLL_NOT_OPEN;
	if (speed_in_khz < 125 || speed_in_khz > 12000)
		return INVALID_PARAMETER;
	if (JLINKARM_EMU_SelectByUSBSN(serial_number) != 0)
		return EMULATOR_COULD_NOT_BE_OPENED;
	error = JLINKARM_Open();
	if (error)
		return EMULATOR_COULD_NOT_BE_OPENED;
	JLINKARM_TIF_Select(1);
	JLINKARM_SetSpeed(speed_in_khz);
	if (JLINKARM_Connect() != 0)
		return COULD_NOT_CONNECT;
	emu_selected = 1;
	return SUCCESS;
}

static uint32_t check_selected(void)
{
	if (!dll_open)
		return JLINKARM_DLL_NOT_OPEN;
	return emu_selected ? SUCCESS : INVALID_OPERATION;
}

/* A pin reset restarts the chip, which then runs. */
uint32_t pin_reset(void)
{
	uint32_t status = check_selected();
	if (status != SUCCESS)
		return status;
	if (JLINKARM_Reset() != 0)
		return JLINKARM_DLL_ERROR;
	JLINKARM_Go();
	return SUCCESS;
}

uint32_t pin_reset_ignore_pall(void)
{
	return pin_reset();
}

uint32_t halt(void)
{
	uint32_t status = check_selected();
	if (status != SUCCESS)
		return status;
	return JLINKARM_Halt() == 0 ? SUCCESS : JLINKARM_DLL_ERROR;
}

uint32_t go(void)
{
	uint32_t status = check_selected();
	if (status != SUCCESS)
		return status;
	JLINKARM_Go();
	return SUCCESS;
}

uint32_t unchecked_read_u32(uint32_t addr, uint32_t *data)
{
	uint8_t memory_status;
	uint32_t status = check_selected();
	if (status != SUCCESS)
		return status;
	if (!data)
		return INVALID_PARAMETER;
	return JLINKARM_ReadMemU32(addr, 1, data, &memory_status) == 1 ? SUCCESS : JLINKARM_DLL_ERROR;
}

uint32_t unchecked_write_u32(uint32_t addr, uint32_t data)
{
	uint32_t status = check_selected();
	if (status != SUCCESS)
		return status;
	return JLINKARM_WriteU32(addr, data) == 0 ? SUCCESS : JLINKARM_DLL_ERROR;
}

uint32_t erase_all(void)
{
	static uint8_t erased[4096];
	uint32_t addr, status = check_selected();
	if (status != SUCCESS)
		return status;
	memset(erased, 0xFF, sizeof erased);
	for (addr = 0; addr < JL_FLASH_SIZE; addr += sizeof erased)
		if (JLINKARM_WriteMem(addr, sizeof erased, erased) < 0)
			return JLINKARM_DLL_ERROR;
	nrf_log("Flash erased");
	return SUCCESS;
}

struct chunk
{
	uint32_t addr;
	uint8_t len;
	uint8_t data[255];
};

static int hex_digit(int c)
{
	if (c >= '0' && c <= '9')
		return c - '0';
	if (c >= 'A' && c <= 'F')
		return c - 'A' + 10;
	if (c >= 'a' && c <= 'f')
		return c - 'a' + 10;
	return -1;
}

/* Parses one record line into bytes; returns the byte count, or -1 if it is not a valid record. */
static int hex_record(const char *line, uint8_t *bytes)
{
	int n = 0, sum = 0;
	size_t len = strcspn(line, "\r\n");
	if (line[0] != ':' || len < 11 || (len - 1) % 2 != 0)
		return -1;
	for (size_t i = 1; i < len; i += 2)
	{
		int hi = hex_digit(line[i]), lo = hex_digit(line[i + 1]);
		if (hi < 0 || lo < 0)
			return -1;
		bytes[n] = (uint8_t)(hi << 4 | lo);
		sum += bytes[n++];
	}
	if (n != bytes[0] + 5 || (sum & 0xFF) != 0)
		return -1;
	return n;
}

static uint32_t program_chunks(struct chunk *chunks, int count)
{
	int i, j;
	for (i = 0; i < count; i++)
	{
		uint8_t old[255], now[255];
		if (jl_offset(chunks[i].addr, chunks[i].len) < 0 || chunks[i].addr + chunks[i].len > JL_FLASH_SIZE)
			return NOT_ALLOWED_BY_NVMC;
		if (JLINKARM_ReadMem(chunks[i].addr, chunks[i].len, old) != 0)
			return JLINKARM_DLL_ERROR;
		for (j = 0; j < chunks[i].len; j++)
			now[j] = old[j] & chunks[i].data[j];
		if (JLINKARM_WriteMem(chunks[i].addr, chunks[i].len, now) < 0)
			return JLINKARM_DLL_ERROR;
	}
	for (i = 0; i < count; i++)
	{
		uint8_t back[255];
		if (JLINKARM_ReadMem(chunks[i].addr, chunks[i].len, back) != 0 || memcmp(back, chunks[i].data, chunks[i].len) != 0)
			return VERIFICATION_FAILED;
	}
	return SUCCESS;
}

uint32_t write_and_verify_hex_file_from_path(const uint16_t *hex_path)
{
	char path[PATH_MAX], line[1024];
	uint8_t rec[300];
	struct chunk *chunks = NULL;
	int count = 0, capacity = 0, ended = 0;
	uint32_t base = 0, status = check_selected();
	FILE *f;
	if (status != SUCCESS)
		return status;
	if (!hex_path)
		return INVALID_PARAMETER;
	from_utf16(hex_path, path, sizeof path);
	f = fopen(path, "r");
	if (!f)
		return FILE_IO_ERROR;
	while (status == SUCCESS && !ended && fgets(line, sizeof line, f))
	{
		int len;
		if (line[strspn(line, " \t\r\n")] == 0)
			continue;
		len = hex_record(line, rec);
		if (len < 0)
		{
			status = INVALID_HEX_FILE;
			break;
		}
		switch (rec[3])
		{
		case 0x00:
			if (count == capacity)
			{
				struct chunk *more = realloc(chunks, (size_t)(capacity = capacity ? 2 * capacity : 64) * sizeof *chunks);
				if (!more)
				{
					status = OUT_OF_MEMORY;
					break;
				}
				chunks = more;
			}
			chunks[count].addr = base + (uint32_t)(rec[1] << 8 | rec[2]);
			chunks[count].len = rec[0];
			memcpy(chunks[count].data, rec + 4, rec[0]);
			count++;
			break;
		case 0x01:
			ended = 1;
			break;
		case 0x02:
			if (rec[0] != 2)
				status = INVALID_HEX_FILE;
			base = (uint32_t)(rec[4] << 8 | rec[5]) << 4;
			break;
		case 0x04:
			if (rec[0] != 2)
				status = INVALID_HEX_FILE;
			base = (uint32_t)(rec[4] << 8 | rec[5]) << 16;
			break;
		case 0x03:
		case 0x05:
			break;
		default:
			status = INVALID_HEX_FILE;
		}
	}
	fclose(f);
	if (status == SUCCESS && !ended)
		status = INVALID_HEX_FILE;
	if (status == SUCCESS)
		status = program_chunks(chunks, count);
	free(chunks);
	if (status == SUCCESS)
		nrf_log("Hex file programmed and verified");
	return status;
}
