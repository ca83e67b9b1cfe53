using System;
using System.Collections.Generic;
using System.Text;

namespace Daldevel.Utils
{
    public static partial class StringUtils
    {
        /// <summary>
        /// Splits on the separator outside quotes: a part between double or single quotes keeps its
        /// separators and its quotes ("Write-Host 'a;b';Get-Date" gives two parts).
        /// </summary>
        public static string[] SplitWithQuotedSupport(this string value, char separator, StringSplitOptions options = StringSplitOptions.None)
        {
            var result = new List<string>();
            if (value == null) return result.ToArray();

            var part = new StringBuilder();
            char quote = '\0';

            foreach (char c in value)
            {
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == separator)
                {
                    AddSplitPart(result, part.ToString(), options);
                    part.Clear();
                    continue;
                }

                part.Append(c);
            }

            AddSplitPart(result, part.ToString(), options);
            return result.ToArray();
        }

        private static void AddSplitPart(List<string> result, string part, StringSplitOptions options)
        {
            if ((options & StringSplitOptions.TrimEntries) != 0) part = part.Trim();
            if ((options & StringSplitOptions.RemoveEmptyEntries) != 0 && part.Length == 0) return;
            result.Add(part);
        }
    }
}
