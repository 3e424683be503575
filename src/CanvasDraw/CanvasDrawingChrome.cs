/*
 * Draws a movable, resizable frame on a Canvas from a templated set of eight edge and corner
 * thumbs, a move thumb and a close area. OnApplyTemplate finds each part, tags each thumb with its
 * ThumbLocation and hooks its drag events. DragDelta picks the edge or edges to change from the
 * thumb's Cursor and Tag, keeps the frame between 0 and XScope/YScope, and skips resize steps that
 * would fall below MinWidth or MinHeight. It then writes the result to the chrome's own
 * Canvas.Left/Top and Width/Height and raises Changed with the previous and new Rect. DragStarted
 * and DragCompleted together raise Completed with the Rect at the start and end of the whole drag,
 * while the canSnapLeft and canSnapTop flags carry state between steps for the left and top edges.
 */
using System;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using System.Windows.Media.Animation;


namespace CanvasDraw
{
    [TemplatePart(Name = "PART_TopLeft", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_TopCenter", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_TopRight", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_CenterRight", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_BottomRight", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_BottomCenter", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_BottomLeft", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_CenterLeft", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_Move", Type = typeof(CanvasDrawingThumb))]
    [TemplatePart(Name = "PART_close", Type = typeof(Canvas))]
    public class CanvasDrawingChrome : Control
    {

        /// <summary>
        /// Each part is looked up by name in OnApplyTemplate and stays null if the template lacks
        /// it; all nine thumbs share the same three drag handlers.
        /// </summary>
        private CanvasDrawingThumb PART_TopLeft;
        private CanvasDrawingThumb PART_TopCenter;
        private CanvasDrawingThumb PART_TopRight;
        private CanvasDrawingThumb PART_CenterRight;
        private CanvasDrawingThumb PART_BottomRight;
        private CanvasDrawingThumb PART_BottomCenter;
        private CanvasDrawingThumb PART_BottomLeft;
        private CanvasDrawingThumb PART_CenterLeft;
        private CanvasDrawingThumb PART_Move;
        
        /// <summary>
        /// A mouse-down on this canvas raises CloseFromChrome.
        /// </summary>
        private Canvas Close;
        /// <summary>
        /// Rect captured at DragStarted and paired with cmptRect in Completed, so listeners see the
        /// net change of the whole drag rather than of one step.
        /// </summary>
        private Rect startRect;
        private Rect cmptRect;
        public static readonly RoutedEvent ChangedEvent;
        public static readonly RoutedEvent CompletedEvent;
        /// <summary>
        /// Right and bottom limits for moving and resizing, set by the owning adorner on each
        /// arrange; both default to 0.
        /// </summary>
        public static readonly DependencyProperty XScopeProperty;
        public static readonly DependencyProperty YScopeProperty;
        public static readonly RoutedEvent CloseFromChromeEvent = EventManager.RegisterRoutedEvent("CloseFromChrome", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(CanvasDrawingChrome));
        static CanvasDrawingChrome()
        {
            #region register event
            ChangedEvent = EventManager.RegisterRoutedEvent("Changed", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(CanvasDrawingChrome));
            CompletedEvent = EventManager.RegisterRoutedEvent("Completed", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(CanvasDrawingChrome));
            #endregion

            #region register dp
            XScopeProperty = DependencyProperty.Register("XScope", typeof(double), typeof(CanvasDrawingChrome), new PropertyMetadata((double)0));
            YScopeProperty = DependencyProperty.Register("YScope", typeof(double), typeof(CanvasDrawingChrome), new PropertyMetadata((double)0));
            #endregion
            // Makes the theme style keyed to this type supply the template that holds the PART_
            // elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CanvasDrawingChrome), new FrameworkPropertyMetadata(typeof(CanvasDrawingChrome)));
        }

        public override void OnApplyTemplate()
        {
            // Tag holds the ThumbLocation that DragDelta casts back to tell which edge a thumb
            // controls; the null checks let a template omit any part.
            PART_TopLeft = this.GetTemplateChild("PART_TopLeft") as CanvasDrawingThumb;
            AddDragEvent(PART_TopLeft);
            if (PART_TopLeft != null) PART_TopLeft.Tag = ThumbLocation.TopLeft;

            PART_TopCenter = this.GetTemplateChild("PART_TopCenter") as CanvasDrawingThumb;
            AddDragEvent(PART_TopCenter);
            if (PART_TopCenter != null) PART_TopCenter.Tag = ThumbLocation.TopCenter;

            PART_TopRight = this.GetTemplateChild("PART_TopRight") as CanvasDrawingThumb;
            AddDragEvent(PART_TopRight);
            if (PART_TopRight != null) PART_TopRight.Tag = ThumbLocation.TopRight;


            PART_CenterRight = this.GetTemplateChild("PART_CenterRight") as CanvasDrawingThumb;
            AddDragEvent(PART_CenterRight);
            if (PART_CenterRight != null) PART_CenterRight.Tag = ThumbLocation.CenterRight;

            PART_BottomRight = this.GetTemplateChild("PART_BottomRight") as CanvasDrawingThumb;
            AddDragEvent(PART_BottomRight);
            if (PART_BottomRight != null) PART_BottomRight.Tag = ThumbLocation.BottomRight;


            PART_BottomCenter = this.GetTemplateChild("PART_BottomCenter") as CanvasDrawingThumb;
            AddDragEvent(PART_BottomCenter);
            if (PART_BottomCenter != null) PART_BottomCenter.Tag = ThumbLocation.BottomCenter;

            PART_BottomLeft = this.GetTemplateChild("PART_BottomLeft") as CanvasDrawingThumb;
            AddDragEvent(PART_BottomLeft);
            if (PART_BottomLeft != null) PART_BottomLeft.Tag = ThumbLocation.BottomLeft;


            PART_CenterLeft = this.GetTemplateChild("PART_CenterLeft") as CanvasDrawingThumb;
            AddDragEvent(PART_CenterLeft);
            if (PART_CenterLeft != null) PART_CenterLeft.Tag = ThumbLocation.CenterLeft;

            PART_Move = this.GetTemplateChild("PART_Move") as CanvasDrawingThumb;
            AddDragEvent(PART_Move);
            // The move thumb is tagged CenterCenter, but DragDelta recognises a move by the
            // SizeAll cursor alone and never reads this tag.
            if (PART_Move != null) PART_Move.Tag = ThumbLocation.CenterCenter;

            Close = this.GetTemplateChild("PART_close") as Canvas;
            if (Close != null)
            {
                Close.MouseDown += new MouseButtonEventHandler(Close_MouseDown);
            }
            base.OnApplyTemplate();
        }

        void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OnCloseFromChrome(null, null);
            // Marks the mouse-down handled so it stops bubbling past the chrome.
            e.Handled = true;
        }

        /// <summary>
        /// Subscribes the three shared handlers; a null part is skipped.
        /// </summary>
        private void AddDragEvent(CanvasDrawingThumb thumb)
        {
            if (thumb != null)
            {
                thumb.DragStarted += new DragStartedEventHandler(DragStarted);
                thumb.DragDelta += new DragDeltaEventHandler(DragDelta);
                thumb.DragCompleted += new DragCompletedEventHandler(DragCompleted);
            }
        }

        private void DragStarted(object sender, DragStartedEventArgs e)
        {

            // Canvas.Left/Top hold the chrome's position in the adorner's canvas, and Width/Height
            // are its explicit size, set by the adorner and by DragDelta.
            double canLeft = (double)GetValue(Canvas.LeftProperty);
            double canTop = (double)GetValue(Canvas.TopProperty);
            startRect = new Rect(new Point(canLeft, canTop), new Size(Width, Height));
        }

        /// <summary>
        /// Held for the whole body of each DragDelta call.
        /// </summary>
        object draglocker = new object();
        /// <summary>
        /// Each step starts from the chrome's current rect, not from startRect, so changes
        /// accumulate step by step. The branch is chosen first by the dragged thumb's Cursor and
        /// then by its Tag; a thumb whose Cursor and Tag match no branch leaves the rect unchanged
        /// but still raises Changed.
        /// </summary>
        private void DragDelta(object sender, DragDeltaEventArgs e)
        {
            lock (draglocker)
            {
                CanvasDrawingThumb _Thumb = sender as CanvasDrawingThumb;
                ThumbLocation _thumblocation = (ThumbLocation)_Thumb.Tag;
                double canLeft = (double)GetValue(Canvas.LeftProperty);
                double canTop = (double)GetValue(Canvas.TopProperty);
                double canWidth = Width;
                double canHeight = Height;

                double finalLeft = canLeft;
                double finalTop = canTop;
                double finalWidth = canWidth;
                double finalHeight = canHeight;

                // Moving keeps the whole frame inside 0..XScope and 0..YScope. Example: with
                // XScope 500, Width 100, Left 380 and HorizontalChange 50, the sum 430 exceeds
                // 400, so Left becomes 400; with HorizontalChange -400 the sum is -20, so Left
                // becomes 0.
                if (_Thumb.Cursor == Cursors.SizeAll)
                {
                    #region move
                    if (e.HorizontalChange + canLeft > XScope - this.Width)
                        finalLeft = XScope - this.Width;
                    else if (e.HorizontalChange + canLeft < 0)
                        finalLeft = 0;
                    else
                        finalLeft = canLeft + e.HorizontalChange;
                    if (e.VerticalChange + canTop > YScope - this.Height)
                        finalTop = YScope - this.Height;
                    else if (e.VerticalChange + canTop < 0)
                        finalTop = 0;
                    else
                        finalTop = canTop + e.VerticalChange;
                    #endregion
                }
                else if (_Thumb.Cursor == Cursors.SizeWE)
                {
                    // A step that would make the width fall below MinWidth is dropped entirely.
                    // Example: with XScope 500, Left 100, Width 300 and change 150, the 450
                    // exceeds 400, so Width is capped at 400 and the right edge sits on XScope.
                    if (_thumblocation == ThumbLocation.CenterRight)
                    {
                        #region CenterRight
                        if (finalWidth + e.HorizontalChange >= this.MinWidth)
                        {
                            if (finalWidth + e.HorizontalChange > XScope - finalLeft)
                                finalWidth = XScope - finalLeft;
                            else finalWidth += e.HorizontalChange;
                        }
                        #endregion
                    }
                    else if (_thumblocation == ThumbLocation.CenterLeft)
                    {
                        #region CenterLeft
                        // Uses canWidth - change because dragging the left edge right shrinks the
                        // frame. Example: Left 20, Width 200, change -30 would put the left at
                        // -10, so if canSnapLeft is true the left snaps to 0, Width grows by the
                        // old Left to 220 and the flag clears. Further steps past the edge then
                        // change nothing until a step lands at 0 or beyond, which sets the flag
                        // again.
                        if (canWidth - e.HorizontalChange >= this.MinWidth)
                        {
                            if (finalLeft + e.HorizontalChange < 0)
                            {
                                if (canSnapLeft)
                                {
                                    finalLeft = 0;
                                    finalWidth += canLeft;
                                    canSnapLeft = false;
                                }
                            }
                            else
                            {
                                finalLeft = finalLeft + e.HorizontalChange;
                                finalWidth = finalWidth - e.HorizontalChange;
                                canSnapLeft = true;
                            }
                        }
                        #endregion
                    }
                }
                else if (_Thumb.Cursor == Cursors.SizeNS)
                {
                    // Same rule as CenterRight on the vertical axis: growth stops with the bottom
                    // edge at YScope.
                    if (_thumblocation == ThumbLocation.BottomCenter)
                    {
                        #region BottomCenter
                        if (finalHeight + e.VerticalChange >= this.MinHeight)
                        {
                            if (finalHeight + e.VerticalChange > YScope - finalTop)
                                finalHeight = YScope - finalTop;
                            else finalHeight += e.VerticalChange;
                        }
                        #endregion
                    }
                    else if (_thumblocation == ThumbLocation.TopCenter)
                    {
                        #region TopCenter
                        // Same snapping rule as CenterLeft, using canSnapTop: Top 15, Height 100
                        // and change -40 snap Top to 0 and Height to 115.
                        if (canHeight - e.VerticalChange >= this.MinHeight)
                        {
                            if (finalTop + e.VerticalChange < 0)
                            {
                                if (canSnapTop)
                                {
                                    finalTop = 0;
                                    finalHeight = finalHeight + canTop;
                                    canSnapTop = false;
                                }
                            }
                            else
                            {
                                finalTop = finalTop + e.VerticalChange;
                                finalHeight = finalHeight - e.VerticalChange;
                                canSnapTop = true;
                            }
                        }
                        #endregion
                    }
                }
                else if (_Thumb.Cursor == Cursors.SizeNESW)
                {
                    // Corner thumbs combine one horizontal and one vertical helper, each with its
                    // own MinWidth or MinHeight check, so one axis can change while the other
                    // axis's step is dropped. The right and bottom helpers read finalLeft and
                    // finalTop, which no corner's other helper changes, so the order of the two
                    // calls does not matter.
                    if (_thumblocation == ThumbLocation.TopRight)
                    {
                        #region TopRight
                        DealDeltaRight(ref finalWidth, e.HorizontalChange, finalLeft);
                        DealDeltaTop(ref finalHeight, ref finalTop, e.VerticalChange, canHeight, canTop);
                        #endregion
                    }
                    else if (_thumblocation == ThumbLocation.BottomLeft)
                    {
                        #region BottomLeft
                        DealDeltaBottom(ref finalHeight, e.VerticalChange, finalTop);
                        DealDeltaLeft(ref finalWidth, ref finalLeft, e.HorizontalChange, canWidth, canLeft);
                        #endregion
                    }
                }
                else if (_Thumb.Cursor == Cursors.SizeNWSE)
                {
                    if (_thumblocation == ThumbLocation.TopLeft)
                    {
                        #region TopLeft
                        DealDeltaTop(ref finalHeight, ref finalTop, e.VerticalChange, canHeight, canTop);
                        DealDeltaLeft(ref finalWidth, ref finalLeft, e.HorizontalChange, canWidth, canLeft);
                        #endregion
                    }
                    else if (_thumblocation == ThumbLocation.BottomRight)
                    {
                        #region BottomRight
                        DealDeltaBottom(ref finalHeight, e.VerticalChange, finalTop);
                        DealDeltaRight(ref finalWidth, e.HorizontalChange, finalLeft);
                        #endregion
                    }
                }
                // Writes the result back to the chrome's own attached position and size; the
                // adorner's Changed handler then copies the same Rect to the adorned control.
                Canvas.SetTop(this, finalTop);
                Canvas.SetLeft(this, finalLeft);
                Width = finalWidth;
                Height = finalHeight;

                // oldRect is the rect before this step only; the start of the whole drag is
                // reported through Completed instead.
                Rect oldRect = new Rect(new Point(canLeft, canTop), new Size(canWidth, canHeight));
                Rect newRect = new Rect(new Point(finalLeft, finalTop), new Size(finalWidth, finalHeight));

                OnChanged(oldRect, newRect);
            }
        }
        private void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            double canLeft = (double)GetValue(Canvas.LeftProperty);
            double canTop = (double)GetValue(Canvas.TopProperty);

            // Reads the rect left by the last DragDelta of this drag; startRect comes from
            // DragStarted of the same drag.
            cmptRect = new Rect(new Point(canLeft, canTop), new Size(Width, Height));
            OnCompleted(startRect, cmptRect);
        }

        /// <summary>
        /// Changes the width by horizontalChange, capped so the right edge stays at or before
        /// XScope; a step below MinWidth leaves finalWidth as it was.
        /// </summary>
        private void DealDeltaRight(ref double finalWidth, double horizontalChange, double finalLeft)
        {
            if (finalWidth + horizontalChange >= this.MinWidth)
            {
                if (finalWidth + horizontalChange > XScope - finalLeft)
                    finalWidth = XScope - finalLeft;
                else finalWidth = finalWidth + horizontalChange;
            }
        }
        /// <summary>
        /// Shares canSnapLeft with the CenterLeft handle, so a snap made by one left-side handle
        /// blocks further growth from another until a delta lands inside the bounds again.
        /// </summary>
        private void DealDeltaLeft(ref double finalWidth, ref double finalLeft, double horizontalChange, double canWidth, double canLeft)
        {
            // canWidth and canLeft are the values before this step; for a left-side corner,
            // finalLeft and finalWidth still equal them here because the other helper only touches
            // the vertical axis.
            if (canWidth - horizontalChange >= this.MinWidth)
            {
                if (finalLeft + horizontalChange < 0)
                {
                    if (canSnapLeft)
                    {
                        finalLeft = 0;
                        finalWidth = finalWidth + canLeft;
                        canSnapLeft = false;
                    }
                }
                else
                {
                    finalLeft = finalLeft + horizontalChange;
                    finalWidth = finalWidth - horizontalChange;
                    canSnapLeft = true;
                }
            }
        }
        /// <summary>
        /// Vertical counterpart of DealDeltaRight: caps the bottom edge at YScope and drops steps
        /// below MinHeight.
        /// </summary>
        private void DealDeltaBottom(ref double finalHeight, double verticalChange, double finalTop)
        {
            if (finalHeight + verticalChange >= this.MinHeight)
            {
                if (finalHeight + verticalChange > YScope - finalTop)
                    finalHeight = YScope - finalTop;
                else finalHeight = finalHeight + verticalChange;
            }
        }
        /// <summary>
        /// Shares canSnapTop with the TopCenter handle, following the same once-only snap rule as
        /// DealDeltaLeft.
        /// </summary>
        private void DealDeltaTop(ref double finalHeight, ref double finalTop, double verticalChange, double canHeight, double canTop)
        {
            // Keeps the bottom edge fixed: moving the top by verticalChange changes the height by
            // the opposite amount, and a snap to 0 adds canTop to the height.
            if (canHeight - verticalChange >= this.MinHeight)
            {
                if (finalTop + verticalChange < 0)
                {
                    if (canSnapTop)
                    {
                        finalTop = 0;
                        finalHeight = finalHeight + canTop;
                        canSnapTop = false;
                    }
                }
                else
                {
                    finalTop = finalTop + verticalChange;
                    finalHeight = finalHeight - verticalChange;
                    canSnapTop = true;
                }
            }
        }
        #region event
        public event RoutedPropertyChangedEventHandler<object> Changed
        {
            add { AddHandler(ChangedEvent, value); }
            remove { RemoveHandler(ChangedEvent, value); }
        }
        /// <summary>
        /// Raised on every drag step from DragDelta with boxed Rects; the adorner re-raises it as
        /// MoveRect.
        /// </summary>
        public virtual void OnChanged(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, ChangedEvent);
            RaiseEvent(args);
        }

        public event RoutedPropertyChangedEventHandler<object> Completed
        {
            add { AddHandler(CompletedEvent, value); }
            remove { RemoveHandler(CompletedEvent, value); }
        }
        /// <summary>
        /// Raised once per drag from DragCompleted with startRect and cmptRect.
        /// </summary>
        public virtual void OnCompleted(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, CompletedEvent);
            RaiseEvent(args);


        }
        #endregion

        #region scopedp

        /// <summary>
        /// Right limit in the same coordinates as Canvas.Left; moving treats XScope - Width as the
        /// largest allowed Left.
        /// </summary>
        public double XScope
        {
            get { return (double)GetValue(XScopeProperty); }
            set { SetValue(XScopeProperty, value); }
        }

        /// <summary>
        /// Bottom limit, used like XScope on the vertical axis.
        /// </summary>
        public double YScope
        {
            get { return (double)GetValue(YScopeProperty); }
            set { SetValue(YScopeProperty, value); }
        }


        #endregion

        #region close chrome 
        public event RoutedPropertyChangedEventHandler<object> CloseFromChrome
        {
            add { AddHandler(CloseFromChromeEvent, value); }
            remove { RemoveHandler(CloseFromChromeEvent, value); }
        }

        /// <summary>
        /// Raised with null values by a mouse-down on the close canvas; the adorner subscribes to
        /// it.
        /// </summary>
        public virtual void OnCloseFromChrome(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, CloseFromChromeEvent);
            RaiseEvent(args);
        }
        #endregion
        /// <summary>
        /// 更新chrome的位置
        /// </summary>
        /// <param name="rect"></param>
        public void UpdateLocation(Rect rect)
        {
            // Sets position and size directly, with no check against XScope/YScope and no Changed
            // event.
            Canvas.SetTop(this, rect.Top);
            Canvas.SetLeft(this, rect.Left);
            Width = rect.Width;
            Height = rect.Height;
        }
        /// <summary>
        /// Both start false, so a step that would cross the left or top edge snaps only after at
        /// least one in-bounds step on that side has set the flag.
        /// </summary>
        private bool canSnapLeft = false;
        private bool canSnapTop = false;

    }
}
