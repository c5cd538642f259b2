/*
 * Stand-in for Windows CE's coredll.dll, holding only the three calls that MainForm_Load makes.
 * Mono's windows are not Win32 windows, so no capture window is known here: GetCapture returns NULL.
 * SetWindowLong stores a value for a window handle and index and returns the one before it;
 * GetWindowLong returns what was stored, 0 at first.
 */
#include <stddef.h>

#define MAX_LONGS 64

static struct { void *hWnd; int nIndex; int value; } longs[MAX_LONGS];
static int count;

static int find(void *hWnd, int nIndex)
{
    int i;
    for (i = 0; i < count; i++)
        if (longs[i].hWnd == hWnd && longs[i].nIndex == nIndex) return i;
    return i;
}

void *GetCapture(void)
{
    return NULL;
}

int GetWindowLong(void *hWnd, int nIndex)
{
    int i = find(hWnd, nIndex);
    return i < count ? longs[i].value : 0;
}

int SetWindowLong(void *hWnd, int nIndex, int dwNewLong)
{
    int i = find(hWnd, nIndex);
    int previous = i < count ? longs[i].value : 0;
    if (i == MAX_LONGS) return previous;
    if (i == count) count++;
    longs[i].hWnd = hWnd;
    longs[i].nIndex = nIndex;
    longs[i].value = dwNewLong;
    return previous;
}
