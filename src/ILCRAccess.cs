/*
 * Contract for one radiometric photo. It covers loading and releasing the file, and reading the
 * raw IR and visible image sizes, the raw IR buffer, the temperature span and the zoom factor. It
 * also handles getting and setting AGC limits, palette index and fusion data. It produces IR,
 * visible and hot-spot fusion bitmaps, and converts raw values to temperatures. The generic option
 * methods read or write SDK values selected by SDK_DATA_TYPE.
 */
using System;
using System.Windows.Media.Imaging;

namespace PCB_Client
{
    /// <summary>
    /// 辐射照片的访问接口(LCRSdkWapper)
    /// </summary>
    public interface ILCRAccess
    {
        ushort ExtImageWidth { get; }
        ushort ExtImageHeight { get; }
        ushort IrRawImageWidth { get; }
        ushort IrRawImageHeight { get; }
        ushort[] IRRaw { get; }
        double WideLowerTemp { get; }
        double WideUpperTemp { get; }
        float ZoomFactor { get; }
        IntPtr FrameHandle { get; }

        bool IsCanLoad();
        bool LoadLcrFile();
        bool DestroyLcrFile();
        bool InitIrImageInfo();
        bool InitVisibleImageResolution();
        void GetAGCInfo();
        bool SetAGCInfo(float lower, float upper, bool auto);
        int GetColorPaletteIndex();
        bool SetColorPaletteIndex(int paletteIdx);
        bool GetFusionInfo();

        /// <summary>
        /// 热点融合图：默认高于 upperLimit 的部分显示红外
        /// </summary>
        WriteableBitmap GetHotFusionImage(float lowLimit, float upperLimit, int thres_type = (int)TS_THRESHOLD_TYPE.THRES_TYPE_ABOVE, float factor = 1.0f);
        WriteableBitmap GetNewIrImage(float factor = 1.0f);
        WriteableBitmap GetVisibleImageFromRGB();
        /// <summary>
        /// The environment parameter is a nullable struct, so callers may omit it.
        /// </summary>
        float[] GetTemperatureFromRaw(ushort[] raws, int width, int height, SDK_ENV_INFO? parameter = null);
        /// <summary>
        /// The ref argument receives the option value, and the bool return reports success.
        /// </summary>
        bool GetLcrDataOption<T>(SDK_DATA_TYPE type, ref T data);
        bool SetLcrDataOption<T>(SDK_DATA_TYPE type, T data);
    }
}
