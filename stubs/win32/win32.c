/* Stands in for the Win32 DLL functions the project calls by [DllImport] (user32 hot keys, cursor,
 * class long and windows; gdi32 GetDeviceCaps; ntdll NtDeleteKey;
 * shell32 SHGetFolderPath; advapi32 registry links) on machines without Windows. Built once with
 * gcc and laid out beside the exe as libuser32.so, libgdi32.so, libntdll.so, libshell32.so and
 * libadvapi32.so, the names Mono probes for (gdi32.dll through the exe's dllmap). */
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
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

/* user32: the windows here are X windows, not Win32 ones, so FindWindow finds none and
 * SendMessage reaches none. */
void *FindWindowW(const uint16_t *className, const uint16_t *windowName) { return NULL; }

intptr_t SendMessage(void *hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }

/* Wide (UTF-16) strings from and to the UTF-8 of this machine's paths. */
static void narrow(const uint16_t *w, char *out, size_t n) {
    size_t k = 0;
    for (; w && *w && k + 4 < n; w++) {
        if (*w < 0x80) out[k++] = (char)*w;
        else if (*w < 0x800) { out[k++] = 0xC0 | (*w >> 6); out[k++] = 0x80 | (*w & 0x3F); }
        else { out[k++] = 0xE0 | (*w >> 12); out[k++] = 0x80 | ((*w >> 6) & 0x3F); out[k++] = 0x80 | (*w & 0x3F); }
    }
    out[k] = 0;
}

static int widen(const char *s, uint16_t *out, size_t n) {
    size_t k = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && k + 1 < n) {
        if (*p < 0x80) out[k++] = *p++;
        else if ((*p & 0xE0) == 0xC0 && p[1]) { out[k++] = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F); p += 2; }
        else if ((*p & 0xF0) == 0xE0 && p[1] && p[2]) { out[k++] = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else return 0;
    }
    out[k] = 0;
    return !*p;
}

/* shell32: the desktop folders are $HOME/Desktop (where Mono puts the user's desktop) and the
 * start menus "$HOME/.local/share/Start Menu"; other folders are not known here. */
int SHGetFolderPathW(void *hwnd, int csidl, void *token, unsigned flags, uint16_t *path) {
    const char *home = getenv("HOME");
    char buf[4096];
    switch (csidl & 0xFF) {
    case 0x00: case 0x10: case 0x19: snprintf(buf, sizeof buf, "%s/Desktop", home ? home : ""); break;
    case 0x0B: case 0x16: snprintf(buf, sizeof buf, "%s/.local/share/Start Menu", home ? home : ""); break;
    default: return (int)0x80070057; /* E_INVALIDARG */
    }
    return widen(buf, path, 260) ? 0 : (int)0x8007006F; /* ERROR_BUFFER_OVERFLOW */
}

/* advapi32 and ntdll: registry links in Mono's registry, which keeps each HKLM key as a
 * lower-cased folder under $MONO_REGISTRY_PATH (or /etc/mono/registry)/LocalMachine. A link key
 * is a symbolic link to its target key's folder; NtDeleteKey removes the link itself. */
typedef struct { char path[4096]; int newLink; } regkey;

static void keydir(const char *sub, char *out, size_t n) {
    const char *root = getenv("MONO_REGISTRY_PATH");
    size_t k = snprintf(out, n, "%s/LocalMachine/", root ? root : "/etc/mono/registry");
    for (; *sub && k + 1 < n; sub++) out[k++] = *sub == '\\' ? '/' : tolower((unsigned char)*sub);
    out[k] = 0;
}

static regkey *openkey(uintptr_t hkey, const uint16_t *subKey) {
    if (hkey != 0x80000002u) return NULL; /* HKEY_LOCAL_MACHINE only */
    char name[4096];
    narrow(subKey, name, sizeof name);
    regkey *k = calloc(1, sizeof *k);
    keydir(name, k->path, sizeof k->path);
    return k;
}

int RegCreateKeyExW(uintptr_t hkey, const uint16_t *subKey, unsigned reserved, uint16_t *cls, unsigned options,
                    unsigned sam, void *security, regkey **result, unsigned *disposition) {
    regkey *k = openkey(hkey, subKey);
    if (!k) return 6; /* ERROR_INVALID_HANDLE */
    struct stat st;
    int exists = lstat(k->path, &st) == 0;
    for (char *p = k->path + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(k->path, 0755); *p = '/'; }
    if (!exists && !(options & 2)) mkdir(k->path, 0755); /* REG_OPTION_CREATE_LINK makes the link later */
    k->newLink = !exists && (options & 2);
    if (disposition) *disposition = exists ? 2 : 1; /* REG_OPENED_EXISTING_KEY, REG_CREATED_NEW_KEY */
    *result = k;
    return 0;
}

/* Only a new link's SymbolicLinkValue (REG_LINK, "\\REGISTRY\\MACHINE\\...") is written here. */
int RegSetValueExW(regkey *k, const uint16_t *valueName, unsigned reserved, unsigned type, const uint8_t *data, unsigned cb) {
    char name[256], target[4096], dir[4096];
    uint16_t wide[2048] = { 0 };
    narrow(valueName, name, sizeof name);
    if (!k->newLink || type != 6 || strcmp(name, "SymbolicLinkValue") || cb >= sizeof wide) return 5; /* ERROR_ACCESS_DENIED */
    memcpy(wide, data, cb);
    narrow(wide, target, sizeof target);
    const char *machine = "\\REGISTRY\\MACHINE\\";
    if (strncasecmp(target, machine, strlen(machine))) return 87; /* ERROR_INVALID_PARAMETER */
    keydir(target + strlen(machine), dir, sizeof dir);
    return symlink(dir, k->path) == 0 ? 0 : 5;
}

int RegOpenKeyExW(uintptr_t hkey, const uint16_t *subKey, unsigned options, unsigned sam, regkey **result) {
    struct stat st;
    regkey *k = openkey(hkey, subKey);
    if (!k) return 6;
    if (lstat(k->path, &st)) { free(k); return 2; } /* ERROR_FILE_NOT_FOUND */
    *result = k;
    return 0;
}

int RegCloseKey(regkey *k) { free(k); return 0; }

int NtDeleteKey(regkey *k) {
    struct stat st;
    if (lstat(k->path, &st)) return (int)0xC0000034; /* STATUS_OBJECT_NAME_NOT_FOUND */
    return (S_ISLNK(st.st_mode) ? unlink(k->path) : rmdir(k->path)) == 0 ? 0 : (int)0xC0000022; /* STATUS_ACCESS_DENIED */
}
