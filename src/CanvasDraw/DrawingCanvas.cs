/*
 * Lets the user draw InformationRectangle boxes while IsDrawable is true, and select, move and
 * delete them while it is false. In drawing mode a single left press creates a zero-size box,
 * PreviewMouseMove stretches it between the press point and the clamped pointer, and the release
 * enforces a minimum size, pushes the box back inside the canvas and raises OnDrawUp. In selection
 * mode pressing a box selects it and attaches a CanvasDrawingAdorner, whose move events re-lay out
 * the box text and raise OnDragMove; MoveByWASD nudges the selected box. mouseDownToDraw links
 * press to release, and selectRect is the box that keyboard and adorner moves act on.
 */
using PCB.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;

namespace CanvasDraw
{
    /// <summary>
    /// 绘制检测框的Canvas
    /// 和绘制Rectangle类配合使用
    /// 
    /// 功能说明
    /// IsDrawable 可进行绘制区域检测框
    /// </summary>
    public class DrawingCanvas : Canvas
    {
        #region 参数
        /// <summary>
        /// Minimum size in canvas units applied on release, so a click without a drag still yields
        /// a 35 by 35 box.
        /// </summary>
        int MINWIDTH = 35;
        int MINHEIGHT = 35;

        /// <summary>
        /// Distance in canvas units that each key press in MoveByWASD moves the box.
        /// </summary>
        int MOVEMENT = 2;

        /// <summary>
        /// Set on a drawing press and cleared on release; move and release do nothing to infoRect
        /// while it is false.
        /// </summary>
        bool mouseDownToDraw = false;//Drawing前鼠标是否按下，down 为 Mouse down
        /// <summary>
        /// Set by RotateRects; while true, newly drawn boxes get their own 180 degree
        /// LayoutTransform.
        /// </summary>
        bool Rotated = false; //旋转

        Point startPoint;
        Point movePoint;

        //是否可绘制区域
        public bool IsDrawable
        {
            get { return (bool)GetValue(IsDrawableProperty); }
            set { SetValue(IsDrawableProperty, value); }
        }
        /// <summary>
        /// The default of true does not run the callback, so the cursor changes only when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty IsDrawableProperty =
            DependencyProperty.Register("IsDrawable", typeof(bool), typeof(DrawingCanvas), new PropertyMetadata(true, new PropertyChangedCallback(IsDrawableChanged)));
        private static void IsDrawableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DrawingCanvas canvas = d as DrawingCanvas;
            if (canvas != null)
            {
                if ((bool)e.NewValue)
                {
                    canvas.Cursor = Cursors.Pen;
                }
                else
                {
                    canvas.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// 实例化Rectangle类型的框
        /// </summary>
        InformationRectangle infoRect;

        /// <summary>
        /// The box picked in selection mode, used by MoveByWASD and by the adorner move handlers;
        /// cleared only by ClearSelected without an argument.
        /// </summary>
        InformationRectangle selectRect;


        /// <summary>
        /// 矩形的默认颜色
        /// </summary>
        Brush RectBrush = Brushes.White;

        /// <summary>
        /// 矩形文本字体
        /// </summary>
        double RectFontSize = 10;
        #endregion

        #region 构造函数
        /// <summary>
        /// Move and release use the tunnelling Preview events, so the canvas sees them before any
        /// child box does.
        /// </summary>
        public DrawingCanvas()
        {
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Canvas_MouseLeftButtonDown);
            this.PreviewMouseMove += new MouseEventHandler(Canvas_PreviewMouseMove);//以鼠标形式移动
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Canvas_PreviewMouseLeftButtonUp);

            this.MouseLeave += new MouseEventHandler(DrawingCanvas_MouseLeave);
        }

        void DrawingCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 键盘
        /// </summary>
        /// <param name="eKey"></param>
        /// <param name="callback"></param>
        public void MoveByWASD(Key eKey, Action<object, Exception> callback)
        {
            if (this.selectRect != null)
            {
                var left = Canvas.GetLeft(selectRect);
                var top = Canvas.GetTop(selectRect);

                if (eKey == Key.W)//w
                {
                    top = top - MOVEMENT;
                }
                else if (eKey == Key.S)//s
                {
                    top = top + MOVEMENT;
                }

                if (eKey == Key.A)//a
                {
                    left = left - MOVEMENT;
                }
                else if (eKey == Key.D)//d
                {
                    left = left + MOVEMENT;
                }

                // Example: left 0 with A gives -2, which is rejected, so the box stays at the edge
                // while a vertical move on another call still works.
                if (left >= 0 && left + selectRect.Width <= this.ActualWidth)
                {
                    Canvas.SetLeft(selectRect, left);
                }
                if (top >= 0 && top + selectRect.Height <= this.ActualHeight)
                {
                    Canvas.SetTop(selectRect, top);
                }

                // The rectangle is rebuilt from the stored position so that it reflects a rejected
                // axis, not the computed value.
                var rect = new System.Windows.Rect(Canvas.GetLeft(selectRect), Canvas.GetTop(selectRect), selectRect.Width, selectRect.Height);

                if (selectRect.adorner != null)
                {//是否为跟踪框
                    selectRect.adorner.UpdateChromeLocation(rect);
                }

                // Border keeps the box's current rectangle; RefreshCanvas later uses it to re-lay
                // out the text.
                selectRect.Border = rect;

                if (callback != null)
                {
                    callback(selectRect, null);
                }
            }
        }

        #endregion

        #region 事件
        #region 具体监听事件

        /// <summary>
        /// In selection mode a press that reaches the canvas clears every selection and resets the
        /// global text-editing flag. In drawing mode only a single click starts a box; the second
        /// press of a double click is ignored.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)//点击之后检消除跟踪框，消除选中框，处于创建框状态
        {
            if (!IsDrawable)//是否处于检测框绘制状态
            {
                ClearSelected();//清除选中的相关标记

                GlobalStaticModel.IsTextBoxEditing = false;

                return;
            }

            if (e.ClickCount < 2)
            {
                // Capture keeps move and release events coming to the canvas when the pointer
                // leaves it mid-drag.
                this.CaptureMouse();

                mouseDownToDraw = true;

                startPoint = e.GetPosition(sender as Canvas);//在Canvas控件上的所有位置

                // The box takes the current RectBrush and RectFontSize, so RefreshCanvas changes
                // apply to later boxes.
                infoRect = new InformationRectangle()
                {
                    Width = 0,
                    Height = 0,
                    Foreground = RectBrush,//检测框颜色，传入
                    FontSize = RectFontSize
                };

                infoRect.MouseDown += new MouseButtonEventHandler(InformationRectangle_MouseDown);
                infoRect.MouseEnter += new MouseEventHandler(InfoRect_MouseEnter);

                infoRect.CloseSelf += new RoutedPropertyChangedEventHandler<object>(InfoRect_CloseSelf);
                // The scopes are the canvas size at press time.
                infoRect.HorizontalScope = this.ActualWidth;
                infoRect.VerticalScope = this.ActualHeight;

                Canvas.SetLeft(infoRect, startPoint.X);
                Canvas.SetTop(infoRect, startPoint.Y);

                this.Children.Add(infoRect);

                if (Rotated)
                {
                    RotateTransform rotateTransform = new RotateTransform(180);
                    infoRect.LayoutTransform = rotateTransform;
                }
            }
        }
        /// <summary>
        /// With an adorner argument, removes just that adorner and deselects its box, leaving
        /// selectRect set. Without one, removes every adorner on this canvas, deselects every child
        /// and clears selectRect. If the canvas has no adorners, nothing at all changes.
        /// </summary>
        public void ClearSelected(CanvasDrawingAdorner canvasDrawingAdorner = null)//与跟踪框相关
        {
            AdornerLayer myAdLayer = AdornerLayer.GetAdornerLayer(this);

            if (myAdLayer != null) // Sometimes may be null if the DrawingSurface has reset, but this element is getting a flurry of events
            {
                Adorner[] mySelectedAdorners = myAdLayer.GetAdorners(this);
                if (mySelectedAdorners != null && mySelectedAdorners.Count() > 0) // The adorner only
                {
                    if (canvasDrawingAdorner != null)//单个
                    {
                        myAdLayer.Remove(canvasDrawingAdorner);
                        InformationRectangle rect = canvasDrawingAdorner.RelativeRect as InformationRectangle;
                        if (rect != null)
                        {
                            rect.IsSelected = false;
                        }
                    }
                    else//所有adorner
                    {
                        for (int i = 0; i < mySelectedAdorners.Length; i++)
                        {
                            myAdLayer.Remove(mySelectedAdorners[i]);
                        }

                        // Each child is cast to InformationRectangle, so this path expects the
                        // canvas to hold only such boxes.
                        for (int i = 0; i < this.Children.Count; i++)
                        {
                            ((InformationRectangle)this.Children[i]).IsSelected = false;
                        }
                        selectRect = null;
                    }
                }
            }
        }

        private void InfoRect_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void InfoRect_MouseEnter(object sender, MouseEventArgs e)
        {
        }


        private void TempAdr_MouseLeaveChrome(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        /// <summary>
        /// Attaches the same press, enter and close handlers as drawn boxes, so added boxes can be
        /// selected and closed. Scopes, brush, font and rotation are left as the caller set them.
        /// </summary>
        public void addRect(InformationRectangle rect)
        {
            rect.MouseDown += new MouseButtonEventHandler(InformationRectangle_MouseDown);
            rect.MouseEnter += new MouseEventHandler(InfoRect_MouseEnter);
            rect.CloseSelf += new RoutedPropertyChangedEventHandler<object>(InfoRect_CloseSelf);

            this.Children.Add(rect);
        }

        /// <summary>
        /// Does not remove the box; it only raises OnDeleteRect with the box as sender.
        /// </summary>
        private void InfoRect_CloseSelf(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            InformationRectangle rect = sender as InformationRectangle;
            DeleteRect(rect);
        }

        /// <summary>
        /// Removes every adorner, then the given box, then every InformationRectangle whose
        /// IsUsable is false. selectRect is left unchanged.
        /// </summary>
        public void RemoveRect(InformationRectangle rectangle)
        {

            AdornerLayer myAdLayer = AdornerLayer.GetAdornerLayer(this);

            if (myAdLayer != null) // Sometimes may be null if the DrawingSurface has reset, but this element is getting a flurry of events
            {
                Adorner[] mySelectedAdorners = myAdLayer.GetAdorners(this);
                if (mySelectedAdorners != null && mySelectedAdorners.Count() > 0) // The adorner only
                {
                    for (int i = 0; i < mySelectedAdorners.Length; i++)
                    {
                        myAdLayer.Remove(mySelectedAdorners[i]);
                    }
                }
            }

            this.Children.Remove(rectangle);

            // Walking backwards keeps indices valid while children are removed.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is InformationRectangle && !((InformationRectangle)this.Children[i]).IsUsable)
                {
                    this.Children.Remove(this.Children[i]);
                }
            }
        }

        /// <summary>
        /// Acts only in selection mode, where it marks the box selected, turns on the global
        /// text-editing flag and swaps any existing adorner for a new CanvasDrawingAdorner. Marking
        /// the event handled stops it from bubbling on to the canvas press handler.
        /// </summary>
        private void InformationRectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsDrawable)//是否可操作
            {
                return;
            }

            //记录下此时选中的rect
            InformationRectangle rect = sender as InformationRectangle;
            rect.IsSelected = true;
            GlobalStaticModel.IsTextBoxEditing = true;
            selectRect = rect;

            AdornerLayer myAdLayer = AdornerLayer.GetAdornerLayer(this);
            if (myAdLayer != null)
            {
                Adorner[] mySelectedAdorners = myAdLayer.GetAdorners(this);
                if (mySelectedAdorners != null && mySelectedAdorners.Count() > 0) // The adorner only
                {
                    for (int i = 0; i < mySelectedAdorners.Length; i++)
                    {
                        myAdLayer.Remove(mySelectedAdorners[i]);
                    }
                }


                // Move events re-lay out the text live, completion raises OnDragMove, and losing
                // focus deselects only this adorner's box.
                var TempAdr = new CanvasDrawingAdorner(this, rect);
                TempAdr.MoveRect += new RoutedPropertyChangedEventHandler<object>(TempAdr_MoveRect);
                TempAdr.MoveCompeleted += new RoutedPropertyChangedEventHandler<object>(TempAdr_MoveCompeleted);
                TempAdr.LostFocus += new RoutedEventHandler(TempAdr_LostFocus);

                myAdLayer.Add(TempAdr);
                // The adorner is focused so that its LostFocus, wired above, can later end the
                // selection.
                TempAdr.SetFocus();

                // The box keeps its adorner so MoveByWASD can move the chrome together with it.
                rect.adorner = TempAdr;
            }
            e.Handled = true;
        }

        private void TempAdr_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearSelected(sender as CanvasDrawingAdorner);
        }

        /// <summary>
        /// 移动完成
        /// </summary>
        void TempAdr_MoveCompeleted(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Raises OnDragMove with the selected box as sender, not the adorner.
            this.DragMove(selectRect);
        }

        /// <summary>
        /// 移动
        /// </summary>
        void TempAdr_MoveRect(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //移动时控件边框，相关文本框控件随动
            Rect location = (Rect)e.NewValue;

            // NewValue carries the box's new location as a Rect while it is being dragged.
            selectRect.ReArrangeTextBox(location);
        }

        /// <summary>
        /// 鼠标按下并移动，去绘制检测框细节
        /// </summary>
        private void Canvas_PreviewMouseMove(object sender, MouseEventArgs e)//鼠标按下并移动
        {
            // A move only resizes a box between a drawing press and its release.
            if (!IsDrawable)
            {
                return;
            }

            if (mouseDownToDraw)
            {
                // The pointer is clamped to 0..ActualWidth and 0..ActualHeight. The box spans the
                // normalised rectangle from the press point, so a press at (100,100) dragged to
                // (-20,60) gives X 0, Y 60, width 100, height 40.
                movePoint = e.GetPosition(sender as Canvas);
                if (movePoint.X < 0)
                {
                    movePoint.X = 0;
                }
                else if (movePoint.X > this.ActualWidth)
                {
                    movePoint.X = this.ActualWidth;
                }
                if (movePoint.Y < 0)
                {
                    movePoint.Y = 0;
                }
                else if (movePoint.Y > this.ActualHeight)
                {
                    movePoint.Y = this.ActualHeight;
                }

                Rect rect = new Rect(startPoint, movePoint);//起点与鼠标移动点

                Canvas.SetLeft(infoRect, rect.X);
                Canvas.SetTop(infoRect, rect.Y);
                infoRect.Width = rect.Width;
                infoRect.Height = rect.Height;

                infoRect.ReArrangeTextBox(rect);
            }
        }

        /// <summary>
        /// 释放鼠标
        /// </summary>
        public void Canvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture is released in both modes, since selection-mode presses can also have
            // started it.
            this.ReleaseMouseCapture();
            if (!IsDrawable)
            {
                return;
            }

            if (mouseDownToDraw)
            {
                // Example: a box at left 790 on an 800-wide canvas is widened to 35, reaching 825,
                // so the next step moves it to left 765.
                infoRect.Width = infoRect.Width < MINWIDTH ? MINWIDTH : infoRect.Width;
                infoRect.Height = infoRect.Height < MINHEIGHT ? MINHEIGHT : infoRect.Height;

                //限制，防止超出父Canvas的范围
                if (Canvas.GetLeft(infoRect) + infoRect.Width > this.ActualWidth)
                {
                    Canvas.SetLeft(infoRect, this.ActualWidth - infoRect.Width);
                }
                if (Canvas.GetTop(infoRect) + infoRect.Height > this.ActualHeight)
                {
                    Canvas.SetTop(infoRect, this.ActualHeight - infoRect.Height);
                }
                Rect rect = new Rect(Canvas.GetLeft(infoRect), Canvas.GetTop(infoRect), infoRect.Width, infoRect.Height);
                infoRect.ReArrangeTextBox(rect);

                if (Rotated)
                {
                    RotateTransform rotateTransform = new RotateTransform(180);
                    infoRect.LayoutTransform = rotateTransform;
                }

                // The flag is cleared before OnDrawUp so a handler cannot see a drawing still in
                // progress.
                mouseDownToDraw = false;

                DrawUp(infoRect);
            }
        }

        #region 绘制相关 自定义事件

        /// <summary>
        /// 绘制矩形框 成功事件 -- 用于回传矩形信息
        /// </summary>
        public event EventHandler OnDrawUp;
        /// <summary>
        /// The sender is the finished InformationRectangle; the EventArgs carries nothing.
        /// </summary>
        private void DrawUp(object obj)
        {
            OnDrawUp?.Invoke(obj, new EventArgs());
        }

        /// <summary>
        /// 移动矩形框 成功事件
        /// </summary>
        public event EventHandler OnDragMove;
        private void DragMove(object obj)
        {
            OnDragMove?.Invoke(obj, new EventArgs());
        }

        public event EventHandler OnDeleteRect;
        private void DeleteRect(object obj)
        {
            OnDeleteRect?.Invoke(obj, new EventArgs());
        }

        public void RefreshCanvas(Brush rectBrush, double rectFontSize)
        {
            // The brush colours the existing boxes and the ones drawn later.
            RectBrush = rectBrush;
            // A font size of -1 leaves the current size unchanged for both existing and new boxes.
            if (rectFontSize != -1)
            {
                RectFontSize = rectFontSize;
            }
            if (this.Children != null)
            {
                foreach (var rect in this.Children)
                {
                    if (rect is InformationRectangle)
                    {
                        var cRect = (InformationRectangle)rect;
                        cRect.Foreground = rectBrush;
                        if (rectFontSize != -1)
                        {
                            cRect.FontSize = rectFontSize;
                        }
                        // The text of each box is re-laid out from its stored Border rectangle, so
                        // the new brush and font take effect.
                        cRect.ReArrangeTextBox(cRect.Border);  //刷新Canvas时手动使用。将切换窗口当做他为刷新窗口画面
                    }
                }
            }
        }
        /// <summary>
        /// A single RotateTransform instance is shared by every existing box; passing false sets
        /// its angle to 0, which undoes the rotation. Boxes drawn later follow the Rotated flag.
        /// </summary>
        public void RotateRects(bool rotated)
        {
            Rotated = rotated;
            RotateTransform rotateTransform = new RotateTransform();
            if (rotated)
            {
                rotateTransform.Angle = 180;
            }
            else
            {
                rotateTransform.Angle = 0;
            }
            if (this.Children != null)
            {
                foreach (var rect in this.Children)
                {
                    if (rect is InformationRectangle)
                    {
                        var cRect = (InformationRectangle)rect;
                        cRect.LayoutTransform = rotateTransform;
                    }
                }
            }
        }
        #endregion
        #endregion

        #endregion
    }
}
