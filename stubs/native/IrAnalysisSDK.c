/*
 * Plain stand-in for the vendor's radiometric image SDK (IrAnalysisSDK.dll; built here as
 * libIrAnalysisSDK.so): the entry points of LCRSdkDll.cs that ShortCam II calls. It reads the
 * radiometric photo format of pcbcamera.h (the photos NetClient's capture writes, and the files it
 * writes itself): the IR raw data, the visible image (BMP), the picture as shown, and the data
 * blocks IR_SDK_DataOption gets and sets. Temperatures, in kelvin like every temperature the SDK
 * takes and gives but the hot-fusion threshold (degrees C, as its caller gives it), come from the
 * raw apparent temperatures corrected for emissivity and reflected temperature; the IR image is
 * drawn in the chosen palette and span; the contour picture and hot fusion are plain pixel
 * operations. Every call returns 0 on success, as the SDK does.
 */
#include "pcbcamera.h"

typedef struct { int enType; void *pvData; } SDK_DATA;
typedef struct { uint16_t usWidth, usHeight, usStride; uint16_t *pusData; } SDK_IR_IMG;
typedef struct { uint16_t usWidth, usHeight, usStride; unsigned char *pucData; } SDK_EXT_IMG;
typedef struct { int enType; uint32_t uiLen; unsigned char *pucData; } SDK_VIS_IMG;
typedef struct { uint32_t uiLen; char *pcData; } SDK_CMT;
typedef struct { uint16_t width, height; uint16_t *data; } SDK_PIXEL;
typedef struct { float lower_limit, upper_limit; int thres_type; } TEMP_SPAN_THRESHOLD;
typedef struct { int frame_rate, frame_count; } IR_SEQUENCE_INFO;

/* Sizes of the blocks that are plain structs. */
static const uint32_t plain_size[SDK_DATAID_COUNT] = {
    [SDK_DATAID_ENV_INFO] = 48, [SDK_DATAID_PALETTE] = 1, [SDK_DATAID_AGC] = 12, [SDK_DATAID_FUSION] = 40,
    [SDK_DATAID_CALIB_INFO] = 16, [SDK_DATAID_SENSOR_INFO] = 16, [SDK_DATAID_CAMERA_INFO] = 244,
    [SDK_DATAID_GPS] = 96, [SDK_DATAID_ISOTHERM_ALARM] = 12, [SDK_DATAID_ISOTHERM_COLOR] = 12,
};

typedef struct
{
    unsigned char *block[SDK_DATAID_COUNT]; /* as stored in the file */
    uint32_t len[SDK_DATAID_COUNT];
    /* what IR_SDK_DataOption hands out */
    union { SDK_IR_IMG ir; SDK_EXT_IMG ext; SDK_VIS_IMG vis; SDK_CMT cmt; } view[SDK_DATAID_COUNT];
} photo;

static void set_block(photo *p, int id, const void *data, uint32_t len)
{
    free(p->block[id]);
    /* slack, so a struct read never runs past the buffer */
    p->block[id] = calloc(1, len + 256);
    if (len)
        memcpy(p->block[id], data, len);
    p->len[id] = len;
}

static photo *read_photo(const char *file, int header_only)
{
    FILE *f = pcb_photo_open(file);
    uint32_t version, count, id, len;
    if (!f)
        return NULL;
    if (fread(&version, 4, 1, f) != 1 || fread(&count, 4, 1, f) != 1)
    {
        fclose(f);
        return NULL;
    }
    photo *p = calloc(1, sizeof *p);
    for (uint32_t i = 0; i < count; i++)
    {
        if (fread(&id, 4, 1, f) != 1 || fread(&len, 4, 1, f) != 1)
            break;
        unsigned char *data = malloc(len ? len : 1);
        if (fread(data, 1, len, f) != len)
        {
            free(data);
            break;
        }
        if (id < SDK_DATAID_COUNT && !(header_only && (id == SDK_DATAID_VIS_IMG || id == SDK_DATAID_EXT_IMG)))
            set_block(p, id, data, len);
        free(data);
    }
    fclose(f);
    if (!p->block[SDK_DATAID_IR_IMG])
    {
        for (int i = 0; i < SDK_DATAID_COUNT; i++)
            free(p->block[i]);
        free(p);
        return NULL;
    }
    return p;
}

int IR_SDK_FileFormatValid(const char *file)
{
    FILE *f = fopen(file, "rb");
    if (!f)
        return -1;
    fclose(f);
    f = pcb_photo_open(file);
    if (f)
        fclose(f);
    return f ? 1 : 0;
}

int IR_SDK_Read(const char *file, photo **handle)
{
    return (*handle = read_photo(file, 0)) ? 0 : -1;
}

int IR_SDK_ReadHeader(const char *file, photo **handle)
{
    return (*handle = read_photo(file, 1)) ? 0 : -1;
}

int IR_SDK_Detory(photo **handle)
{
    photo *p = *handle;
    if (!p)
        return -1;
    for (int i = 0; i < SDK_DATAID_COUNT; i++)
        free(p->block[i]);
    free(p);
    *handle = NULL;
    return 0;
}

int IR_SDK_Write(photo *p, const char *file)
{
    FILE *f = p && p->block[SDK_DATAID_EXT_IMG] ? fopen(file, "wb") : NULL;
    uint32_t count = 0;
    uint16_t *dims;
    if (!f)
        return -1;
    for (int i = 0; i < SDK_DATAID_COUNT; i++)
        count += p->block[i] != NULL;
    dims = (uint16_t *)p->block[SDK_DATAID_EXT_IMG];
    pcb_photo_header(f, p->block[SDK_DATAID_EXT_IMG] + 6, dims[0], dims[1], dims[2], count);
    for (int i = 0; i < SDK_DATAID_COUNT; i++)
        if (p->block[i])
            pcb_photo_block(f, (uint32_t)i, p->block[i], p->len[i]);
    return fclose(f) == 0 ? 0 : -1;
}

void *IR_SDK_IrSequenceHandle(photo *p, int index)
{
    /* a photo is a sequence of one frame */
    return index == 0 ? p : NULL;
}

int IR_SDK_IrSequenceInfo(photo *p, IR_SEQUENCE_INFO *info)
{
    if (!p)
        return -1;
    info->frame_rate = 0;
    info->frame_count = 1;
    return 0;
}

int IR_SDK_GetRawDataType(photo *p, int *type)
{
    if (!p)
        return -1;
    *type = 0; /* temperature array */
    return 0;
}

static int ir_size(photo *p, int *w, int *h)
{
    uint16_t *dims = (uint16_t *)p->block[SDK_DATAID_IR_IMG];
    *w = dims[0];
    *h = dims[1];
    return p->len[SDK_DATAID_IR_IMG] >= 6 + (uint32_t)*w * *h * 2;
}

static uint16_t *raw_of(photo *p)
{
    return (uint16_t *)(p->block[SDK_DATAID_IR_IMG] + 6);
}

static SDK_ENV_INFO env_of(photo *p)
{
    SDK_ENV_INFO env = PCB_DEFAULT_ENV;
    if (p->block[SDK_DATAID_ENV_INFO])
        memcpy(&env, p->block[SDK_DATAID_ENV_INFO], sizeof env);
    return env;
}

/* Temperatures (kelvin) of raw values under the measuring conditions given. */
static void temperatures(const uint16_t *raw, int n, const SDK_ENV_INFO *env, float *out)
{
    for (int i = 0; i < n; i++)
        out[i] = pcb_object((raw[i] - 1000) / 10.0f, env);
}

int IR_SDK_GetTemp(photo *p, uint32_t num, float *out)
{
    int w, h;
    if (!p || !ir_size(p, &w, &h) || num != (uint32_t)(w * h))
        return -1;
    SDK_ENV_INFO env = env_of(p);
    temperatures(raw_of(p), w * h, &env, out);
    return 0;
}

int IR_SDK_GetTempFromPixel(photo *p, SDK_PIXEL *pixel, SDK_ENV_INFO *env, float *out)
{
    int w, h;
    if (!p || !env || !ir_size(p, &w, &h))
        return -1;
    if (pixel)
        temperatures(pixel->data, pixel->width * pixel->height, env, out);
    else
        temperatures(raw_of(p), w * h, env, out);
    return 0;
}

int IR_SDK_GetRawData(photo *p, SDK_IR_IMG *img)
{
    int w, h;
    if (!p || !ir_size(p, &w, &h) || img->usWidth != w || img->usHeight != h || !img->pusData)
        return -1;
    memcpy(img->pusData, raw_of(p), (size_t)w * h * 2);
    return 0;
}

static int palette_kind(photo *p)
{
    int mode = p->block[SDK_DATAID_PALETTE] ? p->block[SDK_DATAID_PALETTE][0] : 2;
    return mode == 0 ? PCB_PAL_WHITEHOT : mode == 3 ? PCB_PAL_RAINBOW : PCB_PAL_IRON;
}

/* The IR image in the photo's palette and span, scaled to out (BGR24); temps may be NULL. */
static int draw_ir(photo *p, SDK_EXT_IMG *out, float *temps_out)
{
    int w, h;
    if (!p || !out || !out->pucData || !out->usWidth || !out->usHeight || !ir_size(p, &w, &h))
        return -1;
    float *t = malloc(sizeof(float) * w * h), lo, hi;
    SDK_ENV_INFO env = env_of(p);
    SDK_AGC agc = { 0, 0, 1 };
    temperatures(raw_of(p), w * h, &env, t);
    lo = hi = t[0];
    for (int i = 1; i < w * h; i++)
    {
        if (t[i] < lo) lo = t[i];
        if (t[i] > hi) hi = t[i];
    }
    if (p->block[SDK_DATAID_AGC])
        memcpy(&agc, p->block[SDK_DATAID_AGC], sizeof agc);
    if (!agc.isAuto && agc.maxtemp > agc.mintemp)
    {
        lo = agc.mintemp;
        hi = agc.maxtemp;
    }
    int kind = palette_kind(p);
    for (int y = 0; y < out->usHeight; y++)
        for (int x = 0; x < out->usWidth; x++)
        {
            float v = t[(y * h / out->usHeight) * w + x * w / out->usWidth];
            double n = hi > lo ? (v - lo) / (hi - lo) : 0;
            int r, g, b;
            pcb_palette(kind, (int)(255 * (n < 0 ? 0 : n > 1 ? 1 : n)), &r, &g, &b);
            unsigned char *px = out->pucData + y * out->usStride + x * 3;
            px[0] = (unsigned char)b;
            px[1] = (unsigned char)g;
            px[2] = (unsigned char)r;
            if (temps_out)
                temps_out[y * out->usWidth + x] = v;
        }
    free(t);
    return 0;
}

/* The visible image (BGR24, top-down) decoded from the BMP block; the caller frees it. */
static unsigned char *visible(photo *p, int *w, int *h)
{
    unsigned char *b = p->block[SDK_DATAID_VIS_IMG];
    if (!b || p->len[SDK_DATAID_VIS_IMG] < 54 || b[0] != 'B' || b[1] != 'M' || b[28] != 24)
        return NULL;
    uint32_t off;
    memcpy(&off, b + 10, 4);
    memcpy(w, b + 18, 4);
    memcpy(h, b + 22, 4);
    int row = (*w * 3 + 3) & ~3;
    if (off + (uint64_t)row * *h > p->len[SDK_DATAID_VIS_IMG])
        return NULL;
    unsigned char *bgr = malloc((size_t)*w * *h * 3);
    for (int y = 0; y < *h; y++)
        memcpy(bgr + (size_t)y * *w * 3, b + off + (size_t)(*h - 1 - y) * row, (size_t)*w * 3);
    return bgr;
}

/* The visible pixel that falls on (x, y) of an image of size ow x oh. */
static unsigned char *visible_at(unsigned char *vis, int vw, int vh, int x, int y, int ow, int oh)
{
    return vis + ((size_t)(y * vh / oh) * vw + x * vw / ow) * 3;
}

int IR_SDK_GetIRImage(photo *p, SDK_EXT_IMG *out)
{
    return draw_ir(p, out, NULL);
}

int IR_SDK_GetVISImageSize(photo *p, uint32_t *width, uint32_t *height)
{
    int w, h;
    unsigned char *vis = p ? visible(p, &w, &h) : NULL;
    if (!vis)
        return -1;
    free(vis);
    *width = (uint32_t)w;
    *height = (uint32_t)h;
    return 0;
}

int IR_SDK_GetVISImage(photo *p, SDK_EXT_IMG *out)
{
    int w, h;
    unsigned char *vis = p && out && out->pucData ? visible(p, &w, &h) : NULL;
    if (!vis)
        return -1;
    for (int y = 0; y < out->usHeight; y++)
        for (int x = 0; x < out->usWidth; x++)
            memcpy(out->pucData + y * out->usStride + x * 3, visible_at(vis, w, h, x, y, out->usWidth, out->usHeight), 3);
    free(vis);
    return 0;
}

/* Mixes the visible image's edges into the IR image, in white at alpha. */
static int mix(photo *p, SDK_EXT_IMG *out, float alpha)
{
    int w, h;
    unsigned char *vis;
    if (draw_ir(p, out, NULL) != 0 || !(vis = visible(p, &w, &h)))
        return -1;
    for (int y = 0; y < out->usHeight; y++)
        for (int x = 0; x < out->usWidth; x++)
        {
            unsigned char *px = out->pucData + y * out->usStride + x * 3;
            unsigned char *v = visible_at(vis, w, h, x, y, out->usWidth, out->usHeight);
            unsigned char *right = visible_at(vis, w, h, x + 1 < out->usWidth ? x + 1 : x, y, out->usWidth, out->usHeight);
            unsigned char *below = visible_at(vis, w, h, x, y + 1 < out->usHeight ? y + 1 : y, out->usWidth, out->usHeight);
            float a = abs(right[1] - v[1]) + abs(below[1] - v[1]) > 40 ? alpha : 0;
            for (int c = 0; c < 3; c++)
                px[c] = (unsigned char)(px[c] * (1 - a) + 255 * a);
        }
    free(vis);
    return 0;
}

static SDK_FUSION fusion_of(photo *p)
{
    SDK_FUSION f = { 0 };
    if (p && p->block[SDK_DATAID_FUSION])
        memcpy(&f, p->block[SDK_DATAID_FUSION], sizeof f);
    return f;
}

int IR_SDK_NewImage(photo *p, SDK_EXT_IMG *out)
{
    /* the contour fusion picture: IR with the visible outlines at the fusion level */
    SDK_FUSION f = fusion_of(p);
    return mix(p, out, (f.bLevel > 0 ? f.bLevel : 50) / 100.0f);
}

int IR_SDK_ImageHotFusion(photo *p, TEMP_SPAN_THRESHOLD *threshold, SDK_EXT_IMG *vis_in, SDK_EXT_IMG *out)
{
    /* IR where the temperature meets the threshold (degrees C), the visible image elsewhere */
    int w = 0, h = 0;
    unsigned char *vis = NULL;
    if (!p || !threshold || !out || !out->pucData)
        return -1;
    if (!vis_in && !(vis = visible(p, &w, &h)))
        return -1;
    float *t = malloc(sizeof(float) * out->usWidth * out->usHeight);
    if (draw_ir(p, out, t) != 0)
    {
        free(t);
        free(vis);
        return -1;
    }
    float lo = threshold->lower_limit, hi = threshold->upper_limit;
    for (int y = 0; y < out->usHeight; y++)
        for (int x = 0; x < out->usWidth; x++)
        {
            float v = t[y * out->usWidth + x] - 273.15f;
            int hot;
            switch (threshold->thres_type)
            {
            case 0: hot = v < lo; break;
            case 1: hot = v >= lo && v <= hi; break;
            case 3: hot = v < lo || v > hi; break;
            default: hot = v > hi; break;
            }
            if (!hot)
                memcpy(out->pucData + y * out->usStride + x * 3,
                       vis ? visible_at(vis, w, h, x, y, out->usWidth, out->usHeight)
                           : vis_in->pucData + (y * vis_in->usHeight / out->usHeight) * vis_in->usStride
                                 + (x * vis_in->usWidth / out->usWidth) * 3, 3);
        }
    free(t);
    free(vis);
    return 0;
}

/* Hands out a block: a view struct whose pointers lead into the stored data. */
static void *get_block(photo *p, int id)
{
    unsigned char *b = p->block[id];
    uint32_t len = p->len[id];
    switch (id)
    {
    case SDK_DATAID_IR_IMG:
    case SDK_DATAID_EXT_IMG:
        memcpy(&p->view[id].ext, b, 6);
        p->view[id].ext.pucData = b + 6;
        return &p->view[id];
    case SDK_DATAID_VIS_IMG:
        p->view[id].vis.enType = 0;
        p->view[id].vis.uiLen = len;
        p->view[id].vis.pucData = b;
        return &p->view[id];
    case SDK_DATAID_TXTCMT:
    case SDK_DATAID_AUDIOCMT:
        p->view[id].cmt.uiLen = len;
        p->view[id].cmt.pcData = (char *)b;
        return &p->view[id];
    default:
        return b;
    }
}

/* Stores a block from the struct the caller passes. */
static int set_from(photo *p, int id, void *data)
{
    switch (id)
    {
    case SDK_DATAID_IR_IMG:
    case SDK_DATAID_EXT_IMG:
    {
        SDK_EXT_IMG *img = data;
        int pixel = id == SDK_DATAID_IR_IMG ? 2 : 3, stride = id == SDK_DATAID_IR_IMG ? img->usStride * 2 : img->usStride;
        uint32_t len = 6 + (uint32_t)img->usWidth * img->usHeight * pixel;
        unsigned char *b = malloc(len);
        uint16_t dims[3] = { img->usWidth, img->usHeight, (uint16_t)(id == SDK_DATAID_IR_IMG ? img->usWidth : img->usWidth * 3) };
        if (!img->pucData || stride < img->usWidth * pixel)
        {
            free(b);
            return -1;
        }
        memcpy(b, dims, 6);
        for (int y = 0; y < img->usHeight; y++)
            memcpy(b + 6 + (size_t)y * img->usWidth * pixel, img->pucData + (size_t)y * stride, (size_t)img->usWidth * pixel);
        set_block(p, id, b, len);
        free(b);
        return 0;
    }
    case SDK_DATAID_VIS_IMG:
    {
        SDK_VIS_IMG *vis = data;
        set_block(p, id, vis->pucData, vis->pucData ? vis->uiLen : 0);
        return 0;
    }
    case SDK_DATAID_TXTCMT:
    case SDK_DATAID_AUDIOCMT:
    {
        SDK_CMT *cmt = data;
        set_block(p, id, cmt->pcData, cmt->pcData ? cmt->uiLen : 0);
        return 0;
    }
    default:
        set_block(p, id, data, plain_size[id]);
        return 0;
    }
}

int IR_SDK_DataOption(photo *p, SDK_DATA *data, int set)
{
    int id = data ? data->enType : -1;
    if (!p || id <= 0 || id >= SDK_DATAID_COUNT)
        return -1;
    if (set)
        return data->pvData ? set_from(p, id, data->pvData) : -1;
    if (!p->block[id])
        return -1;
    data->pvData = get_block(p, id);
    return 0;
}
