/*
 * Turns raw directory-listing bytes into ListItem objects, one line at a time. ParseListItem picks
 * a parser from the first byte: '+' for EPLF fact lists, 'd', '-' or 'l' for Unix ls-style lines,
 * and a digit for MS-DOS style lines. Anything else, such as a 'total' line, is dropped. The Unix
 * parser finds size and date with three regexes tried in turn and converts month abbreviations
 * through the month tables, which cover several languages. Unparsable lines and the '.' and '..'
 * entries yield null and are left out.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Daldevel.Protocols.Core;

internal static class ListParser
{
    const int MAX_FIELD_COUNT = 32;

    private struct MonthEntry
    {
        public string Text { get; set; }
        public int Value { get; set; }

        public MonthEntry(string text, int value)
        {
            this.Text = text;
            this.Value = value;
        }
    }

    private static readonly MonthEntry[] months3 = new MonthEntry[]
    {
        new MonthEntry ("jan", 1),
        new MonthEntry ("ene", 1),
        new MonthEntry ("jän", 1),
        new MonthEntry ("feb", 2),
        new MonthEntry ("fev", 2),
        new MonthEntry ("mar", 3),
        new MonthEntry ("mär", 3),
        new MonthEntry ("apr", 4),
        new MonthEntry ("avr", 4),
        new MonthEntry ("abr", 4),
        new MonthEntry ("may", 5),
        new MonthEntry ("mai", 5),
        new MonthEntry ("jun", 6),
        new MonthEntry ("jul", 7),
        new MonthEntry ("aug", 8),
        new MonthEntry ("aou", 8),
        new MonthEntry ("ago", 8),
        new MonthEntry ("aoû", 8),
        new MonthEntry ("sep", 9),
        new MonthEntry ("oct", 10),
        new MonthEntry ("okt", 10),
        new MonthEntry ("nov", 11),
        new MonthEntry ("dec", 12),
        new MonthEntry ("dez", 12),
        new MonthEntry ("dic", 12)
    };

    private static readonly MonthEntry[] months2 = new MonthEntry[]
    {
        new MonthEntry ("ja", 1),
        new MonthEntry ("jr", 1),
        new MonthEntry ("fe", 2),
        new MonthEntry ("fr", 2),
        new MonthEntry ("mr", 3),
        new MonthEntry ("ms", 3),
        new MonthEntry ("al", 4),
        new MonthEntry ("ma", 5),
        new MonthEntry ("mi", 5),
        new MonthEntry ("jn", 6),
        new MonthEntry ("jl", 7),
        new MonthEntry ("jt", 7),
        new MonthEntry ("au", 8),
        new MonthEntry ("at", 8),
        new MonthEntry ("se", 9),
        new MonthEntry ("oc", 10),
        new MonthEntry ("oe", 10),
        new MonthEntry ("no", 11),
        new MonthEntry ("ne", 11),
        new MonthEntry ("de", 12)
    };

    /// <summary>
    /// Returns 1 to 12 for a known abbreviation, matched ignoring case, and 0 for anything else,
    /// including lengths other than 2 or 3; e.g. 'Jun' and 'jn' both give 6.
    /// </summary>
    private static int getMonth(string p)
    {
        // first try three letters
        if (p.Length == 3)
        {
            for (int i = 0; i < months3.Length; i++)
            {
                if (String.Compare(months3[i].Text, p, true) == 0)
                {
                    return months3[i].Value;
                }
            }
        }
        else if (p.Length == 2)
        {
            // second try two letters
            for (int i = 0; i < months2.Length; i++)
            {
                if (String.Compare(months2[i].Text, p, true) == 0)
                {
                    return months2[i].Value;
                }
            }
        }

        return 0;
    }

    public static void GetListItems(ReadOnlySpan<byte> listData, List<ListItem> listItems)
    {
        if (listData.Length == 0)
        {
            return;
        }

        // The loop relies on GetLineSpan advancing csize past each line it returns.
        int csize = 0;

        while (csize < listData.Length)
        {
            ReadOnlySpan<byte> p = listData.GetLineSpan(ref csize);

            ListItem item = ParseListItem(p);
            // Unparsable lines are skipped rather than ending the listing.
            if (item != null)
            {
                listItems.Add(item);
            }
        }
    }

    private static ListItem ParseAsEplf(ReadOnlySpan<byte> p)
    {
        if (p[0] != '+')
        {
            return null;
        }

        ListItem item = new ListItem();

        // Index 0 is the leading '+', so the first fact letter is read at index 1, and each later
        // fact follows a ','. Digits after a fact letter are neither '+' nor ',' and are passed
        // over.
        for (int j = 0; j < p.Length; j++)
        {
            if (p[j] == '+' || p[j] == ',')
            {
                if (j + 1 < p.Length)
                {
                    j++;
                    switch (p[j])
                    {
                        case (byte)'i': // index
                            break;
                        case (byte)'r': // read access
                            break;
                        case (byte)'/':
                            item.IsDirectory = true;
                            break;
                        case (byte)'s':
                            // The number starts right after the fact letter, so the fact s280
                            // gives size 280.
                            item.Size = p.Slice(j + 1).GetNumeric();
                            break;
                        case (byte)'m':
                            long ts = p.Slice(j + 1).GetNumeric();
                            // The m fact is seconds since the Unix epoch, converted to UTC.
                            item.Modify = DateTimeOffset.FromUnixTimeSeconds(ts).UtcDateTime;
                            break;
                        case (byte)'\t':
                            // A tab fact ends the facts: the rest of the line, decoded as UTF-8,
                            // is the name, commas included. E.g. '+/,' followed by a tab and docs
                            // gives a directory named docs.
                            item.FileName = Encoding.UTF8.GetString(p.Slice(j + 1));
                            return item;
                    }
                }
            }
        }

        // Without a tab fact there is no name, so the line yields nothing.
        return null;
    }

    private static ListItem ParseAsMsdos(ReadOnlySpan<byte> p)
    {
        if (p.Length < 15 || !char.IsDigit((char)p[0]))
        {
            return null;
        }

        ListItem item = new ListItem();

        // Splits into at most four fields: date, time, size or marker, and the rest as the name,
        // which may therefore contain spaces.
        string[] fields = Encoding.UTF8.GetString(p).Split(new char[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
        if (!TryParseDosDateTime(fields[0], fields[1], out item.Modify))
        {
            return null;
        }

        string size = fields[2];
        // Any value in angle brackets, such as <DIR>, marks a directory and leaves Size at 0.
        if (size.StartsWith('<') && size.EndsWith('>'))
        {
            item.IsDirectory = true;
        }
        else
        {
            if (!long.TryParse(size, out item.Size))
            {
                return null;
            }
        }

        item.FileName = fields[3];
        if (item.FileName == "." || item.FileName == "..")
        {
            return null;
        }

        return item;
    }

    private static ListItem ParseAsUnix(ReadOnlySpan<byte> p)
    {
        ListItem item = new ListItem();
        bool hasLink = false;

        // Only the type character is examined; the permission characters after it are ignored.
        if (p[0] == 'd')
        {
            item.IsDirectory = true;
        }
        else if (p[0] == 'l')
        {
            hasLink = true;
        }
        else if (p[0] != '-')
        {
            // Not a known first char. Return null.
            return null;
        }

        bool dateParsed = false;
        string input = Encoding.UTF8.GetString(p);

        Match m = SizeDateTime.Match(input);

        if (m.Success)
        {
            // 2015-06-14 16:02
            try
            {
                // Group 1 is the size, group 2 a year-first date with '-', '/' or '.' separators,
                // and group 3 the hours and minutes.
                item.Size = long.Parse(m.Groups[1].Value);
                DateOnly date = DateOnly.Parse(m.Groups[2].Value);
                TimeOnly time = TimeOnly.Parse(m.Groups[3].Value);
                item.Modify = new DateTime(date, time);
                dateParsed = true;
            }
            catch (FormatException)
            {
                // Failure is fine, will try other formats.
            }
        }

        if (!dateParsed)
        {
            m = SizeMonthDayTime.Match(input);

            if (m.Success)
            {
                // Jun 14 16:02
                try
                {
                    item.Size = long.Parse(m.Groups[1].Value);
                    // An unknown month gives 0, which makes the DateTime constructor throw
                    // ArgumentOutOfRangeException. That is caught, and the year pattern is tried
                    // next.
                    int month = getMonth(m.Groups[2].Value);
                    int day = int.Parse(m.Groups[3].Value);
                    TimeOnly time = TimeOnly.Parse(m.Groups[4].Value);
                    // This format has no year, so the current year is used, or the previous one for a date
                    // more than a day ahead (a day is allowed for a server in a later time zone).
                    DateTime tomorrow = DateTime.Now.AddDays(1);
                    int year = tomorrow.Year;
                    // E.g. if tomorrow falls in March, an entry dated Nov 3 gets last year and one
                    // dated Feb 3 gets this year.
                    if (month > tomorrow.Month || (month == tomorrow.Month && day > tomorrow.Day))
                    {
                        year--;
                    }
                    // The time has only hours and minutes, so the seconds are 0.
                    item.Modify = new DateTime(year, month, day, time.Hour, time.Minute, time.Second);
                    dateParsed = true;
                }
                catch (FormatException)
                {
                    // Failure is fine, will try other formats.
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Failure is fine, will try other formats.
                }
            }
        }

        if (!dateParsed)
        {
            m = SizeMonthDayYear.Match(input);

            if (m.Success)
            {
                // Jun 14 2015
                try
                {
                    item.Size = long.Parse(m.Groups[1].Value);
                    int month = getMonth(m.Groups[2].Value);
                    int day = int.Parse(m.Groups[3].Value);
                    int year = int.Parse(m.Groups[4].Value);
                    // An unknown month gives 0 here, and DateTime throws
                    // ArgumentOutOfRangeException, which is handled below.
                    item.Modify = new DateTime(year, month, day);
                    dateParsed = true;
                }
                catch (FormatException)
                {
                    // Unlike the two earlier patterns, a failure here drops the line, as no later
                    // format remains.
                    return null;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return null;
                }
            }
        }

        // If no pattern matched, the line is skipped.
        if (!dateParsed)
        {
            return null;
        }

        // The name starts after the whole match, whose trailing \s+ has already taken the spaces.
        // E.g. in '-rw-r--r-- 1 u g 1234 Jun 14 16:02 a b' the earlier numbers fail the pattern,
        // the size is 1234 and the name is 'a b'.
        int nameIndex = m.Groups[0].Index + m.Groups[0].Length;
        string nameString = input.Substring(nameIndex);

        if (hasLink)
        {
            int arrowIndex = nameString.IndexOf("->");
            // The arrow must come after at least two characters. Cutting at arrowIndex - 1 drops
            // the space before it, so 'link -> target' becomes 'link'.
            if (arrowIndex > 1)
            {
                // remove space
                nameString = nameString.Substring(0, arrowIndex - 1);
            }

            item.IsLink = true;
            // Links report size 0, and their target is not kept.
            item.Size = 0;
        }

        item.FileName = nameString.Trim();
        if (item.FileName == "." || item.FileName == "..")
        {
            return null;
        }

        // Directories report size 0 whatever the listing shows.
        if (item.IsDirectory)
        {
            item.Size = 0;
        }

        return item;
    }

    /// <summary>
    /// Each pattern needs whitespace before the size and after the date, which is why a match ends
    /// where the name begins.
    /// </summary>
    private static readonly Regex SizeMonthDayTime = new Regex(@"\s+(\d+)\s+(\p{L}{2,3})\s+(\d{1,2})\s+(\d{1,2}:\d{2})\s+");
    private static readonly Regex SizeMonthDayYear = new Regex(@"\s+(\d+)\s+(\p{L}{2,3})\s+(\d{1,2})\s+(\d{4})\s+");
    private static readonly Regex SizeDateTime = new Regex(@"\s+(\d+)\s+(\d{4}[-/.]\d{2}[-/.]\d{2})\s+(\d{1,2}:\d{2})\s+");


    public static ListItem ParseListItem(ReadOnlySpan<byte> line)
    {
        if (line.Length <= 0)
        {
            return null;
        }

        ListItem item = null;
        if (line[0] == '+')
        {
            item = ParseAsEplf(line);
        }
        else if (line[0] == 'd' || line[0] == '-' || line[0] == 'l')
        {
            item = ParseAsUnix(line);
        }
        else if (char.IsDigit((char)line[0]))
        {
            item = ParseAsMsdos(line);
        }

        return item;
    }

    private static bool TryParseDosDateTime(string date, string time, out DateTime dateTime)
    {
        string[] formats;
        // AM or PM at the end of the time selects 12-hour formats, otherwise 24-hour ones. Both
        // lists try a year-first date before the two-digit-year form.
        if (time.EndsWith("AM", StringComparison.OrdinalIgnoreCase) || time.EndsWith("PM", StringComparison.OrdinalIgnoreCase))
        {
            // English format: 02-13-20  10:13PM
            formats = ["yyyy-MM-dd hh:mmtt", "MM-dd-yy hh:mmtt"];
        }
        else
        {
            // 24-hour format: 13-09-16  12:26 (day-month-year Hour:Minutes)
            formats = ["yyyy-MM-dd HH:mm", "dd-MM-yy HH:mm"];
        }

        // Date and time are rejoined with one space to fit the formats; the invariant culture
        // keeps parsing independent of the machine's locale.
        return DateTime.TryParseExact(date + " " + time, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime);
    }
}
