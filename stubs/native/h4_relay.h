/*
 * Shared by the stand-ins FTD2XX.c and acim_pinky.c: the relay of HCI packets, as H4 in raw mode, to and from
 * the stand-in device's pseudo-terminal named by the environment variable ULPBT_DEVICE_PORT. A reader thread
 * queues each packet from the device as its type (0x12 event or 0x11 data) and the HCI packet; the completion
 * of an HCI Reset sent by resetController is not queued.
 * The including file first defines SLOT_SIZE (the longest packet, type included, it passes on; a longer one
 * is dropped) and POLL_MS (how long the reader waits for a byte), and defines notifyHost(), which the reader
 * calls, holding no lock, after each packet it queues and after each wait that brought no byte.
 */
#ifndef H4_RELAY
#define H4_RELAY

#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

#define QUEUE_SIZE 256

static int port = -1;
static pthread_t reader;
static volatile int readerRun;
static volatile int deviceGone;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint8_t queue[QUEUE_SIZE][SLOT_SIZE];
static size_t queueLength[QUEUE_SIZE];
static int queueHead, queueCount;
static int resetCompletesToDrop;

static void notifyHost(void);

/* The device's pseudo-terminal, or NULL when there is none. */
static const char *devicePath(void)
{
	const char *path = getenv("ULPBT_DEVICE_PORT");
	return path != NULL && path[0] != 0 ? path : NULL;
}

static void sendH4(uint8_t type, const uint8_t *packet, size_t length)
{
	uint8_t frame[1 + 4 + 65536];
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

/* Takes one packet from the device: type 0x12 event or 0x11 data, then the HCI packet. */
static void enqueue(uint8_t type, const uint8_t *packet, size_t length)
{
	if (type == 0x12 && packet[0] == 0x0E && length >= 5 && packet[3] == 0x03 && packet[4] == 0x0C
		&& resetCompletesToDrop > 0)
	{
		resetCompletesToDrop--;
		return;
	}
	if (queueCount == QUEUE_SIZE || length + 1 > SLOT_SIZE)
		return;   /* a packet the host side cannot take never reaches it */
	int slot = (queueHead + queueCount) % QUEUE_SIZE;
	queue[slot][0] = type;
	memcpy(queue[slot] + 1, packet, length);
	queueLength[slot] = length + 1;
	queueCount++;
}

/* Moves the first waiting packet into into; returns its length. A packet must wait. */
static size_t dequeue(uint8_t *into)
{
	size_t length = queueLength[queueHead];
	memcpy(into, queue[queueHead], length);
	queueHead = (queueHead + 1) % QUEUE_SIZE;
	queueCount--;
	return length;
}

static void *readPort(void *unused)
{
	uint8_t packet[4 + 65536];
	size_t have = 0, need = 1;
	while (readerRun)
	{
		struct pollfd p = { port, POLLIN, 0 };
		int r = poll(&p, 1, POLL_MS);
		if (r < 0 && errno == EINTR)
			continue;
		if (r == 0)
		{
			notifyHost();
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
			notifyHost();
		}
	}
	return NULL;
}

/* Opens the device's pseudo-terminal in raw mode with an empty queue and starts the reader; 0 when it cannot. */
static int openPort(const char *path)
{
	port = open(path, O_RDWR | O_NOCTTY);
	if (port < 0)
		return 0;
	struct termios t;
	if (tcgetattr(port, &t) == 0)
	{
		cfmakeraw(&t);
		tcsetattr(port, TCSANOW, &t);
	}
	queueHead = queueCount = 0;
	resetCompletesToDrop = 0;
	deviceGone = 0;
	readerRun = 1;
	pthread_create(&reader, NULL, readPort, NULL);
	return 1;
}

/* Stops the reader (unless the reader itself asks) and closes the pseudo-terminal. */
static void closePort(void)
{
	readerRun = 0;
	if (!pthread_equal(pthread_self(), reader))
		pthread_join(reader, NULL);
	close(port);
	port = -1;
}

/* Drops what waits and restarts the controller with an HCI Reset whose completion is not passed on. */
static void resetController(void)
{
	static const uint8_t reset[] = { 0x03, 0x0C, 0x00 };
	queueHead = queueCount = 0;
	resetCompletesToDrop++;
	sendH4(0x01, reset, sizeof reset);
}

#endif
