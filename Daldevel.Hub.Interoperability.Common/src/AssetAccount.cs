/*
 * Holds an account's profile, login timestamps and flags as a serializable model, with JsonIgnore
 * keeping the company key, internal ID and master key attempt count out of JSON.
 * CloneForSerialization builds a reduced copy that carries only the editable settings.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using Newtonsoft.Json;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator(Includes = new int[] { 4 })]
    public class AssetAccount : ICloneableForSerialization
    {
        public AssetAccount()
        {
            Email = string.Empty;
        }

        public DateTime? BeforeLastLogin { get; set; }

        [JsonIgnore]
        public byte[]? CompanyKey { get; set; }

        public AssetUserID? CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Email { get; set; }

        public bool ForceResetPassword { get; set; }

        public string? GravatarUrl { get; set; }

        [JsonIgnore]
        public int InternalID { get; set; }

        [JsonIgnore]
        public int InvalidMasterKeyTentatives { get; set; }

        public AssetInvitationState InvitationState { get; set; }

        public bool IsEnabled { get; set; }

        public DateTime? LastLogin { get; set; }

        public string Locale { get; set; }

        public bool EmergencyIsEnabled { get; set; }

        public AssetUserID? ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }
        public Guid DefaultRepositoryID { get; set; }

        // Copies the seven setting fields below into a new instance. Creator, dates, logins,
        // internal ID, key and counters keep their defaults.
        public AssetAccount CloneForSerialization(bool ignoreImmutableProperties)
        {
            var account = new AssetAccount()
            {
                ForceResetPassword = this.ForceResetPassword,
                InvitationState = this.InvitationState,
                IsEnabled = this.IsEnabled,
                EmergencyIsEnabled = this.EmergencyIsEnabled,
                Locale = this.Locale,
                GravatarUrl = this.GravatarUrl,
                DefaultRepositoryID = this.DefaultRepositoryID,
            };

            // When immutable properties are ignored, Email keeps the empty string set by the
            // constructor. For example, passing true gives a clone with Email == "".
            if (!ignoreImmutableProperties)
            {
                account.Email = this.Email;
            }

            return account;
        }

        // The explicit interface form lets callers that hold an ICloneableForSerialization get the
        // same copy, typed as object.
        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties) => CloneForSerialization(ignoreImmutableProperties);
    }
}
