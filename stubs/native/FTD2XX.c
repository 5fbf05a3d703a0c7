/*
 * Stand-in for FTDI's D2XX driver library FTD2XX.dll, with the entry points that Tellalor's cFTD2xx
 * reaches from Ulpbt's FtcSpiImpl. It emulates one FT2232 (serials FTSIM01A / FTSIM01B, present while
 * the environment variable ULPBT_DEVICE_PORT names the stand-in device's pseudo-terminal) whose channel A,
 * in MPSSE mode, drives the SPI side of the radio:
 *  - MPSSE commands written with FT_Write are decoded (0x80 set low pins, 0x81 read low pins, 0x84/0x85
 *    loopback, 0x86 clock divisor, 0x87 send immediate, byte and bit shifting commands); the bytes they
 *    clock in are answered through FT_Read. Any other command byte is answered 0xFA, command.
 *  - The radio is the SPI slave on chip select ADBUS3 (active low), reset on ADBUS5 (active low), its
 *    interrupt on ADBUS4 (active high). Every transaction clocks out a status byte (0x01, ready) first.
 *    The first byte the host sends names the register: 0x10 takes an HCI command, 0x11 HCI ACL data,
 *    0x80 grants the interrupt (the next packet moves into the 64-byte mailbox and the interrupt drops),
 *    0xA5 is the test register. Any other first byte (0xFF when the host only reads with MOSI held high)
 *    reads the mailbox: packet type 0x12 event or 0x11 data, the HCI packet, zeros after; 0x00 when empty.
 *    A packet longer than the mailbox is dropped.
 *  - HCI packets are relayed as H4 over the pseudo-terminal to the stand-in device; packets it sends back
 *    are queued and raise the interrupt. Pulling reset low restarts the controller with an HCI Reset whose
 *    completion is not passed on. When the device goes away, calls on the open channel give FT_DEVICE_NOT_FOUND.
 *    The relay is h4_relay.h, shared with acim_pinky.c.
 */
#include <stdint.h>

typedef uint32_t DWORD;

enum { FT_OK = 0, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR,
	FT_INSUFFICIENT_RESOURCES, FT_INVALID_PARAMETER };

#define FT_OPEN_BY_SERIAL_NUMBER 1
#define FT_PURGE_RX 1
#define FT_DEVICE_2232C 4
#define FT_FLAGS_OPENED 1
#define DEVICE_ID 0x04036010u   /* vendor 0x0403, product 0x6010 */
#define SERIAL "FTSIM01"
#define CHANNELS 2
#define HANDLE_BASE 0xD200u

#define PIN_MOSI 0x02
#define PIN_CS 0x08
#define PIN_SINT 0x10
#define PIN_RESET 0x20
#define MAILBOX_SIZE 64

#define SLOT_SIZE MAILBOX_SIZE
#define POLL_MS 50
#include "h4_relay.h"

typedef struct
{
	int open;
	uint8_t bitMode;
	uint8_t low, direction;
	int loopback;
	uint8_t pending[3 + 65536];   /* an MPSSE command not yet complete */
	size_t pendingLength;
	uint8_t reply[3 * 65536];   /* bytes clocked in, waiting for FT_Read */
	size_t replyLength;
} Channel;

static Channel channels[CHANNELS];

/* The radio behind channel A, besides the relay. */
static uint8_t mailbox[MAILBOX_SIZE];
static uint8_t transaction[1 + 4 + 255];
static size_t transactionLength;

static int present(void)
{
	return devicePath() != NULL;
}

static Channel *channelOf(DWORD handle)
{
	if (handle < HANDLE_BASE || handle >= HANDLE_BASE + CHANNELS || !channels[handle - HANDLE_BASE].open)
		return NULL;
	return &channels[handle - HANDLE_BASE];
}

static DWORD checkHandle(DWORD handle)
{
	Channel *channel = channelOf(handle);
	if (channel == NULL)
		return FT_INVALID_HANDLE;
	return (channel == &channels[0] && deviceGone) ? FT_DEVICE_NOT_FOUND : FT_OK;
}

/* The radio's interrupt line is read when the host asks for it (readLowPins): nothing to tell it. */
static void notifyHost(void)
{
}

static int openRadio(void)
{
	memset(mailbox, 0, sizeof mailbox);
	transactionLength = 0;
	return openPort(devicePath());
}

static DWORD openChannel(int index, DWORD *handle)
{
	if (channels[index].open)
		return FT_DEVICE_NOT_OPENED;
	if (index == 0 && !openRadio())
		return FT_DEVICE_NOT_OPENED;
	memset(&channels[index], 0, sizeof(Channel));
	channels[index].open = 1;
	*handle = HANDLE_BASE + index;
	return FT_OK;
}

DWORD FT_Rescan(void)
{
	return FT_OK;
}

DWORD FT_CreateDeviceInfoList(DWORD *count)
{
	*count = present() ? CHANNELS : 0;
	return FT_OK;
}

DWORD FT_GetDeviceInfoDetail(DWORD index, DWORD *flags, DWORD *type, DWORD *id, DWORD *locId, char *serial,
	char *description, DWORD *handle)
{
	if (!present() || index >= CHANNELS)
		return FT_DEVICE_NOT_FOUND;
	pthread_mutex_lock(&lock);
	*flags = channels[index].open ? FT_FLAGS_OPENED : 0;
	*handle = channels[index].open ? HANDLE_BASE + index : 0;
	pthread_mutex_unlock(&lock);
	*type = FT_DEVICE_2232C;
	*id = DEVICE_ID;
	*locId = 0x211 + index;
	strcpy(serial, index == 0 ? SERIAL "A" : SERIAL "B");
	strcpy(description, index == 0 ? "Dual RS232 A" : "Dual RS232 B");
	return FT_OK;
}

DWORD FT_Open(DWORD index, DWORD *handle)
{
	if (!present() || index >= CHANNELS)
		return FT_DEVICE_NOT_FOUND;
	pthread_mutex_lock(&lock);
	DWORD status = openChannel(index, handle);
	pthread_mutex_unlock(&lock);
	return status;
}

/* The serial of the whole chip opens its first channel. */
DWORD FT_OpenEx(const char *arg, DWORD flags, DWORD *handle)
{
	int index;
	if (!present() || flags != FT_OPEN_BY_SERIAL_NUMBER || arg == NULL)
		return FT_DEVICE_NOT_FOUND;
	if (strcmp(arg, SERIAL "A") == 0 || strcmp(arg, SERIAL) == 0)
		index = 0;
	else if (strcmp(arg, SERIAL "B") == 0)
		index = 1;
	else
		return FT_DEVICE_NOT_FOUND;
	pthread_mutex_lock(&lock);
	DWORD status = openChannel(index, handle);
	pthread_mutex_unlock(&lock);
	return status;
}

DWORD FT_Close(DWORD handle)
{
	pthread_mutex_lock(&lock);
	Channel *channel = channelOf(handle);
	if (channel != NULL)
		channel->open = 0;
	pthread_mutex_unlock(&lock);
	if (channel == NULL)
		return FT_INVALID_HANDLE;
	if (channel == &channels[0])
		closePort();
	return FT_OK;
}

/* The setup calls change nothing the emulation depends on beyond a valid handle. */
DWORD FT_SetUSBParameters(DWORD handle, DWORD inSize, DWORD outSize) { return checkHandle(handle); }
DWORD FT_SetChars(DWORD handle, uint8_t e, uint8_t ee, uint8_t er, uint8_t ere) { return checkHandle(handle); }
DWORD FT_SetTimeouts(DWORD handle, DWORD readTimeout, DWORD writeTimeout) { return checkHandle(handle); }
DWORD FT_SetLatencyTimer(DWORD handle, uint8_t latency) { return checkHandle(handle); }
DWORD FT_SetFlowControl(DWORD handle, uint16_t flow, uint8_t xon, uint8_t xoff) { return checkHandle(handle); }

static void clearBuffers(Channel *channel, DWORD mask)
{
	if (mask & FT_PURGE_RX)
		channel->replyLength = 0;
	channel->pendingLength = 0;
}

DWORD FT_ResetDevice(DWORD handle)
{
	pthread_mutex_lock(&lock);
	DWORD status = checkHandle(handle);
	if (status == FT_OK)
		clearBuffers(channelOf(handle), FT_PURGE_RX);
	pthread_mutex_unlock(&lock);
	return status;
}

DWORD FT_Purge(DWORD handle, DWORD mask)
{
	pthread_mutex_lock(&lock);
	DWORD status = checkHandle(handle);
	if (status == FT_OK)
		clearBuffers(channelOf(handle), mask);
	pthread_mutex_unlock(&lock);
	return status;
}

DWORD FT_SetBitMode(DWORD handle, uint8_t mask, uint8_t mode)
{
	pthread_mutex_lock(&lock);
	DWORD status = checkHandle(handle);
	if (status == FT_OK)
	{
		channelOf(handle)->bitMode = mode;
		channelOf(handle)->pendingLength = 0;
	}
	pthread_mutex_unlock(&lock);
	return status;
}

/* The radio's interrupt: a packet waits and the mailbox is free for it. */
static int interruptRaised(void)
{
	int mailboxFree = mailbox[0] == 0;
	return queueCount > 0 && mailboxFree;
}

static int selected(Channel *channel)
{
	return channel == &channels[0] && (channel->direction & PIN_CS) && !(channel->low & PIN_CS);
}

/* One byte clocked both ways while the radio is selected: returns what the radio shifts out. */
static uint8_t radioShift(uint8_t in)
{
	size_t position = transactionLength;
	if (transactionLength < sizeof transaction)
		transaction[transactionLength++] = in;
	if (position == 0)
		return 0x01;
	uint8_t reg = transaction[0];
	if (reg == 0x10 || reg == 0x11 || reg == 0x80 || reg == 0xA5)
		return 0xFF;
	return position - 1 < MAILBOX_SIZE ? mailbox[position - 1] : 0xFF;
}

/* Chip select rises: the radio acts on what it was given. */
static void radioEndTransaction(void)
{
	uint8_t reg = transactionLength > 0 ? transaction[0] : 0;
	const uint8_t *data = transaction + 1;
	size_t length = transactionLength > 0 ? transactionLength - 1 : 0;
	if (reg == 0x10 && length >= 3 && (size_t)3 + data[2] <= length)
		sendH4(0x01, data, 3 + data[2]);
	else if (reg == 0x11 && length >= 4 && (size_t)4 + (data[2] | data[3] << 8) <= length)
		sendH4(0x02, data, 4 + (data[2] | data[3] << 8));
	else if (reg == 0x80)
	{
		if (mailbox[0] == 0 && queueCount > 0)
		{
			memset(mailbox, 0, sizeof mailbox);
			dequeue(mailbox);
		}
	}
	else if (reg != 0xA5 && length > 0)
		memset(mailbox, 0, sizeof mailbox);
	transactionLength = 0;
}

static void radioReset(void)
{
	memset(mailbox, 0, sizeof mailbox);
	transactionLength = 0;
	resetController();
}

static void setLowPins(Channel *channel, uint8_t value, uint8_t direction)
{
	int wasSelected = selected(channel);
	int resetWasHigh = !(channel->direction & PIN_RESET) || (channel->low & PIN_RESET);
	channel->low = value;
	channel->direction = direction;
	if (channel != &channels[0])
		return;
	if (wasSelected && !selected(channel))
		radioEndTransaction();
	else if (!wasSelected && selected(channel))
		transactionLength = 0;
	if (resetWasHigh && (direction & PIN_RESET) && !(value & PIN_RESET))
		radioReset();
}

static uint8_t readLowPins(Channel *channel)
{
	uint8_t inputs = (channel == &channels[0] && interruptRaised()) ? PIN_SINT : 0;
	return (channel->low & channel->direction) | (inputs & ~channel->direction);
}

static void reply(Channel *channel, uint8_t byte)
{
	if (channel->replyLength < sizeof channel->reply)
		channel->reply[channel->replyLength++] = byte;
}

/* Clocks one byte: out is what the host drives on MOSI, the result what MISO gives back. */
static uint8_t shiftByte(Channel *channel, uint8_t out)
{
	if (channel->loopback)
		return out;
	if (selected(channel))
		return radioShift(out);
	return 0xFF;
}

/* Length of the MPSSE command at cmd, or 0 when more bytes are needed; -1 for an unknown command. */
static long commandLength(const uint8_t *cmd, size_t available)
{
	uint8_t op = cmd[0];
	if (op == 0x80 || op == 0x86)
		return 3;
	if (op == 0x81 || op == 0x84 || op == 0x85 || op == 0x87)
		return 1;
	if (op < 0x80 && !(op & 0x40) && (op & 0x30))
	{
		size_t header = (op & 0x02) ? 2 : 3;
		if (available < header)
			return 0;
		size_t count = (op & 0x02) ? 1 : (size_t)(cmd[1] | cmd[2] << 8) + 1;
		return header + ((op & 0x10) ? count : 0);
	}
	return -1;
}

static void runCommand(Channel *channel, const uint8_t *cmd)
{
	uint8_t op = cmd[0];
	switch (op)
	{
	case 0x80: setLowPins(channel, cmd[1], cmd[2]); return;
	case 0x81: reply(channel, readLowPins(channel)); return;
	case 0x84: channel->loopback = 1; return;
	case 0x85: channel->loopback = 0; return;
	case 0x86: case 0x87: return;
	}
	int bits = op & 0x02;
	size_t count = bits ? 1 : (size_t)(cmd[1] | cmd[2] << 8) + 1;
	const uint8_t *data = cmd + (bits ? 2 : 3);
	uint8_t idle = (channel->low & PIN_MOSI) ? 0xFF : 0x00;
	for (size_t i = 0; i < count; i++)
	{
		uint8_t in = shiftByte(channel, (op & 0x10) ? data[i] : idle);
		if (op & 0x20)
			reply(channel, in);
	}
}

static void runMpsse(Channel *channel, const uint8_t *buffer, size_t length)
{
	for (size_t i = 0; i < length; i++)
	{
		if (channel->pendingLength == sizeof channel->pending)
			channel->pendingLength = 0;
		channel->pending[channel->pendingLength++] = buffer[i];
		long n = commandLength(channel->pending, channel->pendingLength);
		if (n < 0)
		{
			reply(channel, 0xFA);
			reply(channel, channel->pending[0]);
			channel->pendingLength = 0;
		}
		else if (n > 0 && channel->pendingLength == (size_t)n)
		{
			runCommand(channel, channel->pending);
			channel->pendingLength = 0;
		}
	}
}

DWORD FT_Write(DWORD handle, const uint8_t *buffer, DWORD size, DWORD *written)
{
	pthread_mutex_lock(&lock);
	DWORD status = checkHandle(handle);
	if (status == FT_OK)
	{
		Channel *channel = channelOf(handle);
		if (channel->bitMode == 0x02)
			runMpsse(channel, buffer, size);
		*written = size;
	}
	pthread_mutex_unlock(&lock);
	return status;
}

DWORD FT_Read(DWORD handle, uint8_t *buffer, DWORD size, DWORD *returned)
{
	pthread_mutex_lock(&lock);
	DWORD status = checkHandle(handle);
	if (status == FT_OK)
	{
		Channel *channel = channelOf(handle);
		size_t n = size < channel->replyLength ? size : channel->replyLength;
		memcpy(buffer, channel->reply, n);
		memmove(channel->reply, channel->reply + n, channel->replyLength - n);
		channel->replyLength -= n;
		*returned = n;
	}
	pthread_mutex_unlock(&lock);
	return status;
}
