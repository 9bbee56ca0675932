/* Stand-in for the part of the Windows API (user32.dll, kernel32.dll) that the control and the
   engine stand-in call: see win32.c. */
#ifndef WIN32_STANDIN_H
#define WIN32_STANDIN_H
#include <stddef.h>
#include <stdint.h>

#define HWND_BROADCAST 0xFFFF
#define FILE_MAP_READ 4
#define FILE_MAP_WRITE 2
#define PAGE_READWRITE 4
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_ALREADY_EXISTS 183
#define ERROR_INVALID_ADDRESS 487

unsigned GetLastError(void);
unsigned RegisterWindowMessage(const char *name);
int PostMessage(intptr_t hwnd, unsigned msg, intptr_t wparam, intptr_t lparam);
int SendNotifyMessage(intptr_t hwnd, unsigned msg, intptr_t wparam, intptr_t lparam);
intptr_t GlobalAddAtom(const char *name);
unsigned GlobalGetAtomName(intptr_t atom, char *buffer, int size);
intptr_t CreateFileMapping(intptr_t file, void *attributes, unsigned protect, unsigned size_high,
                           unsigned size_low, const char *name);
intptr_t OpenFileMapping(unsigned access, int inherit, const char *name);
void *MapViewOfFile(intptr_t mapping, unsigned access, unsigned offset_high, unsigned offset_low,
                    size_t size);
int UnmapViewOfFile(void *view);
int CloseHandle(intptr_t handle);
#endif
