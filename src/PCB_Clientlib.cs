using System.Runtime.InteropServices;
using System;

namespace PCB_Client
{
    #region 探测算法库

    /// <summary>
    /// 数据类型(IR_SDK_DataOption)
    /// </summary>
    public enum SDK_DATA_TYPE
    {
        // 红外原始数据
        SDK_DATAID_IR_IMG = 1,
        // 可见光图像
        SDK_DATAID_VIS_IMG = 2,
        // 外部图像
        SDK_DATAID_EXT_IMG = 3,
        // 测温环境参数
        SDK_DATAID_ENV_INFO = 4,
        // 文本备注
        SDK_DATAID_TXTCMT = 5,
        // 语音备注
        SDK_DATAID_AUDIOCMT = 6,
        // 测温对象列表
        SDK_DATAID_MEASURE = 7,
        // 色板
        SDK_DATAID_PALETTE = 8,
        // 温宽
        SDK_DATAID_AGC = 9,
        // 融合参数
        SDK_DATAID_FUSION = 10,
        // 融像偏移
        SDK_DATAID_CALIB_INFO = 11,
        // 传感器参数
        SDK_DATAID_SENSOR_INFO = 12,
        // 相机信息
        SDK_DATAID_CAMERA_INFO = 13,
        // GPS信息
        SDK_DATAID_GPS = 14,
        // 等温线报警
        SDK_DATAID_ISOTHERM_ALARM = 15,
        // 等温线颜色
        SDK_DATAID_ISOTHERM_COLOR = 16,
        // 自定义色带
        SDK_DATAID_CUSTOM_PALETTE = 17,
    }

    /// <summary>
    /// 图像数据指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_VIS_IMG
    {
        // 图像类型
        public SDK_VIS_TYPE enType;
        //图像长度
        public uint uiLen;
        // 图像指针
        public IntPtr pucData;
    }

    /// <summary>
    /// 数据指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_DATA
    {
        //数据类型
        public SDK_DATA_TYPE enType;
        //数据指针
        public IntPtr pvData;
    }

    /// <summary>
    /// 音频指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AUDIOCMT
    {
       //音频长度
        public uint uiLen;
        //音频指针
        public IntPtr pcAudioCmt;
    }

    /// <summary>
    /// 文本指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_TXTCMT
    {
        //文本长度
        public uint uiLen;
        //文本指针
        public IntPtr pcTxtCmt;
    }

    /// <summary>
    /// 视频数据指针类型
    /// </summary>
    public enum SDK_VIS_TYPE
    {
        // 视频数据
        SDK_VISID_DATA,
        // JPG图片视频
        SDK_VISID_JPG,
        // PNG图片视频
        SDK_VISID_PNG
    }

    /// <summary>
    /// 红外数据指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_IR_IMG
    {
        //图像宽
        public ushort usWidth;
        //图像高
        public ushort usHeight;
        //图像stride
        public ushort usStride;
        //数据指针
        public IntPtr pusData;
    }

    /// <summary>
    /// 7位灰度数据指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_GRAY_IMG
    {
        //图像宽
        public ushort usWidth;
        //图像高
        public ushort usHeight;
        //图像stride
        public ushort usStride;
        //数据指针
        public IntPtr pucData;
    }

    /// <summary>
    /// 伪彩像素数据 指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_PIXEL
    {
        //图像宽
        public ushort width;
        //图像高
        public ushort height;
        //数据指针
        public IntPtr data;
    }

    /// <summary>
    /// YUV420SP数据指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_IMG_YUV420SP
    {
        //图像宽
        public ushort usWidth;
        //图像高
        public ushort usHeight;
        //图像stride
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] usStride;
        //数据指针
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public IntPtr[] pucData;
    }

    /// <summary>
    /// 外部图像数据指针结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_EXT_IMG
    {
        //图像宽
        public ushort usWidth;
        //图像高
        public ushort usHeight;
        //图像stride
        public ushort usStride;
        //图像指针
        public IntPtr pucData;
    }

    /// <summary>
    /// 图像处理参数结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_PALETTE
    {
        // 色板控制模式
        public byte bMode;
    }

    /// <summary>
    /// The SDK_AGC layout must match the native struct byte for byte; isAuto is an int rather than
    /// a bool so it keeps a 4-byte width across the boundary.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AGC
    {
        // 画面最低温度
        public float mintemp;
        // 画面最高温度
        public float maxtemp;
        // 是否自动
        public int isAuto;
    }
    #endregion

    #region BAS algorlib

    /// <summary>
    /// All twelve floats are passed by position to the native algorithm library, so their order,
    /// not their names, decides what each value means; do not reorder or insert fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_ENV_INFO
    {
        // 发射率
        public float fEmissivity;
        // 透射率
        public float fWinTrans;
        // 镜头温度
        public float fWinTemp;
        // 窗口反射率
        public float fWinRefl;
        // 反射温度
        public float fReflTemp;
        // 大气透射率
        public float fAtmTrans;
        // 大气温度
        public float fAtmTemp;
        // 背景温度
        public float fBkgTemp;
        // 窗口距离
        public float fDistance;
        // 湿度
        public float fHumidity;
        // 最低温度
        public float fRangeSpanMin;
        // 最高温度
        public float fRangeSpanMax;
    };

    /// <summary>
    /// 传感器参数结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_SENSOR_PARAM
    {
        //参数ID
        public byte ucID;
        //参数值
        public float fValue;
    }


    /// <summary>
    /// 点测温对象结构体类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_SPOT
    {
        //横坐标
        public ushort usX;
        //纵坐标
        public ushort usY;
    };

    /// <summary>
    /// 方框测温对象结构体类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_BOX
    {
        // 左上角坐标
        public ushort usX;
        // 左上角坐标
        public ushort usY;
        // 宽度
        public ushort usWidth;
        // 高度
        public ushort usHeight;
    };

    /// <summary>
    /// 线框测温对象结构体类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LINE
    {
        // 起点横坐标
        public ushort xstart;
        // 起点纵坐标
        public ushort ystart;
        // 终点横坐标
        public ushort xend;
        // 终点纵坐标
        public ushort yend;
    };

    /// <summary>
    /// 三角测温对象结构体类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_VERTEX
    {
        //横坐标
        public ushort x;
        //纵坐标
        public ushort y;
    };

    /// <summary>
    /// 图形类型
    /// </summary>
    public enum SDK_SHAPE_TYPE
    {
        //其他类型,换色带，移动光标等命令
        SDK_SHAPEID_OTHERS = 0,
        //点测温对象
        SDK_SHAPEID_SPOT = 1,
        //方框测温对象
        SDK_SHAPEID_BOX = 2,
        //椭圆测温对象
        SDK_SHAPEID_ELLIPSE = 3,
        //直线测温对象
        SDK_SHAPEID_LINE = 4,
        //三角测温对象
        SDK_SHAPEID_POLYGON = 6,
        //折线测温对象
        SDK_SHAPEID_POLYLINE = 16,
        //铅笔工具
        SDK_SHAPEID_PENCIL = 26,
        //动态矩形区域
        LOCAL_SHAPE_PULRECT = 1001
    };

    /// <summary>
    /// 椭圆类型结构体类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_ELLIPSE
    {
        //椭圆中心横坐标
        public ushort xcentre;
        //椭圆中心纵坐标
        public ushort ycentre;
        //椭圆半长轴x1
        public ushort x1;
        //椭圆半长轴y1
        public ushort y1;
        //椭圆半短轴x2
        public ushort x2;
        //椭圆半短轴y2
        public ushort y2;
    };

    /// <summary>
    /// 测温对象的图形数据(按图形类型存放SDK_SPOT、SDK_BOX等)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_OTHERS
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] abData;
    }
    /// <summary>
    /// 对象列表类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_PSTOBJECT
    {
        // 图形类型
        public SDK_SHAPE_TYPE enType;
        //发射率
        public float emiss;
        //距离
        public float dist;
        //反射温度
        public float relf_temp;
        //其他类型结构体(需要写自定义信息)
        [MarshalAs(UnmanagedType.Struct)]
        public SDK_OTHERS stockData;
        //标签
        [MarshalAs(UnmanagedType.Struct)]
        public SDK_LABEL stLabel;
    }

    /// <summary>
    /// 列表类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_MEASURE
    {
        //列表长度
        public uint uiNum;
        //对象哈希列表指针
        public IntPtr pstObject;
    }

    /// <summary>
    ///标签结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LABEL
    {
        //标签横坐标
        public ushort usX;
        //标签纵坐标
        public ushort usY;
        //标签名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String acName;
    };

    /// <summary>
    /// 折线多边形结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_POLYGON
    {
        //折线包含点数量
        public uint cnt;
        //多边形顶点列表指针(存放SDK_VERTEX类成员)
        public IntPtr pData;
    }

    /// <summary>
    /// 图像超温分析用户数据结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_TEMP_DIFF                          /* 图像超温分析用户数据                                 */
    {
        /// <summary>
        /// tempDiffCount gives the number of entries behind tempDiffInfo, and that memory belongs
        /// to the native side; read no more than tempDiffCount entries, and treat a count of zero
        /// as meaning there is nothing to read.
        /// </summary>
        public uint tempDiffCount;                /* 超温的温度区间的个数                                 */
        public IntPtr tempDiffInfo;                /* 超温的温度区间信息的指针                             */
    }
    #endregion

    #region BAS Obs

    //图像拼接参数结构体
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_FUSION
    {
        // 缩放因子
        public float zoomFactor;
        // X方向偏移值
        public Int16 xpanVal;
        // Y方向偏移值
        public Int16 ypanVal;
        // 第一幅融合图像X坐标值
        public Int16 firstFusionX;
        // 第二幅融合图像X坐标值
        public Int16 lastFusionX;
        // 第一幅融合图像Y坐标值
        public Int16 firstFusionY;
        // 第二幅融合图像Y坐标值
        public Int16 lastFusionY;
        // 颜色模式，指定此参数以便与图像源的颜色格式相符合。
        // [NOTE] 指定颜色模式应与视频源的颜色模式相同。
        //  0X06 RGB32
        //  0X16 RGB565
        //  0X15 RGB555
        //  0X18 RGB24
        public byte colorMode;
        // 是否使用混合算法
        public byte useBlending;
        // 融合模式
        // 0 标准模式
        // 1 卷帘模式
        // 2 画中画模式
        public byte fusionMode;
        // 固定填写
        public byte Reserved1;
        // 旋转度数
        public float rotateDeg;
        // 融合百分比
        public float blend;
        // 边界阈值
        public Int16 bLevel;
        // 固定填写
        public Int16 reserve3;
        // 固定填写
        public Int32 iIROffsetX;
        // 画中画背景透明度 0透明， 255黑色，100倍以上白色
        public Int16 pipTransparency;
        /// <summary>
        /// The two reserved bytes pad the struct after the 16-bit pipTransparency; removing them
        /// changes the size the native side reads and shifts nothing but the total length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Reserved2;
    }

    //图像时间信息
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_IMAGE_INFO_T
    {
        // SPC发送图片时间戳秒值(UTC时间)
        public uint imageTime;
        // SPC发送图片的微妙时间戳
        public uint imageMilliTime;
        // 时区
        public Int16 timeZoneBias;
    }

    //镜头信息
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LENS_DATA
    {
        /// <summary>
        /// Each name field is a fixed 16-character inline buffer, so the lens record has a constant
        /// size, and two of them are embedded inline in SDK_CAMERA_INFO.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String PN;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String SN;
        //水平视场角
        public float HFoV;
        //垂直视场角
        public float VFoV;
        //透过率
        public float Transm;
        //焦距
        public UInt16 FocalLength;
        //镜头长度
        public UInt16 Length;
        //光圈值
        public float Aperture;
        /// <summary>
        /// The 12 reserved bytes keep the record at the size the native side expects, and
        /// SDK_CAMERA_INFO embeds this struct inline, so its size must not change.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Reserved;       
    }

    //相机信息
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CAMERA_INFO
    {
        //相机型号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String CameraModel;
        //相机PN码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String CameraPN;
        //相机SN码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String CameraSN;
        //相机软件版本
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String CameraSoftware;
        //镜头数据
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public SDK_LENS_DATA[] Lens;
        //保留值
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
    }

    //GPS信息
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_GPS
    {
        // GPS状态(valid or invalid)
        public uint DataValid;
        // GPS版本号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] VersionID;
        // 南北纬指示(N or S)
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=2)]
        public string LatitudeRef;
        // 东西经指示(E or W)
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=2)]
        public string LongitudeRef;
        // 高度指示(0 or 1, 0/1 Above / Below Sea Level)
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=2)]
        public string AltitudeRef;
        // 保留
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Reserved1;
        // 纬度
        public double Latitude;
        // 经度
        public double Longitude;
        // 高度信息
        public float Altitude;
        // GPS时间戳(四字节时间格式HHMMSSUU) 
        public uint TimeStamp;
        // 速度单位
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=2)]
        public string SpeedRef;
        // 方向单位
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=2)]
        public string TrackRef;
        // 速度
        public float Speed;
        // 方向
        public float Track;
        // 使用的“地理信息系统坐标定义标准”
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=20)]
        public string MapDatum;
        /// <summary>
        /// The trailing reserved bytes fix the total size of the GPS record; the 2-character ref
        /// fields hold one letter plus its terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved2;
    }

    //融像偏移结构体
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CALIB_INFO
    {
        // 红外偏移x
        public float fR;
        // 红外偏移y
        public float fB;
        // 可见光偏移x
        public float fF;
        // 可见光偏移y
        public float fO;
    }

    /// <summary>
    /// 异常温度阀值类型(注意：需兼容两版本，端上upload和主机上download都需要)
    /// </summary>
    public enum TS_THRESHOLD_TYPE
    {
        //温度低于 lower_limit*10
        THRES_TYPE_UNDER = 0,
        //温度在 lower_limit*10和 upper_limit*10之间
        THRES_TYPE_BETWEEN = 1,
        //温度高于 upper_limit*10
        THRES_TYPE_ABOVE = 2,
        //温度低于 lower_limit*10 或者高于 upper_limit*10
        THRES_TYPE_OUTSIDE = 3,
    }

    /// <summary>
    /// The limits are stored multiplied by ten, so a 65.5 degree threshold is written as 655; which
    /// limit applies is decided by thres_type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TEMP_SPAN_THRESHOLD
    {
        /**< 下限，将温度乘10 */
        public float lower_limit;

        /**< 上限，将温度乘10 */
        public float upper_limit;

        /**< 比较方式选择 */
        public TS_THRESHOLD_TYPE thres_type;
    };

    //等温线报警信息结构体
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_ISOTHERM_ALARM_INFO
    {
        // 报警类型
        public uint IsothermAlarmTpye;
        // 高温阈值
        public float HighTempThres;
        // 低温阈值
        public float LowTempThres;
    }

    //等温线颜色结构体
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_ISOTHERM_COLOR
    {
        //等温线以上颜色RGB
        public byte AboveSpanColorR;
        /// <summary>
        /// The colour bytes are read in R, G, B order per group, so the declaration order is what
        /// the native side depends on.
        /// </summary>
        public byte AboveSpanColorG;
        public byte AboveSpanColorB;
        //等温线以下颜色RGB
        public byte BelowSpanColorR;
        public byte BelowSpanColorG;
        public byte BelowSpanColorB;
        //超温色RGB
        public byte OverflowColorR;
        public byte OverflowColorG;
        public byte OverflowColorB;
        //欠温色RGB
        public byte UnderflowColorR;
        public byte UnderflowColorG;
        public byte UnderflowColorB;
    } 

    //自定义色带结构体
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CUSTOM_PALETTE
    {
        //序列数
        public int color_num;
        //颜色值
        public IntPtr color_list;
    }
    #endregion

    #region 图像序列与色带
    /// <summary>
    /// 传感器温度
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_SENSOR_INFO
    {
        // 焦平面温度
        public float fFpaTemp;
        // 快门温度
        public float fShutterTemp;
        // 镜头温度
        public float fLensTemp;
        // 机壳温度
        public float fHousingTemp;
    }

    /// <summary>
    /// 可见光图像裁剪区域
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IMG_ATTENTION
    {
        public ushort usX;
        public ushort usY;
        public ushort usWidth;
        public ushort usHeight;
    }

    /// <summary>
    /// 动态序列信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IR_SEQUENCE_INFO
    {
        // 帧率
        public int frame_rate;
        // 帧数
        public int frame_count;
    }

    /// <summary>
    /// 色带颜色
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COLOR_ITEM
    {
        public byte r;
        public byte g;
        public byte b;
    }
    #endregion
}
