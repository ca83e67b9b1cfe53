/*
 * Edits a connection's credential settings for a password server, keeping the chosen password list
 * and password on ConnectionModel.Credentials in step with that server. AwakeFromNib shows the
 * stored list image, sets the initial control states, subscribes to changes of the API mode, the
 * prompt flag and the password list, and binds the password view to the model. Release removes
 * those same three observers. Observed changes and button actions go through SetPassowrdListImage
 * and SetPassowrd, which write the credential fields and then call SetControlStates to refresh the
 * exported flags the view binds to. SetControlStates reuses a cached API key type while the URL,
 * key and port stay the same.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordstateCredentialSettingsViewController")]
    [Client.EditorForTypeDescriptor(typeof(PasswordstateCredentialResolverConnectionTypeDescriptor))]
    public class PasswordstateCredentialSettingsViewController : BaseSettingsViewController
    {
		/// <summary>
		/// Each exported property wraps its assignment in WillChangeValue/DidChangeValue with the
		/// same key as its Export name, so view bindings on that key are refreshed; the key strings
		/// must stay identical.
		/// </summary>
		[Export("canBrowsePassword")]
		public bool CanBrowsePassword
		{
			get => canBrowsePassword;
			set
			{
				WillChangeValue("canBrowsePassword");
				canBrowsePassword = value;
				DidChangeValue("canBrowsePassword");
			}
		}

		[Export("canBrowsePasswordList")]
		public bool CanBrowsePasswordList
		{
			get => canBrowsePasswordList;
			set
			{
				WillChangeValue("canBrowsePasswordList");
				canBrowsePasswordList = value;
				DidChangeValue("canBrowsePasswordList");
			}
		}

		[Export("hasPasswordstateWebUrl")]
		public bool HasPasswordstateWebUrl
		{
			get => hasPasswordstateWebUrl;
			set
			{
				WillChangeValue("hasPasswordstateWebUrl");
				hasPasswordstateWebUrl = value;
				DidChangeValue("hasPasswordstateWebUrl");
			}
		}

		[Export("isPasswordListKey")]
		public bool IsPasswordListKey
		{
			get => isPasswordListKey;
			set
			{
				WillChangeValue("isPasswordListKey");
				isPasswordListKey = value;
				DidChangeValue("isPasswordListKey");
			}
		}

		/// <summary>
		/// Image of the selected password list shown in the view; null when no list is selected.
		/// </summary>
		[Export("passwordListImage")]
		public NSImage PasswordListImage
		{
			get => passwordListImage;
			set
			{
				WillChangeValue("passwordListImage");
				passwordListImage = value;
				DidChangeValue("passwordListImage");
			}
		}

        bool canBrowsePassword;
        bool canBrowsePasswordList;
        bool hasPasswordstateWebUrl;
        bool isPasswordListKey;
        /// <summary>
        /// Connection settings the cached key type was last computed for; compared field by field
        /// in IsCurrentStateKeyAPasswordList.
        /// </summary>
        CredentialsConnection lastCheckedCredential;
        NSImage passwordListImage;

        /// <summary>
        /// Cached result of the last key type check; it starts true, the same value used when the
        /// check throws.
        /// </summary>
        bool lastIsPasswordListStatus = true;

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSTabView tabView { get; set; }

        #region Constructors

        // Called when created from unmanaged code
        public PasswordstateCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PasswordstateCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "PasswordstateCredentialControlView" nib from the main bundle for the given
        /// descriptor.
        /// </summary>
        public PasswordstateCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "PasswordstateCredentialControlView", NSBundle.MainBundle)
        {
        }

        // Shortcut for accessing the view
        public new PasswordstateCredentialSettingsView View => (PasswordstateCredentialSettingsView)base.View;

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // A list ID of -1 means no list is selected, so no image is shown.
            if (ConnectionModel.Credentials.PasswordstatePasswordListID == -1)
                PasswordListImage = null;
            else
                PasswordListImage = (NSImage)RDMPasswordList.ConvertImage(ConnectionModel.Credentials.PasswordstatePasswordListCustomImage);

            SetControlStates();

            // Each observer added here must be removed with the same key path in Release.
            ConnectionModel.Credentials.AddObserver(this, "PasswordstateApiMode", NSKeyValueObservingOptions.New, IntPtr.Zero);

			ConnectionModel.Credentials.AddObserver(this, "PromptForCredential", NSKeyValueObservingOptions.New, IntPtr.Zero);
			ConnectionModel.Credentials.AddObserver(this, "PasswordstatePasswordList", NSKeyValueObservingOptions.New, IntPtr.Zero);

			// The password is bound to ConnectionModel itself, while the other bindings target
			// ConnectionModel.Credentials.
			pvPassword.Bind("Password".ToNSString(), ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);
			// Through the negating transformer, the password view is hidden and disabled while
			// PromptForCredential is true.
			pvPassword.Bind("hidden", ConnectionModel.Credentials, "PromptForCredential", new NSObjectExtensions.BindingOptions { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });
			pvPassword.Bind("enabled", ConnectionModel.Credentials, "PromptForCredential", new NSObjectExtensions.BindingOptions { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });
			// The field's tooltip follows the selected password's name and updates as that name
			// changes.
			pvPassword.TextField.Bind("toolTip", ConnectionModel.Credentials, "PasswordstatePasswordName", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

		}

        /// <summary>
        /// Changes to the list or API mode on the credentials only recompute control states. A
        /// PromptForCredential change rechecks the stored selection against the server. Any other
        /// notification is passed to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (keyPath == "PasswordstatePasswordList")
			{
                if (ofObject == ConnectionModel.Credentials)
                {
                    SetControlStates();
                    return;
                }
			}

			if (keyPath == "PasswordstateApiMode")
			{
				if (ofObject == ConnectionModel.Credentials)
				{
					SetControlStates();
					return;
				}
			}


			if (keyPath == "PromptForCredential" && ofObject == ConnectionModel.Credentials)
			{
				try
				{
					var reader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);
					var apiKeyType = reader.GetRDMAPIKeyType();

                    // A key that is neither a system key nor a list key clears the list, its image
                    // and the password.
                    if (!apiKeyType.IsSystemApiKey && !apiKeyType.IsPasswordListKey)
                    {
						SetPassowrdListImage(null);
                        return;
					}

					var passwordlists = reader.GetPasswordLists();


                    // A non-system key that exposes exactly one list selects that list when its ID
                    // differs from the stored one. For example, stored list 5 and a single
                    // returned list 8 select list 8 and leave password ID -1.
                    if (!reader.IsSystemApiKey())
                    {
						if (passwordlists.Count() == 1)
						{
							var passwordList = passwordlists.FirstOrDefault();
                            if (passwordList != null)
                            {
								if (passwordList.PasswordListID != ConnectionModel.Credentials.PasswordstatePasswordListID)
								{
									SetPassowrdListImage(passwordlists.FirstOrDefault());
									SetPassowrd(null);
									return;
								}
							}
                        }
                    }


                    // When the stored list is still returned, the stored password ID must appear
                    // among GetPasswords or the password is cleared. When the list is not
                    // returned, both list and password are cleared.
                    if (passwordlists.Any(x => x.PasswordListID == ConnectionModel.Credentials.PasswordstatePasswordListID))
                    {
						var passwords = reader.GetPasswords();
						if (!passwords.Any(x => x.PasswordID == ConnectionModel.Credentials.PasswordstatePasswordID))
						{
							SetPassowrd(null);
							return;
						}
					}
                    else
                    {
						SetPassowrdListImage(null);
						return;
					}
                }
                catch (Exception ex)
				{
					// Server errors are shown as a message instead of propagating. The finally
					// block recomputes the states on every path, including the early returns
					// above.
					Kernel.UIService.ShowErrorMessage(ex.Message, false);
				}
                finally
				{
					SetControlStates();
				}
				// Returning here keeps the base class from also handling this key path.
				return;

			}

			base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
			return true;
        }

        /// <summary>
        /// Browsing lists needs a URL, an API key and a key not tied to a list. Browsing passwords
        /// needs a URL, a key and a list name. For example, with URL and key set and a list-bound
        /// key, list browsing is off and password browsing depends only on the list name.
        /// </summary>
        public void SetControlStates()
        {
			IsPasswordListKey = IsCurrentStateKeyAPasswordList();

			HasPasswordstateWebUrl = !string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateWebUrl);
			CanBrowsePasswordList = HasPasswordstateWebUrl &&
				                    !string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateAPIKey) &&
				                    !IsPasswordListKey;
			CanBrowsePassword = HasPasswordstateWebUrl &&
								!string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateAPIKey) &&
								!string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstatePasswordListName);

			// ApiKey mode shows the first tab; every other mode shows the second.
			if (ConnectionModel.Credentials.PasswordstateApiMode.Value == PasswordstateApiMode.ApiKey)
			{
                tabView.Select(tabView.Item(0));
			}
            else
            {
				tabView.Select(tabView.Item(1));
			}
		}

        /// <summary>
        /// Observers are removed only when the base release succeeds; on false they stay
        /// registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

			ConnectionModel.Credentials.RemoveObserver(this, "PasswordstateApiMode", IntPtr.Zero);
			ConnectionModel.Credentials.RemoveObserver(this, "PromptForCredential", IntPtr.Zero);
			ConnectionModel.Credentials.RemoveObserver(this, "PasswordstatePasswordList", IntPtr.Zero);

			return true;
        }

		#region Events

		/// <summary>
		/// Joins the web URL and port with a colon, so "srv" and port 9119 give "srv:9119". Any
		/// exception yields an empty string, which makes callers skip opening a browser.
		/// </summary>
		private string GetWebUrl()
		{
            try
            {
				var url = string.Format("{0}:{1}", ConnectionModel.Credentials.PasswordstateWebUrl, ConnectionModel.Credentials.PasswordstatePort);
				var isValid = Uri.TryCreate(url, UriKind.Absolute, out _);

                return url;
			}
            catch (Exception)
            {
				return string.Empty;
			}
        }

		#endregion Events

		/// <summary>
		/// Always clears the stored password ID and name first. A null value leaves them cleared
		/// without refreshing states. A password with ID -1 also leaves them cleared but does
		/// refresh.
		/// </summary>
		void SetPassowrd(RDMPassword value)
		{
			ConnectionModel.Credentials.PasswordstatePasswordID = -1;
			ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;

			if (value == null)
			{
				return;
			}

			if (value.PasswordID != -1)
			{
				ConnectionModel.Credentials.PasswordstatePasswordID = value.PasswordID;
				ConnectionModel.Credentials.PasswordstatePasswordName = value.ToString();
			}
			SetControlStates();
		}

		/// <summary>
		/// Null clears the list, its image and the password. Otherwise the password is cleared when
		/// the list ID changes or is -1. For example, stored list 3 and chosen list 3 keep the
		/// password, while chosen list 4 clears it. The list fields are then reset and refilled
		/// only for a real ID.
		/// </summary>
		void SetPassowrdListImage(RDMPasswordList value)
		{
			if (value == null)
			{
				ConnectionModel.Credentials.PasswordstatePasswordListID = -1;
				ConnectionModel.Credentials.PasswordstatePasswordListName = string.Empty;
				ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = null;

				PasswordListImage = null;

				ConnectionModel.Credentials.PasswordstatePasswordID = -1;
				ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
				return;
			}

            if (ConnectionModel.Credentials.PasswordstatePasswordListID != value.PasswordListID || value.PasswordListID == -1)
            {
				ConnectionModel.Credentials.PasswordstatePasswordID = -1;
				ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
			}


			ConnectionModel.Credentials.PasswordstatePasswordListID = -1;
			ConnectionModel.Credentials.PasswordstatePasswordListName = string.Empty;
			ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = null;

			PasswordListImage = null;

			if (value.PasswordListID != -1)
			{
				ConnectionModel.Credentials.PasswordstatePasswordListID = value.PasswordListID;
				ConnectionModel.Credentials.PasswordstatePasswordListName = value.ToString();
				ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = value.CustomImage;
				PasswordListImage = (NSImage)value.Image;
			}

			SetControlStates();
		}

		/// <summary>
		/// Runs the local checks before contacting the server. On failure the reader's LastError is
		/// shown only if it is set, so a failure can also return false silently.
		/// </summary>
		bool ValidateForm(bool showMessage = true)
		{
			if (!PasswordstateRequestConsistence())
			{
				return false;
			}

			var reader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);
			if (reader.Validate())
			{
				if (showMessage)
				{
					Kernel.UIService.ShowMessage(MsgResources.ValidationSuccessful);
				}

				return true;
			}
			else
			{
                if (reader.LastError != null)
                {
					Kernel.UIService.ShowErrorMessage(reader.LastError.Message, false);
				}
            }
			return false;

		}

		/// <summary>
		/// The URL is always required. An empty API key fails only in ApiKey mode; other modes pass
		/// without one.
		/// </summary>
		private bool PasswordstateRequestConsistence()
        {
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateWebUrl))
            {
				Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
				return false;
            }

			if (string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateAPIKey))
			{
                if (ConnectionModel.Credentials.PasswordstateApiMode.Value == PasswordstateApiMode.ApiKey)
                {
					var result = Kernel.UIService.ShowErrorMessage(MsgResources.PasswordstateApiKeyIsRequired, false);
					return false;
				}
			}
			return true;
		}

		#region Password
		bool IsCurrentStateKeyAPasswordList()
        {
			try
			{
				// Reuses the cached answer while key, URL and port match the connection last
				// checked.
				if(lastCheckedCredential != null && 
				   lastCheckedCredential.PasswordstateAPIKey == ConnectionModel.Credentials.CredentialsConnection.PasswordstateAPIKey && 
				   lastCheckedCredential.PasswordstateWebUrl == ConnectionModel.Credentials.CredentialsConnection.PasswordstateWebUrl &&
				   lastCheckedCredential.PasswordstatePort == ConnectionModel.Credentials.CredentialsConnection.PasswordstatePort)
				{
					return lastIsPasswordListStatus;
				}
				// The reference connection is stored before the server call. If that call throws,
				// the same settings keep returning the cached true without retrying.
				lastCheckedCredential = ConnectionModel.Credentials.CredentialsConnection.Clone();
				var apiKeyType = new PasswordstateReader(lastCheckedCredential).GetRDMAPIKeyType();
				lastIsPasswordListStatus = apiKeyType.IsPasswordListKey; 
				return lastIsPasswordListStatus;
			}
			catch
			{
				// On failure the key counts as list-bound, which disables list browsing and the
				// clear-list button.
				lastIsPasswordListStatus = true;
				return true;
			}
		}
        #endregion

        #region Actions

        /// <summary>
        /// Opens the server's API key help page under the web URL; does nothing when the URL is
        /// empty.
        /// </summary>
        [Action("butApiKeyHelpClick:")]
        void butApiKeyHelpClick(NSObject sender)
        {
            var url = GetWebUrl();

            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            url = string.Format("{0}/help/admin/api/api_keys.htm", url);

            Kernel.WebBrowserService.OpenBrowser(url);
        }

        /// <summary>
        /// Runs the list picker as a sheet after the local checks. On OK the chosen list goes
        /// through SetPassowrdListImage, which clears the password when the list changes. The using
        /// block disposes the picker.
        /// </summary>
        [Action("butBrowsePasswordListsClick:")]
        void butBrowsePasswordListsClick(NSObject sender)
        {
            if (!PasswordstateRequestConsistence())
            {
                return;
            }

            using (var ctrl = new SelectPasswordstatePasswordListEntryViewController(ConnectionModel.Credentials.CredentialsConnection))
            {
                if (DialogHelper.RunSheetForController(ctrl) == DialogResult.OK)
                {
                    var result = ctrl.CurrentPasswordList;
                    SetPassowrdListImage(result);
                }
            }
        }

        /// <summary>
        /// Same flow as the list picker, applying the chosen password through SetPassowrd.
        /// </summary>
        [Action("butBrowsePasswordsClick:")]
        void butBrowsePasswordsClick(NSObject sender)
        {
            if (!PasswordstateRequestConsistence())
            {
                return;
            }

            using (var ctrl = new SelectPasswordstatePasswordEntryViewController(ConnectionModel.Credentials.CredentialsConnection))
            {
                if (DialogHelper.RunSheetForController(ctrl) == DialogResult.OK)
                {
                    var result = ctrl.CurrentPassword;
                    SetPassowrd(result);
                }
            }
        }

        [Action("butClearPasswordClick:")]
        void butClearPasswordClick(NSObject sender)
        {
            // Clearing is ignored while the user is prompted for credentials.
            if(ConnectionModel.Credentials.PromptForCredential)
            {
                return;
            }

			ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
			ConnectionModel.Credentials.PasswordstatePasswordID = -1;

			SetControlStates();
        }

        [Action("butClearPasswordListClick:")]
        void butClearPasswordListClick(NSObject sender)
        {
            // A list-bound key keeps its list, so clearing is refused then and while prompting.
            // Otherwise both the list and the password are cleared.
            if (IsPasswordListKey || ConnectionModel.Credentials.PromptForCredential)
            {
                return;
            }

			ConnectionModel.Credentials.PasswordstatePasswordListName = string.Empty;
			ConnectionModel.Credentials.PasswordstatePasswordListID = -1;
			ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = null;
			PasswordListImage = null;
           
			ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
			ConnectionModel.Credentials.PasswordstatePasswordID = -1;

			SetControlStates();
        }

        [Action("butOpenWebsiteClick:")]
        void butOpenWebsiteClick(NSObject sender)
        {
            var url = GetWebUrl();

            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            var result = Kernel.WebBrowserService.OpenBrowser(url);
        }

        /// <summary>
        /// Refetches the stored list by ID and applies the result. A null result clears the
        /// selection.
        /// </summary>
        [Action("butRefreshPasswordListsClick:")]
        void butRefreshPasswordListsClick(NSObject sender)
        {
            if (!PasswordstateRequestConsistence())
            {
                return;
            }

            var reader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);
            SetPassowrdListImage(reader.GetPasswordList(ConnectionModel.Credentials.PasswordstatePasswordListID));
        }

        /// <summary>
        /// Refetches the stored password by ID and applies it through SetPassowrd.
        /// </summary>
        [Action("butRefreshPasswordsClick:")]
        void butRefreshPasswordsClick(NSObject sender)
        {
            if (!PasswordstateRequestConsistence())
            {
                return;
            }

            var reader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);
            SetPassowrd(reader.GetPassword(ConnectionModel.Credentials.PasswordstatePasswordID));
        }
        
        [Action("butValidateClick:")]
        void butValidateClick(NSObject sender)
        {
            // Validates with the success message shown.
            var result = ValidateForm(true);
        }

        #endregion

        /// <summary>
        /// Disposes each designer outlet that is set and nulls it, so a repeated call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (tabView != null)
			{
				tabView.Dispose();
				tabView = null;
			}
		}
    }
}
