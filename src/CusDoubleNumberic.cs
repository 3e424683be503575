/*
 * Keeps a text box and a double Value in step, with Text shown at Precision decimals. Changes that
 * come into Value or Precision rewrite Text through CheckBindValue and GetValidValue. Typed edits
 * are committed only on lost focus or Return: CheckText runs BaseCheck and then AdditionCheck,
 * which pass their verdict through IsOk and the parsed number through handleValue. An accepted
 * edit sets Text and Value and then raises ValueUpdate, while a rejected one puts back the text of
 * the current Value.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCB_Client
{
    public class CusDoubleNumberic : TextBox
    {
        /// <summary>
        /// Verdict of the last check step; BaseCheck sets it, AdditionCheck overrides may clear it,
        /// and CheckText reads it and resets it to false after a commit.
        /// </summary>
        protected bool IsOk;

        private bool isClipMax;
        private bool isClipMin;
        /// <summary>
        /// Number parsed from Text by BaseCheck; RangeCheck may clip it before CheckText formats
        /// and commits it.
        /// </summary>
        private double handleValue;
        private RoutedEventHandler valueUpdate;



        #region RoutedEvent

        /// <summary>
        /// Bubbles up the element tree; it is raised only from CheckText after a typed value is
        /// committed, not when Value is set through a binding.
        /// </summary>
        public static RoutedEvent ValueUpdateEvent = EventManager.RegisterRoutedEvent("ValueUpdate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CusDoubleNumberic));

        public event RoutedEventHandler ValueUpdate
        {
            add { AddHandler(ValueUpdateEvent, value); }
            remove { RemoveHandler(ValueUpdateEvent, value); }
        }

        private void RaiseValueUpdateEvent()
        {
            RoutedEventArgs newevent = new RoutedEventArgs();
            newevent.RoutedEvent = CusDoubleNumberic.ValueUpdateEvent;
            RaiseEvent(newevent);
        }
        #endregion



        #region DependencyProperty
        /// <summary>
        /// Two-way by default, so a committed edit is written back to a bound source.
        /// </summary>
        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(CusDoubleNumberic), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChange));
        public double Value
        {
            get { return (double)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }


        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register(
               "Precision", typeof(int), typeof(CusDoubleNumberic), new PropertyMetadata(0, PrecisePropertyChanged));

        /// <summary>
        /// Re-formats Text from the current Value, so changing Precision to 3 turns a shown "2.5"
        /// into "2.500".
        /// </summary>
        private static void PrecisePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CusDoubleNumberic).CheckBindValue((d as CusDoubleNumberic).Value);
        }

        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        /// <summary>
        /// Upper bound for RangeCheck; a value above it is rejected, or set to it when IsClipMax is
        /// true.
        /// </summary>
        public static DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(CusDoubleNumberic), new FrameworkPropertyMetadata(double.MaxValue));
        public double MaxValue
        {
            get { return (double)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }


        public static DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(CusDoubleNumberic), new FrameworkPropertyMetadata(double.MinValue));
        public double MinValue
        {
            get { return (double)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }


        public static DependencyProperty IsClipMaxProperty = DependencyProperty.Register("IsClipMax", typeof(bool), typeof(CusDoubleNumberic), new FrameworkPropertyMetadata(false));
        public bool IsClipMax
        {
            get { return (bool)this.GetValue(IsClipMaxProperty); }
            set { this.SetValue(IsClipMaxProperty, value); }
        }


        public static DependencyProperty IsClipMinProperty = DependencyProperty.Register("IsClipMin", typeof(bool), typeof(CusDoubleNumberic), new FrameworkPropertyMetadata(false));
        public bool IsClipMin
        {
            get { return (bool)this.GetValue(IsClipMinProperty); }
            set { this.SetValue(IsClipMinProperty, value); }
        }
        #endregion

        private static void ValuePropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CusDoubleNumberic v = d as CusDoubleNumberic;
            if (e.NewValue != null)
            {
                double val;
                // Text is rewritten only when it fails to parse or parses to a different number,
                // so text that already means the new value stays as typed.
                if (double.TryParse(v.Text, out val))
                {
                    if ((double)e.NewValue != val)
                    {
                        v.CheckBindValue((double)e.NewValue);
                    }
                }
                else
                {
                    v.CheckBindValue((double)e.NewValue);
                }

                Console.WriteLine($"value:{e.NewValue}_{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}");
            }
        }

        private void CheckBindValue(double newValue)
        {
            // The F format rounds to Precision decimals, and GetValidValue then fixes the digits
            // after the point.
            string val = newValue.ToString($"F{Precision}");
            Text = GetValidValue(val);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            CheckText();
            base.OnLostFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return commits the same way as losing focus; moving focus then fires OnLostFocus,
            // whose CheckText returns early once the commit has made Text match Value.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                CheckText();
                SelectionStart = Text.Length;
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
            }
            base.OnKeyDown(e);
        }

        private void CheckText()
        {
            // Nothing has changed since the last commit or binding update, so no check runs and no
            // event is raised.
            if (Text == Value.ToString($"F{Precision}"))
            {
                return;
            }

            BaseCheck();
            if (IsOk)
            {
                AdditionCheck();
            }

            if (IsOk)
            {
                string formatted = handleValue.ToString($"F{Precision}");
                string validText = GetValidValue(formatted);
                Text = validText;
                // Value is parsed from the shown text, so it keeps the rounding: with Precision 2,
                // a typed 3.14159 gives Text "3.14" and Value 3.14. Setting Value calls
                // ValuePropertyChange, which finds Text already equal and leaves it alone.
                Value = double.Parse(validText);
                IsOk = false;
                RaiseValueUpdateEvent();
            }
            else
            {
                // The current Value's text is captured here and written back about 10 ms later on
                // the UI thread through the Dispatcher, which undoes the rejected edit.
                string val = Value.ToString($"F{Precision}");
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(10);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Text = val;
                    }));
                });
            }
        }

        private void BaseCheck()
        {
            if (NullOrWhiteCheck())
            {
                IsOk = true;
            }
            else
            {
                IsOk = false;
                return;
            }

            double val;
            if (IsNumberStrCheck(Text, out val))
            {
                handleValue = val;
                IsOk = true;
            }
            else
            {
                IsOk = false;
            }
        }

        /// <summary>
        /// Virtual hook for extra checks after parsing; an override must leave IsOk true for the
        /// commit to go ahead.
        /// </summary>
        public virtual void AdditionCheck()
        {
            if (RangeCheck())
            {
                IsOk = true;
            }
            else
            {
                IsOk = false;
            }
        }


        /// <summary>
        /// False only when Precision is 0 and the text holds a decimal point.
        /// </summary>
        public bool IntegerCheck()
        {
            if (Precision == 0 && Text.Contains("."))
            {
                return false;
            }
            return true;
        }


        private bool NullOrWhiteCheck()
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                return false;
            }
            return true;
        }

        private bool IsNumberStrCheck(string txt, out double val)
        {
            // The not-a-number word parses too, but is no number for the box.
            if (double.TryParse(txt, out val) && !double.IsNaN(val))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// With MinValue 0 and MaxValue 100, a typed 150 is rejected unless IsClipMax is true, in
        /// which case handleValue becomes 100 and the check passes; -5 is handled the same way
        /// through IsClipMin.
        /// </summary>
        public bool RangeCheck()
        {
            if (handleValue > MaxValue)
            {
                if (IsClipMax)
                {
                    handleValue = MaxValue;
                    return true;
                }
                return false;
            }
            else if (handleValue < MinValue)
            {
                if (IsClipMin)
                {
                    handleValue = MinValue;
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Pads or cuts the digits after the first "." to exactly Precision and does not round.
        /// With Precision 2, ".5" becomes "0.5" and then "0.50", "3.14159" becomes "3.14", and "12"
        /// with no point becomes "12.00"; with Precision 0, "12" stays "12".
        /// </summary>
        private string GetValidValue(string val)
        {
            int index = val.IndexOf(".");
            if (index == 0)
            {
                val = "0" + val;
                index = index + 1;
            }

            if (index > 0)
            {
                int a = index + 1 + Precision;
                if (val.Length > a)
                {
                    val = val.Substring(0, a);
                }
                else if (val.Length < a)
                {
                    int b = a - val.Length;
                    for (int i = 0; i < b; i++)
                    {
                        val = val + "0";
                    }
                }
            }
            else
            {
                for (int i = 0; i < Precision; i++)
                {
                    if (i == 0)
                    {
                        val = val + ".";
                    }
                    val = val + "0";
                }
            }
            return val;
        }

    }
}
