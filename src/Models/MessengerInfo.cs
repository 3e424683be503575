/*
 * Plain data holders: a result flag with text, and a progress entry with an integer type and text.
 */
using System;

namespace PCB_Client.Models
{
    public class MessengerInfo
    {
        public bool Result { get; set; }
        public String Text { get; set; }
    }
    /// <summary>
    /// 进度条
    /// </summary>
    public class ProgressBarInfo
	{
        public int Type { get; set; }
        public string Txt { get; set; }
	}
}
