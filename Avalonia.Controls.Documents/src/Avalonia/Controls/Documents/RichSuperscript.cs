using Avalonia.Media;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A span set above the baseline.
    /// </summary>
    public class RichSuperscript : RichSpan
    {
        static RichSuperscript()
        {
            BaselineAlignmentProperty.OverrideDefaultValue<RichSuperscript>(BaselineAlignment.Superscript);
        }
    }
}
