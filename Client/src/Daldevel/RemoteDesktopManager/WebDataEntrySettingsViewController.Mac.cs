/*
 * Edits the web part of a data entry: the login credentials, the browser extension matching, the
 * autofill element names, the equivalent URLs, the OTP settings and the security questions.
 * AwakeFromNib sets up key-value observers that keep regexVisible current, limits which credential
 * source modes the selector offers and then loads the stored credentials into it. LoadCredentials
 * and UnloadCredentials convert in opposite directions between CredentialConnectionID marker
 * strings and CredentialSourceMode values. On OK, an entry with no Web type has all its web fields
 * reset to defaults; otherwise the selector's state is written back. Each button opens a sheet on
 * copies of the values and writes them back only when the sheet returns OK.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;
using System;
using System.Linq;
using System.Collections.Generic;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The attribute ties this editor to DataEntryWebConnectionTypeDescriptor, and the nib loads it
    /// as a Cocoa controller under the registered name.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DataEntryWebConnectionTypeDescriptor))]
    [Register("WebDataEntrySettingsViewController")]
    public class WebDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        #region Variables

        /// <summary>
        /// Backing store for the exported regexVisible property; the setter below sends the change
        /// notifications, so write through the property and not to this field.
        /// </summary>
        private bool _regexVisible;
        [Outlet]
        private CredentialSelector credentialSelector { get; set; }
        [Outlet]
        NSImageView imageHeader { get; set; }

        #endregion

        #region Constructors

        public WebDataEntrySettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
        public WebDataEntrySettingsViewController(NSCoder coder) : base(coder)
		{
		}

        /// <summary>
        /// Passes the descriptor, the nib name and the main bundle to the base controller, which
        /// loads the nib and connects the outlets.
        /// </summary>
        public WebDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "WebDataEntrySettingsViewControllerView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The cast throws InvalidCastException if the nib's root view is of another class.
        /// </summary>
        public new WebDataEntrySettingsView View
        {
            get
            {
                return (WebDataEntrySettingsView)base.View;
            }
        }

        /// <summary>
        /// Exported so nib bindings can observe it through key-value coding; WillChangeValue and
        /// DidChangeValue around the write are what make bound controls update, and without them
        /// the UI would keep the old value.
        /// </summary>
        [Export("regexVisible")]
        private bool regexVisible
        {
            get
            {
                return _regexVisible;
            }
            set
            {
                this.WillChangeValue("regexVisible");
                _regexVisible = value;
                this.DidChangeValue("regexVisible");
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Outlets are connected only once the base call returns, so imageHeader and
        /// credentialSelector are first used after it.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.imageHeader.Image = ImageResources.DataEntryWebLarge;

            // Watches for the DataEntry object on the model being replaced and recomputes
            // regexVisible when that happens.
            ObservingHandler.StartObserving(this, ConnectionModel.DataEntryPropertyName, NSKeyValueObservingOptions.New, OnRegexVisibleChanged);
            // This first value is overwritten by the Initial callback below; afterwards only
            // NoValidation or Regex with the extension enabled keep it true.
            this.regexVisible = (this.ConnectionModel.DataEntry.DataEntryConnection.BrowserExtensionLinkerCompareTypeWeb) != Business.BrowserExtensionLinkerCompareType.Undefined;

            // The Initial option runs OnRegexVisibleChanged once at once, so regexVisible is
            // correct before any change to WebEnableWebBrowserExtension.
            ObservingHandler.StartObserving(this.ConnectionModel.DataEntry, nameof(DataEntryConnectionModel.WebEnableWebBrowserExtension), NSKeyValueObservingOptions.Initial, OnRegexVisibleChanged);

            this.credentialSelector.Connection = this.ConnectionModel.Connection;
            this.credentialSelector.LabelWidth = 174;
            // Binds the selector's credential binding to this controller's credentials key path,
            // so selector edits reach the controller through bindings.
            this.credentialSelector.Bind(GlobalStrings.Binding_Credential, this, CredentialSelectorConnectionController.CredentialsPropertyName);

            // These three modes are always hidden in this editor; the checks below add more
            // according to privacy.
            var excluded = new List<CredentialSourceMode>()
            {
                CredentialSourceMode.LinkedToConnectedRepository,
                CredentialSourceMode.Ask,
                CredentialSourceMode.Default
            };

            // The private vault is offered only when the entry is not private and the private
            // connection manager reports support.
            if (ConnectionModel.IsPrivate || !PrivateConnectionManager.IsSupported(null))
            {
                excluded.Add(CredentialSourceMode.PrivateVault);
            }

            // Within a private entry, or a private parent, repository credentials are offered only
            // if the data source settings allow them in a private vault.
            if (ConnectionModel.IsPrivate || (ConnectionModel.Connection.Parent != null && ConnectionModel.Connection.Parent.IsPrivate))
            {
                if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                {
                    excluded.Add(CredentialSourceMode.Repository);
                }
            }

            // Personal credentials are offered only when the connection itself is private.
            if (!ConnectionModel.Connection.IsPrivate)
            {
                excluded.Add(CredentialSourceMode.Personal);
            }

            this.credentialSelector.Credentials.SetExcludedCredentialsSourceModes(excluded);

            // Runs after the exclusions are set, so the selector already has its allowed modes
            // when the stored mode is applied.
            this.LoadCredentials(this.ConnectionModel.DataEntry);
        }

        /// <summary>
        /// If base validation fails, nothing is changed and the dialog stays open; both later paths
        /// return true.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // With no Web connection type on the entry, all web data is reset to defaults: strings
            // empty, extension enabled, a 30 second OTP step, six digits, SHA1 and an empty but
            // non-null autofill array. The selector's state is then dropped and not unloaded.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.Web) == null)
            {
                ConnectionModel.DataEntry.WebUserName = string.Empty;
                ConnectionModel.DataEntry.WebDomain = string.Empty;
                ConnectionModel.DataEntry.WebPassword = string.Empty;
                ConnectionModel.DataEntry.WebEnableWebBrowserExtension = true;
                ConnectionModel.DataEntry.CredentialConnectionID = string.Empty;
                ConnectionModel.DataEntry.WebPasswordHtmlElementName = string.Empty;
                ConnectionModel.DataEntry.WebOTPHtmlElementName = string.Empty;
                ConnectionModel.DataEntry.WebUsernameHtmlElementName = string.Empty;
                ConnectionModel.DataEntry.DataEntryConnection.WebBrowserApplication = WebBrowserApplication.Undefined;
                ConnectionModel.DataEntry.WebSubmitHtmlElementName = string.Empty;
                ConnectionModel.DataEntry.WebDomainHtmlElementName = string.Empty;
                ConnectionModel.DataEntry.WebFormIdHtmlElementName = string.Empty;
                ConnectionModel.DataEntry.WebOTPKey = string.Empty;
                ConnectionModel.DataEntry.WebOTPTimeStep = 30;
                ConnectionModel.DataEntry.DataEntryConnection.WebOTPCodeSize = OTPCodeSize.SixDigits;
                ConnectionModel.DataEntry.DataEntryConnection.WebOTPHashAlgorithm = OTPHashAlgorithm.SHA1;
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

                ConnectionModel.DataEntry.DataEntryConnection.CustomAutoFillHtmlItems = new WebCustomAutoFillHtmlItem[0];

                return true;
            }

            // Only a Web entry gets the selector's current mode and values stored back into the
            // model.
            this.UnloadCredentials(this.ConnectionModel.DataEntry);

            return true;
        }

        /// <summary>
        /// Ignores its arguments and recomputes from the model. It is true only when the extension
        /// is enabled and the compare type is NoValidation or Regex; for example, enabled with
        /// Regex gives true, and disabled gives false whatever the compare type.
        /// </summary>
        void OnRegexVisibleChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            regexVisible = this.ConnectionModel.DataEntry.WebEnableWebBrowserExtension && (this.ConnectionModel.Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.NoValidation || this.ConnectionModel.Connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.Regex);
        }

        /// <summary>
        /// Builds a list model in which data entry templates are the only category that loads;
        /// every other flag is false.
        /// </summary>
        ConnectionItemListViewModel CreateTemplatesList()
		{
			return new ConnectionItemListViewModel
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
				CanShowGeneral = false
			};
		}

		/// <summary>
		/// A null or empty CredentialConnectionID means the credentials are stored inline in the
		/// web fields; any other value is either a known marker string or, by default, a repository
		/// ID.
		/// </summary>
		void LoadCredentials(DataEntryConnectionModel dataEntry)
		{
			if (String.IsNullOrEmpty(dataEntry.CredentialConnectionID))
			{
				this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.FromConnection;
				this.credentialSelector.Credentials.Username = dataEntry.WebUserName;
				this.credentialSelector.Credentials.Domain = dataEntry.WebDomain;
				this.credentialSelector.Credentials.Password = dataEntry.WebPassword;
			}
			else
			{
				switch (dataEntry.CredentialConnectionID)
				{
					case GlobalStrings.Global_AskMeForCredentials:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Ask;
							break;
						}
					case GlobalStrings.Global_UseConnectionCredentials:
					// Both markers map to the same mode, and UnloadCredentials writes that mode
					// back as Global_UseConnectionCredentials.
					case GlobalStrings.Global_UseEquivalentConnectionCredentials:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.LinkedToEquivalentConnectedRepository;
							break;
						}
					case GlobalStrings.Global_UseLastConnectionCredentials:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.LinkedToLastUsedRepository;
							break;
						}
					case GlobalStrings.Global_UsePersonalCredentials:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Personal;
							// new Guid throws FormatException when PersonalConnectionID is empty
							// or not a valid GUID string.
							this.credentialSelector.Credentials.PersonalRepositoryID = new Guid(dataEntry.PersonalConnectionID);
							this.credentialSelector.Credentials.PersonalRepositoryDynamicValue = dataEntry.CredentialDynamicValue;
							this.credentialSelector.Credentials.PersonalRepositoryDynamicDescription = dataEntry.CredentialDynamicDescription;
							break;
						}
					case GlobalStrings.Global_UseParentCredentials:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Inherited;
							break;
						}
					case GlobalStrings.Global_PrivateVaultCredentials:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.PrivateVault;
							this.credentialSelector.Credentials.PrivateVaultSearchString = dataEntry.PrivateVaultSearchString;
							break;
						}
					// Any ID that matches no marker is parsed as a repository GUID; a malformed
					// value throws FormatException here.
					default:
						{
							this.credentialSelector.Credentials.CredentialSourceMode = CredentialSourceMode.Repository;
							this.credentialSelector.Credentials.RepositoryID = new Guid(dataEntry.CredentialConnectionID);
							this.credentialSelector.Credentials.RepositoryGroup = dataEntry.CredentialConnectionGroup;
							this.credentialSelector.Credentials.RepositoryDynamicValue = dataEntry.CredentialDynamicValue;
							this.credentialSelector.Credentials.RepositoryDynamicDescription = dataEntry.CredentialDynamicDescription;
							break;
						}
				}
			}
		}

		/// <summary>
		/// Every link field is cleared first so that values from an earlier mode do not remain;
		/// each case then sets only the fields its mode uses.
		/// </summary>
		void UnloadCredentials(DataEntryConnectionModel dataEntry)
		{
			dataEntry.CredentialConnectionID = string.Empty;
			dataEntry.CredentialConnectionGroup = string.Empty;
			dataEntry.PersonalConnectionID = string.Empty;
			dataEntry.CredentialDynamicValue = string.Empty;
			dataEntry.CredentialDynamicDescription = string.Empty;
			dataEntry.PrivateVaultSearchString = string.Empty;

			// Modes with no case, such as FromConnection, leave CredentialConnectionID empty, and
			// that selects inline storage below. For example, LinkedToConnectedRepository is
			// stored as Global_UseConnectionCredentials and is read back by LoadCredentials as
			// LinkedToEquivalentConnectedRepository.
			switch (this.credentialSelector.Credentials.CredentialSourceMode)
			{
				case CredentialSourceMode.Ask:
					{
						dataEntry.CredentialConnectionID = GlobalStrings.Global_AskMeForCredentials;
						break;
					}
				case CredentialSourceMode.LinkedToLastUsedRepository:
					{
						dataEntry.CredentialConnectionID = GlobalStrings.Global_UseLastConnectionCredentials;
						break;
					}
				case CredentialSourceMode.LinkedToConnectedRepository:
				case CredentialSourceMode.LinkedToEquivalentConnectedRepository:
					{
						dataEntry.CredentialConnectionID = GlobalStrings.Global_UseConnectionCredentials;
						break;
					}
				case CredentialSourceMode.Personal:
					{
						dataEntry.CredentialConnectionID = GlobalStrings.Global_UsePersonalCredentials;
						dataEntry.PersonalConnectionID = this.credentialSelector.Credentials.PersonalRepositoryID.ToString();
						dataEntry.CredentialDynamicValue = this.credentialSelector.Credentials.PersonalRepositoryDynamicValue;
						dataEntry.CredentialDynamicDescription = this.credentialSelector.Credentials.PersonalRepositoryDynamicDescription;
						break;
					}
				case CredentialSourceMode.Inherited:
					{
						dataEntry.CredentialConnectionID = GlobalStrings.Global_UseParentCredentials;
						break;
					}
				case CredentialSourceMode.PrivateVault:
					{
						dataEntry.CredentialConnectionID = GlobalStrings.Global_PrivateVaultCredentials;
						dataEntry.PrivateVaultSearchString = this.credentialSelector.Credentials.PrivateVaultSearchString;
						break;
					}
				case CredentialSourceMode.Repository:
					{
						// Guid.ToString uses the hyphenated format, which new Guid in
						// LoadCredentials parses back, so the repository ID survives a save and
						// reload.
						dataEntry.CredentialConnectionID = this.credentialSelector.Credentials.RepositoryID.ToString();
						dataEntry.CredentialConnectionGroup = this.credentialSelector.Credentials.RepositoryGroup;
						dataEntry.CredentialDynamicValue = this.credentialSelector.Credentials.RepositoryDynamicValue;
						dataEntry.CredentialDynamicDescription = this.credentialSelector.Credentials.RepositoryDynamicDescription;
						break;
					}
			}


			// Username, domain and password are kept only for inline credentials; any linked mode
			// clears them so stored values are not left next to a link.
			if (string.IsNullOrEmpty(dataEntry.CredentialConnectionID))
			{
				dataEntry.WebUserName = this.credentialSelector.Credentials.Username;
				dataEntry.WebDomain = this.credentialSelector.Credentials.Domain;
				dataEntry.WebPassword = this.credentialSelector.Credentials.Password;
			}
			else
			{
				dataEntry.WebUserName = string.Empty;
				dataEntry.WebDomain = string.Empty;
				dataEntry.WebPassword = string.Empty;
			}
		}

		[Action("butAdvancedSettingsClick:")]
        private void OnButAdvancedSettingsClick(NSObject sender)
        {            
            // The sheet opens with the current browser, element names and custom autofill items;
            // on OK all of them are copied back, including a replaced items array, and any other
            // result leaves the model as it was.
            AdvancedSettingsViewController settingsViewController = new AdvancedSettingsViewController(ConnectionModel.DataEntry.DataEntryConnection.CustomAutoFillHtmlItems)
            {
                WebBrowser = ConnectionModel.DataEntry.DataEntryConnection.WebBrowserApplication,
                FormID = ConnectionModel.DataEntry.WebFormIdHtmlElementName,
                UserName = ConnectionModel.DataEntry.WebUsernameHtmlElementName,
                Domain = ConnectionModel.DataEntry.WebDomainHtmlElementName,
                Password = ConnectionModel.DataEntry.WebPasswordHtmlElementName,
                OneTimePassword = ConnectionModel.DataEntry.WebOTPHtmlElementName,
                Submit = ConnectionModel.DataEntry.WebSubmitHtmlElementName
            };

            if (DialogHelper.RunSheetForController(settingsViewController) == System.Windows.Forms.DialogResult.OK)
            {

                ConnectionModel.DataEntry.DataEntryConnection.WebBrowserApplication = settingsViewController.WebBrowser;
                ConnectionModel.DataEntry.WebFormIdHtmlElementName = settingsViewController.FormID;
                ConnectionModel.DataEntry.WebUsernameHtmlElementName = settingsViewController.UserName;
                ConnectionModel.DataEntry.WebDomainHtmlElementName = settingsViewController.Domain;
                ConnectionModel.DataEntry.WebPasswordHtmlElementName = settingsViewController.Password;
                ConnectionModel.DataEntry.WebOTPHtmlElementName = settingsViewController.OneTimePassword;
                ConnectionModel.DataEntry.WebSubmitHtmlElementName = settingsViewController.Submit;
                ConnectionModel.DataEntry.DataEntryConnection.CustomAutoFillHtmlItems = settingsViewController.CustomControlItems;
            }
        }

        [Action("butEquivalentUrlsClick:")]
        private void OnButEquivalentUrlsClick(NSObject sender)
        {
            // The editor receives the current URL items and the extension flag and is read-only
            // unless this page is editable; the list is replaced only on OK.
            var editor = new EquivalentUrlsViewController(ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems, ConnectionModel.DataEntry.WebEnableWebBrowserExtension)
            {
                Editable = this.IsEditable
            };

            if (DialogHelper.RunSheetForController(editor) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems = editor.Items;
            }
        }

        [Action("butNavigateClick:")]
        private void OnButNavigateClick(NSObject sender)
		{
			// Opens the entry's URL in a browser through the kernel's web browser service.
			var result = Kernel.WebBrowserService.OpenBrowser(this.ConnectionModel.DataEntry.Url);
        }

        [Action("butOTPSettings:")]
        void OnButOTPSettings(NSObject sender)
        {
            // Credential selection is turned off in this form; the key, the time step, the code
            // size and the hash algorithm go back to the model only on OK.
            var form = new OTPSettingsViewController();
            form.OTPKey = this.ConnectionModel.DataEntry.WebOTPKey;
            form.OTPTimeStep = this.ConnectionModel.DataEntry.WebOTPTimeStep;
            form.OTPCodeSize = this.ConnectionModel.DataEntry.DataEntryConnection.WebOTPCodeSize;
            form.OTPHashAlgorithm = this.ConnectionModel.DataEntry.DataEntryConnection.WebOTPHashAlgorithm;
            form.AllowSelectCredential = false;

            if (DialogHelper.RunSheetForController(form) == System.Windows.Forms.DialogResult.OK)
            {
                this.ConnectionModel.DataEntry.WebOTPKey = form.OTPKey;
                this.ConnectionModel.DataEntry.WebOTPTimeStep = form.OTPTimeStep;
                this.ConnectionModel.DataEntry.DataEntryConnection.WebOTPCodeSize = form.OTPCodeSize;
                this.ConnectionModel.DataEntry.DataEntryConnection.WebOTPHashAlgorithm = form.OTPHashAlgorithm;
            }
        }

        [Action("butSecurityQuestionsClick:")]
        void OnButSecurityQuestions(NSObject sender)
        {
            // This dialog receives the whole connection model, not copies of fields, and the using
            // block disposes the controller once the modal dialog returns.
            using (var editDataEntrySecurityQuestionsViewController = new Client.EditDataEntrySecurityQuestionsViewController(this.ConnectionModel))
            {
                var res = editDataEntrySecurityQuestionsViewController.ShowDialog(null);
            }
        }

        /// <summary>
        /// Both outlets are disposed and set to null; the null checks make a second call do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (imageHeader != null)
            {
                imageHeader.Dispose();
                imageHeader = null;
            }

            if (credentialSelector != null)
            {
                credentialSelector.Dispose();
                credentialSelector = null;
            }
        }
    #endregion
}
}
