/* A plain stand-in for Windows' User32.dll, built into libUser32.so: the windows are a table in
 * this process, each a class name and a window procedure. FindWindow and SendMessage have the
 * signatures that the add-in declares; CreateWindow and DestroyWindow open and close a window. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int (*WNDPROC)(int hWnd, int msg, intptr_t wParam, intptr_t lParam);

#define MAX_WINDOWS 64

static struct { char *className; WNDPROC proc; } windows[MAX_WINDOWS];

/* Whether the handle is that of an open window. */
static int IsOpen(int hWnd)
{
    return hWnd > 0 && hWnd <= MAX_WINDOWS && windows[hWnd - 1].className != NULL;
}

/* Opens a window of the class, whose messages go to proc; returns its handle, or 0 when the table is full. */
int CreateWindow(const char *lpClassName, WNDPROC lpfnWndProc)
{
    for (int i = 0; i < MAX_WINDOWS; i++) {
        if (windows[i].className == NULL) {
            windows[i].className = strdup(lpClassName);
            windows[i].proc = lpfnWndProc;
            return i + 1;
        }
    }
    return 0;
}

void DestroyWindow(int hWnd)
{
    if (IsOpen(hWnd)) {
        free(windows[hWnd - 1].className);
        windows[hWnd - 1].className = NULL;
    }
}

/* The handle of an open window of the class, else 0. The window name is not kept, so it is not matched. */
int FindWindow(const char *lpClassName, const char *lpWindowName)
{
    for (int i = 0; i < MAX_WINDOWS; i++) {
        if (windows[i].className != NULL && strcmp(windows[i].className, lpClassName) == 0) {
            return i + 1;
        }
    }
    return 0;
}

/* Calls the window's procedure at once and returns its result; 0 for a handle that is not open. */
int SendMessage(int hWnd, int Msg, intptr_t wParam, intptr_t lParam)
{
    return IsOpen(hWnd) ? windows[hWnd - 1].proc(hWnd, Msg, wParam, lParam) : 0;
}
