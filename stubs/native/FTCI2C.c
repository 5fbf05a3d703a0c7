/*
 * Stand-in for FTDI's FTCI2C.dll (the I2C helper library over an FT2232 in MPSSE mode), as bound by
 * Tellalor's cFTCI2C wrapper. It holds the entry points that wrapper's public methods reach, over a
 * plain simulated bus: one FT2232 channel A ("Dual RS232 A", location 0x211) whose I2C bus carries one
 * memory of 64 KiB at device address 0xA0 that keeps what is written.
 * Control bytes are the device address byte, then the memory address, most significant byte first.
 * A device address with nobody behind it is not acknowledged. Status codes are the wrapper's FTC_STATUS values.
 * The entry points FTCSPI.c and FTCJTAG.c have alike are built from ftc_common.h.
 */
enum
{
	FTC_SUCCESS = 0, FTC_INVALID_HANDLE, FTC_DEVICE_NOT_FOUND, FTC_DEVICE_NOT_OPENED, FTC_IO_ERROR,
	FTC_INSUFFICIENT_RESOURCES,
	FTC_FAILED_TO_COMPLETE_COMMAND = 20, FTC_FAILED_TO_SYNCHRONIZE_DEVICE_MPSSE, FTC_INVALID_DEVICE_NAME_INDEX,
	FTC_NULL_DEVICE_NAME_BUFFER_POINTER, FTC_DEVICE_NAME_BUFFER_TOO_SMALL, FTC_INVALID_DEVICE_NAME,
	FTC_INVALID_LOCATION_ID, FTC_DEVICE_IN_USE, FTC_TOO_MANY_DEVICES, FTC_EXTERNAL_DEVICE_NOT_FOUND,
	FTC_INVALID_CLOCK_DIVISOR, FTC_NULL_CONTROL_DATA_BUFFER_POINTER, FTC_INVALID_NUMBER_CONTROL_BYTES,
	FTC_CONTROL_ACKNOWLEDGE_TIMEOUT, FTC_NULL_WRITE_DATA_BUFFER_POINTER, FTC_INVALID_NUMBER_DATA_BYTES_WRITE,
	FTC_DATA_ACKNOWLEDGE_TIMEOUT, FTC_INVALID_WRITE_TYPE, FTC_NUMBER_BYTES_TOO_SMALL_PAGE_WRITE,
	FTC_NULL_PAGE_WRITE_BUFFER_POINTER, FTC_NULL_READ_DATA_BUFFER_POINTER, FTC_INVALID_NUMBER_DATA_BYTES_READ,
	FTC_INVALID_READ_TYPE, FTC_INVALID_COMMS_MODE, FTC_NULL_DLL_VERSION_BUFFER_POINTER,
	FTC_DLL_VERSION_BUFFER_TOO_SMALL, FTC_NULL_LANGUAGE_CODE_BUFFER_POINTER, FTC_NULL_ERROR_MESSAGE_BUFFER_POINTER,
	FTC_ERROR_MESSAGE_BUFFER_TOO_SMALL, FTC_INVALID_LANGUAGE_CODE, FTC_INVALID_STATUS_CODE
};

#define HANDLE 0x4932u
#define FTC_ENTRY(name) I2C_##name
#include "ftc_common.h"

typedef struct { DWORD numPages, bytesPerPage; } PageWriteData;

enum { NO_WRITE_TYPE = 0, BYTE_WRITE_TYPE = 1, PAGE_WRITE_TYPE = 2, BYTE_READ_TYPE = 1, BLOCK_READ_TYPE = 2 };
enum { STANDARD_MODE = 1, FAST_MODE = 2 };

#define MEMORY_DEVICE_ADDRESS 0xA0
#define MAX_CONTROL_BYTES 256u
#define MAX_DATA_BYTES 65536u

static uint8_t memory[0x10000];
/* The memory's address counter: set by the control bytes, advanced by every byte written or read. */
static DWORD addressCounter;

/* Addresses the memory with the control bytes; 0 when it acknowledged them. */
static DWORD addressMemory(const uint8_t *control, DWORD count, BOOL acknowledge)
{
	if ((control[0] & 0xFE) != MEMORY_DEVICE_ADDRESS)
		return acknowledge ? FTC_CONTROL_ACKNOWLEDGE_TIMEOUT : FTC_SUCCESS;
	if (count > 1)
	{
		addressCounter = 0;
		for (DWORD i = 1; i < count; i++)
			addressCounter = (addressCounter << 8) | control[i];
	}
	return FTC_SUCCESS;
}

DWORD I2C_SetMode(DWORD handle, DWORD mode)
{
	DWORD status = checkHandle(handle);
	if (status != FTC_SUCCESS)
		return status;
	return (mode == STANDARD_MODE || mode == FAST_MODE) ? FTC_SUCCESS : FTC_INVALID_COMMS_MODE;
}

/* The checks I2C_Write and I2C_Read make first: the handle and the control bytes. */
static DWORD checkControl(DWORD handle, const uint8_t *control, DWORD controlBytes)
{
	DWORD status = checkHandle(handle);
	if (status != FTC_SUCCESS)
		return status;
	if (control == NULL)
		return FTC_NULL_CONTROL_DATA_BUFFER_POINTER;
	if (controlBytes < 1 || controlBytes > MAX_CONTROL_BYTES)
		return FTC_INVALID_NUMBER_CONTROL_BYTES;
	return FTC_SUCCESS;
}

DWORD I2C_Write(DWORD handle, const uint8_t *control, DWORD controlBytes, BOOL controlAck, DWORD controlAckTimeout,
	BOOL stop, DWORD writeType, const uint8_t *data, DWORD dataBytes, BOOL dataAck, DWORD dataAckTimeout,
	PageWriteData *page)
{
	DWORD status = checkControl(handle, control, controlBytes);
	if (status != FTC_SUCCESS)
		return status;
	if (writeType > PAGE_WRITE_TYPE)
		return FTC_INVALID_WRITE_TYPE;

	DWORD count = 0;
	if (writeType == BYTE_WRITE_TYPE)
		count = 1;
	else if (writeType == PAGE_WRITE_TYPE)
	{
		if (page == NULL)
			return FTC_NULL_PAGE_WRITE_BUFFER_POINTER;
		count = page->numPages * page->bytesPerPage;
		if (dataBytes < count)
			return FTC_NUMBER_BYTES_TOO_SMALL_PAGE_WRITE;
	}
	if (count > 0)
	{
		if (data == NULL)
			return FTC_NULL_WRITE_DATA_BUFFER_POINTER;
		if (dataBytes < 1 || dataBytes > MAX_DATA_BYTES)
			return FTC_INVALID_NUMBER_DATA_BYTES_WRITE;
	}

	status = addressMemory(control, controlBytes, controlAck);
	if (status != FTC_SUCCESS || (control[0] & 0xFE) != MEMORY_DEVICE_ADDRESS)
		return status;
	for (DWORD i = 0; i < count; i++)
		memory[addressCounter++ & 0xFFFF] = data[i];
	return FTC_SUCCESS;
}

DWORD I2C_Read(DWORD handle, const uint8_t *control, DWORD controlBytes, BOOL controlAck, DWORD controlAckTimeout,
	DWORD readType, uint8_t *data, DWORD dataBytes)
{
	DWORD status = checkControl(handle, control, controlBytes);
	if (status != FTC_SUCCESS)
		return status;
	if (readType != BYTE_READ_TYPE && readType != BLOCK_READ_TYPE)
		return FTC_INVALID_READ_TYPE;
	if (data == NULL)
		return FTC_NULL_READ_DATA_BUFFER_POINTER;
	if (dataBytes < 1 || dataBytes > MAX_DATA_BYTES)
		return FTC_INVALID_NUMBER_DATA_BYTES_READ;

	status = addressMemory(control, controlBytes, controlAck);
	if (status != FTC_SUCCESS)
		return status;
	DWORD count = readType == BYTE_READ_TYPE ? 1 : dataBytes;
	int present = (control[0] & 0xFE) == MEMORY_DEVICE_ADDRESS;
	for (DWORD i = 0; i < count; i++)
		data[i] = present ? memory[addressCounter++ & 0xFFFF] : 0xFF;
	return FTC_SUCCESS;
}

static const char *messageOf(DWORD code)
{
	switch (code)
	{
	case FTC_NULL_CONTROL_DATA_BUFFER_POINTER: return "The control data buffer pointer passed to the function was NULL.";
	case FTC_INVALID_NUMBER_CONTROL_BYTES: return "The number of control bytes to write passed to the function was invalid.";
	case FTC_CONTROL_ACKNOWLEDGE_TIMEOUT: return "The acknowledge for the control byte(s) written timed out.";
	case FTC_INVALID_NUMBER_DATA_BYTES_WRITE: return "The number of data bytes to send passed to the function was invalid.";
	case FTC_INVALID_WRITE_TYPE: return "The write type passed to the function was invalid.";
	case FTC_NUMBER_BYTES_TOO_SMALL_PAGE_WRITE: return "The number of data bytes is too small for the page write.";
	case FTC_NULL_PAGE_WRITE_BUFFER_POINTER: return "The page write data buffer pointer passed to the function was NULL.";
	case FTC_INVALID_NUMBER_DATA_BYTES_READ: return "The number of data bytes to read passed to the function was invalid.";
	case FTC_INVALID_READ_TYPE: return "The read type passed to the function was invalid.";
	case FTC_INVALID_COMMS_MODE: return "The communications mode passed to the function was invalid.";
	default: return commonMessageOf(code);
	}
}
