namespace Avalonia.Utilities;

/// <summary>
/// Local equivalent of the numeric helpers Avalonia keeps internal: only those the views call.
/// </summary>
internal static class MathUtilities
{
    private const double Epsilon = 2.2204460492503131e-016;

    public static double Clamp(double value, double min, double max) => value < min ? min : value > max ? max : value;

    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

    public static bool IsZero(double value) => System.Math.Abs(value) < 10.0 * Epsilon;
}
