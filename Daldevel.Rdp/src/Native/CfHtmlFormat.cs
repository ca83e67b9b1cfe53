using System.Text;

namespace Daldevel.Rdp.Native;

/// <summary>
/// The "HTML Format" clipboard data: a header of "Name:value" lines giving the byte offsets of
/// the HTML and of the copied fragment within the UTF-8 data, then the HTML.
/// </summary>
internal class CfHtmlFormat
{
    private const string StartFragmentComment = "<!--StartFragment-->";
    private const string EndFragmentComment = "<!--EndFragment-->";
    private const string HeaderFormat = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";

    private CfHtmlFormat(int startHtml, int endHtml)
    {
        StartHtml = startHtml;
        EndHtml = endHtml;
    }

    public int StartHtml { get; }

    public int EndHtml { get; }

    /// <summary>
    /// Reads the header up to the first line that is not "Name:value"; fails when StartHTML or
    /// EndHTML is missing or not a number.
    /// </summary>
    public static unsafe bool TryFromBytes(nint data, uint size, out CfHtmlFormat format)
    {
        format = null;
        int? startHtml = null;
        int? endHtml = null;

        var text = Encoding.UTF8.GetString(new ReadOnlySpan<byte>(data.ToPointer(), (int)size)).TrimFromZero();

        foreach (var line in text.Split('\n'))
        {
            var separator = line.IndexOf(':');
            if (line.StartsWith('<') || separator <= 0)
            {
                break;
            }

            try
            {
                switch (line.Substring(0, separator))
                {
                    case "StartHTML":
                        startHtml = line.Substring(separator + 1).Atoi();
                        break;
                    case "EndHTML":
                        endHtml = line.Substring(separator + 1).Atoi();
                        break;
                }
            }
            catch (FormatException)
            {
                return false;
            }
        }

        if (startHtml is null || endHtml is null)
        {
            return false;
        }

        format = new CfHtmlFormat(startHtml.Value, endHtml.Value);
        return true;
    }

    /// <summary>
    /// Wraps the HTML as one fragment in a document and puts the header with its offsets before it.
    /// </summary>
    public static string Create(string html)
    {
        var prefix = "<html><body>" + StartFragmentComment;
        var suffix = EndFragmentComment + "</body></html>";
        var headerLength = Encoding.UTF8.GetByteCount(string.Format(HeaderFormat, 0, 0, 0, 0));

        var startFragment = headerLength + Encoding.UTF8.GetByteCount(prefix);
        var endFragment = startFragment + Encoding.UTF8.GetByteCount(html);
        var endHtml = endFragment + Encoding.UTF8.GetByteCount(suffix);

        return string.Format(HeaderFormat, headerLength, endHtml, startFragment, endFragment) + prefix + html + suffix;
    }
}
