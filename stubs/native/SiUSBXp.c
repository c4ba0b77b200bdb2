/* Stand-in for SiUSBXp.dll (Silicon Labs USBXpress driver), as called by Device_USBxpress.cs.
 * Not the device: a plain simulation of CBA III units ("cba3" in CBA_SIM_DEVICES) with a battery
 * of CBA_SIM_VOLTS (12.6) full and CBA_SIM_AH (0.01) capacity. Commands are 18-byte blocks,
 * reads return one 27-byte packet (0x01 data every PERIOD_MS, 0x02 calibration on request). */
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
#define HANDLE_BASE 0x5100
/* calibration the unit reports (scaled as Engine_USBxpress.Update reads them) */
#define LO_V_GAIN 3052      /* /1e7 V per count, 5 V range */
#define MED_V_GAIN 6104     /* /1e7, 10 V range */
#define HI_V_GAIN 3400      /* /1e6, 55 V range */
#define TEMP_GAIN 1000      /* /1e3 */
#define HI_I_GAIN 2000      /* /1e6 A per current-sense count */
#define HI_I_OFFSET 0
#define LO_I_GAIN 1000      /* /1e5 A per gate-drive step */
#define LO_I_OFFSET (-3001) /* /1e4 A: gate threshold near step 30 */
#define R_LEADS 0.002       /* the engine adds this back per amp */

typedef struct {
	int open, calib_pending;
	uint8_t sw, lastsw;
	unsigned pw;
	double ah_out, amps, last, next_due;
	unsigned n;
} unit_t;

static unit_t devs[MAXDEV];
static int ndev = -1, rd_timeout = 5000, wr_timeout = 5000;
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
		if (!strcasecmp(t, "cba3") && ndev < MAXDEV) ndev++;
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

static unit_t *dev_of(uint32_t h) { return (h >= HANDLE_BASE && h < HANDLE_BASE + (uint32_t)ndev && devs[h - HANDLE_BASE].open) ? &devs[h - HANDLE_BASE] : NULL; }

/* open-circuit voltage falls with the charge taken out, steeply once the capacity is used */
static double ocv(unit_t *d)
{
	double f = d->ah_out / cap_ah, v = f <= 1 ? full_v * (1 - 0.25 * f) : full_v * 0.75 * (1 - 5 * (f - 1));
	return v > 0 ? v : 0;
}

/* load current from the gate-drive step, the inverse of Engine_USBxpress.SetDischargeCurrent */
static void advance(unit_t *d)
{
	double t = now_s();
	d->ah_out += d->amps * (t - d->last) / 3600.0;
	d->last = t;
	double a = (d->sw & 0x80) || !d->pw ? 0 : LO_I_GAIN / 1e5 * d->pw + LO_I_OFFSET / 1e4;
	d->amps = a > 0 && ocv(d) > 0 ? a : 0;
}

static void put16(uint8_t *p, int v) { p[0] = (uint8_t)(v >> 8); p[1] = (uint8_t)v; }
static int cnt(double x, double d, int max) { int c = (int)floor(x + d); return c < 0 ? 0 : c > max ? max : c; }

static void packet(unit_t *d, uint8_t *p)
{
	memset(p, 0, 27);
	if (d->calib_pending) {
		d->calib_pending = 0;
		p[0] = 0x02;
		put16(p + 1, 3301 + (int)(d - devs)); put16(p + 3, 7301 + (int)(d - devs));
		put16(p + 5, 0x4A15); put16(p + 7, 0x0C00);
		p[9] = 3; p[10] = 12;
		put16(p + 11, LO_V_GAIN); put16(p + 13, MED_V_GAIN); put16(p + 15, HI_V_GAIN); put16(p + 17, TEMP_GAIN);
		put16(p + 19, HI_I_GAIN); put16(p + 21, HI_I_OFFSET); put16(p + 23, LO_I_GAIN); put16(p + 25, LO_I_OFFSET);
		return;
	}
	double dith = fmod(++d->n * 0.6180339887, 1.0), v = ocv(d) - d->amps * R_LEADS;
	if (v < 0) v = 0;
	p[0] = 0x01; p[3] = d->sw;
	put16(p + 4, d->pw);
	put16(p + 6, cnt((d->amps - HI_I_OFFSET / 1e4) / (HI_I_GAIN / 1e6), dith, 65535));
	put16(p + 8, cnt(v / (MED_V_GAIN / 1e7), dith, 16383));
	put16(p + 10, cnt((776 + 2.86 * 25.0) * TEMP_GAIN / 1e3, dith, 65535));
	put16(p + 12, 0xFFF0);
	put16(p + 16, cnt(v / (LO_V_GAIN / 1e7), dith, 16383));
	put16(p + 18, cnt(v / (HI_V_GAIN / 1e6), dith, 16383));
}

static int ready(unit_t *d) { return d->calib_pending || now_s() >= d->next_due; }

int SI_GetNumDevices(int *num) { pthread_mutex_lock(&mx); replug(); init(); *num = ndev; pthread_mutex_unlock(&mx); return 0; }

int SI_GetProductString(int i, char *s, int flags)
{
	pthread_mutex_lock(&mx); init(); pthread_mutex_unlock(&mx);
	if (i < 0 || i >= ndev || !s) return 0xFF;
	switch (flags) {
	case 0: sprintf(s, "%d", 3301 + i); break;
	case 1: strcpy(s, "GarlaZo CBAIII (Computerized Battery Analyzer)"); break;
	case 2: sprintf(s, "usbxp-sim-%d", i); break;
	case 3: strcpy(s, "10C4"); break;
	case 4: strcpy(s, "EA61"); break;
	default: return 0x06;
	}
	return 0;
}

int SI_Open(int i, uint32_t *h)
{
	pthread_mutex_lock(&mx); init();
	int r = 0xFF;
	if (i >= 0 && i < ndev) {
		advance(&devs[i]);
		devs[i].open = 1; devs[i].calib_pending = 0; devs[i].next_due = now_s();
		*h = HANDLE_BASE + i; r = 0;
	}
	pthread_mutex_unlock(&mx);
	return r;
}

int SI_Close(uint32_t h)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	if (d) d->open = 0;
	pthread_mutex_unlock(&mx);
	return d ? 0 : 0x01;
}

int SI_Read(uint32_t h, uint8_t *buf, int n, int *got, int ov)
{
	double until = now_s() + rd_timeout / 1000.0;
	*got = 0;
	for (;;) {
		pthread_mutex_lock(&mx);
		unit_t *d = dev_of(h);
		if (!d) { pthread_mutex_unlock(&mx); return 0x01; }
		if (ready(d)) {
			uint8_t p[27];
			advance(d);
			d->next_due = now_s() + PERIOD_MS / 1000.0;
			packet(d, p);
			*got = n < 27 ? n : 27;
			memcpy(buf, p, *got);
			pthread_mutex_unlock(&mx);
			return 0;
		}
		pthread_mutex_unlock(&mx);
		if (now_s() >= until) return 0x0D;
		usleep(2000);
	}
}

int SI_Write(uint32_t h, uint8_t *buf, int n, int *put, int ov)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	if (!d) { pthread_mutex_unlock(&mx); return 0x01; }
	uint8_t ck = 0xAA;
	for (int i = 0; i < n - 1; i++) ck ^= buf[i];
	if (n == 18 && ck == buf[17]) {
		advance(d);
		switch (buf[0]) {
		case 0x03: d->sw |= buf[1]; break;
		case 0x04: d->sw &= ~buf[1]; break;
		case 0x05: d->pw = ((buf[1] & 0x0F) << 8) | buf[2]; break;
		case 0x01: case 0x08: d->calib_pending = 1; break;
		}
		advance(d);
	}
	*put = n;
	pthread_mutex_unlock(&mx);
	return 0;
}

int SI_SetTimeouts(int r, int w) { rd_timeout = r; wr_timeout = w; return 0; }
int SI_GetTimeouts(int *r, int *w) { *r = rd_timeout; *w = wr_timeout; return 0; }

int SI_CheckRXQueue(uint32_t h, uint32_t *bytes, uint32_t *status)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	int r = d ? ready(d) : 0;
	pthread_mutex_unlock(&mx);
	*bytes = r ? 27 : 0; *status = r ? 2 : 0;
	return d ? 0 : 0x01;
}

int SI_FlushBuffers(uint32_t h, uint8_t tx, uint8_t rx)
{
	pthread_mutex_lock(&mx);
	unit_t *d = dev_of(h);
	if (d && rx) { d->calib_pending = 0; d->next_due = now_s() + PERIOD_MS / 1000.0; }
	pthread_mutex_unlock(&mx);
	return d ? 0 : 0x01;
}
