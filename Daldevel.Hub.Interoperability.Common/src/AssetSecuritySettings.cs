/*
 * Holds security settings whose only member is whether two-factor authentication is forced, and
 * makes a copy for serialization that carries that flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetSecuritySettings
    {
        public AssetSecuritySettings()
        {
            ForceTwoFactorAuthentication = false;
        }

        public bool ForceTwoFactorAuthentication { get; set; }

        public AssetSecuritySettings CloneForSerialization(bool ignoreImmutableProperties)
        {
            return new AssetSecuritySettings()
            {
                ForceTwoFactorAuthentication = this.ForceTwoFactorAuthentication
            };
        }
    }
}
