/*
 * Read-only settings for a web browser connection: URL and credentials, form control IDs used to
 * auto-fill a login, one-time-code parameters, proxy, refresh timing and tab display.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public interface IWebConnection
	{
		WebBrowserAuthenticationMode AuthenticationMode { get; }

		int AutoFillDelay { get; }

		bool AutoFillLogin { get; }

		bool AutomaticRefresh { get; }

		int AutomaticRefreshTime { get; }

		bool AutoSubmit { get; }

		bool CanAutoFill { get; }

		/// <summary>
		/// This and IgnoreCertificateErrors are the only members with a setter, so they are the
		/// only values callers can change through this interface.
		/// </summary>
		WebCustomAutoFillHtmlItem[] CustomAutoFillHtmlItems { get; set; }

		string CustomJavaScript { get; }

		int DelayedRefreshTime { get; }

		string DomainControlId { get; }

		bool EnableAutoFillDelay { get; }

		bool EnableWebBrowserExtension { get; }

		string FormId { get; }

		bool IgnoreCertificateErrors { get; set; }

		/// <summary>
		/// The Mobile-prefixed IDs mirror DomainControlId, FormId, OTPControlId, PasswordControlId,
		/// SubmitControlId and UserNameControlId, giving a second set of form field IDs.
		/// </summary>
		string MobileDomainControlId { get; }

		string MobileFormId { get; }

		string MobileOTPControlId { get; }

		string MobilePasswordControlId { get; }

		string MobileSubmitControlId { get; }

		string MobileUserNameControlId { get; }

		MozillaNetworkProxyType MozillaProxyType { get; }

		bool NoMerge { get; }

		/// <summary>
		/// OTPKey, OTPHashAlgorithm, OTPTimeStep and OTPCodeSize are the inputs of a time-based
		/// one-time code.
		/// </summary>
		OTPCodeSize OTPCodeSize { get; }

		string OTPControlId { get; }

		string OTPCredentialId { get; }

		OTPHashAlgorithm OTPHashAlgorithm { get; }

		string OTPKey { get; }

		string OTPAccount { get; }

		string OTPApplication { get; }

		string OTPPrivateVaultSearchString { get; }

		int OTPTimeStep { get; }

		string PasswordControlId { get; }

		bool PrivateSession { get; }

		int ProxyPort { get; }

		string ProxyUrl { get; }

		int ResubmitTimeout { get; }

		bool ScriptErrorsSuppressed { get; }

		bool ShowFavicon { get; }

		bool ShowToolbar { get; }

		string SubmitControlId { get; }

		bool SubmitWithoutUserName { get; }

		WebTabPageMode TabPageMode { get; }

		bool UrlEncodeBasicAuthentication { get; }

		DefaultBoolean UseLegacyClick { get; }

		string UserNameControlId { get; }

		string WebBrowserDomain { get; }

		string WebBrowserPassword { get; }

		string WebBrowserUrl { get; }

		string WebBrowserUserName { get; }

		BrowserExtensionMetaData ToBrowserExtensionMetaData();
	}
}
