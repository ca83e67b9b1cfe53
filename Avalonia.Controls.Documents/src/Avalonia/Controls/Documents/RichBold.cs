using Avalonia.Media;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A span whose text is bold.
    /// </summary>
    public class RichBold : RichSpan
    {
        static RichBold()
        {
            FontWeightProperty.OverrideDefaultValue<RichBold>(FontWeight.Bold);
        }
    }
}
