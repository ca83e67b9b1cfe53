using Foundation;

namespace Client
{
	/// <summary>
	/// AppKit's binding, option, transformer, attribute and image names, under the names the views
	/// use.
	/// </summary>
	public static class AppkitConstants
	{
		#region Bindings

		public const string Enabled = "enabled";
		public const string Hidden = "hidden";
		public const string Value = "value";
		public const string EmbeddedRemoteSharesView = nameof(EmbeddedRemoteSharesView);
		public const string ValueKey = "value";
		public const string NSValue = "value";
		public const string NSValuePath = "value";
		public const string NSEnabled = "enabled";
		public const string NSEnabled2 = "enabled2";
		public const string NSHidden = "hidden";
		public const string StringValue = "stringValue";
		public const string ContentValues = "contentValues";
		public const string SelectedValue = "selectedValue";
		public const string SelectedObject = "selectedObject";
		public const string EnabledBinding = "enabled";
		public const string EnabledBindingName = "enabled";
		public const string EnableBindingName = "enabled";
		public const string ValueBindingName = "value";
		public const string BindingHidden = "hidden";
		public const string CanRemove = "canRemove";
		public const string AllowsMultipleSelection = "allowsMultipleSelection";
		public const string ContentEnabled = "enabled";
		public const string ContentValueBinding = "value";
		public const string NSValueTransformerBindingEnabled = "enabled";
		public const string ContentArrayBindingName = "contentArray";
		public const string ContentValuesBindingName = "contentValues";
		public const string ContentBindingName = "content";
		public const string SelectedObjectBindingName = "selectedObject";
		public const string CocoaNSTextFieldValue = "value";
		public const string CocoaNSHidden = "hidden";
		public const string CocoaNSEnabled = "enabled";
		public const string SelectedValueBindingName = "selectedValue";
		public const string NSAlphaValue = "alphaValue";
		public const string ContentObjects = "contentObjects";
		public const string NSEditable = "editable";
		public const string HiddenBindingName = "hidden";
		public const string CanEditBindingName = "editable";
		public const string MaxLengthBindingName = "maxLength";

		// Bindings of the credential views (connection string, password field): the shown fields and their values.
		public const string NSUsername = "username";
		public const string NSPassword = "password";
		public const string NSShowUsername = "showUsername";
		public const string NSShowPassword = "showPassword";
		public const string NSPasswordAvaility = "passwordAvaility";
		public const string NSPasswordAlert = "passwordAlert";
		public const string NSPasswordHide = "passwordHide";

		// Key-path segments, the members' own names.
		public const string Client_Context = "Context";
		public const string IsAdmin = nameof(IsAdmin);
		public const string Description = nameof(Description);
		public const string VisibleSessionCachingTypes = nameof(VisibleSessionCachingTypes);
		public const string SessionCachingTypeDescription = nameof(SessionCachingTypeDescription);
		public const string LoginTimeout = nameof(LoginTimeout);
		public const string ConnectionTimeout = nameof(ConnectionTimeout);
		public const string CommandTimeout = nameof(CommandTimeout);

		public static readonly NSString NSValueBinding = new NSString("value");
		public static readonly NSString NSEnabledBinding = new NSString("enabled");
		public static readonly NSString NSEditableBinding = new NSString("editable");

		#endregion

		#region Binding options

		public static readonly NSString NSContinuouslyUpdatesValueBindingOption = new NSString("NSContinuouslyUpdatesValue");
		public static readonly NSString NSValueTransformerBindingOption = new NSString("NSValueTransformer");
		public static readonly NSString NSValueTransformerNameBindingOption = new NSString("NSValueTransformerName");
		public static readonly NSString NSNullPlaceholderBindingOption = new NSString("NSNullPlaceholder");
		public static readonly NSString NSNoSelectionPlaceholderBindingOption = new NSString("NSNoSelectionPlaceholder");
		public static readonly NSString NSConditionallySetsEditableBindingOption = new NSString("NSConditionallySetsEditable");
		public static readonly NSString NSObservedObjectKey = new NSString("NSObservedObject");
		public static readonly NSString NSObservedKeyPathKey = new NSString("NSObservedKeyPath");
		public static readonly NSString NSKeyValueChangeNewKey = new NSString("new");

		#endregion

		#region Value transformers

		public static readonly NSString NSNegateBooleanTransformerName = new NSString("NSNegateBoolean");
		public static readonly NSString NSIsNotNilTransformerName = new NSString("NSIsNotNil");

		#endregion

		#region Text attributes

		public static readonly NSString NSFontAttributeName = new NSString("NSFont");
		public static readonly NSString NSForegroundColorAttributeName = new NSString("NSColor");
		public static readonly NSString NSParagraphStyleAttributeName = new NSString("NSParagraphStyle");
		public static readonly NSString NSUnderlineStyleAttributeName = new NSString("NSUnderline");
		public static readonly NSString NSKernAttributeName = new NSString("NSKern");
		public static readonly NSString NSShadowAttributeName = new NSString("NSShadow");

		#endregion

		#region Images and toolbar items

		public const string NSImageNameComputer = "NSComputer";
		public const string NSImageNamePreferencesGeneral = "NSPreferencesGeneral";
		public const string NSImageNameNetwork = "NSNetwork";
		public const string NSImageNameActionTemplate = "NSActionTemplate";
		public const string NSImageNameAddTemplate = "NSAddTemplate";
		public const string NSImageNameGoLeftTemplate = "NSGoLeftTemplate";
		public const string NSImageNameGoRightTemplate = "NSGoRightTemplate";
		public const string NSImageNameIconViewTemplate = "NSIconViewTemplate";
		public const string NSImageNameListViewTemplate = "NSListViewTemplate";
		public const string NSImageNameLockLockedTemplate = "NSLockLockedTemplate";
		public const string NSImageNameLockUnlockedTemplate = "NSLockUnlockedTemplate";
		public const string NSImageNameQuickLookTemplate = "NSQuickLookTemplate";
		public const string NSImageNameRefreshTemplate = "NSRefreshTemplate";
		public const string NSImageNameRemoveTemplate = "NSRemoveTemplate";
		public const string NSImageNameShareTemplate = "NSShareTemplate";
		public const string NSImageNameStopProgressTemplate = "NSStopProgressTemplate";
		public const string NSToolbarFlexibleSpaceItemIdentifier = "NSToolbarFlexibleSpaceItem";
		public const string NSToolbarSpaceItemIdentifier = "NSToolbarSpaceItem";

		#endregion

		#region Errors

		/// <summary>
		/// Foundation's URL loading error codes (NSURLErrorDomain).
		/// </summary>
		public enum NSURLError
		{
			Unknown = -1,
			Cancelled = -999,
			BadURL = -1000,
			TimedOut = -1001,
			UnsupportedURL = -1002,
			CannotFindHost = -1003,
			CannotConnectToHost = -1004,
			NetworkConnectionLost = -1005,
			DNSLookupFailed = -1006,
			HTTPTooManyRedirects = -1007,
			ResourceUnavailable = -1008,
			NotConnectedToInternet = -1009,
			BadServerResponse = -1011,
			UserCancelledAuthentication = -1012,
			UserAuthenticationRequired = -1013,
			SecureConnectionFailed = -1200,
			ServerCertificateHasBadDate = -1201,
			ServerCertificateUntrusted = -1202,
			ServerCertificateHasUnknownRoot = -1203,
			ServerCertificateNotYetValid = -1204,
			ClientCertificateRejected = -1205,
			ClientCertificateRequired = -1206,
		}

		#endregion
	}
}
