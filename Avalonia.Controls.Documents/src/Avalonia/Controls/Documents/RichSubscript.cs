using Avalonia.Media;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A span set below the baseline.
    /// </summary>
    public class RichSubscript : RichSpan
    {
        static RichSubscript()
        {
            BaselineAlignmentProperty.OverrideDefaultValue<RichSubscript>(BaselineAlignment.Subscript);
        }
    }
}
