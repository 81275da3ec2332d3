/*
 * Stand-in for the NODE sensor's iOS plug-in, used by the engine stand-in
 * on platform IPhonePlayer. One simulated device; readings and labels are
 * set by node_set, messages go out through the node_set_send_message callback.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    float r, g, b;
    float therm;
    float climaTemp, light, humidity, pressure;
    float accelX, accelY, accelZ;
    float gyroX, gyroY, gyroZ;
    float magX, magY, magZ;
    float q0, q1, q2, q3;
    float oxaALevels, oxaBLevels;
} NodeData;

typedef struct
{
    char *name;
    char *UUID;
} Peripheral;

typedef void (*send_message_fn)(const char *obj, const char *method, const char *arg);

static const char *const field_names[] =
{
    "r", "g", "b", "therm", "climaTemp", "light", "humidity", "pressure",
    "accelX", "accelY", "accelZ", "gyroX", "gyroY", "gyroZ",
    "magX", "magY", "magZ", "q0", "q1", "q2", "q3", "oxaALevels", "oxaBLevels"
};

#define FIELD_COUNT (sizeof(field_names) / sizeof(field_names[0]))

static send_message_fn send_message;
static NodeData readings;
static float chroma[3];
static int chroma_pending;
static int connected;
static int ready_pending;
static int kore_on, clima_on, therm_on, oxa_on;
static char device_name[256] = "NODE";
static char device_uuid[37];
static char oxa_a_label[256];
static char oxa_b_label[256];

static void send(const char *method, const char *arg)
{
    if (send_message != NULL)
    {
        send_message("Main Camera", method, arg != NULL ? arg : "");
    }
}

static uint64_t fnv1a(const char *s, uint64_t seed)
{
    uint64_t h = seed;

    while (*s != '\0')
    {
        h ^= (unsigned char)*s++;
        h *= 1099511628211ULL;
    }
    return h;
}

static const char *uuid(void)
{
    uint64_t a = fnv1a(device_name, 14695981039346656037ULL);
    uint64_t b = fnv1a(device_name, a ^ 0x9e3779b97f4a7c15ULL);

    snprintf(device_uuid, sizeof(device_uuid), "%08X-%04X-%04X-%04X-%012llX",
             (unsigned)(a >> 32), (unsigned)((a >> 16) & 0xFFFF), (unsigned)(a & 0xFFFF),
             (unsigned)(b >> 48), (unsigned long long)(b & 0xFFFFFFFFFFFFULL));
    return device_uuid;
}

static void switch_module(int *module, int on)
{
    if (connected)
    {
        *module = on != 0;
    }
}

void node_set_send_message(send_message_fn fn)
{
    send_message = fn;
}

void node_set(const char *name, const char *value)
{
    size_t i;

    if (name == NULL || value == NULL)
    {
        return;
    }
    for (i = 0; i < FIELD_COUNT; i++)
    {
        if (strcmp(name, field_names[i]) == 0)
        {
            ((float *)&readings)[i] = (float)strtod(value, NULL);
            return;
        }
    }
    if (strcmp(name, "oxaALabel") == 0)
    {
        snprintf(oxa_a_label, sizeof(oxa_a_label), "%s", value);
    }
    else if (strcmp(name, "oxaBLabel") == 0)
    {
        snprintf(oxa_b_label, sizeof(oxa_b_label), "%s", value);
    }
    else if (strcmp(name, "name") == 0)
    {
        snprintf(device_name, sizeof(device_name), "%s", value);
    }
}

void u_startFindingDevices(void)
{
    send("DidDiscoverPeripheral", device_name);
}

void u_getDevices(Peripheral *peripheral)
{
    if (peripheral == NULL)
    {
        return;
    }
    peripheral->name = strdup(device_name);
    peripheral->UUID = strdup(uuid());
}

void u_connect(const char *id)
{
    if (id == NULL || strcmp(id, uuid()) != 0)
    {
        return;
    }
    connected = 1;
    send("DidConnect", "");
    send("SetOxaALabel", oxa_a_label);
    send("SetOxaBLabel", oxa_b_label);
    ready_pending = 1;
}

void u_sensorsOff(void)
{
    kore_on = clima_on = therm_on = oxa_on = 0;
    connected = ready_pending = 0;
    send("DidDisconnect", "");
}

void u_switchKoreSensors(int on)
{
    switch_module(&kore_on, on);
}

void u_switchClimaSensors(int on)
{
    switch_module(&clima_on, on);
}

void u_switchThermSensors(int on)
{
    switch_module(&therm_on, on);
}

void u_switchOxaSensors(int on)
{
    switch_module(&oxa_on, on);
}

void u_switchChromaSensors(void)
{
}

void u_getChromaReading(void)
{
    if (connected)
    {
        chroma[0] = readings.r;
        chroma[1] = readings.g;
        chroma[2] = readings.b;
        chroma_pending = 1;
    }
}

void u_getNodeData(NodeData *data)
{
    int handed_over = chroma_pending;

    if (data == NULL || !connected)
    {
        return;
    }
    if (kore_on)
    {
        memcpy(&data->accelX, &readings.accelX, 13 * sizeof(float));
    }
    if (clima_on)
    {
        memcpy(&data->climaTemp, &readings.climaTemp, 4 * sizeof(float));
    }
    if (therm_on)
    {
        data->therm = readings.therm;
    }
    if (oxa_on)
    {
        data->oxaALevels = readings.oxaALevels;
        data->oxaBLevels = readings.oxaBLevels;
    }
    chroma_pending = 0;
    data->r = chroma[0];
    data->g = chroma[1];
    data->b = chroma[2];
    if (handed_over)
    {
        send("DidSendColorData", "");
    }
    if (ready_pending)
    {
        /* The device is ready once it streams its first readings. */
        ready_pending = 0;
        send("Ready", "");
    }
}
