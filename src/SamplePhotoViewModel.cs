/*
 * Loads radiometric infrared photo files through an ILCRAccess wrapper, renders them as IR or
 * visible-light bitmaps, and turns raw 16-bit pixel values into temperatures for the whole frame,
 * a cursor point and each region in AreaList. ExeLoadImage clears the previous file, opens the new
 * one and runs InitLCRImageInfo. InitLCRImageInfo must fetch MeasureParameter before any
 * temperature step, because the unit-aware conversion returns null without it. Display settings
 * such as AGC range, palette, fusion level and digital zoom are pushed into the SDK and followed
 * by ImageSourceUpdated, which builds the bitmap on the UI thread. Wide-temperature changes are
 * queued by SetWideTemp and applied by a background loop that keeps only the newest request.
 * Saving writes a rendered view and the photo text into the open native frame, writes the frame to
 * disk and then reloads the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using PCB_Client;
using PCB_Client.ChildWindow;
using PCB_Client.Common;
using PCB_Client.Helpers;
using PCB_Client.Models;

namespace PCB_Client
{
    /// <summary>
    /// Shares one InfraredParamModel (_baseModel) with the rest of the client. Loading a file
    /// overwrites its emissivity and environment fields, clearing zeroes several of them, and the
    /// display methods read its WideUpperTemp, WideLowerTemp, Palette, ImagePattern and
    /// StrengthValue.
    /// </summary>
    public class SamplePhotoViewModel : ViewModelBase
    {
        private nint _lffHandle;   //本地图片句柄
        private string _fileName;  //本地图片文件路径
        private PictureViewModel _picInfo;
        private ObservableCollection<RegionViewModel> _areaList;

        private readonly InfraredParamModel _baseModel;
        private object _regionLock = new object();
        private string _tempPointDisplay = string.Empty;
        /// <summary>
        /// _maxPos and _minPos start at (-100, -100), and OnClearCommandExecute puts them back to
        /// those same values.
        /// </summary>
        private Point _maxPos;
        private Point _minPos;
        /// <summary>
        /// Digital zoom state stored by SetImageSource. Item1 is the zoom rectangle in ImageBox
        /// units and Item2 switches zoom on; null or Item2 false means the full image is shown.
        /// </summary>
        private Tuple<Rect, bool> _digitalZoom;
        private nint _rawIntPtr ;

        private bool _isLoadPic;  //flase表示未读取图片，则为相机界面; true则是图库界面
        private int _irOffsetX;
        private string saveTip = "";
        private Visibility imageVisible = Visibility.Collapsed;
        /// <summary>
        /// 界面显示容器
        /// </summary>
        public WriteableBitmap ImageSource
		{
			get
			{
				return imageSource;
			}
			set
			{
                this.imageSource = value;
				RaisePropertyChanged(() => ImageSource);
			}
		}

        /// <summary>
        /// Last bitmap rendered by ImageSourceUpdated before any zoom crop; SetImageSource crops
        /// from it or restores it.
        /// </summary>
        public WriteableBitmap IrImage { get; set; }
        public PictureViewModel PicInfo
        {
            get { return _picInfo; }
            set
            {
                _picInfo = value;
                RaisePropertyChanged("PicInfo");
            }
        }
        public bool IsDeviceConnect { get; set; }
        /// <summary>
        /// Gates UpdateIrImage, SetWideTemp, ApplyWideTemp and SetColorPalette, which do nothing
        /// while it is false. The setter raises no change notification.
        /// </summary>
        public bool IsContrast { get { return isContrast; } set { isContrast = value; } }
        public ushort[] IrRawArray { get; set; }
        /// <summary>
        /// These four sizes are read through _lCRAccess on every access, so they require the
        /// wrapper that ExeLoadImage creates.
        /// </summary>
        public ushort IrRawWidth { get { return _lCRAccess.IrRawImageWidth; } }
        public ushort IrRawHeight { get { return _lCRAccess.IrRawImageHeight; } }
        public ushort ImgWidth { get { return _lCRAccess.ExtImageWidth; } }
        public ushort ImgHeight { get { return _lCRAccess.ExtImageHeight; } }

        #region Imagebox
        private double imageBoxWidth = 640.0;
        public double ImageBoxWidth
        {
            get { return imageBoxWidth; }
            set
            {
                imageBoxWidth = value;
                RaisePropertyChanged(() => ImageBoxWidth);
            }
        }

        private double imageBoxHeight = 480.0f;
        public double ImageBoxHeight
        {
            get { return imageBoxHeight; }
            set
            {
                imageBoxHeight = value;
                RaisePropertyChanged(() => ImageBoxHeight);
            }
        }

        /// <summary>
        /// Scale from raw IR pixels to ImageBox units. For example, a 640-wide box over a 160-wide
        /// raw frame gives 4. A raw width of 0 yields 1 instead of a division by zero.
        /// </summary>
        public double RatioX
        {
            get { return IrRawWidth <= 0 ? 1 : imageBoxWidth / IrRawWidth; }
        }

        public double RatioY
        {
            get { return IrRawHeight <= 0 ? 1 : imageBoxHeight / IrRawHeight; }
        }
        #endregion
        /// <summary>
        /// 报警区域的容器
        /// </summary>
        public ObservableCollection<RegionViewModel> AreaList
        {
            // Created on first read, so the property returns a collection even while the backing
            // field is still null.
            get
            {
                if (this._areaList == null)
                {
                    this._areaList = new ObservableCollection<RegionViewModel>();
                }
                return this._areaList;
            }
        }

        /// <summary>
        /// flase表示未读取图片，则为相机界面; true则是图库界面
        /// </summary>
        public bool IsLoadPic
        {
            get { return _isLoadPic; }
            set
            {
                _isLoadPic = value;
                RaisePropertyChanged("IsLoadPic");
            }
        }

        private bool _isLoadVideo;
        public bool IsLoadVideo
        {
            get { return _isLoadVideo; }
            set
            {
                _isLoadVideo = value;
                RaisePropertyChanged("IsLoadVideo");
            }
        }

        /// <summary>
        /// Gets the TempPoint property.
        /// </summary>
        public const string TempPointPropertyName = "TempPointDisplay";
        public string TempPointDisplay
        {
            get
            {
                return this._tempPointDisplay;
            }
            set
            {
                // Set raises PropertyChanged only when the string actually changes, so repeated
                // identical readings send no notification.
                this.Set<string>(TempPointPropertyName, ref _tempPointDisplay, value);
            }
        }

        public double WideUpperTemp { get; set; }
        public double WideLowerTemp { get; set; }

        /// <summary>
        /// 保存红外图结果提醒
        /// </summary>
        public string SaveTip
        {
            get { return saveTip; }
            set
            {
                this.Set<string>("SaveTip", ref saveTip, value);
            }
        }
        #region Command
        private RelayCommand _selectedCommand;
        public RelayCommand SelectedCommand
        {
            get
            {
                // Each command is created on first access and then reused, so bindings see the
                // same instance on every read.
                return _selectedCommand ?? (_selectedCommand = new RelayCommand(OnSelectedCommandExecute));
            }
        }

        private RelayCommand _clearCommand;
        public RelayCommand ClearCommand
        {
            get
            {
                return _clearCommand ?? (_clearCommand = new RelayCommand(OnClearCommandExecute));
            }
        }

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand(OnSaveCommandExecute));
            }
        }

        private RelayCommand _setPictureBasicDataCommand;
        public RelayCommand SetPictureBasicDataCommand
        {
            get
            {
                return _setPictureBasicDataCommand ?? (_setPictureBasicDataCommand = new RelayCommand(OnSetPictureBasicDataCommandExecute));
            }
        }

        private RelayCommand _setSamplePhotoDataCommand;
        public RelayCommand SetSamplePhotoDataCommand
        {
            get
            {
                return _setSamplePhotoDataCommand ?? (_setSamplePhotoDataCommand = new RelayCommand(OnSamplePhotoDataCommandExecute));
            }
        }
        #endregion

        #region Video
        private Uri videoSource;
        private Visibility videoVisible;
        public Uri VideoSource
        {
            get { return videoSource; }
            set
            {
                this.Set<Uri>("VideoSource", ref videoSource, value);
            }
        }
        public Visibility ImageVisible
        {
            get { return imageVisible; }
            set
            {
                this.Set<Visibility>("ImageVisible", ref imageVisible, value);
            }
        }
        public Visibility VideoVisible
        {
            get { return videoVisible; }
            set
            {
                this.Set<Visibility>("VideoVisible", ref videoVisible, value);
            }
        }
        #endregion

        private ILCRAccess _lCRAccess;
        /// <summary>
        /// Set to true by ExeLoadImage after a successful load. OnClearCommandExecute leaves it as
        /// it is.
        /// </summary>
        public bool HasPicture { get { return hasPicture; } set { this.Set<bool>("HasPicture", ref hasPicture, value); } }
        bool hasPicture;
        #region 图像最高最低温度点
        /// <summary>
        /// Both setters also raise the matching Display property, because those strings are
        /// computed from these values.
        /// </summary>
        public float ImageMinTemp
        {
            get { return imageMinTemp; }
            set
            {
                imageMinTemp = value;
                RaisePropertyChanged(() => ImageMinTemp);
                RaisePropertyChanged(() => ImageMinTempDisplay);
            }
        }
        public float ImageMaxTemp
        {
            get { return imageMaxTemp; }
            set
            {
                imageMaxTemp = value;
                RaisePropertyChanged(() => ImageMaxTemp);
                RaisePropertyChanged(() => ImageMaxTempDisplay);
            }
        }
        public string ImageMinTempDisplay
        {
            get
            {
                // Outside the configured valid range the text is "----". Inside it the value is
                // shown with one decimal plus the unit suffix, so 36.47 becomes "36.5" followed by
                // the suffix.
                if (IsTempValidRange(ImageMinTemp))
                {
                    return string.Format("{0:0.0}{1}", ImageMinTemp, PCB_Client.Models.AppConfig.TemperatureUnitDesString);
                }
                return "----";
            }
        }
        public string ImageMaxTempDisplay
        {
            get
            {
                if (IsTempValidRange(ImageMaxTemp))
                {
                    return string.Format("{0:0.0}{1}", ImageMaxTemp, PCB_Client.Models.AppConfig.TemperatureUnitDesString);
                }
                return "----";
            }
        }
        public double ImageMinTempPosX { get { return imageMinTempPosX; } set { imageMinTempPosX = value; RaisePropertyChanged(() => ImageMinTempPosX); } }
        public double ImageMinTempPosY { get { return imageMinTempPosY; } set { imageMinTempPosY = value; RaisePropertyChanged(() => ImageMinTempPosY); } }
        public double ImageMaxTempPosX { get { return imageMaxTempPosX; } set { imageMaxTempPosX = value; RaisePropertyChanged(() => ImageMaxTempPosX); } }
        public double ImageMaxTempPosY { get { return imageMaxTempPosY; } set { imageMaxTempPosY = value; RaisePropertyChanged(() => ImageMaxTempPosY); } }
        float imageMinTemp;
        float imageMaxTemp;
        double imageMinTempPosX;
        double imageMinTempPosY;
        double imageMaxTempPosX;
        double imageMaxTempPosY;
        private bool imageColdHotPointEnable = true;
        public bool ImageColdHotPointEnable { get { return imageColdHotPointEnable; }
            set
            {
                imageColdHotPointEnable = value;
                RaisePropertyChanged(() => ImageColdHotPointEnable);
            }
        }
        #endregion
        WriteableBitmap imageSource;
        /// <summary>
        /// Environment parameters read from the loaded file by GetMeasureParameter. The unit-aware
        /// ConvertRaw2Temperature and GetAreasTemperatureByFrame return without a result while this
        /// is null, and OnClearCommandExecute resets it.
        /// </summary>
        private SDK_ENV_INFO? _measureParameter;
        public SDK_ENV_INFO? MeasureParameter
        {
            get { return _measureParameter; }
            set { _measureParameter = value; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public SamplePhotoViewModel(InfraredParamModel data)
        {
            this._baseModel = data;
            this._picInfo = new PictureViewModel();
            this._maxPos.X = -100;
            this._maxPos.Y = -100;
            this._minPos.X = -100;
            this._minPos.Y = -100;
            // Only a true contrast switch triggers a redraw; a false message is ignored.
            Messenger.Default.Register<bool>(this, NotificationMsg.SwitchContrastEvent, state =>
             {
                 if (state)
                 {
                     OnContrastChanged(state);
                 }
             });
            // Unit changes convert the stored extremes. The auto-wide message feeds the same queue
            // that SetWideTemp uses.
            Messenger.Default.Register<TempUnitChangeModel>(this, NotificationMsg.TemperatureUnitChanged, OnTemperatureUnitChanged);
            Messenger.Default.Register<InfraredParamModel>(this, NotificationMsg.UpdateAutoAdjustTempWideToken, OnAutoWideAdjustChanged);
            // This background loop is never stopped. It keeps a thread parked on wideTempLock for as
            // long as the process runs.
            Task.Factory.StartNew(() =>
            {
                DoUpdateImg();
            });
        }
        /// <summary>
        /// 图谱串联，图库传递过来的照片执行此方法
        /// </summary>
        /// <param name="filePath"></param>
        public void ExeLoadImage(string filePath)
        {
            // Visibility switches to the image view before the path is checked, so even a null
            // path hides any video.
            VideoVisible = Visibility.Collapsed;
            ImageVisible = Visibility.Visible;
            if (filePath != null)
            {
                _fileName = filePath;
                // Clearing first releases the previous file's handle through the old wrapper. The
                // wrapper is replaced only afterwards, so DestroyLcrFile runs on the object that
                // opened that handle.
                OnClearCommandExecute();
                // _lCRAccess is replaced before the existence and format checks. After a failed
                // load it therefore refers to the new path rather than the previous file.
                _lCRAccess = new LCRSdkWapper(filePath);
                if (File.Exists(filePath))
                {
                    if (_lCRAccess.IsCanLoad())
                    {
                        if (_lCRAccess.LoadLcrFile())
                        {
                            // The native frame handle is kept here. Save, clear and the
                            // data-option helpers test it against IntPtr.Zero to decide whether a
                            // file is open.
                            _lffHandle = _lCRAccess.FrameHandle;
                            _lCRAccess.InitIrImageInfo();
                            _lCRAccess.InitVisibleImageResolution();
                            IrRawArray = _lCRAccess.IRRaw;
                            // Both raw dimensions being 0 counts as a failed decode. A message is
                            // shown and HasPicture is not set, while IsLoadPic stays false from
                            // the clear above.
                            if (IrRawWidth == 0 && IrRawHeight == 0)
                            {
                                StringWindow.Show(App.GetDynamicString("JpgLoadFailedStr"), null);
                                return;
                            }
                            // InitLCRImageInfo reads parameters and temperatures and draws the
                            // first image before the view flags are switched on.
                            InitLCRImageInfo(false);
                            Messenger.Default.Send<object>(true, NotificationMsg.AutoTempSpan);
                            IsLoadPic = true;
                            HasPicture = true;
                        }
                    }
                    else
                    {
                        StringWindow.Show(App.GetDynamicString("JpgFormatWrongStr"), null);
                    }
                }
                else
                {
                    StringWindow.Show(App.GetDynamicString("FileNoExistsStr"), null);
                }
            }

        }
        /// <summary>
        /// The still-image state is cleared before a video is shown, so its native handle is
        /// released even when the video file does not exist.
        /// </summary>
        public void ExeLoadVideo(string filePath)
        {
            VideoVisible = Visibility.Visible;
            ImageVisible = Visibility.Collapsed;
            OnClearCommandExecute();
            if (File.Exists(filePath))
            {
                VideoSource = new Uri(filePath);
                IsLoadVideo = true;
            }
            else
            {
                StringWindow.Show(App.GetDynamicString("FileNoExistsStr"), null);
            }
        }
        /// <summary>
        /// 来自Refresh的图像刷新.注意这个是由相机刷新过来的，不是病例图刷新过来的
        /// </summary>
        public void UpdateIrImage()
        {
            // Reapplies the model's wide range in auto mode and the model's palette, then redraws.
            // Nothing happens while contrast is off.
            if (IsContrast)
            {
                SetAGCInfo(true, (float)_baseModel.WideUpperTemp, (float)_baseModel.WideLowerTemp);
                SetColorPaletteIndex(_baseModel.Palette);
                ImageSourceUpdated();
            }
        }
        /// <summary>
        /// 更新病历图的数据
        /// </summary>
        public void ImageSourceUpdated()
        {
            // With no wrapper there is nothing to draw. Otherwise all bitmap work is posted to the
            // UI thread by CheckBeginInvokeOnUI, or runs at once if already on it.
            if (_lCRAccess == null)
            {
                return;
            }
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                WriteableBitmap destBitmap = null;
                // ImagePattern 1 selects the visible-light image; every other value goes through
                // GetIrImage.
                if (_baseModel.ImagePattern == 1)
                {
                    destBitmap = GetVisibleImage();
                }
                else
                {
                    destBitmap = GetIrImage();
                }
                this.IrImage = destBitmap;
                // 得到图像对象
                if (IrImage == null)
                {
                    // A null render clears the display instead of leaving the last frame on
                    // screen.
                    this.ImageSource = this.IrImage;
                    return;
                }
                // Without an active zoom, the full bitmap goes through UpdateImageData2Source,
                // which can reuse the current ImageSource buffer.
                if (_digitalZoom == null || _digitalZoom.Item2 == false)
                {
                    UpdateImageData2Source(IrImage);
                    return;
                }
                //boxWidth和boxHeight两个参数是根据视频画面的区域大小设置的,默认640 * 480
                double widthRatio = IrImage.Width / ImageBoxWidth;
                double heightRatio = IrImage.Height / ImageBoxHeight; 
                //裁剪起点
                var rect = new System.Windows.Int32Rect
                {
                    Width = (int)(_digitalZoom.Item1.Width * widthRatio),
                    Height = (int)(_digitalZoom.Item1.Height * heightRatio),
                    X = (int)(_digitalZoom.Item1.X * widthRatio),
                    Y = (int)(_digitalZoom.Item1.Y * heightRatio)
                };
                // The zoom rectangle is scaled from ImageBox units to bitmap pixels. With a
                // 320x240 bitmap in the default 640x480 box, both ratios are 0.5. A zoom rectangle
                // at (100, 80) sized 200x160 therefore crops pixels (50, 40) sized 100x80, into a
                // new bitmap each time.
                WriteableBitmap cBitmap = new WriteableBitmap(ImageHelper.CutImage(IrImage, rect));
                UpdateImageData2Source(cBitmap);
            });
        }
        /// <summary>
        /// 类型红外图转换目标图，中心显示
        /// </summary>
        /// <param name="digitalZoom"></param>
        public void SetImageSource(Tuple<Rect, bool> digitalZoom = null, bool isOpen = false)
        {
            // The zoom is stored before any early return, so later redraws and region measurements
            // use it even when no crop is made here.
            this._digitalZoom = digitalZoom;
            if (isOpen == true)
            {
                //打开图像
                if (this.IrImage == null)
                {
                    return;
                }
                // Opening without an enabled zoom leaves ImageSource as it is.
                if (_digitalZoom == null || _digitalZoom.Item2 == false)
                {
                    return;
                }
                double widthRatio = IrImage.Width / ImageBoxWidth;
                double heightRatio = IrImage.Height / ImageBoxHeight;
                //裁剪起点
                var rect = new System.Windows.Int32Rect
                {
                    Width = (int)(digitalZoom.Item1.Width * widthRatio),
                    Height = (int)(digitalZoom.Item1.Height * heightRatio),
                    X = (int)(digitalZoom.Item1.X * widthRatio),
                    Y = (int)(digitalZoom.Item1.Y * heightRatio)
                };
                WriteableBitmap cBitmap = new WriteableBitmap(ImageHelper.CutImage(IrImage, rect));
                // The cropped bitmap replaces the ImageSource instance instead of being written
                // into it.
                ImageSource = cBitmap;
            }
            else
            {
                //关闭图像
                this.ImageSource = this.IrImage;
            }
        }

        /// <summary>
        /// When WideTempAuto is set, an IR image is rendered first and the result is not kept. The
        /// SDK's current AGC range is then copied into WideLowerTemp and WideUpperTemp.
        /// </summary>
        public void GetWideTemp()
        {
            if (_baseModel.WideTempAuto)
            {
                GetIrImage();
            }
            GetAGCInfo();
        }
        /// <summary>
        /// 宽温改变
        /// </summary>
        /// <param name="auto"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        public void SetWideTemp(bool auto, double max, double min)
        {
            if (IsContrast == false)
            {
                return;
            }
            // Only queues the request; DoUpdateImg applies it later on its own thread.
            lock (wideTempLock)
            {
                // The worker waits only when the stack is empty, so a pulse is needed only then.
                // Pulsing before the push still works, because the woken worker cannot reacquire
                // the lock until this block exits, and by then the item is on the stack.
                if (_wideTempStack.Count <= 0)
                {
                    Monitor.Pulse(wideTempLock);
                }
                _wideTempStack.Push(new WideTempItem { auto = auto, max = max, min = min });
                Console.WriteLine(string.Format("wide changed********{0}", _wideTempStack.Count));
            }
        }
        object wideTempLock = new object();
        Stack<WideTempItem> _wideTempStack = new Stack<WideTempItem>();
        /// <summary>
        /// When reached from DoUpdateImg this runs on the worker thread. The redraw itself is
        /// marshalled to the UI thread inside ImageSourceUpdated, and visible-light mode
        /// (ImagePattern 1) skips it.
        /// </summary>
        public void ApplyWideTemp(bool auto, double max, double min)
        {
            if (IsContrast == false)
            {
                return;
            }

            SetAGCInfo(auto, (float)max, (float)min);
            if (_baseModel.ImagePattern != 1)
            {
                ImageSourceUpdated();
            }
        }
        /// <summary>
        /// Runs forever on the worker thread started by the constructor. Each pass takes only the
        /// newest wide-temperature request and throws away older ones, so a burst of slider moves
        /// ends in one redraw with the last values. When no request is queued, it blocks on wideTempLock
        /// until SetWideTemp pulses it.
        /// </summary>
        private void DoUpdateImg()
        {
            while (true)
            {
                WideTempItem wideP = null;
                lock (wideTempLock)
                {
                    if (_wideTempStack.Count > 0)
                    {
                        wideP = _wideTempStack.Pop();

                        _wideTempStack.Clear();
                    }
                    else
                    {
                        // Wait releases wideTempLock while blocked, which lets SetWideTemp enter
                        // and pulse. After waking, the loop goes round again and pops on the next
                        // pass.
                        Monitor.Wait(wideTempLock);
                    }
                }
                if (wideP != null)
                {
                    // Applied outside the lock, so SetWideTemp can keep queuing while the SDK call
                    // and the redraw run.
                    ApplyWideTemp(wideP.auto, wideP.max, wideP.min);
                }
                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// 图像强度改变
        /// </summary>
        public void SetFusion(int level)
        {
            // Unlike the palette and wide-range setters, this is not gated by IsContrast and does
            // not redraw.
            SetFusionInfo(level);
        }
        public void SetColorPalette(int paletteIdx)
        {
            if (this.IsContrast == false)
            {
                return;
            }
            // SetColorPaletteIndex maps the UI index to the SDK's palette mode before applying it.
            SetColorPaletteIndex(paletteIdx);
            if (_baseModel.ImagePattern != 1)
            {
                ImageSourceUpdated();
            }
        }
        public void SaveExtImage(Visual visual)
        {
            // Nothing is saved while no image is shown.
            if(ImageSource==null)
            {
                StringWindow.Show(App.GetDynamicString("CantSaveNullJpgStr"), null);
                return;
            }
            // Order matters here. The rendered view and the photo text are written into the open
            // native frame first, then OnSaveCommandExecute writes that frame to _fileName. All of
            // these steps need _lffHandle from a loaded file.
            SetExtImageInfo(visual);
            SetSamplePhotoData();

            OnSaveCommandExecute();

            // File times are refreshed from disk after the write. ExeLoadImage then reopens the
            // same file, which releases and replaces the handle that was just saved.
            FileInfo fileInfo = new FileInfo(_fileName);
            PicInfo.CreationTime = fileInfo.CreationTime;
            PicInfo.LastWriteTime = fileInfo.LastWriteTime;
            ExeLoadImage(_fileName);
            // saveSucceeded was set by OnSaveCommandExecute and is not touched by the reload, so
            // the message reports the result of the write.
            StringWindow.Show(App.GetDynamicString(saveSucceeded ? "SaveJpgSuccessStr" : "SaveFailedStr"), null);
        }
        bool isContrast;
        /// <summary>
        /// 将X,Y坐标值转化为温度值
        /// </summary>
        /// <param name="ptX"></param>
        /// <param name="ptY"></param>
        public void Point2Temperature(double ptX, double ptY)
        {
            // Returns without changing TempPointDisplay until a file with raw data is loaded.
            if (_lCRAccess == null || IrRawArray == null || this.IrRawWidth == 0)
            {
                return;
            }
            // Points outside the ImageBox are ignored and also leave the last reading in place.
            if (ptX >= 0 && ptX < ImageBoxWidth && ptY >= 0 && ptY < ImageBoxHeight)
            {
                // Box coordinates map to raw pixels by dividing by the ratio and truncating. With
                // RatioX 4, ptX 301.7 gives 75.425 and so column 75.
                var xIndex = (ushort)(ptX / RatioX);
                var yIndex = (ushort)(ptY / RatioY);
                if (xIndex < 0 || xIndex > IrRawWidth - 1 || yIndex < 0 || yIndex > IrRawHeight - 1)
                {
                    this.TempPointDisplay = "----";
                    return;
                }
                // Row-major index: column 75 in row 10 of a 160-wide frame is 10 * 160 + 75 =
                // 1675.
                uint rawIndex = (uint)yIndex * (uint)IrRawWidth + xIndex;
                if (rawIndex >= IrRawArray.LongLength)
                {
                    this.TempPointDisplay = "----";
                    return;
                }
                ushort rawValue = IrRawArray[rawIndex];
                // Converts one value with the file's measurement parameters into the configured
                // unit. A null result, such as when MeasureParameter is unset, leaves the display
                // unchanged.
                var temps = ConvertRaw2Temperature(AppConfig.TemperatureUnit, new ushort[] { rawValue }, 1, 1);
                if (temps == null)
                {
                    return;
                }
                this.TempPointDisplay = IsTempValidRange(temps[0]) ? string.Format("{0:0.0}{1}", temps[0], PCB_Client.Models.AppConfig.TemperatureUnitDesString) : "----";
            }
        }
        /// <summary>
        /// 将所有报警区域重置为非选择状态
        /// </summary>
        public void UnSelectAllAreas()
        {
            if (this.AreaList == null)
            {
                return;
            }
            foreach (RegionViewModel item in this.AreaList)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// 更新报警去信息
        /// </summary>
        /// <param name="areaInfo"></param>
        public void UpdateAreaTemperatureInfo(RegionViewModel areaInfo = null)
        {
            // A null argument recomputes every region in AreaList; otherwise only the given region
            // is recomputed.
            if (areaInfo == null)
            {
                for (var i = 0; i < AreaList.Count; i++)
                {
                    GetAreaTemperatureInfo(AreaList[i]);
                }
                return;
            }
            GetAreaTemperatureInfo(areaInfo);
        }

        #region Private Method

        private void GetAreaTemperatureInfo(
            RegionViewModel areaInfo)
        {
            if (_lCRAccess == null || IrRawArray == null)
            {
                return;
            }
            // XList[0]/YList[0] and XList[1]/YList[1] are two corners in ImageBox units, so each
            // list needs at least two entries. Dividing by the ratios turns them into raw-pixel
            // coordinates, and Rect normalizes the corners so either order works.
            Rect bound = new Rect(new Point(areaInfo.XList[0] / RatioX, areaInfo.YList[0] / RatioY), new Point(areaInfo.XList[1] / RatioX, areaInfo.YList[1] / RatioY));
            //采用放大原始图像形式时，底图已经以实际放大倍数进行了显示
            double zoomActualRatioX = 1;
            double zoomActualRatioY = 1;

            double zoomOffsetX = 0;
            double zoomOffsetY = 0;
            // When zoom is on, the region's points are relative to the zoomed view. The zoom
            // origin is converted to raw pixels and the region is shrunk by the magnification.
            // Example: with RatioX 2, zoom X 100 and width 320 in a 640 box, the magnification is
            // 2. A corner at box x 80 (raw 40) then lands at raw 100 / 2 + 40 / 2 = 70.
            if (_digitalZoom != null && _digitalZoom.Item2 == true)
            {
                //不能裁剪过度
                if (_digitalZoom.Item1.Width != 0)
                {
                    if (_digitalZoom.Item1.Height != 0)
                    {
                        //放大情况
                        zoomOffsetX = _digitalZoom.Item1.X;
                        zoomOffsetY = _digitalZoom.Item1.Y;
                        zoomActualRatioX = ImageBoxWidth / _digitalZoom.Item1.Width;
                        zoomActualRatioY = ImageBoxHeight / _digitalZoom.Item1.Height;
                        //外面传入的数据点已经在整个求温中扣除了ZOOM偏移，这边需要重新计算整体放大偏移
                        var left = _digitalZoom.Item1.X / RatioX + bound.Left / zoomActualRatioX;
                        var right = _digitalZoom.Item1.X / RatioX + bound.Right / zoomActualRatioX;
                        var top = _digitalZoom.Item1.Y / RatioY + bound.Top / zoomActualRatioY;
                        var bottom = _digitalZoom.Item1.Y / RatioY + bound.Bottom / zoomActualRatioY;

                        bound = new Rect(new Point(left, top), new Point(right, bottom));
                    }
                }
            }

            // minValue starts at 0 and climbs to the largest raw value, while maxValue starts at
            // ushort.MaxValue and falls to the smallest. maxValuePos* is stored together with
            // minValue, so it marks where the largest raw value lies.
            ushort maxValue = ushort.MaxValue;
            ushort minValue = 0;
            int totalValue = 0; // 总温度
            int areaTotalNum = 0;
            int maxValuePosX = -1;
            int minValuePosX = -1;
            int maxValuePosY = -1;
            int minValuePosY = -1;
            // Scanning starts at the truncated top-left corner and runs while below the fractional
            // bottom and right edges. A span from 10.5 to 13.2 therefore covers 10, 11, 12 and 13.
            for (var y = (int)bound.Top; y < bound.Bottom; y++)
            {
                for (var x = (int)(bound.Left); x < bound.Right; x++)
                {
                    int index = y * IrRawWidth + x;
                    // Indexes at or past the end of the raw array are skipped and not counted.
                    if (index >= IrRawArray.Length)
                    {
                        continue;
                    }
                    if (minValue < IrRawArray[index])
                    {
                        minValue = IrRawArray[index];
                        maxValuePosY = y;
                        maxValuePosX = x;
                    }
                    if (maxValue > IrRawArray[index])
                    {
                        maxValue = IrRawArray[index];
                        minValuePosY = y;
                        minValuePosX = x;
                    }
                    // totalValue is an int sum, averaged after the loop by integer division, so
                    // 100 + 101 over 2 gives 100.
                    totalValue += IrRawArray[index];
                    areaTotalNum++;
                }
            }
            // When no pixel is counted, the average stays 0, the raw extremes keep their starting
            // values and the positions stay -1. MaxPos and MinPos then keep their previous values.
            if (areaTotalNum > 0)
            {
                totalValue /= areaTotalNum;
            }
            // Sent as largest, smallest and average, so temps[0] is the highest temperature and
            // temps[1] the lowest.
            var temps = ConvertRaw2Temperature(AppConfig.TemperatureUnit, new ushort[] { minValue, maxValue, (ushort)totalValue }, 3, 1);
            if (temps == null)
            {
                return;
            }
            areaInfo.MaxTemp = temps[0];
            areaInfo.MinTemp = temps[1];
            areaInfo.AvgTemp = temps[2];
            if (maxValuePosX > -1 && maxValuePosY > -1)
            {
                //需要根据当前缩放放大的情况进行相应的坐标控制，IrRawWidth和IrRawHeight是原始图像值
                //注意放大后的图像所有UI像素坐标偏移需要更新，此外需要考虑放大区域偏移k
                double maxValuePosXRatio = RatioX * zoomActualRatioX * (maxValuePosX - zoomOffsetX / RatioX);
                var maxValuePosYRatio = RatioY * zoomActualRatioY * (maxValuePosY - zoomOffsetY / RatioY);
                areaInfo.MaxPos = new Point(maxValuePosXRatio, maxValuePosYRatio);
            }
            if (minValuePosX > -1 && minValuePosY > -1)
            {
                //需要根据当前缩放放大的情况进行相应的坐标控制，IrRawWidth和IrRawHeight是原始图像值
                //注意放大后的图像所有UI像素坐标偏移需要更新，此外需要考虑放大区域偏移k
                var minValuePosXRatio = RatioX * zoomActualRatioX * (minValuePosX - zoomOffsetX / RatioX);
                var minValuePosYRatio = RatioY * zoomActualRatioY * (minValuePosY - zoomOffsetY / RatioY);
                areaInfo.MinPos = new Point(minValuePosXRatio, minValuePosYRatio);
            }
            // Out-of-range temperatures show as "Min:--" and "Max:--", while the numeric MinTemp
            // and MaxTemp fields are still set.
            areaInfo.InfoRect.MinText = IsTempValidRange(temps[1]) ? "Min: " + temps[1].ToString("F1") + PCB_Client.Models.AppConfig.TemperatureUnitDesString : "Min:--";
            areaInfo.InfoRect.MaxText = IsTempValidRange(temps[0]) ? "Max: " + temps[0].ToString("F1") + PCB_Client.Models.AppConfig.TemperatureUnitDesString : "Max:--";
        }
        #endregion

        #region ICommand Method

        private void OnSelectedCommandExecute()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // The filter offers only .JPG files, the same files that ExeLoadImage then opens
            // through the SDK wrapper.
            fileDialog.Filter = "JPEG|*.JPG";
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            bool? dialogResult = fileDialog.ShowDialog();
            if (dialogResult == true)
            {
                int width;
                int height;
                // The whole file is read into memory and decoded only to get its pixel size for
                // the resolution text.
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileDialog.FileName), false))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = ms;
                    image.EndInit();
                    width = image.PixelWidth;
                    height = image.PixelHeight;
                }
                _fileName = fileDialog.FileName;
                FileInfo fileInfo = new FileInfo(fileDialog.FileName);
                // Size in KiB as a double; 51200 bytes gives 50.
                PicInfo.FileSize = (double)fileInfo.Length / 1024;
                PicInfo.Resolution = string.Format("{0} * {1}", width, height);
                PicInfo.CreationTime = fileInfo.CreationTime;
                PicInfo.LastWriteTime = fileInfo.LastWriteTime;
                ExeLoadImage(fileDialog.FileName);
            }
        }

        /// <summary>
        /// Whether the last write of the photo file succeeded; SaveExtImage reports it.
        /// </summary>
        private bool saveSucceeded;

        private void OnSaveCommandExecute()
        {
                // Reset first, so a throwing SDK call leaves the flag false; the empty catch below
                // swallows that exception.
                saveSucceeded = false;
                try
                {
                    // IR_SDK_Write returns 0 on success, the same convention this class uses for
                    // IR_SDK_DataOption.
                    var saveResult = LCRSdkDll.IR_SDK_Write(_lffHandle, _fileName);
                    saveSucceeded = saveResult == 0;
                    if (saveResult == 0)
                    {
                        // The tip is shown for about 500 ms and then cleared. The background task
                        // only sleeps, and both updates are posted to the UI thread.
                        Task testTask = Task.Factory.StartNew(() =>
                        {
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                this.SaveTip = App.GetDynamicString("SaveSuccessStr");
                            });
                            Thread.Sleep(500);
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                this.SaveTip = "";
                            });
                        });
                    }
                    else
                    {
                        Task testTask = Task.Factory.StartNew(() =>
                        {
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                this.SaveTip = App.GetDynamicString("SaveFailedStr");
                            });
                            Thread.Sleep(500);
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                this.SaveTip = "";
                            });
                        });
                    }
                }
                catch (Exception)
                { }
        }
        Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// On .NET Framework this attribute lets the catch below receive corrupted-state
        /// exceptions, such as access violations raised in native code during DestroyLcrFile.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void OnClearCommandExecute()
        {
            Messenger.Default.Send<bool>(false, NotificationMsg.SampleClearEvent);

            IsLoadPic = false;
            IsLoadVideo = false;
            IrRawArray = null;
            ImageSource = null;
            IrImage = null;
            VideoSource = null;
            MeasureParameter = null;
            _rawIntPtr = IntPtr.Zero;
            this._maxPos.X = -100;
            _maxPos.Y = -100;
            _minPos.X = -100;
            _minPos.Y = -100;
            // The environment fields of the shared model are zeroed, while Distance and Humidity
            // keep their values.
            _baseModel.Emissivity = 0f;
            _baseModel.AtmTemp = 0f;
            _baseModel.AtmTrans = 0f;
            _baseModel.BkgTemp = 0f;
            _baseModel.WinTemp = 0f;
            _baseModel.WinTrans = 0f;

            try
            {
                // The handle is the only test for an open file. ExeLoadImage sets it only after
                // creating _lCRAccess, so the wrapper exists whenever the handle is nonzero.
                if (_lffHandle != IntPtr.Zero)
                {
                    //释放掉先
                    _lCRAccess.DestroyLcrFile();
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
            finally
            {
                // Zeroed even if DestroyLcrFile throws, so the same handle is not released a
                // second time.
                _lffHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Pushes edited environment values into the open frame, then recomputes whole-image and
        /// region temperatures.
        /// </summary>
        private void OnSetPictureBasicDataCommandExecute()
        {
            if (_lffHandle == IntPtr.Zero)
            {
                return;
            }
            SetPictureBasicData();
            GetPictureTemperatureInfo();
            UpdateAreaTemperatureInfo();
        }
        /// <summary>
        /// Writes PicInfo into the open frame's text record without saving the file.
        /// </summary>
        private void OnSamplePhotoDataCommandExecute()
        {
            if (_lffHandle == IntPtr.Zero)
            {
                return;
            }
            SetSamplePhotoData();
        }
        #endregion

        #region private method
        private void OnTemperatureUnitChanged(TempUnitChangeModel change)
        {
            if (change == null)
            {
                return;
            }
            // Stored extremes are converted in place from the old unit to the new one. Regions are
            // recomputed instead, since they come from raw values and AppConfig.TemperatureUnit.
            ImageMaxTemp = Helpers.UnitHelper.ConvertValueTo(change.OldTempUnit, change.NewTempUnit, ImageMaxTemp);
            ImageMinTemp = Helpers.UnitHelper.ConvertValueTo(change.OldTempUnit, change.NewTempUnit, ImageMinTemp);
            UpdateAreaTemperatureInfo();
        }

        private void OnContrastChanged(bool isOpen)
        {
            if (isOpen)
            {
                UpdateIrImage();
            }
        }
        private void OnAutoWideAdjustChanged(InfraredParamModel irParaInfo)
        {
            // Values from the message are queued as a manual range (auto false), through the same
            // path as SetWideTemp callers.
            SetWideTemp(false, irParaInfo.WideUpperTemp, irParaInfo.WideLowerTemp);
        }
        /// <summary>
        /// 初始化红外图像
        /// </summary>
        private void InitLCRImageInfo(bool inited = false)
        {
            // GetMeasureParameter must run first, because the temperature steps after it convert
            // through MeasureParameter and produce nothing while it is null.
            GetMeasureParameter();
            GetSamplePhotoData();
            GetPictureTemperatureInfo();
            UpdateAreaTemperatureInfo();

            // Display settings come from the shared model. SetColorPalette is the gated public
            // method, so the palette is applied only while IsContrast is true; the final redraw
            // happens either way.
            SetAGCInfo(true, (float)_baseModel.WideUpperTemp, (float)_baseModel.WideLowerTemp);
            SetColorPalette(_baseModel.Palette);
            SetFusionInfo(_baseModel.StrengthValue);
            ImageSourceUpdated();
        }
        /// <summary>
        /// 根据不同模式获取图像，此图像转换
        /// </summary>
        /// <returns></returns>
        private WriteableBitmap GetIrImage()
        {
            if (_lCRAccess == null)
            {
                return null;
            }
            // WideLowerTemp is passed as the second argument, with 0 replaced by 0.1.
            float overlay = (float)_baseModel.WideLowerTemp;
            if (overlay == 0.0f)
            {
                overlay = 0.1f;
            }
            // ImagePattern 2 with the contour fusion option uses GetNewIrImage at the wrapper's
            // zoom factor. Every other case uses the hot-fusion image.
            if (_baseModel.ImagePattern == 2)
            {
                if (AppConfig.EnableContourFusionEffect == false)
                {
                    return _lCRAccess.GetHotFusionImage(0f, overlay);
                }
                else
                {
                    return _lCRAccess.GetNewIrImage(_lCRAccess.ZoomFactor);
                }
            }
            else
            {
                return _lCRAccess.GetHotFusionImage(0f, overlay);
            }
        }
        public WriteableBitmap GetVisibleImage()
        {
            if (_lCRAccess == null)
            {
                return null;
            }
            return _lCRAccess.GetVisibleImageFromRGB();
        }
        private void UpdateImageData2Source(WriteableBitmap image)
        {
            if (ImageSource == null)
            {
                this.ImageSource = image;
                return;
            }
            // When size, format and stride all match, the new pixels are copied into the existing
            // ImageSource, so the bound bitmap object stays the same. A 2560-byte stride over 480
            // rows needs a 1228800-byte buffer.
            if (image != null && image.PixelHeight == ImageSource.PixelHeight && image.PixelWidth == ImageSource.PixelWidth && image.Format == ImageSource.Format && image.BackBufferStride == ImageSource.BackBufferStride)
            {
                var newPixels = new byte[(int)(ImageSource.BackBufferStride * ImageSource.PixelHeight)];
                image.CopyPixels(newPixels, ImageSource.BackBufferStride, 0);
                ImageSource.Lock();
                ImageSource.WritePixels(new Int32Rect(0, 0, ImageSource.PixelWidth, ImageSource.PixelHeight), newPixels, ImageSource.BackBufferStride, 0);
                ImageSource.Unlock();
            }
            else
            {
                // Any mismatch, or a null image, replaces the bound bitmap instead.
                this.ImageSource = image;
            }
        }

        private SDK_ENV_INFO? BuildMeasureParameter()
        {
            // Returns null only when there is no shared model.
            if (_baseModel == null)
            {
                return null;
            }
            SDK_ENV_INFO measureInfo = default(SDK_ENV_INFO);
            measureInfo.fEmissivity = this._baseModel.Emissivity;
            measureInfo.fDistance = this._baseModel.Distance;
            measureInfo.fHumidity = this._baseModel.Humidity;
            measureInfo.fBkgTemp = this._baseModel.BkgTemp;
            measureInfo.fAtmTemp = this._baseModel.AtmTemp;
            measureInfo.fAtmTrans = this._baseModel.AtmTrans;
            measureInfo.fWinTemp = this._baseModel.WinTemp;
            measureInfo.fWinTrans = this._baseModel.WinTrans;
            measureInfo.fReflTemp = this._baseModel.WinTrans;
            // fWinRefl is derived as 1 minus the window transmission, so 0.9 gives 0.1.
            measureInfo.fWinRefl = 1 - measureInfo.fWinTrans;
            return measureInfo;
        }

        private bool IsTempValidRange(float value)
        {
            // The value arrives in the configured unit and is converted to centigrade before the
            // check, so RangeMin and RangeMax act as centigrade limits. Both bounds are exclusive;
            // 98.6 in Fahrenheit is tested as 37.
            switch (PCB_Client.Models.AppConfig.TemperatureUnit)
            {
                case PCB_Client.Common.TemperatureUnit.fahrenheit:
                    value = PCB_Client.Helpers.UnitHelper.ConvertValueTo(PCB_Client.Common.TemperatureUnit.fahrenheit, PCB_Client.Common.TemperatureUnit.centigrade, value);
                    break;
                case PCB_Client.Common.TemperatureUnit.kelvin:
                    value = PCB_Client.Helpers.UnitHelper.ConvertValueTo(PCB_Client.Common.TemperatureUnit.kelvin, PCB_Client.Common.TemperatureUnit.centigrade, value);
                    break;
            }
            return value < PCB_Client.Models.AppConfig.RangeMax && value > PCB_Client.Models.AppConfig.RangeMin;
        }
        /// <summary>
        /// 将Raw数值转化为温度值
        /// </summary>
        /// <param name="raw"></param>
        /// <returns></returns>
        public float[] ConvertRaw2Temperature(ushort[] raws, ushort w = 1, ushort h = 1)
        {
            if (_lCRAccess == null)
            {
                return null;
            }
            // Only emissivity is filled from the shared model, and every other environment field
            // stays at its default of zero. The SDK output is returned without unit conversion.
            SDK_ENV_INFO measureInfo = default(SDK_ENV_INFO);
            measureInfo.fEmissivity = this._baseModel.Emissivity;
            return _lCRAccess.GetTemperatureFromRaw(raws, w, h, measureInfo);
        }
        /// <summary>
        /// 将Raw数值转化为温度值
        /// </summary>
        /// <param name="raw"></param>
        /// <returns></returns>
        public float[] ConvertRaw2Temperature(PCB_Client.Common.TemperatureUnit unit, ushort[] raws, ushort w = 1, ushort h = 1)
        {
            // Needs both the wrapper and MeasureParameter from the loaded file. Otherwise it
            // returns null, which callers treat as no result.
            if (_lCRAccess == null || !MeasureParameter.HasValue)
            {
                return null;
            }
            var measureInfo = MeasureParameter.Value;
            var temps = _lCRAccess.GetTemperatureFromRaw(raws, w, h, measureInfo);
            if (temps == null)
            {
                return null;
            }
            for (int i = 0; i < temps.Length; i++)
            {
                // The SDK values are treated as kelvin and converted in place to the requested
                // unit, so 310.15 becomes 37 in centigrade.
                temps[i] = UnitHelper.ConvertValue(temps[i], TemperatureUnit.kelvin, unit);
            }
            return temps;
        }
        /// <summary>
        /// 读取图片后，完成自动求温测试，记录记录
        /// </summary>
        private void GetPictureTemperatureInfo()
        {
            if (_lCRAccess == null)
            {
                return;
            }
            var fullInfo = new TempTotalInfoBO();
            // The wide max and min of the shared model are set here, on the calling thread, from
            // the frame scan.
            GetAreasTemperatureByFrame(_areaList, ref fullInfo, this.ImageBoxWidth, this.ImageBoxHeight);

            _baseModel.WideMaxTemp = fullInfo.maxTemp;
            _baseModel.WideMinTemp = fullInfo.minTemp;
            // The message is built on a worker task but sent on the UI thread, so subscribers to
            // SampleImageTempInfoToken run there.
            Task.Factory.StartNew(() =>
            {
                IrTemperatureInfo model = new IrTemperatureInfo
                {
                    Type = IrTempEnum.Total,
                    Maxtemp = fullInfo.maxTemp,
                    Mintemp = fullInfo.minTemp,
                    MaxX = fullInfo.MaxX,
                    MaxY = fullInfo.MaxY,
                    MinX = fullInfo.MinX,
                    MinY = fullInfo.MinY
                };
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send<IrTemperatureInfo>(model, Token.SampleImageTempInfoToken);
                });
            });
        }
        /// <summary>
        /// 将图像最高最低温结果保存入参
        /// </summary>
        /// <param name="areaList"></param>
        /// <param name="imgwidth"></param>
        /// <param name="imgheight"></param>
        private void GetAreasTemperatureByFrame(ObservableCollection<RegionViewModel> areaList, ref TempTotalInfoBO fullInfo, double imgwidth, double imgheight)
        {
            // When the wrapper, MeasureParameter, the raw array or a positive size is missing,
            // fullInfo comes back exactly as it was passed in.
            if (_lCRAccess == null || !MeasureParameter.HasValue)
            {
                return;
            }
            if (IrRawArray == null || imgwidth <= 0 || IrRawWidth <= 0)
            {
                return;
            }
            double ratioX = imgwidth / RatioX;
            double ratioY = imgheight / RatioY;
            // Here maxValue starts low and minValue high, so each variable holds the extreme its
            // name says.
            ushort maxValue = 0;
            ushort minValue = ushort.MaxValue;
            // -200 and 700 are the values fullInfo receives if the conversion fails.
            float maxTemp = -200.0f;
            float minTemp = 700.0f;
            int maxValuePosX = -1;
            int minValuePosX = -1;
            int maxValuePosY = -1;
            int minValuePosY = -1;
            int pixNumGt150Up = 0;

            var alarmModel = ((ViewModelLocator)System.Windows.Application.Current.Resources["Locator"]).Main.AutoGain;

            var modeValue = ((ViewModelLocator)System.Windows.Application.Current.Resources["Locator"]).Main.DeviceVM.GainMode;
            // The whole raw frame is scanned row by row. Because the comparisons are strict, ties
            // keep the first pixel found.
            for (int h = 0; h < IrRawHeight; h++)
            {
                for (int w = 0; w < IrRawWidth; w++)
                {
                    int rawIndex = h * IrRawWidth + w;
                    if (rawIndex >= IrRawArray.Length)
                    {
                        continue;
                    }
                    //注意没有对大于16383之类的超过数值限制进行过滤
                    var raw = IrRawArray[rawIndex];
                    if (maxValue < raw)
                    {
                        maxValue = raw;
                        maxValuePosX = w;
                        maxValuePosY = h;
                    }
                    if (minValue > raw)
                    {
                        minValue = raw;
                        minValuePosX = w;
                        minValuePosY = h;
                    }
                }
            }
            // Sent as max then min, so temps[0] is the hottest value.
            var temps = ConvertRaw2Temperature(AppConfig.TemperatureUnit, new ushort[] { maxValue, minValue }, 2, 1);
            if (temps != null && temps.Length == 2)
            {
                maxTemp = temps[0];
                minTemp = temps[1];
            }
            fullInfo.maxTemp = maxTemp;
            fullInfo.minTemp = minTemp;
            // Raw positions are scaled to ImageBox units, so column 75 at RatioX 4 becomes x 300.
            // A position left at -1 becomes -RatioX.
            fullInfo.MaxX = maxValuePosX * RatioX;
            fullInfo.MaxY = maxValuePosY * RatioY;
            fullInfo.MinX = minValuePosX * RatioX;
            fullInfo.MinY = minValuePosY * RatioY;
            fullInfo.CountGt150 = pixNumGt150Up;
        }
        /// <summary>
        /// 获取当前图片的测试参数
        /// </summary>
        private void GetMeasureParameter()
        {
            if (_lCRAccess == null)
            {
                return;
            }
            SDK_ENV_INFO measureInfo = default(SDK_ENV_INFO);
            // Reads the environment record from the file. On success it overwrites the shared
            // model and sets MeasureParameter; on failure both keep their earlier values, and
            // MeasureParameter is null after a clear.
            if (_lCRAccess.GetLcrDataOption<SDK_ENV_INFO>(SDK_DATA_TYPE.SDK_DATAID_ENV_INFO, ref measureInfo))
            {
                this._baseModel.Emissivity = measureInfo.fEmissivity;
                this._baseModel.Distance = measureInfo.fDistance;
                this._baseModel.Humidity = measureInfo.fHumidity;
                this._baseModel.WinTemp = measureInfo.fWinTemp;
                this._baseModel.WinTrans = measureInfo.fWinTrans;
                this._baseModel.AtmTemp = measureInfo.fAtmTemp;
                this._baseModel.AtmTrans = measureInfo.fAtmTrans;
                this._baseModel.BkgTemp = measureInfo.fBkgTemp;
                MeasureParameter = measureInfo;
            }
        }
        /// <summary>
        /// 获取当前图片的测试参数
        /// </summary>
        private void GetPictureBasicData()
        {
            if (_lffHandle == IntPtr.Zero)
            {
                return;
            }
            var sdkData = default(SDK_DATA);
            sdkData.enType = SDK_DATA_TYPE.SDK_DATAID_ENV_INFO;
            // IR_SDK_DataOption is called in mode 0 here, where the SDK fills pvData. Its contents
            // are copied into a managed SDK_ENV_INFO only after the returned type is checked
            // again.
            if (LCRSdkDll.IR_SDK_DataOption(this._lffHandle, ref sdkData, 0) == 0)
            {
                if (sdkData.enType == SDK_DATA_TYPE.SDK_DATAID_ENV_INFO)
                {
                    SDK_ENV_INFO measureInfo = (SDK_ENV_INFO)Marshal.PtrToStructure(sdkData.pvData, typeof(SDK_ENV_INFO));
                    this._baseModel.Emissivity = measureInfo.fEmissivity;
                    this._baseModel.Distance = measureInfo.fDistance;
                    this._baseModel.Humidity = measureInfo.fHumidity;
                    this._baseModel.WinTemp = measureInfo.fWinTemp;
                    this._baseModel.WinTrans = measureInfo.fWinTrans;
                    this._baseModel.AtmTemp = measureInfo.fAtmTemp;
                    this._baseModel.AtmTrans = measureInfo.fAtmTrans;
                    this._baseModel.BkgTemp = measureInfo.fBkgTemp;
                }
            }
        }
        private void SetPictureBasicData()
        {
            if (_lffHandle == IntPtr.Zero)
            {
                return;
            }
            SDK_ENV_INFO measureInfo = default(SDK_ENV_INFO);
            measureInfo.fEmissivity = (float)this._baseModel.Emissivity;
            measureInfo.fDistance = this._baseModel.Distance;
            measureInfo.fHumidity = this._baseModel.Humidity;
            measureInfo.fWinTemp = this._baseModel.WinTemp;
            measureInfo.fWinTrans = this._baseModel.WinTrans;
            measureInfo.fAtmTemp = this._baseModel.AtmTemp;
            measureInfo.fAtmTrans = this._baseModel.AtmTrans;
            measureInfo.fBkgTemp = this._baseModel.BkgTemp;

            // The structure is copied into unmanaged memory because SDK_DATA carries it by
            // pointer. Mode 1 writes it into the frame.
            int size = Marshal.SizeOf(typeof(SDK_ENV_INFO));
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(measureInfo, ptr, false);
            var sdkData = default(SDK_DATA);
            sdkData.enType = SDK_DATA_TYPE.SDK_DATAID_ENV_INFO;
            sdkData.pvData = ptr;
            int size2 = Marshal.SizeOf(typeof(SDK_DATA));
            IntPtr ptr2 = Marshal.AllocHGlobal(size2);
            Marshal.StructureToPtr(sdkData, ptr2, false);
            Console.WriteLine("SetPictureBasicData " + this._lffHandle);
            LCRSdkDll.IR_SDK_DataOption(this._lffHandle, ref sdkData, 1);
            // Both blocks are freed as soon as the call returns, so the SDK must have taken the
            // data by then.
            Marshal.FreeHGlobal(ptr2);
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// 获取当前图片的样品图片信息
        /// </summary>
        private void GetSamplePhotoData()
        {
            if (_lCRAccess == null)
            {
                return;
            }
            SDK_TXTCMT txtInfo = default(SDK_TXTCMT);
            if (_lCRAccess.GetLcrDataOption<SDK_TXTCMT>(SDK_DATA_TYPE.SDK_DATAID_TXTCMT, ref txtInfo))
            {
                // A nonzero length means a PHOTO_TXT record sits at pcTxtCmt. An empty comment
                // resets PicInfo's fields, and a failed read leaves them as they were.
                if (txtInfo.uiLen > 0)
                {
                    PHOTO_TXT ptxt = (PHOTO_TXT)Marshal.PtrToStructure(txtInfo.pcTxtCmt, typeof(PHOTO_TXT));
                    PicInfo.FileName = ptxt.filename;
                    PicInfo.Version = ptxt.version;
                    PicInfo.FileSide = ptxt.side;
                    PicInfo.Distance = ptxt.distance;
                    PicInfo.Current = ptxt.current;
                    PicInfo.Voltage = ptxt.voltage;
                    PicInfo.AmbientTemperature = ptxt.ambtemp;
                }
                else
                {
                    PicInfo.FileName = string.Empty;
                    PicInfo.Version = string.Empty;
                    PicInfo.FileSide = 0;
                    PicInfo.Distance = 0;
                    PicInfo.Current = 0;
                    PicInfo.Voltage = 0;
                    PicInfo.AmbientTemperature = 0;
                }
            }
        }

        private void SetSamplePhotoData()
        {
            if (_lffHandle == IntPtr.Zero)
            {
                return;
            }
            PHOTO_TXT txtInfo = default(PHOTO_TXT);
            txtInfo.filename = PicInfo.FileName;
            txtInfo.version = PicInfo.Version;
            txtInfo.side = PicInfo.FileSide;
            txtInfo.distance = PicInfo.Distance;
            txtInfo.current = PicInfo.Current;
            txtInfo.voltage = PicInfo.Voltage;
            txtInfo.ambtemp = PicInfo.AmbientTemperature;

            // Three layers are built: the PHOTO_TXT block, an SDK_TXTCMT holding its marshalled
            // size and address, and the SDK_DATA pointing at that.
            int txtSize = Marshal.SizeOf(typeof(PHOTO_TXT));
            IntPtr txtPtr = Marshal.AllocHGlobal(txtSize);
            Marshal.StructureToPtr(txtInfo, txtPtr, false);

            var sdkTxt = default(SDK_TXTCMT);
            sdkTxt.uiLen = (uint)txtSize;
            sdkTxt.pcTxtCmt = txtPtr;

            int cmtSize = Marshal.SizeOf(typeof(SDK_TXTCMT));
            //申请内存
            var cmtPtr = Marshal.AllocHGlobal(cmtSize);
            Marshal.StructureToPtr(sdkTxt, cmtPtr, false);

            var sdkData = default(SDK_DATA);
            sdkData.enType = SDK_DATA_TYPE.SDK_DATAID_TXTCMT;
            sdkData.pvData = cmtPtr;

            LCRSdkDll.IR_SDK_DataOption(this._lffHandle, ref sdkData, 1);
            // Freed right after the write returns, in reverse order of allocation.
            Marshal.FreeHGlobal(cmtPtr);
            Marshal.FreeHGlobal(txtPtr);
        }

        /// <summary>
        /// 获取调色板颜色索引
        /// </summary>
        /// <returns></returns>
        private int GetColorPaletteIndex()
        {
            if (_lCRAccess == null)
            {
                return 2;
            }
            // Maps the SDK palette mode back to the UI index: 0 gives 0, 3 gives 2, and 2 or any
            // other value gives 1. Without a wrapper the result is 2.
            var result = _lCRAccess.GetColorPaletteIndex();
            var mode = 1;
            switch (result)
            {
                case 0:
                    mode = 0;
                    break;
                case 3:
                    mode = 2;
                    break;
                case 2:
                    mode = 1;
                    break;
                default:
                    mode = 1;
                    break;
            }
            return mode;
        }
        /// <summary>
        /// 设置调色板颜色索引
        /// </summary>
        /// <param name="paletteIdx"></param>
        private void SetColorPaletteIndex(int paletteIdx)
        {
            if (_lCRAccess == null)
            {
                return;
            }
            int mode = 0;
            // UI index 0 maps to SDK mode 0, 1 maps to 2, and 2 or any other value maps to 3.
            // GetColorPaletteIndex inverts this for those three modes.
            switch (paletteIdx)
            {
                case 0:
                    mode = 0;
                    break;
                case 1:
                    mode = 2;
                    break;
                case 2:
                    mode = 3;
                    break;
                default:
                    mode = 3;
                    break;
            }
            _lCRAccess.SetColorPaletteIndex(mode);
        }
        /// <summary>
        /// 获取设置宽温让
        /// </summary>
        /// <returns></returns>
        private void GetAGCInfo()
        {
            if (_lCRAccess == null)
            {
                return;
            }
            // Asks the wrapper for AGC info before reading its WideLowerTemp and WideUpperTemp.
            _lCRAccess.GetAGCInfo();
            WideLowerTemp = _lCRAccess.WideLowerTemp;
            WideUpperTemp = _lCRAccess.WideUpperTemp;
        }
        private bool SetAGCInfo(bool auto, float max, float min)
        {
            if (_lCRAccess == null)
            {
                return false;
            }
            // Without a connected device the requested range is ignored, and the SDK receives min
            // 0, max 0.1 and auto on.
            if (IsDeviceConnect == false)
            {
                return _lCRAccess.SetAGCInfo(0, 0.1f, true);
            }
            // Inputs are in centigrade and the SDK takes kelvin, so 30 becomes 303.15.
            min = (float)UnitHelper.ConvertValue(min, TemperatureUnit.centigrade, TemperatureUnit.kelvin);
            max = (float)UnitHelper.ConvertValue(max, TemperatureUnit.centigrade, TemperatureUnit.kelvin);
            return _lCRAccess.SetAGCInfo(min, max, auto);
        }

        private bool GetFusionInfo()
        {
            if (_lCRAccess == null)
            {
                return false;
            }
            return _lCRAccess.GetFusionInfo();
        }
        private bool SetFusionInfo(int level)
        {
            if (_lCRAccess == null)
            {
                return false;
            }
            SDK_FUSION fusionInfo = default(SDK_FUSION);
            // The level is cast to a byte, so values above 255 wrap; 300 becomes 44.
            fusionInfo.bLevel = (byte)level;
            fusionInfo.iIROffsetX = _irOffsetX;
            return _lCRAccess.SetLcrDataOption<SDK_FUSION>(SDK_DATA_TYPE.SDK_DATAID_FUSION, fusionInfo);
        }
        private bool SetExtImageInfo(Visual visual)
        {
            if (_lffHandle == IntPtr.Zero)
            {
                return false;
            }
            // The visual is rendered to a bitmap, the watermark is drawn over it, and the result
            // goes to the open frame as an extended image. False means no open file, a failed
            // render, or a nonzero SDK result.
            var source = (BitmapSource)FromVisual(visual);
            if (source == null)
            {
                return false;
            }
            FormatConvertedBitmap newFormatedBitmapSource = null;
            IntPtr ucIntImg = IntPtr.Zero;
            // Keeps the pixel array in place until the SDK has copied it.
            GCHandle pin = default(GCHandle);
            try
            {
                BitmapSource overlay = new BitmapImage(new Uri("Image\\watermark.png", UriKind.Relative));
                RenderTargetBitmap bmp = new RenderTargetBitmap(source.PixelWidth, source.PixelHeight, source.DpiX, source.DpiY, source.Format);
                DrawingVisual dv = new DrawingVisual();
                DrawingContext dc = dv.RenderOpen();
                dc.DrawImage(source, new Rect(0, 0, source.Width, source.Height));

                //偏移量固定为10
                var left = 10;
                // The watermark sits 10 units from the left and 10 above the bottom edge. A
                // 480-high image with a 40-high mark puts its top at 430.
                var top = source.Height - overlay.Height - 10;
                dc.DrawImage(overlay, new Rect(left, top, overlay.Width, overlay.Height));
                dc.Close();
                bmp.Render(dv);
                // Converted to Bgr24, so each row is width * 3 bytes. 640 pixels give a 1920-byte
                // stride, and 480 rows make 921600 bytes.
                newFormatedBitmapSource = new FormatConvertedBitmap(bmp, PixelFormats.Bgr24, source.Palette, 0);
                var height = newFormatedBitmapSource.PixelHeight;
                var width = newFormatedBitmapSource.PixelWidth;


                var stride = width * 3;
                byte[] imageBytes = new byte[height * stride];
                newFormatedBitmapSource.CopyPixels(imageBytes, width * 3, 0);
                pin = GCHandle.Alloc(imageBytes, GCHandleType.Pinned);
                ucIntImg = pin.AddrOfPinnedObject();
            }
            catch (Exception)
            {
                return false;
            }

            var extImg = new SDK_EXT_IMG();
            // Width, height and stride are cast to ushort, so each must fit in 65535.
            extImg.usWidth = (ushort)newFormatedBitmapSource.PixelWidth;
            extImg.usHeight = (ushort)newFormatedBitmapSource.PixelHeight;
            extImg.usStride = (ushort)(newFormatedBitmapSource.PixelWidth * 3);
            extImg.pucData = ucIntImg;

            int size = Marshal.SizeOf(typeof(SDK_EXT_IMG));
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(extImg, ptr, false);
            var sdkData = new SDK_DATA();
            sdkData.enType = SDK_DATA_TYPE.SDK_DATAID_EXT_IMG;
            sdkData.pvData = ptr;
            int size2 = Marshal.SizeOf(typeof(SDK_DATA));
            IntPtr ptr2 = Marshal.AllocHGlobal(size2);
            Marshal.StructureToPtr(sdkData, ptr2, false);
            // Mode 1 writes the extended image into the open frame, and only a result of 0 counts
            // as success.
            var result = LCRSdkDll.IR_SDK_DataOption(this._lffHandle, ref sdkData, 1);
            pin.Free();
            bool isOption = false;
            if (result == 0)
            {
                isOption = true;
            }
            Marshal.FreeHGlobal(ptr2);
            Marshal.FreeHGlobal(ptr);

            return isOption;
        }
        private ImageSource FromVisual(Visual visual)
        {
            // The visual's full descendant bounds are rendered at 96 DPI into a Pbgra32 bitmap,
            // with sizes truncated to whole pixels. A VisualBrush paints the visual into that
            // rectangle.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(visual);
            double dpi = 96;
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, dpi, dpi, System.Windows.Media.PixelFormats.Pbgra32);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext ctx = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(visual);
                ctx.DrawRectangle(vb, null, bounds);
            }

            rtb.Render(dv);
            return rtb;
        }
        /// <summary>
        /// 字节数组转换成T型数组
        /// </summary>
        private static T2[] ReinterpretArray<T1, T2>(T1[] from)
            where T1 : struct
            where T2 : struct
        {
            // The element size is read from from[0], so the array must not be empty. Both types
            // must be primitive for Buffer.BlockCopy, and the byte total must be a multiple of
            // T2's size, since every byte is copied into the result. Four ushorts are 8 bytes and
            // become two uints.
            int totalBytes = from.Length * Marshal.SizeOf(from[0]);
            var to = new T2[totalBytes / Marshal.SizeOf(new T2())];
            Buffer.BlockCopy(from, 0, to, 0, totalBytes);
            return to;
        }
        /// <summary>
        /// 将一个结构体转换成字节数组
        /// </summary>
        /// <param name="structObj">结构体对象</param>
        /// <returns>字节数组</returns>
        private byte[] StructToBytes(Object structObj)
        {
            //得到结构体的大小
            int rawsize = Marshal.SizeOf(structObj);
            //创建byte数组
            byte[] rawdatas = new byte[rawsize];
            //分配结构体大小的内存空间
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            // Goes through unmanaged memory so that Marshal produces the laid-out bytes. Any
            // exception returns null, and the finally frees the buffer on both paths.
            try
            {
                //将结构体拷到分配好的内存空间
                Marshal.StructureToPtr(structObj, buffer, false);
                //从内存空间拷贝到byte数组
                Marshal.Copy(buffer, rawdatas, 0, rawsize);

                //返回byte数组
                return rawdatas;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                //释放内存空间
                Marshal.FreeHGlobal(buffer);
            }
        }

        //byte转struct结构（bytesStruct方法用来将byte[]数组按照结构体中数据存储规则转换成struct结构体）
        private object BytesToStruct(byte[] bytes, Type type)
        {
            //得到结构体的大小

            int size = Marshal.SizeOf(type);
            //byte数组长度小于结构体的大小

            if (size > bytes.Length)
            {
                // Too few bytes returns null; bytes past the structure size are ignored.
                return null;
            }

            //分配结构体大小的内存空间

            IntPtr structPtr = Marshal.AllocHGlobal(size);
            //将byte数组拷到分配好的内存空间

            Marshal.Copy(bytes, 0, structPtr, size);
            //将内存空间转换为目标结构体

            object obj = Marshal.PtrToStructure(structPtr, type);
            //释放内存空间

            Marshal.FreeHGlobal(structPtr);
            //返回结构体

            return obj;
        }
        #endregion
    }
}
