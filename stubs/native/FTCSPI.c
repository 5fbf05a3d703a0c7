/*
 * Stand-in for FTDI's FTCSPI.dll (the SPI helper library over an FT2232 in MPSSE mode), as bound by
 * Tellalor's cFTCSPI wrapper. It holds the entry points that wrapper's public methods reach, over a
 * plain simulated bus: one FT2232 channel A ("Dual RS232 A", location 0x211) whose SPI bus carries one
 * memory of 64 KiB that keeps what is written.
 * The memory takes a command byte and a big-endian address in the control bytes: 0x02 then address
 * writes the data bytes from there on, 0x03 then address reads them back (other commands read 0xFF).
 * Status codes are the wrapper's FTC_STATUS values. The entry points FTCI2C.c and FTCJTAG.c have alike are
 * built from ftc_common.h.
 */
enum
{
	FTC_SUCCESS = 0, FTC_INVALID_HANDLE, FTC_DEVICE_NOT_FOUND, FTC_DEVICE_NOT_OPENED, FTC_IO_ERROR,
	FTC_INSUFFICIENT_RESOURCES,
	FTC_FAILED_TO_COMPLETE_COMMAND = 20, FTC_FAILED_TO_SYNCHRONIZE_DEVICE_MPSSE, FTC_INVALID_DEVICE_NAME_INDEX,
	FTC_NULL_DEVICE_NAME_BUFFER_POINTER, FTC_DEVICE_NAME_BUFFER_TOO_SMALL, FTC_INVALID_DEVICE_NAME,
	FTC_INVALID_LOCATION_ID, FTC_DEVICE_IN_USE, FTC_TOO_MANY_DEVICES, FTC_INVALID_CLOCK_DIVISOR,
	FTC_NULL_INPUT_BUFFER_POINTER, FTC_NULL_CHIP_SELECT_BUFFER_POINTER, FTC_NULL_INPUT_OUTPUT_BUFFER_POINTER,
	FTC_NULL_OUTPUT_PINS_BUFFER_POINTER, FTC_NULL_INITIAL_CONDITION_BUFFER_POINTER,
	FTC_NULL_WRITE_CONTROL_BUFFER_POINTER, FTC_NULL_WRITE_DATA_BUFFER_POINTER,
	FTC_NULL_WAIT_DATA_WRITE_BUFFER_POINTER, FTC_NULL_READ_DATA_BUFFER_POINTER,
	FTC_NULL_READ_CMDS_DATA_BUFFER_POINTER, FTC_INVALID_NUMBER_CONTROL_BITS, FTC_INVALID_NUMBER_CONTROL_BYTES,
	FTC_NUMBER_CONTROL_BYTES_TOO_SMALL, FTC_INVALID_NUMBER_WRITE_DATA_BITS, FTC_INVALID_NUMBER_WRITE_DATA_BYTES,
	FTC_NUMBER_WRITE_DATA_BYTES_TOO_SMALL, FTC_INVALID_NUMBER_READ_DATA_BITS, FTC_INVALID_INIT_CLOCK_PIN_STATE,
	FTC_INVALID_FT2232C_CHIP_SELECT_PIN, FTC_INVALID_FT2232C_DATA_WRITE_COMPLETE_PIN,
	FTC_DATA_WRITE_COMPLETE_TIMEOUT, FTC_INVALID_CONFIGURATION_HIGHER_GPIO_PIN, FTC_COMMAND_SEQUENCE_BUFFER_FULL,
	FTC_NO_COMMAND_SEQUENCE, FTC_NULL_DLL_VERSION_BUFFER_POINTER, FTC_DLL_VERSION_BUFFER_TOO_SMALL,
	FTC_NULL_LANGUAGE_CODE_BUFFER_POINTER, FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER, FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL,
	FTC_INVALID_LANGUAGE_CODE, FTC_INVALID_STATUS_CODE
};

#define HANDLE 0x5350u
#define FTC_ENTRY(name) SPI_##name
#include "ftc_common.h"

typedef struct { BOOL bClockPinState, bDataOutPinState, bChipSelectPinState; DWORD dwChipSelectPin; } InitCondition;
typedef struct { BOOL cs3, gpio1, gpio2, gpio3, gpio4; } ChipSelectPins;
typedef struct { BOOL io[8]; } InputOutputPins;   /* pairs: input (true) / output, low / high */
typedef struct { BOOL state[4]; } LowHighPins;

#define MAX_DATA_BYTES 65536u

static InputOutputPins highPins;
static uint8_t memory[0x10000];

/* Address given by the control bytes after the command byte, most significant first. */
static DWORD controlAddress(const uint8_t *control, DWORD count)
{
	DWORD address = 0;
	for (DWORD i = 1; i < count; i++)
		address = (address << 8) | control[i];
	return address & 0xFFFF;
}

DWORD SPI_SetGPIOs(DWORD handle, ChipSelectPins *chipSelects, InputOutputPins *pins)
{
	DWORD status = checkHandle(handle);
	if (status != FTC_SUCCESS)
		return status;
	if (chipSelects == NULL)
		return FTC_NULL_CHIP_SELECT_BUFFER_POINTER;
	if (pins == NULL)
		return FTC_NULL_INPUT_OUTPUT_BUFFER_POINTER;
	highPins = *pins;
	return FTC_SUCCESS;
}

/* Output pins read back the level set last; input pins read low, as nothing drives them. */
DWORD SPI_GetGPIOs(DWORD handle, LowHighPins *pins)
{
	DWORD status = checkHandle(handle);
	if (status != FTC_SUCCESS)
		return status;
	if (pins == NULL)
		return FTC_NULL_OUTPUT_PINS_BUFFER_POINTER;
	for (int i = 0; i < 4; i++)
		pins->state[i] = !highPins.io[2 * i] && highPins.io[2 * i + 1];
	return FTC_SUCCESS;
}

/* The checks SPI_Write and SPI_Read make first: the handle, the initial condition and the control bits. */
static DWORD checkControl(DWORD handle, InitCondition *start, const uint8_t *control, DWORD controlBits,
	DWORD controlBytes)
{
	DWORD status = checkHandle(handle);
	if (status != FTC_SUCCESS)
		return status;
	if (start == NULL)
		return FTC_NULL_INITIAL_CONDITION_BUFFER_POINTER;
	if (control == NULL)
		return FTC_NULL_WRITE_CONTROL_BUFFER_POINTER;
	if (controlBits < 2 || controlBits > 2048)
		return FTC_INVALID_NUMBER_CONTROL_BITS;
	if (controlBytes < (controlBits + 7) / 8)
		return FTC_NUMBER_CONTROL_BYTES_TOO_SMALL;
	return FTC_SUCCESS;
}

DWORD SPI_Write(DWORD handle, InitCondition *start, BOOL msbFirst, BOOL posEdge, DWORD controlBits,
	const uint8_t *control, DWORD controlBytes, BOOL writeDataBits, DWORD dataBits, const uint8_t *data,
	DWORD dataBytes, void *waitDataWrite, void *highPinsActive)
{
	DWORD status = checkControl(handle, start, control, controlBits, controlBytes);
	if (status != FTC_SUCCESS)
		return status;
	if (!writeDataBits)
		return FTC_SUCCESS;
	if (data == NULL)
		return FTC_NULL_WRITE_DATA_BUFFER_POINTER;
	if (dataBits < 2 || dataBits > MAX_DATA_BYTES * 8)
		return FTC_INVALID_NUMBER_WRITE_DATA_BITS;
	if (dataBytes < (dataBits + 7) / 8)
		return FTC_NUMBER_WRITE_DATA_BYTES_TOO_SMALL;

	DWORD count = (controlBits + 7) / 8;
	if (control[0] == 0x02)
	{
		DWORD address = controlAddress(control, count);
		for (DWORD i = 0; i < (dataBits + 7) / 8; i++)
			memory[(address + i) & 0xFFFF] = data[i];
	}
	return FTC_SUCCESS;
}

DWORD SPI_Read(DWORD handle, InitCondition *start, BOOL controlMsbFirst, BOOL controlPosEdge, DWORD controlBits,
	const uint8_t *control, DWORD controlBytes, BOOL dataMsbFirst, BOOL dataPosEdge, DWORD dataBits,
	uint8_t *data, DWORD *bytesReturned, void *highPinsActive)
{
	DWORD status = checkControl(handle, start, control, controlBits, controlBytes);
	if (status != FTC_SUCCESS)
		return status;
	if (data == NULL)
		return FTC_NULL_READ_DATA_BUFFER_POINTER;
	if (dataBits < 2 || dataBits > MAX_DATA_BYTES * 8)
		return FTC_INVALID_NUMBER_READ_DATA_BITS;

	DWORD count = (controlBits + 7) / 8;
	DWORD address = controlAddress(control, count);
	DWORD n = (dataBits + 7) / 8;
	for (DWORD i = 0; i < n; i++)
		data[i] = control[0] == 0x03 ? memory[(address + i) & 0xFFFF] : 0xFF;
	*bytesReturned = n;
	return FTC_SUCCESS;
}

DWORD SPI_ClearDeviceCmdSequence(DWORD handle)
{
	return checkHandle(handle);
}

static const char *messageOf(DWORD code)
{
	switch (code)
	{
	case FTC_NULL_CHIP_SELECT_BUFFER_POINTER: return "The chip select buffer pointer passed to the function was NULL.";
	case FTC_NULL_INPUT_OUTPUT_BUFFER_POINTER: return "The input/output buffer pointer passed to the function was NULL.";
	case FTC_NULL_OUTPUT_PINS_BUFFER_POINTER: return "The output pins buffer pointer passed to the function was NULL.";
	case FTC_NULL_INITIAL_CONDITION_BUFFER_POINTER: return "The initial conditions buffer pointer passed to the function was NULL.";
	case FTC_NULL_WRITE_CONTROL_BUFFER_POINTER: return "The write control buffer pointer passed to the function was NULL.";
	case FTC_INVALID_NUMBER_CONTROL_BITS: return "The number of control bits to write passed to the function was invalid.";
	case FTC_NUMBER_CONTROL_BYTES_TOO_SMALL: return "The number of control bytes passed to the function was too small.";
	case FTC_INVALID_NUMBER_WRITE_DATA_BITS: return "The number of data bits to write passed to the function was invalid.";
	case FTC_NUMBER_WRITE_DATA_BYTES_TOO_SMALL: return "The number of data bytes passed to the function was too small.";
	case FTC_INVALID_NUMBER_READ_DATA_BITS: return "The number of data bits to read passed to the function was invalid.";
	default: return commonMessageOf(code);
	}
}
