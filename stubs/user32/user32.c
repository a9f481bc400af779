/* Stand-in for the Windows window manager (user32.dll), which is not here: under Mono the
 * program's config maps user32.dll to this library. RegisterWindowMessage gives each distinct
 * string its own id, the same string always the same id, counting from 0xC000; there is no
 * window to act on, so SendMessage and SetWindowLong return 0. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <wchar.h>

static char **names;
static unsigned count;

static unsigned register_name(const char *name)
{
    for (unsigned i = 0; i < count; i++)
        if (strcmp(names[i], name) == 0)
            return 0xC000 + i;
    names = realloc(names, (count + 1) * sizeof(char *));
    names[count] = strdup(name);
    return 0xC000 + count++;
}

/* CharSet.Auto marshals as UTF-8 under Mono; the wide form takes UTF-16 from Windows-style callers. */
unsigned RegisterWindowMessage(const char *name) { return register_name(name ? name : ""); }
unsigned RegisterWindowMessageA(const char *name) { return register_name(name ? name : ""); }
unsigned RegisterWindowMessageW(const uint16_t *name)
{
    char buf[1024];
    size_t n = 0;
    while (name && name[n] && n < sizeof buf - 1) { buf[n] = (char)name[n]; n++; }
    buf[n] = 0;
    return register_name(buf);
}

intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageW(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
int SetWindowLong(void *hwnd, int index, int value) { return 0; }
int SetWindowLongW(void *hwnd, int index, int value) { return 0; }
