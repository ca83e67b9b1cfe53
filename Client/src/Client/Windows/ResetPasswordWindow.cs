/*
 * Modal dialog for choosing a new password, with a confirmation field, a generator and a strength
 * meter. OnOk checks in this order: the password is non-empty; for custom users, the data source's
 * complexity rules and pwned-password policy; and finally that both fields match. Only when every
 * check passes does it respond Ok and hide, after which the caller reads NewPassword. HeaderTitle
 * and HeaderImage let the caller set the header before the dialog is shown.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Views.Controls;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class ResetPasswordWindow : BaseModalDialog
    {
        public ResetPasswordWindow(bool isCustomUser)
            : this(isCustomUser, BuilderHelper.CreateBuilder())
        {
        }

        private ResetPasswordWindow(bool isCustomUser, Builder builder)
            : base(builder.GetRawOwnedObject("ResetPasswordWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Both toggle buttons are wrapped without keeping the wrappers. Each entry below is
            // then given the matching Button fetched from the builder.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassword"));
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassword2"));
            this.txtNewPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtNewPassword)), (builder.GetObject("butShowPassword") as Button));
            this.txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtConfirmPassword)), (builder.GetObject("butShowPassword2") as Button));
            // The strength indicator follows only the new-password entry.
            new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), this.txtNewPassword);
            // Decides whether OnOk applies the data source's custom-user password rules.
            this.isCustomUser = isCustomUser;
        }

        [UI]
        private readonly Image imgTitle = null;
        [UI]
        private readonly Label lblTitle = null;
        [UI]
        private readonly Button butOk = null;

        public string HeaderTitle
        {
            set
            {
                this.lblTitle.Text = value;
            }
        }

        public Pixbuf HeaderImage
        {
            set
            {
                this.imgTitle.Pixbuf = value;
            }
        }

        private readonly PasswordEntry txtNewPassword;

        private readonly PasswordEntry txtConfirmPassword;

        private readonly bool isCustomUser;

        public string NewPassword
        {
            get
            {
                return this.txtNewPassword.Password;
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Only the empty string is rejected here; a password made of spaces passes this check.
            if (String.IsNullOrEmpty(this.txtNewPassword.Password))
            {
                UIManager.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
                return;
            }

            if (this.isCustomUser)
            {
                DataSourceSettings dss = ConnectionManager.DataSourceSettings;

                // With usage None no complexity check runs, but the pwned check below still does.
                if (dss.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
                    var password = new PasswordComplexity();
                    var result = false;

                    switch (dss.CustomUserPasswordTemplateUsage)
                    {
                        case PasswordComplexityTemplateUsage.Custom:
                            // If no template matches the configured ID, result is set to true and
                            // the password passes the complexity step.
                            var passwordConfiguration = dss.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dss.CustomUserPasswordTemplateID);

                            if (passwordConfiguration == null)
                            {
                                result = true;
                            }
                            else
                            {
                                password = passwordConfiguration.ToComplexity();
                                result = PasswordComplexityManager.CheckPasswordComplexity(this.txtNewPassword.Password, password);
                            }

                            break;
                        case PasswordComplexityTemplateUsage.Manual:                            
                            password.MinimumLengthCount = dss.CustomUserPasswordMinimumLength;
                            password.MinimumLowerCaseCount = dss.CustomUserPasswordMinimumLowercase;
                            password.MinimumUpperCaseCount = dss.CustomUserPasswordMinimumUppercase;
                            password.MinimumNumericCount = dss.CustomUserPasswordMinimumNumeric;
                            password.MinimumSymbolCount = dss.CustomUserPasswordMinimumSymbols;

                            result = PasswordComplexityManager.CheckPasswordComplexity(this.txtNewPassword.Password, password);

                            break;
                        case PasswordComplexityTemplateUsage.XKCD:
                            // XKCD usage checks fixed minimums: length 8 and at least one
                            // lowercase letter, uppercase letter, digit and symbol.
                            password.MinimumLengthCount = 8;
                            password.MinimumLowerCaseCount = 1;
                            password.MinimumUpperCaseCount = 1;
                            password.MinimumNumericCount = 1;
                            password.MinimumSymbolCount = 1;

                            result = PasswordComplexityManager.CheckPasswordComplexity(this.txtNewPassword.Password, password);

                            break;
                    }

                    // A failed complexity check returns without showing a message from this
                    // method, so the dialog stays open.
                    if (!result)
                    {
                        return;
                    }
                }

                // The pwned check runs only for custom users under the Prevent policy, and it
                // passes the plain new password to PwnedManager.
                if (dss.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Prevent)
                {
                    var response = PwnedManager.IsPasswordPwned(this.txtNewPassword.Password);

                    switch (response)
                    {
                        case PasswordPwnedResult.Pwned:
                            UIManager.ShowErrorMessage(
                                MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                            return;
                        // If the check cannot produce a result, the reset is blocked as well. Any
                        // other result falls through to the match check.
                        case PasswordPwnedResult.Exception:
                        case PasswordPwnedResult.InvalidResponse:
                        case PasswordPwnedResult.Timeout:
                            UIManager.ShowErrorMessage(
                                MsgResources
                                    .UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
                            return;
                    }
                }
            }

            // The match check comes last, so rule failures are reported before a mismatch.
            if (this.txtNewPassword.Password != this.txtConfirmPassword.Password)
            {
                UIManager.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var newPassword = UIManager.ShowPasswordGenerator(true);
            // An empty generator result leaves both fields unchanged. Otherwise the generated
            // password fills both fields, so they match.
            this.txtNewPassword.Password = !string.IsNullOrEmpty(newPassword) ? newPassword : this.txtNewPassword.Password;

            if (!string.IsNullOrEmpty(newPassword))
            {
                this.txtConfirmPassword.Password = newPassword;
            }
        }
    }
}
