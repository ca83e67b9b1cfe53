using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Reads, splits and writes delimited rows; parsing honours a configurable separator and escape
/// character, while writing always uses the comma and double quote.
/// </summary>
public sealed class Csv
{
    private const char DEFAULT_ESCAPE_CHARACTER = '\"';

    private const char DEFAULT_SEPARATOR = ',';

    private readonly List<CsvRow> rows = [];

    private bool hasHeader;

    [MemberNotNullWhen(true, nameof(Header))]
    public bool HasHeader
    {
        [MemberNotNullWhen(true, nameof(Header))]
        get => hasHeader;

        [MemberNotNullWhen(true, nameof(Header))]
        private set => hasHeader = value;
    }

    public string[] Header { get; private set; }

    public CsvRow[] Rows => rows.ToArray();

    /// <summary>
    ///     Load a CSV file from a file system path location
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="hasHeader"></param>
    /// <returns></returns>
    public static (Csv?, string?) LoadFromFile(string fileName, bool hasHeader)
    {
        return LoadFromFile(fileName, hasHeader, DEFAULT_SEPARATOR, DEFAULT_ESCAPE_CHARACTER);
    }

    /// <summary>
    ///     Load a CSV file from a file system path location
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="hasHeader"></param>
    /// <param name="separator"></param>
    /// <param name="escapeCharacter"></param>
    /// <returns></returns>
    public static (Csv?, string?) LoadFromFile(string fileName, bool hasHeader, char separator, char escapeCharacter)
    {
        try
        {
            if (!File.Exists(fileName))
            {
                return (null, MsgResources.FileNotFound);
            }
            Encoding detectedEncoding = FileUtils.GetFileEncoding(fileName) ?? Encoding.UTF8;
            using StreamReader? reader = new StreamReader(fileName, detectedEncoding);
            return (LoadFromStream(reader, hasHeader, separator, escapeCharacter), null);
        }
        catch (IOException ex)
        {
            return (null, ex.Message);
        }
    }

    /// <summary>
    ///     Load a CSV file from a stream reader
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="hasHeader"></param>
    /// <param name="separator"></param>
    /// <param name="escapeCharacter"></param>
    /// <returns></returns>
    public static Csv LoadFromStream(StreamReader reader, bool hasHeader, char separator, char escapeCharacter)
    {
        Csv csv = new Csv();

        csv.HasHeader = hasHeader;
        if (hasHeader)
        {
            csv.Header = [];
        }

        // When a header is expected, the first logical line read becomes Header and every later
        // line becomes a row.
        bool isFirstLine = hasHeader;
        // The body runs at least once, so an empty stream still yields one row (or header) made of
        // a single empty field.
        do
        {
            // A logical line may span several physical lines when a quoted field contains a line
            // break.
            string? line = ReadLine(reader, escapeCharacter);
            string[]? items = SplitLine(line, separator, escapeCharacter);
            if (isFirstLine)
            {
                csv.Header = items;
                isFirstLine = false;
            }
            else
            {
                csv.AddRow(items);
            }
        } while (!reader.EndOfStream);

        return csv;
    }

    /// <summary>
    ///     Load a CSV file from a raw text string
    /// </summary>
    /// <param name="data"></param>
    /// <param name="hasHeader"></param>
    /// <returns></returns>
    public static Csv? LoadFromString(string data, bool hasHeader)
    {
        return LoadFromString(data, hasHeader, DEFAULT_SEPARATOR, DEFAULT_ESCAPE_CHARACTER);
    }

    /// <summary>
    ///     Load a CSV file from a raw text string
    /// </summary>
    /// <param name="data"></param>
    /// <param name="hasHeader"></param>
    /// <param name="separator"></param>
    /// <param name="escapeCharacter"></param>
    /// <returns></returns>
    public static Csv? LoadFromString(string data, bool hasHeader, char separator, char escapeCharacter)
    {
        using MemoryStream string_stream = new MemoryStream(Encoding.UTF8.GetBytes(data));
        using StreamReader reader = new StreamReader(string_stream);
        return LoadFromStream(reader, hasHeader, separator, escapeCharacter);
    }

    /// <summary>
    ///     Create a CSV item. If the data contains a quote, comma or carriage return/line feed, the value
    ///     will be encapsulated in quote. Also, all "quote" will be escaped as ""quote"
    /// </summary>
    /// <param name="item">Item to CSV format</param>
    /// <param name="quoteAll">Put all value in quote</param>
    /// <returns></returns>
    public static string? WriteCsvItem(string? item, bool quoteAll = false)
    {
        if (item == null)
        {
            return string.Empty;
        }
        string data = item;
        // Any value holding a quote, comma, CR or LF is quoted so a reader can rebuild it; for
        // example, a"b becomes "a""b".
        if (quoteAll || data.IndexOfAny($"{DEFAULT_ESCAPE_CHARACTER}{DEFAULT_SEPARATOR}\n\r".ToCharArray()) > -1)
        {
            return $"{DEFAULT_ESCAPE_CHARACTER}{data.Replace(DEFAULT_ESCAPE_CHARACTER.ToString(),
                $"{DEFAULT_ESCAPE_CHARACTER}{DEFAULT_ESCAPE_CHARACTER}")}{DEFAULT_ESCAPE_CHARACTER}";
        }
        return data;
    }

    /// <summary>
    ///     Create a CSV row item. If the string contains a quote, comma or carriage return/line feed, the value
    ///     will be encapsulated in quote. Also, all "quote" will be escaped as ""quote"
    /// </summary>
    /// <param name="items"></param>
    /// <returns></returns>
    public static string? WriteCsvItems(IEnumerable<string?>? items)
    {
        if (items == null)
        {
            return string.Empty;
        }

        List<string> strings = [];
        foreach (var item in items)
        {
            strings.Add(WriteCsvItem(item, false));
        }

        // Null items become empty fields, so three items with a null middle one give "x,,z".
        return StringUtils.Concat(strings.ToArray(), DEFAULT_SEPARATOR
            .ToString(CultureInfo.InvariantCulture));
    }

    public void AddRow(string?[] values)
    {
        AddRow(new CsvRow(values));
    }

    public void AddRow(CsvRow? csvRow)
    {
        if (csvRow == null)
        {
            return;
        }
        rows.Add(csvRow);
    }

    public void DeleteLastRow()
    {
        if (rows.Count < 1)
        {
            return;
        }
        rows.RemoveAt(rows.Count - 1);
    }

    /// <summary>
    ///     Set the first line of a csv file. If the array is "null" or empty, there is no header.
    /// </summary>
    /// <param name="value"></param>
    public void SetHeader(string[]? value)
    {
        // A null or zero-length array counts as no header, so ToString then writes no header line.
        HasHeader = ((value != null) && (value.Length != 0));
        Header = value;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        if (HasHeader)
        {
            sb.AppendLine(WriteCsvItems(Header));
        }
        rows.ForEach(r => { sb.AppendLine(WriteCsvItems(r.Values)); });
        return sb.ToString();
    }

    /// <summary>
    ///     Write this csv format to a file system path
    /// </summary>
    /// <param name="fileName"></param>
    public void WriteToFile(string fileName)
    {
        File.WriteAllText(fileName, ToString());
    }

    /// <summary>
    /// With the double quote as escape every quote counts. Otherwise a quote preceded by a single
    /// escape character is literal and not counted, while a quote preceded by two escape characters
    /// counts.
    /// </summary>
    private static int CountQuote(IEnumerable<char> line, char escapeCharacter)
    {
        int count = 0;
        if (escapeCharacter == '\"')
        {
            foreach (var c in line)
            {
                if (c == '\"')
                {
                    count++;
                }
            }
        }
        else
        {
            var l = line.ToArray();
            for (int i = 0; i < l.Length; i++)
            {
                if (l[i] == '\"')
                {
                    if (i > 0 && l[i - 1] == escapeCharacter)
                    {
                        if (i > 1 && l[i - 2] == escapeCharacter)
                        {
                            count++;
                        }
                    }
                    else
                    {
                        count++;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Keeps appending physical lines while the quote count is odd, meaning a quoted field is still
    /// open. It stops at end of stream even if a quote is left unbalanced.
    /// </summary>
    private static string? ReadLine(StreamReader reader, char escapeCharacter)
    {
        int quote;
        string? line = null;
        do
        {
            if (line != null)
            {
                // The line break swallowed by ReadLine is put back so that multi-line field
                // content is preserved.
                line += Environment.NewLine;
            }
            line += reader.ReadLine();
            quote = CountQuote(line, escapeCharacter);
        } while ((quote != 0) && (((quote % 2) != 0) && (!reader.EndOfStream)));

        return line;
    }

    private static string RemoveEscape(string? stringNoQuotes, char escapeCharacter)
    {
        if (String.IsNullOrEmpty(stringNoQuotes))
        {
            return String.Empty;
        }

        // With the double quote as escape, a doubled quote collapses to one; for example, a""b
        // becomes a"b.
        if (escapeCharacter == '\"')
        {
            return stringNoQuotes.Replace("\"\"", "\"");
        }

        return stringNoQuotes.Replace(string.Format("{0}{0}", escapeCharacter),
                escapeCharacter.ToString(CultureInfo.InvariantCulture))
            .Replace(string.Format("{0}\"", escapeCharacter), "\"");
    }

    private static string[]? SplitLine(string? line, char separator, char escapeCharacter)
    {
        // Without any quote the line is simply split and each field trimmed; for example, " a , b"
        // gives ["a","b"].
        if (line.IndexOf('\"') == -1)
        {
            // Ok the string has no ", we can safely split with the separator
            return line.Split(separator).Select(s => s.Trim()).ToArray();
        }

        // Pfew, we need to parse the line, because the csv string contains "...", 
        // and quotes quote are using the escape quote, or for 'Microsoft way' contains ""..."", 
        // so the separator is allowed within quotes

        List<string> result = new List<string>();
        int quote = 0;
        string current = string.Empty;

        char[] characters = line.ToCharArray();
        for (int i = 0; i < characters.Length; i++)
        {
            char character = characters[i];
            if (character == '\"')
            {
                if (escapeCharacter == '\"')
                {
                    // With the double quote as escape each quote toggles the in-quote state, so a
                    // doubled quote inside a field closes and reopens it and separators stay
                    // protected.
                    quote += quote == 0 ? 1 : -1;
                }
                else if (i > 0 && characters[i - 1] == escapeCharacter)
                {
                    if (i > 1 && characters[i - 2] == escapeCharacter)
                    {
                        quote += quote == 0 ? 1 : -1;
                    }
                }
                else
                {
                    quote += quote == 0 ? 1 : -1;
                }
            }

            // Only a separator outside quotes ends a field; separators inside quotes are kept as
            // content.
            if (quote == 0 && character.Equals(separator))
            {
                string noQuotes = StringUtils.RemoveQuotes(current.Trim());
                noQuotes = RemoveEscape(noQuotes, escapeCharacter);
                result.Add(noQuotes);
                current = string.Empty;
            }
            else
            {
                current += character;
            }

        }
        // The trailing field has no separator after it, so it is added after the loop.
        result.Add(RemoveEscape(StringUtils.RemoveQuotes(current.Trim()), escapeCharacter));

        return result.ToArray();
    }
}
