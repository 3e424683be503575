/*
 * Plain stand-in for the camera's network SDK (NetClient.dll; built here as libNetClient.so).
 * It has exactly the entry points ShortCam II calls, with the signatures NetClientSdkDll.cs
 * declares, and simulates one camera at pcb_camera_ip() (see pcbcamera.h):
 *  - VSNET_ClientStart opens a stream (channel 0 visible, channel 1 IR). Its own thread reports
 *    "connected" through the channel's message callback (wParam 1, lParam 0), then sends I420
 *    frames of a synthetic scene through the show callback and, on the IR channel, the matching
 *    640x480 temperature matrix (degrees C) through the temperature callback, ten times a second.
 *    The scene: a warm gradient, a hot spot (about 85 C) circling the centre, a cold spot (about
 *    10 C) lower left; the visible image is a grey scene with the outline of a board.
 *  - Palette, span, view mode, fusion strength and offsets change the frames as a camera would;
 *    the command channel (VSNET_ClientMessageOpen/Opt/Close) keeps gain mode, FFC and LED and
 *    gives the WHOLEPARAM block.
 *  - VSNET_ClientCapture writes a radiometric photo (format in pcbcamera.h);
 *    VSNET_ClientRecordBegin/End write the frames to a file: "PCBREC01", uint32 width, height,
 *    frame rate, frame count, then the I420 frames.
 *  - VSNET_ClientUpdateStart sends a firmware file's progress through the callback given to
 *    VSNET_ClientStartup (wParam 2, lParam percent), then restarts the camera: every stream
 *    reports lParam 1 and the camera refuses connections for two seconds.
 */
#include "pcbcamera.h"
#include <pthread.h>
#include <time.h>
#include <unistd.h>

typedef void (*message_cb)(int handle, int wparam, int lparam, void *context);
typedef void (*show_cb)(unsigned char *y, unsigned char *u, unsigned char *v, int stridey, int strideuv,
                        int width, int height, void *context);
typedef void (*temp_cb)(float *temperature, unsigned int width, unsigned int height, void *context);
typedef void (*jpeg_cb)(int handle, int ch, void *buffer, int size, void *userdata);

typedef struct
{
    const char *m_sername, *m_username, *m_password;
    int m_buffnum, m_tranType;
    unsigned char m_ch;
    int m_nChmsgid;
    unsigned short m_playstart;
    const char *url;
    unsigned int nColorKey;
    void *m_hVideohWnd, *m_hChMsgWnd, *context;
    message_cb messagecallback;
} CHANNEL_CLIENTINFO;

typedef struct { int bAuto; float fTempMax, fTempMin; } DEV_TEMP_SPAN;
typedef struct { int m_gaintype, m_gainmode; } VSNETGAINMODE;
typedef struct { char m_servername[32]; unsigned char m_phyAddr[6]; char m_version[4][50]; } WHOLEPARAM;

enum { PALETTE_WHITEHOT, PALETTE_FUSION, PALETTE_RAINBOW };
enum { VIEW_FUSION, VIEW_VIS };

#define W PCB_IR_WIDTH
#define H PCB_IR_HEIGHT
#define MAX_STREAMS 32
#define MAX_CHANNELS 64

typedef struct
{
    int handle, ch, fused;
    message_cb msg;
    void *msg_ctx;
    show_cb show;
    void *show_ctx;
    temp_cb temp;
    void *temp_ctx;
    volatile int running;
    pthread_t thread;
    FILE *record;
    uint32_t record_frames;
    float temps[W * H];
    unsigned char y[W * H], u[W * H / 4], v[W * H / 4], bgr[W * H * 3];
} stream;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static stream *streams[MAX_STREAMS];
static int channels[MAX_CHANNELS]; /* open command-channel and jpeg handles */
static int next_handle = 100;
static message_cb startup_cb;
static void *startup_ctx;
static double down_until;

static struct
{
    int palette, view, image_show, strength, xoff, yoff, effect, led, ffc_count;
    DEV_TEMP_SPAN span;
    VSNETGAINMODE gain;
    WHOLEPARAM whole;
} dev;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static void defaults(void)
{
    memset(&dev, 0, sizeof dev);
    dev.palette = PALETTE_WHITEHOT;
    dev.view = VIEW_FUSION;
    dev.strength = 50;
    dev.span.bAuto = 1;
    dev.gain.m_gainmode = 1;
    strcpy(dev.whole.m_servername, PCB_CAMERA_NAME);
    memcpy(dev.whole.m_phyAddr, PCB_CAMERA_MAC, 6);
    strcpy(dev.whole.m_version[0], "BSP_1.0.0");
    strcpy(dev.whole.m_version[1], "PCB_1.2.37");
    strcpy(dev.whole.m_version[2], "2024-3-1 10:00:00");
    strcpy(dev.whole.m_version[3], "2024-3-1 10:00:00");
}

static int camera_up(void)
{
    if (!dev.whole.m_servername[0])
        defaults();
    return now() >= down_until;
}

/* Whether the camera answers this address and login. */
static int answers(const char *url, const char *user, const char *pass)
{
    return camera_up() && url && strcmp(url, pcb_camera_ip()) == 0
        && (!user || strcmp(user, PCB_CAMERA_USER) == 0) && (!pass || strcmp(pass, PCB_CAMERA_PASS) == 0);
}

static stream *find(int handle)
{
    for (int i = 0; i < MAX_STREAMS; i++)
        if (streams[i] && streams[i]->handle == handle)
            return streams[i];
    return NULL;
}

static int open_channel(void)
{
    for (int i = 0; i < MAX_CHANNELS; i++)
        if (!channels[i])
            return channels[i] = next_handle++;
    return -1;
}

static int close_channel(int handle)
{
    for (int i = 0; i < MAX_CHANNELS; i++)
        if (handle > 0 && channels[i] == handle)
        {
            channels[i] = 0;
            return 1;
        }
    return 0;
}

/* Restart: streams report the loss, command channels close, connections wait two seconds. */
static void restart(void)
{
    down_until = now() + 2.0;
    memset(channels, 0, sizeof channels);
}

/* The temperature scene at time t (seconds). */
static void scene(double t, float *temps)
{
    double a = t * 0.5, hx = W / 2 + 150 * cos(a), hy = H / 2 + 100 * sin(a), cx = 100, cy = 380;
    for (int y = 0; y < H; y++)
        for (int x = 0; x < W; x++)
        {
            double dh = (x - hx) * (x - hx) + (y - hy) * (y - hy), dc = (x - cx) * (x - cx) + (y - cy) * (y - cy);
            double v = 22.0 + 6.0 * y / H;
            if (dh < 10000)
                v += 63.0 * exp(-dh / 1250.0);
            if (dc < 6400)
                v -= 17.0 * exp(-dc / 800.0);
            temps[y * W + x] = (float)v;
        }
}

/* Whether (x, y) lies on the outline of the board in the visible image. */
static int edge(int x, int y)
{
    int l = 160 + dev.xoff, r = 480 + dev.xoff, t = 120 + dev.yoff, b = 360 + dev.yoff;
    return ((x == l || x == r) && y >= t && y <= b) || ((y == t || y == b) && x >= l && x <= r);
}

/* Renders the stream's frame (I420 and BGR24) from its temperatures and the device settings. */
static void render(stream *s)
{
    float lo = s->temps[0], hi = s->temps[0];
    for (int i = 1; i < W * H; i++)
    {
        if (s->temps[i] < lo) lo = s->temps[i];
        if (s->temps[i] > hi) hi = s->temps[i];
    }
    if (!dev.span.bAuto && dev.span.fTempMax > dev.span.fTempMin)
    {
        lo = dev.span.fTempMin;
        hi = dev.span.fTempMax;
    }
    int visible = s->ch == 0 || dev.view == VIEW_VIS;
    for (int y = 0; y < H; y++)
        for (int x = 0; x < W; x++)
        {
            int i = y * W + x, r, g, b, yy;
            if (visible)
                r = g = b = edge(x, y) ? 230 : 90;
            else
            {
                double n = (s->temps[i] - lo) / (hi - lo);
                pcb_palette(dev.palette == PALETTE_WHITEHOT ? PCB_PAL_WHITEHOT : dev.palette == PALETTE_FUSION ? PCB_PAL_IRON : PCB_PAL_RAINBOW, (int)(255 * (n < 0 ? 0 : n > 1 ? 1 : n)), &r, &g, &b);
            }
            yy = (77 * r + 150 * g + 29 * b) >> 8;
            if (!visible && s->fused && edge(x, y))
                yy += (255 - yy) * dev.strength / 100;
            s->y[i] = (unsigned char)yy;
            if (!(x & 1) && !(y & 1))
            {
                s->u[(y / 2) * (W / 2) + x / 2] = (unsigned char)(128 + ((-43 * r - 85 * g + 128 * b) >> 8));
                s->v[(y / 2) * (W / 2) + x / 2] = (unsigned char)(128 + ((128 * r - 107 * g - 21 * b) >> 8));
            }
            s->bgr[i * 3] = (unsigned char)b;
            s->bgr[i * 3 + 1] = (unsigned char)g;
            s->bgr[i * 3 + 2] = (unsigned char)r;
        }
}

static void *stream_thread(void *arg)
{
    stream *s = arg;
    double start = now();
    int connected = 0;
    while (s->running)
    {
        if (!connected)
        {
            if (!camera_up())
                break;
            connected = 1;
            if (s->msg)
                s->msg(s->handle, 1, 0, s->msg_ctx);
        }
        pthread_mutex_lock(&lock);
        if (!camera_up())
        {
            pthread_mutex_unlock(&lock);
            if (s->msg)
                s->msg(s->handle, 1, 1, s->msg_ctx);
            break;
        }
        if (s->ch == 1)
            scene(now() - start, s->temps);
        render(s);
        if (s->record)
        {
            fwrite(s->y, 1, sizeof s->y, s->record);
            fwrite(s->u, 1, sizeof s->u, s->record);
            fwrite(s->v, 1, sizeof s->v, s->record);
            s->record_frames++;
        }
        show_cb show = s->show;
        temp_cb temp = s->temp;
        pthread_mutex_unlock(&lock);
        if (show)
            show(s->y, s->u, s->v, W, W / 2, W, H, s->show_ctx);
        if (temp && s->ch == 1)
            temp(s->temps, W, H, s->temp_ctx);
        usleep(100000);
    }
    return NULL;
}

static void end_record(stream *s)
{
    if (s->record)
    {
        fseek(s->record, 20, SEEK_SET);
        fwrite(&s->record_frames, 4, 1, s->record);
        fclose(s->record);
        s->record = NULL;
    }
}

int VSNET_ClientStartup(unsigned int message, void *hwnd, message_cb callback, void *context, void *key)
{
    startup_cb = callback;
    startup_ctx = context;
    return 1;
}

int VSNET_ClientWaitTime(int waitnum, int trynum)
{
    return 1;
}

int VSNET_ClientCleanup(void)
{
    return 1;
}

int VSNET_ClientStart(const char *url, CHANNEL_CLIENTINFO *info, short port, int streamtype)
{
    pthread_mutex_lock(&lock);
    int slot = -1;
    for (int i = 0; i < MAX_STREAMS && slot < 0; i++)
        if (!streams[i])
            slot = i;
    if (slot < 0 || !answers(url, info->m_username, info->m_password))
    {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    stream *s = calloc(1, sizeof *s);
    s->handle = next_handle++;
    s->ch = info->m_ch;
    s->msg = info->messagecallback;
    s->msg_ctx = info->context;
    s->running = 1;
    streams[slot] = s;
    pthread_create(&s->thread, NULL, stream_thread, s);
    pthread_mutex_unlock(&lock);
    return s->handle;
}

int VSNET_ClientStop(int handle)
{
    pthread_mutex_lock(&lock);
    stream *s = find(handle);
    for (int i = 0; i < MAX_STREAMS; i++)
        if (streams[i] == s)
            streams[i] = NULL;
    pthread_mutex_unlock(&lock);
    if (!s)
        return 0;
    s->running = 0;
    if (!pthread_equal(s->thread, pthread_self()))
        pthread_join(s->thread, NULL);
    else
        pthread_detach(s->thread);
    end_record(s);
    free(s);
    return 1;
}

/* Sets one value of a stream's camera; 0 when the handle is not an open stream. */
#define SETTER(body)                      \
    pthread_mutex_lock(&lock);            \
    stream *s = find(handle);             \
    if (s) { body; }                      \
    pthread_mutex_unlock(&lock);          \
    return s ? 1 : 0;

int VSNET_ClientSetDelayTime(int handle, int delaytime) { SETTER((void)delaytime) }
int VSNET_ClientShowcallback(int handle, show_cb callback, void *context) { SETTER(s->show = callback; s->show_ctx = context) }
int VSNET_ClientRegTempCallBack(int handle, temp_cb callback, void *context) { SETTER(s->temp = callback; s->temp_ctx = context) }
int VSNET_ClientFuseStart(int handle, int subhandle) { SETTER(s->fused = 1) }
int VSNET_ClientFuseStop(int handle) { SETTER(s->fused = 0) }
int VSNET_ClientSetImageShow(int handle, int show) { SETTER(dev.image_show = show) }
int VSNET_ClientSetFusionViewMode(int handle, int mode) { SETTER(dev.view = mode) }
int VSNET_ClientSetFusionStrength(int handle, unsigned char strength) { SETTER(dev.strength = strength > 100 ? 100 : strength) }
int VSNET_ClientSetFusionOffsetHorz(int handle, int offset) { SETTER(dev.xoff = offset) }
int VSNET_ClientSetFusionOffsetVert(int handle, int offset) { SETTER(dev.yoff = offset) }
int VSNET_ClientSetFusionEffect(int handle, int effect) { SETTER(dev.effect = effect) }
int VSNET_ClientSetPaletteMode(int handle, int mode) { SETTER(dev.palette = mode) }
int VSNET_ClientSetTempSpan(int handle, DEV_TEMP_SPAN *span) { SETTER(dev.span = *span) }

int VSNET_ClientCapture(int handle, int type, const char *filename)
{
    pthread_mutex_lock(&lock);
    stream *s = find(handle);
    FILE *f = s ? fopen(filename, "wb") : NULL;
    if (f)
    {
        uint16_t ir_dims[3] = { W, H, W }, ext_dims[3] = { W, H, W * 3 };
        uint16_t *raw = malloc((size_t)W * H * 2);
        unsigned char *vis = malloc(sizeof s->bgr), *bmp;
        uint32_t bmp_len;
        for (int i = 0; i < W * H; i++)
            raw[i] = (uint16_t)lrintf(pcb_apparent(s->temps[i], &PCB_DEFAULT_ENV) * 10 + 1000);
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
                memset(vis + (y * W + x) * 3, edge(x, y) ? 230 : 90, 3);
        bmp = pcb_bmp(vis, W, H, W * 3, &bmp_len);

        SDK_PALETTE palette = { (unsigned char)(dev.palette == PALETTE_WHITEHOT ? 0 : dev.palette == PALETTE_FUSION ? 2 : 3) };
        SDK_AGC agc = { dev.span.fTempMin + 273.15f, dev.span.fTempMax + 273.15f, dev.span.bAuto };
        SDK_FUSION fusion = { 0 };
        SDK_CALIB_INFO calib = { 0, 0, (float)dev.xoff, (float)dev.yoff };
        fusion.zoomFactor = 1;
        fusion.xpanVal = (int16_t)dev.xoff;
        fusion.ypanVal = (int16_t)dev.yoff;
        fusion.blend = dev.strength / 100.0f;
        fusion.bLevel = 50;
        fusion.colorMode = 0x18;

        pcb_photo_header(f, s->bgr, W, H, W * 3, 8);
        fwrite((uint32_t[]){ SDK_DATAID_IR_IMG, 6 + W * H * 2 }, 4, 2, f);
        fwrite(ir_dims, 2, 3, f);
        fwrite(raw, 2, (size_t)W * H, f);
        pcb_photo_block(f, SDK_DATAID_VIS_IMG, bmp, bmp_len);
        fwrite((uint32_t[]){ SDK_DATAID_EXT_IMG, 6 + sizeof s->bgr }, 4, 2, f);
        fwrite(ext_dims, 2, 3, f);
        fwrite(s->bgr, 1, sizeof s->bgr, f);
        pcb_photo_block(f, SDK_DATAID_ENV_INFO, &PCB_DEFAULT_ENV, sizeof PCB_DEFAULT_ENV);
        pcb_photo_block(f, SDK_DATAID_PALETTE, &palette, sizeof palette);
        pcb_photo_block(f, SDK_DATAID_AGC, &agc, sizeof agc);
        pcb_photo_block(f, SDK_DATAID_FUSION, &fusion, sizeof fusion);
        pcb_photo_block(f, SDK_DATAID_CALIB_INFO, &calib, sizeof calib);
        fclose(f);
        free(raw);
        free(vis);
        free(bmp);
    }
    pthread_mutex_unlock(&lock);
    return f ? 1 : 0;
}

int VSNET_ClientRecordBegin(int handle, const char *filename, int filetype, float framerate)
{
    pthread_mutex_lock(&lock);
    stream *s = find(handle);
    int ok = 0;
    if (s && !s->record && (s->record = fopen(filename, "wb")))
    {
        uint32_t head[4] = { W, H, (uint32_t)framerate, 0 };
        fwrite("PCBREC01", 1, 8, s->record);
        fwrite(head, 4, 4, s->record);
        s->record_frames = 0;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int VSNET_ClientRecordEnd(int handle)
{
    pthread_mutex_lock(&lock);
    stream *s = find(handle);
    int ok = s && s->record;
    if (ok)
        end_record(s);
    pthread_mutex_unlock(&lock);
    return ok;
}

int VSNET_ClientMessageOpen(const char *sername, const char *url, const char *user, const char *pass,
                            unsigned short port)
{
    pthread_mutex_lock(&lock);
    int handle = answers(url, user, pass) && port == PCB_CAMERA_PORT ? open_channel() : -1;
    pthread_mutex_unlock(&lock);
    return handle;
}

int VSNET_ClientMessageClose(int handle)
{
    pthread_mutex_lock(&lock);
    int ok = close_channel(handle);
    pthread_mutex_unlock(&lock);
    return ok;
}

int VSNET_ClientMessageOpt(int handle, int opt, int ch, void *param1, void *param2, void *param3)
{
    int ok = 1;
    pthread_mutex_lock(&lock);
    int open = 0;
    for (int i = 0; i < MAX_CHANNELS; i++)
        open |= handle > 0 && channels[i] == handle;
    if (!open || !camera_up())
        ok = 0;
    else
        switch (opt)
        {
        case 6: memcpy(param1, &dev.whole, sizeof dev.whole); break;
        case 163: dev.ffc_count++; break;
        case 168: memcpy(param1, &dev.gain, sizeof dev.gain); break;
        case 169: memcpy(&dev.gain, param1, sizeof dev.gain); break;
        case 202: dev.led = 1; break;
        case 203: dev.led = 0; break;
        default: ok = 0; break;
        }
    pthread_mutex_unlock(&lock);
    return ok;
}

int VSNET_ClientJpegCapStart(const char *sername, const char *url, const char *user, const char *pass,
                             short port, jpeg_cb callback, void *userdata)
{
    pthread_mutex_lock(&lock);
    int handle = answers(url, user, pass) && port == PCB_CAMERA_PORT ? open_channel() : -1;
    pthread_mutex_unlock(&lock);
    return handle;
}

int VSNET_ClientJpegCapStop(int handle)
{
    return VSNET_ClientMessageClose(handle);
}

typedef struct
{
    FILE *file;
    volatile int running;
    pthread_t thread;
} upgrade;

static void *upgrade_thread(void *arg)
{
    upgrade *up = arg;
    char buf[4096];
    long size, done = 0;
    fseek(up->file, 0, SEEK_END);
    size = ftell(up->file);
    fseek(up->file, 0, SEEK_SET);
    size_t n;
    while (up->running && (n = fread(buf, 1, sizeof buf, up->file)) > 0)
    {
        done += (long)n;
        if (startup_cb)
            startup_cb(0, 2, (int)(size ? done * 100 / size : 100), startup_ctx);
        usleep(1000);
    }
    if (up->running && done == size)
    {
        pthread_mutex_lock(&lock);
        restart();
        pthread_mutex_unlock(&lock);
    }
    return NULL;
}

void *VSNET_ClientUpdateStart(const char *url, const char *user, const char *pass, const char *filename,
                              void *endevent, unsigned short port, const char *sername)
{
    pthread_mutex_lock(&lock);
    FILE *f = answers(url, user, pass) && port == PCB_CAMERA_PORT ? fopen(filename, "rb") : NULL;
    pthread_mutex_unlock(&lock);
    if (!f)
        return NULL;
    upgrade *up = calloc(1, sizeof *up);
    up->file = f;
    up->running = 1;
    pthread_create(&up->thread, NULL, upgrade_thread, up);
    return up;
}

int VSNET_ClientUpdateStop(void *handle)
{
    upgrade *up = handle;
    if (!up)
        return 0;
    up->running = 0;
    pthread_join(up->thread, NULL);
    fclose(up->file);
    free(up);
    return 1;
}
