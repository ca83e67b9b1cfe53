using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.Utilities;

namespace Avalonia.Controls.Documents;

/// <summary>
/// Local equivalent of Avalonia's internal run of the same name. A text run that stands for a control placed among the text: it takes the control's measured size
/// and sits on the text baseline. The view that lays out the text arranges the control itself, so
/// the run draws nothing.
/// </summary>
internal sealed class EmbeddedControlRun : DrawableTextRun
{
    public EmbeddedControlRun(Control control, TextRunProperties properties)
    {
        Control = control;
        Properties = properties;
    }

    public Control Control { get; }

    public override TextRunProperties? Properties { get; }

    public override Size Size => Control.DesiredSize;

    /// <summary>
    /// The distance from the run's top to its baseline: the control's height, or its baseline
    /// offset when it sets one.
    /// </summary>
    public override double Baseline
    {
        get
        {
            double baseline = Size.Height;
            double baselineOffsetValue = Control.GetValue(TextBlock.BaselineOffsetProperty);
            if (!MathUtilities.IsZero(baselineOffsetValue))
                baseline = baselineOffsetValue;
            return baseline;
        }
    }

    public override void Draw(DrawingContext drawingContext, Point origin)
    {
    }
}
