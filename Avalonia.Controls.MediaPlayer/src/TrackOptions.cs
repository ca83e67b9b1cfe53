using System;

/// <summary>
/// Option values the decoder puts in pixel buffer attributes: Enabled is Core Foundation's
/// kCFBooleanTrue.
/// </summary>
internal static class TrackOptions
{
    private const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

    public static readonly NSNumber Enabled = ReadBoolean("kCFBooleanTrue");

    private static NSNumber ReadBoolean(string symbol)
    {
        nint library = DynamicLibrary.OpenLibrary(CoreFoundation, 0);
        return DynamicLibrary.ReadTypeSymbol(library, symbol);
    }
}
