namespace PCB.UI
{
    /// <summary>
    /// 界面全局状态
    /// </summary>
    public static class GlobalStaticModel
    {
        /// <summary>
        /// 正在编辑文本框，快捷键暂不响应
        /// </summary>
        public static bool IsTextBoxEditing { get; set; }
    }
}
