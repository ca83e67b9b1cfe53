/*
 * Declares flag bits that mark the start and end of a video frame.
 */
namespace PririLix.Avocent.Protocol.Avsp;

[Flags]
internal enum AvspVideoFlags : byte
{
    None = 0x00,
    StartOfFrame = 0x01,
    EndOfFrame = 0x02,
}
