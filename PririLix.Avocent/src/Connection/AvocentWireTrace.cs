/*
 * Writes a one-line summary of each Avocent message to standard error when the environment
 * variable is exactly "1"; the flag is read once, when the class is first used, and the timestamp
 * is local time.
 */
using PririLix.Avocent.Protocol;

namespace PririLix.Avocent.Connection;

/// <summary>
/// One-line diagnostic tracing of Avocent session messages.
/// Enabled with <c>PRIRILIX_AVOCENT_WIRE_TRACE=1</c>.
/// </summary>
internal static class AvocentWireTrace
{
    private static readonly bool enabled = Environment.GetEnvironmentVariable(
        "PRIRILIX_AVOCENT_WIRE_TRACE") == "1";

    internal static bool Enabled => enabled;

    internal static void Trace(string channel, string direction, ReadOnlySpan<byte> message)
    {
        if (!enabled)
            return;

        string description;
        // A frame whose header cannot be read is still logged, as unparsed, so a malformed header
        // does not make tracing throw.
        try
        {
            var frame = AvocentFrameCodec.ReadRequired(message);
            description = $"{frame.Family}/{frame.Signature} 0x{frame.MessageType:X4}";
        }
        catch
        {
            description = "unparsed";
        }

        Console.Error.WriteLine(
            $"[avocent-wire] {DateTime.Now:HH:mm:ss.fff} {channel} {direction} {description} len={message.Length}");
    }
}
