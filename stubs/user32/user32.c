/* Stand-in for the Windows window manager (user32.dll), which is not here: under Mono the
 * program's config maps user32.dll to this library. RegisterWindowMessage gives each distinct
 * string its own id, the same string always the same id, counting from 0xC000; there is no
 * window to act on, so SendMessage and SetWindowLong return 0. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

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

unsigned RegisterWindowMessage(const char *name) { return register_name(name ? name : ""); }
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
int SetWindowLong(void *hwnd, int index, int value) { return 0; }
