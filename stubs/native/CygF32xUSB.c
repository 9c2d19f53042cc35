/* Stand-in for the Cygnal-generation analyzer's USB driver library (CygF32xUSB.dll) and for the
   units behind it, which are devices. Each simulated unit takes the 18-byte command blocks the
   program sends and answers each read with one 48-byte report whose raw readings the program's
   own calibration turns back into the simulated battery's values (battery_sim.h).
   Settings (environment): CBA_CYGNAL_UNITS, the number of units (default 1; 0 for none), and
   the battery settings in battery_sim.h. */
#include <stdint.h>
#include <string.h>
#include <stdio.h>
#include "battery_sim.h"

#define F32x_SUCCESS 0x00
#define F32x_DEVICE_NOT_FOUND 0xFF
#define F32x_INVALID_HANDLE 0x01
#define F32x_WRITE_ERROR 0x04
#define F32x_INVALID_PARAMETER 0x06
#define F32x_INVALID_REQUEST_LENGTH 0x07

#define MAX_UNITS 8
#define CMD_LENGTH 18
#define REPORT_VERSION 1
#define TURN_ON 3
#define TURN_OFF 4
#define SET_VGATE 5
#define SWITCH_MASK 0x2C

/* Calibration each unit reports: 100 current counts per amp on both ranges (a positive low-range
   gain keeps the program on its pulse-width table), 400 counts for 2.5 V, 8 V and 40 V on the
   three voltage ranges, and a 0.5 V temperature offset. */
#define I_GAIN 10000
#define V_GAIN 400
#define TEMP_OFFSET 500
#define V_LO_PER_COUNT (2.5 / V_GAIN)
#define V_MED_PER_COUNT (8.0 / V_GAIN)
#define V_HI_PER_COUNT (40.0 / V_GAIN)
#define UNIT_LOSS_OHMS 0.0036

#pragma pack(push, 1)
struct report {
    uint8_t switches;
    uint8_t gate_drive[2];
    uint16_t dat[8];
    uint16_t sn, calib_sn, idate, itime;
    uint16_t v5_gain, v10_gain, v50_gain, temp_offset;
    uint16_t i_gain, i_offset, lo_i_gain, lo_i_offset;
    uint8_t major_version, minor_version, module_version, response, checksum;
};
#pragma pack(pop)

struct unit {
    int open;
    uint8_t switches;
    uint16_t gate_drive;
    uint8_t response;
    unsigned dither;
    struct battery battery;
};

/* Pulse width to load current: the program's table of (pulse width, amps) pairs, and above it
   the straight line PW = 66.67 A + 61.163. */
static double sim_amps_for_pulse_width(int pw)
{
    static const double table[][2] = {
        {60, 0.047}, {65, 0.086}, {70, 0.164}, {82, 0.333}, {123, 0.947}, {164, 1.551},
        {205, 2.170}, {250, 2.844}, {328, 4.020}, {410, 5.235}, {492, 6.460}, {574, 7.690},
        {656, 8.923}, {738, 10.153}, {820, 11.383}};
    const int n = sizeof table / sizeof table[0];
    int i;
    if (pw < table[0][0])
        return 0;
    if (pw >= table[n - 1][0])
        return (pw - 61.163) / 66.67;
    for (i = 0; i < n - 1; i++)
        if (pw < table[i + 1][0])
            return table[i][1] + (pw - table[i][0]) / (table[i + 1][0] - table[i][0]) * (table[i + 1][1] - table[i][1]);
    return table[n - 1][1];
}

static struct unit units[MAX_UNITS];
static int read_timeout = 500, write_timeout = 500;

static int unit_count(void)
{
    int n = (int)sim_env("CBA_CYGNAL_UNITS", 1);
    return n < 0 ? 0 : (n > MAX_UNITS ? MAX_UNITS : n);
}

static struct unit *from_handle(int handle)
{
    if (handle < 1 || handle > MAX_UNITS || !units[handle - 1].open)
        return 0;
    return &units[handle - 1];
}

int F32x_GetNumDevices(int *num_devs)
{
    *num_devs = unit_count();
    return F32x_SUCCESS;
}

int F32x_GetProductString(int dev_num, char *buffer, int flags)
{
    if (dev_num < 0 || dev_num >= unit_count())
        return F32x_DEVICE_NOT_FOUND;
    strcpy(buffer, flags == 1 ? "DALRORIX CBA" : "4.10");
    return F32x_SUCCESS;
}

int F32x_Open(int dev_num, int *handle)
{
    struct unit *u;
    if (dev_num < 0 || dev_num >= unit_count())
        return F32x_DEVICE_NOT_FOUND;
    u = &units[dev_num];
    memset(u, 0, sizeof *u);
    u->open = 1;
    sim_reset(&u->battery);
    *handle = dev_num + 1;
    return F32x_SUCCESS;
}

int F32x_Close(int handle)
{
    struct unit *u = from_handle(handle);
    if (!u)
        return F32x_INVALID_HANDLE;
    u->open = 0;
    return F32x_SUCCESS;
}

int F32x_SetTimeouts(int read_ms, int write_ms)
{
    read_timeout = read_ms;
    write_timeout = write_ms;
    return F32x_SUCCESS;
}

int F32x_GetTimeouts(int *read_ms, int *write_ms)
{
    *read_ms = read_timeout;
    *write_ms = write_timeout;
    return F32x_SUCCESS;
}

int F32x_CheckRXQueue(int handle, int *bytes_in_queue, int *queue_status)
{
    if (!from_handle(handle))
        return F32x_INVALID_HANDLE;
    *bytes_in_queue = sizeof(struct report);
    *queue_status = 0;
    return F32x_SUCCESS;
}

int F32x_FlushBuffers(int handle)
{
    return from_handle(handle) ? F32x_SUCCESS : F32x_INVALID_HANDLE;
}

int F32x_ResetDevice(int handle)
{
    struct unit *u = from_handle(handle);
    if (!u)
        return F32x_INVALID_HANDLE;
    u->switches = 0;
    u->gate_drive = 0;
    sim_step(&u->battery, 0);
    return F32x_SUCCESS;
}

int F32x_DeviceIOControl(int handle, int code, uint8_t *in, int in_size, uint8_t *out, int out_size, int *succeeded)
{
    (void)code; (void)in; (void)in_size; (void)out; (void)out_size;
    *succeeded = 0;
    return from_handle(handle) ? F32x_INVALID_PARAMETER : F32x_INVALID_HANDLE;
}

int F32x_Write(int handle, const uint8_t *buffer, int length, int *written)
{
    struct unit *u = from_handle(handle);
    uint8_t checksum = 0xAA;
    int i;
    *written = 0;
    if (!u)
        return F32x_INVALID_HANDLE;
    if (length != CMD_LENGTH)
        return F32x_INVALID_REQUEST_LENGTH;
    for (i = 0; i < CMD_LENGTH - 1; i++)
        checksum ^= buffer[i];
    if (checksum != buffer[CMD_LENGTH - 1])
        return F32x_WRITE_ERROR;
    switch (buffer[0]) {
    case REPORT_VERSION: /* the challenge: XOR each byte in, then rotate left one bit */
        u->response = 0x55;
        for (i = 1; i <= 4; i++) {
            u->response ^= buffer[i];
            u->response = (uint8_t)((u->response << 1) | (u->response >> 7));
        }
        break;
    case TURN_ON:
        u->switches |= buffer[1] & SWITCH_MASK;
        break;
    case TURN_OFF:
        u->switches &= ~(buffer[1] & SWITCH_MASK);
        break;
    case SET_VGATE:
        u->gate_drive = (uint16_t)(buffer[1] | ((buffer[2] & 0x0F) << 8));
        sim_step(&u->battery, sim_amps_for_pulse_width(u->gate_drive));
        break;
    }
    *written = length;
    return F32x_SUCCESS;
}

/* A raw reading as the unit's 12-bit converter gives it, left-aligned in 16 bits. Dither spreads
   the rounding so that averaged readings come out finer than one count. */
static uint16_t counts(struct unit *u, double value, double per_count)
{
    double raw;
    u->dither = u->dither * 1103515245u + 12345u;
    raw = value / per_count + ((u->dither >> 16) % 1000) / 1000.0;
    if (raw > 4095)
        raw = 4095;
    return (uint16_t)((int)raw << 4);
}

int F32x_Read(int handle, struct report *r, int length, int *returned)
{
    struct unit *u = from_handle(handle);
    double current, volts;
    uint8_t *bytes = (uint8_t *)r;
    unsigned i;
    *returned = 0;
    if (!u)
        return F32x_INVALID_HANDLE;
    if (length < (int)sizeof *r)
        return F32x_INVALID_REQUEST_LENGTH;

    sim_step(&u->battery, u->battery.current);
    current = u->battery.current;
    volts = sim_terminal_volts(&u->battery) - current * UNIT_LOSS_OHMS;

    memset(r, 0, sizeof *r);
    r->switches = u->switches;
    r->gate_drive[0] = (uint8_t)(u->gate_drive & 0xFF);
    r->gate_drive[1] = (uint8_t)(u->gate_drive >> 8);
    r->dat[0] = counts(u, current, 1.0 / (I_GAIN / 100.0));
    r->dat[1] = counts(u, volts, V_MED_PER_COUNT);
    r->dat[2] = counts(u, (SIM_INTERNAL_TEMP_C * 0.00286 + TEMP_OFFSET * 0.001) * 1023 / 2.5, 1);
    r->dat[3] = (uint16_t)(sim_probe_raw(&u->battery) << 4);
    r->dat[5] = counts(u, volts, V_LO_PER_COUNT);
    r->dat[6] = counts(u, volts, V_HI_PER_COUNT);
    r->sn = (uint16_t)(1001 + (u - units));
    r->calib_sn = (uint16_t)(5001 + (u - units));
    r->idate = (uint16_t)((12 << 11) | (5 << 7) | 21);
    r->itime = (uint16_t)((14 << 8) | 30);
    r->v5_gain = r->v10_gain = r->v50_gain = V_GAIN;
    r->temp_offset = TEMP_OFFSET;
    r->i_gain = r->lo_i_gain = I_GAIN;
    r->major_version = 4;
    r->minor_version = 10;
    r->module_version = 2;
    r->response = u->response;
    r->checksum = 0xAA;
    for (i = 0; i < sizeof *r - 1; i++)
        r->checksum ^= bytes[i];
    *returned = sizeof *r;
    return F32x_SUCCESS;
}
