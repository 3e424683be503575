/*
 * Sets up the WPF application and its language switching. The constructor lowers the default
 * animation frame rate, initializes the dispatcher helper and sends unhandled exceptions from the
 * app domain, the UI dispatcher and unobserved tasks to the error log. On startup it exits when
 * another process with the same name is running, then applies the configured language. Culture is
 * the shared language tag. UpdateCulture caches the matching string dictionary, which
 * GetDynamicString reads.
 */
using GalaSoft.MvvmLight.Threading;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Diagnostics;
using PCB_Client.Models;
using System.Globalization;
using System.Collections.Generic;

namespace PCB_Client
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Timelines and storyboards that set no frame rate of their own render at 10 frames
            // per second, which cuts rendering work.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new PropertyMetadata { DefaultValue = 10, });
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Storyboard), new PropertyMetadata { DefaultValue = 10 });

            // This runs in the constructor on the UI thread, so later DispatcherHelper calls can
            // marshal work back to that thread.
            DispatcherHelper.Initialize();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogHelper.logerror.Error("程序出现未捕获异常，已自动跳过异常，异常消息：" + e.Exception.Message + " 堆栈信息：" + e.Exception.StackTrace, e.Exception);

            // Marking the exception observed stops the runtime from escalating it.
            e.SetObserved();
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                this.HandleException(e.Exception);

                // Handled is set only after logging succeeds, so the application keeps running. If
                // logging throws, the catch logs that error and WPF's default handling applies.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }
        }

        /// <summary>
        /// .NET Framework可以从多个线程生成未经处理的异常，但并非所有未经处理的异常都会终止应用程序。只有UnhandledException事件中的主线程上生成的未经处理异常或辅助线程上生成的任何未经处理异常才会终止应用程序。
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // Exception objects that are not of type Exception are ignored. This event only
                // logs and cannot stop the process from ending.
                if (e.ExceptionObject is Exception)
                {
                    Exception ex = e.ExceptionObject as Exception;
                    this.HandleException(ex);
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }
        }

        private void HandleException(Exception ex)
        {
            LogHelper.logerror.Error("当前应用程序遇到一些问题：", ex);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            BanReboot();

            Culture = PCB_Client.Models.AppConfig.Language;
            UpdateCulture(Culture);
        }

        /// <summary>
        /// 禁止重复打开
        /// </summary>
        private void BanReboot()
        {
            // The count includes the current process, so one earlier instance plus this one gives
            // 2, which triggers the exit.
            int n = Process.GetProcesses().Where(p => p.ProcessName.Equals("ShortCam II")).Count();
            if (n > 1)
            {
                MessageBox.Show("程序已打开", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Exiting here happens before the culture is set up.
                System.Environment.Exit(0);
            }
        }

        public static string Culture { get; set; }//application wide "session" variable
        /// <summary>
        /// Set by UpdateCulture, or found on first use by GetDynamicString.
        /// </summary>
        private static ResourceDictionary currentResourceDictionary;

        public static string GetDynamicString(string key)
        {
            if (currentResourceDictionary == null)
            {
                string requestedCulture = string.Format(@"Resources/StringResource.{0}.xaml", Culture);
                // The entry must have been loaded from exactly this relative path to match, for
                // example Resources/StringResource.en-US.xaml.
                currentResourceDictionary = (from d in Current.Resources.MergedDictionaries where d.Source.OriginalString.Equals(requestedCulture) select d).FirstOrDefault();
            }
            if (currentResourceDictionary != null)
            {
                // The key must exist in the dictionary.
                return currentResourceDictionary[key].ToString();
            }

            // An empty string comes back when no dictionary for the culture is merged.
            return "";
        }

        public static bool IsChinese()
        {
            // Only the exact tag zh-CN counts.
            if (Culture == "zh-CN")
            {
                return true;
            }

            return false;
        }

        public static void UpdateCulture(string tag)
        {
            List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
            foreach (ResourceDictionary dictionary in Current.Resources.MergedDictionaries)
            {
                dictionaryList.Add(dictionary);
            }
            // The dictionary for the tag is used when present, otherwise the en-US one.
            string requestedCulture = string.Format(@"Resources/StringResource.{0}.xaml", tag);
            var resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            if (resourceDictionary == null)
            {
                requestedCulture = @"Resources/StringResource.en-US.xaml";
                resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            }

            if (resourceDictionary != null)
            {
                // Removing and re-adding moves the dictionary to the end, so its keys take
                // precedence over earlier merged dictionaries.
                Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                Current.Resources.MergedDictionaries.Add(resourceDictionary);
                currentResourceDictionary = resourceDictionary;
            }

            // The thread cultures come from the Culture property, not from tag, so Culture should
            // be assigned first, as OnStartup does.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Culture);
        }
    }
}
