/*
 * A templated WPF control that draws one labelled box on a canvas, with a close part and three
 * text labels for an index, a maximum and a minimum. The owner sizes and places it with
 * SetRectByBorder. ReArrangeTextBox then lays the labels out around the box as one row, two rows
 * or a stack, depending on the box width and on the room left below it in the parent
 * DrawingCanvas. OnApplyTemplate binds the named template parts, and later size changes of the max
 * and min labels rerun that layout with the last rectangle stored in Border. A click on the close
 * part raises the bubbling CloseSelf routed event for an ancestor to handle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CanvasDraw
{
    [TemplatePart(Name = "PART_area", Type = typeof(System.Windows.Controls.Border))]
    [TemplatePart(Name = "PART_close", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_idxText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_maxText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_minText", Type = typeof(TextBlock))]
    public class InformationRectangle : Control
    {
        /// <summary>
        /// The PART_area element from the template, or null if the template has no Border with that
        /// name.
        /// </summary>
        public Border Rectangle;
        /// <summary>
        /// Last rectangle passed to ReArrangeTextBox, reused when a label's size changes; it is a
        /// Rect value, not the Border element held in Rectangle.
        /// </summary>
        public Rect Border;
        Canvas Close;
        public CanvasDrawingAdorner adorner;
        TextBlock idx_Text;
        TextBlock max_Text;
        TextBlock min_Text;
        /// <summary>
        /// Sizes the control to the rectangle and pins its top-left corner on the parent Canvas. It
        /// does not update the Border field, so labels are laid out again only when
        /// ReArrangeTextBox is called or a label resizes.
        /// </summary>
        public void SetRectByBorder(Rect rect)
        {
            Width = rect.Width;
            Height = rect.Height;

            Canvas.SetLeft(this, rect.Left);
            Canvas.SetTop(this, rect.Top);
        }
        /// <summary>
        /// Overriding the default style key makes WPF look up a theme style keyed to this type,
        /// whose template OnApplyTemplate then searches for the named parts.
        /// </summary>
        static InformationRectangle()
        {
            //这两行是为了能够完全自定义InformationRectangle
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InformationRectangle),
                new FrameworkPropertyMetadata(typeof(InformationRectangle)));
        }

        /// <summary>
        /// Each part is optional: a missing or differently typed part gives null and its handlers
        /// are skipped, and ReArrangeTextBox lays nothing out unless all three labels were found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            //获得模板
            Rectangle = this.GetTemplateChild("PART_area") as Border;
            //获得关闭按钮
            Close = this.GetTemplateChild("PART_close") as Canvas;
            if (Close != null)
            {
                Close.MouseDown += new MouseButtonEventHandler(Close_MouseDown);
            }
            idx_Text = this.GetTemplateChild("PART_idxText") as TextBlock;
            if (idx_Text != null)
            {
                idx_Text.MouseDown += _MouseDown;
            }
            max_Text = this.GetTemplateChild("PART_maxText") as TextBlock;
            if (max_Text != null)
            {
                max_Text.MouseDown += _MouseDown;
                // Only the max and min labels trigger a relayout when they resize; a size change
                // of the index label alone does not.
                max_Text.SizeChanged += Text_SizeChanged;
            }
            min_Text = this.GetTemplateChild("PART_minText") as TextBlock;
            if (min_Text != null)
            {
                min_Text.MouseDown += _MouseDown;
                min_Text.SizeChanged += Text_SizeChanged;
            }
        }
        /// <summary>
        /// Reruns the layout with the stored Border rectangle, which is an empty Rect until
        /// ReArrangeTextBox has been called once.
        /// </summary>
        private void Text_SizeChanged(object sender, SizeChangedEventArgs e)
        {
                ReArrangeTextBox(Border);
        }
        private void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //删除
            OnCloseSelf(null, null);
            // Marking the press handled stops it bubbling further, so the MouseDown handlers of
            // ancestors do not also react to a click on the close part.
            e.Handled = true;
        }
        /// <summary>
        /// Leaves the event unhandled, so a press on any label keeps bubbling up to the parent's
        /// handlers.
        /// </summary>
        private void _MouseDown(object sender, MouseButtonEventArgs e)
        {
            //拖动操作由上层抛出
        }
        /// <summary>
        /// 判断当前的标注是否被选中
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
                    DependencyProperty.Register("IsSelected", typeof(bool), typeof(InformationRectangle),
                                                 new PropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        #region 关闭自身的事件改变
        public static readonly RoutedEvent CloseSelfEvent =
                   EventManager.RegisterRoutedEvent("CloseSelf",
                                    RoutingStrategy.Bubble,
                                    typeof(RoutedPropertyChangedEventHandler<object>),
                                    typeof(InformationRectangle));
        public event RoutedPropertyChangedEventHandler<object> CloseSelf
        {
            add { AddHandler(CloseSelfEvent, value); }
            remove { RemoveHandler(CloseSelfEvent, value); }
        }
        /// <summary>
        /// Wraps both values in RoutedPropertyChangedEventArgs and raises CloseSelf from this
        /// control; the close part passes null for both.
        /// </summary>
        public virtual void OnCloseSelf(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> arg =
                           new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, CloseSelfEvent);
            RaiseEvent(arg);
        }
        #endregion

        #region 可见范围
        public static readonly DependencyProperty HorizontalScopeProperty =
                    DependencyProperty.Register("HorizontalScope", typeof(double), typeof(InformationRectangle),
                                                 new PropertyMetadata((double)0));
        public double HorizontalScope
        {
            get { return (double)GetValue(HorizontalScopeProperty); }
            set { SetValue(HorizontalScopeProperty, value); }
        }
        public static readonly DependencyProperty VerticalScopeProperty =
            DependencyProperty.Register("VerticalScope", typeof(double), typeof(InformationRectangle),
                                         new PropertyMetadata((double)0));
        public double VerticalScope
        {
            get { return (double)GetValue(VerticalScopeProperty); }
            set { SetValue(VerticalScopeProperty, value); }
        }
        #endregion

        #region 文本内容
        public static readonly DependencyProperty IdxTextProperty =
                    DependencyProperty.Register("IdxText", typeof(string), typeof(InformationRectangle),
                                                 new PropertyMetadata(""));
        public string IdxText
        {
            get { return (string)GetValue(IdxTextProperty); }
            set { SetValue(IdxTextProperty, value); }
        }
        public static readonly DependencyProperty MaxTextProperty =
            DependencyProperty.Register("MaxText", typeof(string), typeof(InformationRectangle),
                                         new PropertyMetadata("Max: - - "));
        public string MaxText
        {
            get { return (string)GetValue(MaxTextProperty); }
            set { SetValue(MaxTextProperty, value); }
        }
        public static readonly DependencyProperty MinTextProperty =
            DependencyProperty.Register("MinText", typeof(string), typeof(InformationRectangle),
                                         new PropertyMetadata("Min: - - "));
        public string MinText
        {
            get { return (string)GetValue(MinTextProperty); }
            set { SetValue(MinTextProperty, value); }
        }
        public void ReArrangeTextBox(Rect rect)
        {
            // The rectangle is stored before the part check, so a later SizeChanged relayout uses
            // it even when this call returns early.
            Border = rect;
            double selfLeft = Canvas.GetLeft(this);
            double selfTop = Canvas.GetTop(this);
            // The branches below read this canvas's height and width, so the control is expected
            // to be a direct child of a DrawingCanvas.
            DrawingCanvas canvas = this.Parent as DrawingCanvas;
            if (max_Text == null || min_Text == null || idx_Text == null)
            {
                return;
            }
            // These sizes come from the last layout pass, so a label whose text just changed is
            // measured at its old size until its SizeChanged event reruns this method.
            double maxTextWidth = max_Text.ActualWidth;
            double minTextWidth = min_Text.ActualWidth;
            double idxTextWidth = idx_Text.ActualWidth;
            double maxTextHeight = max_Text.ActualHeight;
            double minTextHeight = min_Text.ActualHeight;
            double idxTextHeight = idx_Text.ActualHeight;

            // Canvas honours Top over Bottom when both are set, so both are cleared first and each
            // branch then sets exactly one of them per label, leaving no anchor from an earlier
            // layout.
            Canvas.SetTop(max_Text, double.NaN);
            Canvas.SetTop(min_Text, double.NaN);
            Canvas.SetTop(idx_Text, double.NaN);
            Canvas.SetBottom(max_Text, double.NaN);
            Canvas.SetBottom(min_Text, double.NaN);
            Canvas.SetBottom(idx_Text, double.NaN);

            //如果都能放的话
            if (maxTextWidth + minTextWidth + idxTextWidth + 15 < rect.Width)
            {
                //测温框下方够的话
                if (selfTop + Height + maxTextHeight <= canvas.ActualHeight)
                {
                    // All three labels fit in one row with 15 pixels to spare: widths 30, 60 and
                    // 60 need 165, so a 200-wide box qualifies. A negative Bottom equal to the
                    // index label's height hangs the row just below the box when it fits inside
                    // the canvas; otherwise a negative Top puts it just above.
                    Canvas.SetBottom(idx_Text, -idx_Text.ActualHeight);
                    Canvas.SetBottom(max_Text, -idx_Text.ActualHeight);
                    Canvas.SetBottom(min_Text, -idx_Text.ActualHeight);
                }
                else
                {
                    Canvas.SetTop(idx_Text, -idx_Text.ActualHeight);
                    Canvas.SetTop(max_Text, -idx_Text.ActualHeight);
                    Canvas.SetTop(min_Text, -idx_Text.ActualHeight);
                }
                // Index sits at the left edge and min at the right edge, with max 5 pixels before
                // min: for a box 200 wide with both values 60 wide, min starts at 140 and max at
                // 75.
                Canvas.SetLeft(idx_Text, 0);
                Canvas.SetLeft(max_Text, rect.Width - minTextWidth - maxTextWidth-5);
                Canvas.SetLeft(min_Text, rect.Width - minTextWidth);
                return;
            }
            //如果不能所有都放
            //放得下Min和Max
            if (maxTextWidth + minTextWidth + 15 < rect.Width)
            {
                //测温框下方够的话
                if (selfTop + Height + maxTextHeight <= canvas.ActualHeight)
                {
                    // Only max and min fit side by side. The index label sits inside the box at
                    // its bottom edge with the max and min row just below it, or, without room
                    // below, inside at the top with the row just above.
                    Canvas.SetBottom(idx_Text, 0);
                    Canvas.SetBottom(max_Text, -idx_Text.ActualHeight);
                    Canvas.SetBottom(min_Text, -idx_Text.ActualHeight);
                }
                else
                {
                    Canvas.SetTop(idx_Text, 0);
                    Canvas.SetTop(max_Text, -idx_Text.ActualHeight);
                    Canvas.SetTop(min_Text, -idx_Text.ActualHeight);
                }

                Canvas.SetLeft(idx_Text, 0);
                Canvas.SetLeft(max_Text, 0);
                // Max starts at the box's left edge and min follows it after a 5-pixel gap.
                Canvas.SetLeft(min_Text, maxTextWidth + 5);
            }
            else
            {
                //测温框下方够的话
                if (selfTop + Height + maxTextHeight + minTextHeight <= canvas.ActualHeight)
                {
                    // Neither row fits, so the labels are stacked: index inside the box, max one
                    // index-height outside it and min beyond max. The room below is checked
                    // against the max and min heights together.
                    Canvas.SetBottom(idx_Text, 0);
                    Canvas.SetBottom(max_Text, -idx_Text.ActualHeight);
                    Canvas.SetBottom(min_Text, -(idx_Text.ActualHeight + max_Text.ActualHeight));
                }
                else
                {
                    Canvas.SetTop(idx_Text, 0);
                    Canvas.SetTop(max_Text, -idx_Text.ActualHeight);
                    Canvas.SetTop(min_Text, -(idx_Text.ActualHeight + max_Text.ActualHeight));
                }
                // All three labels share one left offset, based on the widest of them.
                double widestTextWidth = Math.Max(Math.Max(maxTextWidth, minTextWidth), idxTextWidth);
                //如果超出右边就左移
                double overflowLeft = canvas.ActualWidth - selfLeft - widestTextWidth;
                // Only a negative result is kept, moving the labels left just far enough to stay
                // inside the canvas. On an 800-wide canvas with the box at 760 and a 70-wide label
                // the offset is -30; with the box at 700 it would be +30 and is clamped to 0.
                if (overflowLeft > 0)
                    overflowLeft = 0;

                Canvas.SetLeft(idx_Text, overflowLeft);
                Canvas.SetLeft(max_Text, overflowLeft);
                Canvas.SetLeft(min_Text, overflowLeft);
            }


        }
        #endregion

        #region 报警状态
        //报警状态
        public static readonly DependencyProperty IsAlarmProperty =
                    DependencyProperty.Register("IsAlarm", typeof(bool), typeof(InformationRectangle),
                                                 new PropertyMetadata(false));
        public bool IsAlarm
        {
            get { return (bool)GetValue(IsAlarmProperty); }
            set { SetValue(IsAlarmProperty, value); }
        }
        #endregion
        public bool IsUsable;
    }
}
