/*
 * Declares the Avsp sharing, mouse acceleration, platform and login video option values.
 */
namespace PririLix.Avocent.Protocol.Avsp;

internal enum AvspSharingMode : byte
{
    None = 0x00,
    Shared = 0x01,
    Stealth = 0x02,
    Exclusive = 0x05,
    Preemption = 0x06,
}

/// <summary>
/// Availability is a bit set, so Preemption is 0x04 here while the sharing mode value for
/// preemption is 0x06; the two enums do not convert into each other.
/// </summary>
[Flags]
internal enum AvspSharingAvailability : byte
{
    None = 0x00,
    Shared = 0x01,
    Stealth = 0x02,
    Preemption = 0x04,
}

internal enum AvspMouseAccelerationMode : byte
{
    None = 0x00,
    Absolute = 0x01,
    Relative = 0x02,
}

internal enum AvspPlatformType : ushort
{
    Unknown = 0x0000,
    Aspeed = 0x4153,
    Dvc5 = 0x4435,
    Pilot3 = 0x5033,
    Pilot4 = 0x5034,
}

[Flags]
internal enum AvspLoginVideoFlags : ushort
{
    None = 0x0000,
    VideoOverPrimary = 0x0001,
    Encrypted = 0x0002,
    PassiveSharing = 0x0040,
}
