/*
 * Resolves encoding names for the runtime's encoding lookup. Only "utf-8" maps to the built-in
 * UTF-8 encoding; every other name and every codepage number gets null, which leaves the request
 * to other providers.
 */
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class CustomUtf8EncodingProvider : EncodingProvider
    {
        public override Encoding GetEncoding(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Quote characters are stripped and case is ignored, so "UTF-8" and 'utf-8' both
            // match, while "utf8" without the hyphen does not.
            if (!name.Replace("\"", string.Empty).Replace("'", string.Empty).Equals("utf-8", System.StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return Encoding.UTF8;
        }

        public override Encoding GetEncoding(int codepage)
        {
            return null;
        }
    }
}
