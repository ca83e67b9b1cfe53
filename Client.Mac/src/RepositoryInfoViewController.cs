/*
 * Edits a repository's name, image and vault master password. The constructor keeps the master
 * password hash as it was when the dialog opened. AwakeFromNib binds the image picker to the model
 * and starts observing the "txtMasterPassword" key. Change and Clear verify the old password first
 * when AlwaysAskForOldPassword is set, then write model.MasterPassword and raise the changed flag.
 * On OK, the form is validated, including a confirmation when the password is being removed. If
 * the password changed while the data source has master passwords enabled, the repository's
 * security entry is locked, the credential cache is reset and the change is logged.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using Daldevel.Cryptography;
using System.Text;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RepositoryInfoViewController")]
    public partial class RepositoryInfoViewController : BaseViewController
    {
        public new RepositoryInfoView View => (RepositoryInfoView)base.View;

        private RepositoryEntityModel Model { get; }
        /// <summary>
        /// Set only by ChangeMasterPassword and ClearMasterPassword, and read in OnBeforeOKClick to
        /// decide whether security state must be reset.
        /// </summary>
        private bool m_blnMasterPasswordChanged = false;
        /// <summary>
        /// Keeps the array reference held at construction. If the settings later receive a
        /// different array, this field still shows the original, which is what OnValidateForm
        /// compares against.
        /// </summary>
        private readonly byte[] m_masterPasswordHash = null;
        //---------------------------------------------------------------------
        [Export("model")]
        private RepositoryEntityModel model => Model;
        //---------------------------------------------------------------------
        public RepositoryInfoViewController(IntPtr handle) : base(handle)
        {
        }
        //---------------------------------------------------------------------
        [Export("initWithCoder:")]
        public RepositoryInfoViewController(NSCoder coder) : base(coder)
        {
        }
        //---------------------------------------------------------------------
        public RepositoryInfoViewController(RepositoryEntityModel model) : base("RepositoryInfoViewController", NSBundle.MainBundle)
        {
            this.Model = model;
            this.m_masterPasswordHash = this.Model.Repository.RepositorySettings.MasterPasswordHash;
        }
        //---------------------------------------------------------------------
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = ImageResources.DashboardSecurityGroupLarge;
            this.hvHeaderView.Title = UIResources.FrmRepository_WizardTitle;

            if (this.imagePicker != null)
            {
                this.imagePicker.Mode =  RDMImagePickerMode.Repository;
                // Binds the picker's imageName and imageData to key paths under Repository on the
                // model, so picking an image writes straight into the repository entity.
                this.imagePicker.Bind(new NSString("imageName"), this.Model, $@"Repository.{nameof(this.Model.Repository.ImageName)}", ObjectHelper.NSDictionaryEmpty);
                this.imagePicker.Bind(new NSString("imageData"), this.Model, $@"Repository.{nameof(this.Model.Repository.ImageBytes)}", ObjectHelper.NSDictionaryEmpty);
                // The default list holds one image derived from the model's current Name. It is
                // computed through ThreadManager when the lambda is invoked, not when it is
                // registered.
                this.imagePicker.AddDefaultImageList(() => new[] { new RDMImage(ThreadManager.InvokeAndReturn(() => AvatarManager.GetRepositoryLargeImage(this.Model.Name), false, false)) });
            }

            // The handler takes no arguments. It rereads AlwaysAskForOldPassword from the model
            // instead of using the new value from the notification.
            this.ObservingHandler.StartObserving(this, "txtMasterPassword", NSKeyValueObservingOptions.New, this.txtMasterPasswordValueChanged);
        }
        //---------------------------------------------------------------------
        private void txtMasterPasswordValueChanged()
        {
            if (this.model.RepositorySettings.AlwaysAskForOldPassword)
            {
                // Turning the setting on needs an explicit Yes. Any other answer reverts the
                // setting and skips verification.
                if (Kernel.MsgBox(MsgResources.EnablingThisWillRequireYouToRememberYourPassword, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    // Passes the negation of the current value, e.g. current true writes false.
                    this.RestoreAlwaysAskForOldPassword(!this.model.RepositorySettings.AlwaysAskForOldPassword);
                    return;
                }
            }

            // Returns true at once when no hash is stored, so there is nothing to revert in that
            // case.
            var oldPasswordIsCorrect = this.VerifyOldPassword();

            if (!oldPasswordIsCorrect)
            {
                // A cancelled prompt also flips the setting back to its previous value.
                this.RestoreAlwaysAskForOldPassword(!this.model.RepositorySettings.AlwaysAskForOldPassword);
            }
        }
        //---------------------------------------------------------------------
        private void RestoreAlwaysAskForOldPassword(bool value)
        {
            // The write happens after a 100 ms delay in a task continuation. Observation is
            // stopped around it so the write does not trigger txtMasterPasswordValueChanged again,
            // and is then restarted.
            Task.Delay(100).ContinueWith(task =>
            {
                this.ObservingHandler.StopObserving(this, "txtMasterPassword", this.txtMasterPasswordValueChanged);
                // The write goes through ThreadManager.Invoke rather than being made directly from
                // the continuation.
                ThreadManager.Invoke(() => this.model.RepositorySettings.AlwaysAskForOldPassword = value, false, false);
                this.ObservingHandler.StartObserving(this, "txtMasterPassword", NSKeyValueObservingOptions.New, this.txtMasterPasswordValueChanged);
            });
        }
        //---------------------------------------------------------------------
        partial void ChangeMasterPassword(NSObject sender)
        {
            // Verification is required only when the setting is on. Otherwise the change dialog
            // opens straight away.
            if (this.model.RepositorySettings.AlwaysAskForOldPassword)
            {
                var verified = this.VerifyOldPassword();

                if (!verified)
                {
                    return;
                }
            }

            var vc = new ChangeMasterPasswordViewController();

            // Any result other than OK leaves both the model and the changed flag untouched.
            if (vc.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            this.model.MasterPassword = vc.Password;
            this.m_blnMasterPasswordChanged = true;
        }
        //---------------------------------------------------------------------
        partial void ClearMasterPassword(NSObject sender)
        {
            if (this.model.RepositorySettings.AlwaysAskForOldPassword)
            {
                var verified = this.VerifyOldPassword();

                if (!verified)
                {
                    return;
                }
            }

            // An empty string stands for no password. OnValidateForm separately asks for
            // confirmation if the stored hash has become empty.
            this.model.MasterPassword = string.Empty;
            this.m_blnMasterPasswordChanged = true;
        }
        //---------------------------------------------------------------------
        public override bool OnBeforeOKClick()
        {            
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!this.OnValidateForm())
            {
                return false;
            }

            // Both conditions must hold. A changed password on a data source without master
            // passwords skips the reset entirely.
            if (DataSourceManager.DataSource.MasterPasswordEnabled && this.m_blnMasterPasswordChanged)
            {
                //reset the security
                var objRepositorySecurity = RepositoryManager.RepositorySecurities.FirstOrDefault(x => x.ID == this.model.Repository.ID);

                // When no security entry has this repository's ID, nothing is locked, but the
                // cache reset and logging still run.
                if (objRepositorySecurity != null)
                {
                    objRepositorySecurity.Locked = true;
                    objRepositorySecurity.LastConfirmedPasswordHash = new byte[0];
                }

                // Only a DatabaseConnectionDataSource has a credential cache to reset here.
                if (DataSourceManager.DataSource is Business.DataSources.DatabaseConnectionDataSource ds)
                {
                    ds.ResetCredentialCache();
                }

                LogManager.LogVaultMasterPasswordChanged(this.model.Repository);
            }
            return true;
        }
        //---------------------------------------------------------------------
        private bool VerifyOldPassword()
        {
            // A null or empty stored hash means no password was set, so verification passes
            // without prompting.
            if (this.model.Repository.RepositorySettings.MasterPasswordHash == null || this.model.Repository.RepositorySettings.MasterPasswordHash.Length < 1)
            {
                return true;
            }

            var verified = false;

            // Keeps prompting until the password matches or the user cancels. Each wrong entry
            // shows a warning and then prompts again.
            while (!verified)
            {
                var password = Kernel.UIService.ShowLoginPassword(string.Format(UIResources.lblVaultPasswordX, this.model.Name), this.model.Repository.LargeImage);

                //cancelled
                if (string.IsNullOrEmpty(password))
                {
                    return false;
                }

                // Checks the UTF-8 bytes of the typed password against the stored hash.
                verified = Cryptography.Managed.VerifyPassword(Encoding.UTF8.GetBytes(password), this.model.Repository.RepositorySettings.MasterPasswordHash);

                if (!verified)
                {
                    Kernel.MessageBox.Warning(MsgResources.InvalidPasswordEntered, null, null);
                }
            }

            return true;
        }
        //---------------------------------------------------------------------
        private bool OnValidateForm()
        {
            // Catches both null and empty names.
            if (string.IsNullOrEmpty(this.model.Name))
            {
                Kernel.MessageBox.Warning(MsgResources.TheNameIsRequired);
                return false;
            }

            // Sends the model's ID along with the name to the existence check.
            if (RepositoryManager.RepositoryNameExists(model.Name, this.model.ID, SecurityManager.DefaultManager))
            {
                Kernel.MessageBox.Warning(MsgResources.TheRepositoryAlreadyExists);
                return false;
            }

            // Detects removal of the password. The current hash must be a non-null empty array,
            // while the snapshot taken at construction held at least one byte. For example, a
            // snapshot with a few bytes and a current empty array triggers the prompt. A current
            // hash of null does not trigger it.
            if ((this.Model.Repository.RepositorySettings.MasterPasswordHash != null && this.Model.Repository.RepositorySettings.MasterPasswordHash.Length < 1) && (this.m_masterPasswordHash != null && this.m_masterPasswordHash.Length > 0))
            {
                var result = Kernel.MsgBox(MsgResources.AreYouSureYouWantToRemoveTheVaultMasterPassword, false);

                // Declining blocks the OK, so the dialog stays open with the removal still
                // pending.
                if (result != DialogResult.Yes)
                {
                    return false;
                }
            }


            return true;
        }
    }
}
