/*
 * Stand-in for Windows' user32.dll, built as libuser32.so for Mono's DllImport("user32.dll").
 * There are no other Windows programs here, so nothing is delivered:
 *  - RegisterWindowMessage gives each distinct name its own number from 0xC000 up, the same
 *    name always the same number.
 *  - PostMessage writes one line "PostMessage 0x<hwnd> 0x<msg> 0x<wParam> 0x<lParam>" (hex) to
 *    standard output, or appends it to the file named by USER32_LOG when that is set.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define MAX_MESSAGES 256

static char *names[MAX_MESSAGES];
static unsigned int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

unsigned int RegisterWindowMessage(const char *name)
{
    unsigned int i, msg = 0;

    if (name == NULL || *name == '\0')
        return 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < count; i++)
        if (strcmp(names[i], name) == 0)
            break;
    if (i == count && count < MAX_MESSAGES)
        names[count++] = strdup(name);
    if (i < count)
        msg = 0xC000 + i;
    pthread_mutex_unlock(&lock);
    return msg;
}

int PostMessage(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    const char *path = getenv("USER32_LOG");
    FILE *out = stdout;

    pthread_mutex_lock(&lock);
    if (path != NULL && *path != '\0')
        out = fopen(path, "a");
    if (out != NULL) {
        fprintf(out, "PostMessage 0x%lx 0x%x 0x%lx 0x%lx\n",
                (unsigned long)hwnd, msg, (unsigned long)wParam, (unsigned long)lParam);
        fflush(out);
        if (out != stdout)
            fclose(out);
    }
    pthread_mutex_unlock(&lock);
    return 1;
}
