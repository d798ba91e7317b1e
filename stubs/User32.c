/* Stand-in for Windows' User32.dll, for WindowUtils under Mono (built as libUser32.so).
   There are no windows here: none is iconic, none is in front, and none can be restored or
   brought forward. */

int IsIconic(void *handle) { return 0; }

int ShowWindow(void *handle, int nCmdShow) { return 0; }

int SetForegroundWindow(void *handle) { return 0; }

void *GetForegroundWindow(void) { return 0; }

/* No window, no rectangle: the call fails and leaves the rectangle as it is. */
int GetWindowRect(void *handle, void *rect) { return 0; }
