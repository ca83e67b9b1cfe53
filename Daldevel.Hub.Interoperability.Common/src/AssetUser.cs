/*
 * Defines the lightweight reference that other types use to point at a user by ID, and a user
 * summary for listings with an administrator flag and a role count.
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
    public class AssetUserID : IAssetUserOrRoleID
    {
        public AssetUserID()
        {
            DisplayName = String.Empty;
        }

        [DefaultValue("")]
        public string DisplayName { get; set; }

        public Guid ID { get; set; }
    }

    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetUserSummary
    {
        public AssetUserSummary()
        {
            DisplayName = String.Empty;
        }

        // JsonIgnore keeps this out of JSON, so Json.NET neither writes nor reads it.
        [JsonIgnore]
        public int AccountInternalID { get; set; }

        [DefaultValue("")]
        public string DisplayName { get; set; }

        public Guid ID { get; set; }

        public bool IsAdministrator { get; set; }

        public int RoleCount { get; set; }
    }
}
