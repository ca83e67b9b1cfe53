using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager
{
	/// <summary>
	/// The macOS application's descriptor (Client.ApplicationDescriptor). The first commit holds none of its values:
	/// names come from the code's own identifiers, images from ImageResources, filters from FilterConsts, and the web
	/// addresses stay empty.
	/// </summary>
	public class RemoteDesktopManagerDescriptor : ApplicationDescriptor
	{
		public override Image ApplicationIcon => ImageResources.ApplicationLarge;
		public override Image ApplicationLarge => ImageResources.ApplicationLarge;
		public override string ApplicationName => "Remote Desktop Manager";
		public override string ApplicationNameNoSpace => nameof(ApplicationType.RemoteDesktopManager);
		public override Image ApplicationSmall => ImageResources.ApplicationSmall;
		public override string ApplicationTag => nameof(ApplicationSource.RDM);
		public override Image ApplicationTrayIcon => ImageResources.ApplicationSmall;
		public override ApplicationType ApplicationType => ApplicationType.RemoteDesktopManager;
		public override string ChangeHistoryUpdateBetaUrl => string.Empty;
		public override string ChangeHistoryUpdateUrl => string.Empty;
		public override ApplicationSource ClientApplication => ApplicationSource.RDM;
		public override ApplicationPlatform ClientPlatform => ApplicationPlatform.Mac;
		public override Image DashboardApplicationLarge => ImageResources.DashboardApplicationLarge;
		public override string DefaultExtension => ".rdm";
		public override string[] DefaultFilter => FilterConsts.IMPORT_FILTER_RDM_ONLY;
		public override string DefaultLayoutFileName => ApplicationNameNoSpace + ".layout";
		public override string ExecutableName => ApplicationNameNoSpace;
		public override int HttpBrowserLinkerPort => ApplicationManager.InitialHttpBrowserLinkerPort;
		public override string[] ImportFilter => FilterConsts.XML_CONNECTION_FILTER;
		public override bool JumpSupported => false;
		public override string LicenseProductName => ApplicationNameNoSpace;
		public override string LicenseProductVersion => string.Empty;
		public override string LocalApplicationSubDirectory => ApplicationNameNoSpace;
		public override string ManifestEnterpriseImage => string.Empty;
		public override string OptionBaseFileName => ApplicationNameNoSpace;
		public override string OptionExtensionFileName => ApplicationNameNoSpace + ".Extension.cfg";
		public override string OptionFileName => ApplicationNameNoSpace + ".cfg";
		public override string OptionLayoutFileName => ApplicationNameNoSpace + ".Layout.cfg";
		public override string OptionQuickToolbarFileName => ApplicationNameNoSpace + ".QuickToolbar.cfg";
		public override ProductLicense.ProductNames Product => ProductLicense.ProductNames.RemoteDesktopManager;
		public override string RegistryApplicationPath => string.Empty;
		public override string RegistryPolicyPath => string.Empty;
		public override string Tag => ApplicationTag;
		public override string TrackingCode => string.Empty;
		public override string TrackingWebSite => string.Empty;
		public override string UpdateFeedBetaUrl => string.Empty;
		public override string UpdateFeedUrl => string.Empty;
		public override string UpdateProgramExe => string.Empty;
		public override string UpdateProgramUrl => string.Empty;
		public override string UpdateProgramVersion => string.Empty;
		public override string WebSiteBuy => string.Empty;
		public override string WebSiteFeatures => string.Empty;
		public override string WebSiteChangeHistory => string.Empty;
		public override string WebSiteDownload => string.Empty;
		public override string WebSiteDownloadFree => string.Empty;
		public override string WebSiteForum => string.Empty;
		public override string WebSiteHelp => string.Empty;
		public override string WebSiteTranslationContribute => string.Empty;
		public override string WebSiteTrial => string.Empty;
		public override string WebSiteWhatsNew => string.Empty;
		public override string WebSiteAcademy => string.Empty;
		public override string WebSiteFollowUsBlog => string.Empty;
		public override string WebSiteHome => string.Empty;
		public override string WebSiteRequestFeature => string.Empty;

		public override bool IsValidConnectionType(ConnectionType connectionType) => true;

		// The Finder reads the document types from the bundle's Info.plist: nothing to register at run time.
		public override void SetFileAssociation() { }
	}
}
