/*
 * Shared by the stand-ins for FTDI's MPSSE helper libraries (FTCSPI.c, FTCI2C.c, FTCJTAG.c): the bookkeeping of
 * their one simulated FT2232 channel A ("Dual RS232 A", location 0x211) and the entry points they have alike.
 * The including file first defines its FTC_STATUS values (an enum: the values differ between the libraries),
 * HANDLE (the handle it gives out) and FTC_ENTRY(name) (its exported name of an entry point, e.g. SPI_##name).
 * It defines FTC_OPEN_CLOSE_ONLY when its wrapper reaches no more than counting, opening and closing the adapter
 * and the library version; otherwise it defines messageOf(code), its own status texts, which falls back on
 * commonMessageOf(code).
 */
#include <stdint.h>
#include <string.h>

typedef uint32_t DWORD;
typedef int32_t BOOL;

#define DLL_VERSION "1.1"

static int isOpen;

static DWORD checkHandle(DWORD handle)
{
	return (isOpen && handle == HANDLE) ? FTC_SUCCESS : FTC_INVALID_HANDLE;
}

/* Copies text into the caller's buffer of size bytes; else the status that says why not. */
static DWORD copyText(char *buffer, DWORD size, const char *text, DWORD nullBuffer, DWORD tooSmall)
{
	if (buffer == NULL)
		return nullBuffer;
	if (size < strlen(text) + 1)
		return tooSmall;
	strcpy(buffer, text);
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

DWORD FTC_ENTRY(GetNumDevices)(DWORD *numDevices)
{
	*numDevices = 1;
	return FTC_SUCCESS;
}

DWORD FTC_ENTRY(Open)(DWORD *handle)
{
	return openDevice(handle);
}

DWORD FTC_ENTRY(Close)(DWORD handle)
{
	DWORD status = checkHandle(handle);
	if (status == FTC_SUCCESS)
		isOpen = 0;
	return status;
}

DWORD FTC_ENTRY(GetDllVersion)(char *buffer, DWORD size)
{
	return copyText(buffer, size, DLL_VERSION, FTC_NULL_DLL_VERSION_BUFFER_POINTER, FTC_DLL_VERSION_BUFFER_TOO_SMALL);
}

#ifndef FTC_OPEN_CLOSE_ONLY

#define DEVICE_NAME "Dual RS232 A"
#define LOCATION_ID 0x211u

static DWORD clockDivisor;

DWORD FTC_ENTRY(GetDeviceNameLocID)(DWORD index, char *name, DWORD size, DWORD *locationId)
{
	if (index != 0)
		return FTC_INVALID_DEVICE_NAME_INDEX;
	DWORD status = copyText(name, size, DEVICE_NAME, FTC_NULL_DEVICE_NAME_BUFFER_POINTER,
		FTC_DEVICE_NAME_BUFFER_TOO_SMALL);
	if (status == FTC_SUCCESS)
		*locationId = LOCATION_ID;
	return status;
}

DWORD FTC_ENTRY(OpenEx)(const char *name, DWORD locationId, DWORD *handle)
{
	if (name == NULL || name[0] == 0)
		return FTC_INVALID_DEVICE_NAME;
	if (strcmp(name, DEVICE_NAME) != 0 || locationId != LOCATION_ID)
		return FTC_DEVICE_NOT_FOUND;
	return openDevice(handle);
}

DWORD FTC_ENTRY(InitDevice)(DWORD handle, DWORD divisor)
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
DWORD FTC_ENTRY(GetClock)(DWORD divisor, DWORD *frequencyHz)
{
	if (divisor > 0xFFFF)
		return FTC_INVALID_CLOCK_DIVISOR;
	*frequencyHz = 12000000u / ((1 + divisor) * 2);
	return FTC_SUCCESS;
}

DWORD FTC_ENTRY(SetClock)(DWORD handle, DWORD divisor, DWORD *frequencyHz)
{
	DWORD status = FTC_ENTRY(InitDevice)(handle, divisor);
	if (status != FTC_SUCCESS)
		return status;
	return FTC_ENTRY(GetClock)(clockDivisor, frequencyHz);
}

DWORD FTC_ENTRY(SetLoopback)(DWORD handle, BOOL loopback)
{
	return checkHandle(handle);
}

/* The status texts the SPI and I2C libraries share; NULL for any other code. */
static const char *commonMessageOf(DWORD code)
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
	case FTC_NULL_WRITE_DATA_BUFFER_POINTER: return "The write data buffer pointer passed to the function was NULL.";
	case FTC_NULL_READ_DATA_BUFFER_POINTER: return "The read data buffer pointer passed to the function was NULL.";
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

static const char *messageOf(DWORD code);

DWORD FTC_ENTRY(GetErrorCodeString)(const char *language, DWORD code, char *buffer, DWORD size)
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
	return copyText(buffer, size, message, FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER, FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL);
}

#endif
