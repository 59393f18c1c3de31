/* Stand-in for the panel's MxComLED.dll. These machines have no panel LEDs, so the modes of
   LED 0 and LED 1 are kept in MxComLED.state in the working folder: read at each call (no file
   yet: both 0) and written at each set that succeeds. */
#include <stdio.h>

#define LEDS 2

static void load(int modes[LEDS])
{
    FILE *f = fopen("MxComLED.state", "r");
    modes[0] = modes[1] = 0;
    if (!f)
        return;
    for (int i = 0; i < LEDS && fscanf(f, "%d", &modes[i]) == 1; i++)
        ;
    fclose(f);
}

int GetLEDMode(int index, int *mode)
{
    int modes[LEDS];
    if (index < 0 || index >= LEDS)
        return -1;
    load(modes);
    *mode = modes[index];
    return 0;
}

/* Takes LED index 0-1 and mode 0-10; anything else changes nothing and returns -1. */
int SetLEDMode(int index, int mode)
{
    int modes[LEDS];
    FILE *f;
    if (index < 0 || index >= LEDS || mode < 0 || mode > 10)
        return -1;
    load(modes);
    modes[index] = mode;
    if (!(f = fopen("MxComLED.state", "w")))
        return -1;
    fprintf(f, "%d\n%d\n", modes[0], modes[1]);
    fclose(f);
    return 0;
}
