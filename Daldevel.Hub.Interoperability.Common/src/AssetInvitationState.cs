/*
 * Invitation states are numbered 1 to 4, so the default value 0 names no state.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetInvitationState : int
    {
        Unsent = 0x01,

        Sent = 0x02,

        Accepted = 0x03,

        InviteRequested = 0x04
    }
}
