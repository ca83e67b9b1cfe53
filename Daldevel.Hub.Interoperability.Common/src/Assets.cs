/*
 * Defines the full user model, the pairing of a user with an account, and password templates with
 * their summary and settings forms. Clone methods build reduced copies. Referenced users, roles
 * and templates shrink to their ID, audit fields are dropped, and an object's own ID is copied
 * only when ignoreImmutableProperties is false. AssetUserAccount delegates to the clone methods of
 * its account and its user. The explicit interface methods return the typed copies as object, so
 * code that knows only ICloneableForSerialization can clone any of these.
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
    public class AssetUser : ICloneableForSerialization
    {
        // DisplayName starts empty and Roles starts as an empty array, so a new user never has
        // nulls in either.
        public AssetUser()
        {
            DisplayName = String.Empty;
            Roles = new AssetRoleID[0];
        }

        // JsonIgnore excludes this from JSON, yet CloneForSerialization copies it along with ID.
        // It therefore survives in-process copies but not JSON round trips.
        [JsonIgnore]
        public int AccountInternalID { get; set; }

        public AssetUserID CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [DefaultValue("")]
        public string DisplayName { get; set; }

        public Guid FavoritesID { get; set; }

        public Guid ID { get; set; }

        public bool IsAdministrator { get; set; }

        public AssetUserID ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }

        public Guid PrivateVaultID { get; set; }

        public AssetRoleID[] Roles { get; set; }

        // Roles?.Length > 0 is false when Roles is null, because a lifted comparison with null is
        // false. So null and empty both give null in the copy. Example: roles [{ID a, DisplayName
        // Admins}, null] clone to [{ID a, DisplayName empty}, null].
        public AssetUser CloneForSerialization(bool ignoreImmutableProperties)
        {
            AssetRoleID[] roles = null;
            if (Roles?.Length > 0)
            {
                roles = new AssetRoleID[Roles.Length];
                for (int i = 0; i < Roles.Length; i++)
                {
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
            // CreatedBy, ModifiedBy, the dates, FavoritesID and PrivateVaultID are not copied and
            // keep their type defaults.
            AssetUser result = new AssetUser()
            {
                DisplayName = this.DisplayName,
                IsAdministrator = this.IsAdministrator,
                Roles = roles
            };
            if (!ignoreImmutableProperties)
            {
                result.ID = this.ID;
				result.AccountInternalID = AccountInternalID;
            }
            return result;
        }

        public bool ShouldSerializeRoles()
        {
            return (Roles?.Length ?? 0) > 0;
        }

        object ICloneableForSerialization.CloneForSerialization(Boolean ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }

    [AngularModelGenerator]
    public class AssetUserAccount : ICloneableForSerialization
    {
        [EmptyObjectDefaultValue]
        public AssetAccount Account { get; set; }

        [EmptyObjectDefaultValue]
        public AssetUser User { get; set; }

        /// <summary>
        /// Both Account and User must be non-null, since each is dereferenced to clone it.
        /// Returning object directly also satisfies the interface member implicitly.
        /// </summary>
        public object CloneForSerialization(bool ignoreImmutableProperties)
        {
            return new AssetUserAccount()
            {
                Account = this.Account.CloneForSerialization(ignoreImmutableProperties),
                User = this.User.CloneForSerialization(ignoreImmutableProperties)
            };
        }
    }

    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetUserAccountSummary
    {
        public AssetAccountSummary Account { get; set; }

        public AssetUserSummary User { get; set; }
    }

    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetPasswordTemplate : ICloneableForSerialization
    {
        public AssetPasswordTemplate()
        {
            CustomChars = String.Empty;
            ExcludedChars = String.Empty;
            Name = String.Empty;
        }

        public AssetUserID CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [DefaultValue("")]
        public string CustomChars { get; set; }

        [DefaultValue("")]
        public string ExcludedChars { get; set; }

        public Guid ID { get; set; }

        public int MaxPasswordLength { get; set; }

        // The minimum-count limits are nullable, so a template and its copy keep null distinct
        // from zero.
        public int? MinCustomCharCount { get; set; }

        public int? MinDigitCharCount { get; set; }

        public int? MinLowercaseLetterCount { get; set; }

        public int MinPasswordLength { get; set; }

        public int? MinSymbolCharCount { get; set; }

        public int? MinUppercaseLetterCount { get; set; }

        public AssetUserID ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        // Copies every length and character rule plus Name. Audit fields are dropped, and ID is
        // copied only when ignoreImmutableProperties is false.
        public AssetPasswordTemplate CloneForSerialization(bool ignoreImmutableProperties)
        {
            var passwordTemplate = new AssetPasswordTemplate()
            {
                CustomChars = this.CustomChars,
                ExcludedChars = this.ExcludedChars,
                MaxPasswordLength = this.MaxPasswordLength,
                MinCustomCharCount = this.MinCustomCharCount,
                MinDigitCharCount = this.MinDigitCharCount,
                MinLowercaseLetterCount = this.MinLowercaseLetterCount,
                MinPasswordLength = this.MinPasswordLength,
                MinSymbolCharCount = this.MinSymbolCharCount,
                MinUppercaseLetterCount = this.MinUppercaseLetterCount,
                Name = this.Name,
            };

            if (!ignoreImmutableProperties)
            {
                passwordTemplate.ID = this.ID;
            }

            return passwordTemplate;
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }

    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetPasswordTemplateSummary
    {
        public AssetPasswordTemplateSummary()
        {
            Name = String.Empty;
        }

        public AssetUserID CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public Guid ID { get; set; }

        public AssetUserID ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }
    }

    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetPasswordTemplateSettings : ICloneableForSerialization
    {
        // The DefaultValue attribute below only describes the default; this assignment actually
        // sets it.
        public AssetPasswordTemplateSettings()
        {
            PasswordTemplateEnforcement = AssetPasswordTemplateEnforcement.Default;
        }

        public AssetPasswordTemplateSummary PasswordTemplate { get; set; }

        [DefaultValue(AssetPasswordTemplateEnforcement.Default)]
        public AssetPasswordTemplateEnforcement PasswordTemplateEnforcement { get; set; }

        // A non-null template is reduced to its ID, so the copy's Name is the empty string from
        // the summary constructor and its audit fields are type defaults. A null template stays
        // null, and the enforcement mode is always copied.
        public AssetPasswordTemplateSettings CloneForSerialization(bool ignoreImmutableProperties)
        {
            AssetPasswordTemplateSummary passwordTemplate = null;
            if (this.PasswordTemplate != null)
            {
                passwordTemplate = new AssetPasswordTemplateSummary
                {
                    ID = this.PasswordTemplate.ID
                };
            }

            return new AssetPasswordTemplateSettings()
            {
                PasswordTemplate = passwordTemplate,
                PasswordTemplateEnforcement = this.PasswordTemplateEnforcement
            };
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
