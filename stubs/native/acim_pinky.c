/*
 * Stand-in for the ACI master library acim_pinky.dll (and, through acim_sapphire.c, acim_sapphire.dll),
 * as bound by 008_Ulpbt's Ulpbt.Aci.AciDllWrapperPinky / AciDllWrapperSapphire. It emulates the ACI link to
 * the radio: acim_init opens the stand-in device's pseudo-terminal named by the environment variable
 * ULPBT_DEVICE_PORT (and fails with 1 when there is none), keeps the slave-ready callback and calls it, from
 * its own thread, whenever a packet from the radio waits. acim_tx_rx takes a frame of a length byte and up
 * to 62 bytes (prefix 0x10 HCI command, 0x11 HCI data, 0x12 HCI event, then the HCI packet), relays the
 * packet as H4 to the device, and fills rx with the next waiting packet (prefix 0x12 event or 0x11 data) or
 * a length of 0. A packet longer than a frame is dropped. acim_reset restarts the controller with an HCI
 * Reset whose completion is not passed on.
 */
#ifndef ACIM_STAND_IN
#define ACIM_STAND_IN

#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

#define FRAME_PAYLOAD 62
#define QUEUE_SIZE 256

static int port = -1;
static pthread_t reader;
static volatile int readerRun;
static volatile int deviceGone;
static void (*slaveReady)(void);
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint8_t queue[QUEUE_SIZE][FRAME_PAYLOAD];
static size_t queueLength[QUEUE_SIZE];
static int queueHead, queueCount;
static int resetCompletesToDrop;

static void sendH4(uint8_t type, const uint8_t *packet, size_t length)
{
	uint8_t frame[1 + FRAME_PAYLOAD];
	frame[0] = type;
	memcpy(frame + 1, packet, length);
	for (size_t done = 0; done < length + 1;)
	{
		ssize_t n = write(port, frame + done, length + 1 - done);
		if (n <= 0)
			return;
		done += n;
	}
}

static void enqueue(uint8_t type, const uint8_t *packet, size_t length)
{
	if (type == 0x12 && packet[0] == 0x0E && length >= 5 && packet[3] == 0x03 && packet[4] == 0x0C
		&& resetCompletesToDrop > 0)
	{
		resetCompletesToDrop--;
		return;
	}
	if (queueCount == QUEUE_SIZE || length + 1 > FRAME_PAYLOAD)
		return;
	int slot = (queueHead + queueCount) % QUEUE_SIZE;
	queue[slot][0] = type;
	memcpy(queue[slot] + 1, packet, length);
	queueLength[slot] = length + 1;
	queueCount++;
}

static int packetWaits(void)
{
	pthread_mutex_lock(&lock);
	int waits = queueCount > 0;
	pthread_mutex_unlock(&lock);
	return waits;
}

/* Reads H4 from the device; raises the ready callback after each packet and while one still waits. */
static void *readPort(void *unused)
{
	uint8_t packet[4 + 65536];
	size_t have = 0, need = 1;
	while (readerRun)
	{
		struct pollfd p = { port, POLLIN, 0 };
		int r = poll(&p, 1, 20);
		if (r < 0 && errno == EINTR)
			continue;
		if (r == 0)
		{
			if (packetWaits())
				slaveReady();
			continue;
		}
		uint8_t byte;
		if (r < 0 || read(port, &byte, 1) != 1)
		{
			deviceGone = 1;
			break;
		}
		packet[have++] = byte;
		if (have == 1 && byte != 0x04 && byte != 0x02)
			have = 0;   /* not a packet the host side takes; skip to the next type byte */
		else if (packet[0] == 0x04 && have == 3)
			need = 3 + packet[2];
		else if (packet[0] == 0x02 && have == 5)
			need = 5 + (packet[3] | packet[4] << 8);
		else if (have == 1)
			need = packet[0] == 0x04 ? 3 : 5;
		if (have > 1 && have == need)
		{
			pthread_mutex_lock(&lock);
			enqueue(packet[0] == 0x04 ? 0x12 : 0x11, packet + 1, have - 1);
			pthread_mutex_unlock(&lock);
			have = 0;
			need = 1;
			if (packetWaits())
				slaveReady();
		}
	}
	return NULL;
}

uint8_t acim_init(const char *parameters, void (*callback)(void))
{
	const char *path = getenv("ULPBT_DEVICE_PORT");
	if (port >= 0 || path == NULL || path[0] == 0)
		return 1;
	port = open(path, O_RDWR | O_NOCTTY);
	if (port < 0)
		return 1;
	struct termios t;
	if (tcgetattr(port, &t) == 0)
	{
		cfmakeraw(&t);
		tcsetattr(port, TCSANOW, &t);
	}
	slaveReady = callback;
	queueHead = queueCount = 0;
	resetCompletesToDrop = 0;
	deviceGone = 0;
	readerRun = 1;
	pthread_create(&reader, NULL, readPort, NULL);
	return 0;
}

void acim_close(void)
{
	if (port < 0)
		return;
	readerRun = 0;
	if (!pthread_equal(pthread_self(), reader))
		pthread_join(reader, NULL);
	close(port);
	port = -1;
}

int32_t acim_tx_rx(const uint8_t *tx, uint8_t *rx)
{
	int32_t success = port >= 0 && !deviceGone;
	pthread_mutex_lock(&lock);
	if (success && tx != NULL && tx[0] > 0)
	{
		size_t length = tx[0] > FRAME_PAYLOAD ? FRAME_PAYLOAD : tx[0];
		if (tx[1] == 0x10 && length >= 4)
			sendH4(0x01, tx + 2, length - 1);
		else if (tx[1] == 0x11 && length >= 5)
			sendH4(0x02, tx + 2, length - 1);
		else if (tx[1] == 0x12 && length >= 3)
			sendH4(0x04, tx + 2, length - 1);
		else
			success = 0;
	}
	if (rx != NULL)
	{
		rx[0] = 0;
		if (queueCount > 0)
		{
			rx[0] = (uint8_t)queueLength[queueHead];
			memcpy(rx + 1, queue[queueHead], queueLength[queueHead]);
			queueHead = (queueHead + 1) % QUEUE_SIZE;
			queueCount--;
		}
	}
	pthread_mutex_unlock(&lock);
	return success;
}

void acim_reset(void)
{
	static const uint8_t reset[] = { 0x03, 0x0C, 0x00 };
	if (port < 0)
		return;
	pthread_mutex_lock(&lock);
	queueHead = queueCount = 0;
	resetCompletesToDrop++;
	sendH4(0x01, reset, sizeof reset);
	pthread_mutex_unlock(&lock);
}

/* The emulated slave answers every transaction at once, so there is no ready line to wait for. */
void acim_timeout(uint16_t readyTimeoutMs)
{
}

void acim_rdy_lost_timeout(uint16_t readyLostTimeoutMs)
{
}

#endif
