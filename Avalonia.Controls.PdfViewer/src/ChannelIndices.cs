/*
 * Maps red, green, blue and alpha to indices 0 through 3, in that order.
 */
#nullable enable
#pragma warning disable CS1591

internal static class ChannelIndices
{
    public const int Red = 0x00;
    public const int Green = 0x01;
    public const int Blue = 0x02;
    public const int Alpha = 0x03;
}
