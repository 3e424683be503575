/*
 * Validates a numeric text entry against a range and a decimal count, normalising both the text
 * and the stored number through ref parameters.
 */
using System;
using System.Globalization;

namespace PCB_Client.Helpers
{
    public static class TxtStringHelper
    {
        /// <summary>
        /// 检查输入的数值文本：合法时按小数位数取整并写回 text 和 value，返回 true；
        /// 不合法时 text 恢复为原来的 value，返回 false
        /// </summary>
        /// <param name="allowEmpty">空文本视为合法，value 不变</param>
        /// <param name="clampToRange">超出范围时取边界值而不是拒绝</param>
        public static bool CheckTextValid(ref string text, ref double value, int decimals, double min, double max, bool allowEmpty, bool clampToRange)
        {
            // Whitespace-only text also counts as empty here.
            if (allowEmpty && string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            double input;
            // Parsing uses the current culture, so a decimal comma is accepted where the locale
            // uses one. With clampToRange set, the range test is skipped and any parsable number
            // passes.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out input)
                && (clampToRange || (input >= min && input <= max)))
            {
                // Clamp first, then round. This uses Math.Round's default round-half-to-even.
                // Example with decimals 1, min 0 and max 100: 123.46 with clamping gives 100 and
                // text 100.0, while 12.345 gives 12.3.
                value = Math.Round(Math.Max(min, Math.Min(max, input)), decimals);
                text = value.ToString("F" + decimals);
                return true;
            }
            text = value.ToString("F" + decimals);
            return false;
        }
    }
}
