using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Base of the descriptor each application gives its client: its names, files, art, web
	/// addresses and the connection types it accepts.
	/// </summary>
	public abstract class ApplicationDescriptor : IApplicationDescriptor
	{
		public abstract Image ApplicationIcon { get; }
		public abstract Image ApplicationLarge { get; }
		public abstract string ApplicationName { get; }
		public abstract string ApplicationNameNoSpace { get; }
		public abstract Image ApplicationSmall { get; }
		public abstract string ApplicationTag { get; }
		public abstract Image ApplicationTrayIcon { get; }
		public abstract ApplicationType ApplicationType { get; }
		public abstract string ChangeHistoryUpdateBetaUrl { get; }
		public abstract string ChangeHistoryUpdateUrl { get; }
		public abstract ApplicationSource ClientApplication { get; }
		public abstract ApplicationPlatform ClientPlatform { get; }
		public abstract Image DashboardApplicationLarge { get; }
		public abstract string DefaultExtension { get; }
		public abstract string[] DefaultFilter { get; }
		public abstract string DefaultLayoutFileName { get; }
		public abstract string ExecutableName { get; }
		public abstract int HttpBrowserLinkerPort { get; }
		public abstract string[] ImportFilter { get; }
		public abstract bool JumpSupported { get; }
		public abstract string LicenseProductName { get; }
		public abstract string LicenseProductVersion { get; }
		public abstract string LocalApplicationSubDirectory { get; }
		public abstract string ManifestEnterpriseImage { get; }
		public abstract string OptionBaseFileName { get; }
		public abstract string OptionExtensionFileName { get; }
		public abstract string OptionFileName { get; }
		public abstract string OptionLayoutFileName { get; }
		public abstract string OptionQuickToolbarFileName { get; }
		public abstract Business.ProductLicense.ProductNames Product { get; }
		public abstract string RegistryApplicationPath { get; }
		public abstract string RegistryPolicyPath { get; }
		public abstract string Tag { get; }
		public abstract string TrackingCode { get; }
		public abstract string TrackingWebSite { get; }
		public abstract string UpdateFeedBetaUrl { get; }
		public abstract string UpdateFeedUrl { get; }
		public abstract string UpdateProgramExe { get; }
		public abstract string UpdateProgramUrl { get; }
		public abstract string UpdateProgramVersion { get; }
		public abstract string WebSiteBuy { get; }
		public abstract string WebSiteFeatures { get; }
		public abstract string WebSiteChangeHistory { get; }
		public abstract string WebSiteDownload { get; }
		public abstract string WebSiteDownloadFree { get; }
		public abstract string WebSiteForum { get; }
		public abstract string WebSiteHelp { get; }
		public abstract string WebSiteTranslationContribute { get; }
		public abstract string WebSiteTrial { get; }
		public abstract string WebSiteWhatsNew { get; }
		public abstract string WebSiteAcademy { get; }
		public abstract string WebSiteFollowUsBlog { get; }
		public abstract string WebSiteHome { get; }
		public abstract string WebSiteRequestFeature { get; }
		public abstract bool IsValidConnectionType(ConnectionType connectionType);
		public abstract void SetFileAssociation();
	}
}
