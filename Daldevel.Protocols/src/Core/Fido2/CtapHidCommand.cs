namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// CTAPHID commands, with the initialization packet's top bit set.
/// </summary>
internal enum CtapHidCommand : byte
{
    CborCommand = 0x90,
    INIT = 0x86,
    KEEPALIVE = 0xBB,
    ERROR = 0xBF,
}
