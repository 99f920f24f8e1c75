/*
 * Stand-in for the board's OS and drivers (a device): not the real coredll.dll, driver DLL or
 * FTD2XX.dll, but a small C library that lets the project's code run on Linux under Mono. It is
 * built into libcoredll.so; libDll.so and libFTD2XX.so are empty libraries that need
 * libcoredll.so, so the three names Mono probes for ("coredll.dll", "Dll", "FTD2XX.dll") share
 * one device state.
 *
 * Conventions: a failing call returns FALSE / NULL / a status and sets errno to the Win32 error
 * code (Mono reads errno for SetLastError=true). Device state lives in the process and starts
 * from the power-on values below; setters store, getters read back. An action that nothing can
 * read back prints one line "device: <action> <arguments>" to standard error and succeeds.
 * Events, mutexes and message queues really block and wake (pthread). Handles are small numbers
 * that are never reused; a closed handle is invalid from then on.
 */
#include <errno.h>
#include <pthread.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* ---- Simulated hardware ------------------------------------------------------------------ */

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

/* Device classes (as in DeviceClass of the services library). */
static const GUID UsbPnpDevice = { 0x38000EB6, 0xE490, 0x4bc0, { 0x99, 0x3B, 0x3E, 0x13, 0x74, 0xA6, 0x58, 0xF7 } };
static const GUID Ftdi = { 0x219d0508, 0x57a8, 0x4ff5, { 0x97, 0xa1, 0xbd, 0x86, 0x58, 0x7c, 0x6c, 0x7e } };
static const GUID UsbFunctionSerialCable = { 0x9220D82D, 0x482C, 0x41d7, { 0x96, 0xBC, 0xFD, 0x91, 0x54, 0xAB, 0xCF, 0xA6 } };

/* The FTDI chip on the USB bus: its serial number. */
#define FTDI_SERIAL "FT4SPEC1"

/* Attached devices: class, name, vendor id, product id, serial number. */
static const struct { const GUID *cls; const char *name; int vid, pid; const char *serial; } Devices[] = {
    { &UsbPnpDevice, "HID1:", 0x046D, 0xC31C, "KBD-0001" },
    { &Ftdi, "FTD1:", 0x0403, 0x6015, FTDI_SERIAL },
    { &UsbFunctionSerialCable, "USBFNSER1:", 0x045E, 0x00CE, "SERIAL-CABLE" },
};

/* Network adapters: name, media connected. */
static const struct { const char *name; int connected; } Adapters[] = {
    { "ENET1", 1 },
    { "WLAN1", 0 },
};

/* Board GPIO pins: id, name, type (GpioType: 1 Input, 2 Output, 3 InOut, 4 OutIn, 5 Reset, 6 Pwm),
   then the power-on value, PWM speed, resolution, min, max, reset time and input mask. */
static struct { int id; const char *name; int type, value, speed, resolution, min, max, reset_time, mask, edges, last_edge; } Pins[] = {
    { 1, "GPIO1", 1, 0, 0, 0, 0, 1, 0, 0 },
    { 2, "GPIO2", 2, 0, 0, 0, 0, 1, 0, 0 },
    { 3, "GPIO3", 3, 0, 0, 0, 0, 1, 0, 0 },
    { 4, "PWM1", 6, 0, 1000, 8, 0, 255, 0, 0 },
    { 5, "RESET1", 5, 1, 0, 0, 0, 1, 100, 0 },
};
#define GPIO_DEVICE "GIO1:"

/* Board: versions (major, minor, revision, build) and platform name. */
static const int RomVersion[] = { 2, 1, 0, 5 }, OSImageVersion[] = { 3, 0, 2, 17 }, XldrVersion[] = { 1, 2, 0, 3 },
    EBootVersion[] = { 1, 4, 0, 9 }, BspVersion[] = { 2, 0, 1, 12 }, OSVersion[] = { 7, 0, 3 };
#define PLATFORM_NAME "SPECTRA-BOARD"

/* Power-on state of the board driver. */
static struct { int enabled, brightness_supported, min, max, brightness, speed, resolution; } backlight = { 1, 1, 0, 100, 80, 50, 1 };
static struct { int brightness_supported, colors_supported, min, max, brightness, red, green, blue, speed, resolution; } status_light = { 1, 1, 0, 255, 255, 0, 255, 0, 10, 1 };
static int audio_enabled = 1;
static int boot_loader_image_disk_partition_offset = 2048;
static int splash_visible = 1;

/* Touch panel: versions of driver, configuration, firmware, boot loader and hardware; name, vendor
   and product id; hard keys 1 to HARD_KEYS. */
static const int TouchVersions[5][4] = { { 1, 0, 4, 0 }, { 2, 3, 0, 0 }, { 5, 1, 0, 22 }, { 1, 0, 0, 7 }, { 1, 2, 0, 0 } };
#define TOUCH_NAME "SPECTRA-TOUCH"
#define TOUCH_VENDOR_ID 0x0EEF
#define TOUCH_PRODUCT_ID 0x7224
#define HARD_KEYS 4

/* USB function keyboard: connected, and its input locales (keyboard layouts). */
static int keyboard_connected = 1;
static const int KeyboardLocales[] = { 0x0409, 0x0407, 0x040C };

/* Crypto engine: security status (0 disabled, 1 enabled, 2 corrupt) and the secret of the board's
   default public key. A signature is a keyed checksum of the file, written to a signature file; a
   file's signature is looked for beside it as "<file>.sig". Key containers are text files
   "SPECTRA-KEY <type> <secret>" (type 0 RSA public, 1 RSA private). */
static const int SecurityStatus = 1;
static const uint64_t DefaultPublicKey = 0x5EC7A5B0A4D1E7F3ull;

#define COUNT(a) ((int)(sizeof(a) / sizeof((a)[0])))

/* ---- Win32 types and codes ---------------------------------------------------------------- */

typedef int BOOL;
typedef void *HANDLE;
typedef uint16_t WCHAR;
#define TRUE 1
#define FALSE 0
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)
#define INFINITE 0xFFFFFFFFu
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 258
#define WAIT_FAILED -1

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_DATA 13
#define ERROR_BUSY 170
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_ALREADY_EXISTS 183
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_TIMEOUT 1460

#define FAIL(code) (errno = (code), FALSE)
#define SUCCEED() (errno = 0, TRUE)

/* An action that nothing can read back: one line on standard error. */
static void action(const char *format, ...)
{
    va_list arguments;
    va_start(arguments, format);
    fputs("device: ", stderr);
    vfprintf(stderr, format, arguments);
    fputc('\n', stderr);
    va_end(arguments);
}

/* Copies a UTF-16 string into a plain C string (characters past 0x7f become '?'). */
static void narrow(const WCHAR *text, char *out, size_t size)
{
    size_t i = 0;
    for (; text && text[i] && i + 1 < size; i++) {
        out[i] = text[i] < 0x80 ? (char)text[i] : '?';
    }
    out[i] = 0;
}

/* ---- Kernel objects ----------------------------------------------------------------------- */

enum kind { EVENT = 1, MUTEX, QUEUE, NOTIFICATION, NDISUIO, FTDI_HANDLE, SESSION, KEY };

typedef struct message { struct message *next; int size, flags; unsigned char data[]; } message;

typedef struct object {
    enum kind kind;
    int closed;
    char name[64];
    /* event */
    int manual, signaled;
    /* mutex */
    pthread_t owner;
    int count;
    /* queue */
    int max_messages, max_size, messages;
    message *head, *tail;
    /* NDISUIO handle: the queue that receives network notifications */
    HANDLE notify_queue;
    /* FTDI handle: the event set when a pin level changes */
    HANDLE ftdi_event;
    /* crypto session: the assigned public key; key: its type and secret */
    int has_public_key, key_type;
    uint64_t secret;
} object;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static object **objects;
static int object_count;

#define FIRST_HANDLE 0x100

/* Makes a new object and its handle. Called with the lock held. */
static HANDLE new_object(enum kind kind)
{
    if (object_count % 64 == 0) {
        objects = realloc(objects, sizeof(object *) * (object_count + 64));
    }
    object *o = calloc(1, sizeof(object));
    o->kind = kind;
    objects[object_count] = o;
    return (HANDLE)(intptr_t)(FIRST_HANDLE + object_count++);
}

/* The open object of a handle, of the kind asked for (0: any kind), or NULL. Called with the lock held. */
static object *get(HANDLE handle, enum kind kind)
{
    intptr_t index = (intptr_t)handle - FIRST_HANDLE;
    if (index < 0 || index >= object_count || objects[index]->closed) {
        return NULL;
    }
    object *o = objects[index];
    return (kind == 0 || o->kind == kind) ? o : NULL;
}

/* Absolute time of a timeout in milliseconds. */
static struct timespec deadline(uint32_t milliseconds)
{
    struct timespec at;
    clock_gettime(CLOCK_REALTIME, &at);
    at.tv_sec += milliseconds / 1000;
    at.tv_nsec += (long)(milliseconds % 1000) * 1000000L;
    if (at.tv_nsec >= 1000000000L) {
        at.tv_sec++;
        at.tv_nsec -= 1000000000L;
    }
    return at;
}

/* Waits for the next change; 0 when the timeout passed. Called with the lock held. */
static int wait_change(uint32_t milliseconds, const struct timespec *at)
{
    if (milliseconds == INFINITE) {
        pthread_cond_wait(&changed, &lock);
        return 1;
    }
    return pthread_cond_timedwait(&changed, &lock, at) != ETIMEDOUT;
}

/* Whether a wait on the object is satisfied now; takes what it gets (an auto-reset event, the mutex). */
static int try_take(object *o)
{
    switch (o->kind) {
    case EVENT:
        if (!o->signaled) return 0;
        if (!o->manual) o->signaled = 0;
        return 1;
    case MUTEX:
        if (o->count > 0 && !pthread_equal(o->owner, pthread_self())) return 0;
        o->owner = pthread_self();
        o->count++;
        return 1;
    case QUEUE:
        return o->messages > 0;
    default:
        return 0;
    }
}

int WaitForMultipleObjects(int count, HANDLE *handles, BOOL wait_all, uint32_t milliseconds)
{
    (void)wait_all;
    struct timespec at = deadline(milliseconds == INFINITE ? 0 : milliseconds);
    pthread_mutex_lock(&lock);
    for (;;) {
        for (int i = 0; i < count; i++) {
            intptr_t index = (intptr_t)handles[i] - FIRST_HANDLE;
            /* A queue closed while waited on wakes its waiter as signaled, so the reader ends. */
            if (index >= 0 && index < object_count && objects[index]->kind == QUEUE && objects[index]->closed) {
                pthread_mutex_unlock(&lock);
                return WAIT_OBJECT_0 + i;
            }
            object *o = get(handles[i], 0);
            if (o == NULL || o->kind > QUEUE) {
                pthread_mutex_unlock(&lock);
                errno = ERROR_INVALID_HANDLE;
                return WAIT_FAILED;
            }
            if (try_take(o)) {
                pthread_mutex_unlock(&lock);
                return WAIT_OBJECT_0 + i;
            }
        }
        if (milliseconds == 0 || !wait_change(milliseconds, &at)) {
            pthread_mutex_unlock(&lock);
            return WAIT_TIMEOUT;
        }
    }
}

int WaitForSingleObject(HANDLE handle, uint32_t milliseconds)
{
    return WaitForMultipleObjects(1, &handle, FALSE, milliseconds);
}

HANDLE CreateEvent(void *attributes, BOOL manual_reset, BOOL initial_state, const WCHAR *name)
{
    (void)attributes;
    (void)name;
    pthread_mutex_lock(&lock);
    HANDLE handle = new_object(EVENT);
    object *o = get(handle, EVENT);
    o->manual = manual_reset;
    o->signaled = initial_state;
    pthread_mutex_unlock(&lock);
    errno = 0;
    return handle;
}

static BOOL set_event(HANDLE handle, int signaled)
{
    pthread_mutex_lock(&lock);
    object *o = get(handle, EVENT);
    if (o != NULL) {
        o->signaled = signaled;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return o != NULL ? TRUE : FAIL(ERROR_INVALID_HANDLE);
}

BOOL SetEvent(HANDLE handle) { return set_event(handle, 1); }

BOOL ResetEvent(HANDLE handle) { return set_event(handle, 0); }

/* A named mutex is shared: a second create of the name gives the same mutex and ERROR_ALREADY_EXISTS. */
HANDLE CreateMutex(void *attributes, BOOL initial_owner, const WCHAR *name)
{
    (void)attributes;
    char text[64];
    narrow(name, text, sizeof text);
    pthread_mutex_lock(&lock);
    for (int i = 0; text[0] && i < object_count; i++) {
        if (objects[i]->kind == MUTEX && !objects[i]->closed && strcmp(objects[i]->name, text) == 0) {
            pthread_mutex_unlock(&lock);
            errno = ERROR_ALREADY_EXISTS;
            return (HANDLE)(intptr_t)(FIRST_HANDLE + i);
        }
    }
    HANDLE handle = new_object(MUTEX);
    object *o = get(handle, MUTEX);
    strcpy(o->name, text);
    if (initial_owner) {
        try_take(o);
    }
    pthread_mutex_unlock(&lock);
    errno = 0;
    return handle;
}

BOOL ReleaseMutex(HANDLE handle)
{
    pthread_mutex_lock(&lock);
    object *o = get(handle, MUTEX);
    int owned = o != NULL && o->count > 0 && pthread_equal(o->owner, pthread_self());
    if (owned) {
        o->count--;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return owned ? TRUE : FAIL(o == NULL ? ERROR_INVALID_HANDLE : 288 /* ERROR_NOT_OWNER */);
}

/* Closes an open object of the kind (0: any kind) and wakes its waiters; 0 when there is none. */
static int close_object(HANDLE handle, enum kind kind)
{
    pthread_mutex_lock(&lock);
    object *o = get(handle, kind);
    if (o != NULL) {
        o->closed = 1;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return o != NULL;
}

BOOL CloseHandle(HANDLE handle)
{
    return close_object(handle, 0) ? TRUE : FAIL(ERROR_INVALID_HANDLE);
}

/* ---- Point-to-point message queues -------------------------------------------------------- */

typedef struct { uint32_t size, flags, max_messages, max_message, read_access; } MSGQUEUEOPTIONS;

HANDLE CreateMsgQueue(const WCHAR *name, const MSGQUEUEOPTIONS *options)
{
    (void)name;
    if (options == NULL || options->size != sizeof(MSGQUEUEOPTIONS)) {
        errno = ERROR_INVALID_PARAMETER;
        return NULL;
    }
    pthread_mutex_lock(&lock);
    HANDLE handle = new_object(QUEUE);
    object *o = get(handle, QUEUE);
    o->max_messages = (int)options->max_messages;
    o->max_size = (int)options->max_message;
    pthread_mutex_unlock(&lock);
    errno = 0;
    return handle;
}

BOOL WriteMsgQueue(HANDLE handle, const void *data, int size, uint32_t milliseconds, int flags)
{
    struct timespec at = deadline(milliseconds == INFINITE ? 0 : milliseconds);
    pthread_mutex_lock(&lock);
    object *o;
    while ((o = get(handle, QUEUE)) != NULL && o->max_messages > 0 && o->messages >= o->max_messages) {
        if (milliseconds == 0 || !wait_change(milliseconds, &at)) {
            pthread_mutex_unlock(&lock);
            return FAIL(ERROR_TIMEOUT);
        }
    }
    if (o == NULL || size > o->max_size) {
        pthread_mutex_unlock(&lock);
        return FAIL(o == NULL ? ERROR_INVALID_HANDLE : ERROR_INSUFFICIENT_BUFFER);
    }
    message *m = malloc(sizeof(message) + (size_t)size);
    m->next = NULL;
    m->size = size;
    m->flags = flags;
    memcpy(m->data, data, (size_t)size);
    if (o->tail) o->tail->next = m; else o->head = m;
    o->tail = m;
    o->messages++;
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    errno = 0;
    return TRUE;
}

BOOL ReadMsgQueue(HANDLE handle, void *buffer, int size, int *read, uint32_t milliseconds, int *flags)
{
    struct timespec at = deadline(milliseconds == INFINITE ? 0 : milliseconds);
    pthread_mutex_lock(&lock);
    object *o;
    while ((o = get(handle, QUEUE)) != NULL && o->messages == 0) {
        if (milliseconds == 0 || !wait_change(milliseconds, &at)) {
            pthread_mutex_unlock(&lock);
            return FAIL(ERROR_TIMEOUT);
        }
    }
    if (o == NULL || o->head->size > size) {
        pthread_mutex_unlock(&lock);
        return FAIL(o == NULL ? ERROR_INVALID_HANDLE : ERROR_INSUFFICIENT_BUFFER);
    }
    message *m = o->head;
    o->head = m->next;
    if (o->head == NULL) o->tail = NULL;
    o->messages--;
    memcpy(buffer, m->data, (size_t)m->size);
    *read = m->size;
    *flags = m->flags;
    free(m);
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    errno = 0;
    return TRUE;
}

BOOL CloseMsgQueue(HANDLE handle)
{
    return CloseHandle(handle);
}

/* ---- Device notifications ----------------------------------------------------------------- */

/* DEVDETAIL: class, reserved, attached, size of the name in bytes, the UTF-16 name. */
typedef struct { GUID cls; uint32_t reserved; BOOL attached; int name_size; WCHAR name[100]; } DEVDETAIL;

/* Registers for the notifications of a device class; with all_devices, posts one attached
   DEVDETAIL to the queue for each simulated device of the class. */
HANDLE RequestDeviceNotifications(const GUID *cls, HANDLE queue, BOOL all_devices)
{
    pthread_mutex_lock(&lock);
    int valid = get(queue, QUEUE) != NULL;
    HANDLE handle = valid ? new_object(NOTIFICATION) : NULL;
    pthread_mutex_unlock(&lock);
    if (!valid) {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    for (int i = 0; all_devices && i < COUNT(Devices); i++) {
        if (memcmp(cls, Devices[i].cls, sizeof(GUID)) == 0) {
            DEVDETAIL detail = { *cls, 0, TRUE, 0, { 0 } };
            for (int c = 0; Devices[i].name[c]; c++) {
                detail.name[c] = (WCHAR)Devices[i].name[c];
                detail.name_size += 2;
            }
            WriteMsgQueue(queue, &detail, (int)(offsetof(DEVDETAIL, name) + detail.name_size), 0, 0);
        }
    }
    errno = 0;
    return handle;
}

BOOL StopDeviceNotifications(HANDLE handle)
{
    return close_object(handle, NOTIFICATION) ? TRUE : FAIL(ERROR_INVALID_HANDLE);
}

/* ---- NDISUIO (network adapters) ----------------------------------------------------------- */

#define IOCTL_NDISUIO_QUERY_OID_VALUE 0x120804
#define IOCTL_NDISUIO_QUERY_BINDING 0x12080C
#define IOCTL_NDISUIO_REQUEST_NOTIFICATION 0x12081C
#define IOCTL_NDISUIO_CANCEL_NOTIFICATION 0x120820
#define OID_GEN_MEDIA_CONNECT_STATUS 0x10114

typedef struct { uint32_t index, name_offset, name_length, description_offset, description_length; } NDISUIO_QUERY_BINDING;
typedef struct { uint32_t oid; const WCHAR *device_name; uint32_t data; } NDISUIO_QUERY_OID;
typedef struct { HANDLE queue; uint32_t types; } NDISUIO_REQUEST_NOTIFICATION;

HANDLE CreateFile(const WCHAR *file_name, uint32_t access, int share, void *security, int disposition, int flags, HANDLE template_file)
{
    (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)template_file;
    char name[64];
    narrow(file_name, name, sizeof name);
    if (strcmp(name, "UIO1:") != 0) {
        errno = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE_VALUE;
    }
    pthread_mutex_lock(&lock);
    HANDLE handle = new_object(NDISUIO);
    pthread_mutex_unlock(&lock);
    errno = 0;
    return handle;
}

static int find_adapter(const WCHAR *device_name)
{
    char name[64];
    narrow(device_name, name, sizeof name);
    for (int i = 0; i < COUNT(Adapters); i++) {
        if (strcmp(name, Adapters[i].name) == 0) return i;
    }
    return -1;
}

BOOL DeviceIoControl(HANDLE handle, uint32_t code, void *in, int in_size, void *out, int out_size, int *returned, void *overlapped)
{
    (void)overlapped;
    pthread_mutex_lock(&lock);
    object *o = get(handle, NDISUIO);
    pthread_mutex_unlock(&lock);
    if (o == NULL) return FAIL(ERROR_INVALID_HANDLE);
    *returned = 0;

    switch (code) {
    case IOCTL_NDISUIO_QUERY_BINDING: {
        NDISUIO_QUERY_BINDING *query = in;
        if (in_size < (int)sizeof *query) return FAIL(ERROR_INVALID_PARAMETER);
        uint32_t index = query->index;
        if (index >= (uint32_t)COUNT(Adapters)) return FAIL(ERROR_NO_MORE_ITEMS);
        const char *name = Adapters[index].name;
        int length = (int)(strlen(name) + 1) * 2;
        if (out_size < (int)sizeof *query + length) return FAIL(ERROR_INSUFFICIENT_BUFFER);
        NDISUIO_QUERY_BINDING *binding = out;
        binding->index = index;
        binding->name_offset = sizeof *binding;
        binding->name_length = (uint32_t)length;
        binding->description_offset = 0;
        binding->description_length = 0;
        WCHAR *text = (WCHAR *)((char *)out + sizeof *binding);
        for (int c = 0; c * 2 < length; c++) text[c] = (WCHAR)name[c];
        *returned = (int)sizeof *binding + length;
        return TRUE;
    }
    case IOCTL_NDISUIO_QUERY_OID_VALUE: {
        NDISUIO_QUERY_OID *query = in;
        int adapter = find_adapter(query->device_name);
        if (adapter < 0) return FAIL(ERROR_FILE_NOT_FOUND);
        if (query->oid != OID_GEN_MEDIA_CONNECT_STATUS) return FAIL(ERROR_NOT_SUPPORTED);
        query->data = Adapters[adapter].connected ? 0 : 1; /* NdisMediaStateConnected = 0 */
        *returned = in_size;
        return TRUE;
    }
    case IOCTL_NDISUIO_REQUEST_NOTIFICATION: {
        NDISUIO_REQUEST_NOTIFICATION *request = in;
        pthread_mutex_lock(&lock);
        int valid = get(request->queue, QUEUE) != NULL;
        if (valid) o->notify_queue = request->queue;
        pthread_mutex_unlock(&lock);
        return valid ? TRUE : FAIL(ERROR_INVALID_HANDLE);
    }
    case IOCTL_NDISUIO_CANCEL_NOTIFICATION:
        o->notify_queue = NULL;
        return TRUE;
    default:
        return FAIL(ERROR_NOT_SUPPORTED);
    }
}

/* ---- Registry ------------------------------------------------------------------------------ */

/* Flushes one of the four predefined root keys; returns the error code. */
long RegFlushKey(uintptr_t key)
{
    static const char *const Roots[] = { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS" };
    if (key < 0x80000000u || key > 0x80000003u) return ERROR_INVALID_HANDLE;
    action("RegFlushKey %s", Roots[key - 0x80000000u]);
    return 0;
}

/* ---- FTDI chip (FTD2XX.dll) ---------------------------------------------------------------- */

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_INVALID_PARAMETER 6
#define FT_OPEN_BY_SERIAL_NUMBER 1
#define FT_BITMODE_CBUS_BITBANG 0x20

/* The chip's CBUS byte: directions in the upper nibble (1 = output), output values in the lower. */
static unsigned char cbus;

/* Pin levels: an output pin has its output value; an input pin, with nothing driving it, reads low. */
static unsigned char levels(void) { return (unsigned char)((cbus >> 4) & cbus & 0x0F); }

int FT_OpenEx(const char *serial, uint32_t flags, HANDLE *handle)
{
    if (flags != FT_OPEN_BY_SERIAL_NUMBER || strcmp(serial, FTDI_SERIAL) != 0) return FT_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    *handle = new_object(FTDI_HANDLE);
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

int FT_Close(HANDLE handle)
{
    return close_object(handle, FTDI_HANDLE) ? FT_OK : FT_INVALID_HANDLE;
}

int FT_SetBitMode(HANDLE handle, unsigned char mask, unsigned char mode)
{
    pthread_mutex_lock(&lock);
    object *o = get(handle, FTDI_HANDLE);
    int status = o == NULL ? FT_INVALID_HANDLE : mode != FT_BITMODE_CBUS_BITBANG ? FT_INVALID_PARAMETER : FT_OK;
    if (status == FT_OK) {
        unsigned char before = levels();
        cbus = mask;
        /* A changed pin level sets the notification event of every open handle. */
        for (int i = 0; before != levels() && i < object_count; i++) {
            if (objects[i]->kind == FTDI_HANDLE && !objects[i]->closed && objects[i]->ftdi_event) {
                object *event = get(objects[i]->ftdi_event, EVENT);
                if (event) event->signaled = 1;
            }
        }
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return status;
}

int FT_GetBitMode(HANDLE handle, unsigned char *mode)
{
    pthread_mutex_lock(&lock);
    object *o = get(handle, FTDI_HANDLE);
    if (o != NULL) *mode = levels();
    pthread_mutex_unlock(&lock);
    return o != NULL ? FT_OK : FT_INVALID_HANDLE;
}

int FT_SetEventNotification(HANDLE handle, uint32_t mask, HANDLE event)
{
    (void)mask;
    pthread_mutex_lock(&lock);
    object *o = get(handle, FTDI_HANDLE);
    if (o != NULL) o->ftdi_event = event;
    pthread_mutex_unlock(&lock);
    return o != NULL ? FT_OK : FT_INVALID_HANDLE;
}

/* ---- Board driver (Dll): device notifications and USB devices ------------------------------ */

/* The debounced request: here the same as the plain one, as nothing attaches or detaches. */
HANDLE OssDeviceNotificationsRequest(const GUID *cls, HANDLE queue, BOOL all_devices, int attach_debounce, int detach_debounce)
{
    (void)attach_debounce;
    (void)detach_debounce;
    return RequestDeviceNotifications(cls, queue, all_devices);
}

BOOL OssDeviceNotificationsStop(HANDLE handle)
{
    return StopDeviceNotifications(handle);
}

/* Vendor id, product id and serial number of an attached device, by its name. */
BOOL OssUsbGetDeviceInfo(const WCHAR *device_name, int *vid, int *pid, WCHAR *serial, int *serial_length)
{
    char name[64];
    narrow(device_name, name, sizeof name);
    for (int i = 0; i < COUNT(Devices); i++) {
        if (strcmp(name, Devices[i].name) == 0) {
            int length = (int)strlen(Devices[i].serial) + 1;
            if (*serial_length < length) {
                *serial_length = length;
                return FAIL(ERROR_INSUFFICIENT_BUFFER);
            }
            for (int c = 0; c < length; c++) serial[c] = (WCHAR)Devices[i].serial[c];
            *vid = Devices[i].vid;
            *pid = Devices[i].pid;
            *serial_length = length;
            errno = 0;
            return TRUE;
        }
    }
    return FAIL(ERROR_FILE_NOT_FOUND);
}

/* ---- Board driver (Dll): backlight, status light, power, control --------------------------- */

static BOOL put_text(const char *text, WCHAR *out, int *length)
{
    int needed = (int)strlen(text) + 1;
    if (out == NULL || *length < needed) {
        *length = needed;
        return FAIL(ERROR_INSUFFICIENT_BUFFER);
    }
    for (int c = 0; c < needed; c++) out[c] = (WCHAR)text[c];
    *length = needed;
    return SUCCEED();
}

static BOOL version(const int *parts, int *major, int *minor, int *revision, int *build)
{
    *major = parts[0];
    *minor = parts[1];
    *revision = parts[2];
    if (build) *build = parts[3];
    return SUCCEED();
}

BOOL OssBacklightEnabled(BOOL *enabled) { *enabled = backlight.enabled; return SUCCEED(); }
BOOL OssBacklightEnable(void) { backlight.enabled = 1; return SUCCEED(); }
BOOL OssBacklightDisable(void) { backlight.enabled = 0; return SUCCEED(); }

BOOL OssBacklightInfo(BOOL *enabled, BOOL *brightness_supported, int *min, int *max)
{
    *enabled = backlight.enabled;
    *brightness_supported = backlight.brightness_supported;
    *min = backlight.min;
    *max = backlight.max;
    return SUCCEED();
}

BOOL OssBacklightBrightnessGet(int *brightness) { *brightness = backlight.brightness; return SUCCEED(); }
BOOL OssBacklightBrightnessTarget(int *target) { *target = backlight.brightness; return SUCCEED(); }

BOOL OssBacklightBrightnessSet(int brightness)
{
    if (brightness < backlight.min || brightness > backlight.max) return FAIL(ERROR_INVALID_PARAMETER);
    backlight.brightness = brightness;
    return SUCCEED();
}

BOOL OssBacklightConfigGet(int *speed, int *resolution) { *speed = backlight.speed; *resolution = backlight.resolution; return SUCCEED(); }
BOOL OssBacklightConfigSet(int speed, int resolution) { backlight.speed = speed; backlight.resolution = resolution; return SUCCEED(); }

BOOL OssStatusLightInfo(BOOL *brightness_supported, BOOL *colors_supported, int *min, int *max)
{
    *brightness_supported = status_light.brightness_supported;
    *colors_supported = status_light.colors_supported;
    *min = status_light.min;
    *max = status_light.max;
    return SUCCEED();
}

BOOL OssStatusLightBrightnessGet(int *brightness) { *brightness = status_light.brightness; return SUCCEED(); }

BOOL OssStatusLightBrightnessSet(int brightness)
{
    if (brightness < status_light.min || brightness > status_light.max) return FAIL(ERROR_INVALID_PARAMETER);
    status_light.brightness = brightness;
    return SUCCEED();
}

BOOL OssStatusLightColorGet(int *red, int *green, int *blue)
{
    *red = status_light.red;
    *green = status_light.green;
    *blue = status_light.blue;
    return SUCCEED();
}

BOOL OssStatusLightColorSet(int red, int green, int blue)
{
    status_light.red = red;
    status_light.green = green;
    status_light.blue = blue;
    return SUCCEED();
}

BOOL OssStatusLightConfigGet(int *speed, int *resolution) { *speed = status_light.speed; *resolution = status_light.resolution; return SUCCEED(); }
BOOL OssStatusLightConfigSet(int speed, int resolution) { status_light.speed = speed; status_light.resolution = resolution; return SUCCEED(); }

BOOL OssPowerAudioEnabled(BOOL *enabled) { *enabled = audio_enabled; return SUCCEED(); }
BOOL OssPowerAudioEnable(void) { audio_enabled = 1; return SUCCEED(); }
BOOL OssPowerAudioDisable(void) { audio_enabled = 0; return SUCCEED(); }

BOOL OssControlReboot(int delay) { action("OssControlReboot %d", delay); return SUCCEED(); }
BOOL OssControlFactoryReset(int type, int delay) { action("OssControlFactoryReset %d %d", type, delay); return SUCCEED(); }

/* ---- Board driver (Dll): GPIO ------------------------------------------------------------ */

static int find_pin(int id)
{
    for (int i = 0; i < COUNT(Pins); i++) {
        if (Pins[i].id == id) return i;
    }
    return -1;
}

#define PIN(id) int pin = find_pin(id); if (pin < 0) return FAIL(ERROR_INVALID_PARAMETER)

BOOL OssGpioInfo(int id, int *type, WCHAR *device_name, int *device_name_length, WCHAR *gpio_name, int *gpio_name_length)
{
    PIN(id);
    *type = Pins[pin].type;
    if (!put_text(GPIO_DEVICE, device_name, device_name_length)) return FALSE;
    return put_text(Pins[pin].name, gpio_name, gpio_name_length);
}

BOOL OssGpioGet(int id, int *value)
{
    PIN(id);
    pthread_mutex_lock(&lock);
    *value = Pins[pin].value;
    pthread_mutex_unlock(&lock);
    return SUCCEED();
}

/* Stores the value; a change from low to high is a rising edge, from high to low a falling edge,
   and wakes the threads waiting for one. */
BOOL OssGpioSet(int id, int value)
{
    PIN(id);
    pthread_mutex_lock(&lock);
    int old = Pins[pin].value;
    Pins[pin].value = value;
    if ((old == 0) != (value == 0)) {
        Pins[pin].last_edge = value ? 1 : 2;
        Pins[pin].edges++;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return SUCCEED();
}

BOOL OssGpioGetTarget(int id, int *target) { return OssGpioGet(id, target); }

BOOL OssGpioPwmConfigGet(int id, int *speed, int *resolution) { PIN(id); *speed = Pins[pin].speed; *resolution = Pins[pin].resolution; return SUCCEED(); }
BOOL OssGpioPwmConfigSet(int id, int speed, int resolution) { PIN(id); Pins[pin].speed = speed; Pins[pin].resolution = resolution; return SUCCEED(); }
BOOL OssGpioPwmInfo(int id, int *min, int *max) { PIN(id); *min = Pins[pin].min; *max = Pins[pin].max; return SUCCEED(); }
BOOL OssGpioResetConfigGet(int id, int *time) { PIN(id); *time = Pins[pin].reset_time; return SUCCEED(); }
BOOL OssGpioResetConfigSet(int id, int time) { PIN(id); Pins[pin].reset_time = time; return SUCCEED(); }
BOOL OssGpioGetInputMask(int id, int *mask) { PIN(id); *mask = Pins[pin].mask; return SUCCEED(); }

BOOL OssGpioSetInputMask(int id, int mask)
{
    PIN(id);
    pthread_mutex_lock(&lock);
    Pins[pin].mask = mask;
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    return SUCCEED();
}

BOOL OssGpioReset(int id) { PIN(id); action("OssGpioReset %d", id); return SUCCEED(); }

/* Only a bidirectional pin changes direction: InOut (3) is an input, OutIn (4) an output. */
static BOOL direction(int id, int type)
{
    PIN(id);
    if (Pins[pin].type != 3 && Pins[pin].type != 4) return FAIL(ERROR_NOT_SUPPORTED);
    Pins[pin].type = type;
    return SUCCEED();
}

BOOL OssGpioToOutput(int id) { return direction(id, 4); }
BOOL OssGpioToInput(int id) { return direction(id, 3); }

/* Blocks until a write gives an edge that the input mask asks for (1 rising, 2 falling, 3 both);
   gives 0 (None) when the mask is or becomes None. */
BOOL OssGpioWaitInputEvent(int id, int *event)
{
    PIN(id);
    pthread_mutex_lock(&lock);
    int edges = Pins[pin].edges;
    *event = 0;
    while (Pins[pin].mask != 0) {
        if (Pins[pin].edges != edges && (Pins[pin].mask & Pins[pin].last_edge)) {
            *event = Pins[pin].last_edge;
            break;
        }
        edges = Pins[pin].edges;
        pthread_cond_wait(&changed, &lock);
    }
    pthread_mutex_unlock(&lock);
    return SUCCEED();
}

/* ---- Board driver (Dll): device info, image installer, splash screen --------------------- */

BOOL OssInfoGetRomVersion(int *a, int *b, int *c, int *d) { return version(RomVersion, a, b, c, d); }
BOOL OssInfoGetOSImageVersion(int *a, int *b, int *c, int *d) { return version(OSImageVersion, a, b, c, d); }
BOOL OssInfoGetXldrVersion(int *a, int *b, int *c, int *d) { return version(XldrVersion, a, b, c, d); }
BOOL OssInfoGetEBootVersion(int *a, int *b, int *c, int *d) { return version(EBootVersion, a, b, c, d); }
BOOL OssInfoGetBspVersion(int *a, int *b, int *c, int *d) { return version(BspVersion, a, b, c, d); }
BOOL OssInfoGetOSVersion(int *a, int *b, int *c) { return version(OSVersion, a, b, c, NULL); }
BOOL OssInfoGetPlatformName(WCHAR *name, int *length) { return put_text(PLATFORM_NAME, name, length); }

static BOOL install(const char *what, const WCHAR *path)
{
    char file[1024];
    narrow(path, file, sizeof file);
    action("%s %s", what, file);
    return SUCCEED();
}

BOOL OssUpdateOperatingSystem(const WCHAR *path) { return install("OssUpdateOperatingSystem", path); }
BOOL OssUpdateBootLoader(const WCHAR *path) { return install("OssUpdateBootLoader", path); }
BOOL OssUpdateBootSplashScreen(const WCHAR *path) { return install("OssUpdateBootSplashScreen", path); }

/* Writes the boot loader configuration to the file. */
BOOL OssReadBootLoaderConfig(const WCHAR *path)
{
    char file[1024];
    narrow(path, file, sizeof file);
    FILE *out = fopen(file, "w");
    if (out == NULL) return FAIL(ERROR_FILE_NOT_FOUND);
    fprintf(out, "imagediskpartitionoffset=%d\n", boot_loader_image_disk_partition_offset);
    fclose(out);
    return SUCCEED();
}

/* Reads the boot loader configuration from the file. */
BOOL OssWriteBootLoaderConfig(const WCHAR *path)
{
    char file[1024];
    int offset;
    narrow(path, file, sizeof file);
    FILE *in = fopen(file, "r");
    if (in == NULL) return FAIL(ERROR_FILE_NOT_FOUND);
    int found = fscanf(in, " imagediskpartitionoffset = %d", &offset) == 1;
    fclose(in);
    if (!found) return FAIL(ERROR_INVALID_DATA);
    boot_loader_image_disk_partition_offset = offset;
    return SUCCEED();
}

BOOL ShellIsSplashScreenVisible(void) { return splash_visible; }
BOOL ShellShowSplashScreen(void) { splash_visible = 1; return SUCCEED(); }
BOOL ShellHideSplashScreen(void) { splash_visible = 0; return SUCCEED(); }

/* Text and clearing need the splash screen shown. */
BOOL ShellWriteSplashScreenText(int location, const WCHAR *text, BOOL bold)
{
    char line[256];
    if (!splash_visible) return FAIL(ERROR_INVALID_HANDLE);
    narrow(text, line, sizeof line);
    action("ShellWriteSplashScreenText %d %d %s", location, bold, line);
    return SUCCEED();
}

BOOL ShellClearSplashScreen(void)
{
    if (!splash_visible) return FAIL(ERROR_INVALID_HANDLE);
    action("ShellClearSplashScreen");
    return SUCCEED();
}

/* ---- Board driver (Dll): touch panel ----------------------------------------------------- */

BOOL OssTouchDriverVersion(int *a, int *b, int *c, int *d) { return version(TouchVersions[0], a, b, c, d); }
BOOL OssTouchConfigurationVersion(int *a, int *b, int *c, int *d) { return version(TouchVersions[1], a, b, c, d); }
BOOL OssTouchFirmwareVersion(int *a, int *b, int *c, int *d) { return version(TouchVersions[2], a, b, c, d); }
BOOL OssTouchBootloaderVersion(int *a, int *b, int *c, int *d) { return version(TouchVersions[3], a, b, c, d); }
BOOL OssTouchHardwareVersion(int *a, int *b, int *c, int *d) { return version(TouchVersions[4], a, b, c, d); }

BOOL OssTouchFirmwareInfo(WCHAR *name, int *length, int *vendor_id, int *product_id)
{
    *vendor_id = TOUCH_VENDOR_ID;
    *product_id = TOUCH_PRODUCT_ID;
    return put_text(TOUCH_NAME, name, length);
}

BOOL OssTouchEnable(void) { action("OssTouchEnable"); return SUCCEED(); }
BOOL OssTouchDisable(void) { action("OssTouchDisable"); return SUCCEED(); }
BOOL OssTouchCalibrate(void) { action("OssTouchCalibrate"); return SUCCEED(); }

BOOL OssTouchFirmwareUpdate(const WCHAR *path)
{
    char file[1024];
    narrow(path, file, sizeof file);
    FILE *in = fopen(file, "rb");
    if (in == NULL) return FAIL(ERROR_FILE_NOT_FOUND);
    fclose(in);
    action("OssTouchFirmwareUpdate %s", file);
    return SUCCEED();
}

static BOOL hard_keys(const char *name, int id)
{
    if (id < 0 || id > HARD_KEYS) return FAIL(ERROR_INVALID_PARAMETER);
    if (id == 0) action("%s", name); else action("%s %d", name, id);
    return SUCCEED();
}

BOOL OssTouchHardkeyEnableAll(void) { return hard_keys("OssTouchHardkeyEnableAll", 0); }
BOOL OssTouchHardkeyDisableAll(void) { return hard_keys("OssTouchHardkeyDisableAll", 0); }
BOOL OssTouchHardkeyEnable(int id) { return id == 0 ? FAIL(ERROR_INVALID_PARAMETER) : hard_keys("OssTouchHardkeyEnable", id); }
BOOL OssTouchHardkeyDisable(int id) { return id == 0 ? FAIL(ERROR_INVALID_PARAMETER) : hard_keys("OssTouchHardkeyDisable", id); }

/* ---- Board driver (Dll): USB function keyboard -------------------------------------------- */

BOOL OssUsbFnKeyboardIsConnected(BOOL *connected) { *connected = keyboard_connected; return SUCCEED(); }

BOOL OssUsbFnGetAvailableInputLocales(int *locales, int *count)
{
    if (*count < COUNT(KeyboardLocales)) {
        *count = COUNT(KeyboardLocales);
        return FAIL(ERROR_INSUFFICIENT_BUFFER);
    }
    memcpy(locales, KeyboardLocales, sizeof KeyboardLocales);
    *count = COUNT(KeyboardLocales);
    return SUCCEED();
}

/* Types the NUL-terminated string on the host; control characters are shown as \xNN. */
static BOOL type_string(const char *what, const unsigned char *text, int length, int locale)
{
    char shown[1024] = "";
    int known = 0;
    for (int i = 0; i < COUNT(KeyboardLocales); i++) known |= KeyboardLocales[i] == locale;
    if (!known) return FAIL(ERROR_INVALID_PARAMETER);
    if (!keyboard_connected) return FAIL(ERROR_NOT_SUPPORTED);
    for (int i = 0; i < length && text[i] && strlen(shown) + 5 < sizeof shown; i++) {
        size_t end = strlen(shown);
        snprintf(shown + end, sizeof shown - end, text[i] < 0x20 ? "\\x%02x" : "%c", text[i]);
    }
    action("%s %d %s", what, locale, shown);
    return SUCCEED();
}

BOOL OssUsbFnSendAlphanumericString(const unsigned char *text, int length, int locale) { return type_string("OssUsbFnSendAlphanumericString", text, length, locale); }
BOOL OssUsbFnSendNumericString(const unsigned char *text, int length, int locale) { return type_string("OssUsbFnSendNumericString", text, length, locale); }

/* ---- Board driver (Dll): crypto engine ----------------------------------------------------- */

static HANDLE open_session;

/* The keyed checksum that stands for a signature: FNV-1a over the file, keyed with the secret. */
static int checksum(const char *file, uint64_t secret, uint64_t *sum)
{
    FILE *in = fopen(file, "rb");
    if (in == NULL) return 0;
    uint64_t h = 0xcbf29ce484222325ull ^ secret;
    for (int c; (c = fgetc(in)) != EOF; ) {
        h = (h ^ (unsigned char)c) * 0x100000001b3ull;
    }
    fclose(in);
    *sum = h;
    return 1;
}

static HANDLE new_key(int type, uint64_t secret)
{
    pthread_mutex_lock(&lock);
    HANDLE handle = new_object(KEY);
    object *key = get(handle, KEY);
    key->key_type = type;
    key->secret = secret;
    pthread_mutex_unlock(&lock);
    return handle;
}

/* The open session or key of a handle, or NULL (errno set). */
static object *open_of(HANDLE handle, enum kind kind)
{
    pthread_mutex_lock(&lock);
    object *o = get(handle, kind);
    pthread_mutex_unlock(&lock);
    if (o == NULL) errno = ERROR_INVALID_HANDLE;
    return o;
}
#define session_of(handle) open_of(handle, SESSION)
#define key_of(handle) open_of(handle, KEY)

/* One session at a time: a second open fails until the first is closed. */
HANDLE OssCryptOpenSession(void)
{
    pthread_mutex_lock(&lock);
    HANDLE handle = get(open_session, SESSION) == NULL ? (open_session = new_object(SESSION)) : INVALID_HANDLE_VALUE;
    pthread_mutex_unlock(&lock);
    errno = handle == INVALID_HANDLE_VALUE ? ERROR_BUSY : 0;
    return handle;
}

BOOL OssCryptCloseSession(HANDLE session) { return close_object(session, SESSION) ? TRUE : FAIL(ERROR_INVALID_HANDLE); }

BOOL OssCryptAnalyzeSecurityStatus(int *status) { *status = SecurityStatus; return SUCCEED(); }

/* Reads a key container: 1 when it is one, with its type and secret. */
static int read_container(const WCHAR *path, int *type, uint64_t *secret)
{
    char file[1024];
    unsigned long long value;
    narrow(path, file, sizeof file);
    FILE *in = fopen(file, "r");
    if (in == NULL) return 0;
    int found = fscanf(in, "SPECTRA-KEY %d %llx", type, &value) == 2;
    fclose(in);
    *secret = value;
    return found;
}

BOOL OssCryptVerifyKeyContainer(const WCHAR *path, int type, int *format_status)
{
    char file[1024];
    int found_type;
    uint64_t secret;
    narrow(path, file, sizeof file);
    FILE *in = fopen(file, "r");
    if (in == NULL) return FAIL(ERROR_FILE_NOT_FOUND);
    fclose(in);
    *format_status = read_container(path, &found_type, &secret) && found_type == type ? 0 : 1;
    return SUCCEED();
}

BOOL OssCryptAssignDefaultPublicKey(HANDLE session)
{
    object *s = session_of(session);
    if (s == NULL) return FALSE;
    s->has_public_key = 1;
    s->secret = DefaultPublicKey;
    return SUCCEED();
}

BOOL OssCryptAssignPublicKey(HANDLE session, HANDLE key)
{
    object *s = session_of(session), *k = key_of(key);
    if (s == NULL || k == NULL) return FALSE;
    if (k->key_type != 0) return FAIL(ERROR_INVALID_PARAMETER);
    s->has_public_key = 1;
    s->secret = k->secret;
    return SUCCEED();
}

BOOL OssCryptCreateKeyPair(HANDLE session, HANDLE *public_key, HANDLE *private_key)
{
    if (session_of(session) == NULL) return FALSE;
    uint64_t secret;
    FILE *random = fopen("/dev/urandom", "rb");
    int filled = random != NULL && fread(&secret, sizeof secret, 1, random) == 1;
    if (random != NULL) fclose(random);
    if (!filled) return FAIL(ERROR_FILE_NOT_FOUND);
    *public_key = new_key(0, secret);
    *private_key = new_key(1, secret);
    return SUCCEED();
}

HANDLE OssCryptImportKey(HANDLE session, const WCHAR *path)
{
    int type;
    uint64_t secret;
    if (session_of(session) == NULL) return NULL;
    if (!read_container(path, &type, &secret)) {
        errno = ERROR_INVALID_DATA;
        return NULL;
    }
    errno = 0;
    return new_key(type, secret);
}

BOOL OssCryptExportKey(HANDLE session, HANDLE key, const WCHAR *path)
{
    char file[1024];
    object *k = key_of(key);
    if (session_of(session) == NULL || k == NULL) return FALSE;
    narrow(path, file, sizeof file);
    FILE *out = fopen(file, "w");
    if (out == NULL) return FAIL(ERROR_FILE_NOT_FOUND);
    fprintf(out, "SPECTRA-KEY %d %016llx\n", k->key_type, (unsigned long long)k->secret);
    fclose(out);
    return SUCCEED();
}

/* Signs a file with a private key into the signature file. */
BOOL OssCryptWriteSignature(HANDLE session, HANDLE key, const WCHAR *data_path, const WCHAR *signature_path)
{
    char data[1024], signature[1024];
    uint64_t sum;
    object *k = key_of(key);
    if (session_of(session) == NULL || k == NULL) return FALSE;
    if (k->key_type != 1) return FAIL(ERROR_INVALID_PARAMETER);
    narrow(data_path, data, sizeof data);
    narrow(signature_path, signature, sizeof signature);
    if (!checksum(data, k->secret, &sum)) return FAIL(ERROR_FILE_NOT_FOUND);
    FILE *out = fopen(signature, "w");
    if (out == NULL) return FAIL(ERROR_FILE_NOT_FOUND);
    fprintf(out, "SPECTRA-SIG %016llx\n", (unsigned long long)sum);
    fclose(out);
    return SUCCEED();
}

/* Checks a file against its signature "<file>.sig" with the session's public key:
   0 Success, 1 FailedInvalid, 2 FailedMissing. */
BOOL OssCryptVerifySignature(HANDLE session, const WCHAR *path, int *result)
{
    char data[1024], signature[1100];
    unsigned long long expected;
    uint64_t sum;
    object *s = session_of(session);
    if (s == NULL) return FALSE;
    if (!s->has_public_key) return FAIL(ERROR_INVALID_PARAMETER);
    narrow(path, data, sizeof data);
    snprintf(signature, sizeof signature, "%s.sig", data);
    FILE *in = fopen(signature, "r");
    if (in == NULL) {
        *result = 2;
        return SUCCEED();
    }
    int found = fscanf(in, "SPECTRA-SIG %llx", &expected) == 1;
    fclose(in);
    if (!checksum(data, s->secret, &sum)) return FAIL(ERROR_FILE_NOT_FOUND);
    *result = found && sum == expected ? 0 : 1;
    return SUCCEED();
}
