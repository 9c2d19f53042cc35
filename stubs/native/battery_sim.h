/* Simulated battery behind each stand-in analyzer unit, shared by the stand-in drivers.
   Settings (environment, read when a unit is opened):
     CBA_BATTERY_VOLTS  open-circuit voltage at full charge (default 12.8)
     CBA_BATTERY_AH     capacity in Ah (default 0.085: a 2 A discharge from 12.8 V reaches
                        10.5 V in about two minutes)
     CBA_PROBE          0 for no temperature probe (default 1: the probe reads 70 F)
   The open-circuit voltage falls linearly from full to 78 % of it as the charge is drawn; the
   terminal voltage is that less the current times an internal resistance and a polarisation
   voltage that builds under load and relaxes at rest, so the battery recovers when the load
   stops. */
#ifndef BATTERY_SIM_H
#define BATTERY_SIM_H

#include <stdlib.h>
#include <time.h>

#define SIM_INTERNAL_OHMS 0.1
#define SIM_POLARISATION_OHMS 0.03
#define SIM_POLARISATION_SECONDS 20.0
#define SIM_EMPTY_FRACTION 0.78
#define SIM_INTERNAL_TEMP_C 30.0
#define SIM_PROBE_TEMP_F 70.0

struct battery {
    double full_volts;
    double capacity_ah;
    int probe;
    double drawn_ah;
    double polarisation;
    double current;
    double last;
};

static double sim_env(const char *name, double fallback)
{
    const char *value = getenv(name);
    return (value && *value) ? atof(value) : fallback;
}

static double sim_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static void sim_reset(struct battery *b)
{
    b->full_volts = sim_env("CBA_BATTERY_VOLTS", 12.8);
    b->capacity_ah = sim_env("CBA_BATTERY_AH", 0.085);
    b->probe = (int)sim_env("CBA_PROBE", 1) != 0;
    b->drawn_ah = 0;
    b->polarisation = 0;
    b->current = 0;
    b->last = sim_now();
}

/* Advances the battery to now under the load current it has carried since the last step, then
   sets the new load. No current is drawn from a flat battery. */
static void sim_step(struct battery *b, double load_amps)
{
    double now = sim_now();
    double dt = now - b->last;
    double target = b->current * SIM_POLARISATION_OHMS;
    b->last = now;
    b->drawn_ah += b->current * dt / 3600.0;
    if (b->drawn_ah > b->capacity_ah)
        b->drawn_ah = b->capacity_ah;
    b->polarisation = target + (b->polarisation - target) * (dt > 0 ? __builtin_exp(-dt / SIM_POLARISATION_SECONDS) : 1);
    b->current = (b->drawn_ah < b->capacity_ah) ? load_amps : 0;
}

static double sim_open_circuit(const struct battery *b)
{
    double charge = 1.0 - b->drawn_ah / b->capacity_ah;
    return b->full_volts * (SIM_EMPTY_FRACTION + (1.0 - SIM_EMPTY_FRACTION) * charge);
}

static double sim_terminal_volts(const struct battery *b)
{
    double v = sim_open_circuit(b) - b->current * SIM_INTERNAL_OHMS - b->polarisation;
    return v > 0 ? v : 0;
}

/* Raw probe reading as the program's table takes it: 404 is 70 F; 1023 is "no probe". */
static int sim_probe_raw(const struct battery *b)
{
    return b->probe ? 404 : 1023;
}

#endif
