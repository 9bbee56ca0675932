/* Stand-in for the biometric engine (SolnotoPlugIn.exe) and its scanner, another program and a
   device that aren't to be had here. It answers the control's requests through the Win32
   stand-in (win32.c): it takes the broadcast message that the control registers, reads wParam as
   "ACTION[>REQID<]window" and lParam as the data, logs "ACTION data" on standard error, and posts
   the reply number and an atom of the result to that window. It keeps the engine type, the
   enrolled ids in order and the settings in memory; a capture writes a computed pattern, no
   art, into the image mapping. */
#include "win32.h"
#include <X11/Xlib.h>
#include <poll.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>

#define RUNNING "{532405FD-4DCB-499f-A4BA-3176781344C1}"
#define IMAGE "Local\\BioPlugin-ActXImageData"
#define MAX_IDS 1000
#define MAX_TEXT 100

enum { REPLY_E = 33788, REPLY_I, REPLY_V, REPLY_C, REPLY_D, REPLY_SS, REPLY_RSN = 33795, REPLY_CNFN,
       REPLY_CHKID, REPLY_CACHE };

typedef struct {
    unsigned char fpImageData[421792];
    unsigned char pvImageData[308278];
    int iHeight, iWidth, ImageSize, iPadding, engineType;
} ActXImageData;

static struct {
    const char *get, *set;
    char value[MAX_TEXT];
} settings[] = {
    { "GET", "ENGINE", "FP" }, { "GETIP", "IP", "0" }, { "GETLOC", "SETLOC", "0" },
    { "GETNOMATCH", "SETNOMATCH", "0" }, { "", "SETDF", "0" },
};
static char ids[MAX_IDS][MAX_TEXT];
static int id_count;
static ActXImageData *image;
static volatile sig_atomic_t stopping;

static int one_of(const char *action, const char *list)
{
    char padded[2 * MAX_TEXT + 2];
    snprintf(padded, sizeof padded, " %s ", action);
    return strstr(list, padded) != NULL;
}

static int find(const char *id)
{
    int i;
    for (i = 0; i < id_count; i++)
        if (!strcmp(ids[i], id))
            return i;
    return -1;
}

static void reply(intptr_t window, unsigned number, const char *format, const char *text)
{
    char result[3 * MAX_TEXT];
    snprintf(result, sizeof result, format, text);
    PostMessage(window, number, 0, GlobalAddAtom(result));
}

static void put32(unsigned char *at, int value)
{
    int i;
    for (i = 0; i < 4; i++)
        at[i] = (unsigned char)(value >> (8 * i));
}

/* Rows of 24-bit pixels, stride bytes apart, of a pattern of nested diamonds: the scanner's capture. */
static void diamonds(unsigned char *pixels, int width, int height, int stride)
{
    int x, y;
    for (y = 0; y < height; y++)
        for (x = 0; x < width; x++) {
            int dx = x - width / 2, dy = y - height / 2;
            memset(pixels + y * stride + 3 * x, (abs(dx) + abs(dy)) / 6 % 2 ? 60 : 230, 3);
        }
}

static void capture(void)
{
    const char *type = settings[0].value;
    int width = 200, height = 240, stride;
    memset(image, 0, sizeof *image);
    if (!strcmp(type, "FV")) {
        image->engineType = 14;
        image->fpImageData[0] = 1;
        return;
    }
    if (!strcmp(type, "PV"))
        width = 160, height = 120;
    stride = (width * 3 + 3) & ~3;
    image->iWidth = width;
    image->iHeight = height;
    image->ImageSize = stride * height;
    image->iPadding = stride - width * 3;
    if (strcmp(type, "PV")) {
        image->engineType = 15;
        diamonds(image->fpImageData, width, height, stride);
        return;
    }
    image->engineType = 13;
    unsigned char *bmp = image->pvImageData;
    memcpy(bmp, "BM", 2);
    put32(bmp + 2, 54 + image->ImageSize);
    put32(bmp + 10, 54);
    put32(bmp + 14, 40);
    put32(bmp + 18, width);
    put32(bmp + 22, height);
    bmp[26] = 1;
    bmp[28] = 24;
    put32(bmp + 34, image->ImageSize);
    diamonds(bmp + 54, width, height, stride);
}

static void request(const char *action, const char *data, intptr_t window)
{
    int index = find(data), i;
    char *separator, prompt[3 * MAX_TEXT];
    fprintf(stderr, "%s %s\n", action, data);
    if (one_of(action, " E ES EL ESL ESU ESLU U UL US USL USU USLU V VQ VS VQU I IQ IS ")) {
        if (!strcmp(action, "IS") && !strcmp(data, "-1"))
            return;
        snprintf(prompt, sizeof prompt, "%s|%s", action, data);
        reply(window, REPLY_RSN, "%s", prompt);
        if (action[0] == 'E' && index >= 0)
            reply(window, REPLY_E, "EXISTS|%s", data);
        else if (action[0] == 'U' && index < 0)
            reply(window, REPLY_E, "NOTFOUND|%s", data);
        else {
            capture();
            if (action[0] == 'V')
                reply(window, REPLY_V, index >= 0 ? "MATCH|%s" : "NOMATCH|%s", data);
            else if (action[0] == 'I')
                reply(window, REPLY_I, "%s", id_count ? ids[id_count - 1] : settings[3].value);
            else {
                if (action[0] == 'E' && id_count < MAX_IDS)
                    snprintf(ids[id_count++], MAX_TEXT, "%s", data);
                reply(window, REPLY_E, "OK|%s", data);
            }
        }
    } else if (!strcmp(action, "CHKID")) {
        reply(window, REPLY_CHKID, index >= 0 ? "OK|%s" : "NOTFOUND|%s", data);
    } else if (!strcmp(action, "D")) {
        if (index >= 0)
            memmove(ids[index], ids[index + 1], (--id_count - index) * sizeof ids[0]);
        reply(window, REPLY_D, index >= 0 ? "OK|%s" : "NOTFOUND|%s", data);
    } else if (!strcmp(action, "C") && (separator = strstr(data, "||||"))) {
        *separator = '\0';
        index = find(data);
        if (index >= 0)
            snprintf(ids[index], MAX_TEXT, "%s", separator + 4);
        reply(window, REPLY_C, index >= 0 ? "OK|%s" : "NOTFOUND|%s", index >= 0 ? separator + 4 : data);
    } else if (!strcmp(action, "SS")) {
        reply(window, REPLY_SS, "READY", "");
    } else if (!strcmp(action, "SC")) {
        reply(window, REPLY_CNFN, "1", "");
    } else if (!strcmp(action, "SL")) {
        reply(window, REPLY_CNFN, "Scanner stand-in", "");
    } else if (!strcmp(action, "GAE")) {
        reply(window, REPLY_CNFN, "FP,FV,PV", "");
    } else if (!strcmp(action, "CACHE")) {
        char count[16];
        snprintf(count, sizeof count, "%d", id_count);
        reply(window, REPLY_CACHE, "%s", count);
    } else {
        for (i = 0; i < (int)(sizeof settings / sizeof settings[0]); i++) {
            if (!strcmp(action, settings[i].set))
                snprintf(settings[i].value, MAX_TEXT, "%s", data);
            if (!strcmp(action, settings[i].set) || !strcmp(action, settings[i].get))
                reply(window, REPLY_CNFN, "%s", settings[i].value);
        }
    }
}

static void stop(int signal_number)
{
    stopping = 1;
}

/* Run at every exit, also when the display is lost. */
static void remove_mappings(void)
{
    shm_unlink("/" RUNNING);
    shm_unlink("/Local.BioPlugin-ActXImageData");
}

static int ignore(Display *display, XErrorEvent *error)
{
    return 0;
}

int main(void)
{
    intptr_t running = OpenFileMapping(FILE_MAP_READ, 0, RUNNING), mapping;
    if (running) {
        fprintf(stderr, "The biometric engine runs already.\n");
        return 0;
    }
    /* The window comes before the running mapping, so that a running engine gets every request. */
    Display *display = XOpenDisplay(NULL);
    if (display) {
        XSetErrorHandler(ignore);
        XCreateSimpleWindow(display, DefaultRootWindow(display), 0, 0, 1, 1, 0, 0, 0);
        XFlush(display);
    }
    if (!display || !CreateFileMapping(-1, NULL, PAGE_READWRITE, 0, 4096, RUNNING)
        || !(mapping = CreateFileMapping(-1, NULL, PAGE_READWRITE, 0, sizeof *image, IMAGE))
        || !(image = MapViewOfFile(mapping, FILE_MAP_READ | FILE_MAP_WRITE, 0, 0, sizeof *image))) {
        fprintf(stderr, "The biometric engine could not start.\n");
        return 1;
    }
    atexit(remove_mappings);
    unsigned message = RegisterWindowMessage("e-Vigilance PlugIN");
    Atom posted = XInternAtom(display, "_SWF_PostMessageAtom", False);
    signal(SIGTERM, stop);
    signal(SIGINT, stop);
    while (!stopping) {
        struct pollfd connection = { ConnectionNumber(display), POLLIN, 0 };
        while (XPending(display)) {
            XEvent event;
            char action[2 * MAX_TEXT], data[MAX_TEXT], *separator;
            XNextEvent(display, &event);
            if (event.type != ClientMessage || event.xclient.message_type != posted
                || (unsigned)event.xclient.data.l[1] != message
                || !GlobalGetAtomName(event.xclient.data.l[2], action, sizeof action)
                || !(separator = strstr(action, "[>REQID<]")))
                continue;
            *separator = '\0';
            if (!GlobalGetAtomName(event.xclient.data.l[3], data, sizeof data))
                data[0] = '\0';
            request(action, data, strtoll(separator + 9, NULL, 10));
        }
        poll(&connection, 1, 200);
    }
    return 0;
}
