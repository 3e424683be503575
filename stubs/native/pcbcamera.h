/*
 * Shared by the plain stand-ins for the camera SDKs (NetClient.c, CamSearch.c, IrAnalysisSDK.c):
 * the simulated camera's identity and the radiometric photo format that NetClient's capture
 * writes and IrAnalysisSDK reads.
 */
#ifndef PCBCAMERA_H
#define PCBCAMERA_H

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>

/* The simulated camera answers at the address in PCB_CAMERA_IP (default 127.0.0.1). */
static inline const char *pcb_camera_ip(void)
{
    const char *ip = getenv("PCB_CAMERA_IP");
    return ip && *ip ? ip : "127.0.0.1";
}

static const unsigned char PCB_CAMERA_MAC[6] = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };
#define PCB_CAMERA_NAME "PCB-IR"
#define PCB_CAMERA_USER "888888"
#define PCB_CAMERA_PASS "888888"
#define PCB_CAMERA_PORT 3000
#define PCB_IR_WIDTH 640
#define PCB_IR_HEIGHT 480

/*
 * Radiometric photo: the picture as shown, as a 24-bit BMP file (so that image viewers and
 * decoders open it), followed by "PCBIRPHO", uint32 version, uint32 block count, then blocks of
 * { uint32 id, uint32 length, bytes }, little-endian. Block ids are the SDK_DATA_TYPE values.
 * IR_IMG:  uint16 width, height, stride (pixels), then width*height uint16 raw values,
 *          raw = apparent temperature (pcb_apparent) in degrees C * 10 + 1000.
 * VIS_IMG: the visible image as a 24-bit BMP file.
 * EXT_IMG: uint16 width, height, stride (bytes), then BGR24 rows (the picture as shown).
 * TXTCMT, AUDIOCMT: the bytes. Every other block: the struct's bytes.
 */
#define PCB_PHOTO_MAGIC "PCBIRPHO"
#define PCB_PHOTO_VERSION 1

enum
{
    SDK_DATAID_IR_IMG = 1,
    SDK_DATAID_VIS_IMG = 2,
    SDK_DATAID_EXT_IMG = 3,
    SDK_DATAID_ENV_INFO = 4,
    SDK_DATAID_TXTCMT = 5,
    SDK_DATAID_AUDIOCMT = 6,
    SDK_DATAID_MEASURE = 7,
    SDK_DATAID_PALETTE = 8,
    SDK_DATAID_AGC = 9,
    SDK_DATAID_FUSION = 10,
    SDK_DATAID_CALIB_INFO = 11,
    SDK_DATAID_SENSOR_INFO = 12,
    SDK_DATAID_CAMERA_INFO = 13,
    SDK_DATAID_GPS = 14,
    SDK_DATAID_ISOTHERM_ALARM = 15,
    SDK_DATAID_ISOTHERM_COLOR = 16,
    SDK_DATAID_CUSTOM_PALETTE = 17,
    SDK_DATAID_COUNT = 18
};

typedef struct { float fEmissivity, fWinTrans, fWinTemp, fWinRefl, fReflTemp, fAtmTrans, fAtmTemp,
                 fBkgTemp, fDistance, fHumidity, fRangeSpanMin, fRangeSpanMax; } SDK_ENV_INFO;
typedef struct { float mintemp, maxtemp; int isAuto; } SDK_AGC;
typedef struct { unsigned char bMode; } SDK_PALETTE;
typedef struct { float fR, fB, fF, fO; } SDK_CALIB_INFO;
typedef struct
{
    float zoomFactor;
    int16_t xpanVal, ypanVal, firstFusionX, lastFusionX, firstFusionY, lastFusionY;
    unsigned char colorMode, useBlending, fusionMode, Reserved1;
    float rotateDeg, blend;
    int16_t bLevel, reserve3;
    int32_t iIROffsetX;
    int16_t pipTransparency;
    unsigned char Reserved2[2];
} SDK_FUSION;

/* Default measuring conditions of a capture; like every temperature of the SDK, in kelvin. */
static const SDK_ENV_INFO PCB_DEFAULT_ENV = { 0.95f, 1.0f, 298.15f, 0.0f, 298.15f, 1.0f, 298.15f, 298.15f, 1.0f, 0.5f, 253.15f, 673.15f };

/* Palettes as both stand-ins draw them: grey level 0-255 to RGB. */
enum { PCB_PAL_WHITEHOT, PCB_PAL_IRON, PCB_PAL_RAINBOW };

static inline void pcb_palette(int palette, int g, int *r, int *gr, int *b)
{
    if (palette == PCB_PAL_RAINBOW)
    {
        /* blue, cyan, green, yellow, red */
        int s = g * 4, k = s % 256;
        switch (s / 256)
        {
        case 0: *r = 0; *gr = k; *b = 255; break;
        case 1: *r = 0; *gr = 255; *b = 255 - k; break;
        case 2: *r = k; *gr = 255; *b = 0; break;
        default: *r = 255; *gr = s >= 1020 ? 0 : 255 - k; *b = 0; break;
        }
    }
    else if (palette == PCB_PAL_IRON)
    {
        /* black, purple, red, yellow, white */
        *r = g < 128 ? g * 2 : 255;
        *gr = g < 128 ? 0 : (g - 128) * 2;
        *b = g < 64 ? g * 2 : g < 128 ? 255 - (g - 64) * 4 : g < 192 ? 0 : (g - 192) * 4;
        if (*b < 0) *b = 0;
        if (*b > 255) *b = 255;
    }
    else
        *r = *gr = *b = g;
}

/*
 * The raw value of a pixel holds its apparent (black-body) temperature. An object of emissivity e
 * in surroundings at the reflected temperature Tr shows Ta^4 = e*T^4 + (1-e)*Tr^4 (kelvin).
 * pcb_apparent: object temperature (degrees C) to apparent (degrees C);
 * pcb_object: apparent temperature (degrees C) to object temperature (kelvin).
 */
static inline float pcb_apparent(float t, const SDK_ENV_INFO *env)
{
    double k = t + 273.15, r = env->fReflTemp, e = env->fEmissivity;
    return (float)(pow(e * k * k * k * k + (1 - e) * r * r * r * r, 0.25) - 273.15);
}

static inline float pcb_object(float apparent, const SDK_ENV_INFO *env)
{
    double a = apparent + 273.15, r = env->fReflTemp, e = env->fEmissivity > 0 ? env->fEmissivity : 1;
    double v = (a * a * a * a - (1 - e) * r * r * r * r) / e;
    return (float)(v > 0 ? pow(v, 0.25) : 0);
}

/* Writes one block. */
static inline void pcb_photo_block(FILE *f, uint32_t id, const void *data, uint32_t len)
{
    fwrite(&id, 4, 1, f);
    fwrite(&len, 4, 1, f);
    if (len)
        fwrite(data, 1, len, f);
}

/* A 24-bit BMP file of a BGR24 image; the caller frees it. */
static inline unsigned char *pcb_bmp(const unsigned char *bgr, int w, int h, int stride, uint32_t *len)
{
    int row = (w * 3 + 3) & ~3;
    uint32_t size = 54 + (uint32_t)row * h;
    unsigned char *b = calloc(1, size);
    uint32_t v;
    b[0] = 'B'; b[1] = 'M';
    memcpy(b + 2, &size, 4);
    v = 54; memcpy(b + 10, &v, 4);
    v = 40; memcpy(b + 14, &v, 4);
    memcpy(b + 18, &w, 4);
    memcpy(b + 22, &h, 4);
    b[26] = 1; b[28] = 24;
    for (int y = 0; y < h; y++)
        memcpy(b + 54 + (size_t)(h - 1 - y) * row, bgr + (size_t)y * stride, (size_t)w * 3);
    *len = size;
    return b;
}

/* Writes the picture and the photo header; blocks follow. */
static inline void pcb_photo_header(FILE *f, const unsigned char *bgr, int w, int h, int stride, uint32_t blocks)
{
    uint32_t version = PCB_PHOTO_VERSION, len;
    unsigned char *bmp = pcb_bmp(bgr, w, h, stride, &len);
    fwrite(bmp, 1, len, f);
    free(bmp);
    fwrite(PCB_PHOTO_MAGIC, 1, 8, f);
    fwrite(&version, 4, 1, f);
    fwrite(&blocks, 4, 1, f);
}

/* Opens a photo and moves past its picture to the "PCBIRPHO" header; NULL when it is none. */
static inline FILE *pcb_photo_open(const char *file)
{
    FILE *f = file ? fopen(file, "rb") : NULL;
    unsigned char head[14];
    char magic[8];
    uint32_t size;
    if (!f)
        return NULL;
    if (fread(head, 1, 14, f) == 14 && head[0] == 'B' && head[1] == 'M')
    {
        memcpy(&size, head + 2, 4);
        if (fseek(f, size, SEEK_SET) == 0 && fread(magic, 1, 8, f) == 8 && memcmp(magic, PCB_PHOTO_MAGIC, 8) == 0)
            return f;
    }
    fclose(f);
    return NULL;
}

#endif
