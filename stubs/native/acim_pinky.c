/*
 * Stand-in for the ACI master library acim_pinky.dll (and, through acim_sapphire.c, acim_sapphire.dll),
 * as bound by Ulpbt's Ulpbt.Aci.AciDllWrapperPinky / AciDllWrapperSapphire. It emulates the ACI link to
 * the radio: acim_init opens the stand-in device's pseudo-terminal named by the environment variable
 * ULPBT_DEVICE_PORT (and fails with 1 when there is none), keeps the slave-ready callback and calls it, from
 * its own thread, whenever a packet from the radio waits. acim_tx_rx takes a frame of a length byte and up
 * to 62 bytes (prefix 0x10 HCI command, 0x11 HCI data, 0x12 HCI event, then the HCI packet), relays the
 * packet as H4 to the device, and fills rx with the next waiting packet (prefix 0x12 event or 0x11 data) or
 * a length of 0. A packet longer than a frame is dropped. acim_reset restarts the controller with an HCI
 * Reset whose completion is not passed on. The relay is h4_relay.h, shared with FTD2XX.c.
 */
#ifndef ACIM_STAND_IN
#define ACIM_STAND_IN

#define FRAME_PAYLOAD 62

#define SLOT_SIZE FRAME_PAYLOAD
#define POLL_MS 20
#include "h4_relay.h"

static void (*slaveReady)(void);

static int packetWaits(void)
{
	pthread_mutex_lock(&lock);
	int waits = queueCount > 0;
	pthread_mutex_unlock(&lock);
	return waits;
}

/* Raises the ready callback after each packet from the device and while one still waits. */
static void notifyHost(void)
{
	if (packetWaits())
		slaveReady();
}

uint8_t acim_init(const char *parameters, void (*callback)(void))
{
	const char *path = devicePath();
	if (port >= 0 || path == NULL)
		return 1;
	slaveReady = callback;
	return openPort(path) ? 0 : 1;
}

void acim_close(void)
{
	if (port < 0)
		return;
	closePort();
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
			rx[0] = (uint8_t)dequeue(rx + 1);
	}
	pthread_mutex_unlock(&lock);
	return success;
}

void acim_reset(void)
{
	if (port < 0)
		return;
	pthread_mutex_lock(&lock);
	resetController();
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
