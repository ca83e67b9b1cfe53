/*
 * Holds a data store's permission array and security right keys for serialization. Both
 * constructors start with empty arrays, and CloneForSerialization copies the permissions element
 * by element. The ShouldSerialize methods follow the Json.NET naming convention for skipping
 * members.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents security settings of a data store.
    /// </summary
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetDataSourceSecurity : ICloneableForSerialization
    {
        public AssetDataSourceSecurity()
        {
            Permissions = new AssetPermission[0];
            SecurityRightKeys = new string[0];
        }

        public AssetDataSourceSecurity(params AssetPermission[] permissions)
        {
            // An explicitly passed null array becomes an empty one, so Permissions starts
            // non-null.
            Permissions = permissions ?? new AssetPermission[0];
            SecurityRightKeys = new string[0];
        }

        /// <summary>
        /// Gets or sets the permissions.
        /// </summary>
        public AssetPermission[] Permissions { get; set; }

        /// <summary>
        /// Gets the security rights. Not yet implemented; for internal use only.
        /// </summary>
        public string[] SecurityRightKeys { get; set; }

        /// <summary>
        /// Create a copy of an asset data source security object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">Property has no effects</returns>
        public AssetDataSourceSecurity CloneForSerialization(bool ignoreImmutableProperties)
        {
            // This stays null when the source array is null or empty, so such a clone has null
            // Permissions, not an empty array.
            AssetPermission[]? permissions = null;

            if (this.Permissions != null && this.Permissions.Length > 0)
            {
                permissions = new AssetPermission[this.Permissions.Length];
                // Length and positions are kept: null elements stay null and the others are
                // cloned. For example, [p, null] becomes [clone of p, null].
                for (int i = 0; i < this.Permissions.Length; i++)
                {
                    AssetPermission permission = this.Permissions[i];
                    if (permission != null)
                    {
                        permission = permission.CloneForSerialization(ignoreImmutableProperties);
                    }
                    permissions[i] = permission;
                }
            }

            // SecurityRightKeys is not copied, so the clone keeps the empty array from the
            // constructor.
            return new AssetDataSourceSecurity()
            {
                Permissions = permissions
            };
        }

        // This returns false for null or zero-length arrays, so such values are left out of the
        // output.
        public bool ShouldSerializePermissions() => this.Permissions != null && this.Permissions.Length > 0;

        public bool ShouldSerializeSecurityRightKeys() => this.SecurityRightKeys != null && this.SecurityRightKeys.Length > 0;

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
