/*
 * Shows the client and device versions and checks a web service for newer client or firmware
 * releases. On load, a background worker asks the connected device for its parameters through the
 * view model and writes the reported version into VersionLabel, while the running executable's
 * file version fills softwareVersionLabel. An update button's Tag picks which check runs; the
 * published code is compared with a configured code or with a number parsed from VersionLabel, and
 * after confirmation and a folder choice the file is downloaded. The progress callback drives the
 * loading overlay and, at 100 percent, reports completion and for firmware opens an upgrade window
 * on the stored path.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Messaging;
using PCB_Client.BusinessService;
using PCB_Client.ChildWindow;
using PCB_Client.Common;
using PCB_Client.Models;
using PCB_Client.WebService;
using DialogResult = System.Windows.Forms.DialogResult;
using Aliyun.OSS;

namespace PCB_Client
{	
	public partial class AboutView : UserControl
	{
        /// <summary>
        /// Filled by reference on the worker thread in backgroundWorker_DoWork and read on the UI
        /// thread in the completed handler, which runs only after DoWork has returned.
        /// </summary>
        private WHOLEPARAM info;
        /// <summary>
        /// Full local path of the file being downloaded, set just before the download starts and
        /// handed to UpgradeWindow when firmware progress reaches 100 percent.
        /// </summary>
        private string appPath = "";
        /// <summary>
        /// Tag of the update button last clicked: "0" selects the client check and "1" the firmware
        /// check. It is read again when the download reaches 100 percent, so it must still hold the
        /// tag of the button that started that download.
        /// </summary>
        private string appTag = "";
		public AboutView()
		{
			// 初始化
			this.InitializeComponent();
            // The version query runs from Loaded, which reads DataContext; Loaded can fire again
            // when the control re-enters the visual tree, and the query then repeats.
            this.Loaded += new RoutedEventHandler(AboutView_Loaded);
        }
        private void AboutView_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigurationViewModel pwvm = DataContext as ConfigurationViewModel;
            // Without a ConfigurationViewModel context neither label is set, not even the local
            // software version.
            if (null == pwvm)
            {
                return;
            }

            // The device query runs on a thread-pool thread so the UI does not block; the view
            // model travels as the argument and the completed handler runs back on the UI thread.
            var versionWorker = new BackgroundWorker
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = false,
            };

            versionWorker.DoWork += backgroundWorker_DoWork;
            versionWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            versionWorker.RunWorkerAsync(pwvm);
            // Reads the file version resource of the executable that started the process.
            string appVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            softwareVersionLabel.Text = string.Format("{0}{1}", AppConfig.VersionPrefix, appVersion);
        }
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var viewModel = (ConfigurationViewModel)e.Argument;
            bool modelProcessSuccess = false;
            // GetWholeParam reports success as a bool and fills info by reference; an exception it
            // throws surfaces as e.Error in the completed handler.
            if (viewModel.Device.ServerAccessor.GetWholeParam(ref info))
            {
                modelProcessSuccess = true;
            }
            e.Result = modelProcessSuccess;
        }
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool processSucceed = true;
            // e.Error is checked first because reading e.Result after the work threw rethrows that
            // exception.
            if (e.Error != null)
            {
                processSucceed = false;
            }
            else
            {
                processSucceed = (bool)e.Result;
            }
            if (!processSucceed)
            {
                // On any failure the device version label is cleared, and an empty label later
                // makes getStringNum return 0 for the firmware check.
                VersionLabel.Text = "";
                return;
            }
            string ver = info.m_version.pStrAPPVer;
            VersionLabel.Text = ver;
        }

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("http://www.vendor.example/");
		}
        //检查更新
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The overlay stays up until the service reply reaches
            // Businessws_getLastVisionCompleted, which hides it first.
            loading.SetVisible(true, App.GetDynamicString("CheckingForUpdateStr"));
            appTag = (sender as Button).Tag.ToString();
            // Removing before adding keeps exactly one subscription on the shared service object,
            // so repeated clicks do not make one reply run the handler several times.
            WebServiceModel.businessws.getLastVisionCompleted -= Businessws_getLastVisionCompleted;
            WebServiceModel.businessws.getLastVisionCompleted += Businessws_getLastVisionCompleted;
            // A missing VersionLine key passes null to the service call.
            var lineStr = ConfigurationManager.AppSettings["VersionLine"];
            WebServiceModel.businessws.getLastVisionAsync(lineStr);
        }

        private void Businessws_getLastVisionCompleted(object sender, BusinessService.getLastVisionCompletedEventArgs e)
        {
            loading.SetVisible(false, "");
            try
            {
                // The reply string is parsed into a status code and a data payload; only code
                // "200" goes on to compare versions.
                ret result = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (result.code == "200")
                {
                    int scode = 0;
                    // scode is the configured client version code; a missing or non-numeric
                    // setting leaves it at 0, so any published code above 0 counts as newer.
                    int.TryParse(ConfigurationManager.AppSettings["VersionCode"], out scode);
                    // fcode is parsed from the device version text; for example "X_1.2.34" gives
                    // 34, and an empty label gives 0.
                    int fcode = getStringNum(VersionLabel.Text); 
                    // The rest runs on a worker task; the upgrade prompt and download start are
                    // marshalled back to the UI thread through the dispatcher.
                    Task.Factory.StartNew(() =>
                    {
                        // Nothing further happens unless a token is obtained first.
                        if (Singleton<WebClientModel>.Instance().GetToken())
                        {
                            ret_data_getLastestVersion versions = Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_getLastestVersion>(result.data);
                            if (!string.IsNullOrWhiteSpace(appTag))
                            {
                                if (appTag == "0"/*程序升级*/)
                                {
                                    if (versions == null || versions.softVision == null)
                                    {
                                        resulting.SetVisible(true, App.GetDynamicString("LatestAlreadyStr"), 2000);
                                        return;
                                    }
                                    int openVersionCode = 0;
                                    // visionCode goes through its string form; a value that does
                                    // not parse leaves openVersionCode at 0.
                                    Int32.TryParse(versions.softVision.visionCode.ToString(), out openVersionCode);
                                    // An update is offered only when the published code is
                                    // strictly greater; an equal code falls through to the
                                    // up-to-date message.
                                    if (openVersionCode > scode)
                                    {
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            ConfigurationViewModel pwv = DataContext as ConfigurationViewModel;
                            
                                            if (null == pwv)
                                            {
                                                return;
                                            }
                                            pwv.SetUpgrade(true, null);
                                            // Only an explicit true from the confirmation window
                                            // continues; false or null ends the action with no
                                            // download.
                                            bool? ret = StringWindow.Show(App.GetDynamicString("NewVersionToUpdateStr"), this);
                                            if (ret == true)
                                            {
                                                loading.SetVisible(true, App.GetDynamicString("Downloading2Str"));
                                                try
                                                {
                                                    var savePath = new FolderBrowserDialog();

                                                    // The folder dialog gets the main window's native
                                                    // handle as owner, so it stays modal over that
                                                    // window.
                                                    if (savePath.ShowDialog(new WindowInteropHelper(Application.Current.MainWindow).Handle) == DialogResult.OK)
                                                    {
                                                        var dirPath = savePath.DirectoryPath;
                                                        ret_data_listFiles_listitem app = new ret_data_listFiles_listitem();
                                                        app.fileBucket = versions.softVision.fileBucket;
                                                        app.fileName = versions.softVision.filePath;
                                                        // The local name comes from the last '/' segment
                                                        // with its first two '@' parts joined by '_':
                                                        // "dir/app@2" becomes "app_2.zip". A segment without
                                                        // '@' makes names[1] throw, and the catch below
                                                        // hides the overlay.
                                                        string[] appPaths = versions.softVision.filePath.Split('/');
                                                        string name = appPaths[appPaths.Length - 1];
                                                        string[] names = name.Split('@');
                                                        name = names[0] + "_" + names[1] + ".zip";
                                                        appPath = dirPath + "\\" + name;
                                                        EventHandler<StreamTransferProgressArgs> progressCallback = streamDownloadProgressCallback;
                                                        // The return leaves the overlay visible on purpose;
                                                        // streamDownloadProgressCallback updates it during
                                                        // the download and hides it at completion.
                                                        Singleton<WebClientModel>.Instance().DownloadFile(app, dirPath, name, progressCallback);
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        // Cancelling the folder dialog hides the overlay
                                                        // without downloading anything.
                                                        loading.SetVisible(false, "");
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    loading.SetVisible(false, "");
                                                }
                                            }
                                        }));
                                    }
                                    else
                                    {
                                        resulting.SetVisible(true, App.GetDynamicString("LatestAlreadyStr"), 2000);
                                    }
                                }
                                else if (appTag == "1")
                                {
                                    if (versions == null || versions.firmVision == null)
                                    {
                                        resulting.SetVisible(true, App.GetDynamicString("LatestAlreadyStr"), 2000);
                                        return;
                                    }
                                    int openVersionCode = 0;
                                    Int32.TryParse(versions.firmVision.visionCode.ToString(), out openVersionCode);
                                    // The firmware branch mirrors the client branch but compares
                                    // with the device-derived fcode, passes the flag as the second
                                    // SetUpgrade argument and saves with the .itm extension.
                                    if (openVersionCode > fcode)/*固件升级*/
                                    {
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            ConfigurationViewModel pwv = DataContext as ConfigurationViewModel;
                                            if (null == pwv)
                                            {
                                                return;
                                            }
                                            pwv.SetUpgrade(null, true);
                                            bool? ret = StringWindow.Show(App.GetDynamicString("NewVersionToUpdate2Str"), this);
                                            if (ret == true)
                                            {
                                                loading.SetVisible(true, App.GetDynamicString("Downloading2Str"));
                                                try
                                                {
                                                    var savePath = new FolderBrowserDialog();

                                                    if (savePath.ShowDialog(new WindowInteropHelper(Application.Current.MainWindow).Handle) == DialogResult.OK)
                                                    {
                                                        var dirPath = savePath.DirectoryPath;
                                                        ret_data_listFiles_listitem app = new ret_data_listFiles_listitem();
                                                        app.fileBucket = versions.firmVision.fileBucket;
                                                        app.fileName = versions.firmVision.filePath;
                                                        string[] firmPath = versions.firmVision.filePath.Split('/');
                                                        string name = firmPath[firmPath.Length - 1];
                                                        string[] names = name.Split('@');
                                                        name = names[0] + "_" + names[1] +".itm";
                                                        appPath = dirPath + "\\" + name;
                                                        EventHandler<StreamTransferProgressArgs> progressCallback = streamDownloadProgressCallback;
                                                        Singleton<WebClientModel>.Instance().DownloadFile(app, dirPath, name, progressCallback);
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        loading.SetVisible(false, "");
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    loading.SetVisible(false, "");
                                                }
                                            }
                                        }));
                                    }
                                    else
                                    {
                                        resulting.SetVisible(true, App.GetDynamicString("LatestAlreadyStr"), 2000);
                                    }
                                }
                            }
                        }
                    });
                }
            }
            catch (Exception)
            {
                // Failure while parsing the reply or starting the task shows the network error
                // text through the result popup.
                resulting.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        /// <summary>
        /// Returns the number after the second dot of the last '_'-separated part, or 0 when that
        /// is missing or not numeric; "X_1.2.34" gives 34, while "" makes the index throw inside
        /// the try and 0 comes back.
        /// </summary>
        private int getStringNum(string str)
        {
            int retInt = 0;
            try
            {
                string[] res = str.Split('_');
                Int32.TryParse(res[res.Length - 1].Split('.')[2], out retInt);
            }
            catch (Exception)
            {
            }
            return retInt;
        }

        void streamDownloadProgressCallback(object sender, StreamTransferProgressArgs args)
        {
            try
            {
                long totalBytes = args.TotalBytes;

                long transferredBytes = args.TransferredBytes;

                double percentage = args.PercentDone;
                // Byte counts are shown as whole kilobytes; 1536000 transferred bytes display as
                // 1500.
                string tradStr = string.Format("{0:F0}", transferredBytes / 1024.0);
                string totlStr = string.Format("{0:F0}", totalBytes / 1024.0);
                // UI updates go through the dispatcher because the download reports progress from
                // its own call, which may not be on the UI thread.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    string str = App.GetDynamicString("DownloadingStr")+tradStr + "/" + totlStr + "[" + percentage.ToString() + "%]";
                    loading.SetVisible(true, str);
                    // Completion is detected only when PercentDone equals exactly 100; the overlay
                    // is then hidden and the message chosen by appTag.
                    if (percentage == 100)
                    {
                        loading.SetVisible(false, "");
                        if (appTag == "0")
                        {
                            bool? ret = StringWindow.Show(App.GetDynamicString("DownloadSuccessStr"), this);
                        }
                        else if (appTag == "1")
                        {
                            bool? ret = StringWindow.Show(App.GetDynamicString("DownloadedToManualStr"), this);
                            // 把下载的固件发给连接的设备升级
                            ConfigurationViewModel pwv = DataContext as ConfigurationViewModel;
                            if (pwv != null)
                            {
                                // The firmware saved at appPath is sent to the connected device's
                                // address and port through a modal UpgradeWindow; without a view
                                // model no upgrade window opens.
                                new UpgradeWindow(pwv.Device.Device.Url, pwv.Device.Device.Port, appPath).ShowDialog();
                            }
                        }
                    }
                }));
            }
            catch (Exception Ex)
            {
                // Failures while formatting or scheduling are logged and the overlay is hidden;
                // exceptions inside the dispatched action are not caught here.
                LogHelper.WriteLog("AboutView.xaml.cs-streamDownloadProgressCallback:", Ex);
                loading.SetVisible(false, "");
            }
        }
	}
}
