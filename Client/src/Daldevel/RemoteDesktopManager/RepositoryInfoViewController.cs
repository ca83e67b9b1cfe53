/*
 * Repository properties dialog that edits a RepositoryEntityModel through key-value bindings,
 * including its image and master password. Changing or clearing the password, and switching the
 * AlwaysAskForOldPassword option, go through DoCheckMasterPassword, which keeps prompting while a
 * hash exists until the password verifies or the user gives up. The option is watched by key-value
 * observation of securityBoxTop and flipped back through SetSecurityBoxTooglPosition when the user
 * declines or fails the check. On OK, ValidateForm runs, and a changed password under a data
 * source with master passwords enabled relocks the repository and is logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class RepositoryInfoViewController : BaseViewController
    {
        #region Constructors

        public RepositoryInfoViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RepositoryInfoViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Reads the current master password hash before any editing, so ValidateForm can later
        /// tell whether a password existed when the dialog opened.
        /// </summary>
        public RepositoryInfoViewController(Client.Scaffolds.RepositoryEntityModel model) : base("RepositoryInfoViewController", NSBundle.MainBundle)
        {
            this.model = model;

            this.masterPassword = this.model.Repository.RepositorySettings.MasterPasswordHash;
        }

        #endregion

        #region Properties

        public new RepositoryInfoView View => (RepositoryInfoView)base.View;

        /// <summary>
        /// Exported as model so nib bindings can reach the edited repository through key-value
        /// coding.
        /// </summary>
        [Export("model")]
        private Client.Scaffolds.RepositoryEntityModel model { get; }

        #endregion


        #region UI

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = ImageResources.DashboardSecurityGroupLarge;
            this.hvHeaderView.Title = UIResources.FrmRepository_WizardTitle;

            // The picker outlet may be absent; when present, its image and selected image are
            // bound to the model's repositoryImage and selectedImage keys.
            if (this.imagePicker != null)
            {
                this.imagePicker.Mode = RDMImagePickerMode.Repository;
                this.imagePicker.Bind(new NSString("image"), this.model, "repositoryImage", ObjectHelper.NSDictionaryEmpty);
                this.imagePicker.Bind(new NSString("selectedImage"), this.model, "selectedImage", ObjectHelper.NSDictionaryEmpty);
                // The default list holds one image, built from the model's name by AvatarManager
                // and fetched through ThreadManager.InvokeAndReturn.
                this.imagePicker.AddDefaultImageList(() => new RDMImage[]{new RDMImage(ThreadManager.InvokeAndReturn(() => AvatarManager.GetRepositoryLargeImage(this.model.Name), false))}); //Needed a list different than null
            }

            // From here on, each change to the securityBoxTop key calls
            // SecurityBoxTopValueObserve.
            ObservingHandler.StartObserving(this, "securityBoxTop", NSKeyValueObservingOptions.New, this.SecurityBoxTopValueObserve); 
        }

        #endregion

        #region Events

        /// <summary>
        /// Stops at the first failing step: the base check, then ValidateForm, which may show a
        /// message or ask the user a question.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if(base.OnBeforeOKClick() == false) return false;
            if (!ValidateForm()) return false;

            // Relocking happens only when the password changed and the data source has master
            // passwords enabled; any other edit just returns true.
            if (DataSourceManager.DataSource.MasterPasswordEnabled == true && masterPasswordChanged == true)
            {
                var security = RepositoryManager.RepositorySecurities.FirstOrDefault(c => c.ID == this.model.Repository.ID);
                if (security != null)
                {
                    // Marks the repository's security entry locked and empties its last confirmed
                    // hash; if no entry exists, this is skipped.
                    security.Locked = true;
                    security.LastConfirmedPasswordHash = new byte[] { };
                }



                if (DataSourceManager.DataSource is Business.DataSources.DatabaseConnectionDataSource ds)
                {
                    ds.ResetCacheIDSQL(); // Will need to login again
                }

                LogManager.LogVaultMasterPasswordChanged(this.model.Repository);            
            }

            return true;
        }

        #endregion

        /// <summary>
        /// When AlwaysAskForOldPassword is set, the current password must be verified first, and a
        /// cancelled or failed check leaves the password unchanged. Only an OK result from the
        /// change dialog stores the new password and sets masterPasswordChanged for
        /// OnBeforeOKClick.
        /// </summary>
        partial void ChangeMasterPassword(Foundation.NSObject sender)
        {
            if (model.RepositorySettings.AlwaysAskForOldPassword)
            {
                if (DoCheckMasterPassword() == false)
                {
                    return;
                }
            }

            var dlg = new ChangeMasterPasswordViewController();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.model.MasterPassword = dlg.Password;
                this.masterPasswordChanged = true;
            }
        }

        /// <summary>
        /// Clearing goes through the same old-password check; ValidateForm later asks for
        /// confirmation when the hash is empty but one existed at open.
        /// </summary>
        partial void ClearMasterPassword(Foundation.NSObject sender)
        {
            if (model.RepositorySettings.AlwaysAskForOldPassword)
            {
                if (DoCheckMasterPassword() == false)
                {
                    return;
                }
            }

            this.model.MasterPassword = string.Empty;
            this.masterPasswordChanged = true;
        }

        void SecurityBoxTopValueObserve()
        {
            if (this.model.RepositorySettings.AlwaysAskForOldPassword)
            {
                if (UIManager.ShowYesNoWarningMessage(MsgResources.EnablingThisWillRequireYouToRememberYourPassword) != System.Windows.Forms.DialogResult.Yes)
                {
                    SetSecurityBoxTooglPosition(this.model.RepositorySettings.AlwaysAskForOldPassword == false);
                    return;
                }
            }

            if (DoCheckMasterPassword() == false) //Make sure the right password is entered first
            {
                SetSecurityBoxTooglPosition(this.model.RepositorySettings.AlwaysAskForOldPassword == false);
            }
        }

        private bool ValidateForm()
        {
            if (string.IsNullOrEmpty(this.model.Name))
            {
                UIManager.ShowValidationMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            // The model's own ID is passed so the repository is not reported as clashing with its
            // own name.
            if (RepositoryManager.RepositoryNameExists(this.model.Name, this.model.ID, SecurityManager.DefaultManager))
            {
                UIManager.ShowValidationMessage(MsgResources.TheRepositoryAlreadyExists);
                return false;
            }

            // Asks only when the hash is now empty and the hash captured at open had bytes; a
            // repository opened without a password never reaches this question.
            if (this.model.Repository.RepositorySettings.MasterPasswordHash?.Length == 0 && this.masterPassword != null && this.masterPassword.Any())
            {
                if (UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToRemoveTheVaultMasterPassword) != System.Windows.Forms.DialogResult.Yes)
                    return false;
            }

            return true;
        }

        void SetSecurityBoxTooglPosition(bool value)
        {
            // After a 100 ms delay, observation is stopped before the value is written back and
            // started again afterwards, so the revert is not handled as a new change.
            Task.Delay(100).ContinueWith((task) =>
                {
                    ObservingHandler.StopObserving(this, "securityBoxTop", this.SecurityBoxTopValueObserve);
                    ThreadManager.Invoke(() => this.model.RepositorySettings.AlwaysAskForOldPassword = value);
                    ObservingHandler.StartObserving(this, "securityBoxTop", NSKeyValueObservingOptions.New, this.SecurityBoxTopValueObserve);
                });

        }

        bool DoCheckMasterPassword()
        {
            // An empty hash means no password is set, so there is nothing to verify and the check
            // passes.
            if (this.model.Repository.RepositorySettings.MasterPasswordHash.Length < 1)
            {
                return true;
            }

            bool verified = false;

            // Loops until the entered password verifies; a null or empty entry returns false, and
            // each wrong entry shows an error and prompts again.
            while (!verified)
            {
                var password = Kernel.UIService.ShowLoginPassword(String.Format(UIResources.lblVaultPasswordX, this.model.Name), this.model.Repository.LargeImage);

                if (string.IsNullOrEmpty(password))
                {
                    return false;
                }

                // The entered password is checked as UTF-8 bytes against the stored hash.
                verified = Cryptography.Managed.VerifyPassword(System.Text.Encoding.UTF8.GetBytes(password), this.model.Repository.RepositorySettings.MasterPasswordHash);

                if (!verified)
                {
                    UIManager.ShowErrorMessage(MsgResources.InvalidPasswordEntered);
                }
            }

            return true;
        }

        /// <summary>
        /// Set by ChangeMasterPassword and ClearMasterPassword, and read only in OnBeforeOKClick.
        /// </summary>
        bool masterPasswordChanged = false;
        /// <summary>
        /// Hash captured in the constructor; ValidateForm only checks whether it held any bytes.
        /// </summary>
        readonly byte[] masterPassword;
    }
}
