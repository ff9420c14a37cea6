// Own helpers: money and text formatting (also as extension methods on numbers).
using System;
using System.Globalization;

namespace Valvanix
{
    public static class DWUtils
    {
        public static string ConvertToCurrencyWithoutFloating(this double amount)
        {
            return Math.Truncate(amount).ToString("#,##0", CultureInfo.InvariantCulture);
        }

        public static string ConvertToCurrencyWithoutFloating(this int amount)
        {
            return amount.ToString("#,##0", CultureInfo.InvariantCulture);
        }

        public static string ConvertToCurrency(this double amount)
        {
            return amount.ToString("#,##0.##", CultureInfo.InvariantCulture);
        }

        // 1500 -> "1.5K", 2000000 -> "2M"; below a thousand the plain amount.
        public static string Convert2UnitMoney(this double amount, string kFormat = "{0:0.##}K", string mFormat = "{0:0.##}M", string bFormat = "{0:0.##}B")
        {
            double abs = Math.Abs(amount);
            if (abs >= 1e9)
                return string.Format(CultureInfo.InvariantCulture, bFormat, amount / 1e9);
            if (abs >= 1e6)
                return string.Format(CultureInfo.InvariantCulture, mFormat, amount / 1e6);
            if (abs >= 1e3)
                return string.Format(CultureInfo.InvariantCulture, kFormat, amount / 1e3);
            return amount.ToString("0.##", CultureInfo.InvariantCulture);
        }

        public static string FirstCharToUpper(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
