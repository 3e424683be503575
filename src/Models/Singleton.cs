/*
 * Lazily creates one shared T for each closed generic type, using double-checked locking.
 */
namespace PCB_Client.Models
{
    /// <summary>
    /// 单例基类
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// Static fields of a generic class exist separately for each T, so every singleton type
        /// has its own lock and instance.
        /// </summary>
        private static readonly object locker = new object();
        private static T instance;

        public static T Instance()
        {
            // The outer check avoids locking once the instance exists, and the inner check stops
            // two racing threads from both constructing one.
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new T();
                    }
                }
            }
            return instance;
        }
    }
}
