/*
 * The diagnosis view that keeps the live image and the comparison photo in step: areas drawn,
 * moved, deleted or renamed on either canvas are mirrored on the other and written into both view
 * models. The constructor wires both drawing canvases and both zoom canvases to shared handlers
 * and registers messenger handlers that refresh temperatures, replace areas from a saved set,
 * toggle zoom and route mouse and keyboard input. Pairing rests on position, so every add and
 * remove changes both lists at the same index. All handlers reach the view models through
 * DataContext.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CanvasDraw;
using GalaSoft.MvvmLight.Messaging;
using PCB.UI;
using PCB_Client.Models;

namespace PCB_Client
{
    /// <summary>
    /// DiagnosisAndContrast.xaml 的交互逻辑：实时画面和温度条，对比时右侧并排显示图库中的照片或视频。
    /// 两边的测温区域成对出现：DeviceVM.AreaList 与 AnalysisVM.AreaList 中同一下标是同一个区域；
    /// 实时画面上的坐标是画面像素，照片上的是照片显示框(ImageBoxWidth x ImageBoxHeight)的坐标。
    /// </summary>
    public partial class DiagnosisAndContrast : UserControl
    {
        /// <summary>
        /// The region whose rename popup is open; Region_SetName sets it and RenameBox_KeyDown
        /// reads it on Enter, and it is not cleared afterwards.
        /// </summary>
        private RegionViewModel renaming;

        public DiagnosisAndContrast()
        {
            InitializeComponent();
            // Both canvases share the same handlers, which find the sending side from the
            // rectangle's Tag.
            foreach (DrawingCanvas canvas in new[] { realTimePhotoView.areaCanvas, photoCanvas })
            {
                canvas.OnDrawUp += Canvas_OnDrawUp;
                canvas.OnDragMove += Canvas_OnDragMove;
                canvas.OnDeleteRect += Canvas_OnDeleteRect;
            }
            realTimePhotoView.zoomCanvas.FinishDrawing += ZoomCanvas_FinishDrawing;
            photoZoomCanvas.FinishDrawing += ZoomCanvas_FinishDrawing;

            // Messenger callbacks can arrive off the UI thread, so this handler posts its work to
            // the dispatcher; ToList takes a copy, so a list change during the loop does not break
            // enumeration.
            Messenger.Default.Register<object>(this, NotificationMsg.UpdateAreaTemperatureInfoToken, o => Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (RegionViewModel region in Main.DeviceVM.AreaList.ToList())
                {
                    region.RefreshTemp();
                }
            })));
            // Posted to the dispatcher like the handler above; OnSyncAreas ignores every action
            // but AddFromConfig.
            Messenger.Default.Register<SyncDrawingCanvasMsgModel>(this, "SampleRectToReal", msg => Dispatcher.BeginInvoke(new Action(() => OnSyncAreas(msg))));
            Messenger.Default.Register<bool>(this, NotificationMsg.OpenOrCloseDigitalZoomEvent, OnOpenOrCloseZoom);
            Messenger.Default.Register<bool>(this, NotificationMsg.OpenZoomCloseAreaEvent, open =>
            {
                // Opening zoom hides both area canvases so mouse input reaches the zoom layer;
                // Hidden keeps their layout in place.
                realTimePhotoView.areaCanvas.Visibility = photoCanvas.Visibility = open ? Visibility.Hidden : Visibility.Visible;
            });
            Messenger.Default.Register<object>(this, Token.RefreshCanvasToken, o =>
            {
                realTimePhotoView.areaCanvas.RefreshCanvas(Brushes.White, -1);
                photoCanvas.RefreshCanvas(Brushes.White, -1);
                // Only the photo side is recalculated here; live regions refresh through
                // UpdateAreaTemperatureInfoToken.
                Main.AnalysisVM.UpdateAreaTemperatureInfo();
            });
            Messenger.Default.Register<MouseEventArgs>(this, NotificationMsg.MainWindowMouseMoveEvent, OnMainWindowMouseMove);
            Messenger.Default.Register<MouseButtonEventArgs>(this, NotificationMsg.MainWindowMouseDownEvent, e =>
            {
                // 点在画布以外：取消区域的选中，快捷键恢复
                realTimePhotoView.areaCanvas.ClearSelected();
                photoCanvas.ClearSelected();
                GlobalStaticModel.IsTextBoxEditing = false;
            });
            Messenger.Default.Register<bool>(this, NotificationMsg.SampleClearEvent, o =>
            {
                foreach (RegionViewModel region in Main.AnalysisVM.AreaList)
                {
                    // Placeholder text while no sample is loaded, so stale photo temperatures are
                    // not shown.
                    region.InfoRect.MaxText = "Max:--";
                    region.InfoRect.MinText = "Min:--";
                }
            });
            Messenger.Default.Register<IrTemperatureInfo>(this, Token.SampleImageTempInfoToken, info =>
            {
                // Copies the photo's extreme temperatures and their pixel positions into the
                // analysis view model.
                Main.AnalysisVM.ImageMaxTemp = info.Maxtemp;
                Main.AnalysisVM.ImageMinTemp = info.Mintemp;
                Main.AnalysisVM.ImageMaxTempPosX = info.MaxX;
                Main.AnalysisVM.ImageMaxTempPosY = info.MaxY;
                Main.AnalysisVM.ImageMinTempPosX = info.MinX;
                Main.AnalysisVM.ImageMinTempPosY = info.MinY;
            });
            Messenger.Default.Register<Key>(this, Token.WASDShortcutKeyToken, key =>
            {
                // The callback sends each moved rectangle through the drag handler, so a keyboard
                // move updates both sides just as a mouse drag does.
                realTimePhotoView.areaCanvas.MoveByWASD(key, (rect, ex) => Canvas_OnDragMove(rect, EventArgs.Empty));
                photoCanvas.MoveByWASD(key, (rect, ex) => Canvas_OnDragMove(rect, EventArgs.Empty));
            });
        }

        private MainViewModel Main
        {
            // Read on each access, so a DataContext change takes effect at once; it must be a
            // MainViewModel or the cast throws.
            get { return (MainViewModel)DataContext; }
        }

        /// <summary>
        /// 0：只显示实时画面；1：实时画面和照片/视频并排
        /// </summary>
        public void UpdateGridLayout(int mode)
        {
            // Any mode other than 1 acts like 0: zero column width and a collapsed pane.
            photoColumn.Width = mode == 1 ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            photoPane.Visibility = mode == 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        #region 温度条
        private void TemperatureSlider_SpanChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Runs with no parameter, so the command works from the view model's own state.
            Main.WideTempValueChangedCommand.Execute(null);
        }

        private void TemperatureSlider_SelectedIndexChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Main.ColorIndexCommand.Execute(null);
        }
        #endregion

        #region 鼠标位置温度
        private void OnMainWindowMouseMove(MouseEventArgs e)
        {
            // Position relative to the live image grid; only points inside its Width by Height box
            // are looked up.
            Point live = e.GetPosition(realTimePhotoView.imageGrid);
            // Uses Width and Height rather than ActualWidth and ActualHeight, so both must be set;
            // if they are NaN every comparison is false and no temperature is read.
            if (live.X >= 0 && live.Y >= 0 && live.X < realTimePhotoView.imageGrid.Width && live.Y < realTimePhotoView.imageGrid.Height)
            {
                if (realTimePhotoView.IsRotated)
                {
                    // A rotated image is mirrored on both axes: on a 640 by 480 grid, (100, 50)
                    // becomes (540, 430).
                    live = new Point(realTimePhotoView.imageGrid.Width - live.X, realTimePhotoView.imageGrid.Height - live.Y);
                }
                Main.DeviceVM.Point2Temperature(live.X, live.Y);
            }
            // The photo side has no bounds check, so any position is passed on while the pane is
            // visible.
            if (photoPane.IsVisible)
            {
                Point photo = e.GetPosition(photoGrid);
                Main.AnalysisVM.Point2Temperature(photo.X, photo.Y);
            }
        }
        #endregion

        #region 数字变倍
        private void OnOpenOrCloseZoom(bool open)
        {
            // Both zoom layers are shown or collapsed together.
            realTimePhotoView.zoomCanvas.Visibility = photoZoomCanvas.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
            if (!open)
            {
                // 关闭变倍后测温区域重新显示、可画
                realTimePhotoView.areaCanvas.Visibility = photoCanvas.Visibility = Visibility.Visible;
                realTimePhotoView.zoomCanvas.DigitalZoomCanvas_cancel();
                photoZoomCanvas.DigitalZoomCanvas_cancel();
            }
        }

        /// <summary>
        /// 框出的区域同时放大实时画面和照片；右键或关闭变倍时复原
        /// </summary>
        private void ZoomCanvas_FinishDrawing(object sender, EventArgs e)
        {
            // The zoom canvas sends a Tuple of the chosen rectangle and a flag as the sender, not
            // itself; the same tuple goes to the device view model, the live view and the photo.
            var zoom = (Tuple<Rect, bool>)sender;
            Main.DeviceVM.SetZoomOfImage(zoom);
            realTimePhotoView.SetZoom(zoom);
            // The flag is passed both inside the tuple and as a separate argument.
            Main.AnalysisVM.SetImageSource(zoom, zoom.Item2);
            // The photo regions are recalculated after the image changes, since their temperatures
            // come from the new image.
            Main.AnalysisVM.UpdateAreaTemperatureInfo();
        }
        #endregion

        #region 测温区域
        private void Canvas_OnDrawUp(object sender, EventArgs e)
        {
            // The sender is the rectangle just drawn; its Canvas.Left, Canvas.Top and size give
            // the bounds in that canvas's coordinates.
            var rect = (InformationRectangle)sender;
            AddArea(new Rect(Canvas.GetLeft(rect), Canvas.GetTop(rect), rect.Width, rect.Height), rect, null);
        }

        /// <summary>
        /// 在两边各加一个区域；drawn 是已画在其中一块画布上的框
        /// </summary>
        private void AddArea(Rect bounds, InformationRectangle drawn, string name)
        {
            // The new index is the current count and the default name is A plus count + 1. Names
            // are not checked for uniqueness: with A1 and A2, deleting A1 and drawing again gives
            // a second A2.
            int index = Main.DeviceVM.AreaList.Count;
            name = name ?? "A" + (index + 1);
            // Both sides get the same bounds, with no scaling between live pixels and photo box
            // coordinates.
            RegionViewModel live = NewRegion(bounds, index, name, realTimePhotoView.areaCanvas, drawn);
            RegionViewModel photo = NewRegion(bounds, index, name, photoCanvas, drawn);
            // The device list is replaced through SetRegionTemp with a new list that has the
            // region appended, while the analysis list is changed in place.
            Main.DeviceVM.SetRegionTemp(Main.DeviceVM.AreaList.Concat(new[] { live }).ToList());
            Main.AnalysisVM.AreaList.Add(photo);
            Main.AnalysisVM.UpdateAreaTemperatureInfo(photo);
        }

        private RegionViewModel NewRegion(Rect bounds, int index, string name, DrawingCanvas canvas, InformationRectangle drawn)
        {
            // The drawn rectangle is reused only on the canvas that already holds it; the other
            // canvas gets a new rectangle with the same bounds.
            InformationRectangle rect = drawn != null && drawn.Parent == canvas ? drawn : null;
            if (rect == null)
            {
                rect = new InformationRectangle { Foreground = Brushes.White, FontSize = 10 };
                rect.SetRectByBorder(bounds);
                canvas.addRect(rect);
            }
            rect.IdxText = name;
            // 区域的框可用；删除一个区域时 RemoveRect 只清掉不可用的框
            rect.IsUsable = true;
            // Max starts at the low end of the range and min at the high end; each side gets its
            // own GUID even though both share name and index.
            var region = new RegionViewModel
            {
                Id = Guid.NewGuid().ToString(),
                Index = index,
                Name = name,
                InfoRect = rect,
                maxtemp = AppConfig.RangeMin,
                mintemp = AppConfig.RangeMax
            };
            SetBounds(region, bounds);
            rect.Tag = region;
            // Deferred to the dispatcher, so the text boxes are arranged after the rectangle has
            // joined the canvas and the current work is done.
            rect.Dispatcher.BeginInvoke(new Action(() => rect.ReArrangeTextBox(bounds)));
            // 单击选中(两边同步)，双击改名
            rect.AddHandler(MouseDownEvent, new MouseButtonEventHandler((s, e) =>
            {
                if (e.ClickCount == 2)
                {
                    region.SetAreaNameCommand.Execute(null);
                }
                else
                {
                    region.SelectedAreaCommand.Execute(null);
                }
            }), true);
            // Selection is announced with the region itself, so receivers can match the partner on
            // the other side.
            region.SelectedEventHandler += (s, e) => Messenger.Default.Send(region, "AreaSelectedIndex");
            region.SetNameEventHandler += Region_SetName;
            region.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsSelected")
                {
                    // Mirrors the view model's selection onto the rectangle; other property
                    // changes are ignored.
                    rect.IsSelected = region.IsSelected;
                }
            };
            return region;
        }

        private static void SetBounds(RegionViewModel region, Rect bounds)
        {
            // 新的列表整体替换，实时测温线程读到的总是完整的一对边界
            region.XList = new System.Collections.Generic.List<double> { bounds.Left, bounds.Right };
            region.YList = new System.Collections.Generic.List<double> { bounds.Top, bounds.Bottom };
        }

        /// <summary>
        /// 区域在两边列表中的下标，及另一边的同一区域
        /// </summary>
        private int IndexOf(InformationRectangle rect, out ObservableCollection<RegionViewModel> list, out ObservableCollection<RegionViewModel> other)
        {
            // Starts with the device list; if the region is not there, the two are swapped so that
            // list is the side holding the rectangle and other is its partner.
            list = Main.DeviceVM.AreaList;
            other = Main.AnalysisVM.AreaList;
            int index = list.IndexOf(rect.Tag as RegionViewModel);
            if (index < 0)
            {
                var swap = list;
                list = other;
                other = swap;
                index = list.IndexOf(rect.Tag as RegionViewModel);
            }
            // Returns -1 when the region is in neither list, or when the partner list is too
            // short: index 3 with a partner count of 3 gives -1.
            return index < other.Count ? index : -1;
        }

        private void Canvas_OnDragMove(object sender, EventArgs e)
        {
            var rect = sender as InformationRectangle;
            if (rect == null || IndexOf(rect, out var list, out var other) < 0)
            {
                return;
            }
            // Same position that IndexOf found, taken again because the return value was only used
            // as a check.
            int index = list.IndexOf((RegionViewModel)rect.Tag);
            Rect bounds = new Rect(Canvas.GetLeft(rect), Canvas.GetTop(rect), rect.Width, rect.Height);
            // Both regions get the same bounds in the dragged canvas's coordinates, and the
            // partner rectangle is moved and its text laid out again.
            SetBounds(list[index], bounds);
            SetBounds(other[index], bounds);
            other[index].InfoRect.SetRectByBorder(bounds);
            other[index].InfoRect.ReArrangeTextBox(bounds);
            // The photo region at this index is recalculated whichever side was dragged.
            Main.AnalysisVM.UpdateAreaTemperatureInfo(Main.AnalysisVM.AreaList[index]);
        }

        private void Canvas_OnDeleteRect(object sender, EventArgs e)
        {
            var rect = sender as InformationRectangle;
            int index = rect == null ? -1 : IndexOf(rect, out _, out _);
            if (index < 0)
            {
                return;
            }
            RemoveArea(index);
        }

        private void RemoveArea(int index)
        {
            // Rectangles are taken off the canvases first, while both lists still hold them at
            // this index.
            realTimePhotoView.areaCanvas.RemoveRect(Main.DeviceVM.AreaList[index].InfoRect);
            photoCanvas.RemoveRect(Main.AnalysisVM.AreaList[index].InfoRect);
            // Rebuilds the device list without this entry; later areas shift down by one, and
            // RemoveAt on the analysis list shifts them the same way, so pairs stay aligned.
            Main.DeviceVM.SetRegionTemp(Main.DeviceVM.AreaList.Where((r, i) => i != index).ToList());
            Main.AnalysisVM.AreaList.RemoveAt(index);
        }

        /// <summary>
        /// 保存的区域(设备连接、参数文件中的 MAC 与设备相同时)替换当前的区域
        /// </summary>
        private void OnSyncAreas(SyncDrawingCanvasMsgModel msg)
        {
            // Other actions, and messages without areas, leave the current areas untouched.
            if (msg.action != SyncAction.AddFromConfig || msg.Areas == null)
            {
                return;
            }
            // Stops as soon as either list is empty, so extra entries in the longer list are not
            // removed.
            while (Main.DeviceVM.AreaList.Count > 0 && Main.AnalysisVM.AreaList.Count > 0)
            {
                RemoveArea(0);
            }
            // Added in saved Index order, but new indexes are positions 0 to n-1 whatever the
            // saved values; building the Rect from two corners gives a positive size even if Right
            // is less than Left.
            foreach (AreaModel area in msg.Areas.OrderBy(a => a.Index))
            {
                AddArea(new Rect(new Point(area.Left, area.Top), new Point(area.Right, area.Bottom)), null, area.Name);
            }
        }

        private void Region_SetName(object sender, EventArgs e)
        {
            // The sender is the region that asked to be renamed.
            renaming = (RegionViewModel)sender;
            renameBox.Text = renaming.Name;
            renamePopup.IsOpen = true;
            // Shortcuts stay off while the name is typed; only Enter clears the flag again.
            GlobalStaticModel.IsTextBoxEditing = true;
            renameBox.Focus();
        }

        private void RenameBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || renaming == null)
            {
                return;
            }
            // Renames both sides of the pair; if the pair is not found, only the region itself is
            // renamed.
            int index = IndexOf(renaming.InfoRect, out var list, out var other);
            foreach (RegionViewModel region in index < 0 ? new[] { renaming } : new[] { list[index], other[index] })
            {
                region.Name = renameBox.Text;
                region.InfoRect.IdxText = renameBox.Text;
            }
            // The popup closes and shortcuts return only on Enter; other keys just edit the text.
            renamePopup.IsOpen = false;
            GlobalStaticModel.IsTextBoxEditing = false;
        }
        #endregion

        /// <summary>
        /// 照片连同区域和水印存入照片文件
        /// </summary>
        private void SavePicture_Click(object sender, RoutedEventArgs e)
        {
            // photoGrid is passed, so the saved image includes what the grid shows over the photo.
            Main.AnalysisVM.SaveExtImage(photoGrid);
        }
    }
}
