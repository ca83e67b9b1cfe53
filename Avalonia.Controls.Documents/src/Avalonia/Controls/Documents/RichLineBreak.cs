namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A line break inside a paragraph.
    /// </summary>
    public class RichLineBreak : RichInline
    {
    }
}
