/*
 * Groups a repository's permissions with a list of security right keys. Both constructors
 * guarantee non-null arrays, replacing a null params argument with an empty one.
 * CloneForSerialization clones each permission through AssetPermission.CloneForSerialization and
 * keeps null slots in place. The copy's SecurityRightKeys is the constructor's empty array rather
 * than the original keys, and a null or empty Permissions becomes null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetRepositorySecurity : ICloneableForSerialization
    {
        public AssetRepositorySecurity()
        {
            Permissions = new AssetPermission[0];
            SecurityRightKeys = new string[0];
        }

        // Calling with no arguments passes an empty array. An explicit null argument reaches the
        // null check and is replaced with an empty array.
        public AssetRepositorySecurity(params AssetPermission[] permissions)
        {
            Permissions = permissions ?? new AssetPermission[0];
            SecurityRightKeys = new string[0];
        }

        public AssetPermission[] Permissions { get; set; }

        public string[] SecurityRightKeys { get; set; }

        public AssetRepositorySecurity CloneForSerialization(bool ignoreImmutableProperties)
        {
            AssetPermission[] permissions = null;

            if ((Permissions?.Length ?? 0) > 0)
            {
                permissions = new AssetPermission[Permissions.Length];
                for (int i = 0; i < Permissions.Length; i++)
                {
                    var permission = Permissions[i];
                    if (permission != null)
                    {
                        permission = permission.CloneForSerialization(ignoreImmutableProperties);
                    }
                    permissions[i] = permission;
                }
            }
            return new AssetRepositorySecurity()
            {
                Permissions = permissions
            };
        }

        public bool ShouldSerializePermissions()
        {
            return ((Permissions?.Length ?? 0) > 0);
        }

        public bool ShouldSerializeSecurityRightKeys()
        {
            return ((SecurityRightKeys?.Length ?? 0) > 0);
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
