/*
 * Wraps a native SDK for radiometric thermal image files. It validates and opens a file, selects a
 * frame, reads and writes typed data blocks (calibration, fusion, measurement shapes, palettes,
 * isotherms, notes), converts raw counts to temperatures, and renders IR, visible and fused
 * pictures as WPF bitmaps. The file handle comes from IR_SDK_Read or IR_SDK_ReadHeader, and the
 * frame handle from SetLCRVHandleFrame; most data calls go through the frame handle via
 * GetLcrDataOption and SetLcrDataOption. The expected order is IsCanLoad, then LoadLcrFile or
 * PreLoadLcrFile, then reads, and the IR and visible sizes set buffer sizes and FusionFactor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Renderer.Core;
using log4net;

namespace PCB_Client
{
    public class LCRSdkWapper : ILCRAccess
    {
        /// <summary>
        /// Path handed to the SDK by IsCanLoad, LoadLcrFile and PreLoadLcrFile; it is set only by
        /// the constructor, so one wrapper serves one file.
        /// </summary>
        private string fileName = string.Empty;
        /// <summary>
        /// Handle of the selected frame, from IR_SDK_IrSequenceHandle. Most data reads and writes
        /// use this one, and while it is zero those methods return false or null without calling
        /// the SDK.
        /// </summary>
        private IntPtr phLFFHandle = IntPtr.Zero;
        /// <summary>
        /// Handle of the opened file, from IR_SDK_Read or IR_SDK_ReadHeader. It is used for
        /// sequence info, frame selection and IR_SDK_Detory, and is set back to zero only after a
        /// successful destroy.
        /// </summary>
        private IntPtr phFileHandle = IntPtr.Zero;
        /// <summary>
        /// Holds only a positive validity result; after a failed check the SDK is asked again on
        /// the next IsCanLoad call.
        /// </summary>
        private bool isCanLoad = false;

        /// <summary>
        /// Range defaults of -20 to 200 that stay in force until GetAGCInfo reads the range stored
        /// in the file or a caller sets them.
        /// </summary>
        private double wideLowerTemp = -20;
        private double wideUpperTemp = 200;
        /// <summary>
        /// Set once InitIrImageInfo has read the IR size. From then on the size is not read again,
        /// not even after SetLCRVHandleFrame or DestroyLcrFile.
        /// </summary>
        private bool bIrRawImageInited = false;
        /// <summary>
        /// Set by InitVisibleImageResolution; GetVisibleImageFromRGB checks it so that the visible
        /// size is read only once.
        /// </summary>
        private bool bExtImageInited = false;

        /// <summary>
        /// IR sensor size and row stride as read from the IR image block. They size every IR, raw,
        /// temperature and fusion buffer in this class, and stay zero until InitIrImageInfo
        /// succeeds or a caller sets them.
        /// </summary>
        private ushort irRawImageWidth = 0;
        private ushort irRawImageHeight = 0;
        private ushort irRawImageStride = 0;

        /// <summary>
        /// Visible image size, zero until InitVisibleImageResolution succeeds or a caller sets it.
        /// FusionFactor treats a zero width as having no visible image.
        /// </summary>
        private ushort extImageWidth = 0;
        private ushort extImageHeight = 0;

        /// <summary>
        /// 当前帧的句柄
        /// </summary>
        public IntPtr FrameHandle
        {
            get { return phLFFHandle; }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        public int FrameRate { get; set; }
        public int FrameCount { get; set; }

        /// <summary>
        /// Fusion settings filled by GetFusionInfo and written back as a block by SetFusionInfo.
        /// </summary>
        private short yOffset;

        private short xOffset;

        private float zoomFactor;

        private int level;

        /// <summary>
        /// Per-frame caches behind AllTemperature, IRRaw and VoiceNote. SetLCRVHandleFrame and
        /// DestroyLcrFile clear them so that the next read asks the SDK again.
        /// </summary>
        private float[] allTemperature;

        private ushort[] irRaw;

        private byte[] voiceNote;

        /// <summary>
        /// Environment parameters read from the file the first time GetTemperatureFromRaw runs
        /// without explicit parameters. Later calls reuse them, and neither a frame change nor
        /// DestroyLcrFile clears them.
        /// </summary>
        private SDK_ENV_INFO? defaultParameterInfo;

        /// <summary>
        /// Calibration and sensor blocks captured from frame 0 during loading. SetLCRVHandleFrame
        /// writes them into later frames, which the code treats as having none of their own.
        /// </summary>
        private SDK_CALIB_INFO calibData;

        private SDK_SENSOR_INFO sensorData;

        /// <summary>
        /// Fixed isotherm colours that SnapToIsothermColor matches stored colours against; the
        /// constructor fills the list.
        /// </summary>
        private readonly List<Color> _isothermColors = new List<Color>();

        /// <summary>
        /// 融合级别
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }

            set
            {
                level = value;
            }
        }

        /// <summary>
        /// 变焦倍数
        /// </summary>
        public float ZoomFactor
        {
            get
            {
                return zoomFactor;
            }

            set
            {
                zoomFactor = value;
            }
        }

        /// <summary>
        /// 负位置增加往左，正位置增加往右
        /// </summary>
        public short XOffset
        {
            get
            {
                return xOffset;
            }

            set
            {
                xOffset = value;
            }
        }

        /// <summary>
        /// 负位置增加往上，正位置增加往下
        /// </summary>
        public short YOffset
        {
            get
            {
                return yOffset;
            }

            set
            {
                yOffset = value;
            }
        }

        /// <summary>
        /// 图片视场角X偏移
        /// </summary>
        public int IROffsetX { get; set; }

        /// <summary>
        /// 组合开始坐标X
        /// </summary>
        public short FirstFusionX { get; set; }

        /// <summary>
        /// 组合开始坐标Y
        /// </summary>
        public short FirstFusionY { get; set; }

        /// <summary>
        /// 组合结束坐标X
        /// </summary>
        public short LastFusionX { get; set; }

        /// <summary>
        /// 组合结束坐标Y
        /// </summary>
        public short LastFusionY { get; set; }

        public int ColorMode { get; set; }

        public bool UseBlending { get; set; }

        public float BlendLevel { get; set; }

        /// <summary>
        /// 混合融合模式：0-混合模式 1-明亮对比度模式 2-背景抠图
        /// </summary>
        public int FusionMode { get; set; }

        public short PipTransparency { get; set; }

        /// <summary>
        /// Zero until the FusionFactor getter first computes it; after that the computed value is
        /// kept for the life of the wrapper.
        /// </summary>
        private int fusionFactor;

        /// <summary>
        /// 画面大小比例
        /// </summary>
        public int FusionFactor
        {
            get
            {
                // The factor is the smallest whole scale per axis at which the IR image covers the
                // visible one, taking the larger of the two. For 640x480 over 160x120 both ratios
                // are 4, so the factor is 4; for 1280x720 over 384x288, ceil(3.33)=4 and
                // ceil(2.5)=3, giving 4. Because the value is kept, InitVisibleImageResolution has
                // to succeed before the first read, otherwise a zero visible width fixes the
                // factor at 1.
                if (fusionFactor < 1)
                {
                    if (this.ExtImageWidth != 0)
                    {
                        int h_factor = (int)Math.Ceiling((this.ExtImageWidth * 1.0 / this.IrRawImageWidth));

                        int v_factor = (int)Math.Ceiling((this.ExtImageHeight * 1.0 / this.IrRawImageHeight));
                        fusionFactor = Math.Max(h_factor, v_factor);
                    }
                    else
                    {
                        fusionFactor = 1;
                }
                }

                return fusionFactor;
            }
        }

        public ushort ExtImageHeight
        {
            get
            {
                return extImageHeight;
            }

            set
            {
                extImageHeight = value;
            }
        }

        public ushort ExtImageWidth
        {
            get
            {
                return extImageWidth;
            }

            set
            {
                extImageWidth = value;
            }
        }

        public ushort IrRawImageStride
        {
            get
            {
                return irRawImageStride;
            }

            set
            {
                irRawImageStride = value;
            }
        }

        public ushort[] IRRaw
        {
            get
            {
                // Read from the SDK once and kept until DestroyLcrFile clears it.
                return irRaw ?? (irRaw = this.GetIrRaw());
            }
        }

        public ushort IrRawImageHeight
        {
            get
            {
                return irRawImageHeight;
            }

            set
            {
                irRawImageHeight = value;
            }
        }

        public ushort IrRawImageWidth
        {
            get
            {
                return this.irRawImageWidth;
            }

            set
            {
                this.irRawImageWidth = value;
            }
        }

        public double WideLowerTemp
        {
            get
            {
                return this.wideLowerTemp;
            }

            set
            {
                this.wideLowerTemp = value;
            }
        }

        public double WideUpperTemp
        {
            get
            {
                return this.wideUpperTemp;
            }

            set
            {
                this.wideUpperTemp = value;
            }
        }

        public bool WideTempAuto { get; set; }

        public float[] AllTemperature
        {
            get
            {
                // This getter does not cache by itself. GetRawTemperature stores a successful
                // result in allTemperature, so later reads return that array, while a failure
                // leaves the field null and the next read tries again.
                return allTemperature ?? this.GetRawTemperature();
            }
        }

        public byte[] VoiceNote
        {
            get
            {
                // Cached like IRRaw. A file with no voice note yields null, so the SDK is queried
                // again on every read.
                return voiceNote ?? (voiceNote = this.GetVoiceNote());
            }
        }

        /// <summary>
        /// 是否是动态LCRV 格式
        /// </summary>
        public bool IsLCRV
        {
            get
            {
                // A sequence needs both a positive frame rate and more than one frame; GetLCRVInfo
                // fills both values, and DestroyLcrFile resets them to zero.
                return this.FrameRate > 0 && this.FrameCount > 1;
            }
        }

        public LCRSdkWapper(string fileName)
        {
            // Order matters: SnapToIsothermColor returns the first entry that matches.
            _isothermColors.AddRange(new Color[] { Colors.Red, Colors.Yellow, Colors.Blue, Colors.Green, Colors.Purple, Colors.Black, Colors.White });
            // Construction does not call the SDK; the file is first examined when IsCanLoad runs.
            this.fileName = fileName;
            this.isCanLoad = false;
        }

        /// <summary>
        /// 是否能够加载LCR文件
        /// </summary>
        public bool IsCanLoad()
        {
            if (this.isCanLoad)
            {
                return true;
            }

            // The SDK's validity check for the path; zero or a negative result counts as not
            // loadable.
            int n = LCRSdkDll.IR_SDK_FileFormatValid(this.fileName);
            if (n <= 0)
            {
                isCanLoad = false;
                return false;
            }

            isCanLoad = true;
            return true;
        }

        /// <summary>
        /// 加载LCR文件
        /// </summary>
        public bool LoadLcrFile()
        {
            //判断是否能打开文件
            if (!this.IsCanLoad())
            {
                return false;
            }

            // The order matters. The whole file is read first, then the sequence info sets
            // FrameRate and FrameCount, then frame 0 is selected so that phLFFHandle exists for
            // the calibration and sensor reads. The && chain stops at the first failing step.
            if (LCRSdkDll.IR_SDK_Read(this.fileName, ref this.phFileHandle) == 0
                && this.GetLCRVInfo()
                && this.SetLCRVHandleFrame(0))
            {
                //读取标定信息
                this.Get_CalibInfo();
                // Frame 0's blocks are kept in calibData and sensorData so that SetLCRVHandleFrame
                // can copy them into later frames.
                this.Get_SensorInfo();

                return true;
            }

            return false;
        }

        /// <summary>
        /// 预操作LCR文件，只加载辐射数据
        /// </summary>
        public bool PreLoadLcrFile()
        {
            if (!this.IsCanLoad())
            {
                return false;
            }

            // Same steps as LoadLcrFile, but the file is opened with IR_SDK_ReadHeader instead of
            // IR_SDK_Read.
            if (LCRSdkDll.IR_SDK_ReadHeader(this.fileName, ref this.phFileHandle) == 0)
            {
                //获取动态序列信息

                if (this.GetLCRVInfo())
                {
                    //设置第一帧为当前帧
                    if (this.SetLCRVHandleFrame(0))
                    {
                        this.Get_CalibInfo();
                        this.Get_SensorInfo();

                        return true;
                    }
                }
            }

            return false;
        }

        public int GetRawDataType()
        {
            int dataType = -1;
            // Returns the SDK's type code, or -1 when the call fails. -1 is also the starting
            // value of the out parameter.
            if (LCRSdkDll.IR_SDK_GetRawDataType(this.phFileHandle, ref dataType) == 0)
            {
                return dataType;
            }
            return -1;
        }

        /// <summary>
        /// 获取标定数据
        /// </summary>
        public void Get_CalibInfo()
        {
            // The block is reset before the read, so a failed read leaves a zeroed block rather
            // than data from an earlier file.
            this.calibData = new SDK_CALIB_INFO();
            this.GetLcrDataOption<SDK_CALIB_INFO>(SDK_DATA_TYPE.SDK_DATAID_CALIB_INFO, ref this.calibData);
        }

        /// <summary>
        /// 获取传感器配置数据
        /// </summary>
        public void Get_SensorInfo()
        {
            this.sensorData = new SDK_SENSOR_INFO();
            this.GetLcrDataOption<SDK_SENSOR_INFO>(SDK_DATA_TYPE.SDK_DATAID_SENSOR_INFO, ref this.sensorData);
        }

        /// <summary>
        /// 设置标定数据
        /// </summary>
        public void Set_CalibInfo()
        {
            // Writes the cached frame-0 block into the current frame; SetLCRVHandleFrame relies on
            // this for every frame after the first.
            this.SetLcrDataOption<SDK_CALIB_INFO>(SDK_DATA_TYPE.SDK_DATAID_CALIB_INFO, this.calibData);
        }

        /// <summary>
        /// 设置标定数据
        /// </summary>
        public void Set_CalibInfo(SDK_CALIB_INFO calib)
        {
            this.SetLcrDataOption<SDK_CALIB_INFO>(SDK_DATA_TYPE.SDK_DATAID_CALIB_INFO, calib);
        }

        /// <summary>
        /// 设置传感器配置数据
        /// </summary>
        public void Set_SensorInfo()
        {
            this.SetLcrDataOption<SDK_SENSOR_INFO>(SDK_DATA_TYPE.SDK_DATAID_SENSOR_INFO, this.sensorData);
        }

        /// <summary>
        /// 设置传感器配置数据
        /// </summary>
        public void Set_SensorInfo(SDK_SENSOR_INFO sensor)
        {
            this.SetLcrDataOption<SDK_SENSOR_INFO>(SDK_DATA_TYPE.SDK_DATAID_SENSOR_INFO, sensor);
        }

        /// <summary>
        /// 关闭之前打开的文件
        /// </summary>
        public bool DestroyLcrFile()
        {
            // The caches are dropped before the native call, so even if the destroy fails the
            // wrapper no longer hands out the old arrays.
            this.allTemperature = null;
            this.irRaw = null;
            this.voiceNote = null;
            this.FrameRate = this.FrameCount = 0;

            // Nothing is open, so the call counts as success.
            if (this.phFileHandle == IntPtr.Zero)
            {
                return true;
            }

            // Both handles are zeroed only on success; after a failed destroy they are kept, so
            // the call can be made again.
            if (LCRSdkDll.IR_SDK_Detory(ref this.phFileHandle) == 0)
            {
                this.phLFFHandle = IntPtr.Zero;
                this.phFileHandle = IntPtr.Zero;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取数据部分
        /// </summary>
        public bool GetLcrDataOption<T>(SDK_DATA_TYPE type, ref T data)
        {
            // With no frame selected there is nothing to read, so data is left unchanged and false
            // is returned.
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                // Mode 0 reads a block. The SDK puts a pointer to its copy of the block in pvData
                // and echoes the type; a different type is treated as failure so that the wrong
                // struct is never marshalled.
                var sdkData = new SDK_DATA
                {
                    enType = type
                };

                if (LCRSdkDll.IR_SDK_DataOption(this.phLFFHandle, ref sdkData, 0) != 0
                    || sdkData.enType != type)
                {
                    return false;
                }

                // The struct is copied out of SDK memory. Pointer members inside it are copied
                // only as addresses, which is why callers such as GetVisibleImageData and
                // GetVoiceNote copy the pointed-to bytes themselves.
                data = (T)Marshal.PtrToStructure(sdkData.pvData, typeof(T));
                return true;
            }
            catch (Exception e)
            {
                // Marshalling and SDK exceptions are logged and reported as false instead of being
                // thrown to the caller.
                LogHelper.WriteLog(e.Message);
            }
            return false;
        }

        /// <summary>
        /// 设置数据部分
        /// </summary>
        public bool SetLcrDataOption<T>(SDK_DATA_TYPE type, T data)
        {
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                // The block is copied into unmanaged memory and its address is placed in SDK_DATA;
                // mode 1 writes. Pointers inside T, such as pinned arrays set by callers, have to
                // stay valid until this call returns, which is why callers free their pins only
                // afterwards.
                IntPtr bufIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
                Marshal.StructureToPtr(data, bufIntPtr, false);

                var sdkData = new SDK_DATA
                {
                    enType = type,
                    pvData = bufIntPtr
                };
                IntPtr sdkDataIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SDK_DATA)));
                Marshal.StructureToPtr(sdkData, sdkDataIntPtr, false);
                //设置数据
                int ret = LCRSdkDll.IR_SDK_DataOption(this.phLFFHandle, ref sdkData, 1);

                // Both unmanaged buffers are freed after the SDK call returns, whether the write
                // succeeded or not.
                Marshal.FreeHGlobal(bufIntPtr);
                Marshal.FreeHGlobal(sdkDataIntPtr);
                if (ret != 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.Message);
            }

            return false;
        }

        /// <summary>
        /// 初始化红外图像的原始宽高
        /// </summary>
        public bool InitIrImageInfo()
        {
            // The size is read once per wrapper; later calls return at once.
            if (bIrRawImageInited)
            {
                return true;
            }

            // Fusion settings are read first, and a failure there stops the size read. A file
            // without a fusion block therefore leaves the IR size at zero and the flag unset.
            if (!this.GetFusionInfo())
            {
                return false;
            }

            //IR Image数据
            var irImg = new SDK_IR_IMG();
            if (!this.GetLcrDataOption<SDK_IR_IMG>(SDK_DATA_TYPE.SDK_DATAID_IR_IMG, ref irImg))
            {
                return false;
            }

            // These three values come from the file's IR block; GetIrRaw passes them back to the
            // SDK when it requests the counts.
            this.IrRawImageWidth = irImg.usWidth;
            this.IrRawImageHeight = irImg.usHeight;
            this.IrRawImageStride = irImg.usStride;

            bIrRawImageInited = true;
            return true;
        }

        /// <summary>
        /// 红外Raw数据
        /// </summary>
        public ushort[] GetIrRaw()
        {
            // The result is not checked. If the size stays unknown, width and height are zero and
            // the buffers below are empty.
            this.InitIrImageInfo();

            var irImg = new SDK_IR_IMG
            {
                usWidth = this.IrRawImageWidth,
                usHeight = this.IrRawImageHeight,
                usStride = this.IrRawImageStride,
            };

            // Two bytes per 16-bit count, so a 160x120 sensor needs 38400 bytes holding 19200
            // counts. The unmanaged buffer the SDK fills is freed on both the failure and the
            // success path.
            byte[] bytes = new byte[irImg.usWidth * irImg.usHeight * 2];
            IntPtr rawDataIntPtr = Marshal.AllocHGlobal(bytes.Length);
            irImg.pusData = rawDataIntPtr;
            if (LCRSdkDll.IR_SDK_GetRawData(this.phLFFHandle, ref irImg) != 0)
            {
                Marshal.FreeHGlobal(rawDataIntPtr);
                return null;
            }

            Marshal.Copy(rawDataIntPtr, bytes, 0, bytes.Length);
            ushort[] raws = new ushort[this.IrRawImageWidth * this.IrRawImageHeight];
            for (int i = 0; i < raws.Length; i++)
            {
                // BitConverter uses the machine's byte order, which is little-endian on x86 and
                // x64.
                raws[i] = BitConverter.ToUInt16(bytes, i * 2);
            }

            bytes = null;
            Marshal.FreeHGlobal(rawDataIntPtr);

            return raws;
        }

        /// <summary>
        /// 根据红外Raw数据获取温度
        /// </summary>
        /// <param name="parameter">如果为null,则使用系统默认值</param>
        public float[] GetTemperatureFromRaw(ushort[] raws, int width, int height, SDK_ENV_INFO? parameter = null)
        {
            if (raws == null)
            {
                return null;
            }

            var pixel = new SDK_PIXEL
            {
                width = (ushort)width,
                height = (ushort)height,
            };

            // Parameters are chosen in order: the caller's, then the cached default, then the
            // file's environment block, which is then cached for later calls.
            if (parameter == null)
            {
                parameter = this.defaultParameterInfo;
            }
            SDK_ENV_INFO pstParameter = parameter ?? new SDK_ENV_INFO();

            // Reached only when neither the caller nor the cache supplied parameters. A failed
            // read returns null before any conversion.
            if (parameter == null)
            {
                SDK_ENV_INFO defaultEnv = new SDK_ENV_INFO();
                if (!this.GetLcrDataOption(SDK_DATA_TYPE.SDK_DATAID_ENV_INFO, ref defaultEnv))
                {
                    return null;
                }
                pstParameter = defaultEnv;
                defaultParameterInfo = defaultEnv;
            }

            // Reflected temperature is taken from the window temperature, and window reflectivity
            // is set to what the window does not transmit, so a transmission of 0.9 gives 0.1.
            // Both overwrite whatever the parameters held.
            pstParameter.fReflTemp = pstParameter.fWinTemp;
            pstParameter.fWinRefl = 1.0f - pstParameter.fWinTrans;
            // One temperature per input count, so the output length equals raws.Length whatever
            // width and height say.
            float[] retval = new float[raws.Length];

            // The raw array is pinned while the SDK reads it, so the collector cannot move it.
            GCHandle pin = GCHandle.Alloc(raws, GCHandleType.Pinned);
            pixel.data = pin.AddrOfPinnedObject();
            int ret = LCRSdkDll.IR_SDK_GetTempFromPixel(this.phLFFHandle, ref pixel, ref pstParameter, retval);
            pin.Free();
            // Any non-zero result from the SDK yields null instead of a partly filled array.
            if (ret == 0)
            {
                return retval;
            }

            return null;
        }

        /// <summary>
        /// 初始化可见光图像
        /// </summary>
        public bool InitVisibleImageResolution()
        {
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                uint w = 0, h = 0;
                // Width and height come back as uint and are truncated to ushort below.
                if (LCRSdkDll.IR_SDK_GetVISImageSize(this.phLFFHandle, ref w, ref h) != 0)
                {
                    return false;
                }

                // These sizes feed FusionFactor, GetVisibleImage's decode width and
                // GetVisibleImageFromRGB's buffer.
                ExtImageWidth = (ushort)w;
                ExtImageHeight = (ushort)h;
                this.bExtImageInited = true;
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.Message);
            }
            return false;
        }

        /// <summary>
        /// 获取红外图片
        /// </summary>
        public byte[] GetIrImageData(float factor = 1.0f)
        {
            // A frame is needed, and the IR size is read here if that has not happened yet,
            // because it sets the output dimensions.
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                if (!this.bIrRawImageInited)
                {
                    if (!this.InitIrImageInfo())
                    {
                        return null;
                    }
                }

                // A factor of zero or below falls back to 1. Above 1 only the whole part is used,
                // so 2.7 scales by 2; below 1 the image shrinks, so 0.5 halves it.
                float fFactor = factor;
                if (fFactor <= 0)
                {
                    fFactor = 1.0f;
                }
                else if (fFactor > 1)
                {
                    fFactor = (int)fFactor;
                }

                var extImg = new SDK_EXT_IMG
                {
                    usWidth = (ushort)(this.IrRawImageWidth * fFactor),
                    usHeight = (ushort)(this.IrRawImageHeight * fFactor),
                    usStride = (ushort)((ushort)(this.IrRawImageWidth * fFactor) * 3),
                };

                // The image is BGR with 3 bytes per pixel, scaled on both axes. For 160x120 at
                // factor 2 the size is 320*3*240 = 230400 bytes.
                byte[] image = new byte[extImg.usStride * extImg.usHeight];
                // The buffer is pinned only for the SDK call; the rendered BGR bytes stay in the
                // managed array that is returned.
                GCHandle pin = GCHandle.Alloc(image, GCHandleType.Pinned);
                extImg.pucData = pin.AddrOfPinnedObject();
                int ret = LCRSdkDll.IR_SDK_GetIRImage(this.phLFFHandle, ref extImg);
                pin.Free();
                if (ret != 0)
                {
                    return null;
                }

                return image;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 获取红外图片
        /// </summary>
        /// <param name="factor">图片缩放比率，默认为1，如果大于1则是放大比率，如果小于1，则是缩放比率</param>
        public WriteableBitmap GetIrImage(float factor = 1.0f)
        {
            try
            {
                byte[] image = this.GetIrImageData(factor);

                if (image == null)
                {
                    return null;
                }

                // Same normalisation as GetIrImageData, repeated so the bitmap matches the buffer.
                // With factor 2.7 both use 2, so a 160x120 sensor gives a 320x240 bitmap.
                float fFactor = factor;
                if (fFactor <= 0)
                {
                    fFactor = 1.0f;
                }
                else if (fFactor > 1)
                {
                    fFactor = (int)fFactor;
                }

                var irImg = new WriteableBitmap((ushort)(this.IrRawImageWidth * fFactor), (ushort)(this.IrRawImageHeight * fFactor), 96, 96, PixelFormats.Bgr24, null);
                irImg.Lock();
                //将图片填充数据区
                irImg.WritePixels(new Int32Rect(0, 0, irImg.PixelWidth, irImg.PixelHeight), image, irImg.PixelWidth * 3, 0);
                irImg.Unlock();

                return irImg;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.Message);
            }

            return null;
        }

        //获取融合伪彩图
        public WriteableBitmap GetNewIrImage(float factor = 1.0f)
        {
            // The scale comes from FusionFactor, so this pseudo-colour image matches the fused and
            // visible sizes. With 160x120 IR and a factor of 4, the buffer holds 640*480*3 =
            // 921600 bytes.
            float fFactor = this.FusionFactor;
            if (fFactor <= 0)
            {
                fFactor = 1.0f;
            }

            try
            {
                var extImg = new SDK_EXT_IMG
                {
                    usWidth = (ushort)(this.IrRawImageWidth * (int)fFactor),
                    usHeight = (ushort)(this.IrRawImageHeight * (int)fFactor),
                    usStride = (ushort)(this.IrRawImageWidth * 3 * (int)fFactor),
                };

                byte[] image = new byte[this.IrRawImageWidth * this.IrRawImageHeight * 3 * (int)fFactor * (int)fFactor];
                GCHandle pin = GCHandle.Alloc(image, GCHandleType.Pinned);
                extImg.pucData = pin.AddrOfPinnedObject();
                // The SDK renders into the pinned buffer. The pin is released right after the
                // call, and only managed code reads the bytes after that.
                int ret = LCRSdkDll.IR_SDK_NewImage(this.phLFFHandle, ref extImg);
                pin.Free();
                if (ret == 0 && image != null)
                {
                    var irImg = new WriteableBitmap((int)extImg.usWidth, (int)extImg.usHeight, 96, 96, PixelFormats.Bgr24, null);
                    irImg.Lock();
                    //将图片填充数据区
                    irImg.WritePixels(new Int32Rect(0, 0, irImg.PixelWidth, irImg.PixelHeight), image, irImg.BackBufferStride, 0);
                    irImg.Unlock();

                    return irImg;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取可见光数据
        /// </summary>
        public byte[] GetVisibleImageData()
        {
            // The stored visible picture is kept encoded, as GetVisibleImage decodes it. uiLen is
            // its byte count, and an empty block or a null pointer yields null.
            SDK_VIS_IMG sdkVisImg = new SDK_VIS_IMG();
            if (!this.GetLcrDataOption<SDK_VIS_IMG>(SDK_DATA_TYPE.SDK_DATAID_VIS_IMG, ref sdkVisImg)
                || sdkVisImg.uiLen == 0
                || sdkVisImg.pucData == IntPtr.Zero)
            {
                return null;
            }

            byte[] visImage = new byte[sdkVisImg.uiLen];
            //使用Marshal.Copy(IntPtr, byte[], int, int)效率会更高
            Marshal.Copy(sdkVisImg.pucData, visImage, 0, visImage.Length);

            return visImage;
        }

        /// <summary>
        /// 获取可见光照片
        /// </summary>
        public WriteableBitmap GetVisibleImage()
        {
            byte[] data = this.GetVisibleImageData();

            if (data == null)
            {
                return null;
            }

            using (MemoryStream memStream = new MemoryStream(data, false))
            {
                BitmapImage bmImage = new BitmapImage();

                // Decoding is scaled to the known visible width, or to 640 when the size is
                // unknown. When only DecodePixelWidth is given, WPF keeps the aspect ratio.
                int decodeWidth = 640;
                if (this.ExtImageWidth > 0)
                {
                    decodeWidth = this.ExtImageWidth;
                }

                bmImage.BeginInit();
                bmImage.StreamSource = memStream;
                bmImage.DecodePixelWidth = decodeWidth; //按照宽度来进行自动设置高度
                bmImage.EndInit();

                // The decoded image is copied into an editable WriteableBitmap.
                return new WriteableBitmap(bmImage);
            }
        }

        /// <summary>
        /// 获取可见光照片
        /// </summary>
        public WriteableBitmap GetExtImage()
        {
            SDK_EXT_IMG sdkExtImg = new SDK_EXT_IMG();
            // A zero width or height, or a null pointer, in the stored block means there is no
            // pixel image, so null is returned.
            if (!this.GetLcrDataOption<SDK_EXT_IMG>(SDK_DATA_TYPE.SDK_DATAID_EXT_IMG, ref sdkExtImg)
                || sdkExtImg.usWidth == 0 || sdkExtImg.usHeight == 0 || sdkExtImg.pucData == IntPtr.Zero)
            {
                return null;
            }

            // Rows are read as tightly packed BGR at 3 bytes per pixel, so 640x480 copies 921600
            // bytes out of SDK memory.
            byte[] image = new byte[sdkExtImg.usHeight * sdkExtImg.usWidth * 3];
            Marshal.Copy(sdkExtImg.pucData, image, 0, image.Length);

            var visImg = new WriteableBitmap((int)sdkExtImg.usWidth, (int)sdkExtImg.usHeight, 96, 96, PixelFormats.Bgr24, null);
            visImg.Lock();
            //将图片填充数据区
            visImg.WritePixels(new Int32Rect(0, 0, visImg.PixelWidth, visImg.PixelHeight), image, visImg.BackBufferStride, 0);
            visImg.Unlock();
            // Freezing makes the bitmap read-only and lets threads other than the creating one use
            // it.
            visImg.Freeze();

            return visImg;
        }

        /// <summary>
        /// 从RGB数据生成可见光照片
        /// </summary>
        public WriteableBitmap GetVisibleImageFromRGB()
        {
            try
            {
                // The visible size has to be known before the buffer can be allocated; it is read
                // only once.
                if (!this.bExtImageInited)
                {
                    if (!this.InitVisibleImageResolution())
                    {
                        return null;
                    }
                }

                var sdkExtImg = new SDK_EXT_IMG
                {
                    usWidth = this.ExtImageWidth,
                    usHeight = this.ExtImageHeight,
                    usStride = (ushort)(this.ExtImageWidth * 3)
                };

                // The buffer is width*3 per row times the height, e.g. 640x480 gives 921600 bytes.
                byte[] image = new byte[sdkExtImg.usStride * this.ExtImageHeight];
                GCHandle pin = GCHandle.Alloc(image, GCHandleType.Pinned);
                sdkExtImg.pucData = pin.AddrOfPinnedObject();
                int ret = LCRSdkDll.IR_SDK_GetVISImage(this.phLFFHandle, ref sdkExtImg);
                pin.Free();
                if (ret == 0
                    && image != null)
                {
                    var visImg = new WriteableBitmap((int)sdkExtImg.usWidth, (int)sdkExtImg.usHeight, 96, 96, PixelFormats.Bgr24, null);
                    visImg.Lock();
                    //将图片填充数据区
                    visImg.WritePixels(new Int32Rect(0, 0, visImg.PixelWidth, visImg.PixelHeight), image, (int)sdkExtImg.usStride, 0);
                    visImg.Unlock();

                    return visImg;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取红外图像的高清融合图像(情况之一，图片叠加)
        /// </summary>
        public WriteableBitmap GetBlendIrImage(float factor = 1.0f)
        {
            // Values of zero or below fall back to 1, and only the whole part of the factor is
            // used. Factor 2 on 160x120 gives a 320x240 image and a buffer of 160*120*3*4 = 230400
            // bytes.
            float fFactor = factor;
            if (fFactor <= 0)
            {
                fFactor = 1.0f;
            }

            try
            {
                var extImg = new SDK_EXT_IMG
                {
                    usWidth = (ushort)(this.IrRawImageWidth * (int)fFactor),
                    usHeight = (ushort)(this.IrRawImageHeight * (int)fFactor),
                    usStride = (ushort)(this.IrRawImageWidth * 3 * (int)fFactor),
                };

                byte[] image = new byte[this.IrRawImageWidth * this.IrRawImageHeight * 3 * (int)fFactor * (int)fFactor];
                GCHandle pin = GCHandle.Alloc(image, GCHandleType.Pinned);
                extImg.pucData = pin.AddrOfPinnedObject();
                // The SDK writes the blended image into the pinned buffer, and the pin is released
                // before the bitmap is built.
                int ret = LCRSdkDll.IR_SDK_ImageBlend(this.phLFFHandle, ref extImg);
                pin.Free();
                if (ret == 0 && image != null)
                {
                    WriteableBitmap irImg = new WriteableBitmap((int)extImg.usWidth, (int)extImg.usHeight, 96, 96, PixelFormats.Bgr24, null);
                    irImg.Lock();
                    //将图片填充数据区
                    irImg.WritePixels(new Int32Rect(0, 0, irImg.PixelWidth, irImg.PixelHeight), image, irImg.BackBufferStride, 0);
                    irImg.Unlock();

                    return irImg;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取灰色的可见光照片数据
        /// </summary>
        public WriteableBitmap GetGrayVisibleImage(WriteableBitmap img)
        {
            // Input of any format is first converted to 24-bit BGR, since the SDK image struct is
            // filled with 3 bytes per pixel.
            FormatConvertedBitmap fcbVisImg = new FormatConvertedBitmap(img, PixelFormats.Bgr24, null, 0);
            byte[] imgRaws = new byte[fcbVisImg.PixelWidth * fcbVisImg.PixelHeight * 3];
            fcbVisImg.CopyPixels(imgRaws, fcbVisImg.PixelWidth * 3, 0);

            // Sizes are in pixels, as copied above; a bitmap that is not 96 DPI has a different
            // size in device-independent units.
            GCHandle pin = GCHandle.Alloc(imgRaws, GCHandleType.Pinned);
            var extImage = new SDK_EXT_IMG
            {
                usWidth = (ushort)fcbVisImg.PixelWidth,
                usHeight = (ushort)fcbVisImg.PixelHeight,
                usStride = (ushort)((ushort)fcbVisImg.PixelWidth * 3),
                pucData = pin.AddrOfPinnedObject()
            };

            var grayImg = new SDK_GRAY_IMG
            {
                usWidth = (ushort)fcbVisImg.PixelWidth,
                usHeight = (ushort)fcbVisImg.PixelHeight,
                usStride = (ushort)(fcbVisImg.PixelWidth),
            };

            // The gray output has one byte per pixel, and its stride equals the width.
            byte[] grayRaws = new byte[grayImg.usWidth * grayImg.usHeight];
            GCHandle grayPin = GCHandle.Alloc(grayRaws, GCHandleType.Pinned);
            grayImg.pucData = grayPin.AddrOfPinnedObject();
            // Both buffers stay pinned across the SDK call and are released before the result is
            // read.
            int ret = LCRSdkDll.IR_SDK_ImageGrayScale(ref extImage, ref grayImg);
            pin.Free();
            grayPin.Free();
            if (ret == 0 && grayRaws != null)
            {
                var grayImage = new WriteableBitmap((int)grayImg.usWidth, (int)grayImg.usHeight, 96, 96, PixelFormats.Gray8, null);
                grayImage.Lock();
                //将图片填充数据区
                grayImage.WritePixels(new Int32Rect(0, 0, grayImage.PixelWidth, grayImage.PixelHeight), grayRaws, grayImage.BackBufferStride, 0);
                grayImage.Unlock();

                return grayImage;
            }

            return null;
        }

        /// <summary>
        /// 获取融合信息
        /// </summary>
        public bool GetFusionInfo()
        {
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return false;
            }

            SDK_FUSION fusion = new SDK_FUSION();
            if (this.GetLcrDataOption<SDK_FUSION>(SDK_DATA_TYPE.SDK_DATAID_FUSION, ref fusion))
            {
                // Zero values get defaults, level 50 and zoom 1, so a zoom of zero is not stored
                // in ZoomFactor.
                this.Level = fusion.bLevel > 0 ? fusion.bLevel : 50;
                this.ZoomFactor = fusion.zoomFactor == 0 ? 1f : fusion.zoomFactor;
                this.XOffset = fusion.xpanVal;
                this.YOffset = fusion.ypanVal;
                this.IROffsetX = fusion.iIROffsetX;
                this.FusionMode = fusion.fusionMode;

                this.FirstFusionX = fusion.firstFusionX;
                this.FirstFusionY = fusion.firstFusionY;

                this.LastFusionX = fusion.lastFusionX;
                this.LastFusionY = fusion.lastFusionY;

                this.ColorMode = (int)fusion.colorMode;
                // Only the byte value 1 counts as blending switched on; any other value reads as
                // off.
                this.UseBlending = fusion.useBlending == (byte)1;
                this.BlendLevel = fusion.blend;
                this.PipTransparency = fusion.pipTransparency;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取红外图像的高清融合图像(情况之一，热点)
        /// </summary>
        public WriteableBitmap GetHotFusionImage(float lowLimit, float upperLimit, int thres_type, float factor = 1.0f)
        {
            // The span carries the temperature limits, and thres_type is cast directly to the
            // SDK's threshold enum.
            TEMP_SPAN_THRESHOLD span = new TEMP_SPAN_THRESHOLD
            {
                thres_type = (TS_THRESHOLD_TYPE)thres_type,
                lower_limit = lowLimit,
                upper_limit = upperLimit
            };

            // The output is sized by FusionFactor, as in GetNewIrImage; zero or below falls back
            // to 1.
            float fFactor = this.FusionFactor;
            if (fFactor <= 0)
            {
                fFactor = 1.0f;
            }

            SDK_EXT_IMG stOutImg = new SDK_EXT_IMG
            {
                usWidth = (ushort)(this.IrRawImageWidth * (int)fFactor),
                usHeight = (ushort)(this.IrRawImageHeight * (int)fFactor),
                usStride = (ushort)(this.IrRawImageWidth * 3 * (int)fFactor),
            };
            byte[] image = new byte[this.IrRawImageWidth * this.IrRawImageHeight * 3 * (int)fFactor * (int)fFactor];
            GCHandle pin = GCHandle.Alloc(image, GCHandleType.Pinned);
            stOutImg.pucData = pin.AddrOfPinnedObject();
            // IntPtr.Zero is passed where a visible image would go; the overload below passes the
            // caller's bitmap instead.
            int ret = LCRSdkDll.IR_SDK_ImageHotFusion(this.phLFFHandle, ref span, IntPtr.Zero, ref stOutImg);
            pin.Free();
            if (ret == 0)
            {
                if (image == null)
                {
                    return null;
                }

                WriteableBitmap irImg = new WriteableBitmap((int)stOutImg.usWidth, (int)stOutImg.usHeight, 96, 96, PixelFormats.Bgr24, null);
                irImg.Lock();
                //将图片填充数据区
                irImg.WritePixels(new Int32Rect(0, 0, irImg.PixelWidth, irImg.PixelHeight), image, irImg.BackBufferStride, 0);
                irImg.Unlock();

                return irImg;
            }

            return null;
        }

        /// <summary>
        /// 获取红外图像的高清融合图像(情况之一，热点)
        /// </summary>
        public WriteableBitmap GetHotFusionImage(WriteableBitmap visImg, float lowLimit, float upperLimit, int thres_type, float factor = 1.0f)
        {
            // The visible bitmap gets the same BGR conversion and pinning as in
            // GetGrayVisibleImage. Both pins stay in place until the SDK call returns.
            FormatConvertedBitmap fcbVisImg = new FormatConvertedBitmap(visImg, PixelFormats.Bgr24, null, 0);
            byte[] visImgRaws = new byte[fcbVisImg.PixelWidth * fcbVisImg.PixelHeight * 3];
            fcbVisImg.CopyPixels(visImgRaws, fcbVisImg.PixelWidth * 3, 0);

            // Sizes are in pixels, as copied above, whatever the bitmap's DPI.
            GCHandle visPin = GCHandle.Alloc(visImgRaws, GCHandleType.Pinned);
            var extImage = new SDK_EXT_IMG
            {
                usWidth = (ushort)fcbVisImg.PixelWidth,
                usHeight = (ushort)fcbVisImg.PixelHeight,
                usStride = (ushort)((ushort)fcbVisImg.PixelWidth * 3),
                pucData = visPin.AddrOfPinnedObject()
            };

            TEMP_SPAN_THRESHOLD span = new TEMP_SPAN_THRESHOLD
            {
                thres_type = (TS_THRESHOLD_TYPE)thres_type,
                lower_limit = lowLimit,
                upper_limit = upperLimit
            };

            float fFactor = this.FusionFactor;
            if (fFactor <= 0)
            {
                fFactor = 1.0f;
            }

            SDK_EXT_IMG stOutImg = new SDK_EXT_IMG
            {
                usWidth = (ushort)(this.IrRawImageWidth * (int)fFactor),
                usHeight = (ushort)(this.IrRawImageHeight * (int)fFactor),
                usStride = (ushort)(this.IrRawImageWidth * 3 * (int)fFactor),
            };
            byte[] image = new byte[this.IrRawImageWidth * this.IrRawImageHeight * 3 * (int)fFactor * (int)fFactor];
            GCHandle pin = GCHandle.Alloc(image, GCHandleType.Pinned);
            stOutImg.pucData = pin.AddrOfPinnedObject();
            int ret = LCRSdkDll.IR_SDK_ImageHotFusion(this.phLFFHandle, ref span, ref extImage, ref stOutImg);
            pin.Free();
            visPin.Free();
            if (ret == 0)
            {
                if (image == null)
                {
                    return null;
                }

                WriteableBitmap irImg = new WriteableBitmap((int)stOutImg.usWidth, (int)stOutImg.usHeight, 96, 96, PixelFormats.Bgr24, null);
                irImg.Lock();
                //将图片填充数据区
                irImg.WritePixels(new Int32Rect(0, 0, irImg.PixelWidth, irImg.PixelHeight), image, irImg.BackBufferStride, 0);
                irImg.Unlock();

                return irImg;
            }

            return null;
        }

        /// <summary>
        /// 获取红外图像的高清融合图像(情况之一，画幅融合)
        /// </summary>
        public WriteableBitmap GetFusionImage(float factor = 1.0f)
        {
            // Unlike GetNewIrImage, the scale here comes from the argument, and only its whole
            // part is used.
            float fFactor = factor;
            if (fFactor <= 0)
            {
                fFactor = 1.0f;
            }

            var extImg = new SDK_EXT_IMG
            {
                usWidth = (ushort)(this.IrRawImageWidth * (int)fFactor),
                usHeight = (ushort)(this.IrRawImageHeight * (int)fFactor),
                usStride = (ushort)(this.IrRawImageWidth * 3 * (int)fFactor),
            };

            byte[] image = new byte[this.IrRawImageWidth * this.IrRawImageHeight * 3 * (int)fFactor * (int)fFactor];

            GCHandle pin = GCHandle.Alloc(image, GCHandleType.Pinned);
            extImg.pucData = pin.AddrOfPinnedObject();
            int ret = LCRSdkDll.IR_SDK_ImageFusion(this.phLFFHandle, ref extImg);
            pin.Free();
            if (ret == 0)
            {
                if (image == null)
                {
                    return null;
                }

                WriteableBitmap irImg = new WriteableBitmap(this.IrRawImageWidth * (int)fFactor, this.IrRawImageHeight * (int)fFactor, 96, 96, PixelFormats.Bgr24, null);
                irImg.Lock();
                //将图片填充数据区
                irImg.WritePixels(new Int32Rect(0, 0, irImg.PixelWidth, irImg.PixelHeight), image, irImg.BackBufferStride, 0);
                irImg.Unlock();

                return irImg;
            }

            return null;
        }

        /// <summary>
        /// 获取温度矩阵
        /// </summary>
        public float[] GetRawTemperature()
        {
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return null;
            }

            // The IR size sets how many values the SDK fills, so it is read first if needed.
            if (!this.bIrRawImageInited && !this.InitIrImageInfo())
            {
                return null;
            }

            int pixCnt = this.IrRawImageHeight * this.irRawImageWidth;
            float[] pTArray = new float[pixCnt];
            // The SDK fills pixCnt floats for the current frame, and on success the array becomes
            // the AllTemperature cache.
            if (LCRSdkDll.IR_SDK_GetTemp(this.phLFFHandle, (uint)pixCnt, pTArray) == 0)
            {
                this.allTemperature = pTArray;
                return pTArray;
            }

            return null;
        }

        /// <summary>
        /// 根据当前帧和可变参数获取温度
        /// </summary>
        public float[] GetLocalParaTemperature(SDK_ENV_INFO parameter)
        {
            SDK_PIXEL pixel = new SDK_PIXEL
            {
                width = this.IrRawImageWidth,
                height = this.IrRawImageHeight
            };

            // Same adjustment as in GetTemperatureFromRaw: reflected temperature becomes the
            // window temperature, and window reflectivity becomes 1 minus transmission. The SDK
            // call then receives IntPtr.Zero in place of a pixel block and fills width*height
            // values.
            SDK_ENV_INFO pstParameter = parameter;
            pstParameter.fReflTemp = pstParameter.fWinTemp;
            pstParameter.fWinRefl = 1.0f - pstParameter.fWinTrans;

            ushort[] ucRawArray = new ushort[pixel.width * pixel.height];
            pixel.data = Marshal.UnsafeAddrOfPinnedArrayElement(ucRawArray, 0);

            float[] retval = new float[this.IrRawImageWidth * this.IrRawImageHeight];

            if (LCRSdkDll.IR_SDK_GetTempFromPixel(this.phLFFHandle, IntPtr.Zero, ref pstParameter, retval) == 0)
            {
                return retval;
            }

            return null;
        }

        /// <summary>
        /// 获取测温区域信息
        /// </summary>
        public unsafe MeasureArea[] GetMeasureInfo()
        {
            SDK_MEASURE measure = new SDK_MEASURE();
            if (this.GetLcrDataOption<SDK_MEASURE>(SDK_DATA_TYPE.SDK_DATAID_MEASURE, ref measure)
                && measure.uiNum > 0)
            {
                // The uiNum objects are copied from SDK memory as one block, and each slice is
                // then marshalled on its own. With 3 objects of size s, the block is 3s bytes and
                // object n starts at n*s.
                var measureAreas = new MeasureArea[measure.uiNum];

                //数组指针
                int size = Marshal.SizeOf(typeof(SDK_PSTOBJECT));
                var others = new byte[size * measure.uiNum];
                Marshal.Copy(measure.pstObject, others, 0, others.Length);

                for (var n = 0L; n < measure.uiNum; n++)
                {
                    byte[] objectBytes = new byte[size];
                    Array.Copy(others, n * size, objectBytes, 0, objectBytes.Length);
                    var pstObj = (SDK_PSTOBJECT)BytesToStruct(objectBytes, typeof(SDK_PSTOBJECT));

                    //区域数据
                    measureAreas[n] = new MeasureArea
                    {
                        Type = pstObj.enType
                    };

                    // Shape geometry sits in a fixed byte area that is read according to the type.
                    // Spots give one point; lines and ellipses give two. A box stored as x 10 and
                    // width 20 becomes XList 10 and 30.
                    switch (pstObj.enType)
                    {
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_SPOT:
                            var spot = (SDK_SPOT)BytesToStruct(pstObj.stockData.abData, typeof(SDK_SPOT));
                            measureAreas[n].XList.Add(spot.usX);
                            measureAreas[n].YList.Add(spot.usY);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_LINE:
                            var line = (SDK_LINE)BytesToStruct(pstObj.stockData.abData, typeof(SDK_LINE));
                            measureAreas[n].XList.Add(line.xstart);
                            measureAreas[n].XList.Add(line.xend);
                            measureAreas[n].YList.Add(line.ystart);
                            measureAreas[n].YList.Add(line.yend);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_BOX:
                            var rect = (SDK_BOX)BytesToStruct(pstObj.stockData.abData, typeof(SDK_BOX));
                            measureAreas[n].XList.Add(rect.usX);
                            measureAreas[n].XList.Add(rect.usX + rect.usWidth);
                            measureAreas[n].YList.Add(rect.usY);
                            measureAreas[n].YList.Add(rect.usY + rect.usHeight);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_ELLIPSE:
                            var ellipse = (SDK_ELLIPSE)BytesToStruct(pstObj.stockData.abData, typeof(SDK_ELLIPSE));
                            measureAreas[n].XList.Add(ellipse.x1);
                            measureAreas[n].XList.Add(ellipse.x2);
                            measureAreas[n].YList.Add(ellipse.y1);
                            measureAreas[n].YList.Add(ellipse.y2);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYGON:
                            var polygon = (SDK_POLYGON)BytesToStruct(pstObj.stockData.abData, typeof(SDK_POLYGON));
                            // Vertex arrays are read through the pointer held in the block, cnt
                            // entries each; this pointer access is why the method is marked
                            // unsafe.
                            var psVertex = (SDK_VERTEX*)polygon.pData.ToPointer();

                            for (var i = 0L; i < polygon.cnt; i++)
                            {
                                var sdkVertex = psVertex[i];
                                measureAreas[n].XList.Add(sdkVertex.x);
                                measureAreas[n].YList.Add(sdkVertex.y);
                            }

                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYLINE:
                            var polyline = (SDK_POLYGON)BytesToStruct(pstObj.stockData.abData, typeof(SDK_POLYGON));
                            var polylineVs = (SDK_VERTEX*)polyline.pData.ToPointer();

                            for (var i = 0L; i < polyline.cnt; i++)
                            {
                                var sdkVertex = polylineVs[i];
                                measureAreas[n].XList.Add(sdkVertex.x);
                                measureAreas[n].YList.Add(sdkVertex.y);
                            }

                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_PENCIL:
                            var pencil = (SDK_POLYGON)BytesToStruct(pstObj.stockData.abData, typeof(SDK_POLYGON));
                            var pencilVs = (SDK_VERTEX*)pencil.pData.ToPointer();

                            for (var i = 0L; i < pencil.cnt; i++)
                            {
                                var sdkVertex = pencilVs[i];
                                measureAreas[n].XList.Add(sdkVertex.x);
                                measureAreas[n].YList.Add(sdkVertex.y);
                            }
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_OTHERS:
                            break;
                        default:
                            break;
                    }

                    // Label, emissivity, distance and reflected temperature are copied for every
                    // object, including unknown types, which keep empty coordinate lists.
                    measureAreas[n].Name = pstObj.stLabel.acName;
                    measureAreas[n].NameX = pstObj.stLabel.usX;
                    measureAreas[n].NameY = pstObj.stLabel.usY;
                    measureAreas[n].Emiss = pstObj.emiss;
                    measureAreas[n].Dist = pstObj.dist;
                    measureAreas[n].RelfTemp = pstObj.relf_temp;
                }

                return measureAreas;
            }

            return null;
        }

        /// <summary>
        /// 获取预置的调色板
        /// </summary>
        public System.Windows.Media.Color[] GetCustomColorPalette()
        {
            SDK_CUSTOM_PALETTE customPalette = new SDK_CUSTOM_PALETTE();
            if (this.GetLcrDataOption<SDK_CUSTOM_PALETTE>(SDK_DATA_TYPE.SDK_DATAID_CUSTOM_PALETTE, ref customPalette))
            {
                // A count of zero or below yields null, before anything is copied from color_list.
                if (customPalette.color_num <= 0)
                {
                    return null;
                }

                int size = Marshal.SizeOf(typeof(COLOR_ITEM));
                System.Windows.Media.Color[] iso = new System.Windows.Media.Color[customPalette.color_num];
                byte[] others = new byte[customPalette.color_num * size];
                Marshal.Copy(customPalette.color_list, others, 0, others.Length);

                for (int i = 0; i < customPalette.color_num; i++)
                {
                    byte[] colorBytes = new byte[size];
                    Array.Copy(others, i * size, colorBytes, 0, colorBytes.Length);
                    COLOR_ITEM color = (COLOR_ITEM)BytesToStruct(colorBytes, typeof(COLOR_ITEM));
                    // Only r, g and b are read from each item, and alpha is fixed at 0xFF so every
                    // colour is opaque.
                    iso[i] = System.Windows.Media.Color.FromArgb(0xff, color.r, color.g, color.b);
                }

                return iso;
            }

            return null;
        }

        public int GetColorPaletteIndex()
        {
            SDK_PALETTE paleteInfo = new SDK_PALETTE();
            if (this.GetLcrDataOption<SDK_PALETTE>(SDK_DATA_TYPE.SDK_DATAID_PALETTE, ref paleteInfo))
            {
                // bMode is a byte, and any value above 18 is replaced by 2. Since 2 is also
                // returned when the read fails, callers always get a value from 0 to 18.
                if (paleteInfo.bMode > 18) //统一错误值的默认值
                {
                    paleteInfo.bMode = 2;
                }
                return paleteInfo.bMode;
            }

            return 2;
        }

        public bool SetColorPaletteIndex(int paletteIdx)
        {
            // The index is truncated to a byte, so 256 would be written as 0.
            SDK_PALETTE paleteInfo = new SDK_PALETTE
            {
                bMode = (byte)paletteIdx,
            };

            if (this.SetLcrDataOption<SDK_PALETTE>(SDK_DATA_TYPE.SDK_DATAID_PALETTE, paleteInfo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置预置的调色板
        /// </summary>
        public bool SetCustomColorPalette(System.Windows.Media.Color[] colour)
        {
            // A null array returns false without writing anything to the file.
            if (colour != null)
            {
            SDK_CUSTOM_PALETTE customPalette = new SDK_CUSTOM_PALETTE();
            customPalette.color_num = colour.Length;

            var palItems = new COLOR_ITEM[customPalette.color_num];

            for (int i = 0; i < colour.Length; i++)
            {
                palItems[i] = new COLOR_ITEM
                {
                    r = colour[i].R,
                    g = colour[i].G,
                    b = colour[i].B,
                };
            }

            // The item array stays pinned while SetLcrDataOption copies the block and calls the
            // SDK, so color_list points at live data; it is released right after.
            GCHandle pin = GCHandle.Alloc(palItems, GCHandleType.Pinned);
            IntPtr itemIntPtr = pin.AddrOfPinnedObject();

            customPalette.color_list = itemIntPtr;
            bool set = this.SetLcrDataOption<SDK_CUSTOM_PALETTE>(SDK_DATA_TYPE.SDK_DATAID_CUSTOM_PALETTE, customPalette);
            pin.Free();
            if (set)
            {
                return true;
            }
            }

            return false;
        }

        /// <summary>
        /// 获取AGC信息
        /// </summary>
        public void GetAGCInfo()
        {
            SDK_AGC agc = new SDK_AGC();
            if (this.GetLcrDataOption<SDK_AGC>(SDK_DATA_TYPE.SDK_DATAID_AGC, ref agc))
            {
                // The stored range replaces the -20 to 200 defaults, and isAuto equal to 1 means
                // the range is automatic.
                this.WideLowerTemp = agc.mintemp;
                this.WideUpperTemp = agc.maxtemp;
                this.WideTempAuto = agc.isAuto == 1;
            }
        }

        /// <summary>
        /// 根据温度范围配置
        /// </summary>
        public bool SetAGCInfo(float lower, float upper, bool auto)
        {
            // Reversed bounds are swapped, so 80 and 20 are written as 20 to 80.
            if (lower > upper)
            {
                var temp = lower;
                lower = upper;
                upper = temp;
            }

            SDK_AGC agc = new SDK_AGC
            {
                mintemp = lower,
                maxtemp = upper,
                isAuto = auto ? 1 : 0
            };

            if (this.SetLcrDataOption<SDK_AGC>(SDK_DATA_TYPE.SDK_DATAID_AGC, agc))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取语音备注信息
        /// </summary>
        public byte[] GetVoiceNote()
        {
            SDK_AUDIOCMT audiocmt = new SDK_AUDIOCMT();
            if (this.GetLcrDataOption<SDK_AUDIOCMT>(SDK_DATA_TYPE.SDK_DATAID_AUDIOCMT, ref audiocmt))
            {
                // uiLen is unsigned, so this test only catches zero, which means there is no note.
                if (audiocmt.uiLen <= 0)
                {
                    return null;
                }

                byte[] data = new byte[audiocmt.uiLen];
                // The bytes are copied out of SDK memory at once into a managed array.
                Marshal.Copy(audiocmt.pcAudioCmt, data, 0, data.Length);

                return data;
            }

            return null;
        }

        /// <summary>
        /// 获取TXT琐碎信息备注信息
        /// </summary>
        public byte[] GetTxtNote()
        {
            SDK_TXTCMT txtCmt = new SDK_TXTCMT();
            if (this.GetLcrDataOption<SDK_TXTCMT>(SDK_DATA_TYPE.SDK_DATAID_TXTCMT, ref txtCmt))
            {
                if (txtCmt.uiLen <= 0)
                {
                    return null;
                }

                byte[] data = new byte[txtCmt.uiLen];
                Marshal.Copy(txtCmt.pcTxtCmt, data, 0, data.Length);

                return data;
            }

            return null;
        }

        /// <summary>
        /// 获取动态序列信息
        /// </summary>
        public bool GetLCRVInfo()
        {
            var irSeqInfo = new IR_SEQUENCE_INFO();

            // Uses the file handle, not the frame handle, because no frame needs to be selected
            // yet.
            if (LCRSdkDll.IR_SDK_IrSequenceInfo(this.phFileHandle, ref irSeqInfo) == 0)
            {
                this.FrameRate = irSeqInfo.frame_rate;
                this.FrameCount = irSeqInfo.frame_count;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置LCRV动态帧，注意设置后，相机信息，GPS信息等需要重置，因为动态帧里面没有相机信息，GPS信息等
        /// </summary>
        public bool SetLCRVHandleFrame(int index)
        {
            // The index is passed straight to the SDK; a zero handle means the SDK returned no
            // frame for that index.
            this.phLFFHandle = LCRSdkDll.IR_SDK_IrSequenceHandle(this.phFileHandle, index);
            // The cached arrays belong to the previous frame, so they are read again.
            this.allTemperature = null;
            this.irRaw = null;
            this.voiceNote = null;
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return false;
            }

            // Frame 0 keeps its own blocks. The cached ones come from frame 0 via LoadLcrFile or
            // PreLoadLcrFile, so one of those has to run before switching to any other frame.
            if (index > 0)
            {
                //动态帧数据没有标定和传感器数据，所以需要重置
                this.Set_CalibInfo();
                this.Set_SensorInfo();
            }

            return true;
        }

        /// <summary>
        /// 设置TXT琐碎信息备注信息
        /// </summary>
        public bool SetTxtNote(byte[] byteArray)
        {
            // The array is pinned for the write only. uiLen is its full length, and no terminator
            // is added.
            GCHandle pin = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
            SDK_TXTCMT txtCmt = new SDK_TXTCMT
            {
                uiLen = (uint)byteArray.Length,
                pcTxtCmt = pin.AddrOfPinnedObject()
            };

            bool set = this.SetLcrDataOption<SDK_TXTCMT>(SDK_DATA_TYPE.SDK_DATAID_TXTCMT, txtCmt);
            pin.Free();
            return set;
        }

        /// <summary>
        /// 设置相机信息
        /// </summary>
        public bool SetCameraInfo(SDK_CAMERA_INFO data)
        {
            return this.SetLcrDataOption<SDK_CAMERA_INFO>(SDK_DATA_TYPE.SDK_DATAID_CAMERA_INFO, data);
        }

        /// <summary>
        /// 设置GPS
        /// </summary>
        public bool SetGPSInfo(SDK_GPS data)
        {
            return this.SetLcrDataOption<SDK_GPS>(SDK_DATA_TYPE.SDK_DATAID_GPS, data);
        }

        /// <summary>
        /// 设置配置信息
        /// </summary>
        public bool SetMeasureParameter(SDK_ENV_INFO data)
        {
            return this.SetLcrDataOption<SDK_ENV_INFO>(SDK_DATA_TYPE.SDK_DATAID_ENV_INFO, data);
        }

        /// <summary>
        /// 设置可见光图片信息
        /// </summary>
        public bool SetVisibleImg(SDK_VIS_IMG data)
        {
            return this.SetLcrDataOption<SDK_VIS_IMG>(SDK_DATA_TYPE.SDK_DATAID_VIS_IMG, data);
        }

        /// <summary>
        /// 设置红外原数据信息
        /// </summary>
        public bool SetIrRawArray(int width, int height, int stride, ushort[] raws)
        {
            // The caller's counts are pinned for the write, and the width, height and stride given
            // are truncated to ushort and passed on as they are.
            GCHandle pin = GCHandle.Alloc(raws, GCHandleType.Pinned);
            var irImg = new SDK_IR_IMG
            {
                usWidth = (ushort)width,
                usHeight = (ushort)height,
                usStride = (ushort)stride,
                pusData = pin.AddrOfPinnedObject()
            };

            bool set = this.SetLcrDataOption<SDK_IR_IMG>(SDK_DATA_TYPE.SDK_DATAID_IR_IMG, irImg);
            pin.Free();
            return set;

        }

        public bool SetExtImage(int w, int h,int stride,byte[] bgrdata)
        {
            IntPtr imgPtr = IntPtr.Zero;

            // The caller's BGR buffer is pinned for the write, and w, h and stride are truncated
            // to ushort.
            GCHandle pin = GCHandle.Alloc(bgrdata, GCHandleType.Pinned);
            imgPtr = pin.AddrOfPinnedObject();

            var sdkextImg = new SDK_EXT_IMG
            {
                usWidth = (ushort)w,
                usHeight = (ushort)h,
                usStride = (ushort)stride,
                pucData = imgPtr
            };

            bool set = this.SetLcrDataOption<SDK_EXT_IMG>(SDK_DATA_TYPE.SDK_DATAID_EXT_IMG, sdkextImg);
            pin.Free();
            if (set)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置可见光图片信息
        /// </summary>
        public bool SetExtImage(FormatConvertedBitmap bitmap)
        {
            IntPtr imgPtr = IntPtr.Zero;

           
                // The bitmap is treated as 3 bytes per pixel, e.g. Bgr24, and the stride passed to
                // the SDK is width*3.
                int nInBytesPerPixel = 3;
                byte[] raws = new byte[bitmap.PixelWidth * bitmap.PixelHeight * nInBytesPerPixel];
                bitmap.CopyPixels(raws, bitmap.PixelWidth * nInBytesPerPixel, 0);
            GCHandle pin = GCHandle.Alloc(raws, GCHandleType.Pinned);
            imgPtr = pin.AddrOfPinnedObject();

            var sdkextImg = new SDK_EXT_IMG
            {
                usWidth = (ushort)bitmap.PixelWidth,
                usHeight =(ushort) bitmap.PixelHeight,
                usStride = (ushort)(bitmap.PixelWidth * nInBytesPerPixel),
                pucData = imgPtr
            };

            bool set = this.SetLcrDataOption<SDK_EXT_IMG>(SDK_DATA_TYPE.SDK_DATAID_EXT_IMG, sdkextImg);
            pin.Free();
            if (set)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置测温信息
        /// </summary>
        public unsafe bool SetMeasureAreaInfo(MeasureArea[] areas)
        {
            if (areas == null)
            {
                return false;
            }

            SDK_MEASURE measure = new SDK_MEASURE
            {
                uiNum = (uint)areas.Length
            };
            // The vertex lists and the area block stay pinned until the SDK has read them.
            var pins = new List<GCHandle>();

            // Each area becomes an SDK_PSTOBJECT with its geometry serialised into a 32-byte area.
            // All objects are then packed back to back into one pinned block that measure points
            // at.
            if (areas.Length > 0)
            {
                var sdkAreas = new SDK_PSTOBJECT[measure.uiNum];

                int size = Marshal.SizeOf(typeof(SDK_PSTOBJECT));
                var others = new byte[size * measure.uiNum];

                for (var n = 0L; n < measure.uiNum; n++)
                {
                    var area = areas[n];
                    // Each object gets a fresh 32-byte area; struct bytes shorter than that leave
                    // the rest zero.
                    sdkAreas[n].stockData = new SDK_OTHERS { abData = new byte[32] };

                    switch (area.Type)
                    {
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_SPOT:
                            sdkAreas[n].enType = SDK_SHAPE_TYPE.SDK_SHAPEID_SPOT;
                            var spot = new SDK_SPOT
                            {
                                usX = (ushort)area.XList[0],
                                usY = (ushort)area.YList[0]
                            };

                            byte[] objectBytes = this.StructToBytes(spot);

                            Array.Copy(objectBytes, sdkAreas[n].stockData.abData, objectBytes.Length);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_LINE:
                            sdkAreas[n].enType = SDK_SHAPE_TYPE.SDK_SHAPEID_LINE;
                            var line = new SDK_LINE
                            {
                                xstart = (ushort)area.XList[0],
                                xend = (ushort)area.XList[1],
                                ystart = (ushort)area.YList[0],
                                yend = (ushort)area.YList[1]
                            };

                            objectBytes = this.StructToBytes(line);

                            Array.Copy(objectBytes, sdkAreas[n].stockData.abData, objectBytes.Length);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_BOX:
                            sdkAreas[n].enType = SDK_SHAPE_TYPE.SDK_SHAPEID_BOX;
                            // Corners go back to origin and size, the inverse of GetMeasureInfo:
                            // XList 10 and 30 give x 10 and width 20.
                            var box = new SDK_BOX
                            {
                                usX = (ushort)area.XList[0],
                                usY = (ushort)area.YList[0],
                                usWidth = (ushort)(area.XList[1] - area.XList[0]),
                                usHeight = (ushort)(area.YList[1] - area.YList[0])
                            };

                            objectBytes = this.StructToBytes(box);

                            Array.Copy(objectBytes, sdkAreas[n].stockData.abData, objectBytes.Length);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_ELLIPSE:
                            sdkAreas[n].enType = SDK_SHAPE_TYPE.SDK_SHAPEID_ELLIPSE;
                            var ellipse = new SDK_ELLIPSE
                            {
                                xcentre = 0,
                                ycentre = 0,
                                x1 = (ushort)area.XList[0],
                                y1 = (ushort)area.YList[0],
                                x2 = (ushort)area.XList[1],
                                y2 = (ushort)area.YList[1]
                            };

                            objectBytes = this.StructToBytes(ellipse);

                            Array.Copy(objectBytes, sdkAreas[n].stockData.abData, objectBytes.Length);
                            break;
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYGON:
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYLINE:
                        case SDK_SHAPE_TYPE.SDK_SHAPEID_PENCIL:
                            sdkAreas[n].enType = area.Type;
                            var polygon = new SDK_POLYGON();

                            // The vertex count is the shorter of the two lists, so 5 X values and
                            // 4 Y values give 4 vertices.
                            int maxLen = area.XList.Count <= area.YList.Count ? area.XList.Count : area.YList.Count;
                            polygon.cnt = (uint)maxLen;
                            var polygonVs = new SDK_VERTEX[maxLen];
                            for (int i = 0; i < maxLen; i++)
                            {
                                polygonVs[i].x = (ushort)area.XList[i];
                                polygonVs[i].y = (ushort)area.YList[i];
                            }
                            // Each vertex array is pinned and kept in pins, so its address inside
                            // the serialised polygon stays valid until the write has run.
                            pins.Add(GCHandle.Alloc(polygonVs, GCHandleType.Pinned));
                            polygon.pData = pins[pins.Count - 1].AddrOfPinnedObject();

                            objectBytes = this.StructToBytes(polygon);

                            Array.Copy(objectBytes, sdkAreas[n].stockData.abData, objectBytes.Length);
                            break;
                        default:
                            // Unknown types are stored as SDK_SHAPEID_OTHERS with a zeroed
                            // geometry area.
                            sdkAreas[n].enType = SDK_SHAPE_TYPE.SDK_SHAPEID_OTHERS;
                            break;
                    }

                    sdkAreas[n].stLabel.acName = area.Name;
                    sdkAreas[n].stLabel.usX = area.NameX;
                    sdkAreas[n].stLabel.usY = area.NameY;
                    sdkAreas[n].emiss = area.Emiss;
                    sdkAreas[n].dist = area.Dist;
                    sdkAreas[n].relf_temp = area.RelfTemp;

                    byte[] bytes = this.StructToBytes(sdkAreas[n]);
                    Array.Copy(bytes, 0, others, n * size, bytes.Length);
                }

               // The packed block is the last pin added and is freed together with the vertex
               // arrays.
               pins.Add(GCHandle.Alloc(others, GCHandleType.Pinned));
               measure.pstObject = pins[pins.Count - 1].AddrOfPinnedObject();
            }
            else
            {
                // With no areas, the block is written with uiNum 0 and a null object pointer.
                measure.pstObject = IntPtr.Zero;
            }

            bool set = this.SetLcrDataOption<SDK_MEASURE>(SDK_DATA_TYPE.SDK_DATAID_MEASURE, measure);
            // Every pin, both vertex arrays and the object block, is released after the write,
            // whatever its result.
            pins.ForEach(pin => pin.Free());
            if (set)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置融合信息
        /// </summary>
        public bool SetFusionInfo()
        {
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return false;
            }

            // Built from the current properties as the inverse of GetFusionInfo; Level and the
            // mode fields are truncated to bytes.
            SDK_FUSION data = new SDK_FUSION
            {
                bLevel = (byte)this.Level,
                zoomFactor = this.ZoomFactor,
                xpanVal = this.XOffset,
                ypanVal = this.YOffset,
                iIROffsetX = this.IROffsetX,

                firstFusionX = this.FirstFusionX,
                firstFusionY = this.FirstFusionY,
                lastFusionX = this.LastFusionX,
                lastFusionY = this.LastFusionY,

                fusionMode = (byte)this.FusionMode,
                useBlending = (byte)(this.UseBlending ? 1 : 0),

                blend = this.BlendLevel,
                colorMode = (byte)this.ColorMode,
                pipTransparency = this.PipTransparency
            };

            return this.SetLcrDataOption<SDK_FUSION>(SDK_DATA_TYPE.SDK_DATAID_FUSION, data);
        }

        /// <summary>
        /// 设置融合信息
        /// </summary>
        public bool SetFusionInfo(SDK_FUSION data)
        {
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return false;
            }

            return this.SetLcrDataOption<SDK_FUSION>(SDK_DATA_TYPE.SDK_DATAID_FUSION, data);
        }

        /// <summary>
        /// 获取等温信息
        /// </summary>
        public IsothermInfo GetIsothermInfo()
        {
            IsothermInfo isotherm = new IsothermInfo();
            if (this.phLFFHandle == IntPtr.Zero)
            {
                return isotherm;
            }

            // 等温线报警颜色，FF0000, FFFF00, 0000FF, 00FF00, A020F0, 000000
            //如果设置了色彩，那么用户编辑的时候，就根据数据将颜色进行匹配出自定义的超温颜色
            SDK_ISOTHERM_ALARM_INFO isothermAlarmInfo = new SDK_ISOTHERM_ALARM_INFO();
            if (!this.GetLcrDataOption<SDK_ISOTHERM_ALARM_INFO>(SDK_DATA_TYPE.SDK_DATAID_ISOTHERM_ALARM, ref isothermAlarmInfo))
            {
                return isotherm;
            }

            IsothermType isothermType;
            // The stored type's number goes through its string form into IsothermType, and ABOVE
            // is used if that parse fails.
            isotherm.IsothermType = Enum.TryParse<IsothermType>(isothermAlarmInfo.IsothermAlarmTpye.ToString(), out isothermType) ? isothermType : IsothermType.ABOVE;

            isotherm.HighTempThres = isothermAlarmInfo.HighTempThres;
            isotherm.LowTempThres = isothermAlarmInfo.LowTempThres;

            SDK_ISOTHERM_COLOR colorInfo = new SDK_ISOTHERM_COLOR();
            if (!this.GetLcrDataOption<SDK_ISOTHERM_COLOR>(SDK_DATA_TYPE.SDK_DATAID_ISOTHERM_COLOR, ref colorInfo))
            {
                return isotherm;
            }

            // The stored RGB is snapped to an entry of the fixed colour list, and a colour with no
            // match becomes red.
            isotherm.Color = Color.FromRgb(colorInfo.AboveSpanColorR, colorInfo.AboveSpanColorG, colorInfo.AboveSpanColorB);
            if (isotherm.Color != null)
            {
                isotherm.Color = this.SnapToIsothermColor((Color)isotherm.Color);
            }

            return isotherm;
        }

        public Color SnapToIsothermColor(System.Windows.Media.Color color)
        {
            for (int i = 0; i < _isothermColors.Count; i++)
            {
                Color listColor = _isothermColors[i];
                // Each channel has to be within 4 of the list colour, and the first match wins.
                // (252,3,0) snaps to red, and (128,0,130) to purple.
                if (Math.Abs(color.R - listColor.R) < 5 &&
                    Math.Abs(color.G - listColor.G) < 5 &&
                    Math.Abs(color.B - listColor.B) < 5)
                {
                    return listColor;
                }
            }

            // Red is also the fallback when no list colour is close enough.
            return System.Windows.Media.Colors.Red;
        }

        /// <summary>
        /// 设置等温信息
        /// </summary>
        public bool SetIsothermInfo(IsothermInfo info)
        {
            if (this.phLFFHandle == IntPtr.Zero || info == null)
            {
                return false;
            }

            SDK_ISOTHERM_ALARM_INFO isothermAlarmInfo = new SDK_ISOTHERM_ALARM_INFO
            {
                IsothermAlarmTpye = (uint)info.IsothermType,
                HighTempThres = info.HighTempThres,
                LowTempThres = info.LowTempThres
            };

            // The alarm block is written first, and if that fails the colour is not written.
            bool setRes = this.SetLcrDataOption<SDK_ISOTHERM_ALARM_INFO>(SDK_DATA_TYPE.SDK_DATAID_ISOTHERM_ALARM, isothermAlarmInfo);
            if (!setRes)
            {
                return setRes;
            }

            // A null colour leaves the file's stored colour untouched and counts as success.
            if(info.Color==null)
            {
                return true;
            }

            if (info.Color != null)
            {
                SDK_ISOTHERM_COLOR colorInfo = new SDK_ISOTHERM_COLOR
                {
                    AboveSpanColorR = ((System.Windows.Media.Color)info.Color).R,
                    AboveSpanColorG = ((System.Windows.Media.Color)info.Color).G,
                    AboveSpanColorB = ((System.Windows.Media.Color)info.Color).B
                };

                return this.SetLcrDataOption<SDK_ISOTHERM_COLOR>(SDK_DATA_TYPE.SDK_DATAID_ISOTHERM_COLOR, colorInfo);
            }

            return false;
        }

        /// <summary>
        /// 将原始热像仪数据保存到LCR文件
        /// 使用时，需要使用前面set相关接口更新原始热像仪文件信息
        /// </summary>
        public int SaveToLCRFile(string file)
        {
            // Writes the current frame's data to the given path and returns the SDK's code, which
            // this class treats as success when it is 0.
            return LCRSdkDll.IR_SDK_Write(this.phLFFHandle, file);
        }

        /// <summary>
        /// 将byte数组转换为结构
        /// </summary>
        public object BytesToStruct(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
            // Too few bytes give null instead of reading past the end of the array.
            if (size > bytes.Length)
            {
                return null;
            }

            IntPtr structPtr = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, structPtr, size);
            object obj = Marshal.PtrToStructure(structPtr, type);
            Marshal.FreeHGlobal(structPtr);

            return obj;
        }

        /// <summary>
        /// [先小端序，再创建区数据]写数据偷懒写法，将结构转换为byte数组
        /// </summary>
        /// <param name="structObj">要转换的结构</param>
        /// <returns>转换后的byte数组</returns>
        public byte[] StructToBytes(object structObj)
        {
            //得到结构的大小
            int rawsize = Marshal.SizeOf(structObj);
            //创建byte数组
            byte[] rawdatas = new byte[rawsize];
            //分配结构大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(rawsize);
            // On a marshalling failure null is returned; the unmanaged buffer is freed on every
            // path by the finally block.
            try
            {
                //将结构拷到分配好的内存空间
                Marshal.StructureToPtr(structObj, structPtr, false);
                //从内存空间拷到byte数组
                Marshal.Copy(structPtr, rawdatas, 0, rawsize);
                //返回byte数组
                return rawdatas;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                //释放内存空间
                Marshal.FreeHGlobal(structPtr);
            }
        }

        /// <summary>
        /// 将BitmapImage图片转为二进制
        /// </summary>
        public byte[] BitmapImageToByteArray(BitmapImage img)
        {
            System.IO.Stream stream = img.StreamSource;
            try
            {
                // Works only when the image was created from a stream. The stream is rewound and
                // read whole, and disposing the reader closes the stream as well.
                if (stream != null && stream.Length > 0)
                {
                    stream.Position = 0;
                    using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
                    {
                        return br.ReadBytes((int)stream.Length);
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// 导出DLT664格式文件
        /// </summary>
        public bool Export2DLT664(string saveFileName, DateTime takeTime, int factor = 1)
        {
            if (this.phLFFHandle == IntPtr.Zero)
            {
                // Loads the file when no frame is open; if loading fails, nothing is exported.
                if (!this.LoadLcrFile())
                {
                    return false;
                }
            }

            // With factor 0, GetIrImageData falls back to scale 1 but the sizes passed here are 0,
            // so the overload below returns false.
            byte[] bgrRaws = this.GetIrImageData(factor);

            // The BGR image is scaled by the factor, 3 bytes per pixel.
            return this.Export2DLT664(saveFileName, takeTime, bgrRaws, (int)this.IrRawImageWidth * factor, (int)this.IrRawImageHeight * factor, (int)this.IrRawImageWidth * factor * 3);
        }

        /// <summary>
        /// 导出DLT664格式文件
        /// </summary>
        public bool Export2DLT664(string saveFileName, DateTime takeTime, byte[] imgData, int imgWidth, int imgHeight, int imgStride)
        {
            // A null buffer or any zero size returns false before anything is pinned.
            if (imgData == null || imgWidth == 0 || imgHeight == 0 || imgStride == 0)
            {
                return false;
            }

            GCHandle pin = GCHandle.Alloc(imgData, GCHandleType.Pinned);
            var extImg = new SDK_EXT_IMG
            {
                usWidth = (ushort)imgWidth,
                usHeight = (ushort)imgHeight,
                usStride = (ushort)imgStride,
                pucData = pin.AddrOfPinnedObject()
            };

            // The time is formatted as 14 digits, from year to second, and the buffer stays pinned
            // until the export returns.
            int ret = LCRSdkDll.IR_SDK_ImageExport2DLT664(this.phLFFHandle, ref extImg, saveFileName, takeTime.ToString("yyyyMMddHHmmss"));
            pin.Free();
            if (ret != 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static int IR_GetRawDataType(string file_name)
        {
            // Static check that needs no wrapper: it validates the file, opens the header, reads
            // the type and destroys the handle on both the success and the failure path.
            if (LCRSdkDll.IR_SDK_FileFormatValid(file_name) <= 0)
            {
                return -1;
            }

            IntPtr phFileHandle = IntPtr.Zero;

            if (LCRSdkDll.IR_SDK_ReadHeader(file_name, ref phFileHandle) == 0)
            {
                int rawDataType = -1;
                if (LCRSdkDll.IR_SDK_GetRawDataType(phFileHandle, ref rawDataType) == 0)
                {
                    if (phFileHandle != IntPtr.Zero)
                    {
                        LCRSdkDll.IR_SDK_Detory(ref phFileHandle);
                        phFileHandle = IntPtr.Zero;
                    }

                    return rawDataType;
                }
                LCRSdkDll.IR_SDK_Detory(ref phFileHandle);
            }

            return -1;
        }
    }
}
