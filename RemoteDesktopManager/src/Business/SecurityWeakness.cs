/*
 * Turns single configuration values into scored security check records for a dashboard. Each
 * subclass fixes its enum Id, localized Name, severity tier, message, compliance text and
 * category, and derives Score and Passed from its input: Score is either 0 or the tier value, and
 * ScoreMax is always that same tier value. Most subclasses pass everything to the protected
 * constructor; the minimal-version check builds a list of failing platforms first and then sets
 * each property itself through the parameterless constructor. Category falls back to
 * RepositoryConfiguration when a subclass passes none.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One scored check. A passed check earns ScoreMax and a failed one 0; ScoreMax is set by
    /// severity so weightier checks move the average more.
    /// </summary>
    public abstract class SecurityWeakness
    {
        protected const string NIST_SP_800_53R5 = "NIST SP 800-53r5";
        /// <summary>
        /// Tier values are Critical 100, High 70, Medium 40, Low 20, Recommendation 10; each
        /// subclass uses one constant for both Score and ScoreMax, so a failed High check reports 0
        /// of 70 and a passed one 70 of 70.
        /// </summary>
        protected const int SECURITY_DASHBOARD_SCORE_CRITICAL = 100;
        protected const int SECURITY_DASHBOARD_SCORE_HIGH = 70;
        protected const int SECURITY_DASHBOARD_SCORE_LOW = 20;
        protected const int SECURITY_DASHBOARD_SCORE_MEDIUM = 40;
        protected const int SECURITY_DASHBOARD_SCORE_RECOMMENDATION = 10;

        /// <summary>
        /// The name comes from the weakness enum, and Id is its numeric value.
        /// </summary>
        protected SecurityWeakness(SecurityDashboardWeakness weakness, int score, int scoreMax, SeverityLevel severityLevel, bool passed, string recommendationMessage, string compliance, SecurityReportCategory category = SecurityReportCategory.RepositoryConfiguration)
        {
            // Id is the enum member cast to int, so two instances share an Id only when built from
            // the same enum member.
            this.Id = (int)weakness;
            // The name is resolved once at construction and stored, so later language changes do
            // not alter existing instances.
            this.Name = LocalizationManager.GetEnumText(weakness);
            // The base constructor takes Score as given and does not check it against scoreMax;
            // subclasses keep it between 0 and ScoreMax by passing either 0 or the same constant.
            this.Score = score;
            this.ScoreMax = scoreMax;
            this.Severity = severityLevel;
            this.Passed = passed;
            this.RecommendationMessage = recommendationMessage;
            this.Compliance = compliance;
            this.Category = category;
        }

        /// <summary>
        /// For subclasses that must compute their fields before setting them.
        /// </summary>
        protected SecurityWeakness() { }

        /// <summary>
        /// All setters are public, so a caller can edit a record after construction, and nothing
        /// keeps Score and Passed consistent after such an edit.
        /// </summary>
        public SecurityReportCategory Category { get; set; }

        public string Compliance { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public bool Passed { get; set; }

        public string RecommendationMessage { get; set; }

        public int Score { get; set; }

        public int ScoreMax { get; set; }

        public SeverityLevel Severity { get; set; }
    }

    /// <summary>
    /// Inverted input: true means ZIP crypto is used, giving Score 0 and Passed false; a Medium
    /// check in the application category.
    /// </summary>
    public class SecurityWeaknessAESForZipEncryption : SecurityWeakness
    {
        /// <summary>
        /// ZIP crypto in use fails the check; AES passes.
        /// </summary>
        public SecurityWeaknessAESForZipEncryption(bool useZipCrypto) : base(
            SecurityDashboardWeakness.AESForZipEncryption,
            useZipCrypto ? 0 : SecurityWeakness.SECURITY_DASHBOARD_SCORE_MEDIUM,
            SecurityWeakness.SECURITY_DASHBOARD_SCORE_MEDIUM,
            SeverityLevel.Medium,
            !useZipCrypto,
            MsgResources.SecurityWeakness_AESForZipEncryption,
            "NIST SP 800-53r5 (SC-13)",
            SecurityReportCategory.ApplicationConfiguration)
        { }
    }

    /// <summary>
    /// No category is passed, so this check lands in RepositoryConfiguration; true input scores 0
    /// of 40.
    /// </summary>
    public class SecurityWeaknessAllowOffline : SecurityWeakness
    {
        /// <summary>
        /// Allowing offline mode fails the check.
        /// </summary>
        public SecurityWeaknessAllowOffline(bool allowOffline) : base(
            SecurityDashboardWeakness.AllowOffline,
            allowOffline ? 0 : SECURITY_DASHBOARD_SCORE_MEDIUM,
            SECURITY_DASHBOARD_SCORE_MEDIUM,
            SeverityLevel.Medium,
            !allowOffline,
            MsgResources.SecurityWeakness_AllowOffline,
            "NIST SP 800-53r5 (CM-6, CM-7)")
        { }
    }

    /// <summary>
    /// Inverted like the offline check: true gives 0 of 40 and Passed false, in the default
    /// repository category.
    /// </summary>
    public class SecurityWeaknessAllowPasswordVariable : SecurityWeakness
    {
        /// <summary>
        /// Allowing the password variable fails the check.
        /// </summary>
        public SecurityWeaknessAllowPasswordVariable(bool allowPasswordVariable) : base(
            SecurityDashboardWeakness.AllowPasswordVariable,
            allowPasswordVariable ? 0 : SecurityWeakness.SECURITY_DASHBOARD_SCORE_MEDIUM,
            SECURITY_DASHBOARD_SCORE_MEDIUM,
            SeverityLevel.Medium,
            !allowPasswordVariable,
            MsgResources.SecurityWeakness_AllowDataSourcePasswordVariable,
            "NIST SP 800-53r5 (CM-6)")
        { }
    }

    public class SecurityWeaknessApplicationPasswordEncryption : SecurityWeakness
    {
        /// <summary>
        /// Direct input: true passes with 40 of 40, false fails with 0 of 40, reported under
        /// application configuration.
        /// </summary>
        public SecurityWeaknessApplicationPasswordEncryption(bool applicationPasswordEncrypt) : base(
           SecurityDashboardWeakness.ApplicationPasswordEncryption,
           applicationPasswordEncrypt ? SecurityWeakness.SECURITY_DASHBOARD_SCORE_MEDIUM : 0,
           SecurityWeakness.SECURITY_DASHBOARD_SCORE_MEDIUM,
           SeverityLevel.Medium,
           applicationPasswordEncrypt,
           MsgResources.SecurityWeakness_ApplicationPasswordEncryption,
           "NIST SP 800-53r5 (SC-13, SC-28)",
           SecurityReportCategory.ApplicationConfiguration)
        { }
    }

    public class SecurityWeaknessForceMfa : SecurityWeakness
    {
        /// <summary>
        /// Direct input: true passes with 40 of 40; the category stays at the
        /// RepositoryConfiguration default.
        /// </summary>
        public SecurityWeaknessForceMfa(bool forceMfa) : base(
            SecurityDashboardWeakness.ForceMfa,
            forceMfa ? SECURITY_DASHBOARD_SCORE_MEDIUM : 0,
            SECURITY_DASHBOARD_SCORE_MEDIUM,
            SeverityLevel.Medium,
            forceMfa,
            MsgResources.SecurityWeakness_EnforceMfaRecommendation,
            "NIST SP 800-53r5 (IA-2)")
        { }
    }

    public class SecurityWeaknessHttpsEnabled : SecurityWeakness
    {
        /// <summary>
        /// The only Critical check here, so a false input costs the full 100 points, the largest
        /// single loss among these checks.
        /// </summary>
        public SecurityWeaknessHttpsEnabled(bool httpsEnabled) : base(
            SecurityDashboardWeakness.HttpsEnabled,
            httpsEnabled ? SECURITY_DASHBOARD_SCORE_CRITICAL : 0,
            SECURITY_DASHBOARD_SCORE_CRITICAL,
            SeverityLevel.Critical,
            httpsEnabled,
            MsgResources.SecurityWeakness_EnableHttpsRecommendation,
            "NIST SP 800-53r5 (SC-8, SC-9)")
        { }
    }

    /// <summary>
    /// Inverted High check: true gives 0 of 70 and Passed false, grouped under application
    /// configuration.
    /// </summary>
    public class SecurityWeaknessIgnoreAppCertificateErrors : SecurityWeakness
    {
        /// <summary>
        /// Ignoring certificate errors fails the check.
        /// </summary>
        public SecurityWeaknessIgnoreAppCertificateErrors(bool ignoreAppCertificateErrors) : base(
            SecurityDashboardWeakness.IgnoreAppCertificateErrors,
            ignoreAppCertificateErrors ? 0 : SECURITY_DASHBOARD_SCORE_HIGH,
            SECURITY_DASHBOARD_SCORE_HIGH,
            SeverityLevel.High,
            !ignoreAppCertificateErrors,
            MsgResources.SecurityWeakness_IgnoreAppCertificateErrors,
            "NIST SP 800-53r5 (SC-8)",
            SecurityReportCategory.ApplicationConfiguration)
        { }
    }

    public class SecurityWeaknessLogUserVaultActivities : SecurityWeakness
    {
        /// <summary>
        /// Low tier: true passes with 20 of 20, false fails with 0 of 20.
        /// </summary>
        public SecurityWeaknessLogUserVaultActivities(bool logUserVaultActivities) : base(
           SecurityDashboardWeakness.LogUserVaultActivities,
           logUserVaultActivities ? SECURITY_DASHBOARD_SCORE_LOW : 0,
           SECURITY_DASHBOARD_SCORE_LOW,
           SeverityLevel.Low,
           logUserVaultActivities,
           MsgResources.SecurityWeakness_LogUserVaultActivities,
           "NIST SP 800-53r5 (AU-2)") 
        { }
    }

    public class SecurityWeaknessMasterkeyConfigured : SecurityWeakness
    {
        /// <summary>
        /// High tier in the repository category: true gives 70 of 70, false 0 of 70.
        /// </summary>
        public SecurityWeaknessMasterkeyConfigured(bool masterkeyConfigured) : base(
            SecurityDashboardWeakness.MasterkeyConfigured,
            masterkeyConfigured ? SECURITY_DASHBOARD_SCORE_HIGH : 0,
            SECURITY_DASHBOARD_SCORE_HIGH,
            SeverityLevel.High,
            masterkeyConfigured,
            MsgResources.SecurityWeakness_MasterkeyConfigured,
            "NIST SP 800-53r5 (SC-8)")
        { }
    }

    /// <summary>
    /// Uses the parameterless base constructor because the message and score depend on a list built
    /// from three platform settings.
    /// </summary>
    public class SecurityWeaknessMinimalVersion : SecurityWeakness
    {
        /// <summary>
        /// Passes only when a minimal version is both enabled and filled in for all three
        /// platforms; each platform failing either condition is named in the message.
        /// </summary>
        public SecurityWeaknessMinimalVersion(DataSourceSettings datasourceSettings)
        {
            // All six settings are read up front; a null settings object throws at this first
            // property access.
            var checkMinimalWindows = datasourceSettings.CheckMinimalVersion;
            var checkMinimalMac = datasourceSettings.CheckMinimalVersionMac;
            var checkMinimalLinux = datasourceSettings.CheckMinimalVersionLinux;
            var minimalVersionWindows = datasourceSettings.RDMMinimalVersion;
            var minimalVersionMac = datasourceSettings.RDMMinimalVersionMac;
            var minimalVersionLinux = datasourceSettings.RDMMinimalVersionLinux;
            // Platforms are added in the order Windows, macOS, Linux, so the message always names
            // them in that order.
            var badVersionOSes = new List<string>();

            // Windows uses the unsuffixed settings; a check that is enabled but holds a
            // whitespace-only version still counts as failing, as does a filled version whose
            // check is disabled.
            if (!checkMinimalWindows || string.IsNullOrWhiteSpace(minimalVersionWindows))
            {
                badVersionOSes.Add(StaticResources.Windows);
            }

            // Same two conditions as Windows, applied to the Mac settings.
            if (!checkMinimalMac || string.IsNullOrWhiteSpace(minimalVersionMac))
            {
                badVersionOSes.Add(StaticResources.MacOS);
            }

            // Same two conditions again, applied to the Linux settings.
            if (!checkMinimalLinux || string.IsNullOrWhiteSpace(minimalVersionLinux))
            {
                badVersionOSes.Add(StaticResources.Linux);
            }

            // The platform names are joined with commas into the message, e.g. "Windows, Linux"
            // when macOS alone is set.
            var message = badVersionOSes.Count != 0
                ? string.Format(MsgResources.SecurityWeakness_MinimalVersionX, string.Join(", ", badVersionOSes))
                : MsgResources.SecurityWeakness_MinimalVersion;

            // Category is not assigned here, so it keeps default(SecurityReportCategory), which
            // matches the base constructor's RepositoryConfiguration default only if that member
            // has the value zero.
            this.Compliance = "NIST SP 800-53r5 (CM-6)";
            this.Id = (int)SecurityDashboardWeakness.MinimalVersion;
            this.Name = LocalizationManager.GetEnumText(SecurityDashboardWeakness.MinimalVersion);
            // All or nothing: with all three platforms set the check scores 10 of 10; if even one
            // is missing it scores 0 of 10, whatever the other two hold.
            this.Score = badVersionOSes.Count == 0 ? SECURITY_DASHBOARD_SCORE_RECOMMENDATION : 0;
            this.Passed = badVersionOSes.Count == 0;
            this.ScoreMax = SECURITY_DASHBOARD_SCORE_RECOMMENDATION;
            this.Severity = SeverityLevel.Recommendation;
            this.RecommendationMessage = message;
        }
    }

    /// <summary>
    /// Low tier, 20 points; the Advanced-or-Basic test is written twice, once for Score and once
    /// for Passed, so both copies must change together.
    /// </summary>
    public class SecurityWeaknessPasswordStrengthEngine : SecurityWeakness
    {
        /// <summary>
        /// Only the Advanced and Basic engines pass; any other calculator scores 0.
        /// </summary>
        public SecurityWeaknessPasswordStrengthEngine(Daldevel.RemoteDesktopManager.PasswordStrengthCalculator strengthCalculator) : base(
            SecurityDashboardWeakness.PasswordStrengthEngine,
            strengthCalculator == Daldevel.RemoteDesktopManager.PasswordStrengthCalculator.Advanced || strengthCalculator == Daldevel.RemoteDesktopManager.PasswordStrengthCalculator.Basic ? SECURITY_DASHBOARD_SCORE_LOW : 0,
            SECURITY_DASHBOARD_SCORE_LOW,
            SeverityLevel.Low,
            strengthCalculator == Daldevel.RemoteDesktopManager.PasswordStrengthCalculator.Advanced || strengthCalculator == Daldevel.RemoteDesktopManager.PasswordStrengthCalculator.Basic,
            MsgResources.SecurityWeakness_PasswordStrengthAnalyzer,
            "NIST SP 800-53r5 (CM-6)") 
        { }
    }

    /// <summary>
    /// Medium tier, 40 points; a null template is treated like an empty one and fails.
    /// </summary>
    public class SecurityWeaknessPasswordTemplate : SecurityWeakness
    {
        /// <summary>
        /// A blank or whitespace-only template fails.
        /// </summary>
        public SecurityWeaknessPasswordTemplate(string passwordTemplate) : base(
            SecurityDashboardWeakness.PasswordTemplate,
            !string.IsNullOrWhiteSpace(passwordTemplate) ? SECURITY_DASHBOARD_SCORE_MEDIUM : 0,
            SECURITY_DASHBOARD_SCORE_MEDIUM,
            SeverityLevel.Medium,
            !string.IsNullOrWhiteSpace(passwordTemplate),
            MsgResources.SecurityWeakness_DefaultPasswordTemplate,
            "NIST SP 800-53r5 (IA-5)")
        { }
    }

    /// <summary>
    /// Recommendation tier, 10 points, in the application category; as with the strength engine,
    /// the level test appears twice and both copies must stay identical.
    /// </summary>
    public class SecurityWeaknessRDPAuthenticationLevel : SecurityWeakness
    {
        /// <summary>
        /// Only the two listed authentication levels pass; every other level scores 0.
        /// </summary>
        public SecurityWeaknessRDPAuthenticationLevel(AuthentificationLevel rdpAuthLevel) : base(
            SecurityDashboardWeakness.RDPAuthenticationLevel,
            rdpAuthLevel == AuthentificationLevel.EncryptionClientCompatible || rdpAuthLevel == AuthentificationLevel.ServerAuthenticationRequired ? SECURITY_DASHBOARD_SCORE_RECOMMENDATION : 0,
            SECURITY_DASHBOARD_SCORE_RECOMMENDATION,
            SeverityLevel.Recommendation,
            rdpAuthLevel == AuthentificationLevel.EncryptionClientCompatible || rdpAuthLevel == AuthentificationLevel.ServerAuthenticationRequired,
            MsgResources.SecurityWeakness_RDPAuthenticationLevel,
            "NIST SP 800-53r5 (SC-8)",
            SecurityReportCategory.ApplicationConfiguration) 
        { }
    }

    public class SecurityWeaknessRestrictedVaultCreation : SecurityWeakness
    {
        /// <summary>
        /// True passes with 20 of 20; false fails with 0 of 20 in the repository category.
        /// </summary>
        public SecurityWeaknessRestrictedVaultCreation(bool vaultLocked) : base(
            SecurityDashboardWeakness.RestrictedVaultCreation,
            vaultLocked ? SECURITY_DASHBOARD_SCORE_LOW : 0,
            SECURITY_DASHBOARD_SCORE_LOW,
            SeverityLevel.Low,
            vaultLocked,
            MsgResources.SecurityWeakness_RestrictedVaultCreationRecommendation,
            "NIST SP 800-53r5 (AC-6)")
        { }
    }

    /// <summary>
    /// Inverted Recommendation check: true gives 0 of 10, false gives 10 of 10, in the default
    /// repository category.
    /// </summary>
    public class SecurityWeaknessRiskyEvents : SecurityWeakness
    {
        /// <summary>
        /// Passes when risky events are not allowed.
        /// </summary>
        public SecurityWeaknessRiskyEvents(bool riskyEventsAllowed) : base(
            SecurityDashboardWeakness.RiskyEvents,
            !riskyEventsAllowed ? SECURITY_DASHBOARD_SCORE_RECOMMENDATION : 0,
            SECURITY_DASHBOARD_SCORE_RECOMMENDATION,
            SeverityLevel.Recommendation,
            !riskyEventsAllowed,
            MsgResources.SecurityWeakness_RiskyEventsRecommendation,
            "NIST SP 800-53r5 (CM-6)") 
        { }
    }
}
