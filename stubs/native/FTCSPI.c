/*
 * Stand-in for FTDI's FTCSPI.dll (the SPI helper library over an FT2232 in MPSSE mode), as bound by
 * 004_Tellalor's cFTCSPI wrapper. It holds the entry points that wrapper's public methods reach, over a
 * plain simulated bus: one FT2232 channel A ("Dual RS232 A", location 0x211) whose SPI bus carries one
 * memory of 64 KiB that keeps what is written.
 * The memory takes a command byte and a big-endian address in the control bytes: 0x02 then address
 * writes the data bytes from there on, 0x03 then address reads them back (other commands read 0xFF).
 * Status codes are the wrapper's FTC_STATUS values.
 */
#include <stdint.h>
#include <string.h>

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

typedef uint32_t DWORD;
typedef int32_t BOOL;

typedef struct { BOOL bClockPinState, bDataOutPinState, bChipSelectPinState; DWORD dwChipSelectPin; } InitCondition;
typedef struct { BOOL cs3, gpio1, gpio2, gpio3, gpio4; } ChipSelectPins;
typedef struct { BOOL io[8]; } InputOutputPins;   /* pairs: input (true) / output, low / high */
typedef struct { BOOL state[4]; } LowHighPins;

#define DEVICE_NAME "Dual RS232 A"
#define LOCATION_ID 0x211u
#define HANDLE 0x5350u
#define MAX_DATA_BYTES 65536u

static int isOpen;
static DWORD clockDivisor;
static InputOutputPins highPins;
static uint8_t memory[0x10000];

static DWORD checkHandle(DWORD handle)
{
	return (isOpen && handle == HANDLE) ? FTC_SUCCESS : FTC_INVALID_HANDLE;
}

/* Address given by the control bytes after the command byte, most significant first. */
static DWORD controlAddress(const uint8_t *control, DWORD count)
{
	DWORD address = 0;
	for (DWORD i = 1; i < count; i++)
		address = (address << 8) | control[i];
	return address & 0xFFFF;
}

DWORD SPI_GetNumDevices(DWORD *numDevices)
{
	*numDevices = 1;
	return FTC_SUCCESS;
}

DWORD SPI_GetDeviceNameLocID(DWORD index, char *name, DWORD size, DWORD *locationId)
{
	if (index != 0)
		return FTC_INVALID_DEVICE_NAME_INDEX;
	if (name == NULL)
		return FTC_NULL_DEVICE_NAME_BUFFER_POINTER;
	if (size < sizeof(DEVICE_NAME))
		return FTC_DEVICE_NAME_BUFFER_TOO_SMALL;
	strcpy(name, DEVICE_NAME);
	*locationId = LOCATION_ID;
	return FTC_SUCCESS;
}

static DWORD openDevice(DWORD *handle)
{
	if (isOpen)
		return FTC_DEVICE_IN_USE;
	isOpen = 1;
	*handle = HANDLE;
	return FTC_SUCCESS;
}

DWORD SPI_OpenEx(const char *name, DWORD locationId, DWORD *handle)
{
	if (name == NULL || name[0] == 0)
		return FTC_INVALID_DEVICE_NAME;
	if (strcmp(name, DEVICE_NAME) != 0 || locationId != LOCATION_ID)
		return FTC_DEVICE_NOT_FOUND;
	return openDevice(handle);
}

DWORD SPI_Open(DWORD *handle)
{
	return openDevice(handle);
}

DWORD SPI_Close(DWORD handle)
{
	DWORD status = checkHandle(handle);
	if (status == FTC_SUCCESS)
		isOpen = 0;
	return status;
}

DWORD SPI_InitDevice(DWORD handle, DWORD divisor)
{
	DWORD status = checkHandle(handle);
	if (status != FTC_SUCCESS)
		return status;
	if (divisor > 0xFFFF)
		return FTC_INVALID_CLOCK_DIVISOR;
	clockDivisor = divisor;
	return FTC_SUCCESS;
}

/* The FT2232's 12 MHz MPSSE clock divided by (1 + divisor) * 2. */
DWORD SPI_GetClock(DWORD divisor, DWORD *frequencyHz)
{
	if (divisor > 0xFFFF)
		return FTC_INVALID_CLOCK_DIVISOR;
	*frequencyHz = 12000000u / ((1 + divisor) * 2);
	return FTC_SUCCESS;
}

DWORD SPI_SetClock(DWORD handle, DWORD divisor, DWORD *frequencyHz)
{
	DWORD status = SPI_InitDevice(handle, divisor);
	if (status != FTC_SUCCESS)
		return status;
	return SPI_GetClock(clockDivisor, frequencyHz);
}

DWORD SPI_SetLoopback(DWORD handle, BOOL loopback)
{
	return checkHandle(handle);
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

DWORD SPI_Write(DWORD handle, InitCondition *start, BOOL msbFirst, BOOL posEdge, DWORD controlBits,
	const uint8_t *control, DWORD controlBytes, BOOL writeDataBits, DWORD dataBits, const uint8_t *data,
	DWORD dataBytes, void *waitDataWrite, void *highPinsActive)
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

#define DLL_VERSION "1.1"

DWORD SPI_GetDllVersion(char *buffer, DWORD size)
{
	if (buffer == NULL)
		return FTC_NULL_DLL_VERSION_BUFFER_POINTER;
	if (size < sizeof(DLL_VERSION))
		return FTC_DLL_VERSION_BUFFER_TOO_SMALL;
	strcpy(buffer, DLL_VERSION);
	return FTC_SUCCESS;
}

static const char *messageOf(DWORD code)
{
	switch (code)
	{
	case FTC_SUCCESS: return "The function was successful.";
	case FTC_INVALID_HANDLE: return "The handle passed to the function was invalid.";
	case FTC_DEVICE_NOT_FOUND: return "The device could not be found.";
	case FTC_DEVICE_NOT_OPENED: return "The device was not opened.";
	case FTC_IO_ERROR: return "An input/output error occurred.";
	case FTC_INSUFFICIENT_RESOURCES: return "Insufficient resources are available.";
	case FTC_INVALID_DEVICE_NAME_INDEX: return "The device name index passed to the function was invalid.";
	case FTC_NULL_DEVICE_NAME_BUFFER_POINTER: return "The device name buffer pointer passed to the function was NULL.";
	case FTC_DEVICE_NAME_BUFFER_TOO_SMALL: return "The device name buffer passed to the function was not big enough.";
	case FTC_INVALID_DEVICE_NAME: return "The device name passed to the function was invalid.";
	case FTC_INVALID_LOCATION_ID: return "The location ID passed to the function was invalid.";
	case FTC_DEVICE_IN_USE: return "The device is already in use.";
	case FTC_INVALID_CLOCK_DIVISOR: return "The clock divisor passed to the function was invalid.";
	case FTC_NULL_CHIP_SELECT_BUFFER_POINTER: return "The chip select buffer pointer passed to the function was NULL.";
	case FTC_NULL_INPUT_OUTPUT_BUFFER_POINTER: return "The input/output buffer pointer passed to the function was NULL.";
	case FTC_NULL_OUTPUT_PINS_BUFFER_POINTER: return "The output pins buffer pointer passed to the function was NULL.";
	case FTC_NULL_INITIAL_CONDITION_BUFFER_POINTER: return "The initial conditions buffer pointer passed to the function was NULL.";
	case FTC_NULL_WRITE_CONTROL_BUFFER_POINTER: return "The write control buffer pointer passed to the function was NULL.";
	case FTC_NULL_WRITE_DATA_BUFFER_POINTER: return "The write data buffer pointer passed to the function was NULL.";
	case FTC_NULL_READ_DATA_BUFFER_POINTER: return "The read data buffer pointer passed to the function was NULL.";
	case FTC_INVALID_NUMBER_CONTROL_BITS: return "The number of control bits to write passed to the function was invalid.";
	case FTC_NUMBER_CONTROL_BYTES_TOO_SMALL: return "The number of control bytes passed to the function was too small.";
	case FTC_INVALID_NUMBER_WRITE_DATA_BITS: return "The number of data bits to write passed to the function was invalid.";
	case FTC_NUMBER_WRITE_DATA_BYTES_TOO_SMALL: return "The number of data bytes passed to the function was too small.";
	case FTC_INVALID_NUMBER_READ_DATA_BITS: return "The number of data bits to read passed to the function was invalid.";
	case FTC_NULL_DLL_VERSION_BUFFER_POINTER: return "The DLL version buffer pointer passed to the function was NULL.";
	case FTC_DLL_VERSION_BUFFER_TOO_SMALL: return "The DLL version buffer was not large enough to hold the returned version string.";
	case FTC_NULL_LANGUAGE_CODE_BUFFER_POINTER: return "The language code buffer pointer passed to the function was NULL.";
	case FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER: return "The error message buffer pointer passed to the function was NULL.";
	case FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL: return "The error message buffer was not large enough.";
	case FTC_INVALID_LANGUAGE_CODE: return "The language code passed to the function was not valid.";
	case FTC_INVALID_STATUS_CODE: return "The status code passed to the function was invalid.";
	default: return NULL;
	}
}

DWORD SPI_GetErrorCodeString(const char *language, DWORD code, char *buffer, DWORD size)
{
	if (language == NULL)
		return FTC_NULL_LANGUAGE_CODE_BUFFER_POINTER;
	if (buffer == NULL)
		return FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER;
	if (strcmp(language, "EN") != 0)
		return FTC_INVALID_LANGUAGE_CODE;
	const char *message = messageOf(code);
	if (message == NULL)
		return FTC_INVALID_STATUS_CODE;
	if (size < strlen(message) + 1)
		return FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL;
	strcpy(buffer, message);
	return FTC_SUCCESS;
}
