/*
 * Describes one application build through read-only properties that callers query rather than set:
 * icon, tray and dashboard images, names and tags, default file names and filters for options,
 * layouts and imports, registry paths, update feed and web site addresses, and license identity.
 * Only two members act instead of report: IsValidConnectionType answers whether a connection type
 * is accepted, and SetFileAssociation takes no input and returns nothing.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// IsValidConnectionType lets each application limit which connection types it accepts.
    /// </summary>
    public interface IApplicationDescriptor
    {
        Image ApplicationIcon { get; }
        Image ApplicationLarge { get; }
        string ApplicationName { get; }
        string ApplicationNameNoSpace { get; }
        Image ApplicationSmall { get; }
        string ApplicationTag { get; }
        Image ApplicationTrayIcon { get; }
        ApplicationType ApplicationType { get; }
        /// <summary>
        /// Change history and update feed addresses each come as a pair with a Beta variant, so a
        /// caller reads whichever of the two it needs.
        /// </summary>
        string ChangeHistoryUpdateBetaUrl { get; }
        string ChangeHistoryUpdateUrl { get; }
        ApplicationSource ClientApplication { get; }
        ApplicationPlatform ClientPlatform { get; }
        Image DashboardApplicationLarge { get; }
        string DefaultExtension { get; }
        /// <summary>
        /// DefaultFilter and ImportFilter are arrays rather than single strings, so each can hold
        /// several entries, and code that loops over them should handle an empty array.
        /// </summary>
        string[] DefaultFilter { get; }
        string DefaultLayoutFileName { get; }
        string ExecutableName { get; }
        /// <summary>
        /// The port used by the HTTP browser linker.
        /// </summary>
        int HttpBrowserLinkerPort { get; }
        string[] ImportFilter { get; }
        bool JumpSupported { get; }
        string LicenseProductName { get;  }
        string LicenseProductVersion { get; }
        string LocalApplicationSubDirectory { get; }
        string ManifestEnterpriseImage { get; }
        string OptionBaseFileName { get; }
        string OptionExtensionFileName { get; }
        string OptionFileName { get; }
        string OptionLayoutFileName { get; }
        string OptionQuickToolbarFileName { get; }
        /// <summary>
        /// Qualified with Business to avoid a clash with another ProductNames type.
        /// </summary>
        Business.ProductLicense.ProductNames Product { get; }
        string RegistryApplicationPath { get; }
        string RegistryPolicyPath { get; }
        string Tag { get; }
        string TrackingCode { get; }
        string TrackingWebSite { get; }
        string UpdateFeedBetaUrl { get; }
        string UpdateFeedUrl { get; }
        string UpdateProgramExe { get; }
        string UpdateProgramUrl { get; }
        string UpdateProgramVersion { get; }
        string WebSiteBuy { get; }
        string WebSiteFeatures { get; }
        string WebSiteChangeHistory { get; }
        string WebSiteDownload { get; }
        string WebSiteDownloadFree { get; }
        string WebSiteForum { get; }
        string WebSiteHelp { get; }
        string WebSiteTranslationContribute { get; }
        string WebSiteTrial { get; }
        string WebSiteWhatsNew { get; }
        string WebSiteAcademy { get; }
        string WebSiteFollowUsBlog { get; }
        string WebSiteHome { get; }
        string WebSiteRequestFeature { get; }

        /// <summary>
        /// Callers should check this before opening a connection of a given type.
        /// </summary>
        bool IsValidConnectionType(ConnectionType connectionType);
        /// <summary>
        /// Because it returns void, the caller learns of a failure only through an exception.
        /// </summary>
        void SetFileAssociation();
    }
}
