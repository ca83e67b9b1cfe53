/*
 * Checks passwords against minimum character-count rules and works out which rule set, usage level
 * and pwned-password setting apply to a connection. Rule sets are keyed by string IDs: the markers
 * <<Inherited>>, <<Custom>> and <<None>>, an empty string for the data source default, and any
 * other value, which is taken as a password template ID in the current data source settings.
 * ResolvePasswordComplexity turns such an ID into concrete minimums, walking the connection's
 * inherited groups when the ID is inherited. The check methods compare counts produced by
 * PasswordValidationManager against those minimums. The usage and pwned resolvers walk the same
 * groups in reverse of the order GetInheritedGroups returns, and fall back to data source
 * settings.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds no state of its own; each lookup reads ConnectionManager.DataSourceSettings at call
    /// time, so results follow whichever data source is current.
    /// </summary>
    public static class PasswordComplexityManager
    {
        #region Properties

        /// <summary>
        /// Passes PasswordTemplateManager.SupportShared through unchanged.
        /// </summary>
        public static bool IsListSupported
        {
            get { return PasswordTemplateManager.SupportShared; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns true only when every count meets its minimum. A null or empty password and a
        /// null rule set both pass, so callers that treat an empty password as invalid must check
        /// that themselves. Example: with a length of 4 and minimums of length 6 and one each of
        /// lower, upper and digit, the first comparison fails and the result is false.
        /// </summary>
        public static bool CheckPasswordComplexity(string password, PasswordComplexity passwordComplexity)
        {
            if (string.IsNullOrEmpty(password)) return true;
            if (passwordComplexity == null) return true;

            int passwordLength, passwordLowerCaseCharacters, passwordUpperCaseCharacters, passwordNumericCharacters, passwordSymbolCharacters;

            // Fills all five counts in one call. With every minimum at zero, any non-empty
            // password passes.
            PasswordValidationManager.SetPasswordComplexityCounts(password, out passwordLength, out passwordLowerCaseCharacters, out passwordUpperCaseCharacters, out passwordNumericCharacters, out passwordSymbolCharacters);

            return (passwordLength >= passwordComplexity.MinimumLengthCount) &&
                   (passwordLowerCaseCharacters >= passwordComplexity.MinimumLowerCaseCount) &&
                   (passwordUpperCaseCharacters >= passwordComplexity.MinimumUpperCaseCount) &&
                   (passwordNumericCharacters >= passwordComplexity.MinimumNumericCount) &&
                   (passwordSymbolCharacters >= passwordComplexity.MinimumSymbolCount);
        }

        /// <summary>
        /// Applies the same pass/fail logic against a password template's own minimums, with more
        /// categories and custom include and exclude sets. Unlike
        /// PasswordTemplateToDefaultComplexity, every minimum applies here whether or not the
        /// template's Include flags are set.
        /// </summary>
        public static bool CheckPasswordComplexityFromTemplate(string password, PasswordConfiguration passwordTemplate)
        {
            if (string.IsNullOrEmpty(password)) return true;
            if (passwordTemplate == null) return true;

            int passwordLength, passwordLowerCaseCharacters, passwordUpperCaseCharacters, passwordNumericCharacters,
                passwordSymbolCharacters, passwordHighANSICharacters, passwordMinusCharacters, passwordSpaceCharacters,
                passwordUnderlineCharacters, passwordBracketsCharacters, passwordCustomCharacters, passwordExcludeCustomCharacters;

            // The template's custom and excluded character sets are passed in so the counter can
            // tally characters from those two sets.
            PasswordValidationManager.SetPasswordComplexityCountsFromPasswordTemplate(password, passwordTemplate.CustomCharacters, passwordTemplate.CustomExcludeCharacters, out passwordLength, out passwordLowerCaseCharacters,
                out passwordUpperCaseCharacters, out passwordNumericCharacters,
                out passwordSymbolCharacters, out passwordHighANSICharacters,
                out passwordMinusCharacters, out passwordSpaceCharacters,
                out passwordUnderlineCharacters, out passwordBracketsCharacters, out passwordCustomCharacters, out passwordExcludeCustomCharacters);

            // The template's Length acts as a minimum. The last term rejects the password if it
            // holds even one excluded custom character, however well the other minimums are met.
            return (passwordLength >= passwordTemplate.Length) &&
                   (passwordLowerCaseCharacters >= passwordTemplate.LowerCaseMin) &&
                   (passwordUpperCaseCharacters >= passwordTemplate.UpperCaseMin) &&
                   (passwordNumericCharacters >= passwordTemplate.DigitsMin) &&
                   (passwordSymbolCharacters >= passwordTemplate.SpecialCharMin) &&
                   (passwordHighANSICharacters >= passwordTemplate.HighAnsiMin) &&
                   (passwordMinusCharacters >= passwordTemplate.MinusMin) &&
                   (passwordSpaceCharacters >= passwordTemplate.SpaceMin) &&
                   (passwordUnderlineCharacters >= passwordTemplate.UnderlineMin) &&
                   (passwordBracketsCharacters >= passwordTemplate.BracketsMin) &&
                   (passwordCustomCharacters >= passwordTemplate.CustomCharactersMin) &&
                   (passwordExcludeCustomCharacters == 0);
        }

        /// <summary>
        /// Returns null both when no default template ID is set and when the ID matches no
        /// template, so callers cannot tell these two cases apart.
        /// </summary>
        public static PasswordComplexity GetDefaultPasswordComplexity()
        {
            if (string.IsNullOrEmpty(ConnectionManager.DataSourceSettings.DefaultPasswordTemplate)) return null;

            // If several templates share the ID, the first one in the list wins.
            var defaultPasswordTemplate = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == ConnectionManager.DataSourceSettings.DefaultPasswordTemplate);

            if (defaultPasswordTemplate == null) return null;
            return defaultPasswordTemplate.ToComplexity();
        }

        /// <summary>
        /// Maps a complexity ID to a rule set. The inherited and custom markers yield placeholder
        /// objects carrying only the marker as ID and Name, with no minimums assigned. A template
        /// ID is looked up in the current data source. &lt;&lt;None&gt;&gt;, null and empty fall
        /// through every branch and return null.
        /// </summary>
        public static PasswordComplexity GetPasswordComplexity(string id)
        {
            if (IsPasswordComplexityInherited(id))
                return new PasswordComplexity() { ID = "<<Inherited>>", Name = "<<Inherited>>" };

            if (IsPasswordComplexityCustom(id))
                return new PasswordComplexity() { ID = "<<Custom>>", Name = "<<Custom>>" };

            if (IsPasswordComplexityList(id))
            {
                var passwordComplexityTemplate = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == id);

                if (passwordComplexityTemplate == null) return null;
                return passwordComplexityTemplate.ToComplexity();
            }
            return null;
        }

        /// <summary>
        /// The same, with the templates of the engine's data source (of the current one without an engine).
        /// </summary>
        public static PasswordComplexity GetPasswordComplexity(ConnectionEngine engine, string id)
        {
            // Only a template ID combined with a non-null engine takes the engine path. Markers,
            // empty IDs and a missing engine are handled by the current-data-source overload.
            if (engine == null || !IsPasswordComplexityList(id) || IsPasswordComplexityInherited(id) || IsPasswordComplexityCustom(id))
                return GetPasswordComplexity(id);

            // Yields null when the engine has no settings or when no template carries the ID.
            return engine.DataSourceSettings?.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == id)?.ToComplexity();
        }

        /// <summary>
        /// An explicit complexity skips all lookup and is formatted as given, so a marker
        /// placeholder passed in is not resolved. Otherwise the connection's own ID is looked up,
        /// resolved through inheritance with custom values applied, and formatted. Example: the ID
        /// &lt;&lt;None&gt;&gt; looks up to null, and ResolvePasswordComplexity's null branch then
        /// shows the data source default template's rules.
        /// </summary>
        public static string GetPasswordComplexityRuleDetails(Connection connection, PasswordComplexity complexity = null)
        {
            if (complexity != null)
                return GetPasswordComplexityRuleDetailsString(complexity);

            // Without an explicit complexity, the connection must be non-null. An unset ID yields
            // no text.
            if (string.IsNullOrEmpty(connection.Security.PasswordComplexityId))
            {
                return string.Empty;
            }
            PasswordComplexity passwordComplexity = GetPasswordComplexity(connection.Security.PasswordComplexityId);
            // Passing true makes a <<Custom>> ID pick up the minimums stored on the connection
            // itself.
            passwordComplexity = ResolvePasswordComplexity(connection, passwordComplexity, connection.Security.ComplexityInheritedMode, true);
            return GetPasswordComplexityRuleDetailsString(passwordComplexity);
        }

        /// <summary>
        /// Describes the actual stored password rather than the rules. The vault lookup below
        /// assigns PersonalConnectionID on the object returned by Clone, not on the passed
        /// connection.
        /// </summary>
        public static string GetPasswordComplexityValueDetails(Connection connection)
        {
            Connection connectionClone = connection.Clone(false, true);

            // For this one fixed credential connection ID, the credential is found by searching
            // the private vault for credential entries, using the connection's search string after
            // variable substitution. A failed search leaves PersonalConnectionID null.
            if (connectionClone.CredentialConnectionID == "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC")
            {
                string searchStr = VariableManager.ReplaceVariables(connectionClone.CredentialPrivateVaultSearchString, connectionClone);
                PrivateSearchStringResult foundConnection = PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter { SearchString = searchStr, ConnectionTypes = new[] { ConnectionType.Credential } });
                connectionClone.PersonalConnectionID = foundConnection?.GetConnectionID();
            }

            int passwordLength, passwordLowerCaseCharacters, passwordUpperCaseCharacters, passwordNumericCharacters, passwordSymbolCharacters;

            // The five counts below describe whichever password this returns under automatic
            // credential resolution.
            var password = ConnectionTypeManager.GetHostPassword(connectionClone, CredentialResolveMode.Auto);

            PasswordValidationManager.SetPasswordComplexityCounts(password, out passwordLength, out passwordLowerCaseCharacters, out passwordUpperCaseCharacters, out passwordNumericCharacters, out passwordSymbolCharacters);

            // A zero length yields an empty string instead of five lines of zero counts.
            if (passwordLength <= 0) return string.Empty;

            string passwordLengthDetail = string.Format(UIResources.lblPasswordLengthX, passwordLength);
            string passwordlowerCaseCharactersDetail = string.Format(UIResources.lblLowercaseCharacterCountX, passwordLowerCaseCharacters);
            string passworduppercaseCharactersDetail = string.Format(UIResources.lblUppercaseCharacterCountX, passwordUpperCaseCharacters);
            string passwordNumericCharactersDetail = string.Format(UIResources.lblNumericCharacterCountX, passwordNumericCharacters);
            string passwordSymbolCharactersDetail = string.Format(UIResources.lblSymbolCharacterCountX, passwordSymbolCharacters);

            // Lines are joined with CRLF, and the last line has no trailing break.
            return $"{passwordLengthDetail}\r\n{passwordlowerCaseCharactersDetail}\r\n{passworduppercaseCharactersDetail}\r\n{passwordNumericCharactersDetail}\r\n{passwordSymbolCharactersDetail}";
        }

        public static bool IsPasswordComplexityCustom(string passwordComplexityID)
        {
            return (passwordComplexityID == "<<Custom>>");
        }

        /// <summary>
        /// Only the exact empty string counts as default; null returns false here.
        /// </summary>
        public static bool IsPasswordComplexityDefault(string passwordComplexityID)
        {
            return (passwordComplexityID == "");
        }

        public static bool IsPasswordComplexityFromDataSource(string passwordComplexityID)
        {
            return (passwordComplexityID != "<<Custom>>" &&
                    passwordComplexityID != "<<Inherited>>" &&
                    !IsPasswordComplexityList(passwordComplexityID) &&
                    passwordComplexityID != "<<None>>" &&
                    !string.IsNullOrEmpty(passwordComplexityID));
        }

        public static bool IsPasswordComplexityInherited(string passwordComplexityID)
        {
            return (passwordComplexityID == "<<Inherited>>");
        }

        /// <summary>
        /// Any value that is not a marker, null or empty counts as a template ID, whether or not a
        /// template with that ID exists. Lookups elsewhere then return null for unknown IDs.
        /// </summary>
        public static bool IsPasswordComplexityList(string passwordComplexityID)
        {
            return (!IsPasswordComplexityInherited(passwordComplexityID) &&
                    !IsPasswordComplexityCustom(passwordComplexityID) &&
                    passwordComplexityID != "<<None>>" &&
                    !string.IsNullOrEmpty(passwordComplexityID));
        }

        /// <summary>
        /// Only Simple and SimpleWithConstraints templates convert; every other mode returns null.
        /// The template must be non-null. A category whose Include flag is off gets a minimum of
        /// zero: a template with IncludeDigits false and DigitsMin 2 yields MinimumNumericCount 0.
        /// ID is not assigned here.
        /// </summary>
        public static PasswordComplexity PasswordTemplateToDefaultComplexity(PasswordConfiguration template)
        {
            if (template.Mode != PasswordGeneratorMode.Simple && template.Mode != PasswordGeneratorMode.SimpleWithConstraints)
            {
                return null;
            }

            return new PasswordComplexity()
            {
                Name = template.Name,
                MinimumLengthCount = template.Length,
                MinimumLowerCaseCount = template.IncludeLowerCase ? template.LowerCaseMin : 0,
                MinimumUpperCaseCount = template.IncludeUpperCase ? template.UpperCaseMin : 0,
                MinimumNumericCount = template.IncludeDigits ? template.DigitsMin : 0,
                MinimumSymbolCount = template.IncludeSpecialChar ? template.SpecialCharMin : 0
            };
        }

        /// <summary>
        /// The first group in the reversed list whose setting is not Inherited decides. None on
        /// that group means the data source value is returned as is, even when that value is itself
        /// None. When no group decides, a data source value of None becomes Validation.
        /// </summary>
        public static PasswordPwnedUsage ResolveInheritedPwnedUsage(Connection connection)
        {
            foreach (var power in GroupConnectionTypeManager.GetInheritedGroups(connection, true).Reverse().ToArray())
            {
                if (power.Security.PasswordPwnedUsage != PasswordPwnedUsage.Inherited)
                {
                    if (power.Security.PasswordPwnedUsage == PasswordPwnedUsage.None)
                        return ConnectionManager.DataSourceSettings.PasswordPwnedUsage;

                    return power.Security.PasswordPwnedUsage;
                }
            }

            if (ConnectionManager.DataSourceSettings.PasswordPwnedUsage == PasswordPwnedUsage.None)
                return PasswordPwnedUsage.Validation;

            return ConnectionManager.DataSourceSettings.PasswordPwnedUsage;
        }

        public static PasswordComplexityUsage ResolveInheritedUsage(Connection connection, CredentialInheritedMode inheritedMode)
        {
            bool ignoreGroupWithOverride = true;
            if (inheritedMode != CredentialInheritedMode.All && inheritedMode == CredentialInheritedMode.InheritWithOverrideFromParent)
            {
                ignoreGroupWithOverride = false;
            }

            foreach (var power in GroupConnectionTypeManager.GetInheritedGroups(connection, ignoreGroupWithOverride).Reverse().ToArray())
            {
                if (power.Security.PasswordComplexityUsageOverride != PasswordComplexityUsage.Inherited)
                {
                    if (power.Security.PasswordComplexityUsageOverride == PasswordComplexityUsage.None)
                        return ConnectionManager.DataSourceSettings.PasswordComplexityUsage;

                    return power.Security.PasswordComplexityUsageOverride;
                }
            }

            if (ConnectionManager.DataSourceSettings.PasswordComplexityUsage == PasswordComplexityUsage.None)
                return PasswordComplexityUsage.Obfuscation;

            return ConnectionManager.DataSourceSettings.PasswordComplexityUsage;
        }

        /// <summary>
        /// A usage other than Inherited converts directly. An Inherited usage is settled by the
        /// first group in the reversed list that has an override. If no group has one, the result
        /// is None rather than a value from the data source.
        /// </summary>
        public static PasswordComplexityValidation ResolveInheritedValidation(Connection connection, PasswordComplexityUsage usage)
        {
            if (usage != PasswordComplexityUsage.Inherited)
                return ToComplexityValidation(usage);

            foreach (var power in GroupConnectionTypeManager.GetInheritedGroups(connection, true).Reverse().ToArray())
            {
                if (power.Security.PasswordComplexityUsageOverride != PasswordComplexityUsage.Inherited)
                {
                    if (power.Security.PasswordComplexityUsageOverride == PasswordComplexityUsage.None)
                        return ToComplexityValidation(ConnectionManager.DataSourceSettings.PasswordComplexityUsage);

                    return ToComplexityValidation(power.Security.PasswordComplexityUsageOverride);
                }
            }

            return PasswordComplexityValidation.None;
        }

        /// <summary>
        /// Reads the override from the security object. The connection is used only for the group
        /// walk.
        /// </summary>
        public static PasswordComplexityValidation ResolveInheritedValidation(Connection connection, SecurityConnection security)
        {
            return ResolveInheritedValidation(connection, security.PasswordComplexityUsageOverride);
        }

        /// <summary>
        /// Turns a rule set that may be a marker into concrete minimums. Null looks up the data
        /// source default template ID. A template ID is reread from the current data source, and
        /// the passed object's values are discarded. &lt;&lt;Custom&gt;&gt; takes the connection's
        /// stored minimums only when resolveCustom is true. &lt;&lt;Inherited&gt;&gt; defers to the
        /// first group that sets some other ID. Anything else, &lt;&lt;None&gt;&gt; and unresolved
        /// custom included, comes back as the cloned object.
        /// </summary>
        public static PasswordComplexity ResolvePasswordComplexity(Connection connection, PasswordComplexity passwordComplexity, CredentialInheritedMode inheritedMode, bool resolveCustom = false)
        {
            if (passwordComplexity == null)
            {
                return GetPasswordComplexity(ConnectionManager.DataSourceSettings.DefaultPasswordTemplate);
            }

            if (IsPasswordComplexityList(passwordComplexity.ID))
            {
                return GetPasswordComplexity(passwordComplexity.ID);
            }

            var power = passwordComplexity.Clone();
            if (IsPasswordComplexityFromDataSource(power.ID))
            {
                power = GetPasswordComplexity(power.ID);
            }
            if (IsPasswordComplexityCustom(power.ID) && resolveCustom)
            {
                // With no connection, the custom placeholder is returned with whatever minimums it
                // already had.
                if (connection != null)
                {
                    power.MinimumLengthCount = connection.Security.PasswordComplexityCustomMinimumLength;
                    power.MinimumLowerCaseCount = connection.Security.PasswordComplexityCustomMinimumLowerCase;
                    power.MinimumUpperCaseCount = connection.Security.PasswordComplexityCustomMinimumUpperCase;
                    power.MinimumNumericCount = connection.Security.PasswordComplexityCustomMinimumNumeric;
                    power.MinimumSymbolCount = connection.Security.PasswordComplexityCustomMinimumSymbol;
                }

                return power;
            }

            if (!IsPasswordComplexityInherited(power.ID))
            {
                return power;
            }

            var ignoreGroupWithOverride = true;
            if (inheritedMode != CredentialInheritedMode.All && inheritedMode == CredentialInheritedMode.InheritWithOverrideFromParent)
            {
                ignoreGroupWithOverride = false;
            }

            foreach (var group in GroupConnectionTypeManager.GetInheritedGroups(connection, ignoreGroupWithOverride).Reverse().ToArray())
            {
                // The connection itself is skipped if it appears in its own group list, so only
                // the other groups decide.
                if (group.ID == connection.ID) continue;

                if (IsPasswordComplexityInherited(group.Security.PasswordComplexityId)) continue;

                // An empty ID on a group ends the walk with the data source default.
                if (IsPasswordComplexityDefault(group.Security.PasswordComplexityId))
                {
                    return GetDefaultPasswordComplexity();
                }

                // The first group with a concrete ID decides. The recursion passes that group as
                // the connection, so a <<Custom>> group supplies its own stored minimums. A
                // <<None>> group looks up to null and resolves to the data source default through
                // the null branch.
                var passwordComplexity2 = GetPasswordComplexity(group.Security.PasswordComplexityId);
                return ResolvePasswordComplexity(group, passwordComplexity2, inheritedMode, true);
            }

            // With no deciding group, or an empty group list, this falls back to the default,
            // which may be null.
            return GetDefaultPasswordComplexity();
        }

        public static PasswordComplexityValidation ToComplexityValidation(PasswordComplexityUsage usage)
        {
            switch (usage)
            {
                case PasswordComplexityUsage.Obfuscation:
                    return PasswordComplexityValidation.None;

                case PasswordComplexityUsage.None:
                    switch (ConnectionManager.DataSourceSettings.PasswordComplexityUsage)
                    {
                        case PasswordComplexityUsage.None:
                        case PasswordComplexityUsage.Enforcement:
                            return PasswordComplexityValidation.Enforcement;

                        case PasswordComplexityUsage.Validation:
                            return PasswordComplexityValidation.Validation;

                        default:
                            return PasswordComplexityValidation.None;
                    }
                case PasswordComplexityUsage.Enforcement:
                    return PasswordComplexityValidation.Enforcement;

                case PasswordComplexityUsage.Validation:
                    return PasswordComplexityValidation.Validation;

                case PasswordComplexityUsage.Inherited:
                    return PasswordComplexityValidation.Obfuscation;

                default:
                    return PasswordComplexityValidation.None;
            }
        }

        /// <summary>
        /// Formats five minimum lines joined by CRLF, with no break after the last. A resource that
        /// formats to an empty string drops out together with its line break. A null rule set
        /// yields an empty string.
        /// </summary>
        private static string GetPasswordComplexityRuleDetailsString(PasswordComplexity passwordComplexity)
        {
            if (passwordComplexity == null) return string.Empty;

            string passwordLengthDetail = string.Format(UIResources.lblMinimumLengthX, passwordComplexity.MinimumLengthCount);
            passwordLengthDetail = !string.IsNullOrEmpty(passwordLengthDetail) ? (passwordLengthDetail + "\r\n") : string.Empty;

            string passwordlowerCaseCharactersDetail = string.Format(UIResources.lblMinimumLowercaseCharactersX, passwordComplexity.MinimumLowerCaseCount);
            passwordlowerCaseCharactersDetail = !string.IsNullOrEmpty(passwordlowerCaseCharactersDetail) ? (passwordlowerCaseCharactersDetail + "\r\n") : string.Empty;

            string passworduppercaseCharactersDetail = string.Format(UIResources.lblMinimumUppercaseCharactersX, passwordComplexity.MinimumUpperCaseCount);
            passworduppercaseCharactersDetail = !string.IsNullOrEmpty(passworduppercaseCharactersDetail) ? (passworduppercaseCharactersDetail + "\r\n") : string.Empty;

            string passwordNumericCharactersDetail = string.Format(UIResources.lblMinimumNumericCharactersX, passwordComplexity.MinimumNumericCount);
            passwordNumericCharactersDetail = !string.IsNullOrEmpty(passwordNumericCharactersDetail) ? (passwordNumericCharactersDetail + "\r\n") : string.Empty;

            string passwordSymbolCharactersDetail = string.Format(UIResources.lblMinimumSymbolCharactersX, passwordComplexity.MinimumSymbolCount);
            passwordSymbolCharactersDetail = !string.IsNullOrEmpty(passwordSymbolCharactersDetail) ? passwordSymbolCharactersDetail : string.Empty;

            return $"{passwordLengthDetail}{passwordlowerCaseCharactersDetail}{passworduppercaseCharactersDetail}{passwordNumericCharactersDetail}{passwordSymbolCharactersDetail}";
        }

        #endregion Methods
    }
}
