/*
 * Moves live infrared frames and temperature matrices from native buffers to the display and to
 * temperature listeners. WriteIrInQueue and WriteTempInQueue copy each buffer into a managed
 * object and enqueue it under that queue's lock, pulsing the waiting consumer. Start launches two
 * long-running loops that drain the queues: one renders YUV frames into a WriteableBitmapSource,
 * the other computes mouse, center, whole-frame and region temperatures and sends them through the
 * MVVM Light Messenger. Start must run before the write methods, because they lock on Cts and
 * locking on null throws. The measure point, zoom rectangle, pause flag and alarm settings are
 * read by the loops without a lock; only the region list has one.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using PCB_Client.Models;
using log4net;
using Renderer.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Media;
namespace PCB_Client
{
    public class RealTimeThread
    {
        #region 属性
        /// <summary>
        /// The write methods and both loops lock on this object itself, so replacing it through the
        /// setter changes which object later locks use.
        /// </summary>
        public CancellationTokenSource Cts
        {
            get => cts;
            set => cts = value;
        }
        #endregion

        #region 字段
        private Task irImageDataProcessTask = null;
        private Task irTempDataProcessTask = null;
        /// <summary>
        /// Each queue is touched only inside its own lock object below, which is also the monitor
        /// its consumer waits on.
        /// </summary>
        Queue<IrRawDataBO> irQueue = new Queue<IrRawDataBO>();
        Queue<TempDataBO> tempQueue = new Queue<TempDataBO>();
        private CancellationTokenSource cts = null;
        private object irImageDataLock = new object();
        private object irTempDataLock = new object();
        private object regionLock = new object();
        /// <summary>
        /// Starting negative keeps the mouse-temperature step idle, since it requires both
        /// coordinates to be zero or more, until SetMeasurePoint supplies a point.
        /// </summary>
        private double measurePointX = -10;
        private double measurePointY = -10;

        private ObservableCollection<RegionViewModel> areaList = null;

        /// <summary>
        /// Item1 is the zoomed rectangle in display coordinates and Item2 says whether zoom is
        /// active; a null value or a false Item2 means the full frame is used.
        /// </summary>
        private Tuple<Rect, bool> digitalZoom = null;
        private D3DImageSource d3dSource;
        private WriteableBitmapSource wbSource;
        /// <summary>
        /// Size of the last frame rendered; a frame of another size forces the render surface to be
        /// set up again.
        /// </summary>
        private int irFrameWidth;
        private int irFrameHeight;
        private bool isSetupD3DSurface = false;
        private bool isSetupWBSSurface = false;
        /// <summary>
        /// Loop conditions for the two consumer tasks; Start sets them and Stop clears them.
        /// </summary>
        private bool runingIrImageDataProcess = false;
        private bool runingIrTempDataProcess = false;
        private int frameLostCount = 0;
        private int tempFrameLostCount = 0;

        /// <summary>
        /// Alarm settings are written only by OnUpdateAlarmInfo when an alarm message arrives, and
        /// read by the statistics task of each temperature frame.
        /// </summary>
        private bool isAlarmOn = false;
        private double alarmTemperature = 200;

        private bool bPause = false;
        #endregion

        #region 构造释放
        public RealTimeThread(ObservableCollection<RegionViewModel> areaList)
        {
            // The collection is the caller's own, so regions added or removed here are seen by the
            // caller, and the statistics task writes per-region values back into its items.
            this.areaList = areaList;
            Messenger.Default.Register<AlarmInfoBO>(this, Token.AlarmInfoChangedToken, OnUpdateAlarmInfo);
        }
        #endregion

        #region 开始停止
        /// <summary>
        /// Cancels any previous run before creating a fresh token source. Each run's loops keep
        /// their own token source and render source, so old loops see their cancellation and exit
        /// without touching the new run's. The render source must exist before the image task
        /// starts, because that loop returns when its source is null.
        /// </summary>
        public void Start()
        {
            Cts?.Cancel();
            Cts = new CancellationTokenSource();
            InitIrImageRenderSource();
            var runCts = Cts;
            var runSource = wbSource;

            irImageDataProcessTask = new Task(() => IrImageDataProcess(runCts, runSource), Cts.Token, TaskCreationOptions.LongRunning);
            irTempDataProcessTask = new Task(() => IrTempDataProcess(runCts), Cts.Token, TaskCreationOptions.LongRunning);

            runingIrImageDataProcess = true;
            runingIrTempDataProcess = true;
            irImageDataProcessTask.Start();
            irTempDataProcessTask.Start();
        }

        /// <summary>
        /// Cancels the current run, releases the render source, then wakes any consumer blocked in
        /// Monitor.Wait so it returns from its read and sees the cancellation or the cleared
        /// running flag instead of sleeping until the next frame.
        /// </summary>
        public void Stop()
        {
            if (Cts != null)
            {
                lock (Cts)
                {
                    Cts.Cancel();
                }
            }

            //释放相关资源
            DeInitIrImageRenderSource();
            lock (irImageDataLock)
            {
                Monitor.PulseAll(irImageDataLock);
            }
            lock (irTempDataLock)
            {
                Monitor.PulseAll(irTempDataLock);
            }
            runingIrImageDataProcess = false;
            runingIrTempDataProcess = false;

        }
        #endregion 开始停止

        #region 写红外原始数据&&温度数据队列

        //添加红外原始数据到队列中
        public void WriteIrInQueue(IntPtr m_y, IntPtr m_u, IntPtr m_v, int width, int height)
        {
            // Frames arriving after Stop or while paused are dropped before any copying is done.
            lock (Cts)
            {
                if (Cts.IsCancellationRequested)
                {
                    return;
                }
            }
            if(bPause)
            {
                return;
            }
            IrRawDataBO rawData = new IrRawDataBO();
            rawData.Width = width;
            rawData.Height = height;
            // The buffers are planar YUV 4:2:0: Y has one byte per pixel, and U and V one byte per
            // 2x2 block. For 384x288 that is 110592 bytes of Y and 27648 each of U and V, and the
            // native pointers must hold at least that many.
            rawData.Y_Data = new Byte[width * height];
            rawData.U_Data = new Byte[width * height / 4];
            rawData.V_Data = new Byte[width * height / 4];

            Marshal.Copy(m_y, rawData.Y_Data, 0, rawData.Y_Data.Length);
            Marshal.Copy(m_u, rawData.U_Data, 0, rawData.U_Data.Length);
            Marshal.Copy(m_v, rawData.V_Data, 0, rawData.V_Data.Length);

            // Pulse wakes at most one waiter, which is the single image loop.
            lock (irImageDataLock)
            {
                irQueue.Enqueue(rawData);
                Monitor.Pulse(irImageDataLock);
            }
        }

        public void ClearIrQueue()
        {
            lock (irImageDataLock)
            {
                if (irQueue.Count > 0)
                {
                    irQueue.Clear();
                }
            }
        }
        //添加温度数据到队列
        public void WriteTempInQueue(nint fTemperature, uint uWidth, uint uHeight, double imgWidth, double imgHeight)
        {
            // Like the image path, a cancelled or paused state drops the frame; the matrix is
            // uWidth by uHeight floats, while imgWidth and imgHeight are the display size used
            // later to scale coordinates.
            lock (Cts)
            {
                if (Cts.IsCancellationRequested)
                {
                    return;
                }
            }
            if (bPause)
            {
                return;
            }
            TempDataBO tempData = new TempDataBO();
            tempData.Width = uWidth;
            tempData.Height = uHeight;
            tempData.ImgWidth = imgWidth;
            tempData.ImgHeight = imgHeight;
            // The size is a uint product, so a matrix of 384x288 allocates 110592 floats, and
            // fTemperature must point to at least that many.
            tempData.T_Data = new float[uWidth * uHeight];

            Marshal.Copy(fTemperature, tempData.T_Data, 0, tempData.T_Data.Length);
            lock (irTempDataLock)
            {
                tempQueue.Enqueue(tempData);
                Monitor.Pulse(irTempDataLock);
            }
        }

        public void ClearTempQueue()
        {
            lock (irTempDataLock)
            {
                if (tempQueue.Count > 0)
                {
                    tempQueue.Clear();
                }
            }
        }
        #endregion 写红外原始数据&&温度数据队列

        public void SetPause(bool pause)
        {
            // Only the producers check this flag; the loops keep draining whatever is already
            // queued.
            this.bPause = pause;
        }

        #region 实时模式设置相关
        public bool AddArea(RegionViewModel tmpArea, int idx)
        {
            if (null == tmpArea)
            {
                return false;
            }
            lock (regionLock)
            {
                // Ids must be unique in the list, so a region whose Id is already present is
                // rejected with false and the list is left as it was.
                if (areaList.ToList().Exists(a => tmpArea.Id == a.Id))
                {
                    return false;
                }
                try
                {
                    areaList.Insert(idx, tmpArea);
                }
                catch { }
                return true;
            }
        }

        /// <summary>
        /// Each given region is matched by Id alone; one that is not in the list is passed over,
        /// and a null array does nothing.
        /// </summary>
        public void RemoveArea(RegionViewModel[] regions)
        {
            if (regions == null)
            {
                return;
            }
            lock (regionLock)
            {

                for (int i = 0; i < regions.Length; i++)
                {
                    RegionViewModel region = regions[i];
                    int idx = areaList.ToList().FindIndex(a => a.Id == region.Id);
                    if (-1 != idx)
                    {
                        areaList.RemoveAt(idx);
                    }
                }
            }
        }

        public bool ModifyArea(RegionViewModel region)
        {
            if (null == region)
            {
                return false;
            }
            lock (regionLock)
            {
                // Removing and inserting at the same index keeps the region's place in the list
                // while handing the collection's observers a new item.
                var index = areaList.ToList().FindIndex(a => a.Id == region.Id);
                if (-1 != index)
                {
                    areaList.RemoveAt(index);
                    areaList.Insert(index, region);
                    return true;
                }
                return false;
            }
        }

        public void SetMeasurePoint(double x, double y)
        {
            // Coordinates are in display space, the same space as imgWidth and imgHeight; any
            // negative value turns the mouse temperature off.
            measurePointX = x;
            measurePointY = y;
        }

        #endregion

        public void SetDigitalZoom(Tuple<Rect, bool> zoomRect)
        {
            digitalZoom = zoomRect;
        }

        #region 渲染相关
        private void InitIrImageRenderSource()
        {
            try
            {
                // A creation failure is logged and leaves wbSource null, and the check below then
                // throws InvalidOperationException when d3dSource is null too, so Start fails
                // before any task is created.
                wbSource = new WriteableBitmapSource();
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("创建WriteableBitmapSource渲染源失败:", e);
            }
            if (null == d3dSource && null == wbSource)
            {
                throw new InvalidOperationException("创建D3DImageSource和WriteableBitmapSource渲染源失败！");
            }
        }
        private void DeInitIrImageRenderSource()
        {
            // Clearing the field means a loop that reaches its null check afterwards returns;
            // loops of an earlier run hold their own reference instead.
            wbSource?.Dispose();
            wbSource = null;
        }
        #endregion 渲染相关

        #region 获取红外原始数据&&温度数据队列
        //获取红外原始数据队列
        private IrRawDataBO ReadFromIrQueue()
        {
            // Waits at most once: a Pulse from Stop with an empty queue returns null, and the
            // caller sleeps and loops. Backlog is trimmed to the two newest frames before one is
            // taken; with five queued, the three oldest are discarded, the fourth is returned and
            // the newest stays for the next call.
            lock (irImageDataLock)
            {
                if (irQueue.Count < 1)
                {
                    LogHelper.loginfo.Debug(string.Format("irQueue.Count:{0}", irQueue.Count));
                    Monitor.Wait(irImageDataLock);
                }
                while (irQueue.Count > 2)
                {
                    irQueue.Dequeue();
                }
                if (irQueue.Count > 0)
                {
                    return irQueue.Dequeue();
                }
            }
            return null;
        }

        //获取温度数据队列
        private TempDataBO ReadFromTempQueue()
        {
            // Same wait-once and keep-two-newest rule as the image queue, applied to temperature
            // matrices.
            lock (irTempDataLock)
            {
                if (tempQueue.Count < 1)
                {
                    Monitor.Wait(irTempDataLock);
                }
                while (tempQueue.Count > 2)
                {
                    tempQueue.Dequeue();
                }
                if (tempQueue.Count > 0)
                {
                    return tempQueue.Dequeue();
                }
            }
            return null;
        }
        #endregion 获取红外原始数据&&温度数据队列

        /// <summary>
        /// 处理温度数据
        /// </summary>
        private void ProcessTemperatureData(float[] allTemp, uint width, uint height, double imgwidth, double imgheight, double ptX, double ptY)
        {
            //鼠标位置温度显示
            if (width <= 0) return;
            // Size is display pixels per temperature cell; a 768-pixel-wide display over a
            // 384-wide matrix gives 2. The frame is then split into two background tasks, one for
            // the mouse point and one for frame statistics, which run in no fixed order relative
            // to each other or to earlier frames.
            double size = imgwidth / width;

            //鼠标位置温度
            Task.Factory.StartNew(() =>
            {
                
                // The point is checked against the display size, so points outside the picture
                // send no mouse temperature.
                if (ptX >= 0 && ptX < imgwidth && ptY >= 0 && ptY < imgheight)
                {
                    uint indexTemp = uint.MaxValue;
                    if (digitalZoom != null && digitalZoom.Item2) //支持数字变倍
                    {
                        Rect zoomRect = digitalZoom.Item1;
                        double realX = 0; // 计算真正的横坐标
                        double realY = 0; // 计算真正的纵坐标
                        // The zoom rectangle is fitted into the display while keeping its shape:
                        // if it is wider in proportion than the display, its width fills the
                        // display and bands appear above and below. For a 768x576 display and a
                        // 200x100 rectangle at (100,100), 200*576/768 = 150 > 100, so the scale is
                        // 3.84 and the band upY is (576-384)/2 = 96; point (384,288) maps to realX
                        // 100+384/3.84 = 200 and realY 100+(288-96)/3.84 = 150.
                        if (zoomRect.Width * imgheight / imgwidth > zoomRect.Height) // 按宽度计算
                        {
                            realX = zoomRect.X + ptX / (imgwidth / zoomRect.Width);
                            double upY = (imgheight - zoomRect.Height * (imgwidth / zoomRect.Width)) / 2;
                            realY = zoomRect.Y + ((ptY - upY) / (imgwidth / zoomRect.Width));
                        }
                        else // 按高度计算
                        {
                            realY = zoomRect.Y + ptY / (imgheight / zoomRect.Height);
                            double leftX = (imgwidth - zoomRect.Width * (imgheight / zoomRect.Height)) / 2;
                            realX = zoomRect.X + ((ptX - leftX) / (imgheight / zoomRect.Height));
                        }
                        // Display coordinates become a matrix index by dividing by size to get
                        // column and row: with size 2, point (200,150) gives row 75, column 100,
                        // index 75*width+100.
                        indexTemp = (uint)(realY / size) * width + (uint)(realX / size);
                    }
                    else
                    {
                        indexTemp = (uint)(ptY / size) * width + (uint)(ptX / size);
                    }

                    // An index past the end of the matrix is ignored rather than read.
                    if (indexTemp >= width * height)
                    {
                        return;
                    }

                    double avgTemp = allTemp[indexTemp];

                    Messenger.Default.Send(new IrTemperatureInfo()
                    {
                        Type = IrTempEnum.Mouse,
                        Avgtemp = avgTemp
                    }, NotificationMsg.UpdateMouseTemperatureInfoToken);
                }


            });

            //取画面最大最小值
            Task.Factory.StartNew(() =>
            {
                // Holding the region lock keeps the region list from changing while the frame is
                // scanned and the region message is sent.
                lock (regionLock)
                {
                    TempTotalInfoBO fullInfo = new TempTotalInfoBO();
                    GetAreasTemperatureByFrame(areaList, ref fullInfo, allTemp, width, height, imgwidth, imgheight);

                    //area temp
                    if (areaList.Count > 0)
                    {
                        // The message carries no data; listeners read the region values that the
                        // scan just wrote into the shared region items.
                        Messenger.Default.Send<object>(null, NotificationMsg.UpdateAreaTemperatureInfoToken);
                    }
                    //full temp
                    Messenger.Default.Send(new IrTemperatureInfo()
                    {
                        Type = IrTempEnum.Total,
                        Maxtemp = fullInfo.maxTemp,
                        Mintemp = fullInfo.minTemp,
                        MaxX = fullInfo.MaxX,
                        MaxY = fullInfo.MaxY,
                        MinX = fullInfo.MinX,
                        MinY = fullInfo.MinY,
                        CountGt150 = fullInfo.CountGt150
                    }, NotificationMsg.UpdateImageTemperatureInfoToken);
                    //center temp
                    Messenger.Default.Send(new IrTemperatureInfo()
                    {
                        Type = IrTempEnum.Center,
                        Avgtemp = allTemp[(height / 2) * width + width / 2]
                    }, NotificationMsg.UpdateImageTemperatureInfoToken);

                    // When the alarm is enabled it fires exactly when the frame maximum reaches
                    // alarmTemperature; with the default 200, a maximum of 200.0 already sets it.
                    // When disabled, false is sent every frame.
                    bool alarm = isAlarmOn;
                    if (isAlarmOn)
                    {
                        if (alarmTemperature <= fullInfo.maxTemp)
                        {
                            alarm = true;
                        }
                        else
                        {
                            alarm = false;
                        }

                    }
                    Messenger.Default.Send(alarm, Token.AlarmStateToken);
                }
            });
        }
        /// <summary>
        /// 获取当前一帧的所有最大、最小的温度和位置信息
        /// allTemp：温度数据，width/height：温度矩阵的宽高；imgwidth/imgheight：图像的宽高
        /// </summary>
        private void GetAreasTemperatureByFrame(ObservableCollection<RegionViewModel> areaList, ref TempTotalInfoBO fullInfo, float[] afTemp, uint width, uint height, double imgwidth, double imgheight)
        {
            // Scans the frame in display coordinates, one sample per cell, tracking the
            // whole-frame maximum and minimum with their positions, the count above the gain
            // threshold, and each region's extremes. Maximum starts at RangeMin and minimum at
            // RangeMax, so any reading inside the range replaces them and the positions stay -1 if
            // none does.
            try
            {
                if (width <= 0) return;

                //影响显示范围
                double tempwidth = imgwidth;//数字变倍 后的宽度
                double tempheight = imgheight;//数字变倍 后的高度

                double xOffset = 0; //数字变倍 后离原点 X offset
                double yOffset = 0; //数字变倍 后离原点 Y offset

                double size = imgwidth / width;
                if (size <= 0) return;

                float curMaxTemp = AppConfig.RangeMin;
                float curMinTemp = AppConfig.RangeMax;
                int curMaxPtX = -1;
                int curMaxPtY = -1;
                int curMinPtX = -1;
                int curMinPtY = -1;

                float maxTemp_ExceptOutBorder = AppConfig.RangeMin;
                float minTemp_ExceptOutBorder = AppConfig.RangeMax;

                int maxPtX_ExceptOutBorder = -1;
                int maxPtY_ExceptOutBorder = -1;
                int minPtX_ExceptOutBorder = -1;
                int minPtY_ExceptOutBorder = -1;
                int cntGt150 = 0;

                bool autoGain = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.AutoGain;
                int gain = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.DeviceVM.GainMode;
                double highgaintempthrd = AppConfig.FFCUpGainValue;
                // Gain mode 2 and any mode other than 1 use the up threshold; mode 1 uses the down
                // threshold. Pixels are counted against it only when auto gain is on.
                if (gain == 2)
                {
                    highgaintempthrd = AppConfig.FFCUpGainValue;
                }
                else if (gain == 1)
                {
                    highgaintempthrd = AppConfig.FFCDownGainValue;
                }

                // The step is size truncated to an integer, so with size 2 the scan visits display
                // points 0, 2, 4 and so on, and each maps back to cell px/2, py/2.
                for (int py = (int)yOffset; py < tempheight; py += (int)size)
                {
                    for (int px = (int)xOffset; px < tempwidth; px += (int)size)
                    {
                        uint ptIdx = (ushort)(py / size) * width + (ushort)(px / size);
                        float pixTemp = afTemp[ptIdx];
                        if (curMaxTemp < pixTemp)
                        {
                            curMaxTemp = pixTemp;
                            curMaxPtX = px;
                            curMaxPtY = py;
                        }

                        if (curMinTemp > pixTemp)
                        {
                            curMinTemp = pixTemp;
                            curMinPtX = px;
                            curMinPtY = py;
                        }

                        if (autoGain && pixTemp >= highgaintempthrd)
                        {
                            cntGt150++;
                        }

                        if (areaList != null && areaList.Count > 0)
                        {
                            for (int i = 0; i < areaList.Count; i++)
                            {
                                // A region covers the display rectangle from XList[0] to XList[1]
                                // and YList[0] to YList[1], inclusive. Its maxtemp and mintemp are
                                // only raised or lowered here and are never reset in this method,
                                // so they hold whatever start values the region items have.
                                if (px >= areaList[i].XList[0] && px <= areaList[i].XList[1] && py >= areaList[i].YList[0] && py <= areaList[i].YList[1])
                                {
                                    if (areaList[i].maxtemp < pixTemp)
                                    {
                                        areaList[i].maxtemp = pixTemp;
                                    }
                                    if (areaList[i].mintemp > pixTemp)
                                    {
                                        areaList[i].mintemp = pixTemp;
                                    }
                                }
                            }
                        }
                        #region 滤除过曝
                        // With zoom active, separate extremes cover only points inside the zoom
                        // rectangle, whose left and top edges are rounded down to a multiple of 4;
                        // a left edge of 10 starts at 8.
                        if (digitalZoom != null)
                        {
                            if (digitalZoom.Item2)
                            {
                                //4X4 滤波
                                if (px >= ((int)(digitalZoom.Item1.Left / 4)) * 4)
                                {
                                    if (px <= digitalZoom.Item1.Right)
                                    {
                                        if (py >= ((int)(digitalZoom.Item1.Top / 4)) * 4)
                                        {
                                            if (py <= digitalZoom.Item1.Bottom)
                                            {
                                                if (maxTemp_ExceptOutBorder < pixTemp)
                                                {
                                                    maxTemp_ExceptOutBorder = pixTemp;
                                                    maxPtX_ExceptOutBorder = px;
                                                    maxPtY_ExceptOutBorder = py;
                                                }

                                                if (minTemp_ExceptOutBorder > pixTemp)
                                                {
                                                    minTemp_ExceptOutBorder = pixTemp;
                                                    minPtX_ExceptOutBorder = px;
                                                    minPtY_ExceptOutBorder = py;
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion 数字变倍遮罩区域的统计
                            }
                        }
                    }
                }

                // With zoom active, the reported extremes come from the zoomed area, and their
                // positions are converted into the zoomed display, using the same fit-by-width or
                // fit-by-height rule as the mouse mapping.
                if (digitalZoom != null && digitalZoom.Item2)
                {
                    fullInfo.maxTemp = maxTemp_ExceptOutBorder;
                    fullInfo.minTemp = minTemp_ExceptOutBorder;

                    //换算成数字变倍图像中的位置
                    double ratio = 1;
                    if (digitalZoom.Item1.Width * imgheight / imgwidth > digitalZoom.Item1.Height)  //以宽度作为比率
                    {
                        ratio = imgwidth / digitalZoom.Item1.Width;
                        fullInfo.MaxX = (int)(Math.Min(Math.Max((maxPtX_ExceptOutBorder - digitalZoom.Item1.X + 0.5) * ratio, 0), imgwidth));
                        fullInfo.MinX = (int)(Math.Min(Math.Max((minPtX_ExceptOutBorder - digitalZoom.Item1.X + 0) * ratio, 0), imgwidth));
                        int zoomHeight = (int)(Math.Max(digitalZoom.Item1.Height * ratio, 0));

                        // Y is shifted down by the letterbox band and capped at the band's lower
                        // edge. For the 768x576 display with a 200x100 rectangle at (100,100), the
                        // ratio is 3.84, zoomHeight 384 and the band 96, so a maximum at (200,150)
                        // gives MaxX (100.5*3.84) = 385 and MaxY 50.5*3.84+96 = 289.
                        fullInfo.MaxY = (int)Math.Min(Math.Max((maxPtY_ExceptOutBorder - digitalZoom.Item1.Y + 0.5) * ratio, 0) + (imgheight - zoomHeight) / 2, imgheight / 2d + zoomHeight / 2);
                        fullInfo.MinY = (int)Math.Min(Math.Max((minPtY_ExceptOutBorder - digitalZoom.Item1.Y + 0) * ratio, 0) + (imgheight - zoomHeight) / 2, imgheight / 2d + zoomHeight / 2);
                    }
                    else
                    {
                        ratio = imgheight / digitalZoom.Item1.Height;
                        fullInfo.MaxY = (int)Math.Min(Math.Max((maxPtY_ExceptOutBorder - digitalZoom.Item1.Y + 0.5) * ratio, 0), imgheight);
                        fullInfo.MinY = (int)Math.Min(Math.Max((minPtY_ExceptOutBorder - digitalZoom.Item1.Y + 0) * ratio, 0), imgheight);

                        int zoomWidth = (int)(Math.Max(digitalZoom.Item1.Width * ratio, 0));

                        fullInfo.MaxX = (int)Math.Min(Math.Max((maxPtX_ExceptOutBorder - digitalZoom.Item1.X + 0.5) * ratio, 0) + (imgwidth - zoomWidth) / 2, imgwidth / 2d + zoomWidth / 2);
                        fullInfo.MinX = (int)Math.Min(Math.Max((minPtX_ExceptOutBorder - digitalZoom.Item1.X + 0) * ratio, 0) + (imgwidth - zoomWidth) / 2, imgwidth / 2d + zoomWidth / 2);
                    }
                }
                else
                {
                    // Without zoom, the positions are the display coordinates of the scanned
                    // points themselves.
                    fullInfo.maxTemp = curMaxTemp;
                    fullInfo.minTemp = curMinTemp;
                    fullInfo.MaxX = curMaxPtX;
                    fullInfo.MaxY = curMaxPtY;
                    fullInfo.MinX = curMinPtX;
                    fullInfo.MinY = curMinPtY;
                }
                fullInfo.CountGt150 = cntGt150;
            }
            catch (Exception ex)
            {
                // The frame's statistics are incomplete, so the caller sends nothing for it.
                LogHelper.WriteLog("RealTimeThread-GetAreasTemperatureByFrame:", ex);
                throw;
            }
        }

        private void OnUpdateAlarmInfo(AlarmInfoBO info)
        {
            // Messages with no payload are ignored, so the current alarm settings stay as they
            // are.
            if (info == null)
            {
                return;
            }

            isAlarmOn = info.EnableAlarm;
            alarmTemperature = info.AlarmTemperature;
        }


        /// <summary>
        /// 获取单一区域的最大、最小的温度和位置信息
        /// </summary> 
        private void GetAreaTemperature(RegionViewModel areaInfo, float[] afTemp, uint width, uint height, double imgwidth, double imgheight)
        {
            // Builds the sample points for one region: a rectangle uses its stored points as
            // given, and a point region uses the point plus those of its four neighbours that pass
            // the bound checks against width and height. Other types leave the list empty and the
            // loop does nothing.
            if (areaInfo.Points.Count < 1)
            {
                return;
            }
            List<Point> AreaPoints = new List<Point>();
            switch (areaInfo.Type)
            {
                case (int)RegionType.Rectangle:
                    {
                        areaInfo.Points.ForEach(pt =>
                        {
                            AreaPoints.Add(pt);
                        });
                    }
                    break;
                case (int)RegionType.Ponit:
                    {
                        if (areaInfo.Points[0].X - 1 >= 0)
                        {
                            AreaPoints.Add(new Point(areaInfo.Points[0].X - 1, areaInfo.Points[0].Y));
                        }
                        if (areaInfo.Points[0].X + 1 < width)
                        {
                            AreaPoints.Add(new Point(areaInfo.Points[0].X + 1, areaInfo.Points[0].Y));
                        }
                        if (areaInfo.Points[0].Y - 1 >= 0)
                        {
                            AreaPoints.Add(new Point(areaInfo.Points[0].X, areaInfo.Points[0].Y - 1));
                        }
                        if (areaInfo.Points[0].Y + 1 < height)
                        {
                            AreaPoints.Add(new Point(areaInfo.Points[0].X, areaInfo.Points[0].Y + 1));
                        }
                        AreaPoints.Add(areaInfo.Points[0]);
                    }
                    break;
                default:
                    break;
            }
            float maxTemp = -200f;
            float minTemp = 500f;
            float avgTemp = 0f;


            double size = imgwidth / width;
            if (size <= 0) return;
            int maxindex = -1;
            int minindex = -1;
            float[] temp = new float[AreaPoints.Count];
            for (int i = 0; i < AreaPoints.Count; i++)
            {
                // Each point is turned into a matrix index the same way as in the frame scan, by
                // dividing its coordinates by size.
                uint indexTemp = (ushort)(AreaPoints[i].Y / size) * width + (ushort)(AreaPoints[i].X / size);
                temp[i] = afTemp[indexTemp];
                if (maxTemp < temp[i])
                {
                    maxTemp = temp[i];
                    maxindex = i;
                }

                if (minTemp > temp[i])
                {
                    minTemp = temp[i];
                    minindex = i;
                }
            }
            // The temperature values are posted to the UI thread, while the positions below are
            // written on the calling thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                areaInfo.MaxTemp = maxTemp;
                areaInfo.MinTemp = minTemp;
                areaInfo.AvgTemp = avgTemp;
            });

            if (maxindex > -1 && maxindex < AreaPoints.Count)
            {
                areaInfo.MaxPos = AreaPoints[maxindex];
            }

            if (minindex > -1 && minindex < AreaPoints.Count)
            {
                areaInfo.MinPos = AreaPoints[minindex];
            }
            AreaPoints.Clear();

        }
        #region 线程数据处理
        /// <summary>
        /// Cts and wbSource are this run's, handed in by Start.
        /// </summary>
        private void IrImageDataProcess(CancellationTokenSource Cts, WriteableBitmapSource wbSource)
        {


            // Each pass checks cancellation, takes the next frame, sets up the surface if needed
            // and renders. A null read, from Stop waking the loop with an empty queue, sleeps 5 ms
            // and retries.
            while (runingIrImageDataProcess)
            {
                // Cancellation here also tears down this run's render source and resets the frame
                // size, so the next Start rebuilds the surface.
                lock (Cts)
                {
                    if (Cts.IsCancellationRequested)
                    {
                        wbSource?.Dispose();
                        isSetupWBSSurface = false;
                        irFrameWidth = 0;
                        irFrameHeight = 0;
                        break;
                    }
                }

                var irRawData = ReadFromIrQueue();
                if(irRawData == null)
                {
                    LogHelper.loginfo.Debug("Read IrQueue IrRawData null");
                }else
                {
                    LogHelper.loginfo.Debug("Read IrQueue IrRawData");
                }
                if (irRawData == null)
                {
                    Thread.Sleep(5);
                    continue;
                }

                if (irFrameWidth != irRawData.Width || irFrameHeight != irRawData.Height)
                {
                    irFrameWidth = irRawData.Width;
                    irFrameHeight = irRawData.Height;

                    isSetupWBSSurface = false;
                }
                if (wbSource == null)
                {
                    return;
                }
                //设置wbs渲染表面
                if (!isSetupWBSSurface)
                {
                    // Invoke blocks this loop until the surface is set up on the UI thread; on
                    // success the new image source is sent to the views, and on failure the frame
                    // is dropped and setup is tried again with the next frame.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            if (wbSource.SetupSurface(irFrameWidth, irFrameHeight, FrameFormat.YUV))
                            {
                                Messenger.Default.Send(wbSource.ImageSource, NotificationMsg.UpdateRealTimeImageSourceToken);
                                isSetupWBSSurface = true;
                            }

                        }
                        catch
                        {
                            isSetupWBSSurface = false;
                        }
                    });
                    if (false == isSetupWBSSurface)
                    {
                        continue;
                    }
                }

                //渲染红外视频帧
                if (isSetupWBSSurface)
                {
                    try
                    {
                        // A rendering exception clears the setup flag, so the next frame rebuilds
                        // the surface before drawing.
                        wbSource.Render(irRawData.Y_Data, irRawData.U_Data, irRawData.V_Data);

                        if (null != digitalZoom)
                        {
                            if (digitalZoom.Item2)
                            {
                                // With zoom active, every rendered frame sends its size on the UI
                                // thread so listeners can cut the zoomed region from the new
                                // image.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var fsize = new FrameSize();
                                    fsize.Width = irFrameWidth;
                                    fsize.Height = irFrameHeight;
                                    Messenger.Default.Send<object>(fsize, NotificationMsg.CutImageSourceEvent);
                                });
                            }
                        }
                    }
                    catch
                    {
                        isSetupWBSSurface = false;
                    }

                }
            }
        }

        /// <summary>
        /// Cancellation is checked once per pass; the measure point is read fresh for each frame
        /// and passed by value, so the mouse task uses the point that was current when the frame
        /// was taken.
        /// </summary>
        private void IrTempDataProcess(CancellationTokenSource Cts)
        {
            while (runingIrTempDataProcess)
            {
                lock (Cts)
                {
                    if (Cts.IsCancellationRequested)
                    {
                        break;
                    }
                }

                //读取红外目标温度测量数据
                var tempData = ReadFromTempQueue();
                if (tempData == null)
                {
                    LogHelper.loginfo.Debug("Read TempQueue TempData null");
                }
                else
                {
                    LogHelper.loginfo.Debug("Read TempQueue TempData");
                }
                if (tempData == null)
                {
                    Thread.Sleep(5);
                    continue;
                }
                ProcessTemperatureData(tempData.T_Data, tempData.Width, tempData.Height, tempData.ImgWidth, tempData.ImgHeight, measurePointX, measurePointY);
            }
        }
        #endregion 线程数据处理
    }
}
