using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents credentials used by entries and folders.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetCredentials : IAssetCredentials, ICloneableForSerialization
    {
        // Strings start empty rather than null, and the DefaultValue("") attributes match these
        // starting values.
        public AssetCredentials()
        {
            Domain = string.Empty;
            Password = string.Empty;
            Username = string.Empty;
            // Matches the DefaultValue attribute on PasswordQuality.
            PasswordQuality = PasswordQualityEstimator.None;
        }

        /// <summary>
        /// Gets the password template of the current data store. For internal use only.
        /// </summary>
        [EmptyObjectDefaultValueAttribute]
        public AssetPasswordTemplateSummary? DataSourcePasswordTemplate { get; set; }

        /// <summary>
        /// Gets the password template enforcement of the current data store. For internal use only.
        /// </summary>
        [DefaultValue(AssetPasswordTemplateEnforcement.Default)]
        public AssetPasswordTemplateEnforcement DataSourcePasswordTemplateEnforcement { get; set; } = AssetPasswordTemplateEnforcement.Default;

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        [DefaultValue("")]
        public string Domain { get; set; }

        /// <summary>
        /// Gets a value indicating whether the data source has an encrypted password. For internal use only.
        /// </summary>
        public bool HasPassword { get; set; }

        /// <summary>
        /// Gets the inherited password template. For internal use only.
        /// </summary>
        [EmptyObjectDefaultValueAttribute]
        public AssetPasswordTemplateSummary? InheritedPasswordTemplate { get; set; }

        /// <summary>
        /// Gets the inherited password template enforcement. For internal use only.
        /// </summary>
        public AssetPasswordTemplateEnforcement? InheritedPasswordTemplateEnforcement { get; set; }

        /// <summary>
        /// Gets the inherited the password template selection. For internal use only.
        /// </summary>
        public AssetPasswordTemplateSelection? InheritedPasswordTemplateSelection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the password is empty or ignored.
        /// </summary>
        public bool IsPasswordIgnored { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        [DefaultValue("")]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the date at which the password expires.
        /// </summary>
        public DateTime? PasswordExpiryDate { get; set; }

        /// <summary>
        /// Gets the quality of a password measured as its entropy in bits. For internal use only.
        /// </summary>
        [DefaultValue(PasswordQualityEstimator.None)]
        public PasswordQualityEstimator? PasswordQuality { get; set; }

        /// <summary>
        /// Gets or sets the password template. Set to null to use the value specified at the session level.
        /// </summary>
        [EmptyObjectDefaultValueAttribute]
        public AssetPasswordTemplateSummary? PasswordTemplate { get; set; }

        /// <summary>
        /// Gets or sets the password template enforcement. For internal use only.
        /// </summary>
        [DefaultValue(AssetPasswordTemplateEnforcement.Default)]
        public AssetPasswordTemplateEnforcement PasswordTemplateEnforcement { get; set; } = AssetPasswordTemplateEnforcement.Default;

        /// <summary>
        /// Gets or sets the password template selection. For internal use only.
        /// </summary>
        [DefaultValue(AssetPasswordTemplateSelection.Default)]
        public AssetPasswordTemplateSelection PasswordTemplateSelection { get; set; } = AssetPasswordTemplateSelection.Default;

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        [DefaultValue(AssetCredentialsSource.Default)]
        public AssetCredentialsSource Source { get; set; } = AssetCredentialsSource.Default;

        /// <summary>
        /// Gets or sets the source entry when Source.CredentialRepository is used.
        /// </summary>
        [DefaultValue(null)]
        public AssetEntrySummary? SourceEntry { get; set; }

        /// <summary>
        /// Gets or sets the source folder when Source.CredentialRepository is used.
        /// </summary>
        [DefaultValue(null)]
        public AssetFolderSummary? SourceFolder { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        [DefaultValue("")]
        public string Username { get; set; }

        /// <summary>
        /// Create a copy of an asset credentials object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">Property has no effects</returns>
        public AssetCredentials CloneForSerialization(bool ignoreImmutableProperties)
        {
            // The source and template choices always travel; what else is copied depends on
            // Source.
            var credentials = new AssetCredentials()
            {
                PasswordTemplateEnforcement = this.PasswordTemplateEnforcement,
                PasswordTemplateSelection = this.PasswordTemplateSelection,
                Source = this.Source
            };       

            // Username, domain and password belong only to Specific credentials; for any other
            // source they are left empty on the clone.
            if (Source == AssetCredentialsSource.Specific)
            {
                credentials.Username = this.Username;
                credentials.Domain = this.Domain;
                credentials.IsPasswordIgnored = this.IsPasswordIgnored;

                // The password and its quality go out only when the password is not ignored and
                // not empty, so an ignored or blank password never reaches the payload.
                if (!this.IsPasswordIgnored && !string.IsNullOrEmpty(this.Password))
                {
                    credentials.Password = this.Password;
                    credentials.PasswordQuality = this.PasswordQuality;                    
                }

                // The expiry date is copied even when the password itself is left out.
                credentials.PasswordExpiryDate = this.PasswordExpiryDate;
            }
            else if (this.Source == AssetCredentialsSource.CredentialRepository)
            {
                credentials.SourceEntry = this.SourceEntry;
                credentials.SourceFolder = this.SourceFolder;
            }

            // A template is sent only for a Custom selection, and then as its ID alone, not the
            // full summary.
            if (this.PasswordTemplateSelection == AssetPasswordTemplateSelection.Custom && this.PasswordTemplate != null)
            {
                credentials.PasswordTemplate = new AssetPasswordTemplateSummary()
                {
                    ID = this.PasswordTemplate.ID
                };
            }

            return credentials;
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
