namespace Avalonia.Controls.Charts;

public class KagiSegment
{
    public double StartValue { get; set; }
    public double EndValue { get; set; }
    /// <summary>
    /// The renderer draws Yang at 1.5× StrokeThickness, not with a separate width.
    /// </summary>
    public bool IsYang { get; set; } // True = thick line (Yang), False = thin line (Yin)
    /// <summary>
    /// Horizontal segments have StartValue equal to EndValue and only move the line sideways.
    /// </summary>
    public bool IsHorizontal { get; set; } // True if this segment is a shoulder or waist (horizontal line)
}

public struct Brick
{
    public double Low { get; }
    public double High { get; }
    public bool IsUp { get; }

    /// <summary>
    /// The bounds are stored ordered whatever the argument order; direction is kept only in isUp.
    /// </summary>
    public Brick(double start, double end, bool isUp)
    {
        Low = System.Math.Min(start, end);
        High = System.Math.Max(start, end);
        IsUp = isUp;
    }
}
