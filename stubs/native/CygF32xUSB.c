/* Stand-in for CygF32xUSB.dll (Cygnal F32x USB driver), as called by Device_Cygnal.cs.
 * Not the device: a plain simulation of Cygnal CBA units ("cygnal" in CBA_SIM_DEVICES) with a
 * battery of CBA_SIM_VOLTS (12.6) full and CBA_SIM_AH (0.01) capacity. Commands are 18-byte
 * blocks; every PERIOD_MS a 48-byte report (Device_Cygnal.CBARptBlock, packed) is ready. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdio.h>
#include <math.h>
#include <time.h>
#include <unistd.h>
#include <pthread.h>

#define MAXDEV 8
#define PERIOD_MS 100
#define HANDLE_BASE 0x6100
/* calibration in every report (AD current mode: sn < 1421, idate & 0x3F <= 4) */
#define V5_GAIN 512         /* lo channel 2.5/512 V per count */
#define V10_GAIN 818        /* med 8/818 */
#define V50_GAIN 818        /* hi 40/818 */
#define TEMP_OFFSET 700     /* mV */
#define I_GAIN 2560         /* /100 counts per amp */
#define R_LEADS 0.0036      /* the engine adds this back per amp */

/* gate drive step -> amps, the table handed to Program.g_CurrentLookup; above it the line the
 * engine extrapolates with (66.67 steps/A + 61.163) */
static const struct { int pw; double amps; } lookup[] = {
	{ 34, 0.0 }, { 46, 0.02 }, { 58, 0.08 }, { 70, 0.179 }, { 82, 0.318 }, { 88, 0.403 } };
#define NLOOK (int)(sizeof lookup / sizeof lookup[0])

typedef struct {
	int open;
	uint8_t sw, response;
	unsigned pw;
	double ah_out, amps, last, next_due;
	unsigned n;
} unit_t;

static unit_t devs[MAXDEV];
static int ndev = -1, rd_timeout = 500, wr_timeout = 500;
static double full_v = 12.6, cap_ah = 0.01;
static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;

static double now_s(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

static void init(void)
{
	if (ndev >= 0) return;
	const char *e = getenv("CBA_SIM_DEVICES");
	char buf[512]; snprintf(buf, sizeof buf, "%s", e ? e : "cba4");
	ndev = 0;
	for (char *s, *t = strtok_r(buf, ", ", &s); t; t = strtok_r(NULL, ", ", &s))
		if (!strcasecmp(t, "cygnal") && ndev < MAXDEV) ndev++;
	if ((e = getenv("CBA_SIM_VOLTS")) && atof(e) > 0) full_v = atof(e);
	if ((e = getenv("CBA_SIM_AH")) && atof(e) > 0) cap_ah = atof(e);
	for (int i = 0; i < MAXDEV; i++) devs[i].last = now_s();
}

/* each scan reads CBA_SIM_DEVICES again: a changed list unplugs every unit and plugs in fresh ones */
static void replug(void)
{
	static char seen[512];
	const char *e = getenv("CBA_SIM_DEVICES");
	if (ndev >= 0 && !strcmp(e ? e : "cba4", seen)) return;
	snprintf(seen, sizeof seen, "%s", e ? e : "cba4");
	memset(devs, 0, sizeof devs);
	ndev = -1;
}

static unit_t *dev_of(int h) { return (h >= HANDLE_BASE && h < HANDLE_BASE + ndev && devs[h - HANDLE_BASE].open) ? &devs[h - HANDLE_BASE] : NULL; }

/* open-circuit voltage falls with the charge taken out, steeply once the capacity is used */
static double ocv(unit_t *d)
{
	double f = d->ah_out / cap_ah, v = f <= 1 ? full_v * (1 - 0.25 * f) : full_v * 0.75 * (1 - 5 * (f - 1));
	return v > 0 ? v : 0;
}

static double pw_amps(unsigned pw)
{
	if (pw < (unsigned)lookup[0].pw) return 0;
	for (int i = 0; i < NLOOK - 1; i++)
		if (pw <= (unsigned)lookup[i + 1].pw)
			return lookup[i].amps + (lookup[i + 1].amps - lookup[i].amps) * (pw - lookup[i].pw) / (lookup[i + 1].pw - lookup[i].pw);
	return (pw - 61.163) / 66.67;
}

static void advance(unit_t *d)
{
	double t = now_s();
	d->ah_out += d->amps * (t - d->last) / 3600.0;
	d->last = t;
	d->amps = ocv(d) > 0 ? pw_amps(d->pw) : 0;
}

/* 10-bit reading, left-justified as the engine's To12Bit expects, little-endian */
static void put_adc(uint8_t *p, double x, double dith, int max)
{
	int c = (int)floor(x + dith);
	c = c < 0 ? 0 : c > max ? max : c;
	p[0] = (uint8_t)(c << 4); p[1] = (uint8_t)(c >> 4);
}
static void put16le(uint8_t *p, int v) { p[0] = (uint8_t)v; p[1] = (uint8_t)(v >> 8); }

static void report(unit_t *d, uint8_t *p)
{
	int i = (int)(d - devs);
	double dith = fmod(++d->n * 0.6180339887, 1.0), v = ocv(d) - d->amps * R_LEADS;
	if (v < 0) v = 0;
	memset(p, 0, 48);
	p[0] = d->sw;
	put16le(p + 1, d->pw);
	put_adc(p + 3, d->amps * I_GAIN / 100.0, dith, 1023);
	put_adc(p + 5, v / (8.0 / V10_GAIN), dith, 1023);
	put_adc(p + 7, (TEMP_OFFSET / 1000.0 + 0.00286 * 25.0) * 1023 / 2.5, dith, 1023);
	put_adc(p + 9, 4095, 0, 4095);
	put_adc(p + 13, v / (2.5 / V5_GAIN), dith, 1023);
	put_adc(p + 15, v / (40.0 / V50_GAIN), dith, 4095);
	put16le(p + 19, 1201 + i); put16le(p + 21, 5201 + i); put16le(p + 23, 0x1AC2); put16le(p + 25, 0x0800);
	put16le(p + 27, V5_GAIN); put16le(p + 29, V10_GAIN); put16le(p + 31, V50_GAIN); put16le(p + 33, TEMP_OFFSET);
	put16le(p + 35, I_GAIN); put16le(p + 37, 0); put16le(p + 39, I_GAIN); put16le(p + 41, 0);
	p[43] = 4; p[44] = 10; p[45] = 2; p[46] = d->response;
	uint8_t ck = 0xAA;
	for (int k = 0; k < 47; k++) ck ^= p[k];
	p[47] = ck;
}

int F32x_GetNumDevices(int *num) { pthread_mutex_lock(&mx); replug(); init(); *num = ndev; pthread_mutex_unlock(&mx); return 0; }

int F32x_GetProductString(int i, char *s, int flags)
{
	pthread_mutex_lock(&mx); init(); pthread_mutex_unlock(&mx);
	if (i < 0 || i >= ndev || !s) return 0xFF;
	if (flags == 0) strcpy(s, "4.10");
	else if (flags == 1) strcpy(s, "DALRORIX CBA");
	else return 0x06;
	return 0;
}

int F32x_Open(int i, int *h)
{
	pthread_mutex_lock(&mx); init();
	int r = 0xFF;
	if (i >= 0 && i < ndev) {
		advance(&devs[i]);
		devs[i].open = 1; devs[i].next_due = now_s();
		*h = HANDLE_BASE + i; r = 0;
	}
	pthread_mutex_unlock(&mx);
	return r;
}

int F32x_Close(int h)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	if (d) d->open = 0;
	pthread_mutex_unlock(&mx);
	return d ? 0 : 0x01;
}

int F32x_Read(int h, uint8_t *buf, int n, int *got)
{
	double until = now_s() + rd_timeout / 1000.0;
	*got = 0;
	for (;;) {
		pthread_mutex_lock(&mx);
		unit_t *d = dev_of(h);
		if (!d) { pthread_mutex_unlock(&mx); return 0x01; }
		if (now_s() >= d->next_due) {
			uint8_t p[48];
			advance(d);
			d->next_due = now_s() + PERIOD_MS / 1000.0;
			report(d, p);
			*got = n < 48 ? n : 48;
			memcpy(buf, p, *got);
			pthread_mutex_unlock(&mx);
			return 0;
		}
		pthread_mutex_unlock(&mx);
		if (now_s() >= until) return 0;
		usleep(2000);
	}
}

int F32x_Write(int h, uint8_t *buf, int n, int *put)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	if (!d) { pthread_mutex_unlock(&mx); return 0x01; }
	uint8_t ck = 0xAA;
	for (int i = 0; i < n - 1; i++) ck ^= buf[i];
	if (n == 18 && ck == buf[17]) {
		advance(d);
		switch (buf[0]) {
		case 0x01: {
			uint8_t r = 0x55;
			for (int i = 1; i <= 4; i++) { r ^= buf[i]; r = (uint8_t)((r << 1) | (r >> 7)); }
			d->response = r;
			break; }
		case 0x03: d->sw |= buf[1]; break;
		case 0x04: d->sw &= ~buf[1]; break;
		case 0x05: d->pw = buf[1] | ((buf[2] & 0x0F) << 8); break;
		}
		advance(d);
	}
	*put = n;
	pthread_mutex_unlock(&mx);
	return 0;
}

int F32x_ResetDevice(int h) { return 0; }
int F32x_DeviceIOControl(int h, int code, uint8_t *in, int nin, uint8_t *out, int nout, int *done) { *done = 0; return 0x06; }

int F32x_FlushBuffers(int h)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	if (d) d->next_due = now_s() + PERIOD_MS / 1000.0;
	pthread_mutex_unlock(&mx);
	return d ? 0 : 0x01;
}

int F32x_SetTimeouts(int r, int w) { rd_timeout = r; wr_timeout = w; return 0; }
int F32x_GetTimeouts(int *r, int *w) { *r = rd_timeout; *w = wr_timeout; return 0; }

int F32x_CheckRXQueue(int h, int *bytes, int *status)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	int r = d && now_s() >= d->next_due;
	pthread_mutex_unlock(&mx);
	*bytes = r ? 48 : 0; *status = r ? 2 : 0;
	return d ? 0 : 0x01;
}
