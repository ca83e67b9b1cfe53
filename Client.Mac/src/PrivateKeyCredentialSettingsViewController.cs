/*
 * Edits the private-key part of a connection's credentials in a settings sheet. LoadView binds the
 * passphrase view to the credentials and to five exported flags, registers two key-value observers
 * on the credentials, and sets the flags from the current key type. ObserveValue then recomputes
 * those flags or clears the passphrase as the credentials change, and Release removes the same two
 * observers. Button actions load key text from a file or the clipboard, store a key file path, or
 * write the key text out. OnBeforeOKClick checks the field required by the key type and blanks
 * other fields before the base check runs.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PrivateKeyCredentialSettingsViewController")]
	[EditorForTypeDescriptor(typeof(PrivateKeyCredentialResolverConnectionTypeDescriptor))]
	public class PrivateKeyCredentialSettingsViewController : BaseSettingsViewController
    {
        #region Outlets

        [Outlet]
        private RDMPasswordView pvPassphrase { get; set; }

        [Outlet]
        private NSScrollView svMessage { get; set; }

        [Outlet]
        private NSScrollView svPrivateKeyData { get; set; }

        [Outlet]
        private RDMTextView tvMessage { get; set; }

        [Outlet]
        private RDMTextView tvPrivateKeyData { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Casts the base view, so a nib whose root view is of another class throws
        /// InvalidCastException here.
        /// </summary>
        public PrivateKeyCredentialSettingsView View
        {
            get { return (PrivateKeyCredentialSettingsView)base.View; }
        }

        #region Connection properties

        private CredentialResolverConnectionType credentialType
        {
            get { return ConnectionModel.Credentials.CredentialType; }
        }

        #endregion

        #region NSBinding

        /// <summary>
        /// Each flag below wraps its setter in WillChangeValue and DidChangeValue so observers
        /// bound to the exported name, such as the passphrase view's alpha and enabled bindings,
        /// see every change.
        /// </summary>
        [Export("dataEnabled")]
        private bool dataEnabled
        {
            get { return _dataEnabled; }
            set
            {
                this.WillChangeValue(nameof(dataEnabled));
                _dataEnabled = value;
                this.DidChangeValue(nameof(dataEnabled));
            }
        }
        bool _dataEnabled = false;

        [Export("fileEnabled")]
        private bool fileEnabled
        {
            get { return _fileEnabled; }
            set
            {
                this.WillChangeValue(nameof(fileEnabled));
                _fileEnabled = value;
                this.DidChangeValue(nameof(fileEnabled));
            }
        }
        bool _fileEnabled = false;

        [Export("myDefaultEnabled")]
        private bool myDefaultEnabled
        {
            get { return _myDefaultEnabled; }
            set
            {
                this.WillChangeValue(nameof(myDefaultEnabled));
                _myDefaultEnabled = value;
                this.DidChangeValue(nameof(myDefaultEnabled));
            }
        }
        bool _myDefaultEnabled = false;


        [Export("overrideUsernameEnabled")]
        private bool overrideUsernameEnabled
        {
            get { return _overrideUsernameEnabled; }
            set
            {
                this.WillChangeValue(nameof(overrideUsernameEnabled));
                _overrideUsernameEnabled = value;
                this.DidChangeValue(nameof(overrideUsernameEnabled));
            }
        }
        bool _overrideUsernameEnabled = false;


        [Export("passphraseEnabled")]
        private bool passphraseEnabled
        {
            get { return _passphraseEnabled; }
            set
            {
                this.WillChangeValue(nameof(passphraseEnabled));
                _passphraseEnabled = value;
                this.DidChangeValue(nameof(passphraseEnabled));
            }
        }
        bool _passphraseEnabled = false;

        #endregion

        #endregion

        #region Constructors

        public PrivateKeyCredentialSettingsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public PrivateKeyCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// Loads the PrivateKeyCredentialSettingsView nib from the main bundle; the other two
        /// constructors serve native creation and nib decoding.
        /// </summary>
        public PrivateKeyCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nibName: "PrivateKeyCredentialSettingsView", bundle: NSBundle.MainBundle)
        {
            
        }

        #endregion

        #region Methods NSView

        public override void LoadView()
        {
            base.LoadView();

            // True when no key data is stored, in which case the key data scroll view is shown and
            // the message view hidden; otherwise the message view takes its place and shows the
            // previously-saved text.
            var hasPrivateKey = string.IsNullOrWhiteSpace(ConnectionModel.Credentials.PrivateKeyData); 

            svPrivateKeyData.Hidden = !hasPrivateKey;
			svMessage.Hidden = hasPrivateKey;

            if (!hasPrivateKey)
            {
				tvMessage.Value = MsgResources.PrivateKeyPreviouslySaved;
			}

			// The key text view stays read-only; its content changes only through the clear, paste
			// and browse buttons, which unlock it at most for the paste itself.
			tvPrivateKeyData.Editable = false;

			// Both passphrase buttons appear only when the sheet is editable and settings are
			// enabled.
			pvPassphrase.ShowOptionButton = IsEditable && EnableSettings;
			pvPassphrase.ShowToggleButton = IsEditable && EnableSettings;



			pvPassphrase.TextField.Bind(AppkitConstants.NSValue, ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.PrivateKeyPassPhrase), ObjectHelper.NSDictionaryEmpty);
            // Alpha follows passphraseEnabled, so a key type without a passphrase leaves the view
            // faded rather than removed.
            pvPassphrase.Bind(AppkitConstants.NSAlphaValue, this, nameof(passphraseEnabled), ObjectHelper.NSDictionaryEmpty);
            // The passphrase view is hidden whenever the prompt option is on, so the stored
            // passphrase is not shown while a prompt is requested.
            pvPassphrase.Bind(AppkitConstants.NSHidden, ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase), ObjectHelper.NSDictionaryEmpty);
            
            pvPassphrase.Bind(AppkitConstants.NSEnabled, this, nameof(myDefaultEnabled), ObjectHelper.NSDictionaryEmpty);
            pvPassphrase.Bind(AppkitConstants.NSEnabled, this, nameof(overrideUsernameEnabled), ObjectHelper.NSDictionaryEmpty);

			pvPassphrase.Bind(AppkitConstants.NSValue, ConnectionModel, nameof(ConnectionModel), ObjectHelper.NSDictionaryEmpty);

            // A stored passphrase switches the prompt option off, which keeps the passphrase view
            // visible through the hidden binding; this runs before the observers are added, so
            // ObserveValue does not react to it.
            if (!String.IsNullOrEmpty(ConnectionModel.Credentials.PrivateKeyPassPhrase))
            {
                ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase = false;
            }

            #region observer

			ConnectionModel.Credentials.AddObserver(this, new NSString(AppkitConstants.NSValue), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, new NSString(nameof(ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase)), NSKeyValueObservingOptions.New, IntPtr.Zero);

			#endregion

			// Sets the five flags once from the current key type; later changes arrive through
			// ObserveValue.
			PrivateKeyTypeChange();
		}

		/// <summary>
		/// Handles only changes reported by the credentials object and returns after handling them;
		/// any other key path or object goes to the base class.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
            if (keyPath == AppkitConstants.NSValue)
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    PrivateKeyTypeChange();
                    return;
				}
			}

			if (keyPath == nameof(ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase))
			{
				if (ofObject == ConnectionModel.Credentials)
				{
					// Turning the prompt option on wipes the stored passphrase, so a prompted key
					// never keeps a saved passphrase; turning it off leaves the passphrase as it
					// is.
					if (ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase)
					{
						ConnectionModel.Credentials.PrivateKeyPassPhrase = string.Empty;
					}

					return;
				}
			}


			base.ObserveValue(keyPath, ofObject, change, context);
		}

		/// <summary>
		/// Returns true at once for credential types other than PrivateKey; otherwise returns false
		/// after an error message when the field the key type needs is blank, and only then defers
		/// to the base check.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (credentialType != CredentialResolverConnectionType.PrivateKey)
			{
				return true;
            }

			if (ConnectionModel.Connection.Credentials.PrivateKeyType == PrivateKeyType.File)
			{
                if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.PrivateKeyData))
				{
					var r = UIService.ShowErrorMessage(MsgResources.PrivateKeyDataIsRequired);
					return false;
				}
			}

			if (ConnectionModel.Connection.Credentials.PrivateKeyType == PrivateKeyType.FileName)
			{
				if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.PrivateKeyFileName))
				{
					var r = UIService.ShowErrorMessage(MsgResources.PrivateKeyFilenameIsRequired);
					return false;
				}
			}

			// Any type other than File drops the stored key data, and any type other than FileName
			// drops the file name, so at most one of the two survives.
			if (ConnectionModel.Connection.Credentials.PrivateKeyType != PrivateKeyType.File)
			{
                ConnectionModel.Credentials.PrivateKeyData = string.Empty;
			}

			if (ConnectionModel.Connection.Credentials.PrivateKeyType != PrivateKeyType.FileName)
			{
				ConnectionModel.Credentials.PrivateKeyFileName = string.Empty;
			}

			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// Disposes each outlet and sets it to null; the null checks let a second call pass without
		/// error.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvPassphrase != null)
			{
				pvPassphrase.Dispose();
				pvPassphrase = null;
			}

			if (svMessage != null)
			{
			    svMessage.Dispose();
			    svMessage = null;
			}

			if (svPrivateKeyData != null)
			{
			    svPrivateKeyData.Dispose();
			    svPrivateKeyData = null;
			}

			if (tvMessage != null)
			{
			    tvMessage.Dispose();
			    tvMessage = null;
			}

			if (tvPrivateKeyData != null)
			{
			    tvPrivateKeyData.Dispose();
			    tvPrivateKeyData = null;
			}
		}

        #endregion

        #region Internal

		/// <summary>
		/// Removes the observers only when the base release succeeds, matching the two AddObserver
		/// calls in LoadView one for one.
		/// </summary>
		public override bool Release()
		{
            if (!base.Release())
            {
                return false;
            }

			ConnectionModel.Credentials.RemoveObserver(this, new NSString(AppkitConstants.NSValue), IntPtr.Zero);
			ConnectionModel.Credentials.RemoveObserver(this, new NSString(nameof(ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase)), IntPtr.Zero);

            return true;
		}

		/// <summary>
		/// Maps the key type to the five binding flags: FileName and Data enable passphrase and
		/// username override along with their own input, MyDefault enables only its own flag, None
		/// clears all. A type with no case leaves the flags unchanged.
		/// </summary>
		private void PrivateKeyTypeChange()
		{
			switch (ConnectionModel.Connection.Credentials.PrivateKeyType)
			{
				case PrivateKeyType.None:
					dataEnabled = false;
					fileEnabled = false;
					overrideUsernameEnabled = false;
					passphraseEnabled = false;
					myDefaultEnabled = false;
					break;

				case PrivateKeyType.FileName:
					dataEnabled = false;
					fileEnabled = true;
					overrideUsernameEnabled = true;
					passphraseEnabled = true;
					myDefaultEnabled = false;
					break;

				case PrivateKeyType.Data:
					dataEnabled = true;
					fileEnabled = false;
					overrideUsernameEnabled = true;
					passphraseEnabled = true;
					myDefaultEnabled = false;
					break;

				case PrivateKeyType.MyDefault:
					dataEnabled = false;
					fileEnabled = false;
					overrideUsernameEnabled = false;
					passphraseEnabled = false;
					myDefaultEnabled = true;
					break;
			}
		}

		#endregion

		#region UI

		[Action("butClearClick:")]
		private void butClearClick(Foundation.NSObject sender)
		{
			// If the saved-key message is showing, the key data view is brought back in its place
			// before the data is cleared.
			if (svPrivateKeyData.Hidden)
			{
				svPrivateKeyData.Hidden = false;
				svMessage.Hidden = true;
            }

			ConnectionModel.Credentials.PrivateKeyData = string.Empty;
			tvPrivateKeyData.Editable = false;
		}

		[Action("butDataBrowseClick:")]
		private void butDataBrowseClick(Foundation.NSObject sender)
		{
			// The panel accepts single files only, no directories.
			var panel = new NSOpenPanel
			{
				CanChooseFiles = true,
				CanChooseDirectories = false,
				ReleasedWhenClosed = true
			};

			// The callback runs when the sheet closes; 1 is the OK response, so cancelling leaves
			// the credentials untouched.
			panel.BeginSheet(View.Window, r =>
			{
				if (r == 1)
				{
					if (svPrivateKeyData.Hidden)
					{
						svPrivateKeyData.Hidden = false;
						svMessage.Hidden = true;
					}

                    // The whole file is read as text into PrivateKeyData, replacing any previous
                    // key data.
                    using (var sr = new StreamReader(panel.Url.Path))
                    {
						ConnectionModel.Credentials.PrivateKeyData = sr.ReadToEnd();
                        sr.Close();
                    }

					tvPrivateKeyData.Editable = false;
                }
            });
        }

		[Action("butEditPersonalPrivateKeyClick:")]
		private void butEditPersonalPrivateKeyClick(Foundation.NSObject sender)
		{
			// Opens the personal private key editor for the current UI engine instead of changing
			// this connection.
			ActionService.EditMyPersonalPrivateKey(Managers.EngineCurrencyManager.CurrentUIEngine);
		}

		[Action("butFileNameBrowseClick:")]
		private void butFileNameBrowseClick(Foundation.NSObject sender)
		{
			var panel = new NSOpenPanel
			{
				CanChooseFiles = true,
				CanChooseDirectories = false,
				ReleasedWhenClosed = true
			};

			panel.BeginSheet(View.Window, r =>
			{
				if (r == 1)
				{
                    // Only the chosen path is stored, not the file content, unlike the data browse
                    // button.
                    ConnectionModel.Credentials.PrivateKeyFileName = panel.Url.Path;
                }
			});


		}

		[Action("butPasteClick:")]
		private void butPasteClick(Foundation.NSObject sender)
		{
			if (svPrivateKeyData.Hidden)
			{
				svPrivateKeyData.Hidden = false;
				svMessage.Hidden = true;
			}

			// The key data is cleared first, then the text view is unlocked just long enough for
			// PasteAsPlainText to insert the clipboard text, and locked again.
			ConnectionModel.Credentials.PrivateKeyData = string.Empty;
			tvPrivateKeyData.Editable = true;
			tvPrivateKeyData.PasteAsPlainText(sender);
			tvPrivateKeyData.Editable = false;
		}

		[Action("butSaveClick:")]
		private void butSaveClick(Foundation.NSObject sender)
		{
			var panel = new NSSavePanel
			{
				ReleasedWhenClosed = true
			};
               
			panel.BeginSheet(View.Window, r =>
			{
				if (r == 1)
				{
                    // StreamWriter replaces any existing file at the chosen path with the current
                    // key data text.
                    using (StreamWriter outputFile = new StreamWriter(panel.Url.Path))
                    {
                        outputFile.Write(ConnectionModel.Credentials.PrivateKeyData);
                        outputFile.Flush();
                    }
				}
			});
		}


		#endregion
	}
}
