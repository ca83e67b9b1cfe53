using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents an invitation. For internal use only.
    /// </summary
    [AngularModelGenerator]
    public class AssetInvitation
    {
        /// <summary>
        /// Gets the new invitation state.
        /// </summary>
        public AssetInvitationState NewState { get; set; }

        /// <summary>
        /// Gets the password.
        /// </summary>
        public string? Password { get; set; }

        /// <summary>
        /// Gets the encrypted company key as a Base64 serialized string.
        /// </summary>
        public string EncryptedCompanyKey { get; set; }

        /// <summary>
        /// Gets the encrypted company key.
        /// </summary>
        public byte[] EncryptedCompanyKeyBytes => Convert.FromBase64String(this.EncryptedCompanyKey);
    }
}
