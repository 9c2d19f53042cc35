/* Stand-in for the USBxpress-generation analyzer's USB driver library (SiUSBXp.dll) and for the
   units behind it, which are devices. Each simulated unit takes the program's three-byte
   commands and sends a data report every 100 ms, and its calibration report when asked, whose
   raw readings the program's own calibration turns back into the simulated battery's values
   (battery_sim.h).
   Settings (environment): CBA_USBXPRESS_UNITS, the number of units (default 0), and
   CBA_USBXPRESS_AMP, the power amplifier each unit reports (0 none, 1 or 2), besides the
   battery settings in battery_sim.h. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include "battery_sim.h"

#define SI_SUCCESS 0x00
#define SI_DEVICE_NOT_FOUND 0xFF
#define SI_INVALID_HANDLE 0x01
#define SI_INVALID_PARAMETER 0x06
#define SI_INVALID_REQUEST_LENGTH 0x0D
#define SI_RETURN_SERIAL_NUMBER 0x00

#define MAX_UNITS 8
#define REPORT_LENGTH 27
#define SAMPLE_SECONDS 0.1
#define CMD_SET_CURRENT 0x10
#define CMD_SWITCH_ON 0x11
#define CMD_SWITCH_OFF 0x12
#define CMD_READ_CALIB 0x13

/* Calibration each unit reports, as the program scales it: 0.01 A per gate-drive step and per
   current count; 5 V, 20 V and 100 V near the top of the three voltage ranges; a temperature
   gain of 1. */
#define LO_I_GAIN 1000      /* / 100000 */
#define HI_I_GAIN 10000     /* / 1000000 */
#define LO_V_GAIN 3516      /* / 10000000 */
#define MED_V_GAIN 14065    /* / 10000000 */
#define HI_V_GAIN 7032      /* / 1000000 */
#define TEMP_GAIN 1000      /* / 1000 */
#define AMPS_PER_STEP (LO_I_GAIN / 100000.0)
#define UNIT_LOSS_OHMS 0.002

struct unit {
    int open;
    uint8_t port1, port2;
    uint16_t gate_drive;
    int calib_wanted;
    double next_sample;
    struct battery battery;
    pthread_mutex_t lock;
};

static struct unit units[MAX_UNITS];
static int read_timeout = 500, write_timeout = 500;

static int unit_count(void)
{
    int n = (int)sim_env("CBA_USBXPRESS_UNITS", 0);
    return n < 0 ? 0 : (n > MAX_UNITS ? MAX_UNITS : n);
}

static struct unit *from_handle(void *handle)
{
    intptr_t n = (intptr_t)handle;
    if (n < 1 || n > MAX_UNITS || !units[n - 1].open)
        return 0;
    return &units[n - 1];
}

int SI_GetNumDevices(int *num_devices)
{
    *num_devices = unit_count();
    return SI_SUCCESS;
}

int SI_GetProductString(int device, char *buffer, int options)
{
    if (device < 0 || device >= unit_count())
        return SI_DEVICE_NOT_FOUND;
    if (options == SI_RETURN_SERIAL_NUMBER)
        sprintf(buffer, "UX%04d", 2001 + device);
    else
        strcpy(buffer, "CBA III");
    return SI_SUCCESS;
}

int SI_Open(int device, void **handle)
{
    struct unit *u;
    if (device < 0 || device >= unit_count())
        return SI_DEVICE_NOT_FOUND;
    u = &units[device];
    if (!u->open)
        pthread_mutex_init(&u->lock, 0);
    u->open = 1;
    u->port1 = u->port2 = 0;
    u->gate_drive = 0;
    u->calib_wanted = 0;
    u->next_sample = sim_now();
    sim_reset(&u->battery);
    *handle = (void *)(intptr_t)(device + 1);
    return SI_SUCCESS;
}

int SI_Close(void *handle)
{
    struct unit *u = from_handle(handle);
    if (!u)
        return SI_INVALID_HANDLE;
    u->open = 0;
    return SI_SUCCESS;
}

int SI_SetTimeouts(int read_ms, int write_ms)
{
    read_timeout = read_ms;
    write_timeout = write_ms;
    return SI_SUCCESS;
}

int SI_FlushBuffers(void *handle, uint8_t flush_transmit, uint8_t flush_receive)
{
    struct unit *u = from_handle(handle);
    (void)flush_transmit;
    if (!u)
        return SI_INVALID_HANDLE;
    if (flush_receive)
        u->next_sample = sim_now() + SAMPLE_SECONDS;
    return SI_SUCCESS;
}

int SI_CheckRXQueue(void *handle, int *bytes_in_queue, int *queue_status)
{
    struct unit *u = from_handle(handle);
    if (!u)
        return SI_INVALID_HANDLE;
    *bytes_in_queue = (u->calib_wanted || sim_now() >= u->next_sample) ? REPORT_LENGTH : 0;
    *queue_status = 0;
    return SI_SUCCESS;
}

int SI_Write(void *handle, const uint8_t *buffer, int length, int *written, void *overlapped)
{
    struct unit *u = from_handle(handle);
    uint16_t arg;
    (void)overlapped;
    *written = 0;
    if (!u)
        return SI_INVALID_HANDLE;
    if (length != 3)
        return SI_INVALID_REQUEST_LENGTH;
    arg = (uint16_t)((buffer[1] << 8) | buffer[2]);
    pthread_mutex_lock(&u->lock);
    switch (buffer[0]) {
    case CMD_SET_CURRENT:
        u->gate_drive = arg;
        sim_step(&u->battery, arg * AMPS_PER_STEP);
        break;
    case CMD_SWITCH_ON:
        if (arg > 0xFF) u->port1 |= arg & 0xFF; else u->port2 |= arg;
        break;
    case CMD_SWITCH_OFF:
        if (arg > 0xFF) u->port1 &= ~(arg & 0xFF); else u->port2 &= ~arg;
        break;
    case CMD_READ_CALIB:
        u->calib_wanted = 1;
        break;
    default:
        pthread_mutex_unlock(&u->lock);
        return SI_INVALID_PARAMETER;
    }
    pthread_mutex_unlock(&u->lock);
    *written = length;
    return SI_SUCCESS;
}

static void put16(uint8_t *at, double value)
{
    int v = (int)(value + 0.5);
    if (v > 0xFFFF) v = 0xFFFF;
    if (v < -0x8000) v = -0x8000;
    at[0] = (uint8_t)((v >> 8) & 0xFF);
    at[1] = (uint8_t)(v & 0xFF);
}

static void calib_report(struct unit *u, uint8_t *r)
{
    int index = (int)(u - units);
    r[0] = 0x02;
    put16(r + 1, 2001 + index);
    put16(r + 3, 6001 + index);
    put16(r + 5, (12 << 11) | (5 << 7) | 21);
    put16(r + 7, (14 << 8) | 30);
    r[9] = 3;
    r[10] = 2;
    put16(r + 11, LO_V_GAIN);
    put16(r + 13, MED_V_GAIN);
    put16(r + 15, HI_V_GAIN);
    put16(r + 17, TEMP_GAIN);
    put16(r + 19, HI_I_GAIN);
    put16(r + 21, 0);
    put16(r + 23, LO_I_GAIN);
    put16(r + 25, 0);
}

static void data_report(struct unit *u, uint8_t *r)
{
    double current, volts;
    sim_step(&u->battery, u->battery.current);
    current = u->battery.current;
    volts = sim_terminal_volts(&u->battery) - current * UNIT_LOSS_OHMS;
    r[0] = 0x01;
    r[1] = (uint8_t)((int)sim_env("CBA_USBXPRESS_AMP", 0) & 0x0F);
    r[2] = u->port1;
    r[3] = u->port2;
    put16(r + 4, u->gate_drive);
    put16(r + 6, current / (HI_I_GAIN / 1e6));
    put16(r + 8, volts / (MED_V_GAIN / 1e7));
    put16(r + 10, (SIM_INTERNAL_TEMP_C * 2.86 + 776) * (TEMP_GAIN / 1000.0));
    put16(r + 12, 16 * sim_probe_raw(&u->battery));
    put16(r + 16, volts / (LO_V_GAIN / 1e7));
    put16(r + 18, volts / (HI_V_GAIN / 1e6));
}

/* The calibration report when one was asked for, else the next data report, waiting for it up
   to the read timeout; nothing when none came by then. */
int SI_Read(void *handle, uint8_t *buffer, int length, int *returned, void *overlapped)
{
    struct unit *u = from_handle(handle);
    double wait;
    (void)overlapped;
    *returned = 0;
    if (!u)
        return SI_INVALID_HANDLE;
    if (length < REPORT_LENGTH)
        return SI_INVALID_REQUEST_LENGTH;
    if (!u->calib_wanted) {
        wait = u->next_sample - sim_now();
        if (wait * 1000 > read_timeout) {
            usleep(read_timeout * 1000);
            return SI_SUCCESS;
        }
        if (wait > 0)
            usleep((useconds_t)(wait * 1e6));
    }
    pthread_mutex_lock(&u->lock);
    memset(buffer, 0, REPORT_LENGTH);
    if (u->calib_wanted) {
        u->calib_wanted = 0;
        calib_report(u, buffer);
    } else {
        u->next_sample += SAMPLE_SECONDS;
        if (u->next_sample < sim_now())
            u->next_sample = sim_now() + SAMPLE_SECONDS;
        data_report(u, buffer);
    }
    pthread_mutex_unlock(&u->lock);
    *returned = REPORT_LENGTH;
    return SI_SUCCESS;
}
