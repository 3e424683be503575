/*
 * Holds the tokens that pair message senders with receivers across the client. Each token is a new
 * GUID string generated once, when the class is first initialised. Every token therefore differs
 * from the others within one run but changes from run to run, so tokens must not be saved or
 * compared between processes.
 */
using System;

namespace PCB_Client
{
    /// <summary>
    /// 通知消息
    /// </summary>
    public class NotificationMsg
    {
        /// <summary>
        /// 更新实时图像的源（图像，温度图像）
        /// </summary>
        public static readonly string UpdateRealTimeImageSourceToken = Guid.NewGuid().ToString();

        /// <summary>
        /// 更新图像中温度信息（包括区域温度信息，和鼠标进入区域温度信息）
        /// </summary>
        public static readonly string UpdateImageTemperatureInfoToken = Guid.NewGuid().ToString();

        /// <summary>
        /// 自适应宽温状态变更时通知
        /// </summary>
        public static readonly string UpdateAutoAdjustTempWideToken = Guid.NewGuid().ToString();

        /// <summary>
        /// 更新可绘图对象的最高温，最低温，平均温
        /// </summary>
        public static readonly string UpdateAreaTemperatureInfoToken = Guid.NewGuid().ToString();

        /// <summary>
        /// 鼠标右键在可绘图对象内部中温度变化
        /// </summary>
        public static readonly string UpdateMouseTemperatureInfoToken = Guid.NewGuid().ToString();

        /// <summary>
        /// The undocumented tokens below follow the same scheme. A sender and a receiver match only
        /// when both use the same field, since no literal string can equal a value made at run
        /// time.
        /// </summary>
        public static readonly string AutoTempSpan = Guid.NewGuid().ToString();

        public static readonly string LoadIrParam = Guid.NewGuid().ToString();
        public static readonly string DrawToolTypeEvent = Guid.NewGuid().ToString();
        public static readonly string DrawToolToggleButton = Guid.NewGuid().ToString();
        public static readonly string RestartDevice = Guid.NewGuid().ToString();
        public static readonly string UpgradeResult = Guid.NewGuid().ToString();
        public static readonly string ProgressBarShow = Guid.NewGuid().ToString();
        public static readonly string ProgressBarClose = Guid.NewGuid().ToString();
        public static readonly string LanguageChanged = Guid.NewGuid().ToString();
        public static readonly string TemperatureUnitChanged = Guid.NewGuid().ToString();

        /// <summary>
        /// 数字变焦开启和关闭
        /// </summary>
        public static readonly string OpenOrCloseDigitalZoomEvent = Guid.NewGuid().ToString();

        /// <summary>
        /// 主界面鼠标移动事件
        /// </summary>
        public static readonly string MainWindowMouseMoveEvent = Guid.NewGuid().ToString();

        /// <summary>
        /// 主界面鼠标按下事件
        /// </summary>
        public static readonly string MainWindowMouseDownEvent = Guid.NewGuid().ToString();

        /// <summary>
        /// Tokens compare as plain strings, so a receiver registered with one of these fields never
        /// sees a message sent with another, even one sent at the same moment.
        /// </summary>
        public static readonly string SampleClearEvent = Guid.NewGuid().ToString();
        public static readonly string CutImageSourceEvent = Guid.NewGuid().ToString();
        public static readonly string OpenZoomCloseAreaEvent = Guid.NewGuid().ToString();
        public static readonly string SwitchContrastEvent = Guid.NewGuid().ToString();
        public static readonly string RecordResultEvent = Guid.NewGuid().ToString();
    }
}
