/*
 * Stand-in for FTDI's FTCJTAG.dll (the JTAG helper library over an FT2232 in MPSSE mode), as bound by
 * 004_Tellalor's cFTCJTAG wrapper. That wrapper's public methods reach only counting, opening and closing
 * the adapter and the library version, so only those entry points are here, over one FT2232 channel A.
 * Status codes are the wrapper's FTC_STATUS values.
 */
#include <stdint.h>
#include <string.h>

enum
{
	FTC_SUCCESS = 0, FTC_INVALID_HANDLE, FTC_DEVICE_NOT_FOUND, FTC_DEVICE_NOT_OPENED,
	FTC_DEVICE_IN_USE = 27,
	FTC_NULL_DLL_VERSION_BUFFER_POINTER = 41, FTC_DLL_VERSION_BUFFER_TOO_SMALL
};

typedef uint32_t DWORD;

#define HANDLE 0x4A54u
#define DLL_VERSION "1.1"

static int isOpen;

DWORD JTAG_GetNumDevices(DWORD *numDevices)
{
	*numDevices = 1;
	return FTC_SUCCESS;
}

DWORD JTAG_Open(DWORD *handle)
{
	if (isOpen)
		return FTC_DEVICE_IN_USE;
	isOpen = 1;
	*handle = HANDLE;
	return FTC_SUCCESS;
}

DWORD JTAG_Close(DWORD handle)
{
	if (!isOpen || handle != HANDLE)
		return FTC_INVALID_HANDLE;
	isOpen = 0;
	return FTC_SUCCESS;
}

DWORD JTAG_GetDllVersion(char *buffer, DWORD size)
{
	if (buffer == NULL)
		return FTC_NULL_DLL_VERSION_BUFFER_POINTER;
	if (size < sizeof(DLL_VERSION))
		return FTC_DLL_VERSION_BUFFER_TOO_SMALL;
	strcpy(buffer, DLL_VERSION);
	return FTC_SUCCESS;
}
