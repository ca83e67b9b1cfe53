/*
 * Declares the byte codes for how a share request was answered.
 */
namespace PririLix.Avocent.Protocol.Avsp;

internal enum AvspShareAction : byte
{
    Timeout = 0x00,
    Reject = 0x01,
    Accept = 0x02,
    Passive = 0x03,
}
