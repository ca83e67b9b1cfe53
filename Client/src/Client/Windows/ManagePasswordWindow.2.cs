/*
 * Shows a modal dialog where the user types a password twice, generates one, or chooses to have
 * none; the caller reads Password after an Ok response. The builder fills the entry, button and
 * image fields and connects the signal handlers named here. As the text changes, the configured
 * estimator scores it, and SetPasswordStrength turns the score into a translated label and a CSS
 * class on the strength entry. Ok closes the dialog only when the text is not blank, passes the
 * data source's character check and equals the re-entered copy.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using PasswordStrengthCalculator = Daldevel.RemoteDesktopManager.PasswordStrengthCalculator;

namespace Client.Windows
{
    public class ManagePasswordWindow : BaseModalDialog
    {
        #region Private Members

        [Builder.ObjectAttribute]
        private readonly Entry txtPassword;

        [Builder.ObjectAttribute]
        private readonly Entry txtReEnterPassword;

        [Builder.ObjectAttribute]
        private readonly Entry txtPasswordStrength;

        [Builder.Object]
        private readonly Button butGenerate;

        [Builder.ObjectAttribute]
        private readonly Button butNoPassword;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Image imgPassword;

        [Builder.Object]
        private readonly Image imgGeneratePassword;

        #endregion

        #region Constructors

        public ManagePasswordWindow() : this(BuilderHelper.CreateBuilder()) 
        {

        }

        /// <summary>
        /// Autoconnect must run first because it fills the readonly widget fields that translation,
        /// the image setup and SetPasswordStrength use; -1 starts the strength display blank.
        /// </summary>
        private ManagePasswordWindow(Builder builder) : base(builder.GetRawOwnedObject("ManagePasswordWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.imgPassword.Pixbuf = ImageResources.RibbonChangePasswordLarge;
            this.imgGeneratePassword.Pixbuf = ImageResources.RibbonPasswordGeneratorSmall;
            this.SetPasswordStrength(-1);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the first entry only; the setter is private, so outside code can read
        /// the result but only the generator handler here can change it.
        /// </summary>
        public string Password { get => this.txtPassword.Text; private set => this.txtPassword.Text = value; }

        #endregion

        #region Method

        /// <summary>
        /// Both entries are cleared before answering Ok, so a caller that reads Password after an
        /// Ok response gets an empty string.
        /// </summary>
        private void OnNoPassword(object sender, System.EventArgs args)
        {
            this.txtPassword.Text = string.Empty;
            this.txtReEnterPassword.Text = string.Empty;

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, System.EventArgs args)
        {
            // Blank or whitespace-only text makes Ok do nothing, with no message, and the dialog
            // stays open; an empty password goes through the No Password button instead.
            if (string.IsNullOrWhiteSpace(this.txtPassword.Text))
                return;

            // Characters are checked before the match, so a bad character is reported even when
            // the two entries also differ.
            if (!this.IsPasswordValid())
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.ThePasswordContainsAnInvalidCharacter,
                        SQLiteConnectionDataSource
                            .ForbiddenCharacters));
                return;
            }

            if (!this.IsPasswordMatch())
            {
                UIManager.ShowValidationMessage(MsgResources.YourPasswordsDonTMatch);
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnGeneratePassword(object sender, System.EventArgs args)
        {
            // Only the first entry gets the generated text and the re-entry field keeps its old
            // text, so OnOk still requires the two to match.
            this.Password = UIManager.ShowPasswordGenerator(true);
        }

        private bool IsPasswordValid()
        {
            return SQLiteConnectionDataSource.ValidatePassword(this.txtPassword.Text);
        }

        private bool IsPasswordMatch()
        {
            // string.Equals on two strings compares ordinally, so case and every character must
            // match exactly.
            return string.Equals(this.txtPassword.Text, this.txtReEnterPassword.Text);
        }

        private void OnPasswordChange(object sender, System.EventArgs args)
        {
            // Any method not listed in the switch leaves the strength label as it was.
            switch (ConnectionManager.DataSourceSettings.PasswordStrengthMethod)
            {
                case PasswordStrengthCalculator.Google:
                    this.SetPasswordStrength(PasswordQualityHelper.EstimatePasswordWithGoogleMethod(this.Password));
                    break;
                case PasswordStrengthCalculator.Zxcvbn:
                case PasswordStrengthCalculator.ZxcvbnWithBruteForce:
                    this.SetPasswordStrength(PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(this.Password));
                    break;
            }
        }

        private void SetPasswordStrength(int strengthValue)
        {
            // Removing every class first leaves at most one strength class on the entry, whichever
            // branch runs.
            this.txtPasswordStrength.StyleContext.ClearClasses();

            // -1 and 2 both blank the label and add no class; 1 is handled separately from the
            // ranges below.
            if (strengthValue == -1 || strengthValue == 2)
            {
                this.txtPasswordStrength.Text = string.Empty;
                return;
            }

            if (strengthValue == 1)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_PopularPassword", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordPopular");
            }
            else if (strengthValue <= 10)
            {
                // The tests run in order, so 0 and 3 to 10 give Very Weak; for example, 45 fails
                // the 10 and 30 tests and becomes Good at the 50 test.
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryWeak", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordVeryWeak");
            }
            else if (strengthValue <= 30)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Weak", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordWeak");
            }
            else if (strengthValue <= 50)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Good", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordGood");
            }
            else if (strengthValue <= 70)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Strong", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordStrong");
            }
            else if (strengthValue < 100)
            {
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_VeryStrong", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordVeryStrong");
            }
            else if (strengthValue == 100)
            {
                // Only exactly 100 is Perfect; a score above 100 matches no branch, so the classes
                // are cleared but the previous text stays.
                this.txtPasswordStrength.Text = LocalizationManager.Source.GetTranslationWithNull("PasswordQualityEstimator_Perfect", LocalizationManager.UICulture);
                this.txtPasswordStrength.StyleContext.AddClass("passwordPerfect");
            }
          }
        #endregion
    }
}
