/*
 * Static helpers with no shared state. The Core.Upper extension decides whether a connection uses
 * its configured proxy. Another group turns raw codes and text into strings: status messages,
 * whitespace-separated fields, and backslash escapes. The escape decoding is split between two
 * methods: SequenceFromString walks the text and hands each backslash to ConvertEscape, which
 * appends the decoded character to the shared StringBuilder and reports how many input characters
 * it used. The rest read a public key file through KeyConverter and build the smart card provider
 * list.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Daldevel.Protocols;

public static class DaldevelProtocolsHelper
{
    /// <summary>
    /// Returns the ProxyType cast from Value(3), or PROXY_TYPE_NONE when a bypass rule applies. The
    /// rules are tried in this order, and the first that fires wins: no proxy set, no host in
    /// String(2), the local host check when Value(22) is nonzero, then each entry of the comma list
    /// in String(27).
    /// </summary>
    internal static ProxyType GetProxyType(this Core.Upper upper)
    {
        bool IsMatch(string host, string exclusion)
        {
            // Convert * to .* and ? to . for pattern matching
            var pattern = "^" + Regex.Escape(exclusion)
                .Replace(@"\*", ".*")
                .Replace(@"\?", ".") + "$";
            return Regex.IsMatch(host, pattern);
        }

        var proxyType = (ProxyType)upper.Value(3);
        if (proxyType == ProxyType.PROXY_TYPE_NONE)
        {
            return proxyType;
        }
        
        var host = upper.String(2);
        if (host == null)
        {
            return ProxyType.PROXY_TYPE_NONE;
        }

        if (upper.Value(22) != 0)
        {
            // Note: These checks use string comparison for well-known IP address patterns.
            if (host == "localhost" || IsMatch(host, "127.*.*.*") || host == "::1")
            {
                return ProxyType.PROXY_TYPE_NONE;
            }
        }
        
        var exceptions = upper.String(27);
        if (exceptions != null)
        {
            // RemoveEmptyEntries drops the empty items left by doubled or trailing commas. An item
            // made only of spaces survives the split and trims to an empty pattern, which matches
            // only an empty host.
            var addresses = exceptions.Split(',', StringSplitOptions.RemoveEmptyEntries);

            foreach (var addr in addresses)
            {
                // Trim whitespace (FreeRDP format: "192.*, 127.0.0.1, local, .example.com")
                var exclusion = addr.Trim();

                // Convert FreeRDP format to .NET pattern format:
                // - ".example.com" → "*.example.com" (note: thus .example.com does not
                //   bypass the proxy for example.com)
                if (exclusion.StartsWith('.'))
                {
                    exclusion = "*" + exclusion;
                }

                // Entries without wildcards, such as local, must equal the host exactly.
                if (IsMatch(host, exclusion))
                {
                    return ProxyType.PROXY_TYPE_NONE;
                }
            }
        }

        // No bypass rule matched, so the configured type is used.
        return proxyType;
    }
    
    /// <summary>
    /// Helper method to move offset to next field
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    // ReSharper disable once InconsistentNaming
    public static int NextField(this string text, int offset)
    {
        ArgumentNullException.ThrowIfNull(text);

        // Scans from offset past the current run of non-blank characters, then past the spaces and
        // tabs after it. It returns the start of the next field, or text.Length if there is none.
        // Example: for "ab  cd" from 0, the first blank is at 2, the blanks are skipped to 4, and
        // 4 is returned. An offset at or past the end is returned unchanged.
        var i = offset;
        for (; i < text.Length; ++i)
        {
            var c = text[i];
            if (c != ' ' && c != '\t')
            {
                continue;
            }

            // c is reread only while i is in range, so text that ends in blanks leaves i at
            // text.Length.
            while (i < text.Length && (c == ' ' || c == '\t'))
            {
                ++i;
                if (i < text.Length)
                {
                    c = text[i];
                }
            }

            // Only the first blank run is skipped.
            break;
        }

        return i;
    }
    
    /// <summary>
    /// Helper method to translate standard code to an error string
    /// </summary>
    public static string StringFromError(int code)
    {
        // Numbers that are not CompletionCode members get the generic text. Members that are
        // missing from the switch fall to the default arm, whose text includes the number.
        if (Enum.IsDefined(typeof(CompletionCode), code))
        {
            var completionCode = (CompletionCode)code;
            var message = completionCode switch
            {
                CompletionCode.SUCCESS => "Success",
                CompletionCode.FAIL => "Non specific error.",
                CompletionCode.FAIL_PERMISSION_DENIED => "Permission denied: incorrect credentials or security settings prevent the operation to complete.",
                CompletionCode.FAIL_OUT_OF_STORAGE_SPACE => "Out of storage space.",
                CompletionCode.FAIL_FILE_DOES_EXIST => "File or directory already exists.",
                CompletionCode.FAIL_REACHED_LIMIT => "Limit error.",
                CompletionCode.FAIL_PATH_DOES_NOT_EXIST => "File or directory not found.",
                CompletionCode.END_OF_FILE => "End of file or data",
                CompletionCode.FAIL_HOST_NOT_FOUND => "Host not found.",
                CompletionCode.FAIL_HOST_UNREACHABLE => "Host unreachable.",
                CompletionCode.FAIL_NETWORK_DOWN => "The network failed or is unavailable.",
                CompletionCode.FAIL_TIMEOUT => "Operation timed out.",
                CompletionCode.FAIL_CONNECTION_RESET => "Connection reset.",
                CompletionCode.FAIL_NOT_CONNECTED => "Not connected error.",
                CompletionCode.FAIL_ABORTED => "Operation cancelled by the user.",
                CompletionCode.FAIL_NOT_IMPLEMENTED => "Operation is unsupported.",
                CompletionCode.FAIL_ALREADY_CONNECTED => "Already connected.",
                CompletionCode.FAIL_FILE_TYPE_UNKNOWN => "File type unknown.",
                CompletionCode.FAIL_NEED_PASSWORD => "Operation needs a password to complete.",
                CompletionCode.FAIL_BUFFER_TOO_SMALL => "Buffer too small.",
                CompletionCode.FAIL_PROTOCOL_ERROR => "Protocol error.",
                CompletionCode.FTP_FAIL_BAD_REPLY => "The server sent a bad reply.",
                CompletionCode.FTP_FAIL_LOGGIN_DENIED => "The server does not accept the login credentials.",
                CompletionCode.FTP_FAIL_FILE_UNAVAILABLE => "Remote file or directory not found.",
                CompletionCode.FTP_FAIL_SHUTTING_DOWN => "The server is shutting down.",
                CompletionCode.FTP_FAIL_DATA_CONNECTION => "Unable to make data connection.",
                CompletionCode.FTP_FAIL_ABORTED => "The server closed the connection.",
                CompletionCode.FTP_FAIL_SERVER_ERROR => "The server encountered an internal error.",
                CompletionCode.FTP_FAIL_SERVER_FULL => "The server is full.",
                CompletionCode.FTP_FAIL_SYNTAX_ERROR => "Syntax error: the server is unable to understand the request.",
                CompletionCode.FTP_FAIL_INVALID_ARG => "Invalid argument: the server does not understand or support some arguments of the request.",
                CompletionCode.FTP_FAIL_NOT_IMPLEMENTED => "Invalid command: the server does not support the request.",
                CompletionCode.FTP_FAIL_BAD_SEQUENCE => "The server received a bad sequence of requests.",
                CompletionCode.FTP_FAIL_NOT_LOGGED_IN => "Not logged in.",
                CompletionCode.FTP_FAIL_NO_ACCOUNT => "An account is required to complete the request.",
                CompletionCode.FTP_FAIL_PERMISSION_DENIED => "Security settings on the server prevent the request to complete.",
                CompletionCode.FTP_FAIL => "Non specific FTP error.",
                CompletionCode.FTP_FAIL_TIMEOUT => "The server timed out.",
                CompletionCode.FTP_FAIL_SOME_FILE_NOT_TRANSFERED => "One or more files could not be transfered.",
                CompletionCode.FTP_FAIL_ACTIVE_MODE_CONFLICT => "Using a proxy with FTP protocol requires to be in passive mode.",
                CompletionCode.FTP_FAIL_ACTIVE_MODE_DENIED => "Active mode might be forbidden by your system.",
                CompletionCode.WEBDAV_FAIL_LOCKED => "The requested resource is locked by another user.",
                CompletionCode.WEBDAV_FAIL_MOVED => "The requested resource is moved or available at another path.",
                CompletionCode.SSH_FAIL_LOST_CONNECTION => "SSH connection lost.",
                CompletionCode.SSH_FAIL_OPERATION_NOT_SUPPORTED_BY_SERVER => "Operation is not supported by server.",
                CompletionCode.SSH_FAIL_KEY_DUPLICATE => "Key is already loaded.",
                CompletionCode.SSH_FAIL_NO_ALGO => "No SSH algorithm enabled. Verify your SSH algorithm settings.",
                CompletionCode.SSH_FAIL_NO_MATCH => "Unable to find a matching algorithm with SSH server. You may consult the logs to see the server proposed algorithms and enable them in the SSH algorithm settings.",
                _ => $"This case should not happen {code}",
            };

            return message;
        }

        return "Operation failed";
    }
    
    public static string StringFromError(CompletionCode code)
    {
        return StringFromError((int)code);
    }

    /// <summary>
    /// Helper method to decode libssh2 escaped sequences.
    /// (OpenSSH stores escaped sequences that we need to decode before sending to libssh2 because libssh2 doesn't
    /// do it internally.)
    /// </summary>
    public static string? SequenceFromString(string? text)
    {
        // Null gives an empty string, not null.
        if (text == null)
        {
            return string.Empty;
        }
        
        var sequence = new StringBuilder();

        var i = 0;

        while (i < text.Length)
        {
            if (text[i] == '\\')
            {
                // Character is '\'
                var advance = ConvertEscape(text, i, sequence);
                // A return of 0 means the escape was not valid. The backslash then falls through,
                // is copied literally, and only one character is consumed, so the next character
                // is read on its own. Example: "a\tb" gives a, tab, b, while "\q" stays as a
                // backslash followed by q.
                if (advance > 0)
                {
                    // It is an escape, do not add the character.
                    i += advance;
                    continue;
                }
            }

            // Character is not '\'
            sequence.Append(text[i]);
            ++i;
        }

        return sequence.ToString();
    }

    private static int ConvertEscape(string text, int i, StringBuilder sequence)
    {
        // text[i] == '\\'

        if (i + 1 >= text.Length)
        {
            // The '\\' is not an escape.
            return 0;
        }

        var c = text[i + 1];

        switch (c)
        {
            case 'a':
                sequence.Append('\a');
                return 2;
            case 'b':
                sequence.Append('\b');
                return 2;
            case 'e':
                sequence.Append((char)0x1b); /* escape character (ASCII 27) */
                return 2;
            case 'f':
                sequence.Append('\f');
                return 2;
            case 'n':
                sequence.Append('\n');
                return 2;
            case 'r':
                sequence.Append('\r');
                return 2;
            case 't':
                sequence.Append('\t');
                return 2;
            case 'v':
                sequence.Append('\v');
                return 2;
            case '\\':
                sequence.Append('\\');
                return 2;
            case '\'':
                sequence.Append('\'');
                return 2;
            case '"':
                sequence.Append('\"');
                return 2;
            case '?':
                sequence.Append('?');
                return 2;
            default:
                break;
        }

        // Octal sequence
        if (c >= '0' && c <= '7')
        {
            // Octal needs exactly three octal digits, so \12 at the end of the text, or \18, is
            // left undecoded.
            if (i + 3 >= text.Length)
            {
                // The '\\' is not an escape.
                return 0;
            }

            if (text[i + 2] >= '0' && text[i + 2] <= '7' && text[i + 3] >= '0' && text[i + 3] <= '7')
            {
                // The digits are weighted 64, 8 and 1, so \101 gives 64+0+1 = 65, which is 'A'.
                // The largest value, \777, is 511.
                var convert = char.ConvertFromUtf32(text[i + 3] - '0' + (text[i + 2] - '0') * 8 + (c - '0') * 64);
                sequence.Append(convert);
                return 4;
            }

            // The '\\' is not an escape.
            return 0;
        }

        // Hex sequence
        if (c == 'x')
        {
            try
            {
                // Exactly two characters after x are parsed as hex, so \x41 gives 'A'. Substring
                // throws when fewer than two remain and int.Parse throws on non-hex text; both end
                // in the catch.
                c = (char)int.Parse(text.Substring(i + 2, 2), NumberStyles.HexNumber);
                sequence.Append(c);
                return 4;
            }
            catch (Exception)
            {
                // The '\\' is not an escape.
                return 0;
            }
        }
        
        // Unicode hex sequence
        if (c == 'u')
        {
            try
            {
                c = (char)int.Parse(text.Substring(i + 2, 4), NumberStyles.HexNumber);
                sequence.Append(c);
                return 6;
            }
            catch (Exception)
            {
                // The '\\' is not an escape.
                return 0;
            }
        }
        
        // Unicode hex sequence
        if (c == 'U')
        {
            try
            {
                // char.ConvertFromUtf32 yields a surrogate pair above 0xFFFF. It throws for values
                // in the surrogate range or beyond 0x10FFFF, which the catch turns into 0.
                var convert = char.ConvertFromUtf32(int.Parse(text.Substring(i + 2, 8), NumberStyles.HexNumber));
                sequence.Append(convert);
                return 10;
            }
            catch (Exception)
            {
                // The '\\' is not an escape.
                return 0;
            }
        }

        // The '\\' is not an escape.
        return 0;
    }

    /// <summary>
    /// Hands the file text to KeyConverter: SetPublic must succeed before MakePublicBlobText, and
    /// only after both can the key and comment text be read. A failing step throws an Exception
    /// carrying the converter's log text, and the using block disposes the converter either way.
    /// </summary>
    public static void StringFromPublicKeyFile(string path, out string keyBlob, out string comment)
    {
        ArgumentNullException.ThrowIfNull(path);

        keyBlob = string.Empty;
        comment = string.Empty;

        // File.ReadAllText throws for a missing or unreadable path before any converter is
        // created.
        var data = File.ReadAllText(path);

        using (var converter = new KeyConverter())
        {
            if (converter.SetPublic(data) != CompletionCode.SUCCESS)
            {
                throw new Exception(converter.GetLogText());
            }

            if (converter.MakePublicBlobText() != CompletionCode.SUCCESS)
            {
                throw new Exception(converter.GetLogText());
            }

            keyBlob = converter.GetKeyText()!;
            comment = converter.GetCommentText()!;
        }
    }
    
    /// <summary>
    /// Builds a newline-terminated list of certificate sources. On Windows, any method other than
    /// PKCS adds CAPI first. One PKCS11 entry per provider path follows when the path array is
    /// non-empty and the method is not the default value. Example: on Windows, with a method that
    /// is neither PKCS nor default and one path p, the result is CAPI\nPKCS11:p\n.
    /// </summary>
    public static string? StringFromSmartCardMethod(SetSmartCardCertificateMethod method)
    {
        var list = string.Empty;

        if (OperatingSystem.IsWindows())
        {
            if (method != SetSmartCardCertificateMethod.PKCS)
            {
                list = "CAPI\n";
            }
        }
        else
        {
            // An unspecified method falls back to AUTO on Unix platforms
            if (method == default)
            {
                method = SetSmartCardCertificateMethod.AUTO;
            }
        }

        // This check runs after the Unix fallback, so on Windows a default method gets CAPI alone
        // and no PKCS11 entries.
        if (DaldevelProtocols.Pkcs11ProviderPaths is {Length: > 0} && method != default)
        {
            foreach (var provider in DaldevelProtocols.Pkcs11ProviderPaths)
            {
                list += $"PKCS11:{provider}\n";
            }
        }

        // An empty list is returned as null.
        return list.Length > 0 ? list : null;
    }
}
