using Avalonia.Media;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A span whose text is italic.
    /// </summary>
    public class RichItalic : RichSpan
    {
        static RichItalic()
        {
            FontStyleProperty.OverrideDefaultValue<RichItalic>(FontStyle.Italic);
        }
    }
}
