/*
 * Wraps a SoundPlayer for one wave file. Open loads it once in the background, and Play is limited
 * to one start per second. Close stops and disposes the player, leaving it null so Open can load
 * it again.
 */
using System;
using System.Media;

namespace PCB_Client
{
    /// <summary>
    /// 报警声：播放程序目录下的 Sound\alarm.wav，报警持续时每秒响一次
    /// </summary>
    public class SoundAlarm
    {
        private SoundPlayer player;
        private DateTime lastPlay = DateTime.MinValue;

        /// <summary>
        /// 加载声音文件
        /// </summary>
        public void Open()
        {
            if (player == null)
            {
                player = new SoundPlayer(AppDomain.CurrentDomain.BaseDirectory + "Sound\\alarm.wav");
                player.LoadAsync();
            }
        }

        /// <summary>
        /// 响一声；上一声未结束时不重复
        /// </summary>
        public void Play()
        {
            // Calls before Open or after Close are ignored. Starts closer than one second apart
            // are skipped: calls at 0.0, 0.4 and 1.1 s play at 0.0 and 1.1.
            if (player == null || (DateTime.Now - lastPlay).TotalSeconds < 1)
            {
                return;
            }
            lastPlay = DateTime.Now;
            // SoundPlayer.Play returns at once, plays on another thread, and stops any sound this
            // player is already playing.
            player.Play();
        }

        public void Stop()
        {
            player?.Stop();
        }

        public void Close()
        {
            Stop();
            player?.Dispose();
            player = null;
        }
    }
}
