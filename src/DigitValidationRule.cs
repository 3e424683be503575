/*
 * Validates bound text as a number in the inclusive Min..Max range, letting null through and
 * rejecting unparsable or out-of-range text with a message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
namespace PCB_Client
{
    /// <summary>
    /// 正数检验
    /// </summary>
    public class DigitValidationRule : ValidationRule
    {
        /// <summary>
        /// Min and Max both default to 0, so a rule with neither set accepts only the value 0.
        /// </summary>
        public double Min { get; set; }
        public double Max { get; set; }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }

            double number;

            if (!Double.TryParse((string)value, out number))
            {
                return new ValidationResult(false, "输入的内容必须为数字！");
            }

            // Both bounds are inclusive: with Min 1 and Max 10, "10" passes and "10.5" fails.
            if (number < this.Min || number > this.Max)
            {
                return new ValidationResult(false, "请输入一个值范围在: " + Min.ToString() + " - " + Max.ToString() + ".");
            }
            return new ValidationResult(true, null);
        }
    }
}
