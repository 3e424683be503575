using System;
using System.Runtime.InteropServices;

namespace PCB_Client
{
    /// <summary>
    /// P/Invoke declarations for IrAnalysisSDK.dll, covering thermal file reading, temperature
    /// extraction, image fusion and export. Most calls return 0 or a non-negative value on success
    /// and a negative error code on failure.
    /// </summary>
    public class LCRSdkDll
    {
        /// <summary>
        /// A bare file name, so the DLL is resolved through the normal Windows search order.
        /// </summary>
        private const string dllPath = "IrAnalysisSDK.dll";

        /// <summary>
        /// 从文件中读取数据，数据在内存中以handle保存(from file)
        /// </summary>
        /// <param name="acFile">文件路径</param>
        /// <param name="phLFF">返回数据内存控制句柄</param>
        /// <returns>-1：操作失败(具体返回值见errdef.h) 其他：成功</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_Read([MarshalAs(UnmanagedType.LPStr)]string acFile, ref System.IntPtr phLFF);

        /// <summary>
        /// 从文件中读取Header数据，数据在内存中以handle保存(from file)
        /// </summary>
        /// <param name="acFile">文件路径</param>
        /// <param name="phLFF">返回数据内存控制句柄</param>
        /// <returns>-1：操作失败(具体返回值见errdef.h) 其他：成功</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ReadHeader([MarshalAs(UnmanagedType.LPStr)]string acFile, ref System.IntPtr phLFF);
        /// <summary>
        /// /将数据写入文件(to file)
        /// </summary>
        /// <param name="phLFF">文件数据句柄</param>
        /// <param name="acFile">文件路径</param>
        /// <returns>-1：操作失败(具体返回值见errdef.h) 其他：成功</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_Write(System.IntPtr phLFF, [MarshalAs(UnmanagedType.LPStr)]string acFile);
        /// <summary>
        /// 销毁数据(Detory handle)
        /// </summary>
        /// <param name="phLFF">文件数据句柄</param>
        /// <returns>0：成功 其他：错误码(见errdef.h)</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_Detory(ref System.IntPtr phLFF);
        /// <summary>
        /// The direction flag isGetOrSet decides whether pstData is read from the handle or written
        /// to it.
        /// </summary>
        [DllImport(dllPath)]
        public static extern int IR_SDK_DataOption(System.IntPtr phLFF, ref SDK_DATA pstData, int isGetOrSet);
        /// <summary>
        /// 获取温度数据(GetTemperature)
        /// </summary>
        /// <param name="phLFF">文件数据句柄</param>
        /// <param name="uiNum">温度数据大小</param>
        /// <param name="afTemp">温度数据</param>
        /// <returns>0：成功 其他：错误码(见errdef.h)</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetTemp(System.IntPtr phLFF, uint uiNum, float[] afTemp);
        /// <summary>
        /// The SDK_EXT_IMG struct is passed by reference, so the native side can fill its fields
        /// in.
        /// </summary>
        [DllImport(dllPath)]
        public static extern int IR_SDK_NewImage(System.IntPtr phLFF, ref SDK_EXT_IMG pstFusion);
        /// <summary>
        /// 获取红外图像数据，格式为720*576ARGB(GetIRImage)
        /// </summary>
        /// <param name="phLFF">文件数据句柄</param>
        /// <param name="pstFusion">扩展输出图像结构体</param>
        /// <returns>0：成功 其他：错误码(见errdef.h)</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetIRImage(System.IntPtr phLFF, ref SDK_EXT_IMG pstFusion);
        /// <summary>
        /// The width and height are written through ref. Use them to size any buffer before calling
        /// IR_SDK_GetVISImage.
        /// </summary>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetVISImageSize(System.IntPtr phLFF, ref UInt32 width, ref UInt32 height);
        /// <summary>
        /// 获取照片数据，大小为摄像头分辨率(GetVISImage)
        /// </summary>
        /// <param name="phLFF">文件数据句柄</param>
        /// <param name="pstFusion">扩展输出图像结构体</param>
        /// <returns>0：成功 其他：错误码(见errdef.h)</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetVISImage(System.IntPtr phLFF, ref SDK_EXT_IMG pstFusion);
        /// <summary>
        /// 验证文件格式是否正确(check file format)
        /// </summary>
        /// <param name="filepathanme">带路径的文件名</param>
        /// <returns>0：成功 其他：错误码(见errdef.h)</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_FileFormatValid(string filepathanme);
        /// <summary>
        /// 图片裁剪(Cut picture)
        /// </summary>
        /// <param name="pImgIn">需要裁剪的图片数据</param>
        /// <param name="pArea">指定裁剪区域</param>
        /// <param name="pImgOut">输出参数 裁剪后的图片数据</param>
        /// <returns>错误返回负数 说明详见errdef.h</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_VisImageClip(ref SDK_VIS_IMG pImgIn, ref IMG_ATTENTION pArea, ref SDK_VIS_IMG pImgOut);
        /// <summary>
        /// 红外图像放大(Magnification IrImage)
        /// </summary>
        /// <param name="pImgIn">需要放大的图片</param>
        /// <param name="pImgOut">放大后的图片</param>
        /// <returns>0：成功  </returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_IrImageMagnification(ref SDK_IR_IMG pImgIn, ref SDK_IR_IMG pImgOut);
        /// <summary>
        /// 图像融合(Image fusion)
        /// </summary>
        /// <param name="phLFF">temp数据句柄</param>
        /// <param name="pImgOut">扩展输出图像结构体(角度失真参数)</param>
        /// <returns>负数，操作失败，其他为成功</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageFusion(System.IntPtr phLFF, ref SDK_EXT_IMG pImgOut);
        /// <summary>
        /// 根据像素信息获取温度(Get temp from handle、pixel info、env info、length)
        /// </summary>
        /// <param name="phLFF">数据句柄</param>
        /// <param name="pixel_info">像素信息结构体</param>
        /// <param name="env_info">校正信息结构体</param> 
        /// 传入NULL  则采用内部环境温度计算
        /// <param name="temp">返回各点温度值</param>
        /// <returns>负数失败 0：成功</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetTempFromPixel(System.IntPtr phLFF, System.IntPtr pixel_info, ref SDK_ENV_INFO env_info, float[] temp);

        /// <summary>
        /// An overload taking the struct by ref. The IntPtr form above lets the caller pass a raw
        /// pointer instead.
        /// </summary>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetTempFromPixel(System.IntPtr phLFF, ref SDK_PIXEL pixel_info, ref SDK_ENV_INFO env_info, float[] temp);
        /// <summary>
        /// 红外图像融合（高温报警图像）(Image Hot warning fusion)
        /// </summary>
        /// <param name="phLFF">数据句柄</param>
        /// <param name="threshold">高温融合图像需要的高温区域温度阈值</param>
        /// <param name="pImgVis">可见光图像数据(pImgVis==NULL时表示为灰度图像)</param>
        /// <param name="pImgOut">输出图像数据</param>
        /// <returns>0成功 其他失败</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageHotFusion(System.IntPtr phLFF, ref TEMP_SPAN_THRESHOLD threshold, ref SDK_EXT_IMG pImgVis, ref SDK_EXT_IMG pImgOut);
        /// <summary>
        /// An overload that passes IntPtr.Zero as the visible image. Per the comment above, a null
        /// visible image gives a grayscale result.
        /// </summary>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageHotFusion(System.IntPtr phLFF, ref TEMP_SPAN_THRESHOLD threshold, System.IntPtr intPtr, ref SDK_EXT_IMG pImgOut);
        /// <summary>
        /// Vis3 s图像转灰度图像(Image is converted to grayscale image)
        /// </summary>
        /// <param name="pImgIn">需要进行灰度转化的图像(VIS3图像)</param>
        /// <param name="pImgOut">灰度转化后的图像</param>
        /// <returns>输入或者输出为空的时候，返回-0xB16E0002 </returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageGrayScale(ref SDK_EXT_IMG pImgIn, ref SDK_GRAY_IMG pImgOut);
        /// <summary>
        /// 图像混合叠加(Image Blending)
        /// </summary>
        /// <param name="phLFF">数据句柄</param>
        /// <param name="pImgOut">输出图像数据</param>
        /// <returns>0成功 其他失败</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageBlend(System.IntPtr phLFF, ref SDK_EXT_IMG pImgOut);
        /// <summary>
        /// 获取波形数据句柄(get wav information by wav data index)
        /// </summary>
        /// <param name="phLFF">总数据句柄</param>
        /// <param name="sequenceIndex">波形数据索引</param>
        /// <returns>波形对应数据句柄 NULL 操作失败</returns>
        [DllImport(dllPath)]
        public static extern System.IntPtr IR_SDK_IrSequenceHandle(System.IntPtr phLFF, int sequenceIndex);
        /// <summary>
        /// 获取波形数据信息(get wav description information)
        /// </summary>
        /// <param name="phLFF">总数据句柄</param>
        /// <param name="sequenceInfo">波形信息</param>
        /// <returns>0为正常 负数为操作失败(返回值见errdef.h)</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_IrSequenceInfo(System.IntPtr phLFF, ref IR_SEQUENCE_INFO sequenceInfo);
        /// <summary>
        /// 获取RAW数据(get raw data)
        /// </summary>
        /// <param name="phLFF">数据句柄</param>
        /// <param name="rawdata">原始数据</param>
        /// <returns>0成功 其他失败</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetRawData(System.IntPtr phLFF, ref SDK_IR_IMG rawdata);
        /// <summary>
        /// 输出到jpeg(exprot image(*.jpeg))
        /// </summary>
        /// <param name="pImgIn">数据结构体</param>
        /// <param name="filename">路径</param>
        /// <returns>0成功 其他失败</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageExport2Jpeg(ref SDK_EXT_IMG pImgIn, string filename);

        /// <summary>
        /// 输出到BMP(export image(*.bmp))
        /// </summary>
        /// <param name="pImgIn">数据结构体</param>
        /// <param name="filename">路径</param>
        /// <returns>0成功 其他失败</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageExport2Bmp(ref SDK_EXT_IMG pImgIn, string filename);

        /// <summary>
        /// /*输出到DLT*(export image(*.jpg))
        /// </summary>
        /// <param name="phLFF">数据句柄</param>
        /// <param name="pImgIn">数据结构体</param>
        /// <param name="filename">路径(1.带绝对路径的文件名 2.带绝对路径的文件夹路径)</param>
        /// <param name="takeTimestamp">时间戳</param>
        /// <returns>0成功 其他失败</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_ImageExport2DLT664(System.IntPtr phLFF, ref SDK_EXT_IMG pImgIn, string filename, string takeTimestamp);

        /// <summary>
        /// 获取温度数组格式类型(get rawdata type)
        /// </summary>
        /// <param name="phLFF">数据句柄</param>
        /// <param name="rawtype">数据类型 0：温度格式数组(默认) 1：脉冲数组类型</param>
        /// <returns>0：成功 其他：失败</returns>
        [DllImport(dllPath)]
        public static extern int IR_SDK_GetRawDataType(System.IntPtr phLFF, ref int rawtype);
    }
}
