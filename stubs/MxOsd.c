/* Stand-in for the panel's MxOsd.dll. These machines have no display controller, so the six
   settings it drives are kept in MxOsd.state in the working folder: read at each call (no file
   yet: every setting is 0) and written at each set that succeeds. */
#include <stdio.h>

enum { BRIGHTNESS, LIGHT_SENSOR, KEYPAD, FUNCTION_BUTTON, PANEL_TOUCH, OSD_CONFIG, SETTINGS };

/* Bits 2, 3 and 4 of the keypad byte: power, touch and function button. */
#define KEYPAD_ALL_BUTTONS 28

static void load(int settings[SETTINGS])
{
    FILE *f = fopen("MxOsd.state", "r");
    for (int i = 0; i < SETTINGS; i++)
        settings[i] = 0;
    if (!f)
        return;
    for (int i = 0; i < SETTINGS && fscanf(f, "%d", &settings[i]) == 1; i++)
        ;
    fclose(f);
}

static int get(int which, char *res)
{
    int settings[SETTINGS];
    load(settings);
    sprintf(res, "%d", settings[which]);
    return 0;
}

/* Takes a value from 0 to max; any other changes nothing and returns -1. */
static int set(int which, int value, int max, char *res)
{
    int settings[SETTINGS];
    FILE *f;
    if (value < 0 || value > max)
        return -1;
    load(settings);
    settings[which] = value;
    if (!(f = fopen("MxOsd.state", "w")))
        return -1;
    for (int i = 0; i < SETTINGS; i++)
        fprintf(f, "%d\n", settings[i]);
    fclose(f);
    sprintf(res, "%d", value);
    return 0;
}

int MxGetBrightnessValue(char *res) { return get(BRIGHTNESS, res); }
int MxSetBrightnessValue(int value, char *res) { return set(BRIGHTNESS, value, 10, res); }
int MxGetLightSensorMode(char *res) { return get(LIGHT_SENSOR, res); }
int MxSetLightSensorMode(int value, char *res) { return set(LIGHT_SENSOR, value, 2, res); }
int MxGetTouchControl(char *res) { return get(KEYPAD, res); }

/* value 3 selects power, touch and function button together, the only selection Program.cs
   makes; mode 1 turns them on, mode 0 off. */
int MxSetTouchControl(int value, char *res, int mode)
{
    if (mode != 0 && mode != 1)
        return -1;
    return set(KEYPAD, mode * KEYPAD_ALL_BUTTONS, KEYPAD_ALL_BUTTONS, res);
}

int MxGetFunctionButton(char *res) { return get(FUNCTION_BUTTON, res); }
int MxSetFunctionButton(int value, char *res) { return set(FUNCTION_BUTTON, value, 2, res); }
int MxGetPanelTouchControl(char *res) { return get(PANEL_TOUCH, res); }
int MxSetPanelTouchControl(int value, char *res) { return set(PANEL_TOUCH, value, 1, res); }
int MxGetOSDConfig(char *res) { return get(OSD_CONFIG, res); }

/* mode is Program.cs's third argument (-1 when none is given); the stand-in takes no meaning from it. */
int MxSetOSDConfig(int value, char *res, int mode) { return set(OSD_CONFIG, value, 1, res); }
