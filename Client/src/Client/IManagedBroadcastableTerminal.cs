/*
 * Exposes a settable flag telling whether a terminal is broadcasting.
 */
namespace Client
{
    public interface IManagedBroadcastableTerminal
    {
        bool IsBroadcasting { get; set; }
    }
}
