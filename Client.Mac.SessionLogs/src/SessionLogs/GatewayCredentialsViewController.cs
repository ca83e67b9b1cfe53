/*
 * A dialog controller for gateway credentials that lets the user pick one of three places the
 * gateway password comes from and save or clear a password kept in the local credential store. The
 * model constructor supplies the model and the store key that the buttons and AwakeFromNib read.
 * AwakeFromNib picks the starting mode from the model and turns the dialog into a close-only
 * sheet. Each edit of the password field enables Save. Saving or clearing goes straight to the
 * store and flips the two button-enabling flags that the view binds to.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;

namespace SessionLogs
{
    [Register("RemoteDesktopConnectionGatewayCredentialsViewController")]
    public sealed class GatewayCredentialsViewController: DialogBase
    {
        /// <summary>
        /// Backs the three exported bool properties with one field, so at most one of them reads
        /// true at any time.
        /// </summary>
        private enum StorePassword
        {
            Database,
            LocalMachine,
            Credential
        }

        public GatewayCredentialsViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GatewayCredentialsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor sets Model and CredentialTarget. The key is copied once here, so
        /// later changes to the model's target do not affect the store key.
        /// </summary>
        public GatewayCredentialsViewController(CredentialModel model)
            : base("RemoteDesktopConnectionGatewayCredentialsViewController", NSBundle.MainBundle)
        {
            Model = model;
            CredentialTarget = model.CredentialTarget;
        }

        #region UI Member

        [Outlet]
        private NSButton butClearPassword { get; set; }

        [Outlet]
        private NSButton butSavePassword { get; set; }

        [Outlet]
        private NSSecureTextField txtLocalComputerPassword { get; set; }

        #endregion

        #region Action

        [Action("butClearPassword_Click:")]
        private void butClearPassword_Click(NSObject sender)
        {
            
            // Both guards leave the store and the field untouched when there is no key or when the
            // local password is disabled by settings.
            if (string.IsNullOrEmpty(CredentialTarget))
            {
                return;
            }
            if (ApplicationServices.Settings.Credential.DisableLocalPassword)
            {
                return;
            }

            ApplicationServices.CredentialStore.Remove(CredentialTarget);
            txtLocalComputerPassword.StringValue = string.Empty;
            // Both buttons disable after a clear, and Save stays off until the next edit raises
            // ControlTextDidChange.
            CanClearPassword = false;
            CanSavePassword = false;
        }

        [Action("butSavePassword_Click:")]
        private void butSavePassword_Click(NSObject sender)
        {
            if (string.IsNullOrEmpty(CredentialTarget))
            {
                return;
            }
            if (ApplicationServices.Settings.Credential.DisableLocalPassword)
            {
                return;
            }

            // Stores the text currently in the password field under the key captured at
            // construction.
            SavePassword(Model.UserName, CredentialTarget);
        }

        /// <summary>
        /// Disposes each native outlet wrapper and nulls it, so a repeated call skips the ones
        /// already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (txtLocalComputerPassword != null)
            {
                txtLocalComputerPassword.Dispose();
                txtLocalComputerPassword = null;
            }

            if (butClearPassword != null)
            {
                butClearPassword.Dispose();
                butClearPassword = null;
            }

            if (butSavePassword != null)
            {
                butSavePassword.Dispose();
                butSavePassword = null;
            }
        }
        #endregion

        #region Binding Member

        private bool canClearPassword;

        [Export("canClearPassword")]
        public bool CanClearPassword
        {
            get
            {
                return canClearPassword;
            }

            set
            {
                // Change notifications fire only on a real change, so bindings see no notification
                // for a same-value set.
                if (value != canClearPassword)
                {
                    WillChangeValue("canClearPassword");
                    canClearPassword = value;
                    DidChangeValue("canClearPassword");
                }
            }
        }

        private bool canSavePassword;

        [Export("canSavePassword")]
        public bool CanSavePassword
        {
            get
            {
                return canSavePassword;
            }

            set
            {
                if (value != canSavePassword)
                {
                    WillChangeValue("canSavePassword");
                    canSavePassword = value;
                    DidChangeValue("canSavePassword");
                }
            }
        }

        private CredentialModel model;

        [Export("model")]
        public CredentialModel Model
        {
            get
            {
                return model;
            }

            private set
            {
                model = value;
            }
        }

        private StorePassword storePassword = StorePassword.Database;

        [Export("storePasswordCredential")]
        public bool StorePasswordCredential
        {
            get
            {
                return storePassword == StorePassword.Credential;
            }

            // The incoming value only decides whether UserPassword is cleared. Whenever the mode
            // differs, it becomes Credential whichever value is passed. When the mode is already
            // Credential, nothing happens at all.
            set
            {
                if (storePassword != StorePassword.Credential)
                {
                    WillChangeValue("storePasswordCredential");
                    storePassword = StorePassword.Credential;
                    if (value)
                    {
                        Model.UserPassword = string.Empty;
                    }
                    DidChangeValue("storePasswordCredential");
                }
            }
        }


        /// <summary>
        /// Cocoa key-value observing calls this by naming convention. Observers of
        /// storePasswordCredential re-read it whenever either sibling key changes, so a radio group
        /// bound to all three keys updates together.
        /// </summary>
        [Export("keyPathsForValuesAffectingStorePasswordCredential")]
        public static NSSet StorePasswordCredentialKeyPaths()
        {
            return new NSSet("storePasswordLocalMachine", "storePasswordDatabase");
        }

        [Export("storePasswordDatabase")]
        public bool StorePasswordDatabase
        {
            get
            {
                return storePassword == StorePassword.Database;
            }

            set
            {
                if (storePassword != StorePassword.Database)
                {
                    WillChangeValue("storePasswordDatabase");
                    storePassword = StorePassword.Database;
                    if (value)
                    {
                        // Database mode drops the credential session name but keeps UserPassword.
                        Model.Identifier = string.Empty;
                    }
                    DidChangeValue("storePasswordDatabase");
                }
            }
        }


        [Export("keyPathsForValuesAffectingStorePasswordDatabase")]
        public static NSSet StorePasswordDatabaseKeyPaths()
        {
            return new NSSet("storePasswordLocalMachine", "storePasswordCredential");
        }

        [Export("storePasswordLocalMachine")]
        public bool StorePasswordLocalMachine
        {
            get
            {
                return storePassword == StorePassword.LocalMachine;
            }

            set
            {
                if (storePassword != StorePassword.LocalMachine)
                {
                    WillChangeValue("storePasswordLocalMachine");
                    storePassword = StorePassword.LocalMachine;
                    if (value)
                    {
                        // Local-machine mode keeps neither value in the model, because the
                        // password lives in the credential store.
                        Model.UserPassword = string.Empty;
                        Model.Identifier = string.Empty;
                    }
                    DidChangeValue("storePasswordLocalMachine");
                }
            }
        }


        [Export("keyPathsForValuesAffectingStorePasswordLocalMachine")]
        public static NSSet StorePasswordLocalMachineKeyPaths()
        {
            return new NSSet("storePasswordDatabase", "storePasswordCredential");
        }

        #endregion

        /// <summary>
        /// Hides the base property with a typed cast. This throws InvalidCastException if the base
        /// view is another type.
        /// </summary>
        public new RemoteDesktopConnectionGatewayCredentialsView DialogHostView
        {
            get { return (RemoteDesktopConnectionGatewayCredentialsView)base.DialogHostView; }
        }

        private string credentialTarget;

        private string CredentialTarget
        {
            get { return credentialTarget; }
            set { credentialTarget = value; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Save and Clear act immediately, so the dialog only needs a close button.
            if (DialogHost != null)
            {
                DialogHost.butCancel.Title = LocalizedStrings2.butClose;
                DialogHost.butOk.Hidden = true;
            }



            // The starting mode is chosen from the model. Because storePassword starts as
            // Database, choosing Database sets nothing and clears nothing. Example: Identifier "X"
            // with sessions named "A" and "B" shows the message, and the LocalMachine setter then
            // empties both Identifier and UserPassword. An empty Identifier with an empty
            // UserPassword also gives LocalMachine, while a non-empty password gives Database.
            if (!string.IsNullOrEmpty(Model.Identifier))
            {
                // Wraps the native array handle as managed ConnectionSelection objects so that
                // session names can be compared with Identifier.
                if (NSArray.ArrayFromHandle<ConnectionSelection>(Model.CredentialSessions.Handle).Any(x => x.Name == Model.Identifier))
                {
                    StorePasswordCredential = true;
                }
                else
                {
                    ApplicationServices.MessageDialogs.ShowMessageOk(MessageResources.UnableToFindTheCredentialsSessionForTheGatewayThisSettingWillBeLost);
                    StorePasswordLocalMachine = true;
                }
            }
            else if (string.IsNullOrEmpty(Model.UserPassword))
            {
                StorePasswordLocalMachine = true;
            }
            else
            {
                StorePasswordDatabase = true;
            }

            // Makes this controller the field's delegate, so that typing reaches the
            // controlTextDidChange: export below.
            txtLocalComputerPassword.WeakDelegate = this;
            // Clear starts enabled only when the store already holds a password for this key.
            CanClearPassword = ApplicationServices.CredentialStore.PasswordExist(CredentialTarget);
        }




        /// <summary>
        /// Any edit, including deleting all text, enables Save.
        /// </summary>
        [Export("controlTextDidChange:")]
        public void ControlTextDidChange(NSNotification notification)
        {
            CanSavePassword = true;
        }

        private void SavePassword(string userName, string target)
        {
            try
            {
                // Writes the field text under the target key, together with the encrypted Section
                // value and a fixed label string.
                ApplicationServices.CredentialStore.SavePassword(target, ApplicationServices.CredentialManager.EncryptSecurePassword(Model.Section), txtLocalComputerPassword.StringValue, "Daldevel_RDM:RDP:Gateway");

                // The flags flip only after a successful write. On an exception, both flags stay
                // as they were and the exception goes to the application error handler.
                CanClearPassword = true;
                CanSavePassword = false;
            }
            catch (Exception ex)
            {
                bool handled = ApplicationServices.ErrorHandler.HandleException(ex);
            }
        }
    }
}
