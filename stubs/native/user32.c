/*
 * Stand-in for the Windows user32 library's SendMessage, which Mono on Linux lacks, as
 * UlpbtUtils.BufferedTreeView declares it. Mono's own WinForms draws the controls, so only the
 * tree-view extended style messages mean something here: each window's extended style is kept,
 * TVM_SETEXTENDEDSTYLE (wParam mask, lParam value) changes the masked bits and returns 0 (S_OK),
 * TVM_GETEXTENDEDSTYLE returns the style. Any other message returns 0.
 */
#include <pthread.h>
#include <stdint.h>

#define TVM_SETEXTENDEDSTYLE (0x1100 + 44)
#define TVM_GETEXTENDEDSTYLE (0x1100 + 45)
#define MAX_WINDOWS 256

struct window
{
	void *hwnd;
	intptr_t exstyle;
};

static struct window windows[MAX_WINDOWS];
static int nwindows;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static struct window *find(void *hwnd)
{
	int i;
	for (i = 0; i < nwindows; i++)
		if (windows[i].hwnd == hwnd)
			return &windows[i];
	if (nwindows == MAX_WINDOWS)
		return 0;
	windows[nwindows].hwnd = hwnd;
	windows[nwindows].exstyle = 0;
	return &windows[nwindows++];
}

intptr_t SendMessage(void *hWnd, int msg, intptr_t wp, intptr_t lp)
{
	struct window *w;
	intptr_t result = 0;
	if (msg != TVM_SETEXTENDEDSTYLE && msg != TVM_GETEXTENDEDSTYLE)
		return 0;
	pthread_mutex_lock(&lock);
	w = find(hWnd);
	if (w && msg == TVM_SETEXTENDEDSTYLE)
		w->exstyle = (w->exstyle & ~wp) | (lp & wp);
	else if (w)
		result = w->exstyle;
	pthread_mutex_unlock(&lock);
	return result;
}
