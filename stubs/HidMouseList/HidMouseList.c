/* Stand-in for the mice's native device library (HidMouseList.dll), which is the device maker's and not part of
 * this source: there is no device here. It keeps the callback the program registers and answers every command
 * through it as the library does, with a JSON text naming the command and the values it was given, so that the
 * program's code runs and a test can see what reached the device. Built by tests/L8Driver.Tests. */
#include <stdio.h>

typedef void (*callback_json)(char *s);
typedef void (*hotplug_cb)(char *s);

static callback_json recv_cb;
static char buf[8192];

static int reply(void)
{
    if (recv_cb) recv_cb(buf);
    return 0;
}

void set_recv_callback_json(callback_json cb) { recv_cb = cb; }

void set_hotplug_cb(int *ids, int n, hotplug_cb cb) { (void)ids; (void)n; (void)cb; }

int devices_open(int *rows, int n)
{
    (void)rows; (void)n;
    snprintf(buf, sizeof buf, "{\"CommandName\":\"devices_open\",\"OpenedDevices\":[]}");
    return reply();
}

static int command(const char *name, int id)
{
    snprintf(buf, sizeof buf, "{\"CommandName\":\"%s\",\"DeviceId\":\"0x%X\"}", name, id);
    return reply();
}

int get_device_info(int id) { return command("get_device_info", id); }
int get_tlv(int id) { return command("get_tlv", id); }
int get_dpi(int id) { return command("get_dpi", id); }

int set_button(int id, int button, const char *code, const char *macro, int loop)
{
    snprintf(buf, sizeof buf, "{\"CommandName\":\"set_button\",\"DeviceId\":\"0x%X\",\"Button\":%d,\"Code\":\"%s\",\"Macro\":\"%s\",\"Loop\":%d}",
             id, button, code ? code : "", macro ? macro : "", loop);
    return reply();
}

int set_dpi(int id, int *values, char **colors, int n, int index)
{
    int len = snprintf(buf, sizeof buf, "{\"CommandName\":\"set_dpi\",\"DeviceId\":\"0x%X\",\"Index\":%d,\"Levels\":[", id, index);
    for (int i = 0; i < n && len < (int)sizeof buf - 64; i++)
        len += snprintf(buf + len, sizeof buf - len, "%s{\"Value\":%d,\"Color\":\"%s\"}", i ? "," : "", values[i], colors[i]);
    snprintf(buf + len, sizeof buf - len, "]}");
    return reply();
}

static int value(const char *name, int id, int v)
{
    snprintf(buf, sizeof buf, "{\"CommandName\":\"%s\",\"DeviceId\":\"0x%X\",\"Value\":%d}", name, id, v);
    return reply();
}

int set_report_rate(int id, int rate) { return value("set_report_rate", id, rate); }
int set_debounce(int id, int ms) { return value("set_debounce", id, ms); }
int set_lod(int id, int lod) { return value("set_lod", id, lod); }
