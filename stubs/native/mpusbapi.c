/* Stand-in for the Windows mpusbapi.dll (Microchip MPUSB API), as declared in MPFunctions.cs.
 * Not the device: a plain simulation of the units the program reaches through it, chosen by
 * CBA_SIM_DEVICES (comma list; here cba4, cbamini, aiu, charger, cellreader; default "cba4"):
 *   cba4       vid_2405&pid_0005  CBA IV (DeviceMPUSB): 'C'->'c' config, 'S' set status (answered
 *              by 's'), '}' setpoints (50 ms each), 's' status and 'm' samples every 250 ms
 *   cbamini    the same with module 0x50 in its config, as a CBA Mini reports it
 *   aiu        vid_2405&pid_0009  AIU (DeviceAMP2PC): C4 "FW" -> E4 replies (AIU and one amp),
 *              D3 test mode, F3 status every 250 ms (2 idle, 3 load on)
 *   charger    vid_2405&pid_0004  charger (ChargerIO): 'C'->'c', 'S' LEDs/relays, 's' every 100 ms
 *   cellreader vid_2405&pid_0008  cell reader (CellReadIO): 'C'->'c', 'S' LED, 's' cells every 250 ms
 * Each analyzer (cba4, aiu) has a battery of CBA_SIM_VOLTS (12.6) full and CBA_SIM_AH (0.01) Ah,
 * empty at CBA_SIM_CUTOFF_VOLTS (0.75 of full); charger and cell reader n sit on analyzer n's battery.
 * CBA_SIM_CURRENT_ERROR (fraction, read at each report, e.g. 0.2) makes a CBA IV read its current that much high.
 * Handles are positive integers; multi-byte fields are little-endian. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdio.h>
#include <math.h>
#include <time.h>
#include <errno.h>
#include <pthread.h>

#define MAXDEV 16
#define MAXH 256
#define QLEN 32
#define MAXSP 64
#define BAD_HANDLE ((void *)(intptr_t)-1)
#define FW_DATE 1577836800u /* 2020-01-01, 5 bytes in the config */

enum { K_CBA4, K_AIU, K_CHARGER, K_CELL };
enum { NOCHANGE, FWCONTROL, OFF, ON };
static const char *vidpid[] = { "vid_2405&pid_0005", "vid_2405&pid_0009", "vid_2405&pid_0004", "vid_2405&pid_0008" };

typedef struct { double ah_out, t; } battery_t;
typedef struct { uint8_t d[64]; int n; } pkt_t;
typedef struct {
	int kind, opens, mini;
	uint32_t serial;
	battery_t *bat;
	pkt_t q[QLEN];
	int qh, qn;
	double next_status, next_samples;
	uint16_t seq;
	/* analyzer */
	int load_en;
	double amps, sp_t0;
	uint32_t sp[MAXSP];
	int sp_n;
	uint8_t fan, led1, led2;
	/* charger / cell reader */
	uint8_t ctl[3], relay[3];
} unit_t;

static unit_t devs[MAXDEV];
static battery_t bats[MAXDEV];
static int ndev = -1, gen;
static struct { unit_t *u; int used; } handles[MAXH];
static double full_v = 12.6, empty_v, cap_ah = 0.01, r_int, t0;
static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv;

static double now_s(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

static void init(void)
{
	if (ndev >= 0) return;
	const char *e = getenv("CBA_SIM_DEVICES");
	char buf[512]; snprintf(buf, sizeof buf, "%s", e ? e : "cba4");
	if ((e = getenv("CBA_SIM_VOLTS")) && atof(e) > 0) full_v = atof(e);
	if ((e = getenv("CBA_SIM_AH")) && atof(e) > 0) cap_ah = atof(e);
	empty_v = 0.75 * full_v;
	if ((e = getenv("CBA_SIM_CUTOFF_VOLTS")) && atof(e) > 0 && atof(e) < full_v) empty_v = atof(e);
	r_int = 0.004 * full_v;
	if (!t0) { pthread_condattr_t ca; pthread_condattr_init(&ca); pthread_condattr_setclock(&ca, CLOCK_MONOTONIC); pthread_cond_init(&cv, &ca); }
	t0 = now_s();
	static const char *names[] = { "cba4", "aiu", "charger", "cellreader" };
	int per[4] = { 0 }, nbat = 0, nchg = 0, ncell = 0;
	ndev = 0;
	for (char *s, *t = strtok_r(buf, ", ", &s); t; t = strtok_r(NULL, ", ", &s))
		for (int k = 0, mini = !strcasecmp(t, "cbamini"); k < 4; k++)
			if ((!strcasecmp(t, names[k]) || (mini && k == K_CBA4)) && ndev < MAXDEV) {
				unit_t *u = &devs[ndev++];
				u->kind = k; u->mini = mini;
				u->serial = (k == K_CBA4 ? 400001u : k == K_AIU ? 9000001u : k == K_CHARGER ? 500001u : 800001u) + per[k]++;
				u->fan = u->led1 = u->led2 = FWCONTROL;
				u->ctl[0] = u->ctl[1] = u->ctl[2] = FWCONTROL;
				u->relay[0] = u->relay[1] = u->relay[2] = 0;
				if (k <= K_AIU) u->bat = &bats[nbat++];
			}
	/* chargers and cell readers share the battery of the analyzer with the same number */
	for (int i = 0; i < ndev; i++) {
		unit_t *u = &devs[i];
		if (u->kind <= K_AIU) continue;
		int want = u->kind == K_CHARGER ? nchg++ : ncell++;
		u->bat = want < nbat ? &bats[want] : &bats[nbat++];
	}
	for (int i = 0; i < MAXDEV; i++) bats[i].t = t0;
}

/* each scan reads CBA_SIM_DEVICES again: a changed list unplugs every unit and plugs in fresh ones;
 * the handles of unplugged units stay invalid (new ones take other values) */
static void replug(void)
{
	static char seen[512];
	const char *e = getenv("CBA_SIM_DEVICES");
	if (ndev >= 0 && !strcmp(e ? e : "cba4", seen)) return;
	snprintf(seen, sizeof seen, "%s", e ? e : "cba4");
	memset(devs, 0, sizeof devs); memset(bats, 0, sizeof bats); memset(handles, 0, sizeof handles);
	ndev = -1; gen++;
}

static double ocv(battery_t *b)
{
	double f = b->ah_out / cap_ah, v = f <= 1 ? full_v - (full_v - empty_v) * f : empty_v * (1 - 5 * (f - 1));
	return v > 0 ? v : 0;
}

/* commanded analyzer current at time t (setpoint sequence, else the set load) */
static double load_at(unit_t *u, double t)
{
	if (u->sp_n && t >= u->sp_t0) {
		int i = (int)((t - u->sp_t0) / 0.05);
		return u->sp[i < u->sp_n ? i : u->sp_n - 1] / 1e6;
	}
	return u->load_en ? u->amps : 0;
}

static double draw(unit_t *u, battery_t *b, double t)
{
	double a = load_at(u, t);
	return ocv(b) - a * r_int > 0.2 ? a : 0;
}

static double charge(unit_t *c, battery_t *b)
{
	if (!c->relay[0] || !c->relay[1]) return 0;
	double a = (full_v - ocv(b)) / r_int;
	return a < 0 ? 0 : a > 2.0 ? 2.0 : a;
}

/* net current out of a battery: analyzers draw, chargers put in */
static double net(battery_t *b, double t)
{
	double a = 0;
	for (int i = 0; i < ndev; i++)
		if (devs[i].bat == b) a += devs[i].kind <= K_AIU ? draw(&devs[i], b, t) : devs[i].kind == K_CHARGER ? -charge(&devs[i], b) : 0;
	return a;
}

static void advance(double t)
{
	for (int i = 0; i < MAXDEV; i++) {
		battery_t *b = &bats[i];
		while (b->t < t) {
			double dt = t - b->t < 0.01 ? t - b->t : 0.01, a = net(b, b->t);
			b->ah_out += a * dt / 3600.0;
			if (b->ah_out < 0) b->ah_out = 0;
			b->t += dt;
		}
	}
}

static double vterm(battery_t *b, double t) { return ocv(b) - net(b, t) * r_int; }

static void put32(uint8_t *p, uint32_t v) { for (int i = 0; i < 4; i++) p[i] = (uint8_t)(v >> (8 * i)); }
static void put16(uint8_t *p, unsigned v) { p[0] = (uint8_t)v; p[1] = (uint8_t)(v >> 8); }
static uint32_t get32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static uint32_t uv(double v) { return v > 0 ? (uint32_t)(v * 1e6 + 0.5) : 0; }
static uint32_t ua_read(double a) { const char *e = getenv("CBA_SIM_CURRENT_ERROR"); return uv(a * (1 + (e ? atof(e) : 0))); }

static void push(unit_t *u, const uint8_t *d, int n)
{
	if (u->qn == QLEN) { u->qh = (u->qh + 1) % QLEN; u->qn--; }
	pkt_t *p = &u->q[(u->qh + u->qn++) % QLEN];
	memcpy(p->d, d, n); p->n = n;
	pthread_cond_broadcast(&cv);
}

/* actual on/off from a control byte; firmware control gives fw_state */
static int state(uint8_t ctl, int fw_state) { return ctl == ON ? 1 : ctl == OFF ? 0 : fw_state; }
static uint8_t onoff(int on) { return on ? ON : OFF; }

static void config(unit_t *u)
{
	uint8_t p[32] = { 'c' };
	put32(p + 4, u->serial);
	switch (u->kind) {
	case K_CBA4: p[1] = u->mini ? 0x50 : 0x40; p[2] = 4; p[3] = 6; put32(p + 8, 40000000); put32(p + 12, 100000); put16(p + 16, 55); put16(p + 18, 150); break;
	case K_CHARGER: p[1] = 0x01; p[2] = 1; p[3] = 3; put32(p + 8, 2000000); put16(p + 16, (unsigned)ceil(full_v * 1.2)); put16(p + 18, 100); break;
	default: p[1] = 0x01; p[2] = 1; p[3] = 0; put16(p + 16, 60); break;
	}
	for (int i = 0; i < 5; i++) p[20 + i] = (uint8_t)((uint64_t)FW_DATE >> (8 * i));
	push(u, p, u->kind == K_CHARGER ? 32 : 25);
}

static void status(unit_t *u, double t)
{
	uint8_t p[64] = { 's' };
	battery_t *b = u->bat;
	double v = vterm(b, t);
	if (u->kind == K_CBA4) {
		double a = draw(u, b, t);
		put16(p + 1, u->load_en ? 1 : 0);
		put32(p + 3, uv(load_at(u, t)));
		p[7] = onoff(state(u->fan, a > 0));
		p[8] = onoff(state(u->led1, 1));
		p[9] = onoff(state(u->led2, a > 0));
		double w = a * v;
		put16(p + 12, (unsigned)(770 + (w > 800 ? 400 : w / 2)));  /* tenths of a degree F */
		put16(p + 14, 750);
		put32(p + 16, ua_read(a));
		put32(p + 20, uv(v));
		put32(p + 28, (uint32_t)((t - t0) * 1000));
		push(u, p, 32);
	} else if (u->kind == K_AIU) {
		double a = draw(u, b, t);
		p[0] = 0xF3; p[1] = u->load_en ? 3 : 2; p[2] = 1;
		put32(p + 3, (uint32_t)(a * 1000 + 0.5));
		put32(p + 7, (uint32_t)(v * 1000 + 0.5));
		push(u, p, 11);
	} else if (u->kind == K_CHARGER) {
		double a = charge(u, b);
		p[3] = state(u->ctl[0], 1) << 7;
		p[4] = state(u->ctl[1], a > 0) << 7;
		p[5] = state(u->ctl[2], 0) << 7;
		for (int i = 0; i < 3; i++) p[6 + i] = u->relay[i] << 7;
		put32(p + 10, uv(a));
		push(u, p, 14);
	} else {
		int n = (int)lround(full_v / 4.2);
		n = n < 1 ? 1 : n > 15 ? 15 : n;
		p[1] = state(u->ctl[0], 1) << 7;
		p[2] = (uint8_t)n;
		for (int i = 0; i < n; i++) put32(p + 3 + 4 * i, uv(v / n + 0.002 * (i - 1)));
		push(u, p, 3 + 4 * n);
	}
}

/* 'm': sequence number, then five pairs of voltage (uV) and current (uA), 50 ms apart */
static void samples(unit_t *u, double t)
{
	uint8_t p[43] = { 'm' };
	put16(p + 1, u->seq++);
	for (int i = 0; i < 5; i++) {
		double ti = t - 0.05 * (4 - i), a = draw(u, u->bat, ti);
		put32(p + 3 + 8 * i, uv(ocv(u->bat) - a * r_int));
		put32(p + 7 + 8 * i, ua_read(a));
	}
	push(u, p, 43);
}

/* like a device whose IN endpoint is full, nothing periodic is added while the host lags */
static void periodic(unit_t *u, double t)
{
	double per = u->kind == K_CHARGER ? 0.1 : 0.25;
	if (u->qn >= 4) return;
	if (t >= u->next_status) {
		status(u, t);
		u->next_status = (t - u->next_status > 1 ? t : u->next_status) + per;
	}
	if (u->kind == K_CBA4 && t >= u->next_samples) {
		samples(u, t);
		u->next_samples = (t - u->next_samples > 1 ? t : u->next_samples) + 0.25;
	}
}

static double next_due(unit_t *u) { return u->kind == K_CBA4 && u->next_samples < u->next_status ? u->next_samples : u->next_status; }

static void ack(unit_t *u, const uint8_t *d, int n)
{
	uint8_t p[64] = { 'a' };
	if (n > 62) n = 62;
	memcpy(p + 1, d, n);
	push(u, p, n + 2);
}

static void aiu_fw(unit_t *u, int hw, uint32_t serial)
{
	char s[32];
	snprintf(s, sizeof s, "?%cFW%02d|%02d.%02d|SN%07u\r\n", '0' + (hw - 1), hw, 2, 5, serial % 10000000u);
	s[0] = (char)0xE4;
	push(u, (uint8_t *)s, (int)strlen(s) + 1);
}

static void command(unit_t *u, const uint8_t *d, int n, double t)
{
	if (n < 1) return;
	switch (u->kind) {
	case K_CBA4:
		if (d[0] == 'C') config(u);
		else if (d[0] == 'S' && n >= 16) {
			u->load_en = d[1] & 1;
			u->amps = get32(d + 3) / 1e6;
			u->sp_n = 0;
			if (d[7]) u->fan = d[7];
			if (d[8]) u->led1 = d[8];
			if (d[9]) u->led2 = d[9];
			status(u, t);
		} else if (d[0] == '}' && n >= 42) {
			if (u->sp_n && t < u->sp_t0 + u->sp_n * 0.05) {
				int gone = (int)((t - u->sp_t0) / 0.05);
				if (gone > 0) { memmove(u->sp, u->sp + gone, (u->sp_n - gone) * 4); u->sp_n -= gone; u->sp_t0 += gone * 0.05; }
			} else { u->sp_n = 0; u->sp_t0 = t; }
			for (int i = 0; i < 10 && u->sp_n < MAXSP; i++) u->sp[u->sp_n++] = get32(d + 2 + 4 * i);
			u->load_en = 1;
			u->amps = u->sp[u->sp_n - 1] / 1e6;
		} else if (d[0] == 'A' || d[0] == 'B' || d[0] == 'L' || d[0] == 'V') ack(u, d, n);
		break;
	case K_AIU:
		if (d[0] == 0xC4 && n >= 3 && d[1] == 'F' && d[2] == 'W') { aiu_fw(u, 1, u->serial); aiu_fw(u, 2, u->serial + 100); }
		else if (d[0] == 0xD3 && n >= 12) { u->load_en = d[1] & 1; u->amps = get32(d + 4) / 1e6; }
		break;
	case K_CHARGER:
		if (d[0] == 'C') config(u);
		else if (d[0] == 'S' && n >= 9) {
			for (int i = 0; i < 3; i++) {
				if (d[3 + i]) u->ctl[i] = d[3 + i];
				if (d[6 + i] == ON || d[6 + i] == OFF) u->relay[i] = d[6 + i] == ON;
			}
		}
		break;
	case K_CELL:
		if (d[0] == 'C') config(u);
		else if (d[0] == 'S' && n >= 2 && d[1]) u->ctl[0] = d[1];
		break;
	}
}

static unit_t *unit_of(void *h)
{
	intptr_t i = (intptr_t)h - (intptr_t)gen * MAXH;
	return i >= 1 && i <= MAXH && handles[i - 1].used ? handles[i - 1].u : NULL;
}

uint32_t _MPUSBGetDLLVersion(void) { return 0x01000000; }

uint32_t _MPUSBGetDeviceCount(const char *pVID_PID)
{
	pthread_mutex_lock(&mx); replug(); init();
	uint32_t n = 0;
	for (int i = 0; i < ndev; i++) n += pVID_PID && !strcasecmp(pVID_PID, vidpid[devs[i].kind]);
	pthread_mutex_unlock(&mx);
	return n;
}

void *_MPUSBOpen(uint32_t instance, const char *pVID_PID, const char *pEP, uint32_t dwDir, uint32_t dwReserved)
{
	(void)pEP; (void)dwDir; (void)dwReserved;
	void *ret = BAD_HANDLE;
	pthread_mutex_lock(&mx); init();
	if ((int)instance < ndev && pVID_PID && !strcasecmp(pVID_PID, vidpid[devs[instance].kind]))
		for (int i = 0; i < MAXH; i++)
			if (!handles[i].used) {
				unit_t *u = &devs[instance];
				handles[i].used = 1; handles[i].u = u;
				if (!u->opens++) { u->qn = 0; u->next_status = u->next_samples = now_s() + 0.05; }
				ret = (void *)((intptr_t)gen * MAXH + i + 1);
				break;
			}
	pthread_mutex_unlock(&mx);
	return ret;
}

int _MPUSBClose(void *handle)
{
	pthread_mutex_lock(&mx);
	unit_t *u = unit_of(handle);
	if (u) { handles[(intptr_t)handle - (intptr_t)gen * MAXH - 1].used = 0; u->opens--; }
	pthread_mutex_unlock(&mx);
	return u != NULL;
}

uint32_t _MPUSBWrite(void *handle, const uint8_t *pData, uint32_t dwLen, uint32_t *pLength, uint32_t dwMilliseconds)
{
	(void)dwMilliseconds;
	if (pLength) *pLength = 0;
	pthread_mutex_lock(&mx);
	unit_t *u = unit_of(handle);
	if (u && pData) {
		double t = now_s();
		advance(t);
		command(u, pData, (int)dwLen, t);
		if (pLength) *pLength = dwLen;
	}
	pthread_mutex_unlock(&mx);
	return u != NULL;
}

/* one packet per call; waits up to dwMilliseconds for one */
uint32_t _MPUSBRead(void *handle, uint8_t *pData, uint32_t dwLen, uint32_t *pLength, uint32_t dwMilliseconds)
{
	uint32_t ok = 0;
	if (pLength) *pLength = 0;
	pthread_mutex_lock(&mx);
	double end = now_s() + dwMilliseconds / 1000.0;
	for (;;) {
		unit_t *u = unit_of(handle);
		if (!u || !pData) break;
		double t = now_s();
		advance(t);
		periodic(u, t);
		if (u->qn) {
			pkt_t *p = &u->q[u->qh];
			uint32_t n = (uint32_t)p->n < dwLen ? (uint32_t)p->n : dwLen;
			memcpy(pData, p->d, n);
			if (pLength) *pLength = n;
			u->qh = (u->qh + 1) % QLEN; u->qn--;
			ok = 1;
			break;
		}
		if (t >= end) break;
		double w = next_due(u) < end ? next_due(u) : end;
		struct timespec ts = { (time_t)w, (long)((w - (time_t)w) * 1e9) };
		pthread_cond_timedwait(&cv, &mx, &ts);
	}
	pthread_mutex_unlock(&mx);
	return ok;
}

/* descriptors are not simulated: the program declares them but never asks */
uint32_t _MPUSBGetDeviceDescriptor(void *handle, void *pDevDsc, uint32_t dwLen, void *pLength) { (void)handle; (void)pDevDsc; (void)dwLen; (void)pLength; return 0; }
uint32_t _MPUSBGetConfigurationDescriptor(void *handle, uint8_t bIndex, void *pDevDsc, uint32_t dwLen, void *pLength) { (void)handle; (void)bIndex; (void)pDevDsc; (void)dwLen; (void)pLength; return 0; }
uint32_t _MPUSBGetStringDescriptor(void *handle, uint8_t bIndex, uint16_t wLangId, void *pDevDsc, uint32_t dwLen, void *pLength) { (void)handle; (void)bIndex; (void)wLangId; (void)pDevDsc; (void)dwLen; (void)pLength; return 0; }
