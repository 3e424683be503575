/*
 * Central log4net access. The static constructor loads configuration once and exposes two named
 * loggers. Both WriteLog overloads write at Error level to the error logger.
 */
using System;
using log4net;

namespace PCB_Client
{
    /// <summary>
    /// 日志，配置在 app.config 的 log4net 节，写到程序目录下的 Log 文件夹
    /// </summary>
    public static class LogHelper
    {
        public static readonly ILog loginfo;
        public static readonly ILog logerror;

        static LogHelper()
        {
            // XmlConfigurator.Configure() reads the application config file. It runs before either
            // logger is fetched, and the static constructor guarantees this on first use. The
            // logger names must match those in the configuration.
            log4net.Config.XmlConfigurator.Configure();
            loginfo = LogManager.GetLogger("loginfo");
            logerror = LogManager.GetLogger("logerror");
        }

        public static void WriteLog(string info)
        {
            logerror.Error(info);
        }

        public static void WriteLog(string info, Exception ex)
        {
            logerror.Error(info, ex);
        }
    }
}
