/*
 * Plain stand-in for the camera search library (CamSearch.dll; built here as libCamSearch.so):
 * the entry points ShortCam II calls (startup, cleanup and the search). A search answers, through
 * the callback, with the one simulated camera of pcbcamera.h at pcb_camera_ip().
 */
#include "pcbcamera.h"

typedef void (*search_cb)(int devtype, const char *sername, const char *url, const unsigned char *mac,
                          unsigned short webport, unsigned short localport, const char *submask,
                          const char *gateway, const char *multiip, const char *dns, unsigned short multiport,
                          int channel);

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
    if (callback)
        callback(1, PCB_CAMERA_NAME, pcb_camera_ip(), PCB_CAMERA_MAC, 80, PCB_CAMERA_PORT, "255.255.255.0",
                 "", "", "", 0, 2);
    return 1;
}
