/*
 * Declares an IService that looks up PasswordComplexity definitions by id or default, checks a
 * password against a complexity or a PasswordConfiguration template, and builds rule and value
 * detail strings for a Connection. It also resolves inherited usage, pwned usage and validation
 * settings for a connection. Several bool checks classify a complexity id as custom, default,
 * inherited, list-based or data-source defined.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPasswordComplexityService : IService
    {
        bool CheckPasswordComplexity(string password, PasswordComplexity passwordComplexity);
        bool CheckPasswordComplexityFromTemplate(string password, PasswordConfiguration passwordTemplate);
        PasswordComplexity GetDefaultPasswordComplexity();
        PasswordComplexity GetPasswordComplexity(string id);
        string GetPasswordComplexityRuleDetails(Connection connection);
        string GetPasswordComplexityRuleDetailsString(PasswordComplexity passwordComplexity);
        string GetPasswordComplexityValueDetails(Connection connection);
        bool IsPasswordComplexityCustom(string passwordComplexityID);
        bool IsPasswordComplexityDefault(string passwordComplexityID);
        bool IsPasswordComplexityFromDataSource(string passwordComplexityID);
        bool IsPasswordComplexityInherited(string passwordComplexityID);
        bool IsPasswordComplexityList(string passwordComplexityID);
        PasswordComplexity PasswordTemplateToDefaultComplexity(PasswordConfiguration template);
        PasswordPwnedUsage ResolveInheritedPwnedUsage(Connection connection);
        PasswordComplexityUsage ResolveInheritedUsage(Connection connection, CredentialInheritedMode inheritedMode);
        /// <summary>
        /// The two overloads start from different inputs: this one takes an already resolved usage,
        /// the next one a SecurityConnection.
        /// </summary>
        PasswordComplexityValidation ResolveInheritedValidation(Connection connection, PasswordComplexityUsage usage);
        PasswordComplexityValidation ResolveInheritedValidation(Connection connection, SecurityConnection security);
        /// <summary>
        /// resolveCustom is optional and defaults to false, so callers must opt in to resolving
        /// custom complexities.
        /// </summary>
        PasswordComplexity ResolvePasswordComplexity(Connection connection, PasswordComplexity passwordComplexity, CredentialInheritedMode inheritedMode, bool resolveCustom = false);
        PasswordComplexityValidation ToComplexityValidation(PasswordComplexityUsage usage);
    }
}
