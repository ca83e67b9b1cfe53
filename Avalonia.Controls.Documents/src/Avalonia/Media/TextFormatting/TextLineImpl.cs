namespace Avalonia.Media.TextFormatting;

/// <summary>
/// Local equivalent of the helper Avalonia keeps internal on its text line: where a run's baseline
/// sits below the line's top.
/// </summary>
internal static class TextLineImpl
{
    public static double GetBaselineOffset(TextLine textLine, DrawableTextRun run)
    {
        var baseline = run.Baseline;
        var offset = -baseline;

        switch (run.Properties?.BaselineAlignment ?? BaselineAlignment.Baseline)
        {
            case BaselineAlignment.Top:
            case BaselineAlignment.TextTop:
                offset += textLine.Height - textLine.Extent + run.Size.Height / 2;
                break;
            case BaselineAlignment.Center:
                offset += textLine.Height / 2 + baseline - run.Size.Height / 2;
                break;
            case BaselineAlignment.Subscript:
            case BaselineAlignment.Bottom:
            case BaselineAlignment.TextBottom:
                offset += textLine.Height - run.Size.Height + baseline;
                break;
            case BaselineAlignment.Superscript:
                offset += baseline;
                break;
            default:
                offset += textLine.Baseline;
                break;
        }

        return offset;
    }
}
