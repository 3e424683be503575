/*
 * Lets the user drag a box over the canvas and turns each accepted box into a region of the
 * original image, keeping a stack of earlier zooms. A left press puts a DigitalZoomRectangle
 * overlay and a fresh ZoomRect at the press point. Mouse moves resize both within the canvas
 * bounds. Release removes the overlay, maps the box through the last history entry into
 * original-image units, and if it is large enough pushes it and raises FinishDrawing with a
 * Tuple<Rect, bool> of true. A right click or DigitalZoomCanvas_cancel empties the history and
 * raises FinishDrawing with an empty Rect and false. curZoomRect is non-null only between press
 * and release.
 */
using CanvasDraw;
using PCB.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CanvasDraw
{
    /// <summary>
    /// 电子放大Canvas
    ///说明：拖动创建一个与ImageHost等大的矩形，绘制完成后触发历史记录操作。
    /// </summary>
    public class DigitalZoomCanvas : Canvas
    {
        #region 变量说明

        /// <summary>
        /// 历史列表
        /// </summary>
        List<ZoomRect> historyZoomRectList;

        /// <summary>
        /// 当前形状
        /// </summary>
        ZoomRect curZoomRect;

        /// <summary>
        /// 矩形区域
        /// </summary>
        DigitalZoomRectangle rectSelectArea;

        //开始触发 MouseDown 事件时的点
        private Point startPoint;

        /// <summary>
        /// Minimum size in original-image units, compared against realWidth/realHeight with a
        /// strict greater-than, so a box of exactly 5 wide is dropped.
        /// </summary>
        int MINWIDTH = 5;
        int MINHEIGHT = 4;

        #endregion

        #region 构造函数
        public DigitalZoomCanvas()
        {
            // Each entry's real region is what the full canvas corresponds to when the next box is
            // mapped, so entries must be pushed in zoom order.
            historyZoomRectList = new List<ZoomRect>();

            MouseLeftButtonDown += new MouseButtonEventHandler(DigitalZoomCanvas_MouseLeftButtonDown);
            MouseMove += new MouseEventHandler(DigitalZoomCanvas_MouseMove);
            MouseLeftButtonUp += new MouseButtonEventHandler(DigitalZoomCanvas_MouseLeftButtonUp);
            MouseRightButtonDown += new MouseButtonEventHandler(DigitalZoomCanvas_MouseRightButtonDown);
        }

        #endregion

        #region 事件区

        #region 事件声明

        /// <summary>
        /// 绘制完成
        /// </summary>
        public event EventHandler FinishDrawing;
        /// <summary>
        /// The sender passed to subscribers is the result tuple, not the canvas, so handlers must
        /// cast sender to Tuple&lt;Rect, bool&gt;.
        /// </summary>
        private void OnFinishDrawing(object obj)
        {
            if (this.FinishDrawing != null)
            {
                FinishDrawing(obj, new EventArgs());
            }
        }

        #endregion

        #region 具体事件

        /// <summary>
        /// 鼠标右击事件
        /// </summary>
        void DigitalZoomCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.rectSelectArea != null)
            {
                (sender as Canvas).Children.Remove(rectSelectArea);
            }
            curZoomRect = null;
            historyZoomRectList.Clear();

            // A default Rect is zero at every field; the false flag tells subscribers that no
            // region was chosen.
            OnFinishDrawing(new Tuple<Rect, bool>(new Rect { }, false));//未返回结果
        }

        /// <summary>
        /// 按下
        /// </summary>
        void DigitalZoomCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //左键按下后就捕获鼠标
            this.CaptureMouse();
            //记录开始点
            this.startPoint = e.GetPosition(sender as Canvas);

            //移除之前已有的区域
            if (this.rectSelectArea != null)
            {
                (sender as Canvas).Children.Remove(rectSelectArea);
            }

            //创建区域
            this.rectSelectArea = new DigitalZoomRectangle();
            // The overlay starts with no size and gets its size from the first mouse move.
            Canvas.SetLeft(rectSelectArea, startPoint.X);
            Canvas.SetTop(rectSelectArea, startPoint.Y);
            (sender as Canvas).Children.Add(rectSelectArea);

            // A fresh ZoomRect stays all zero if the mouse is released without moving, which makes
            // the release handler stop early.
            this.curZoomRect = new ZoomRect();
        }

        /// <summary>
        /// 鼠标移动中
        /// </summary>
        void DigitalZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Any move without the left button held ends the drag, removing the overlay, dropping
            // the pending box and releasing capture.
            if (e.LeftButton != MouseButtonState.Pressed || rectSelectArea == null || curZoomRect == null)
            {
                if (this.rectSelectArea != null)
                {
                    (sender as Canvas).Children.Remove(rectSelectArea);
                }
                curZoomRect = null;
                this.ReleaseMouseCapture();
                return;
            }

            //获取当前点
            Point curPoint = e.GetPosition(sender as Canvas);//当前位置
            // The pointer is kept within 0..Width and 0..Height so the box cannot extend past the
            // canvas even while the mouse is captured outside it.
            if (curPoint.X > this.Width)
                curPoint.X = this.Width;
            if (curPoint.X < 0)
                curPoint.X = 0;
            if (curPoint.Y > this.Height)
                curPoint.Y = this.Height;
            if (curPoint.Y < 0)
                curPoint.Y = 0;


            //绘制区域
            Rect resultRect = new Rect(startPoint, curPoint);//左上右下
            // Rect(Point, Point) normalises the corners, so dragging up-left still gives a
            // positive size: start (100,50) and pointer (40,80) give X 40, Y 50, width 60, height
            // 30.
            double width = resultRect.Width;
            double height = resultRect.Height;
            double x = resultRect.X;
            double y = resultRect.Y;
            rectSelectArea.Width = width;
            rectSelectArea.Height = height;
            Canvas.SetLeft(rectSelectArea, x);
            Canvas.SetTop(rectSelectArea, y);

            //记录当前区域
            curZoomRect.curPoint = new Point(x, y);
            curZoomRect.curWidth = width;
            curZoomRect.curHeight = height;
        }

        /// <summary>
        /// 鼠标左键弹起
        /// </summary>
        void DigitalZoomCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.rectSelectArea != null)
            {
                (sender as Canvas).Children.Remove(rectSelectArea);
            }
            // A click with no drag leaves a zero width or height, and nothing is recorded.
            if (curZoomRect == null || (curZoomRect != null && (curZoomRect.curWidth == 0 || curZoomRect.curHeight == 0)))
            {
                return;
            }
            //换算
            if (historyZoomRectList.Count > 0)//对原图进行修改
            {
                ZoomRect historyLast = historyZoomRectList.LastOrDefault();
                // The scale is canvas pixels per original-image unit of the previous zoom.
                // Example: ActualWidth 800 over a previous realWidth 400 gives xScale 2, so a box
                // at X 200 of width 100 maps to realX previous X plus 100 and realWidth 50.
                double xScale = this.ActualWidth / historyLast.realWidth;
                double yScale = this.ActualHeight / historyLast.realHeight;

                double realX = historyLast.realPoint.X + curZoomRect.curPoint.X / xScale;
                double realY = historyLast.realPoint.Y + curZoomRect.curPoint.Y / yScale;

                curZoomRect.realPoint = new Point(realX, realY);
                curZoomRect.realWidth = curZoomRect.curWidth / xScale;
                curZoomRect.realHeight = curZoomRect.curHeight / yScale;
            }
            else if (curZoomRect != null)
            {
                //原图
                curZoomRect.realPoint = new Point(curZoomRect.curPoint.X, curZoomRect.curPoint.Y);
                // With no history the canvas is taken to show the original image one-to-one, so
                // the real values copy the canvas values.
                curZoomRect.realWidth = curZoomRect.curWidth;
                curZoomRect.realHeight = curZoomRect.curHeight;

            }

            //判断大小，是否需要记录
            if (curZoomRect.realWidth > MINWIDTH && curZoomRect.realHeight > MINHEIGHT)
            {
                // A box that is too small is dropped silently, with no event and no history entry.
                historyZoomRectList.Add(curZoomRect);

                OnFinishDrawing(new Tuple<Rect, bool>(new Rect
                {
                    X = curZoomRect.realPoint.X,
                    Y = curZoomRect.realPoint.Y,
                    Width = curZoomRect.realWidth,
                    Height = curZoomRect.realHeight
                }, true));
            }

            // Clearing the pending box lets a later move end any drag state cleanly.
            curZoomRect = null;

            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// Performs the same mapping as the left-button release but does not release mouse capture.
        /// It derives the real size as canvas size divided by ActualWidth times the previous real
        /// size, which equals dividing by the scale.
        /// </summary>
        void DigitalZoomCanvas_MouseLeave(object sender, MouseEventArgs e)
        {

            if (this.rectSelectArea != null)
            {
                (sender as Canvas).Children.Remove(rectSelectArea);
            }
            if (curZoomRect == null || (curZoomRect != null && (curZoomRect.curWidth == 0 || curZoomRect.curHeight == 0)))
            {
                return;
            }
            //换算
            if (historyZoomRectList.Count > 0)//对原图进行修改
            {
                ZoomRect historyLast = historyZoomRectList.LastOrDefault();
                double xScale = this.ActualWidth / historyLast.realWidth;
                double yScale = this.ActualHeight / historyLast.realHeight;

                double realX = historyLast.realPoint.X + curZoomRect.curPoint.X / xScale;
                double realY = historyLast.realPoint.Y + curZoomRect.curPoint.Y / yScale;

                curZoomRect.realPoint = new Point(realX, realY);
                curZoomRect.realWidth = curZoomRect.curWidth / this.ActualWidth * historyLast.realWidth;
                curZoomRect.realHeight = curZoomRect.curHeight / this.ActualHeight * historyLast.realHeight;
                curZoomRect.realWidth = curZoomRect.realWidth;
                curZoomRect.realHeight = curZoomRect.realHeight;
            }
            else if (curZoomRect != null)
            {
                //原图
                curZoomRect.realPoint = new Point(curZoomRect.curPoint.X, curZoomRect.curPoint.Y);
                curZoomRect.realWidth = curZoomRect.curWidth;
                curZoomRect.realHeight = curZoomRect.curHeight;

            }

            //判断大小，是否需要记录
            if (curZoomRect.realWidth > MINWIDTH && curZoomRect.realHeight > MINHEIGHT)
            {
                historyZoomRectList.Add(curZoomRect);

                OnFinishDrawing(new Tuple<Rect, bool>(new Rect
                {
                    X = curZoomRect.realPoint.X,
                    Y = curZoomRect.realPoint.Y,
                    Width = curZoomRect.realWidth,
                    Height = curZoomRect.realHeight
                }, true));
            }

            curZoomRect = null;
        }

        /// <summary>
        /// Resets the history and reports no result like a right click, but leaves any overlay in
        /// place.
        /// </summary>
        public void DigitalZoomCanvas_cancel()
        {
            curZoomRect = null;
            historyZoomRectList.Clear();

            OnFinishDrawing(new Tuple<Rect, bool>(new Rect { }, false));//未返回结果
        }

        #endregion
        #endregion

    }

    /// <summary>
    /// Holds one zoom box twice: cur* in canvas coordinates at the time it was drawn, and real* in
    /// original-image coordinates, which the next zoom maps through.
    /// </summary>
    public class ZoomRect
    {
        public Point curPoint { get; set; }
        public double curWidth { get; set; }
        public double curHeight { get; set; }

        public Point realPoint { get; set; }
        public double realWidth { get; set; }
        public double realHeight { get; set; }
    }
}
