/*
 * Collects independent static helpers that share no state: conversions for times, ids and
 * booleans, probing and creating files, HTTP Basic credentials, reading a stream up to a
 * delimiter, and splitting a command line. Helpers that build security-key types succeed only on
 * Windows, macOS and Linux and throw NotSupportedException elsewhere.
 */
using System.Collections.Generic;
using System.Text;

namespace Daldevel.Protocols.Core;

internal static class Helper
{
    public static DateTime DateTimeFromUtcEpoch(int time)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Converts to local time; for example, 86400 is one day after the epoch, shifted into the
        // machine's zone, and negative values fall before the epoch.
        return epoch.AddSeconds(time).ToLocalTime();
    }

    public static ItemType FileItemType(string path)
    {
        try
        {
            string? link = null;
            var attributes = File.GetAttributes(path);
            bool isDirectory = (attributes & FileAttributes.Directory) != 0;
            if ((attributes & FileAttributes.ReparsePoint) != 0)
            {
                var info = new FileInfo(path);
                // Follows the whole link chain, so the directory flag comes from the final target;
                // an unreachable target throws and falls into the catch.
                link = info.ResolveLinkTarget(true)?.FullName;
                if (link != null)
                    isDirectory = (File.GetAttributes(link) & FileAttributes.Directory) != 0;
            }

            return new ItemType(isDirectory, link);
        }
        catch
        {
            return new ItemType();
        }
    }

    public static FileStream? FileNew(string path, bool isOverwrite)
    {
        // Returns null rather than throwing when the file exists and overwriting is off; otherwise
        // File.Create truncates any existing file.
        if (!isOverwrite && File.Exists(path))
            return null;

        return File.Create(path);
    }

    public static string HttpAuthBasicData(string user, string password)
    {
        var str = user + ":" + password;
        // For example, "a" and "b" join to "a:b", which encodes to "YTpi".
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
    }

    public static int IndexedId(int id, int index)
    {
        // Packs index into the bits from 16 up; for example, id 5 and index 2 give 5 + 131072 =
        // 131077.
        return id + (index << 16);
    }

    public static SkEcdsaCert NewSkEcdsaCert(SkEcdsaKey key, Certificate cert)
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            return new SkEcdsaCert(key, cert);

        throw new NotSupportedException("FIDO2 keys not supported on mobile");
    }

    public static SkEd25519Cert NewSkEd25519Cert(SkEd25519Key key, Certificate cert)
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            return new SkEd25519Cert(key, cert);

        throw new NotSupportedException("FIDO2 keys not supported on mobile");
    }

    public static async Task ReadUntilAsync(this Stream stream, WorkBuffer buffer, byte ender, CancellationToken cancellationToken)
    {
        do
        {
            // Reads one byte per pass into space taken at offset buffer.Size, looping until that
            // byte equals ender, so ender stays in the buffer; end of stream makes
            // ReadExactlyAsync throw.
            await stream.ReadExactlyAsync(buffer.AllocMemory(buffer.Size, 1), cancellationToken);
        } while (buffer[buffer.Size - 1] != ender);
    }

    public static SkEcdsaKey SkEcdsaKeyFromBlob(Span<byte> data, ref int i)
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            return SkEcdsaKey.FromBlob(data, ref i);

        throw new NotSupportedException("FIDO2 keys not supported on mobile");        
    }

    public static SkEd25519Key SkEd25519KeyFromBlob(Span<byte> data, ref int i)
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            return SkEd25519Key.FromBlob(data, ref i);

        throw new NotSupportedException("FIDO2 keys not supported on mobile");
    }

    /// <summary>
    /// Whitespace separates arguments except inside quotes, a quote toggles quoting, and
    /// backslashes are literal unless a quote follows them; an unclosed quote runs to the end of
    /// the string, and empty input gives an empty list.
    /// </summary>
    public static List<string> SplitCommandLine(string commandLine)
    {
        var parts = new List<string>();
        var current = new StringBuilder();
        var inQuotes = false;
        var i = 0;

        while (i < commandLine.Length)
        {
            while (i < commandLine.Length && char.IsWhiteSpace(commandLine[i]))
                i++;

            for (; i < commandLine.Length; i++)
            {
                var c = commandLine[i];
                if (c == '"')
                {
                    // Inside quotes a doubled quote yields one literal quote and quoting stays on.
                    if (inQuotes && i + 1 < commandLine.Length && commandLine[i + 1] == '"')
                    {
                        current.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = !inQuotes;
                    }
                }
                else if (c == '\\')
                {
                    var start = i;
                    while (i < commandLine.Length && commandLine[i] == '\\')
                        i++;
                    if (i < commandLine.Length && commandLine[i] == '"')
                    {
                        // escapedLength counts the backslashes before the quote: 2n give n
                        // backslashes and toggle quoting, 2n+1 give n backslashes and a literal
                        // quote; for example, three backslashes give one backslash and a quote.
                        var escapedLength = i - start;
                        current.Append(commandLine.AsSpan(start, escapedLength / 2));
                        if ((escapedLength & 1) == 0)
                        {
                            inQuotes = !inQuotes;
                        }
                        else
                        {
                            current.Append('"');
                        }
                    }
                    else
                    {
                        // Copies the backslashes, then steps back so the for loop's i++ lands on
                        // the character that ended the run.
                        current.Append(commandLine.AsSpan(start, i - start));
                        i--;
                    }
                }
                else if (!inQuotes && char.IsWhiteSpace(c))
                {
                    // Leaves i on the whitespace so the outer loop skips it before the next
                    // argument.
                    break;
                }
                else
                {
                    current.Append(c);
                }
            }

            parts.Add(current.ToString());
            current = new StringBuilder();
        }

        return parts;
    }

    public static byte ToByte(this bool value)
    {
        return (byte)(value ? 1 : 0);
    }
}
