/*
 * A modal dialog that changes a user's password through the given SecuritySubDataSource. The
 * constructor pairs each of the three password entries with a visibility toggle from the builder
 * and attaches a strength indicator to the new-password entry. OnOk checks, in order, that the new
 * password is not empty, that it differs from the old one, that it meets the complexity and pwned
 * rules for custom users, and that the confirmation matches. It stops at the first failure and
 * shows a message. Only after all checks pass does it call ChangePassword, update the offline
 * password hash, save the options and respond Ok.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Client.Windows.Login
{
    public class ChangePasswordWindow : BaseModalDialog
    {
        #region Controls

        [Gtk.Builder.Object] private readonly Gtk.Button butCancel = null;

        private readonly PasswordEntry txtOldPassword;
        private readonly PasswordEntry txtNewPassword;
        private readonly PasswordEntry txtConfirmPassword;

        #endregion

        /// <summary>
        /// True if the user is not a domain user
        /// </summary>
        private readonly bool isCustomUser;
        private readonly SecuritySubDataSource securitySubDataSource;
        /// <summary>
        /// Taken once at construction and used later when the offline password hash is stored.
        /// </summary>
        private readonly ConnectionEngine engine;
        private readonly UserEntity user;

        #region Constructors

        public ChangePasswordWindow(SecuritySubDataSource securitySubDataSource, bool isCustomUser, UserEntity user) : base()
        {
            this.engine = EngineCurrencyManager.DataSourceEngine;
            this.securitySubDataSource = securitySubDataSource;
            this.user = user;

            this.isCustomUser = isCustomUser;

            // The PasswordVisibilityButton wrappers are kept only as locals; each entry gets the
            // raw Gtk.Button for the same builder id.
            var butShowOldPassword = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowOldPassword"));
            this.txtOldPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtOldPassword)), this.Builder.GetObject("butShowOldPassword") as Gtk.Button);

            var butShowNewPassword = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowNewPassword"));
            this.txtNewPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtNewPassword)), this.Builder.GetObject("butShowNewPassword") as Gtk.Button);

            // The strength indicator follows the new-password entry and is not kept as a field.
            var passwordStrengthEntry = new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), this.txtNewPassword);

            var butShowConfirmPassword = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowConfirmPassword"));
            this.txtConfirmPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtConfirmPassword)), this.Builder.GetObject("butShowConfirmPassword") as Gtk.Button);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Passing false both disables Cancel and makes the window not deletable, so the user
        /// cannot dismiss it without a successful change.
        /// </summary>
        public bool EnableCancelButton
        {
            set
            {
                this.butCancel.Sensitive = value;
                this.Deletable = value;
            }

        }

        #endregion

        #region Events

        private void OnOk(object sender, EventArgs args)
        {
            string errorMessage;

            if (string.IsNullOrEmpty(this.txtNewPassword.Password))
            {
                UIManager.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
                return;
            }

            // The old and new passwords are compared as plain strings, so a password that is
            // reused exactly is rejected.
            if (this.txtOldPassword.Password == this.txtNewPassword.Password)
            {
                UIManager.ShowValidationMessage(MsgResources.TheNewPasswordIsTheSameAsTheOldPasswordPleaseEnterADifferentPassword);
                return;
            }

            // Complexity and pwned rules apply only to custom users; all other users go straight
            // to the confirmation check.
            if (this.isCustomUser)
            {
                var dss = ConnectionManager.DataSourceSettings;

                if (dss.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
                    var complexity = new PasswordComplexity();
                    var isValid = false;

                    // A usage value other than Template or DefaultTemplate leaves isValid false,
                    // so the password is rejected.
                    switch (dss.CustomUserPasswordTemplateUsage)
                    {
                        case PasswordComplexityTemplateUsage.Template:
                            // If no template matches the configured ID, the password is accepted
                            // without any complexity check.
                            var config = dss.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dss.CustomUserPasswordTemplateID);
                            if (config == null)
                            {
                                isValid = true;
                                break;
                            }
                            complexity = config.ToComplexity();
                            isValid = PasswordComplexityManager.CheckPasswordComplexity(this.txtNewPassword.Password, complexity);
                            break;
                        case PasswordComplexityTemplateUsage.DefaultTemplate:
                            // DefaultTemplate builds the rule from the five minimum counts in the
                            // data source settings instead of from a stored template.
                            complexity.MinimumLengthCount = dss.CustomUserPasswordMinimumLength;
                            complexity.MinimumLowerCaseCount = dss.CustomUserPasswordMinimumLowercase;
                            complexity.MinimumUpperCaseCount = dss.CustomUserPasswordMinimumUppercase;
                            complexity.MinimumNumericCount = dss.CustomUserPasswordMinimumNumeric;
                            complexity.MinimumSymbolCount = dss.CustomUserPasswordMinimumSymbols;
                            isValid = PasswordComplexityManager.CheckPasswordComplexity(this.txtNewPassword.Password, complexity);
                            break;
                    }

                    if (!isValid)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements);
                        return;
                    }
                }

                if (dss.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Pwned)
                {
                    var result = PwnedManager.IsPasswordPwned(this.txtNewPassword.Password);

                    // Error and NotChecked block the change just as Pwned does, so a failed lookup
                    // stops it; any other result lets the flow continue.
                    switch (result)
                    {
                        case PasswordPwnedResult.Pwned:
                            UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                            return;
                        case PasswordPwnedResult.Error:
                        case PasswordPwnedResult.NotChecked:
                            UIManager.ShowErrorMessage(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
                            return;
                    }
                }
            }

            // This check comes after the policy checks, so a policy error is reported before a
            // confirmation mismatch.
            if (this.txtNewPassword.Password != this.txtConfirmPassword.Password)
            {
                UIManager.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
                return;
            }

            try
            {
                // The new password is converted once and the same value is used for both the
                // change call and the offline hash.
                var newPassword = this.txtNewPassword.Password.ToSecureString();
                UIManager.ShowWaitProgress(MsgResources.ChangingPassword + "...");

                // The inner finally hides the wait progress whether ChangePassword succeeds, fails
                // or throws. The outer catch then logs the error and shows the generic message.
                try
                {
                    if (!this.securitySubDataSource.ChangePassword(this.user, this.txtOldPassword.Password.ToSecureString(), newPassword, out errorMessage))
                    {
                        // An empty error message from the data source falls back to the generic
                        // message.
                        UIManager.ShowValidationMessage(string.IsNullOrEmpty(errorMessage) ? MsgResources.UnableToChangeThePassword : errorMessage);
                        return;
                    }
                    else
                    {
                        // The offline hash is updated only after the data source has accepted the
                        // change.
                        OfflineManager.SetOfflinePasswordHash(this.engine, newPassword);
                    }
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIManager.ShowValidationMessage(MsgResources.UnableToChangeThePassword);
                return;
            }

            //Save the options right away no matter the ini setting, as we don't want the user to have to re-enter it again later
            OptionManager.SaveOptions(false);

            // The success message is shown only after the options are saved, and then the dialog
            // responds Ok and hides.
            UIManager.ShowMessage(MsgResources.YourNewPasswordIsNowActive);
            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
