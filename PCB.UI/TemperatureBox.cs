/*
 * A text box bound two-way to a numeric Value. Typing changes only Text, and the number is taken
 * over on Enter or when focus leaves. A Value change from any source rewrites Text with one
 * decimal and raises the bubbling ValueChanged event. While the box has keyboard focus it sets the
 * shared editing flag, so shortcut handling can stand aside.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCB.UI
{
    /// <summary>
    /// 温度输入框：回车或失去焦点时把文本解析为 Value，非数字时恢复原值；Value 改变时引发 ValueChanged
    /// </summary>
    public class TemperatureBox : TextBox
    {
        /// <summary>
        /// Two-way by default, so a plain binding writes committed values back to its source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(TemperatureBox),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(TemperatureBox));

        public TemperatureBox()
        {
            // Value still holds the default 0 here, so the box starts with 0.0 formatted in the
            // current culture.
            Text = Value.ToString("F1");
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Runs for every real change, whether from a binding or from Commit; WPF does not call it
        /// when the new value equals the old one.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (TemperatureBox)d;
            box.Text = ((double)e.NewValue).ToString("F1");
            // Old and new values travel as boxed doubles in the event args.
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Set before the base handler runs, so the flag is already on when focus arrives.
            GlobalStaticModel.IsTextBoxEditing = true;
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            GlobalStaticModel.IsTextBoxEditing = false;
            // Leaving the box commits what was typed, so an edit is not lost when the user clicks
            // elsewhere.
            Commit();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
            }
            base.OnKeyDown(e);
        }

        private void Commit()
        {
            double value;
            // Parsed with the current culture, so whether 36.5 or 36,5 is accepted depends on that
            // culture's decimal separator.
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                Value = value;
            }
            // Always rewrites the text: 36.54 becomes 36.5, and unparsable input such as abc
            // brings back the old value, e.g. 20.0. When the parsed number equals Value,
            // OnValueChanged does not run, so this line alone normalises the text.
            Text = Value.ToString("F1");
        }
    }
}
