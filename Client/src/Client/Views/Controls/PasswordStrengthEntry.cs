/*
 * Shows a read-only, centered strength label for a password typed into another entry. The
 * two-argument constructor subscribes to that entry's Changed event and passes each new value to
 * SetPasswordStrength. SetPasswordStrength first checks the forbidden list, then scores the text
 * with the estimator chosen in the current data source settings, and finally maps the score to
 * localized text and a single CSS style class.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using PasswordStrengthCalculator = Daldevel.RemoteDesktopManager.PasswordStrengthCalculator;

namespace Client.Views.Controls
{
    public class PasswordStrengthEntry : Gtk.Entry
    {
        /// <summary>
        /// Chains to the raw-handle constructor first, so the widget is already insensitive and
        /// centered before the Changed handler is attached.
        /// </summary>
        public PasswordStrengthEntry(IntPtr raw, Gtk.Entry entry) : this(raw)
        {
            this.IsEditable = false;
            entry.Changed += (sender, args) =>
            {
                // A PasswordEntry is tested first, so its Password property is scored and Text is
                // never read; any other Gtk.Entry is scored by its Text.
                var pswEntry = sender as PasswordEntry;
                if (pswEntry != null)
                {
                    this.SetPasswordStrength(pswEntry.Password);
                    return;
                }

                var txtEntry = sender as Gtk.Entry;
                if (txtEntry != null)
                {
                    this.SetPasswordStrength(txtEntry.Text);
                }
            };
        }

        public PasswordStrengthEntry(IntPtr raw) : base(raw)
        {
            this.Sensitive = false;
            this.Alignment = 0.5f;
        }

        public void SetPasswordStrength(string password)
        {
            // -1 means no rating and blanks the label. It stays -1 for null or empty input, and
            // also when the configured method matches no case.
            var strength = -1;

            if (this.IsForbiddenPassword(password))
            {
                // The mapping below tests 2 right after -1, so the forbidden label wins before any
                // range check.
                strength = 2;
            }
            else if (string.IsNullOrEmpty(password) == false)
            {
                switch (EngineCurrencyManager.CurrentUIEngine.DataSourceSettings.PasswordStrengthMethod)
                {
                    case PasswordStrengthCalculator.Google:
                        strength = PasswordQualityHelper.EstimatePasswordWithGoogleMethod(password);
                        break;
                    case PasswordStrengthCalculator.Zxcvbn1:
                    case PasswordStrengthCalculator.Zxcvbn2:
                        strength = PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(password);
                        break;
                    default:
                        break;
                }
            }

            // Removing the old class before adding the new one keeps one strength class on the
            // widget, so the CSS reflects only the current level.
            this.StyleContext.ClearClasses();

            // Ranges are tested in order, so each bucket holds only what earlier tests missed. A
            // score of 45 fails -1, 2, 1, 10 and 30, so it lands in Good with class passwordGood.
            // Scores of 0 and 3 to 10 are Very weak, and exactly 100 is Perfect.
            if (strength == -1)
            {
                this.Text = string.Empty;
            }
            else if (strength == 2)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Forbidden", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordForbidden");
            }
            else if (strength == 1)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_PopularPassword", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordPopular");
            }
            else if (strength <= 10)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryWeak", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordVeryWeak");
            }
            else if (strength <= 30)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Weak", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordWeak");
            }
            else if (strength <= 50)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Good", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordGood");
            }
            else if (strength <= 70)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Strong", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordStrong");
            }
            else if (strength < 100)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryStrong", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordVeryStrong");
            }
            else if (strength == 100)
            {
                this.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Perfect", LocalizationManager.UICulture);
                this.StyleContext.AddClass("passwordPerfect");
            }
        }

        /// <summary>
        /// Does an exact, case-sensitive comparison against each entry and returns at the first
        /// match. The list is fetched again on every call.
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
    }
}
