/*
 * Message payload that pairs a list of areas with a SyncAction telling the receiver what to do
 * with them.
 */
using System.Collections.Generic;

namespace PCB_Client.Models
{
    /// <summary>
    /// 同步画布区域的消息
    /// </summary>
    public class SyncDrawingCanvasMsgModel
    {
        public List<AreaModel> Areas { get; set; }
        public SyncAction action { get; set; }
    }
}
