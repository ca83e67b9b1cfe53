/*
 * Serializable credential values (username, domain, password, expiry and quality) plus PromptUser
 * and PromptFolderID. It implements IAssetCredentials but has no cloning method.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetCredentialsResolved : IAssetCredentials
    {
        public AssetCredentialsResolved()
        {
            // The three strings start equal to their DefaultValue("") attributes, so a fresh
            // instance holds no null text fields.
            Domain = string.Empty;
            Password = string.Empty;
            Username = string.Empty;
        }

        [DefaultValue("")]
        public string Domain { get; set; }

        public bool HasPassword { get; set; }

        public bool IsPasswordIgnored { get; set; }

        [DefaultValue("")]
        public string Password { get; set; }

        public DateTime? PasswordExpiryDate { get; set; }

        public PasswordQualityEstimator? PasswordQuality { get; set; }

        public Guid? PromptFolderID { get; set; }

        public bool PromptUser { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }
    }
}
