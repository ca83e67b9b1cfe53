/*
 * Access-control features as 16-bit ids starting at one, not bit flags.
 */
namespace Daldevel.Wayk.Net
{
    public enum WaykAccessControl : ushort
    {
        Viewing = 1,

        Interaction = 2,

        Clipboard = 3,

        FileTransfer = 4,

        RemoteExecution = 5,

        Chat = 6,
    }
}
