/*
 * A vertical temperature range control: a palette strip with two value pointers and shaded bands
 * for an upper and lower limit, a second pair of draggable pointers for a wide range, and three
 * radio buttons that each pick a palette image. Dependency properties carry values in, and their
 * change callbacks move the pointers through UpdatePointer and UpdateWidePointer, which map a
 * value to a pixel height using the range held in maxBox and minBox. Radio checks, clicks on the
 * drawn outlines and Index changes all meet in UpdatePath, which highlights one outline, swaps the
 * palette image and raises SelectedIndexChanged. Size changes redraw the outlines and reposition
 * every pointer, and pointer drags turn pixel movement back into WideUpperValue and WideLowerValue
 * and raise WideValueChanged.
 */
using PCB.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PCB_Client
{
    public partial class TemperatureSlider : UserControl
    {
        /// <summary>
        /// UpperValue drives MaxPointer and LowerValue drives MinPointer; WPF runs their callbacks
        /// only when the value actually changes, so setting the same number again does not move a
        /// pointer.
        /// </summary>
        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(TemperatureSlider), new PropertyMetadata(1.0, OnUpperValueChanged));
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(TemperatureSlider), new PropertyMetadata(0.0, OnLowerValueChanged));
        /// <summary>
        /// The callback does not run for the default of 2, so the palette shown at start comes from
        /// whichever radio button is checked when Loaded fires, not from this default.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(TemperatureSlider), new PropertyMetadata(2, OnIndexChanged));
        /// <summary>
        /// The routed events registered here bubble, and handlers receive the old and new values
        /// boxed as object.
        /// </summary>
        public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent("SelectedIndexChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(TemperatureSlider));
        /// <summary>
        /// MaxValue and MinValue are written through to maxBox and minBox, and those boxes, not
        /// these properties, supply the range that both pointer layouts divide by.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(TemperatureSlider), new PropertyMetadata(200.0, OnMaxValueChanged));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(TemperatureSlider), new PropertyMetadata(0.0, OnMinValueChanged));
        public static readonly RoutedEvent MaxValueChangedEvent = EventManager.RegisterRoutedEvent("MaxValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(TemperatureSlider));
        /// <summary>
        /// Both wide values share one callback, so a change to either repositions both wide
        /// pointers.
        /// </summary>
        public static readonly DependencyProperty WideUpperValueProperty = DependencyProperty.Register("WideUpperValue", typeof(double), typeof(TemperatureSlider), new PropertyMetadata(0.0, OnWideValueChanged));
        public static readonly DependencyProperty WideLowerValueProperty = DependencyProperty.Register("WideLowerValue", typeof(double), typeof(TemperatureSlider), new PropertyMetadata(0.0, OnWideValueChanged));
        public static readonly DependencyProperty IsWideModeProperty = DependencyProperty.Register("IsWideMode", typeof(bool), typeof(TemperatureSlider), new PropertyMetadata(false, OnIsWideModeChanged));

        public static readonly RoutedEvent WideValueChangedEvent = EventManager.RegisterRoutedEvent("WideValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(TemperatureSlider));

        /// <summary>
        /// One outline per palette, each tagged with the same string UpdatePath switches on: "0",
        /// "1" and "2".
        /// </summary>
        Path path_whitehot;
        Path path_hotmetal;
        Path path_rainbow;
        double strokeThickness = 1.5;
        /// <summary>
        /// The full-alpha brush strokes the selected outline; the same color at alpha 0x20 strokes
        /// the other two.
        /// </summary>
        SolidColorBrush strokeBrushFF = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0x02, 0xBA, 0xFD));
        SolidColorBrush strokeBrush20 = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x20, 0x02, 0xBA, 0xFD));
        /// <summary>
        /// Radius and diameter of the circle drawn around each button center, here 14.5 and 29;
        /// width is the thickness of every band and of the shared stem.
        /// </summary>
        double radius = 7.25 * 2;
        double diameter = 7.25 * 4;
        double width = 9;

        public TemperatureSlider()
        {
            // LoadPath adds to _canvas, which exists only after InitializeComponent has built the
            // XAML tree.
            InitializeComponent();
            LoadPath();
            whitehot.Checked += Radio_Checked;
            rainbow.Checked += Radio_Checked;
            hotmetal.Checked += Radio_Checked;
            Loaded += TemperatureSlider_Loaded;
            SizeChanged += TemperatureSlider_SizeChanged;
            // The boxes feed MaxValue and MinValue; only the max side also raises MaxValueChanged.
            minBox.ValueChanged += MinBox_ValueChanged;
            maxBox.ValueChanged += MaxBox_ValueChanged;
            UpperPointer.DragDelta += UpperPointer_DragDelta;
            LowerPointer.DragDelta += LowerPointer_DragDelta;
        }

        /// <summary>
        /// Drags the lower wide pointer vertically, keeps it between the upper pointer and the
        /// palette bottom, and moves WideLowerValue by the matching amount.
        /// </summary>
        private void LowerPointer_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var wideMode = this.IsWideMode;
            (this.DataContext as MainViewModel).DeviceVM.IsAdjustWideTemp = false;
            var lastValue = this.WideLowerValue;
            var pointerHeight = LowerPointer.ActualHeight / 2;
            var top = Canvas.GetTop(LowerPointer);
            var upperTop = Canvas.GetTop(UpperPointer);
            var offset = e.VerticalChange;
            // Pixels become value units in proportion to the palette height. Example: a 200 px
            // palette over 0..200 makes each pixel one degree, so a 10 px drag moves the value by
            // 10.
            var offsetValue = offset / ColorPalette.ActualHeight * Math.Abs(this.MaxValue - this.MinValue);

            // The lower pointer may not pass above the upper one; at that limit both values become
            // equal and the pointers share one top.
            if (top + offset < upperTop)
            {
                this.WideLowerValue = WideUpperValue;
                top = upperTop;
            }
            else if (top + offset + pointerHeight > ColorPalette.ActualHeight)
            {
                // When the pointer center would pass the palette bottom, the value pins to
                // MinValue and the pointer center sits on the bottom edge.
                this.WideLowerValue = this.MinValue;
                top = ColorPalette.ActualHeight - pointerHeight;
            }
            else
            {
                // VerticalChange is positive when dragging down, and down means colder, so the
                // value is reduced.
                top += offset;
                this.WideLowerValue = this.WideLowerValue - offsetValue;
            }

            // Setting WideLowerValue above already ran UpdateWidePointer, which placed the pointer
            // from the value; this line then puts it at the position computed from the drag.
            Canvas.SetTop(LowerPointer, top);
            // This is the instance overload that raises the routed WideValueChanged event, not the
            // static property callback of the same name.
            OnWideValueChanged(lastValue, this.WideLowerValue);
        }

        /// <summary>
        /// Mirror of the lower-pointer drag: the upper pointer stays between the palette top and
        /// the lower pointer, and WideUpperValue follows the pixel movement.
        /// </summary>
        private void UpperPointer_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var wideMode = this.IsWideMode;
            var lastValue = this.WideUpperValue;
            var pointerHeight = UpperPointer.ActualHeight / 2;
            var top = Canvas.GetTop(UpperPointer);
            var lowerTop = Canvas.GetTop(LowerPointer);
            var offset = e.VerticalChange;
            var offsetValue = offset / ColorPalette.ActualHeight * Math.Abs(this.MaxValue - this.MinValue);

            // When the pointer center would rise above the palette top, the value pins to MaxValue
            // and the center rests on the top edge at -pointerHeight.
            if (top + offset + pointerHeight < 0)
            {
                this.WideUpperValue = MaxValue;
                top = -pointerHeight;
            }
            else if (top + offset > lowerTop)
            {
                // The upper pointer may not drop below the lower one; the value is then made equal
                // to WideLowerValue.
                this.WideUpperValue = this.WideLowerValue;
                top = lowerTop;
            }
            else
            {
                top += offset;
                this.WideUpperValue = this.WideUpperValue - offsetValue;
            }
            Canvas.SetTop(UpperPointer, top);
            OnWideValueChanged(lastValue, this.WideUpperValue);
        }

        private void MaxBox_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // When the value differs, the MaxValue callback writes maxBox, raises MaxValueChanged
            // and repositions the wide pointers; the line after then raises MaxValueChanged with
            // the box's own old and new values.
            this.MaxValue = (double)e.NewValue;
            OnMaxValueChanged(e.OldValue, e.NewValue);
        }

        private void MinBox_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Setting MinValue writes minBox and repositions the wide pointers; no routed event
            // exists for the minimum.
            this.MinValue = (double)e.NewValue;
        }

        private void TemperatureSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // The three checks run in order, so if more than one button reports checked, the last
            // one here decides the palette.
            if (whitehot.IsChecked == true) { UpdatePath("0"); }
            if (hotmetal.IsChecked == true) { UpdatePath("1"); }
            if (rainbow.IsChecked == true) { UpdatePath("2"); }
        }

        /// <summary>
        /// Builds the three outline paths once; their geometry stays empty until the first
        /// SizeChanged computes it from the laid-out buttons.
        /// </summary>
        private void LoadPath()
        {
            path_whitehot = new Path { Tag = "0" };
            path_whitehot.Stroke = strokeBrushFF;
            path_whitehot.StrokeThickness = strokeThickness;
            // A transparent fill, unlike no fill, is hit-testable in WPF, so a click anywhere
            // inside an outline raises MouseDown.
            path_whitehot.Fill = Brushes.Transparent;
            path_whitehot.MouseDown += Path_MouseDown;

            path_hotmetal = new Path { Tag = "1" };
            path_hotmetal.Stroke = strokeBrushFF;
            path_hotmetal.StrokeThickness = strokeThickness;
            path_hotmetal.Fill = Brushes.Transparent;
            path_hotmetal.MouseDown += Path_MouseDown;

            path_rainbow = new Path { Tag = "2" };
            path_rainbow.Stroke = strokeBrushFF;
            path_rainbow.StrokeThickness = strokeThickness;
            path_rainbow.Fill = Brushes.Transparent;
            path_rainbow.MouseDown += Path_MouseDown;

            this._canvas.Children.Add(path_whitehot);
            this._canvas.Children.Add(path_hotmetal);
            this._canvas.Children.Add(path_rainbow);
        }

        /// <summary>
        /// Geometry depends on where the buttons land after layout, so every resize rebuilds all
        /// three outlines and then repositions both pointer pairs against the new palette height.
        /// </summary>
        public void TemperatureSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The top-center of the toggle group, in rootLayout coordinates, is the joint where
            // each band leaves the shared stem.
            var toggleGroupCenter = toggleGroup.TranslatePoint(new Point(toggleGroup.ActualWidth / 2, 0), rootLayout);

            var whitehotCenter = whitehot.TranslatePoint(whitehot.GetCircleCenterPoint(), rootLayout);
            var hotmetalCenter = hotmetal.TranslatePoint(hotmetal.GetCircleCenterPoint(), rootLayout);
            var rainbowCenter = rainbow.TranslatePoint(rainbow.GetCircleCenterPoint(), rootLayout);

            // All three outlines are drawn from the same joint, so their stems overlap and only
            // the z-order set in UpdatePath decides which one shows on top.
            drawWhitehotPath(toggleGroupCenter, whitehotCenter, hotmetalCenter);

            drawRainbowPath(toggleGroupCenter, rainbowCenter, hotmetalCenter);

            drawhotmetalPath(toggleGroupCenter, hotmetalCenter);
            // Both pointer layouts scale by ColorPalette.ActualHeight, which has just changed, so
            // both must be recomputed.
            UpdatePointer();
            UpdateWidePointer();

        }
        //白热
        private void drawWhitehotPath(Point center, Point baseCenter, Point exCenter)
        {
            // Union of a circle around the whitehot button, a curved band of width 9 from the stem
            // joint down to that button, and the stem rectangle from the top to the joint.
            var geometry = new CombinedGeometry();
            geometry.GeometryCombineMode = GeometryCombineMode.Union;
            geometry.Geometry1 = new EllipseGeometry(new Rect(baseCenter.X - radius, baseCenter.Y - radius, diameter, diameter));

            // The connector leaves the shared stem at 30 degrees: cos = 0.866, sin = 0.5. With
            // length 20 and width 9, the outer arc radius is 29, giving outerOffsetX = 29 × 0.134 ≈
            // 3.9 and outerOffsetY = 14.5; the inner arc radius is 20, and midOffsetX/midOffsetY use
            // 24.5, giving about 3.3 and 12.25.
            var angle = Math.PI / 6;
            var length = 20;
            var midOffsetX = (length + width / 2) * (1 - Math.Cos(angle));
            var midOffsetY = (length + width / 2) * (Math.Sin(angle));

            var edgeOffsetX = width / 2 * Math.Cos(angle);
            var edgeOffsetY = width / 2 * Math.Sin(angle);
            var outerOffsetX = (length + width) * (1 - Math.Cos(angle));
            var outerOffsetY = (length + width) * (Math.Sin(angle));

            var bandGeometry = new PathGeometry();
            var bandFigure = new PathFigure();
            // The band starts on the right edge of the stem at the joint and curves toward smaller
            // X, so the whitehot button lies to the left of the stem.
            bandFigure.StartPoint = new Point(center.X + width / 2, center.Y);
            var outerArc = new ArcSegment(new Point(center.X + width / 2 - outerOffsetX, center.Y + outerOffsetY), new Size(width + length, width + length), 0, false, SweepDirection.Clockwise, true); bandFigure.Segments.Add(outerArc);
            // The two straight lines cross the button center at right angles to the band
            // direction, offset by half the width: 4.5 × cos 30° ≈ 3.9 in X and 4.5 × sin 30° =
            // 2.25 in Y.
            var edgeToButton = new LineSegment(new Point(baseCenter.X + edgeOffsetX, baseCenter.Y + edgeOffsetY), true); bandFigure.Segments.Add(edgeToButton);
            var edgeAcross = new LineSegment(new Point(baseCenter.X - edgeOffsetX, baseCenter.Y - edgeOffsetY), true); bandFigure.Segments.Add(edgeAcross);
            var edgeBack = new LineSegment(new Point(center.X - width / 2 - midOffsetX, center.Y + midOffsetY), true); bandFigure.Segments.Add(edgeBack);
            // The inner arc of radius 20 closes the figure back on the left edge of the stem, so
            // the band keeps a steady 9 px width around the bend.
            var innerArc = new ArcSegment(new Point(center.X - width / 2, center.Y), new Size(length, length), 0, false, SweepDirection.Counterclockwise, true); bandFigure.Segments.Add(innerArc);
            bandGeometry.Figures.Add(bandFigure);

            geometry.Geometry2 = bandGeometry;

            var combinedGeometry = new CombinedGeometry();
            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Union;
            combinedGeometry.Geometry1 = geometry;
            // A vertical bar 9 wide from the top of the canvas down to half a width below the
            // joint, with corners rounded by 4.5; every outline ends with this same bar.
            combinedGeometry.Geometry2 = new RectangleGeometry(new Rect(center.X - width / 2, 0, width, center.Y + width / 2), width / 2, width / 2);
            path_whitehot.Data = combinedGeometry;
        }

        //金属热
        private void drawhotmetalPath(Point center, Point baseCenter)
        {
            // Union of a circle around the hotmetal button and a straight bar from the joint down
            // to that button, plus the same top bar the other outlines use.
            var geometry = new CombinedGeometry();
            geometry.GeometryCombineMode = GeometryCombineMode.Union;
            geometry.Geometry1 = new EllipseGeometry(new Rect(baseCenter.X - radius, baseCenter.Y - radius, diameter, diameter));
            // The bar is centered on the joint's X and starts half a width above it; its height is
            // the vertical gap plus the full width, so it overlaps the joint and the button center
            // by 4.5 each. Example: a gap of 40 gives a bar 49 tall.
            geometry.Geometry2 = new RectangleGeometry(new Rect(center.X - width / 2, center.Y - width / 2, width, Math.Abs(baseCenter.Y - center.Y) + width));


            var combinedGeometry = new CombinedGeometry();
            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Union;
            combinedGeometry.Geometry1 = geometry;
            combinedGeometry.Geometry2 = new RectangleGeometry(new Rect(center.X - width / 2, 0, width, center.Y + width / 2), width / 2, width / 2);
            path_hotmetal.Data = combinedGeometry;
        }

        //彩热
        private void drawRainbowPath(Point center, Point baseCenter, Point exCenter)
        {
            // Mirror image of the whitehot outline: every X offset changes sign and both arc
            // sweeps reverse, so this band curves toward larger X.
            var geometry = new CombinedGeometry();
            geometry.GeometryCombineMode = GeometryCombineMode.Union;
            geometry.Geometry1 = new EllipseGeometry(new Rect(baseCenter.X - radius, baseCenter.Y - radius, diameter, diameter));

            var angle = Math.PI / 6;
            var length = 20;  /*第一个点到圆心的长度*/
            var midOffsetX = (length + width / 2) * (1 - Math.Cos(angle));
            var midOffsetY = (length + width / 2) * (Math.Sin(angle));

            var edgeOffsetX = width / 2 * Math.Cos(angle);
            var edgeOffsetY = width / 2 * Math.Sin(angle);
            var outerOffsetX = (length + width) * (1 - Math.Cos(angle));
            var outerOffsetY = (length + width) * (Math.Sin(angle));

            var bandGeometry = new PathGeometry();
            var bandFigure = new PathFigure();
            // Starting on the left stem edge and sweeping counterclockwise sends the outer arc to
            // the right, the opposite of the whitehot band.
            bandFigure.StartPoint = new Point(center.X - width / 2, center.Y);
            var outerArc = new ArcSegment(new Point(center.X - width / 2 + outerOffsetX, center.Y + outerOffsetY), new Size(width + length, width + length), 0, false, SweepDirection.Counterclockwise, true); bandFigure.Segments.Add(outerArc);
            var edgeToButton = new LineSegment(new Point(baseCenter.X - edgeOffsetX, baseCenter.Y + edgeOffsetY), true); bandFigure.Segments.Add(edgeToButton);
            var edgeAcross = new LineSegment(new Point(baseCenter.X + edgeOffsetX, baseCenter.Y - edgeOffsetY), true); bandFigure.Segments.Add(edgeAcross);
            var edgeBack = new LineSegment(new Point(center.X + width / 2 + midOffsetX, center.Y + midOffsetY), true); bandFigure.Segments.Add(edgeBack);
            var innerArc = new ArcSegment(new Point(center.X + width / 2, center.Y), new Size(length, length), 0, false, SweepDirection.Clockwise, true); bandFigure.Segments.Add(innerArc);
            bandGeometry.Figures.Add(bandFigure);

            geometry.Geometry2 = bandGeometry;

            var combinedGeometry = new CombinedGeometry();
            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Union;
            combinedGeometry.Geometry1 = geometry;
            // Same shared top bar as the other outlines, so all three overlap on the stem.
            combinedGeometry.Geometry2 = new RectangleGeometry(new Rect(center.X - width / 2, 0, width, center.Y + width / 2), width / 2, width / 2);
            path_rainbow.Data = combinedGeometry;
        }

        #region events
        private void Path_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The outline's Tag ("0", "1" or "2", set in LoadPath) selects the palette.
            var path = sender as Path;
            if (path != null)
            {
                var tag = path.Tag.ToString();
                UpdatePath(tag);
            }
        }

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            // The radio's Tag is passed straight to UpdatePath, so it must use the same strings as
            // the switch there.
            var radio = sender as ColorRadioButton;
            if (radio != null)
            {
                var tag = radio.Tag.ToString();
                UpdatePath(tag);
            }
        }

        /// <summary>
        /// Single place that applies a palette choice; an empty or whitespace tag does nothing at
        /// all.
        /// </summary>
        private void UpdatePath(string tag)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(tag))
                {
                    // Every outline is first dimmed and sent to z-index 0, then the chosen one is
                    // restored, so exactly one is bright afterwards for a known tag.
                    path_whitehot.Stroke = strokeBrush20;
                    path_hotmetal.Stroke = strokeBrush20;
                    path_rainbow.Stroke = strokeBrush20;

                    // Raising the chosen outline to z-index 1 puts its bright stroke above the
                    // dimmed ones where they overlap on the stem.
                    Panel.SetZIndex(path_whitehot, 0);
                    Panel.SetZIndex(path_hotmetal, 0);
                    Panel.SetZIndex(path_rainbow, 0);

                    switch (tag)
                    {
                        case "0":
                            // Setting IsChecked can raise Checked and reenter through
                            // Radio_Checked, and setting Index below can reenter through
                            // OnIndexChanged; the nested calls end because WPF raises these only
                            // when a value actually changes.
                            whitehot.IsChecked = true;
                            path_whitehot.Stroke = strokeBrushFF;
                            Panel.SetZIndex(path_whitehot, 1);
                            ColorPalette.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/ShortCam II;component/Image/TemperatureSlider/whitehot.bmp")));
                            break;
                        case "1":
                            hotmetal.IsChecked = true;
                            path_hotmetal.Stroke = strokeBrushFF;
                            Panel.SetZIndex(path_hotmetal, 1);
                            ColorPalette.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/ShortCam II;component/Image/TemperatureSlider/hotmetal.bmp")));
                            break;
                        case "2":
                            rainbow.IsChecked = true;
                            path_rainbow.Stroke = strokeBrushFF;
                            Panel.SetZIndex(path_rainbow, 1);
                            ColorPalette.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/ShortCam II;component/Image/TemperatureSlider/rainbow.bmp")));
                            break;
                    }
                    // This runs after the switch, so an unknown numeric tag such as "5" leaves all
                    // outlines dimmed and the palette unchanged, yet still sets Index to 5 and
                    // raises SelectedIndexChanged.
                    int number = -1;
                    if (int.TryParse(tag, out number))
                    {
                        int old = this.Index;
                        this.Index = number;
                        OnSelectedIndexChanged(old, this.Index);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Places MaxPointer and MinPointer on the palette from their values and sizes the two
        /// shading rectangles that cover the parts of the palette outside that range.
        /// </summary>
        private void UpdatePointer()
        {
            //float类型的数值，如果Value=144.9，取值的结果有可能是144.90001或者是144.89999,这样会影响到显示，所以需要都四舍五入到小数点后1位
            var maxValue = Math.Round(MaxPointer.Value, 1);
            var minValue = Math.Round(MinPointer.Value, 1);

            // Horizontal center of the palette in rootLayout coordinates, used to line the
            // pointers and shading up with the strip.
            var colorPaletteCenter = ColorPalette.TranslatePoint(
                new Point(ColorPalette.ActualWidth / 2, 0),
                rootLayout);

            // Heights are measured down from the top of the palette, which shows maxBox.Value, in
            // proportion to the box range. Example: range 0..200 on a 200 px palette, a reading of
            // 150 sits 50 px down. A zero range has no scale, so the pointers stay where they are.
            var totalValue = Math.Abs(maxBox.Value - minBox.Value);
            if (totalValue == 0)
            {
                return;
            }
            // Example: box range 0..200 on a 200 px palette with values 150 and 50 gives heights
            // 50 and 150.
            var maxHeight = Math.Abs(maxBox.Value - maxValue) / totalValue * ColorPalette.ActualHeight;
            var minHeight = Math.Abs(maxBox.Value - minValue) / totalValue * ColorPalette.ActualHeight;

            // Values outside the box range are clamped to the palette ends instead of being placed
            // off the strip.
            if (maxValue > maxBox.Value) maxHeight = 0;
            if (maxValue < minBox.Value) maxHeight = ColorPalette.ActualHeight;

            if (minValue > maxBox.Value) minHeight = 0;
            if (minValue < minBox.Value) minHeight = ColorPalette.ActualHeight;

            // If the two pointer centers are closer than their combined half heights they would
            // overlap, so both switch to their close-text forms; otherwise both show full text.
            if (Math.Abs(maxHeight - minHeight) < MaxPointer.ActualHeight / 2 + MinPointer.ActualHeight / 2)
            {
                MaxPointer.CloseText();
                MinPointer.CloseTextMoveValue();
            }
            else
            {
                MaxPointer.OpenText();
                MinPointer.OpenTextBackValue();
            }

            // Pointers sit 20 px left of the palette center line.
            var left = colorPaletteCenter.X - 20;
            var maxTop = maxHeight - MaxPointer.ActualHeight / 2;
            var minTop = minHeight - MinPointer.ActualHeight / 2;
            // The max pointer is never drawn below the min pointer, even if its value is lower.
            if (maxTop > minTop) maxTop = minTop;
            // MaxShading covers the palette from its top down to the max height; with the example
            // above it spans 0 to 50 px.
            Canvas.SetLeft(MaxShading, colorPaletteCenter.X - ColorPalette.ActualWidth / 2);
            Canvas.SetTop(MaxShading, 0);
            MaxShading.Width = ColorPalette.ActualWidth;
            MaxShading.Height = maxHeight;

            Canvas.SetLeft(MaxPointer, left);
            Canvas.SetTop(MaxPointer, maxTop);

            Canvas.SetLeft(MinPointer, left);
            Canvas.SetTop(MinPointer, minTop);

            // MinShading covers from the min height to the palette bottom; with the example above
            // it spans 150 to 200 px.
            Canvas.SetLeft(MinShading, colorPaletteCenter.X - ColorPalette.ActualWidth / 2);
            Canvas.SetTop(MinShading, minHeight);
            MinShading.Width = ColorPalette.ActualWidth;
            MinShading.Height = ColorPalette.ActualHeight - minHeight;
        }

        /// <summary>
        /// True dims both limit pointers to 0.2 opacity, used while wide mode is on; false restores
        /// full opacity.
        /// </summary>
        public void SetPointerOpacity(bool opacity)
        {
            if (opacity == true)
            {
                MaxPointer.Opacity = 0.2;
                MinPointer.Opacity = 0.2;
            }
            else
            {
                MaxPointer.Opacity = 1;
                MinPointer.Opacity = 1;
            }
        }
        #endregion

        #region custom properties
        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }
        /// <summary>
        /// Forwards the new value to MaxPointer, and UpdateMaxPointer then relays out both limit
        /// pointers.
        /// </summary>
        private static void OnUpperValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temperatureSlider = d as TemperatureSlider;
            if (temperatureSlider != null)
            {
                temperatureSlider.UpdateMaxPointer((double)e.NewValue);
            }
        }

        /// <summary>
        /// Rounding and clamping happen in UpdatePointer, so any value can be passed here.
        /// </summary>
        public void UpdateMaxPointer(double value)
        {
            MaxPointer.Value = value;
            UpdatePointer();
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }
        private static void OnLowerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temperatureSlider = d as TemperatureSlider;
            if (temperatureSlider != null)
            {
                temperatureSlider.UpdateMinPointer((double)e.NewValue);
            }
        }

        public void UpdateMinPointer(double value)
        {
            MinPointer.Value = value;
            UpdatePointer();
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        /// <summary>
        /// Turns the numeric index into the tag string UpdatePath expects, so Index 1 selects the
        /// "1" palette.
        /// </summary>
        private static void OnIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temperatureSlider = d as TemperatureSlider;
            if (temperatureSlider != null)
            {
                temperatureSlider.UpdatePath(((int)e.NewValue).ToString());
            }
        }

        public event RoutedPropertyChangedEventHandler<object> SelectedIndexChanged
        {
            add { AddHandler(SelectedIndexChangedEvent, value); }
            remove { RemoveHandler(SelectedIndexChangedEvent, value); }
        }
        /// <summary>
        /// Raised by UpdatePath after Index has been set, with the old and new index boxed.
        /// </summary>
        public virtual void OnSelectedIndexChanged(object oldValue, object newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, SelectedIndexChangedEvent);
            RaiseEvent(args);
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Only the wide pointers are repositioned here; MaxPointer and MinPointer keep their
        /// positions until UpdatePointer runs again.
        /// </summary>
        private static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temperatureSlider = d as TemperatureSlider;
            if (temperatureSlider != null)
            {
                temperatureSlider.maxBox.Value = (double)e.NewValue;
                temperatureSlider.OnMaxValueChanged(e.OldValue, e.NewValue);
                temperatureSlider.UpdateWidePointer();
            }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Unlike the maximum, a minimum change raises no routed event.
        /// </summary>
        private static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temperatureSlider = d as TemperatureSlider;
            if (temperatureSlider != null)
            {
                temperatureSlider.minBox.Value = (double)e.NewValue;
                temperatureSlider.UpdateWidePointer();
            }
        }

        public event RoutedPropertyChangedEventHandler<object> MaxValueChanged
        {
            add { AddHandler(MaxValueChangedEvent, value); }
            remove { RemoveHandler(MaxValueChangedEvent, value); }
        }
        /// <summary>
        /// Instance overload that raises MaxValueChanged; the static callback above shares its name
        /// but takes DependencyObject arguments.
        /// </summary>
        public virtual void OnMaxValueChanged(object oldValue, object newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, MaxValueChangedEvent);
            RaiseEvent(args);
        }

        public double WideUpperValue
        {
            get { return (double)GetValue(WideUpperValueProperty); }
            set { SetValue(WideUpperValueProperty, value); }
        }

        public double WideLowerValue
        {
            get { return (double)GetValue(WideLowerValueProperty); }
            set { SetValue(WideLowerValueProperty, value); }
        }

        /// <summary>
        /// Shared by both wide properties; each change repositions both wide pointers.
        /// </summary>
        private static void OnWideValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temperatureSlider = d as TemperatureSlider;
            if (temperatureSlider != null)
            {
                temperatureSlider.UpdateWidePointer();
            }
        }

        public bool IsWideMode
        {
            get { return (bool)GetValue(IsWideModeProperty); }
            set { SetValue(IsWideModeProperty, value); }
        }

        /// <summary>
        /// Entering wide mode places the wide pointers and dims the limit pointers; leaving only
        /// restores opacity and leaves the wide pointers where they are.
        /// </summary>
        private static void OnIsWideModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temperatureSlider = d as TemperatureSlider;
            if (temperatureSlider != null)
            {
                if ((bool)e.NewValue)
                {
                    temperatureSlider.UpdateWidePointer();
                    temperatureSlider.SetPointerOpacity(true);
                }
                else
                {

                    temperatureSlider.SetPointerOpacity(false);
                }
            }
        }

        /// <summary>
        /// Places UpperPointer and LowerPointer from the wide values using the same value-to-height
        /// mapping and clamping as UpdatePointer, but without rounding or shading.
        /// </summary>
        public void UpdateWidePointer()
        {
            var colorPaletteCenter = ColorPalette.TranslatePoint(
                new Point(ColorPalette.ActualWidth / 2, 0),
                rootLayout);

            var totalValue = Math.Abs(maxBox.Value - minBox.Value);
            var upperHeight = Math.Abs(maxBox.Value - WideUpperValue) / totalValue * ColorPalette.ActualHeight;
            var lowerHeight = Math.Abs(maxBox.Value - WideLowerValue) / totalValue * ColorPalette.ActualHeight;

            if (WideUpperValue > maxBox.Value) upperHeight = 0;
            if (WideUpperValue < minBox.Value) upperHeight = ColorPalette.ActualHeight;

            if (WideLowerValue > maxBox.Value) lowerHeight = 0;
            if (WideLowerValue < minBox.Value) lowerHeight = ColorPalette.ActualHeight;

            var left = colorPaletteCenter.X - 20;
            var upperTop = upperHeight - UpperPointer.Height / 2;
            var lowerTop = lowerHeight - LowerPointer.Height / 2;
            // Keeps the upper wide pointer from being drawn below the lower one, as UpdatePointer
            // does for the limit pointers.
            if (upperTop > lowerTop) upperTop = lowerTop;
            Canvas.SetLeft(UpperPointer, left);
            Canvas.SetTop(UpperPointer, upperTop);

            Canvas.SetLeft(LowerPointer, left);
            Canvas.SetTop(LowerPointer, lowerTop);
        }

        public event RoutedPropertyChangedEventHandler<object> WideValueChanged
        {
            add { AddHandler(WideValueChangedEvent, value); }
            remove { RemoveHandler(WideValueChangedEvent, value); }
        }
        /// <summary>
        /// Raised by the drag handlers after each move with the dragged value's previous and new
        /// numbers.
        /// </summary>
        public virtual void OnWideValueChanged(object oldValue, object newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, WideValueChangedEvent);
            RaiseEvent(args);
        }
        #endregion

        /// <summary>
        /// UnitStr has no change callback, so setting it triggers no layout work in this class.
        /// </summary>
        public static readonly DependencyProperty UnitStrProperty = 
            DependencyProperty.Register("UnitStr", typeof(string), typeof(TemperatureSlider), new PropertyMetadata("cc"));

        public string UnitStr
        {
            get { return (string)GetValue(UnitStrProperty); }
            set { SetValue(UnitStrProperty, value); }
        }
    }
}
