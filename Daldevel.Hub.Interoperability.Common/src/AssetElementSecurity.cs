using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represent the security of an element (required by AssetEntry, AssetFolder and AssetView).
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetElementSecurity : ICloneableForSerialization
    {
        /// <summary>
        /// Constructor used for properties deserialization.
        /// </summary>
        public AssetElementSecurity() : this(SecurityRoleOverride.Default)
        {
        }

        /// <summary>
        /// Constructor to define if we use default or no rights.
        /// </summary>
        /// <param name="securityOverride"><see cref="SecurityRoleOverride"/></param>
        public AssetElementSecurity(SecurityRoleOverride securityOverride)
        {
            SecurityOverride = securityOverride;
            // The property initializer sets Permissions to null, but every constructor replaces it
            // with an empty array.
            Permissions = new AssetPermission[0];
            SecurityRightKeys = new string[0];
        }

        /// <summary>
        /// Constructor to help building a list of AssetPermission.
        /// </summary>
        /// <param name="permissions">Rights list <see cref="AssetPermission"/></param>
        public AssetElementSecurity(params AssetPermission[] permissions)
        {
            SecurityOverride = SecurityRoleOverride.Custom;
            Permissions = permissions ?? new AssetPermission[0];
            SecurityRightKeys = new string[0];
        }

        /// <summary>
        /// Gets or sets the permissions.
        /// </summary>
        public AssetPermission[]? Permissions { get; set; } = null;

        /// <summary>
        /// Gets or sets a value indicating if the rights are the default rights, no right or custom rights. Set to <see cref="SecurityRoleOverride.Inherit"/> to inherit from the parent folder.
        /// Conceptually similar to AssetPasswordTemplateSelection (but value set might differ).
        /// </summary>
        [DefaultValue(SecurityRoleOverride.Default)]
        public SecurityRoleOverride SecurityOverride { get; set; } = SecurityRoleOverride.Default;

        /// <summary>
        /// Gets the security rights. Not yet implemented; for internal use only.
        /// </summary>
        public string[] SecurityRightKeys { get; set; }

        /// <summary>
        /// Create a copy of an asset element security object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">Property has no effects</returns>
        public AssetElementSecurity CloneForSerialization(bool ignoreImmutableProperties)
        {
            // Permissions are copied only for a Custom override; with any other override the clone
            // has null permissions, even if the source has some.
            AssetPermission[]? permissions = null;

            if (this.SecurityOverride == SecurityRoleOverride.Custom && this.Permissions != null && this.Permissions.Length > 0)
            {
                permissions = new AssetPermission[this.Permissions.Length];
                for (int i = 0; i < this.Permissions.Length; i++)
                {
                    AssetPermission permission = this.Permissions[i];
                    if (permission != null)
                    {
                        permission = permission.CloneForSerialization(ignoreImmutableProperties);
                    }
                    // Null entries keep their positions so the cloned array lines up with the
                    // source.
                    permissions[i] = permission;
                }
            }

            // SecurityRightKeys is not copied and keeps the constructor's empty array.
            return new AssetElementSecurity()
            {
                Permissions = permissions,
                SecurityOverride = this.SecurityOverride
            };
        }

        // The null-conditional length is null for a null array, and null > 0 is false, so a null
        // array is not serialized.
        public bool ShouldSerializePermissions() => this.Permissions?.Length > 0;

        public bool ShouldSerializeSecurityRightKeys() => this.SecurityRightKeys?.Length > 0;

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
