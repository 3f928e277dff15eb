/*
 * Stand-in for the board's USB library AID.dll and for the prototyping board behind it.
 * It is not the vendor's library: it simulates one attached board (a 2 MiB flash of 64 KiB
 * sectors, in memory, all 0xFF at start) so that the program can run without the device.
 * Built by src/PBM.csproj into libAID.so, which Mono loads for DllImport("AID.dll").
 * The environment variable AID_DEVICES gives the number of attached boards (default 1).
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define FLASH_SIZE 0x200000u
#define SECTOR_SIZE 0x10000u
#define OK 0x01
#define SECTOR_SA_ERROR 0x03
#define ERASE_OP 0x04
#define READ_OP 0x05
#define WRITE_OP 0x06
#define WRITE_SWAP_OP 0x07

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned char flash[FLASH_SIZE];
static int flash_ready, is_open;
static unsigned char *rx; /* bytes the board has sent and the program has not read yet */
static size_t rx_len, rx_cap;
static unsigned char request[7];
static int request_len;
static uint32_t write_address, write_remaining; /* data phase of a write request */

static void reply(const unsigned char *bytes, size_t n)
{
	if (rx_len + n > rx_cap) {
		rx_cap = (rx_len + n) * 2;
		rx = realloc(rx, rx_cap);
	}
	memcpy(rx + rx_len, bytes, n);
	rx_len += n;
}

static void reply_byte(unsigned char b)
{
	reply(&b, 1);
}

static void handle_request(void)
{
	uint32_t start = request[1] << 16 | request[2] << 8 | request[3];
	uint32_t end = request[4] << 16 | request[5] << 8 | request[6];

	if (request[0] == ERASE_OP) {
		if (start % SECTOR_SIZE != 0 || start >= FLASH_SIZE) {
			reply_byte(SECTOR_SA_ERROR);
			return;
		}
		reply_byte(OK);
		memset(flash + start, 0xFF, SECTOR_SIZE);
		reply_byte(OK);
		return;
	}
	if (start > end || end >= FLASH_SIZE) {
		reply_byte(SECTOR_SA_ERROR);
		return;
	}
	reply_byte(OK);
	if (request[0] == READ_OP) {
		reply(flash + start, end - start + 1);
		reply_byte(OK);
	} else {
		write_address = start;
		write_remaining = end - start + 1;
	}
}

static void receive(unsigned char b)
{
	if (write_remaining > 0) {
		flash[write_address++] &= b; /* NOR flash programming only clears bits */
		if (--write_remaining == 0)
			reply_byte(OK);
		return;
	}
	if (request_len == 0 && (b < ERASE_OP || b > WRITE_SWAP_OP))
		return; /* not an operation: dropped */
	request[request_len++] = b;
	if (request_len == 7) {
		request_len = 0;
		handle_request();
	}
}

uint32_t FT_ListDevices(void)
{
	const char *devices = getenv("AID_DEVICES");
	return devices ? (uint32_t)atoi(devices) : 1;
}

uint32_t FT_Open(void)
{
	if (FT_ListDevices() != 1)
		return 1;
	pthread_mutex_lock(&lock);
	if (!flash_ready) {
		memset(flash, 0xFF, FLASH_SIZE);
		flash_ready = 1;
	}
	is_open = 1;
	pthread_mutex_unlock(&lock);
	return 0;
}

uint32_t FT_Close(void)
{
	pthread_mutex_lock(&lock);
	is_open = 0;
	rx_len = 0;
	request_len = 0;
	write_remaining = 0;
	pthread_mutex_unlock(&lock);
	return 0;
}

uint32_t FT_GetStatus(uint64_t *rxsize, uint64_t *txsize)
{
	pthread_mutex_lock(&lock);
	*rxsize = rx_len;
	*txsize = 0;
	uint32_t status = is_open ? 0 : 1;
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t FT_Write(const unsigned char *data, uint64_t size)
{
	pthread_mutex_lock(&lock);
	uint32_t status = is_open ? 0 : 1;
	for (uint64_t i = 0; is_open && i < size; i++)
		receive(data[i]);
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t FT_Read(unsigned char *data, uint64_t size)
{
	pthread_mutex_lock(&lock);
	size_t n = size < rx_len ? (size_t)size : rx_len;
	memcpy(data, rx, n);
	memmove(rx, rx + n, rx_len - n);
	rx_len -= n;
	pthread_mutex_unlock(&lock);
	return (uint32_t)n;
}
