/*
 * Lightweight serializable view of an account with its email, invitation state, enabled flag and
 * avatar URL. JsonIgnore keeps the internal ID out of JSON.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator(Includes = new int[] { 4 })]
    public class AssetAccountSummary
    {
        public AssetAccountSummary()
        {
            Email = string.Empty;
        }

        public string Email { get; set; }

        [JsonIgnore]
        public int InternalID { get; set; }

        public AssetInvitationState InvitationState { get; set; }

        public bool IsEnabled { get; set; }

        public string? GravatarUrl { get; set; }
    }
}
