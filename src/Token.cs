namespace PCB_Client
{
    /// <summary>
    /// Message keys. Senders and receivers must use the same string for a message to be delivered.
    /// </summary>
    public sealed class Token
    {
        /// <summary>
        /// 样本库样品温度信息
        /// </summary>
        public static readonly string SampleImageTempInfoToken = "SamplePhotoTempInfo";

        /// <summary>
        /// 设备在线状态变化
        /// </summary>
        public static readonly string DeviceOnlineStateChangedToken = "DeviceOnlineStateChanged";

        /// <summary>
        /// 告警状态
        /// </summary>
        public static readonly string AlarmStateToken = "AlarmState";

        /// <summary>
        /// 告警信息变化
        /// </summary>
        public static readonly string AlarmInfoChangedToken = "AlarmInfoChanged";

        /// <summary>
        /// 调色板相关
        /// </summary>
        public static readonly string PaletteChangedToken = "PaletteChanged";

        /// <summary>
        /// 刷新畫布
        /// </summary>
        public static readonly string RefreshCanvasToken = "RefreshCanvas";

        /// <summary>
        /// WASD快捷键
        /// </summary>
        public static readonly string WASDShortcutKeyToken = "WASD";
    }
}
