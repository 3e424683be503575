/*
 * Puts an editable frame over a control placed on a Canvas. The constructor copies the control's
 * Canvas position and size into a CanvasDrawingChrome, which sits on a private Canvas that is this
 * adorner's single visual child. Each drag step of the chrome is copied back onto the control's
 * Canvas.Left, Canvas.Top, Width and Height and then re-raised as MoveRect. The end of a drag is
 * re-raised as MoveCompeleted, and the mouse leaving the chrome as MouseLeaveChrome. The chrome's
 * close area closes the control when it is an InformationRectangle, and each arrange passes the
 * adorner's size to the chrome as the bounds its drags are kept within.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CanvasDraw
{
    public class CanvasDrawingAdorner : Adorner
    {
        /// <summary>
        /// Holds only _canvas; VisualChildrenCount and GetVisualChild expose it so WPF lays out,
        /// renders and hit-tests it as this adorner's child.
        /// </summary>
        VisualCollection _visualCollection;
        Canvas _canvas;
        CanvasDrawingChrome _chrome;
        /// <summary>
        /// The adorned control whose Canvas position and size follow the chrome; exposed read-only
        /// as RelativeRect.
        /// </summary>
        private Control relativeRect;

        /// <summary>
        /// Raised after every drag step, once the control has already been moved; OldValue and
        /// NewValue are Rects boxed as object.
        /// </summary>
        public static readonly RoutedEvent MoveRectEvent = EventManager.RegisterRoutedEvent("MoveRect", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(CanvasDrawingAdorner));

        /// <summary>
        /// Raised once per drag with the Rect at drag start and the Rect at drag end.
        /// </summary>
        public static readonly RoutedEvent MoveCompeletedEvent = EventManager.RegisterRoutedEvent("MoveCompeleted", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(CanvasDrawingAdorner));

        public static readonly RoutedEvent MouseLeaveChromeEvent = EventManager.RegisterRoutedEvent("MouseLeaveChrome", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(CanvasDrawingAdorner));

        public CanvasDrawingAdorner(UIElement adornedElement, Control rectangle)
            : base(adornedElement)
        {
            this.relativeRect = rectangle;
            // Canvas.GetLeft and GetTop read the control's attached position and ActualWidth and
            // ActualHeight its laid-out size, so the chrome starts exactly over the control.
            Rect Moverect = new Rect(Canvas.GetLeft(rectangle), Canvas.GetTop(rectangle), rectangle.ActualWidth, rectangle.ActualHeight);
            _visualCollection = new VisualCollection(this);
            _canvas = new Canvas();
            _chrome = new CanvasDrawingChrome();

            // Needed for SetFocus, because Focus does nothing on an element that is not focusable.
            _chrome.Focusable = true;
            _chrome.SetValue(Canvas.LeftProperty, Moverect.Left);
            _chrome.SetValue(Canvas.TopProperty, Moverect.Top);
            _chrome.Width = Moverect.Width;
            _chrome.Height = Moverect.Height;

            _chrome.Changed += new RoutedPropertyChangedEventHandler<object>(_chrome_Changed);
            _chrome.Completed += new RoutedPropertyChangedEventHandler<object>(_chrome_Completed);
            _chrome.CloseFromChrome += new RoutedPropertyChangedEventHandler<object>(_chrome_CloseFromChrome);
            _canvas.Children.Add(_chrome);

            _chrome.MouseLeave += new System.Windows.Input.MouseEventHandler(_chrome_MouseLeave);
            _chrome.MouseEnter += new System.Windows.Input.MouseEventHandler(_chrome_MouseEnter);
            _chrome.LostFocus += new RoutedEventHandler(_chrome_LostFocus);


            _visualCollection.Add(_canvas);
        }

        void _chrome_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        void _chrome_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        void _chrome_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Passes no values, so MouseLeaveChrome handlers get null OldValue and NewValue.
            OnMouseLeaveChrome(null, null);
        }

        private void _chrome_CloseFromChrome(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only an InformationRectangle can close itself; for any other control the close click
            // does nothing here.
            if (this.RelativeRect as InformationRectangle != null)
            {
                ((InformationRectangle)this.RelativeRect).OnCloseSelf(null, null);
            }
        }
        void _chrome_Changed(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // e.NewValue is the chrome's already bounded Rect; copying it here makes the control
            // track the frame during the drag, before any MoveRect handler runs.
            RelativeRect.SetValue(Canvas.LeftProperty, ((Rect)e.NewValue).Left);
            RelativeRect.SetValue(Canvas.TopProperty, ((Rect)e.NewValue).Top);
            RelativeRect.Width = ((Rect)e.NewValue).Width;
            RelativeRect.Height = ((Rect)e.NewValue).Height;
            OnMoveRect(e.OldValue, e.NewValue);
        }

        void _chrome_Completed(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            OnMoveCompeleted(e.OldValue, e.NewValue);
        }
        protected override int VisualChildrenCount
        {
            get
            {
                return _visualCollection.Count;
            }
        }

        public Control RelativeRect
        {
            get { return relativeRect; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualCollection[index];
        }
        protected override Size MeasureOverride(Size constraint)
        {

            return base.MeasureOverride(constraint);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            //传递三当前画布的宽，以确定chrome的阈值
            _canvas.Arrange(new Rect(finalSize));
            // XScope and YScope become the right and bottom limits that the chrome's DragDelta
            // checks against; until the first arrange they stay at their default of 0.
            _chrome.XScope = _canvas.ActualWidth;
            _chrome.YScope = _canvas.ActualHeight;
            return base.ArrangeOverride(finalSize);
        }



        public event RoutedPropertyChangedEventHandler<object> MoveRect
        {
            add { AddHandler(MoveRectEvent, value); }
            remove { RemoveHandler(MoveRectEvent, value); }
        }

        public virtual void OnMoveRect(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, MoveRectEvent);
            RaiseEvent(args);
        }

        public event RoutedPropertyChangedEventHandler<object> MoveCompeleted
        {
            add { AddHandler(MoveCompeletedEvent, value); }
            remove { RemoveHandler(MoveCompeletedEvent, value); }
        }

        public virtual void OnMoveCompeleted(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, MoveCompeletedEvent);
            RaiseEvent(args);
        }

        public void UpdateChromeLocation(Rect rect)
        {
            // Moves the chrome without raising Changed, so the control is not written to and
            // MoveRect is not raised.
            if (_chrome != null)
                _chrome.UpdateLocation(rect);
        }

        public event RoutedPropertyChangedEventHandler<object> MouseLeaveChrome
        {
            add { AddHandler(MouseLeaveChromeEvent, value); }
            remove { RemoveHandler(MouseLeaveChromeEvent, value); }
        }

        public virtual void OnMouseLeaveChrome(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, MouseLeaveChromeEvent);
            RaiseEvent(args);
        }

        public void SetFocus()
        {
            _chrome.Focus();
        }
    }
}
