using Avalonia.Media;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A span whose text is underlined.
    /// </summary>
    public class RichUnderline : RichSpan
    {
        static RichUnderline()
        {
            TextDecorationsProperty.OverrideDefaultValue<RichUnderline>(Media.TextDecorations.Underline);
        }
    }
}
