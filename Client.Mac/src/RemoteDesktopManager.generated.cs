/*
 * Backs the settings page for a web data entry: XIB outlets supply a credential selector and a
 * header image, key-value observing keeps a regexVisible flag in step with the model, and button
 * actions open sheets that edit parts of the data entry. AwakeFromNib sets up the observers,
 * limits which credential source modes the selector offers, and then fills the selector from the
 * model through LoadFromModel. On OK, the controller either blanks the web fields or writes the
 * selector back through SaveToModel. LoadFromModel and SaveToModel map between the selector's
 * CredentialSourceMode and the model's CredentialConnectionID string, where an empty ID means the
 * username, domain and password are stored inline. GeneralDocumentSettingsView is a separate
 * registered view with no outlets.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using WebKit;
using System.Drawing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Register gives the class its Objective-C runtime name, which is the name a XIB's custom
	/// class setting has to match.
	/// </summary>
	[Client.EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.DataEntryWebConnectionTypeDescriptor))]
	[global::Foundation.Register ("WebDataEntrySettingsViewController")]
	public class WebDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		/// <summary>
		/// Connected from the XIB, so it is null until the nib is loaded and again after
		/// ReleaseDesignerOutlets.
		/// </summary>
		[Outlet]
		private Client.CredentialSelector credentialSelector {
			get {
				return credentialSelectorField;
			}
			set {
				credentialSelectorField = value;
			}
		}

		[Outlet]
		private NSImageView imageHeader {
			get {
				return imageHeaderField;
			}
			set {
				imageHeaderField = value;
			}
		}

		/// <summary>
		/// The Export name and the strings passed to WillChangeValue and DidChangeValue must match
		/// exactly for key-value observers and bindings on regexVisible to be notified.
		/// </summary>
		[global::Foundation.Export("regexVisible")]
		bool regexVisible {
			get {
				return regexVisibleField;
			}
			set {
				// The change notifications wrap the assignment, so observers see the old value
				// before the change and the new value after it.
				WillChangeValue ("regexVisible");
				regexVisibleField = value;
				DidChangeValue ("regexVisible");
			}
		}

		private Client.CredentialSelector credentialSelectorField;

		private NSImageView imageHeaderField;

		private bool regexVisibleField;

		#region Constructors

		// Called when created from unmanaged code
		public WebDataEntrySettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WebDataEntrySettingsViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the "WebDataEntrySettingsView" nib from the main bundle, which connects the
		/// outlets and then calls AwakeFromNib.
		/// </summary>
		public WebDataEntrySettingsViewController(Business.IConnectionTypeDescriptor descriptor) : base(descriptor, "WebDataEntrySettingsView", NSBundle.MainBundle)
		{
		}
		#endregion

		/// <summary>
		/// Hides the base View with a typed cast, which throws InvalidCastException if the nib's
		/// root view is of another class.
		/// </summary>
		public new WebDataEntrySettingsView View => (WebDataEntrySettingsView)base.View;

		/// <summary>
		/// Everything below relies on the outlets, so it runs only after base.AwakeFromNib and the
		/// nib connections are in place.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			imageHeader.Image = Managers.ImageResources.DataEntryWebLarge;

			// Re-evaluated whenever the entry's whole data entry model is replaced.
			ObservingHandler.StartObserving(ConnectionModel, "dataEntry", NSKeyValueObservingOptions.New, (path, ofObj, change) =>
			{
				// Visible only when the browser extension is enabled and the compare type is Regex
				// or RegexAndRequestUrl. For example, enabled with Default gives false, and
				// disabled with Regex also gives false.
				regexVisible = ConnectionModel.DataEntry.WebEnableWebBrowserExtension && (ConnectionModel.Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.Regex || ConnectionModel.Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.RegexAndRequestUrl);
			});
			// This first value is overwritten by the Initial callback below.
			regexVisible = ConnectionModel.DataEntry.DataEntryConnection.BrowserExtensionLinkerCompareTypeWeb != BrowserExtensionLinkerCompareType.Default;
			// The Initial option runs the callback once at registration, so the flag matches the
			// model before the user acts. Key-value observing still calls it on later changes to
			// WebEnableWebBrowserExtension.
			ObservingHandler.StartObserving(ConnectionModel.DataEntry, "WebEnableWebBrowserExtension", NSKeyValueObservingOptions.Initial, (path, ofObj, change) =>
			{
				regexVisible = ConnectionModel.DataEntry.WebEnableWebBrowserExtension && (ConnectionModel.Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.Regex || ConnectionModel.Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.RegexAndRequestUrl);
			});

			// The selector needs the connection before Bind, so it can relate credential choices
			// to this entry.
			credentialSelector.Connection = ConnectionModel.Connection;
			credentialSelector.LabelWidth = 174;
			// Binds the selector's credential information to this controller's entry view data
			// model key, so edits in the selector go through that binding.
			credentialSelector.Bind(Client.BaseCredentialSelector.CredentialInformationKey, this, UIBindingModel.EntryViewDataModelKey, null);

			// Starts from the modes that are excluded in every case (PopupCredential, Inherit and
			// SearchByName) and adds others depending on the entry's context.
			List<CredentialSourceMode> excludedCredentialSourceModes = new List<CredentialSourceMode>();
			excludedCredentialSourceModes.Add(CredentialSourceMode.PopupCredential);
			excludedCredentialSourceModes.Add(CredentialSourceMode.Inherit);
			excludedCredentialSourceModes.Add(CredentialSourceMode.SearchByName);
			// The not-private credential mode is dropped when the entry is itself private or when
			// the private connection manager reports no support.
			if (ConnectionModel.IsPrivate || !Managers.PrivateConnectionManager.IsSupported(null))
			{
				excludedCredentialSourceModes.Add(CredentialSourceMode.CredentialConnectionNotPrivate);
			}
			// && binds tighter than ||, so this reads as IsPrivate || (Parent != null &&
			// Parent.IsPrivate). The null check prevents a dereference for top-level entries.
			if (ConnectionModel.IsPrivate || ConnectionModel.Connection.Parent != null && ConnectionModel.Connection.Parent.IsPrivate)
			{
				// Inside a private context, the repository mode stays only if the data source
				// settings allow it.
				if (!Managers.ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
					excludedCredentialSourceModes.Add(CredentialSourceMode.CredentialRepository);
			}
			// Personal mode is offered only when the underlying connection is private.
			if (!ConnectionModel.Connection.IsPrivate)
			{
				excludedCredentialSourceModes.Add(CredentialSourceMode.Personal);
			}
			credentialSelector.Credentials.SetExcludedCredentialsSourceModes(excludedCredentialSourceModes);

			// Runs after the exclusions are set, so the selector loads stored values against the
			// final list of modes.
			LoadFromModel(ConnectionModel.DataEntry);
		}

		/// <summary>
		/// A false result from the base validation cancels the OK before anything in the model
		/// changes.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// When ConnectionTypeInfos has no item of the DataEntryConnectionType checked here,
			// the web fields are reset instead of saved, and the selector's contents are
			// discarded.
			if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.OnePasswordGeneric) == null)
			{
				// The reset blanks credentials, HTML element names, OTP data, security questions
				// and answers, and custom autofill items. It also re-enables the browser extension
				// and restores a 30-second OTP time step with default code size and hash
				// algorithm.
				ConnectionModel.DataEntry.WebUserName = string.Empty;
				ConnectionModel.DataEntry.WebDomain = string.Empty;
				ConnectionModel.DataEntry.WebPassword = string.Empty;
				ConnectionModel.DataEntry.WebEnableWebBrowserExtension = true;
				ConnectionModel.DataEntry.CredentialConnectionID = string.Empty;
				ConnectionModel.DataEntry.WebPasswordHtmlElementName = string.Empty;
				ConnectionModel.DataEntry.WebOTPHtmlElementName = string.Empty;
				ConnectionModel.DataEntry.WebUsernameHtmlElementName = string.Empty;
				ConnectionModel.DataEntry.DataEntryConnection.WebBrowserApplication = WebBrowserApplication.None;
				ConnectionModel.DataEntry.WebSubmitHtmlElementName = string.Empty;
				ConnectionModel.DataEntry.WebDomainHtmlElementName = string.Empty;
				ConnectionModel.DataEntry.WebFormIdHtmlElementName = string.Empty;
				ConnectionModel.DataEntry.WebOTPKey = string.Empty;
				ConnectionModel.DataEntry.WebOTPTimeStep = 30;
				ConnectionModel.DataEntry.DataEntryConnection.WebOTPCodeSize = OTPCodeSize.Default;
				ConnectionModel.DataEntry.DataEntryConnection.WebOTPHashAlgorithm = OTPHashAlgorithm.Default;
				ConnectionModel.DataEntry.WebOTPCredentialId = string.Empty;
				ConnectionModel.DataEntry.WebOTPPrivateVaultSearchString = string.Empty;
				ConnectionModel.DataEntry.SecurityQuestion1 = string.Empty;
				ConnectionModel.DataEntry.SecurityQuestion2 = string.Empty;
				ConnectionModel.DataEntry.SecurityQuestion3 = string.Empty;
				ConnectionModel.DataEntry.SecurityQuestion4 = string.Empty;
				ConnectionModel.DataEntry.SecurityQuestion5 = string.Empty;
				ConnectionModel.DataEntry.SecurityAnswer1 = string.Empty;
				ConnectionModel.DataEntry.SecurityAnswer2 = string.Empty;
				ConnectionModel.DataEntry.SecurityAnswer3 = string.Empty;
				ConnectionModel.DataEntry.SecurityAnswer4 = string.Empty;
				ConnectionModel.DataEntry.SecurityAnswer5 = string.Empty;
				// Uses an empty array rather than null, so later readers of
				// CustomAutoFillHtmlItems can iterate it directly.
				ConnectionModel.DataEntry.DataEntryConnection.CustomAutoFillHtmlItems = new Business.WebCustomAutoFillHtmlItem[0];

				return true;
			}

			// Otherwise the selector's current credential choice is written into the data entry
			// model.
			SaveToModel(ConnectionModel.DataEntry);

			return true;
		}

		[Action("butAdvancedSettingsClick:")]
		void butAdvancedSettingsClick(Foundation.NSObject sender)
		{
			// Copies the current browser and HTML element names into the sheet. The model is
			// touched again only if the sheet returns OK, so Cancel leaves every field as it was.
			var advancedSettingsController = new AdvancedSettingsViewController(this.ConnectionModel.DataEntry.DataEntryConnection.CustomAutoFillHtmlItems)
			{
				WebBrowser = ConnectionModel.DataEntry.DataEntryConnection.WebBrowserApplication,
				FormID = ConnectionModel.DataEntry.WebFormIdHtmlElementName,
				UserName = ConnectionModel.DataEntry.WebUsernameHtmlElementName,
				Domain = ConnectionModel.DataEntry.WebDomainHtmlElementName,
				Password = ConnectionModel.DataEntry.WebPasswordHtmlElementName,
				OneTimePassword = ConnectionModel.DataEntry.WebOTPHtmlElementName,
				Submit = ConnectionModel.DataEntry.WebSubmitHtmlElementName,
			};

			var result = DialogHelper.RunSheetForController(advancedSettingsController);
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				ConnectionModel.DataEntry.DataEntryConnection.WebBrowserApplication = advancedSettingsController.WebBrowser;
				ConnectionModel.DataEntry.WebFormIdHtmlElementName = advancedSettingsController.FormID;
				ConnectionModel.DataEntry.WebUsernameHtmlElementName = advancedSettingsController.UserName;
				ConnectionModel.DataEntry.WebDomainHtmlElementName = advancedSettingsController.Domain;
				ConnectionModel.DataEntry.WebPasswordHtmlElementName = advancedSettingsController.Password;
				ConnectionModel.DataEntry.WebOTPHtmlElementName = advancedSettingsController.OneTimePassword;
				ConnectionModel.DataEntry.WebSubmitHtmlElementName = advancedSettingsController.Submit;
				// Replaces the custom autofill items together with the element names, so the two
				// stay consistent.
				ConnectionModel.DataEntry.DataEntryConnection.CustomAutoFillHtmlItems = advancedSettingsController.CustomControlItems;
			}
		}

		[Action("butEquivalentUrlsClick:")]
		void butEquivalentUrlsClick(Foundation.NSObject sender)
		{
			// Passes the current equivalent URLs and the extension flag to the sheet, and makes
			// the sheet editable only when this page is.
			var equivalentUrlsEditorController = new EquivalentUrlsViewController(ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems, ConnectionModel.DataEntry.WebEnableWebBrowserExtension)
			{
				Editable = this.IsEditable
			};
			if (DialogHelper.RunSheetForController(equivalentUrlsEditorController) == System.Windows.Forms.DialogResult.OK)
			{
				// The item list is replaced as a whole on OK, not merged.
				ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems = equivalentUrlsEditorController.Items;
			}
		}

		[Action("butNavigateClick:")]
		void butNavigateClick(Foundation.NSObject sender)
		{
			// Opens the entry's Url through the kernel's web browser service.
			Business.Connectors.Results.ConnectionResult result = Kernel.WebBrowserService.OpenBrowser(ConnectionModel.DataEntry.Url);
		}

		[Action("butOTPSettings:")]
		void butOTPSettings(Foundation.NSObject sender)
		{
			var controller = new OTPSettingsViewController();

			// Copies the four OTP values into the sheet and writes them back only when it returns
			// OK.
			controller.OTPKey = ConnectionModel.DataEntry.WebOTPKey;
			controller.OTPTimeStep = ConnectionModel.DataEntry.WebOTPTimeStep;
			controller.OTPCodeSize = ConnectionModel.DataEntry.DataEntryConnection.WebOTPCodeSize;
			controller.OTPHashAlgorithm = ConnectionModel.DataEntry.DataEntryConnection.WebOTPHashAlgorithm;

			controller.AllowSelectCredential = false;

			var result = DialogHelper.RunSheetForController(controller);
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				ConnectionModel.DataEntry.WebOTPKey = controller.OTPKey;
				ConnectionModel.DataEntry.WebOTPTimeStep = controller.OTPTimeStep;
				ConnectionModel.DataEntry.DataEntryConnection.WebOTPCodeSize = controller.OTPCodeSize;
				ConnectionModel.DataEntry.DataEntryConnection.WebOTPHashAlgorithm = controller.OTPHashAlgorithm;
			}
		}

		[Action("butSecurityQuestionsClick:")]
		void butSecurityQuestionsClick(Foundation.NSObject sender)
		{
			// The editor receives the whole connection model and edits it directly. The using
			// block disposes it once the modal dialog closes.
			using (var editor = new Client.EditDataEntrySecurityQuestionsViewController(this.ConnectionModel))
			{
				var result = editor.ShowDialog(null);
			}
		}

		/// <summary>
		/// Disposes each outlet and nulls it through the property setter. The null checks make a
		/// second call do nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (imageHeader != null) {
				imageHeader.Dispose ();
				imageHeader = null;
			}

			if (credentialSelector != null) {
				credentialSelector.Dispose ();
				credentialSelector = null;
			}

		}

		Client.ConnectionItemListViewModel GetConnectionItemListViewModel()
		{
			// Configures a list view model that loads only data entry templates, with every other
			// load and show flag set to false.
			Client.ConnectionItemListViewModel clientConnectionItemListViewModel = new Client.ConnectionItemListViewModel()
			{
				CanLoadGroupTypes = false,
				CanLoadCredentialTypes = false,
				CanLoadImportTypes = false,
				CanLoadSessionScriptToolTypes = false,
				CanLoadSessionTypes = false,
				CanLoadSyncTypes = false,
				CanLoadTemplates = false,
				CanLoadDataEntryTypes = false,
				CanLoadDataEntryTemplates = true,
				CanLoadContactTypes = false,
				CanLoadDocumentTypes = false,
				CanLoadVPNTypes = false,
				CanShowGeneral = false,
			};

			return clientConnectionItemListViewModel;
		}

		/// <summary>
		/// Clears all six credential reference fields first, so values from a previously saved mode
		/// cannot carry over into the new one.
		/// </summary>
		private void SaveToModel(Client.Scaffolds.DataEntryConnectionModel objectModel)
		{
			objectModel.CredentialConnectionID = string.Empty;
			objectModel.CredentialConnectionGroup = string.Empty;
			objectModel.PersonalConnectionID = string.Empty;
			objectModel.CredentialDynamicValue = string.Empty;
			objectModel.CredentialDynamicDescription = string.Empty;
			objectModel.PrivateVaultSearchString = string.Empty;

			// A mode with no case here, such as Default, leaves CredentialConnectionID empty, and
			// this selects the inline credential branch below.
			switch (credentialSelector.Credentials.CredentialSourceMode)
			{
				case CredentialSourceMode.Inherit:
					{
						objectModel.CredentialConnectionID = CredentialInheritConnectionID;
						break;
					}
				case CredentialSourceMode.Dynamic:
					{
						objectModel.CredentialConnectionID = CredentialDynamicConnectionID;
						break;
					}
				// Both popup modes are stored under the same ID. LoadFromModel maps that ID back
				// to Popup, so PopupCredential does not survive a round trip.
				case CredentialSourceMode.PopupCredential:
				case CredentialSourceMode.Popup:
					{
						objectModel.CredentialConnectionID = CredentialPopupConnectionID;
						break;
					}
				case CredentialSourceMode.Personal:
					{
						// Example: with Personal, the ID becomes the personal constant and
						// PersonalConnectionID becomes the repository GUID as a string, which
						// LoadFromModel parses back.
						objectModel.CredentialConnectionID = CredentialPersonalConnectionID;
						objectModel.PersonalConnectionID = credentialSelector.Credentials.PersonalRepositoryID.ToString();
						objectModel.CredentialDynamicValue = credentialSelector.Credentials.PersonalRepositoryDynamicValue;
						objectModel.CredentialDynamicDescription = credentialSelector.Credentials.PersonalRepositoryDynamicDescription;
						break;
					}
				case CredentialSourceMode.PrivateVault:
					{
						objectModel.CredentialConnectionID = CredentialPrivateVaultConnectionID;
						break;
					}
				case CredentialSourceMode.CredentialConnectionNotPrivate:
					{
						objectModel.CredentialConnectionID = CredentialPrivateVaultNotPrivateConnectionID;
						objectModel.PrivateVaultSearchString = credentialSelector.Credentials.PrivateVaultSearchString;
						break;
					}
				case CredentialSourceMode.CredentialRepository:
					{
						// The repository GUID is stored directly as the ID. This is what sends
						// LoadFromModel to its default branch when the entry is reloaded.
						objectModel.CredentialConnectionID = credentialSelector.Credentials.RepositoryID.ToString();
						objectModel.CredentialConnectionGroup = credentialSelector.Credentials.RepositoryGroup;
						objectModel.CredentialDynamicValue = credentialSelector.Credentials.RepositoryDynamicValue;
						objectModel.CredentialDynamicDescription = credentialSelector.Credentials.RepositoryDynamicDescription;
						break;
					}
			}

			// An empty ID means inline credentials, so the typed username, domain and password are
			// kept. Any reference mode blanks them, so only one of the two forms is stored.
			if (string.IsNullOrEmpty(objectModel.CredentialConnectionID))
			{
				objectModel.WebUserName = credentialSelector.Credentials.Username;
				objectModel.WebDomain = credentialSelector.Credentials.Domain;
				objectModel.WebPassword = credentialSelector.Credentials.Password;
			}
			else
			{
				objectModel.WebUserName = string.Empty;
				objectModel.WebDomain = string.Empty;
				objectModel.WebPassword = string.Empty;
			}
		}

		/// <summary>
		/// The inverse of SaveToModel: it derives the selector mode from CredentialConnectionID and
		/// restores the fields that belong to that mode.
		/// </summary>
		private void LoadFromModel(Client.Scaffolds.DataEntryConnectionModel objectModel)
		{
			if (string.IsNullOrEmpty(objectModel.CredentialConnectionID))
			{
				credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Default;
				credentialSelector.Credentials.Username = objectModel.WebUserName;
				credentialSelector.Credentials.Domain = objectModel.WebDomain;
				credentialSelector.Credentials.Password = objectModel.WebPassword;
			}
			else
			{
				// The cases compare against constants, so an ID must match one exactly to select a
				// named mode.
				switch (objectModel.CredentialConnectionID)
				{
					case CredentialInheritConnectionID:
						{
							credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Inherit;
							break;
						}
					// Two popup IDs, CredentialPopupDataConnectionID and
					// CredentialPopupConnectionID, both load as the Popup mode.
					case CredentialPopupDataConnectionID:
					case CredentialPopupConnectionID:
						{
							credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Popup;
							break;
						}
					case CredentialDynamicConnectionID:
						{
							credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Dynamic;
							break;
						}
					case CredentialPersonalConnectionID:
						{
							credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Personal;
							// new Guid throws FormatException if PersonalConnectionID is not a
							// valid GUID string, and ArgumentNullException if it is null.
							credentialSelector.Credentials.PersonalRepositoryID = new Guid(objectModel.PersonalConnectionID);
							credentialSelector.Credentials.PersonalRepositoryDynamicValue = objectModel.CredentialDynamicValue;
							credentialSelector.Credentials.PersonalRepositoryDynamicDescription = objectModel.CredentialDynamicDescription;
							break;
						}
					case CredentialPrivateVaultConnectionID:
						{
							credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.PrivateVault;
							break;
						}
					case CredentialPrivateVaultNotPrivateConnectionID:
						{
							credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.CredentialConnectionNotPrivate;
							credentialSelector.Credentials.PrivateVaultSearchString = objectModel.PrivateVaultSearchString;
							break;
						}
					// Any non-empty ID that matches no constant is treated as a repository GUID. A
					// value that is not a GUID makes new Guid throw.
					default:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.CredentialRepository;
							this.credentialSelector.Credentials.RepositoryID = new Guid(objectModel.CredentialConnectionID);
							this.credentialSelector.Credentials.RepositoryGroup = objectModel.CredentialConnectionGroup;
							this.credentialSelector.Credentials.RepositoryDynamicValue = objectModel.CredentialDynamicValue;
							this.credentialSelector.Credentials.RepositoryDynamicDescription = objectModel.CredentialDynamicDescription;
							break;
						}
				}
			}
		}
	}

	/// <summary>
	/// Registered under its Objective-C name so a XIB can instantiate it. It declares only the two
	/// constructors the runtime uses.
	/// </summary>
	[global::Foundation.Register ("GeneralDocumentSettingsView")]
	public class GeneralDocumentSettingsView : Client.BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public GeneralDocumentSettingsView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public GeneralDocumentSettingsView (NSCoder coder) : base (coder)
		{
		}
		
		#endregion

		/// <summary>
		/// Empty because this view declares no outlets.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
