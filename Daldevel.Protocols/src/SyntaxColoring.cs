using System.Collections.Generic;
using SkiaSharp;

namespace Daldevel.Protocols
{
    /// <summary>
    /// The terminal's syntax coloring: keywords or regular expressions whose matches in the output
    /// are drawn with their own colours, underline or bold.
    /// </summary>
    public class SyntaxColoring
    {
        /// <summary>
        /// Whether the view colors its text (the clickable URLs included).
        /// </summary>
        public bool IsActive { get; set; } = true;

        public List<Item> Items { get; } = new();

        public class Item
        {
            public string Keyword { get; set; }

            /// <summary>
            /// A palette index (0 to 15), or -1 to keep the text's own colour.
            /// </summary>
            public int ForegroundColor { get; set; } = -1;

            public int BackgroundColor { get; set; } = -1;

            /// <summary>
            /// A colour given as RGB, which wins over the palette index.
            /// </summary>
            public SKColor? TextColor { get; set; }

            public SKColor? BackColor { get; set; }

            public bool IsBold { get; set; }

            public bool IsUnderlined { get; set; }

            public bool IsRegex { get; set; }

            public bool IsCaseSensitive { get; set; }

            public void SetTextColor(SKColor? color)
            {
                TextColor = color;
            }

            public void SetBackColor(SKColor? color)
            {
                BackColor = color;
            }
        }
    }
}
