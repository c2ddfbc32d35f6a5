/* Stands in for the Win32 DLL functions the project calls by [DllImport] (user32 hot keys, cursor
 * and class long; gdi32 GetDeviceCaps; ntdll NtQueryInformationProcess) on machines without
 * Windows. Built once with gcc and laid out beside the exe as libuser32.so, libgdi32.so and
 * libntdll.so, the names Mono probes for (gdi32.dll through the exe's dllmap). */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>

/* user32: system-wide hot keys. A combination (modifiers without MOD_NOREPEAT, key) belongs to
 * one registration; a registration with the same hwnd and id is kept beside the older one. */
static struct { void *hwnd; int id; unsigned mods, vk, used; } keys[256];

static int find(unsigned mods, unsigned vk) {
    for (int i = 0; i < 256; i++)
        if (keys[i].used && keys[i].mods == (mods & 0xF) && keys[i].vk == vk) return i;
    return -1;
}

int RegisterHotKey(void *hwnd, int id, unsigned mods, unsigned vk) {
    if (find(mods, vk) >= 0) return 0; /* ERROR_HOTKEY_ALREADY_REGISTERED */
    for (int i = 0; i < 256; i++)
        if (!keys[i].used) {
            keys[i].hwnd = hwnd; keys[i].id = id; keys[i].mods = mods & 0xF; keys[i].vk = vk; keys[i].used = 1;
            return 1;
        }
    return 0;
}

int UnregisterHotKey(void *hwnd, int id) {
    for (int i = 0; i < 256; i++)
        if (keys[i].used && keys[i].hwnd == hwnd && keys[i].id == id) { keys[i].used = 0; return 1; }
    return 0; /* ERROR_HOTKEY_NOT_REGISTERED */
}

/* Not Win32: lets a test see that a combination reached user32. */
int StubHotKeyRegistered(unsigned mods, unsigned vk) { return find(mods, vk) >= 0; }

/* user32: SetClassLong keeps each window's class values and returns the previous one. */
static struct { void *hwnd; int index; uint32_t value; } longs[256];
static int nlongs;

uint32_t SetClassLong(void *hwnd, int index, uint32_t value) {
    int i = 0;
    while (i < nlongs && !(longs[i].hwnd == hwnd && longs[i].index == index)) i++;
    if (i == nlongs) { if (nlongs == 256) return 0; longs[nlongs++] = (typeof(longs[0])){ hwnd, index, 0 }; }
    uint32_t old = longs[i].value;
    longs[i].value = value;
    return old;
}

/* user32: loads no cursor and returns NULL, Win32's "no cursor" value. Mono's Cursor(IntPtr)
 * accepts it, and X then shows the parent window's cursor over the control. */
void *LoadCursorFromFile(const char *fileName) { return NULL; }

/* gdi32: 96 dpi (100% scaling) and the height of the X screen, logical and physical alike. */
int GetDeviceCaps(void *hdc, int index) {
    if (index == 88 || index == 90) return 96; /* LOGPIXELSX, LOGPIXELSY */
    if (index != 10 && index != 117) return 0; /* VERTRES, DESKTOPVERTRES */
    int height = 768;
    void *x11 = getenv("DISPLAY") ? dlopen("libX11.so.6", RTLD_LAZY) : NULL;
    if (x11) {
        void *(*open)(const char *) = dlsym(x11, "XOpenDisplay");
        int (*screen)(void *) = dlsym(x11, "XDefaultScreen");
        int (*dh)(void *, int) = dlsym(x11, "XDisplayHeight");
        int (*close)(void *) = dlsym(x11, "XCloseDisplay");
        void *dpy = open(NULL);
        if (dpy) { height = dh(dpy, screen(dpy)); close(dpy); }
        dlclose(x11);
    }
    return height;
}

/* ntdll: class 0 fills the basic information block (six pointer-sized fields) of this process. */
int NtQueryInformationProcess(void *process, int infoClass, intptr_t *info, int length, int *returnLength) {
    if (infoClass != 0) return (int)0xC0000003; /* STATUS_INVALID_INFO_CLASS */
    if (length < 6 * (int)sizeof(intptr_t)) return (int)0xC0000004; /* STATUS_INFO_LENGTH_MISMATCH */
    for (int i = 0; i < 6; i++) info[i] = 0;
    info[4] = getpid();  /* UniqueProcessId */
    info[5] = getppid(); /* InheritedFromUniqueProcessId */
    if (returnLength) *returnLength = 6 * sizeof(intptr_t);
    return 0;
}
