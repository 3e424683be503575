/*
 * Carries the outcome of an asynchronous web-service proxy call, built from the
 * InvokeCompletedEventArgs that the protected constructor receives as a plain object. Reading
 * Result first rethrows the call's error or cancellation, then returns the first result cast to
 * string.
 */
using System.ComponentModel;
using System.Web.Services.Protocols;

namespace PCB_Client.WebService
{
    /// <summary>
    /// 服务代理异步调用完成的参数；Result 为接口返回的 json 串，调用失败时读取 Result 抛出异常
    /// </summary>
    public class WSCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        /// <summary>
        /// The state must be an InvokeCompletedEventArgs; anything else makes the cast throw
        /// InvalidCastException.
        /// </summary>
        protected WSCompletedEventArgs(object state) : this((InvokeCompletedEventArgs)state)
        {
        }

        private WSCompletedEventArgs(InvokeCompletedEventArgs args) : base(args.Error, args.Cancelled, args.UserState)
        {
            results = args.Results;
        }

        public string Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (string)results[0];
            }
        }
    }
}
