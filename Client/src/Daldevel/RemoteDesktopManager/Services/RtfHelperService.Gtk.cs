using System.Text;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Services;

// The Linux edition of the macOS program's RtfHelperService (024's, which reads RTF through AppKit), under the same
// name, as the Linux start registers it.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The RTF service Kernel hands out: the plain text of RTF (a description, a secure note): the text of the
    /// document's groups, without the header's font, colour and style tables and the control words, a paragraph
    /// or line mark as a new line, escaped characters and Unicode ones as themselves.
    /// </summary>
    public class RtfHelperService : IRtfHelperService
    {
        private static readonly Regex Token = new Regex(@"\\(?:'(?<hex>[0-9a-fA-F]{2})|u(?<unicode>-?\d+)\s?\??|(?<word>[a-zA-Z]+)(?<arg>-?\d+)?\s?|(?<symbol>.))|(?<open>\{)|(?<close>\})|(?<text>[^\\{}\r\n]+)", RegexOptions.Compiled);

        private static readonly string[] Destinations = { "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "generator", "listtable", "listoverridetable", "rsidtbl", "xmlnstbl", "themedata", "latentstyles", "datastore" };

        public string ServiceName => "RtfHelperService";

        public string ToText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.TrimStart().StartsWith("{\\rtf", System.StringComparison.Ordinal))
            {
                return rtf;
            }

            var text = new StringBuilder();
            var skipped = new System.Collections.Generic.Stack<bool>();
            var skip = false;
            var groupStart = false;
            foreach (Match token in Token.Matches(rtf))
            {
                if (token.Groups["open"].Success)
                {
                    skipped.Push(skip);
                    groupStart = true;
                    continue;
                }

                if (token.Groups["close"].Success)
                {
                    skip = skipped.Count > 0 && skipped.Pop();
                    continue;
                }

                var starting = groupStart;
                groupStart = false;
                var word = token.Groups["word"].Value;
                var symbol = token.Groups["symbol"].Value;
                if (symbol == "*" || (starting && System.Array.IndexOf(Destinations, word) >= 0))
                {
                    skip = true;
                }

                if (skip)
                {
                    continue;
                }

                if (token.Groups["text"].Success)
                {
                    text.Append(token.Groups["text"].Value);
                }
                else if (token.Groups["hex"].Success)
                {
                    text.Append(Encoding.Latin1.GetString(new[] { System.Convert.ToByte(token.Groups["hex"].Value, 16) }));
                }
                else if (token.Groups["unicode"].Success)
                {
                    text.Append((char)(short)int.Parse(token.Groups["unicode"].Value));
                }
                else if (word is "par" or "line")
                {
                    text.AppendLine();
                }
                else if (word == "tab")
                {
                    text.Append('\t');
                }
                else if (symbol is "\\" or "{" or "}")
                {
                    text.Append(symbol);
                }
            }

            return text.ToString().TrimEnd();
        }
    }
}
