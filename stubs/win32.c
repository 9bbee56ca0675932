/* Stand-in for Windows' user32.dll and kernel32.dll on Linux, built as libuser32.so and
   libkernel32.so: only the calls that the control (ImportedDLL, FileMappingNative) and the engine
   stand-in make, doing the real work on this machine.
   - A window message is an X11 ClientMessage of type _SWF_PostMessageAtom, format 32, data.l[0..3]
     = window, message, wParam, lParam: that is how Mono's WinForms posts messages, and it hands
     them to the window's WndProc. A window handle is an X window id; HWND_BROADCAST sends to
     every top-level window.
   - Global atoms are X atoms, shared by all processes; RegisterWindowMessage is 0xC000 + atom.
   - A named file mapping is POSIX shared memory ("/" + the name, each '\' turned into '.'); its
     handle is the descriptor + 1, so 0 stays "failed". Each view's size is kept for
     UnmapViewOfFile.
   - CreateProcess starts the program with posix_spawn. */
#include "win32.h"
#include <X11/Xlib.h>
#include <errno.h>
#include <fcntl.h>
#include <spawn.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

extern char **environ;
static Display *display;
static unsigned last_error;
static struct {
    void *view;
    size_t size;
} views[64];

static int fail(unsigned code)
{
    last_error = code;
    return 0;
}

static int connected(void)
{
    if (!display)
        display = XOpenDisplay(NULL);
    return display ? 1 : fail(ERROR_FILE_NOT_FOUND);
}

unsigned GetLastError(void)
{
    return last_error;
}

intptr_t GlobalAddAtom(const char *name)
{
    return connected() ? (intptr_t)XInternAtom(display, name, False) : 0;
}

unsigned GlobalGetAtomName(intptr_t atom, char *buffer, int size)
{
    char *name;
    if (!connected() || size < 1 || !(name = XGetAtomName(display, (Atom)atom)))
        return fail(ERROR_FILE_NOT_FOUND);
    snprintf(buffer, size, "%s", name);
    XFree(name);
    return strlen(buffer);
}

unsigned RegisterWindowMessage(const char *name)
{
    intptr_t atom = GlobalAddAtom(name);
    return atom ? 0xC000 + atom : 0;
}

static void post(Window window, unsigned msg, intptr_t wparam, intptr_t lparam)
{
    XEvent event;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = window;
    event.xclient.data.l[1] = msg;
    event.xclient.data.l[2] = wparam;
    event.xclient.data.l[3] = lparam;
    XSendEvent(display, window, False, 0, &event);
}

int PostMessage(intptr_t hwnd, unsigned msg, intptr_t wparam, intptr_t lparam)
{
    if (!connected())
        return 0;
    if (hwnd == HWND_BROADCAST) {
        Window root, parent, *children;
        unsigned count, i;
        if (XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &count)) {
            for (i = 0; i < count; i++)
                post(children[i], msg, wparam, lparam);
            XFree(children);
        }
    } else {
        post(hwnd, msg, wparam, lparam);
    }
    XFlush(display);
    return 1;
}

int SendNotifyMessage(intptr_t hwnd, unsigned msg, intptr_t wparam, intptr_t lparam)
{
    return PostMessage(hwnd, msg, wparam, lparam);
}

static int shared_memory(const char *name, int flags)
{
    char path[256];
    int i;
    snprintf(path, sizeof path, "/%s", name);
    for (i = 0; path[i]; i++)
        if (path[i] == '\\')
            path[i] = '.';
    return shm_open(path, flags, 0666);
}

intptr_t CreateFileMapping(intptr_t file, void *attributes, unsigned protect, unsigned size_high,
                           unsigned size_low, const char *name)
{
    int fd = shared_memory(name, O_RDWR | O_CREAT | O_EXCL);
    last_error = 0;
    if (fd < 0 && errno == EEXIST) {
        last_error = ERROR_ALREADY_EXISTS;
        fd = shared_memory(name, O_RDWR);
    }
    if (fd < 0 || ftruncate(fd, ((off_t)size_high << 32) | size_low) < 0)
        return fail(ERROR_ACCESS_DENIED);
    return fd + 1;
}

intptr_t OpenFileMapping(unsigned access, int inherit, const char *name)
{
    int fd = shared_memory(name, access & FILE_MAP_WRITE ? O_RDWR : O_RDONLY);
    return fd < 0 ? fail(errno == ENOENT ? ERROR_FILE_NOT_FOUND : ERROR_ACCESS_DENIED) : fd + 1;
}

void *MapViewOfFile(intptr_t mapping, unsigned access, unsigned offset_high, unsigned offset_low,
                    size_t size)
{
    struct stat status;
    void *view;
    int i = 0;
    if (size == 0 && fstat(mapping - 1, &status) == 0)
        size = status.st_size;
    view = mmap(NULL, size, PROT_READ | (access & FILE_MAP_WRITE ? PROT_WRITE : 0), MAP_SHARED,
                mapping - 1, ((off_t)offset_high << 32) | offset_low);
    if (view == MAP_FAILED) {
        fail(ERROR_ACCESS_DENIED);
        return NULL;
    }
    while (i < 63 && views[i].view)
        i++;
    views[i].view = view;
    views[i].size = size;
    return view;
}

int UnmapViewOfFile(void *view)
{
    int i;
    for (i = 0; i < 64; i++)
        if (view && views[i].view == view) {
            views[i].view = NULL;
            return munmap(view, views[i].size) == 0;
        }
    return fail(ERROR_INVALID_ADDRESS);
}

int CloseHandle(intptr_t handle)
{
    return handle > 0 && close(handle - 1) == 0;
}

typedef struct {
    intptr_t process, thread;
    int process_id, thread_id;
} ProcessInformation;

int CreateProcess(const char *application, const char *command_line, void *process_attributes,
                  void *thread_attributes, int inherit_handles, unsigned flags, void *environment,
                  const char *directory, void *startup_info, ProcessInformation *information)
{
    char *argv[] = { (char *)application, NULL };
    pid_t pid;
    int error = posix_spawn(&pid, application, NULL, NULL, argv, environ);
    if (error)
        return fail(error == ENOENT ? ERROR_FILE_NOT_FOUND : ERROR_ACCESS_DENIED);
    memset(information, 0, sizeof *information);
    information->process_id = pid;
    return 1;
}
