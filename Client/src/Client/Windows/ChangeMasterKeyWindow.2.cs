/*
 * Lets the user pick a new master key: one entry for the key, one to re-enter it, show and hide
 * toggles for each, a password generator button and a live strength label. Each edit of the key
 * recomputes its strength and enables Save only while both entries match. Save stores the key in
 * MasterKey and responds Ok. Cancel responds Cancel, and the no-master-key choice responds Reject,
 * which lets callers tell the three outcomes apart.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using PasswordStrengthCalculator = Daldevel.RemoteDesktopManager.PasswordStrengthCalculator;
using System;

namespace Client.Windows
{
    public class ChangeMasterKeyWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Image imgShowPassword;
        [Builder.Object] private readonly Image imgShowPasswordGen;
        [Builder.Object] private readonly Image imgShowReEnteredPassword;
        [Builder.Object] private readonly Button btnShowPassword;
        [Builder.Object] private readonly Button btnShowPasswordGen;
        [Builder.Object] private readonly Button btnShowReEnteredPassword;
        [Builder.Object] private readonly Button btnSave;
        [Builder.Object] private readonly Entry txtMasterKey;
        [Builder.Object] private readonly Entry txtReEnteredMasterKey;
        [Builder.Object] private readonly Entry txtPasswordStrength;

        /// <summary>
        /// Set only by the Save handler; it stays null when the dialog ends with Cancel or Reject.
        /// </summary>
        public string MasterKey { get; set; }

        public ChangeMasterKeyWindow() : this(BuilderHelper.CreateBuilder())
        {
            imgShowPassword.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Visibility);
            imgShowPasswordGen.Pixbuf = (Pixbuf)ImageResources.RibbonPasswordGeneratorSmall;

            imgShowReEnteredPassword.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Visibility);
        }

        private ChangeMasterKeyWindow(Builder builder) : base(builder.GetRawOwnedObject("ChangeMasterKeyWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            // The current key is kept when the generator returns null or empty, for example when
            // it is closed without choosing a password.
            var password = UIManager.ShowPasswordGenerator(true);
            txtMasterKey.Text = !string.IsNullOrEmpty(password) ? password : txtMasterKey.Text;
        }

        private void TogglePasswordVisibility(object sender, EventArgs args)
        {
            // Visibility true means the text is shown in clear, so the icon switches to the plain
            // visibility image when hiding it and to the crossed-out image when showing it.
            if (this.txtMasterKey.Visibility)
            { 
                imgShowPassword.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Visibility);
                this.txtMasterKey.Visibility = false;
            }
            else
            {
                this.imgShowPassword.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff);
                this.txtMasterKey.Visibility = true;
            }
        }

        private void ToggleReEnteredPasswordVisibility(object sender, EventArgs args)
        {
            if (this.txtReEnteredMasterKey.Visibility)
            {
                imgShowReEnteredPassword.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Visibility);
                this.txtReEnteredMasterKey.Visibility = false;
            }
            else
            {
                this.imgShowReEnteredPassword.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff);
                this.txtReEnteredMasterKey.Visibility = true;
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnNoMasterKeyClicked(object sender, EventArgs args)
        {
            Respond(ResponseType.Reject);
            Hide();
        }

        private void OnMasterKeyChanged(object sender, EventArgs args)
        {
            SetPasswordStrength(txtMasterKey.Text);
            // Save is enabled only while both entries hold the same text. Two empty entries also
            // match, which enables Save with an empty key.
            btnSave.Sensitive = txtMasterKey.Text == txtReEnteredMasterKey.Text;
        }

        private void OnReEnteredPasswordChanged(object sender, EventArgs args)
        {
            // Mirrors the check in OnMasterKeyChanged, so the Save state follows whichever entry
            // was edited last.
            if(txtMasterKey.Text == txtReEnteredMasterKey.Text)
                btnSave.Sensitive = true;
            else
                btnSave.Sensitive = false;
        }

        private void OnBtnSaveClicked(object sender, EventArgs args)
        {
            MasterKey = txtMasterKey.Text;
            Respond(ResponseType.Ok);
        }

        private bool IsForbiddenPassword(string password)
        {
            // An exact, case-sensitive match against each entry of the forbidden list.
            foreach (var p in PasswordQualityHelper.GetForbiddenPasswords())
            {
                if (password == p)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the key to a score and then to a label and a CSS class. -1 means no label: an empty
        /// key, or a strength method not handled by the switch. A forbidden key is given the score
        /// 2, which the ladder below turns into the Forbidden label.
        /// </summary>
        private void SetPasswordStrength(string password)
        {
            int score = -1;
            // The forbidden check runs before the empty check, so it also runs on an empty key.
            if (IsForbiddenPassword(password))
            {
                score = 2;
            }
            else if (!string.IsNullOrEmpty(password))
            {
                switch (ConnectionManager.DataSourceSettings.PasswordStrengthMethod)
                {
                    // KeePass shares the Zxcvbn estimator.
                    case PasswordStrengthCalculator.KeePass:
                    case PasswordStrengthCalculator.Zxcvbn:
                        score = PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(password);
                        break;
                    case PasswordStrengthCalculator.Google:
                        score = PasswordQualityHelper.EstimatePasswordWithGoogleMethod(password);
                        break;
                }
            }

            // Classes from the previous score are removed first, so only one strength style is
            // applied at a time.
            txtPasswordStrength.StyleContext.ClearClasses();

            if (score == -1)
            {
                this.txtPasswordStrength.Text = string.Empty;
                return;
            }

            if (score == 2)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Forbidden", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordForbidden");
            }
            else if (score == 1)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_PopularPassword", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordPopular");
            }
            else if (score <= 10)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryWeak", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordVeryWeak");
            }
            else if (score <= 30)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Weak", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordWeak");
            }
            else if (score <= 50)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Good", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordGood");
            }
            else if (score <= 70)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Strong", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordStrong");
            }
            else if (score < 100)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryStrong", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordVeryStrong");
            }
            else if (score == 100)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Perfect", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordPerfect");
            }
        }
    }
}
