using System;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Natural order for entry names: runs of digits compare by their value ("Server2" before
    /// "Server10"), the text between them by the culture, ignoring case.
    /// </summary>
    public static class AlphaNumericComparator
    {
        public static int Compare(string x, string y, CultureInfo culture = null)
        {
            culture ??= CultureInfo.CurrentCulture;
            x ??= string.Empty;
            y ??= string.Empty;
            int i = 0, j = 0;

            while (i < x.Length && j < y.Length)
            {
                var xDigit = char.IsDigit(x[i]);
                var yDigit = char.IsDigit(y[j]);
                var xRun = Run(x, i, xDigit);
                var yRun = Run(y, j, yDigit);

                int result;
                if (xDigit && yDigit)
                {
                    var xNumber = xRun.TrimStart('0');
                    var yNumber = yRun.TrimStart('0');
                    result = xNumber.Length != yNumber.Length ? xNumber.Length.CompareTo(yNumber.Length) : string.CompareOrdinal(xNumber, yNumber);
                }
                else
                {
                    result = string.Compare(xRun, yRun, culture, CompareOptions.IgnoreCase);
                }

                if (result != 0)
                    return result;

                i += xRun.Length;
                j += yRun.Length;
            }

            return (x.Length - i).CompareTo(y.Length - j);
        }

        private static string Run(string value, int start, bool digits)
        {
            var end = start;
            while (end < value.Length && char.IsDigit(value[end]) == digits)
                end++;
            return value.Substring(start, end - start);
        }
    }
}
