/*
 * Describes which roles and users hold one security right, identified by a right key, along with
 * an override mode that decides whether those lists apply. Constructors either take explicit
 * lists, which forces the mode to Custom, or take a mode and leave both lists empty.
 * CloneForSerialization builds a trimmed copy: it keeps the lists only in Custom mode and reduces
 * each entry to its ID. The ShouldSerialize methods let serializers that follow that naming
 * convention omit empty lists.
 */
using System;
using System.ComponentModel;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetPermission : ICloneableForSerialization
    {
        public AssetPermission()
            : this(String.Empty, SecurityRoleOverride.Default)
        {
        }

        public AssetPermission(string securityRightKey)
            : this(securityRightKey, SecurityRoleOverride.Default)
        {
        }

        public AssetPermission(string securityRightKey, AssetRoleID[] roles)
            : this(securityRightKey, roles, null)
        {
        }

        public AssetPermission(string securityRightKey, AssetUserID[] users)
            : this(securityRightKey, null, users)
        {
        }

        // Passing any lists makes the permission Custom. A null list becomes an empty array, so
        // Roles and Users are never null right after construction. For example, (key, roles, null)
        // gives Users a length of 0.
        public AssetPermission(string securityRightKey, AssetRoleID[] roles, AssetUserID[] users)
        {
            SecurityRightKey = securityRightKey;
            SecurityOverride = SecurityRoleOverride.Custom;
            Roles = roles ?? new AssetRoleID[0];
            Users = users ?? new AssetUserID[0];
        }

        public AssetPermission(string securityRightKey, SecurityRoleOverride securityOverride)
        {
            SecurityRightKey = securityRightKey;
            SecurityOverride = securityOverride;
            Roles = new AssetRoleID[0];
            Users = new AssetUserID[0];
        }

        public AssetRoleID[] Roles { get; set; }

        [DefaultValue(SecurityRoleOverride.Default)]
        public SecurityRoleOverride SecurityOverride { get; set; }

        [DefaultValue("")]
        public string SecurityRightKey { get; set; }

        public AssetUserID[] Users { get; set; }

        // Outside Custom mode both lists in the copy are null. In Custom mode a null or empty list
        // also stays null, which serializes the same as empty because ShouldSerializeRoles and
        // ShouldSerializeUsers return false for both.
        public AssetPermission CloneForSerialization(bool ignoreImmutableProperties)
        {
            AssetRoleID[] roles = null;
            AssetUserID[] users = null;

            if (SecurityOverride == SecurityRoleOverride.Custom)
            {
                if ((Roles?.Length ?? 0) > 0)
                {
                    roles = new AssetRoleID[Roles.Length];
                    for (int i = 0; i < Roles.Length; i++)
                    {
                        // Each role is rebuilt with only its ID, so the copy's DisplayName is the
                        // empty string from the AssetRoleID constructor. A null slot stays null at
                        // the same index.
                        var role = Roles[i];
                        if (role != null)
                        {
                            role = new AssetRoleID()
                            {
                                ID = role.ID
                            };
                        }
                        roles[i] = role;
                    }
                }

                if ((Users?.Length ?? 0) > 0)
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
            }

            // The parameterless constructor first sets empty arrays. The initializer then
            // overwrites them with roles and users, which may be null.
            return new AssetPermission()
            {
                Roles = roles,
                SecurityOverride = this.SecurityOverride,
                SecurityRightKey = this.SecurityRightKey,
                Users = users
            };
        }

        public bool ShouldSerializeRoles()
        {
            return (Roles?.Length ?? 0) > 0;
        }

        public bool ShouldSerializeUsers()
        {
            return (Users?.Length ?? 0) > 0;
        }

        // This explicit interface form lets callers that hold only an ICloneableForSerialization
        // get the typed copy as an object.
        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
