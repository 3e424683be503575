/*
 * Plain stand-in for the camera search library (CamSearch.dll; built here as libCamSearch.so):
 * the entry points ShortCam II calls. A search answers, through the callback, with the one
 * simulated camera of pcbcamera.h at pcb_camera_ip(); CAMSEAR_SearchSeturl changes the network
 * settings it answers with, CAMSEAR_SearchReset brings back the defaults.
 */
#include "pcbcamera.h"
#include <pthread.h>

typedef void (*search_cb)(int devtype, const char *sername, const char *url, const unsigned char *mac,
                          unsigned short webport, unsigned short localport, const char *submask,
                          const char *gateway, const char *multiip, const char *dns, unsigned short multiport,
                          int channel);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int changed;
typedef struct
{
    char sername[64], url[64], submask[64], gateway[64], multiip[64], dns[64];
    unsigned short webport, localport, multiport;
} camera;

static camera cam;

static void copy(char *dst, const char *src)
{
    snprintf(dst, 64, "%s", src ? src : "");
}

int CAMSEAR_Startup(void)
{
    return 1;
}

int CAMSEAR_Cleanup(void)
{
    return 1;
}

int CAMSEAR_Searchcam(int wait, search_cb callback, const char *localurl)
{
    pthread_mutex_lock(&lock);
    if (!changed)
    {
        copy(cam.sername, PCB_CAMERA_NAME);
        copy(cam.url, pcb_camera_ip());
        copy(cam.submask, "255.255.255.0");
        copy(cam.gateway, "");
        copy(cam.multiip, "");
        copy(cam.dns, "");
        cam.webport = 80;
        cam.localport = PCB_CAMERA_PORT;
        cam.multiport = 0;
    }
    camera found = cam;
    pthread_mutex_unlock(&lock);
    if (callback)
        callback(1, found.sername, found.url, PCB_CAMERA_MAC, found.webport, found.localport, found.submask,
                 found.gateway, found.multiip, found.dns, found.multiport, 2);
    return 1;
}

int CAMSEAR_SearchSeturl(const unsigned char *mac, const char *sername, const char *url, const char *submask,
                         const char *gateway, const char *multiip, const char *dns, unsigned short webport,
                         unsigned short localport, unsigned short multiport, const char *localurl)
{
    if (!mac || memcmp(mac, PCB_CAMERA_MAC, 6) != 0 || !url || !*url)
        return 0;
    pthread_mutex_lock(&lock);
    copy(cam.sername, sername);
    copy(cam.url, url);
    copy(cam.submask, submask);
    copy(cam.gateway, gateway);
    copy(cam.multiip, multiip);
    copy(cam.dns, dns);
    cam.webport = webport;
    cam.localport = localport;
    cam.multiport = multiport;
    changed = 1;
    pthread_mutex_unlock(&lock);
    return 1;
}

int CAMSEAR_SearchReset(const unsigned char *mac, const char *localurl)
{
    if (!mac || memcmp(mac, PCB_CAMERA_MAC, 6) != 0)
        return 0;
    pthread_mutex_lock(&lock);
    changed = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}
