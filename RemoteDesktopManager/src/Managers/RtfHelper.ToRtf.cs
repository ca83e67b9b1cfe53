using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class RtfHelper
    {
        /// <summary>
        /// The RTF of a plain text (a secure note typed or imported as text, a document script): one
        /// paragraph per line, RTF's control characters escaped, characters beyond ASCII as \u escapes.
        /// </summary>
        internal static string ToRtf(string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0 ");

            foreach (char c in (text ?? string.Empty).Replace("\r\n", "\n"))
            {
                switch (c)
                {
                    case '\\':
                    case '{':
                    case '}':
                        rtf.Append('\\').Append(c);
                        break;
                    case '\n':
                    case '\r':
                        rtf.Append(@"\par ");
                        break;
                    case '\t':
                        rtf.Append(@"\tab ");
                        break;
                    default:
                        if (c > 127)
                            rtf.Append(@"\u").Append((short)c).Append('?');
                        else
                            rtf.Append(c);
                        break;
                }
            }

            return rtf.Append('}').ToString();
        }
    }
}
