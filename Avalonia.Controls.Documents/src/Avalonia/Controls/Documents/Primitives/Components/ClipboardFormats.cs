/*
 * Picks the byte-based clipboard formats that carry RTF on the current operating system, and
 * defines an in-process format for document snapshots. Rtf and RtfAliases are each built once, by
 * static initializers that check the OS. TryGetClipboardFormat maps the name "Rtf" to Rtf.
 * EnumerateFormats yields that main format first and then the aliases, so a reader can try each
 * native name in turn; any other name yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Components;

/// <summary>
/// Holds RTF clipboard formats.
/// </summary>
public static class ClipboardFormats
{
    /// <summary>
    /// Only "Rtf" matches, in any letter case; every other name, including null, returns null.
    /// </summary>
    public static DataFormat<byte[]> TryGetClipboardFormat(string formatName)
    {
        if (string.Equals(formatName, "Rtf", StringComparison.OrdinalIgnoreCase))
        {
            return Rtf;
        }

        return null;
    }

    /// <summary>
    /// Lazy iterator that yields nothing for a name TryGetClipboardFormat rejects. For "Rtf" on
    /// macOS, for example, it yields "public.rtf" and then "com.microsoft.rtf-compatible".
    /// </summary>
    internal static IEnumerable<DataFormat<byte[]>> EnumerateFormats(string formatName)
    {
        var format = TryGetClipboardFormat(formatName);
        if (format is null)
        {
            yield break;
        }

        yield return format;

        if (!string.Equals(formatName, "Rtf", StringComparison.OrdinalIgnoreCase))
        {
            yield break;
        }

        foreach (var alias in RtfAliases)
        {
            yield return alias;
        }
    }

    /// <summary>
    /// Platform-specific RTF clipboard format.
    /// </summary>
    public static DataFormat<byte[]> Rtf { get; } = CreateRtf();

    /// <summary>
    /// In-process snapshot clipboard format (object format).
    /// </summary>
    public static DataFormat<DocumentSnapshot> InProcessSnapshot { get; } =
        DataFormat.CreateInProcessFormat<DocumentSnapshot>("avalonia.controls.documents.snapshot.v1");

    /// <summary>
    /// RTF clipboard aliases for reading from native clipboards.
    /// </summary>
    public static IReadOnlyList<DataFormat<byte[]>> RtfAliases { get; } = CreateRtfAliases();

    /// <summary>
    /// Windows and macOS use their own native RTF names; every other platform falls back to the
    /// MIME type.
    /// </summary>
    private static DataFormat<byte[]> CreateRtf()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return DataFormat.CreateBytesPlatformFormat("Rich Text Format");
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return DataFormat.CreateBytesPlatformFormat("public.rtf");
        }

        return DataFormat.CreateBytesPlatformFormat("text/rtf");
    }

    /// <summary>
    /// Windows gets an empty list, so there EnumerateFormats yields only Rtf.
    /// </summary>
    private static IReadOnlyList<DataFormat<byte[]>> CreateRtfAliases()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return Array.Empty<DataFormat<byte[]>>();
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return new[]
            {
                DataFormat.CreateBytesPlatformFormat("com.microsoft.rtf-compatible")
            };
        }

        return new[]
        {
            DataFormat.CreateBytesPlatformFormat("application/rtf")
        };
    }
}
