/*
 * Defines a role with its member users and audit fields, a lightweight AssetRoleID reference for
 * pointing at a role, and a summary with a member count. AssetRole.CloneForSerialization reduces
 * each member to its ID and copies the role's own ID only when immutable properties are not
 * ignored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using System.ComponentModel;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetRole : ICloneableForSerialization
    {
        public AssetRole()
        {
            DisplayName = String.Empty;
            Users = new AssetUserID[0];
        }

        public AssetUserID CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [DefaultValue("")]
        public string DisplayName { get; set; }

        public Guid ID { get; set; }

        public AssetUserID ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }

        public AssetUserID[] Users { get; set; }

        public AssetRole CloneForSerialization(bool ignoreImmutableProperties)
        {
            AssetUserID[] users = null;
            // A null or empty Users list stays null in the copy, and ShouldSerializeUsers treats
            // both cases alike. Null members keep their index; other members lose their
            // DisplayName.
            if (Users != null && Users.Length > 0)
            {
                users = new AssetUserID[Users.Length];
                for (int i = 0; i < Users.Length; i++)
                {
                    var user = Users[i];
                    if (user != null)
                    {
                        user = new AssetUserID()
                        {
                            ID = user.ID
                        };
                    }
                    users[i] = user;
                }
            }

            // Audit fields are not copied and keep their type defaults in the copy.
            AssetRole result = new AssetRole()
            {
                DisplayName = this.DisplayName,
                Users = users
            };
            if (!ignoreImmutableProperties)
            {
                result.ID = this.ID;
            }
            return result;
        }

        public bool ShouldSerializeUsers()
        {
            return Users != null && Users.Length > 0;
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }

    /// <summary>
    /// References a role by ID. DisplayName is set to empty, so it is never null after
    /// construction. Shares the IAssetUserOrRoleID interface with AssetUserID.
    /// </summary>
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetRoleID : IAssetUserOrRoleID
    {
        public AssetRoleID()
        {
            DisplayName = String.Empty;
        }

        [DefaultValue("")]
        public string DisplayName { get; set; }

        public Guid ID { get; set; }
    }

    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetRoleSummary
    {
        public AssetRoleSummary()
        {
            DisplayName = String.Empty;
        }

        [DefaultValue("")]
        public string DisplayName { get; set; }

        public Guid ID { get; set; }

        public int UserCount { get; set; }
    }
}
