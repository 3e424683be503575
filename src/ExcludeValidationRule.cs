/*
 * Rejects text that contains any character from a fixed set: path separators, quotes, the space
 * and several symbols, including the full-width yen sign. Null, empty and whitespace-only input is
 * accepted.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace PCB_Client
{
    /// <summary>
    /// 特殊字符检验
    /// </summary>
    public class ExcludeValidationRule : ValidationRule
    {
        /// <summary>
        /// 重写验证规则，禁止输入部分符号，使用包含字符的方式来阻止
        /// </summary>
        /// <param name="value">输入的值</param>
        /// <param name="cultureInfo">本地化</param>
        /// <returns>验证结果</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }
            var tmpStr = value.ToString();
            // Whitespace-only text skips the check entirely. A value of only spaces therefore
            // passes, even though a space inside other text is rejected.
            if (!string.IsNullOrWhiteSpace(tmpStr))
            {
                // Each character is a separate ordinal substring test, and the first hit rejects
                // the value: "a b" fails on the space, while "a_b" and "a-b" pass.
                if (tmpStr.Contains(@"\") || tmpStr.Contains("/") || tmpStr.Contains(":") || tmpStr.Contains("*") || tmpStr.Contains("?") || tmpStr.Contains("\"") || tmpStr.Contains("'") || tmpStr.Contains("<") || tmpStr.Contains(">") || tmpStr.Contains("|") || tmpStr.Contains(" ")
                    || tmpStr.Contains("#") || tmpStr.Contains("$") || tmpStr.Contains("%") || tmpStr.Contains("~") || tmpStr.Contains("&") || tmpStr.Contains("(") || tmpStr.Contains(")") || tmpStr.Contains("^") || tmpStr.Contains("!") || tmpStr.Contains("￥"))
                {
                    return new ValidationResult(false, "不能包含下列任何字符空格\\/:*?<>|~#$%^&()!￥'\"");
                }
            }

            return new ValidationResult(true, null);
        }
    }
}
