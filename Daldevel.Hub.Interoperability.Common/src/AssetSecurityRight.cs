/*
 * Names the security rights as string constants and describes one right: its key, display name,
 * area, category, and the entry definition keys it supports. Each constant value begins with an
 * exclamation mark. The constructor sets Key and Name to empty strings, while
 * SupportedEntryDefinitionKeys starts as null and is omitted from serialized output until it holds
 * at least one key.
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
    public class AssetSecurityRight
    {
        // These are static readonly rather than const, so other assemblies read the values at run
        // time instead of compiling copies of them in.
        public static readonly String Add = "!Add";
        public static readonly String AddDefinition = "!AddDef";
        public static readonly String AddRepository = "!AddRepo";
        public static readonly String ClearPasswordHistory = "!ClearPwdHist";
        public static readonly String Delete = "!Delete";
        public static readonly String DeleteDefinition = "!DeleteDef";
        public static readonly String Edit = "!Edit";
        public static readonly String EditDefinition = "!EditDef";
        public static readonly String EditSecurity = "!EditSecu";
        public static readonly String ManageAttachments = "!ManageAttach";
        public static readonly String ManageHandbooks = "!ManageHdbk";
        public static readonly String ManagePasswordTemplates = "!ManagePwdTemp";
        public static readonly String ManageUsersAndRoles = "!ManageUserRole";
        public static readonly String UsePassword = "!UsePwd";
        public static readonly String View = "!View";
        public static readonly String ViewAttachments = "!ViewAttach";
        public static readonly String ViewHandbooks = "!ViewHdbk";
        public static readonly String ViewHistory = "!ViewHist";
        public static readonly String ViewLog = "!ViewLog";
        public static readonly String ViewPassword = "!ViewPwd";
        public static readonly String ViewPasswordHistory = "!ViewPwdHist";
        public static readonly String ViewSecurity = "!ViewSecu";

        public AssetSecurityRight()
        {
            Key = String.Empty;
            Name = String.Empty;
        }

        public AssetSecurityArea Area { get; set; }

        public AssetSecurityCategory Category { get; set; }

        [DefaultValue("")]
        public string Key { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        // The constructor leaves this null. ShouldSerializeSupportedEntryDefinitionKeys drops it
        // from output when it is null or empty.
        public string[] SupportedEntryDefinitionKeys { get; set; }

        public bool ShouldSerializeSupportedEntryDefinitionKeys()
        {
            return ((SupportedEntryDefinitionKeys?.Length ?? 0) > 0);
        }
    }
}
