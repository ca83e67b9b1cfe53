using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One terminal highlighting rule: the keywords (one pattern a line) and how matches are drawn.
    /// </summary>
    [Serializable]
    public class SyntaxHighlightingItem
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Keyword { get; set; } = string.Empty;

        public int SortOrder { get; set; }

        [DefaultValue(true)]
        public bool IsEnabled { get; set; } = true;

        public bool IsBold { get; set; }

        public bool IsCaseSensitive { get; set; }

        public bool IsCompleteWord { get; set; }

        public bool IsRegex { get; set; }

        public bool IsUnderlined { get; set; }

        public TerminalSyntaxHighlightingColorValue BackgroundColor { get; set; } = TerminalSyntaxHighlightingColorValue.None;

        public TerminalSyntaxHighlightingColorValue ForegroundColor { get; set; } = TerminalSyntaxHighlightingColorValue.None;

        /// <summary>
        /// The HTML color used when BackgroundColor is CustomRgb.
        /// </summary>
        public string BackColorString { get; set; }

        /// <summary>
        /// The HTML color used when ForegroundColor is CustomRgb.
        /// </summary>
        public string TextColorString { get; set; }

        /// <summary>The background as the rule lists show it: the HTML color for CustomRgb, else the color's name.</summary>
        public string BackgroundString => BackgroundColor == TerminalSyntaxHighlightingColorValue.CustomRgb ? BackColorString : BackgroundColor.ToString();

        /// <summary>The foreground as the rule lists show it: the HTML color for CustomRgb, else the color's name.</summary>
        public string ForegroundString => ForegroundColor == TerminalSyntaxHighlightingColorValue.CustomRgb ? TextColorString : ForegroundColor.ToString();

        /// <summary>The rule as the lists show it: its name, or its keywords when it has none.</summary>
        public string NameString => string.IsNullOrEmpty(Name) ? Keyword : Name;
    }
}
