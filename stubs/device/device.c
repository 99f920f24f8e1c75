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
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_ALREADY_EXISTS 183
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_TIMEOUT 1460

#define FAIL(code) (errno = (code), FALSE)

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

enum kind { EVENT = 1, MUTEX, QUEUE, NOTIFICATION, NDISUIO, FTDI_HANDLE };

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
            if (o == NULL || o->kind == NOTIFICATION || o->kind == NDISUIO || o->kind == FTDI_HANDLE) {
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

BOOL CloseHandle(HANDLE handle)
{
    pthread_mutex_lock(&lock);
    object *o = get(handle, 0);
    if (o != NULL) {
        o->closed = 1;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return o != NULL ? TRUE : FAIL(ERROR_INVALID_HANDLE);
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
    pthread_mutex_lock(&lock);
    object *o = get(handle, NOTIFICATION);
    if (o != NULL) o->closed = 1;
    pthread_mutex_unlock(&lock);
    return o != NULL ? TRUE : FAIL(ERROR_INVALID_HANDLE);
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
    fprintf(stderr, "device: RegFlushKey %s\n", Roots[key - 0x80000000u]);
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
    pthread_mutex_lock(&lock);
    object *o = get(handle, FTDI_HANDLE);
    if (o != NULL) o->closed = 1;
    pthread_mutex_unlock(&lock);
    return o != NULL ? FT_OK : FT_INVALID_HANDLE;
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
