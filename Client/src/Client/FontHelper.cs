using System;
using AppKit;

namespace Client
{
    /// <summary>
    /// Fonts by name, as the settings store them, falling back to the system font of the size asked for.
    /// </summary>
    public static class FontHelper
    {
        /// <summary>
        /// The font of small captions (badges, overlays): the system's own.
        /// </summary>
        public const string CaptionFont = ".AppleSystemUIFont";

        /// <summary>
        /// The system's bold font (flyout titles).
        /// </summary>
        public const string BoldFontName = ".AppleSystemUIFontBold";

        public static NSFont GetFont(string fontName, nfloat size)
        {
            return NSFont.FromFontName(fontName, size) ?? NSFont.SystemFontOfSize(size);
        }
    }
}
