/*
 * Edits private-key credentials in a designer-built view. LoadView decides whether stored key data
 * or a message is shown, binds the passphrase control and registers key-value observers on the
 * credentials. ObserveValue reacts to changes in key type and passphrase prompting, and Release
 * removes those observers again. FieldsStates turns the chosen PrivateKeyType into five observable
 * enable flags. Button actions load, paste, clear or save key data through the credentials object,
 * and OnBeforeOKClick validates the chosen key source and blanks the fields that the other sources
 * use.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.IO;
    using AppKit;
    using Client;
    using Client.Controls;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Properties;
    using Foundation;

    [Register(nameof(PrivateKeyCredentialSettingsViewController))]
    [EditorForTypeDescriptor(typeof(PrivateKeyCredentialResolverConnectionTypeDescriptor))]
    public partial class PrivateKeyCredentialSettingsViewController : BaseSettingsViewController
    {
        public PrivateKeyCredentialSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PrivateKeyCredentialSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public PrivateKeyCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, RegistrationName, NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Casts the base view to PrivateKeyCredentialSettingsView; if the loaded view has another
        /// type, the cast throws InvalidCastException.
        /// </summary>
        public new PrivateKeyCredentialSettingsView View => (PrivateKeyCredentialSettingsView) base.View;

        private CredentialResolverConnectionType EditingResolverType => this.ConnectionModel.Credentials.CredentialType;

        public override void LoadView()
        {
            base.LoadView();

            // hasPK is true when the stored key data is null, empty or whitespace. In that case
            // the key data view is shown and the message hidden; otherwise the message takes its
            // place and reports that a key was saved before. For example, data of three spaces
            // shows the data view.
            var hasPK = string.IsNullOrWhiteSpace(this.ConnectionModel.Credentials.PrivateKeyData);
            this.svPrivateKeyData.Hidden = !hasPK;
            this.svMessage.Hidden = hasPK;
            if (!hasPK)
            {
                this.tvMessage.Value = MsgResources.PrivateKeyPreviouslySaved;
            }
                
            // The key text view stays read-only; PasteClick is the only action that unlocks it,
            // and only for the length of the paste.
            this.tvPrivateKeyData.Editable = false;

            // The option and toggle buttons of the passphrase control appear only when IsEditable
            // and EnableSettings are both true.
            this.pvPassphrase.ShowOptionButton = this.IsEditable && this.EnableSettings;
            this.pvPassphrase.ShowToggleButton = this.IsEditable && this.EnableSettings;

            // The text field writes straight into PrivateKeyPassPhrase, and the control's Enabled
            // state follows the passphraseEnabled flag that FieldsStates sets.
            this.pvPassphrase.TextField.Bind(nameof(pvPassphrase.Value).ToNSString(), this.ConnectionModel.Credentials, nameof(PrivateKeyCredentialResolverConnection.PrivateKeyPassPhrase), ObjectHelper.NSDictionaryEmpty);
            this.pvPassphrase.Bind(nameof(RDMPasswordView.Enabled).ToNSString(), this, nameof(this.passphraseEnabled), ObjectHelper.NSDictionaryEmpty);
            // The negate-boolean transformer inverts PrivateKeyPromptForPassPhrase: with prompting
            // on, IsPINode is false, and the other way round.
            this.pvPassphrase.Bind(nameof(RDMPasswordView.IsPINode).ToNSString(), this.ConnectionModel.Credentials, nameof(PrivateKeyCredentialResolverConnection.PrivateKeyPromptForPassPhrase), Foundation.NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this.pvPassphrase.Bind(nameof(RDMPasswordView.VaultEntryId).ToNSString(), this, nameof(this.RemotePort), ObjectHelper.NSDictionaryEmpty);
            this.pvPassphrase.Bind(nameof(RDMPasswordView.OverrideVaultProvider).ToNSString(), this, nameof(this.RemoteHost), ObjectHelper.NSDictionaryEmpty);
            this.pvPassphrase.Bind(nameof(RDMPasswordView.Placeholder).ToNSString(), this.ConnectionModel, nameof(RDMPasswordView.Placeholder), ObjectHelper.NSDictionaryEmpty);

            // A stored passphrase turns prompting off. This runs before the observers below are
            // added, so it does not reach ObserveValue.
            if (!string.IsNullOrEmpty(this.ConnectionModel.Credentials.PrivateKeyPassPhrase))
            {
                this.ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase = false;
            }

            // These two observers drive ObserveValue and are removed in Release; FieldsStates then
            // runs once to set the flags for the initial key type.
            this.ConnectionModel.Credentials.AddObserver(this, nameof(PrivateKeyCredentialResolverConnection.PrivateKeyType), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Credentials.AddObserver(this, nameof(PrivateKeyCredentialResolverConnection.PrivateKeyPromptForPassPhrase), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.FieldsStates();
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Matching is by key path and by the observed object being the edited credentials; a
            // key type change recomputes the enable flags, and anything not handled here goes to
            // the base implementation.
            if (keyPath == nameof(PrivateKeyCredentialResolverConnection.PrivateKeyType))
            {
                if (ofObject == this.ConnectionModel.Credentials)
                {
                    this.FieldsStates();
                    return;
                }
            }

            if (keyPath == nameof(PrivateKeyCredentialResolverConnection.PrivateKeyPromptForPassPhrase))
            {
                if (ofObject == this.ConnectionModel.Credentials)
                {
                    // Switching prompting on empties the stored passphrase; switching it off
                    // leaves the passphrase as it is.
                    if (this.ConnectionModel.Credentials.PrivateKeyPromptForPassPhrase)
                    {
                        this.ConnectionModel.Credentials.PrivateKeyPassPhrase = string.Empty;
                    }

                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Checks apply only while private-key credentials are edited; any other type returns
            // true without clearing fields or calling the base.
            if (this.EditingResolverType != CredentialResolverConnectionType.PrivateKeyCredential)
            {
                return true;
            }

            // Data and File sources each require their own non-blank value; a missing one shows an
            // error and returns false before the base check runs.
            if (this.ConnectionModel.Connection.Credentials.PrivateKeyType == PrivateKeyType.Data)
            {
                if (string.IsNullOrWhiteSpace(this.ConnectionModel.Credentials.PrivateKeyData))
                {
                    bool result = Kernel.UIService.ShowErrorMessage(MsgResources.PrivateKeyDataIsRequired, false);
                    return false;
                }
            }

            if (this.ConnectionModel.Connection.Credentials.PrivateKeyType == PrivateKeyType.File)
            {
                if (string.IsNullOrWhiteSpace(this.ConnectionModel.Credentials.PrivateKeyFileName))
                {
                    bool result = Kernel.UIService.ShowErrorMessage(MsgResources.PrivateKeyFilenameIsRequired, false);
                    return false;
                }
            }

            // Fields that belong to other sources are blanked. For example, with File selected
            // PrivateKeyData is emptied and the file name kept; with RawData or MyDefault both are
            // emptied.
            if (this.ConnectionModel.Connection.Credentials.PrivateKeyType != PrivateKeyType.Data)
            {
                this.ConnectionModel.Credentials.PrivateKeyData = string.Empty;
            }

            if (this.ConnectionModel.Connection.Credentials.PrivateKeyType != PrivateKeyType.File)
            {
                this.ConnectionModel.Credentials.PrivateKeyFileName = string.Empty;
            }

            return base.OnBeforeOKClick();
        }

        public override bool Release()
        {
            // Observers are removed only when the base release succeeds; a false result from the
            // base is passed on and they stay registered.
            if (!base.Release())
            {
                return false;
            }

            this.ConnectionModel.Credentials.RemoveObserver(this, nameof(PrivateKeyCredentialResolverConnection.PrivateKeyType), IntPtr.Zero);
            this.ConnectionModel.Credentials.RemoveObserver(this, nameof(PrivateKeyCredentialResolverConnection.PrivateKeyPromptForPassPhrase), IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// Each of the five flags below is exported under its own name and raises WillChangeValue
        /// and DidChangeValue around the write, so bindings to it, such as the passphrase control's
        /// Enabled binding, see every change.
        /// </summary>
        [Export("dataEnabled")]
        private bool dataEnabled
        {
            get
            {
                return this._dataEnabled;
            }

            set
            {
                this.WillChangeValue(nameof(dataEnabled));
                this._dataEnabled = value;
                this.DidChangeValue(nameof(dataEnabled));
            }
        }

        private bool _dataEnabled;

        [Export("fileEnabled")]
        private bool fileEnabled
        {
            get
            {
                return this._fileEnabled;
            }

            set
            {
                this.WillChangeValue(nameof(fileEnabled));
                this._fileEnabled = value;
                this.DidChangeValue(nameof(fileEnabled));
            }
        }

        private bool _fileEnabled;

        [Export("myDefaultEnabled")]
        private bool myDefaultEnabled
        {
            get
            {
                return this._myDefaultEnabled;
            }

            set
            {
                this.WillChangeValue(nameof(myDefaultEnabled));
                this._myDefaultEnabled = value;
                this.DidChangeValue(nameof(myDefaultEnabled));
            }
        }

        private bool _myDefaultEnabled;

        [Export("overrideUsernameEnabled")]
        private bool overrideUsernameEnabled
        {
            get
            {
                return this._overrideUsernameEnabled;
            }

            set
            {
                this.WillChangeValue(nameof(overrideUsernameEnabled));
                this._overrideUsernameEnabled = value;
                this.DidChangeValue(nameof(overrideUsernameEnabled));
            }
        }

        private bool _overrideUsernameEnabled;

        [Export("passphraseEnabled")]
        private bool passphraseEnabled
        {
            get
            {
                return this._passphraseEnabled;
            }

            set
            {
                this.WillChangeValue(nameof(passphraseEnabled));
                this._passphraseEnabled = value;
                this.DidChangeValue(nameof(passphraseEnabled));
            }
        }

        private bool _passphraseEnabled;

        /// <summary>
        /// Maps the key type onto the enable flags. File and Data enable their own input plus
        /// username override and passphrase; RawData turns every flag off; MyDefault enables only
        /// myDefaultEnabled. A key type not listed leaves the flags unchanged, and false is their
        /// initial value.
        /// </summary>
        private void FieldsStates()
        {
            switch (this.ConnectionModel.Connection.Credentials.PrivateKeyType)
            {
                case PrivateKeyType.RawData:
                    this.dataEnabled = false;
                    this.fileEnabled = false;
                    this.overrideUsernameEnabled = false;
                    this.passphraseEnabled = false;
                    this.myDefaultEnabled = false;

                    break;
                case PrivateKeyType.File:
                    this.dataEnabled = false;
                    this.fileEnabled = true;
                    this.overrideUsernameEnabled = true;
                    this.passphraseEnabled = true;
                    this.myDefaultEnabled = false;

                    break;
                case PrivateKeyType.Data:
                    this.dataEnabled = true;
                    this.fileEnabled = false;
                    this.overrideUsernameEnabled = true;
                    this.passphraseEnabled = true;
                    this.myDefaultEnabled = false;

                    break;
                case PrivateKeyType.MyDefault:
                    this.dataEnabled = false;
                    this.fileEnabled = false;
                    this.overrideUsernameEnabled = false;
                    this.passphraseEnabled = false;
                    this.myDefaultEnabled = true;

                    break;
            }
        }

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

        #region Action
        /// <summary>
        /// Reveals the data view if the saved-key message was showing, then empties the stored key
        /// data.
        /// </summary>
        [Action("butClearClick:")]
        private void ClearClick(NSObject sender)
        {
            if (this.svPrivateKeyData.Hidden)
            {
                this.svPrivateKeyData.Hidden = false;
                this.svMessage.Hidden = true;
            }

            this.ConnectionModel.Credentials.PrivateKeyData = string.Empty;
            this.tvPrivateKeyData.Editable = false;
        }

        [Action("butDataBrowseClick:")]
        private void DataBrowseClick(NSObject sender)
        {
            // The panel allows files only, not folders. On OK the whole file is read as text into
            // PrivateKeyData, after the data view is revealed if the message was showing;
            // cancelling changes nothing.
            var openPanel = new NSOpenPanel { CanChooseFiles = true, CanChooseDirectories = false, ReleasedWhenClosed = true };
            openPanel.BeginSheet(this.View.Window, result =>
            {
                if (result == (int)NSPanelButtonType.Ok)
                {
                    if (this.svPrivateKeyData.Hidden)
                    {
                        this.svPrivateKeyData.Hidden = false;
                        this.svMessage.Hidden = true;
                    }

                    // The using block disposes the reader even if reading throws.
                    using (var streamReader = new StreamReader(openPanel.Url.Path))
                    {
                        this.ConnectionModel.Credentials.PrivateKeyData = streamReader.ReadToEnd();
                        streamReader.Close();
                    }

                    this.tvPrivateKeyData.Editable = false;
                }
            });
        }

        [Action("butEditPersonalPrivateKeyClick:")]
        private void EditPersonalPrivateKeyClick(NSObject sender)
        {
            Kernel.ActionService.EditMyPersonalPrivateKey();
        }

        [Action("butFileNameBrowseClick:")]
        private void FileNameBrowseClick(NSObject sender)
        {
            var openPanel = new NSOpenPanel { CanChooseFiles = true, CanChooseDirectories = false, ReleasedWhenClosed = true };
            openPanel.BeginSheet(this.View.Window, result =>
            {
                if (result == (int)NSPanelButtonType.Ok)
                {
                    // Only the chosen file's path is stored; the file itself is not read here.
                    this.ConnectionModel.Credentials.PrivateKeyFileName = openPanel.Url.Path;
                }
            });
        }

        [Action("butPasteClick:")]
        private void PasteClick(NSObject sender)
        {
            if (this.svPrivateKeyData.Hidden)
            {
                this.svPrivateKeyData.Hidden = false;
                this.svMessage.Hidden = true;
            }

            // Stored data is emptied first, then the text view is made editable just long enough
            // for PasteAsPlainText to insert the clipboard text, and locked again.
            this.ConnectionModel.Credentials.PrivateKeyData = string.Empty;
            this.tvPrivateKeyData.Editable = true;
            this.tvPrivateKeyData.PasteAsPlainText(sender);
            this.tvPrivateKeyData.Editable = false;
        }

        [Action("butSaveClick:")]
        private void SaveClick(NSObject sender)
        {
            // On OK, the current PrivateKeyData is written as text to the chosen path; disposing
            // the writer at the end of the using block closes the file.
            var savePanel = new NSSavePanel { ReleasedWhenClosed = true };
            savePanel.BeginSheet(this.View.Window, result =>
            {
                if (result == (int)NSPanelButtonType.Ok)
                {
                    using (var streamWriter = new StreamWriter(savePanel.Url.Path))
                    {
                        streamWriter.Write(this.ConnectionModel.Credentials.PrivateKeyData);
                        streamWriter.Flush();
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Disposes each of the five outlets that is set and nulls it, so a repeated call skips the
        /// ones already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.pvPassphrase != null)
            {
                this.pvPassphrase.Dispose();
                this.pvPassphrase = null;
            }

            if (this.svMessage != null)
            {
                this.svMessage.Dispose();
                this.svMessage = null;
            }

            if (this.svPrivateKeyData != null)
            {
                this.svPrivateKeyData.Dispose();
                this.svPrivateKeyData = null;
            }

            if (this.tvMessage != null)
            {
                this.tvMessage.Dispose();
                this.tvMessage = null;
            }

            if (this.tvPrivateKeyData != null)
            {
                this.tvPrivateKeyData.Dispose();
                this.tvPrivateKeyData = null;
            }
        }
    }
}
