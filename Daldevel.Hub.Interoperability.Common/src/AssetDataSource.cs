namespace Daldevel.Hub.Interoperability.Common
{
    using Daldevel.Hub.Interoperability.Common.Attributes;
    using System;

    /// <summary>
    /// Represents a data store asset, also known as repository or database. A data store defines a set of entry definitions, views, folders, entries, password templates, security roles, and some settings.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetDataSource : ICloneableForSerialization
    {
        /// <summary>
        /// Gets or sets the name of the company associated to the data store. For internal use only.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets the user who created the data store. For internal use only.
        /// </summary>
        public AssetUserID? CreatedBy { get; set; }

        /// <summary>
        /// Gets the date at which the data store was created. For internal use only.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Gets the user who lastly modified the data store. For internal use only.
        /// </summary>
        public AssetUserID? ModifiedBy { get; set; }

        /// <summary>
        /// Gets the date at which the data store was lastly modified. For internal use only.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Gets the password template settings. For internal use only.
        /// </summary>
        [EmptyObjectDefaultValue]
        public AssetPasswordTemplateSettings PasswordTemplateSettings { get; set; }

        /// <summary>
        /// Gets the breach verification level setting.
        /// </summary>
        public BreachVerificationLevel BreachVerificationLevel { get; set; } = BreachVerificationLevel.None;

        /// <summary>
        /// Gets the security settings. For internal use only.
        /// </summary>
        [EmptyObjectDefaultValue]
        public AssetSecuritySettings SecuritySettings { get; set; }


        /// <summary>
        /// Create a copy of an asset data source object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">Passed on to the cloned settings</returns>
        public AssetDataSource CloneForSerialization(bool ignoreImmutableProperties)
        {
            // Settings that are null stay null on the clone instead of being replaced with empty
            // objects.
            AssetPasswordTemplateSettings? settings = null;
            AssetSecuritySettings? security = null;

            if (this.PasswordTemplateSettings != null)
            {
                settings = this.PasswordTemplateSettings.CloneForSerialization(ignoreImmutableProperties);
            }
            if (this.SecuritySettings != null)
            {
                security = this.SecuritySettings.CloneForSerialization(ignoreImmutableProperties);
            }

            // Only the settings and company name are copied; creation and modification audit
            // fields are left at their defaults.
            return new AssetDataSource()
            {
                PasswordTemplateSettings = settings,
                SecuritySettings = security,
                CompanyName = this.CompanyName
            };
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
