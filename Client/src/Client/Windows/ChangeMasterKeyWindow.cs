/*
 * Collects a new master key by having it typed twice; Save is enabled only while both entries
 * match. Save stores the key in MasterKey and responds Ok, Cancel responds Cancel, and the
 * no-master-key button responds Reject. The caller tells the outcomes apart by the response type.
 * Both password entries are built by hand from raw builder objects, and only the first is linked
 * to the strength indicator. A rating routine maps a numeric strength score to a localized label
 * and a matching CSS class on that indicator.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ResponseType = Gtk.ResponseType;

namespace Client.Windows
{
    public class ChangeMasterKeyWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Gtk.Button btnSave;

        [Builder.Object]
        private readonly PasswordStrength txtPasswordStrength;

        /// <summary>
        /// Not builder-bound fields; the constructor wraps each raw entry together with its button
        /// box.
        /// </summary>
        private PasswordEntry txtMasterKey;
        private PasswordEntry txtReEnteredMasterKey;

        public ChangeMasterKeyWindow() : base(nameof(ChangeMasterKeyWindow))
        {
           txtMasterKey = new PasswordEntry(Builder.GetRawObject("txtMasterKey"), 
                new PasswordbuttonBox(Builder.GetRawObject("txtMasterKeyButtonBox"), true, true));
           
           txtReEnteredMasterKey = new PasswordEntry(Builder.GetRawObject("txtReEnteredMasterKey"),
               new PasswordbuttonBox(Builder.GetRawObject("txtReEnteredMasterKeyButtonBox"), true, false));
           
           // Only the first entry drives the strength indicator; the confirmation entry is never
           // rated.
           txtPasswordStrength.PasswordEntry = txtMasterKey;
        }

        public string MasterKey { get; set; }
        
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }
        
        private void OnNoMasterKeyClicked(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Reject);
            this.Hide();
        }
        
        /// <summary>
        /// Uses an exact string match, so two empty entries also count as matching and enable Save.
        /// </summary>
        private void OnReEnteredPasswordChanged(object sender, EventArgs args)
        {
            if (txtMasterKey.Password == txtReEnteredMasterKey.Password)
            {
                btnSave.Sensitive = true;
            }
            else
            {
                btnSave.Sensitive = false;
            }
        }

        /// <summary>
        /// Sets MasterKey before responding so the caller can read it after Ok. Unlike the other
        /// handlers, this one does not hide the dialog.
        /// </summary>
        private void OnBtnSaveClicked(object sender, EventArgs args)
        {
            MasterKey = txtMasterKey.Password;
            this.Respond(ResponseType.Ok);
        }

        /// <summary>
        /// Makes an exact, case-sensitive comparison with each forbidden password and stops at the
        /// first match.
        /// </summary>
        private bool IsForbiddenPassword(string password)
        {
            foreach (var forbiddenPassword in PasswordQualityHelper.GetForbiddenPasswords())
            {
                if (password == forbiddenPassword)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Score convention: -1 means no rating, 2 means forbidden and 1 means popular. Any other
        /// value up to 100 is banded from very weak to perfect. A forbidden password is caught
        /// before any estimator runs.
        /// </summary>
        private void SetPasswordStrength(string password)
        {
            // Stays -1 when the password is null or empty, or when the configured method matches
            // no case. That leads to an empty label.
            int result = -1;

            if (IsForbiddenPassword(password))
            {
                result = 2;
            }
            else if (!string.IsNullOrEmpty(password))
            {
                // Default and Zxcvbn share the Zxcvbn estimator; only Google uses its own.
                switch (ConnectionManager.DataSourceSettings.PasswordStrengthMethod)
                {
                    case PasswordStrengthCalculator.Google:
                    {
                        result = PasswordQualityHelper.EstimatePasswordWithGoogleMethod(this.Engine, password);
                        break;
                    }
                    case PasswordStrengthCalculator.Default:
                    case PasswordStrengthCalculator.Zxcvbn:
                    {
                        result = PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(this.Engine, password);
                        break;
                    }
                }
            }

            // Earlier style classes are removed first, so at most one rating class remains on the
            // indicator.
            this.txtPasswordStrength.StyleContext.ClearClasses();

            if (result == -1)
            {
                txtPasswordStrength.Text = string.Empty;
            }
            else if (result == 2)
            {
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Forbidden", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordForbidden");
            }
            else if (result == 1)
            {
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_PopularPassword", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordPopular");
            }
            else if (result <= 10)
            {
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryWeak", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordVeryWeak");
            }
            else if (result <= 30)
            {
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Weak", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordWeak");
            }
            else if (result <= 50)
            {
                // Example: a score of 45 passes the checks for -1, 2, 1, 10 and 30 and lands here
                // because 45 <= 50.
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Good", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordGood");
            }
            else if (result <= 70)
            {
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Strong", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordStrong");
            }
            else if (result < 100)
            {
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryStrong", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordVeryStrong");
            }
            else if (result == 100)
            {
                // Only exactly 100 is Perfect. A score above 100 matches no branch, so the classes
                // stay cleared and the text is left as it was.
                txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Perfect", LocalizationManager.UICulture);
                txtPasswordStrength.StyleContext.AddClass("passwordPerfect");
            }
        }
    }
}
