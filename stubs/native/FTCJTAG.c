/*
 * Stand-in for FTDI's FTCJTAG.dll (the JTAG helper library over an FT2232 in MPSSE mode), as bound by
 * Tellalor's cFTCJTAG wrapper. That wrapper's public methods reach only counting, opening and closing
 * the adapter and the library version, so only those entry points are here, over one FT2232 channel A.
 * They are built from ftc_common.h, which FTCSPI.c and FTCI2C.c share. Status codes are the wrapper's
 * FTC_STATUS values.
 */
enum
{
	FTC_SUCCESS = 0, FTC_INVALID_HANDLE, FTC_DEVICE_NOT_FOUND, FTC_DEVICE_NOT_OPENED,
	FTC_DEVICE_IN_USE = 27,
	FTC_NULL_DLL_VERSION_BUFFER_POINTER = 41, FTC_DLL_VERSION_BUFFER_TOO_SMALL
};

#define HANDLE 0x4A54u
#define FTC_ENTRY(name) JTAG_##name
#define FTC_OPEN_CLOSE_ONLY
#include "ftc_common.h"
