/*
 * Named constants Slot0 to Slot7 for the indices 0 through 7, one for each slot position.
 */
#nullable enable
#pragma warning disable CS1591

internal static class SlotIndices
{
    public const int Slot0 = 0x00;
    public const int Slot1 = 0x01;
    public const int Slot2 = 0x02;
    public const int Slot3 = 0x03;
    public const int Slot4 = 0x04;
    public const int Slot5 = 0x05;
    public const int Slot6 = 0x06;
    public const int Slot7 = 0x07;
}
