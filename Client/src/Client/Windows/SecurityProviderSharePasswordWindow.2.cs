/*
 * Runs a modal dialog that collects a passphrase and its confirmation and, for providers other
 * than SharedPasswordSecurityProvider, editable Argon2 parameters. In the shared-password case
 * Parameters stays null, and OnOk skips parameter validation. Otherwise Parameters starts at fixed
 * defaults mirrored into three spin buttons, and ValidateAdvancedSettings copies the spin values
 * back before checking them. Test times one key derivation on a worker thread and shows the
 * elapsed milliseconds. OK is enabled only while both entries match and are not empty, and OnOk
 * checks the match again.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Cryptography;
using Daldevel.Cryptography.Argon2;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Client.Windows
{
    public class SecurityProviderSharePasswordWindow : BaseModalDialog
    {
        #region UI Declarations

        [Builder.Object] private readonly Box boxAdvancedSettings;
        [Builder.Object] private readonly Button butAdvancedSettings;
        [Builder.Object] private readonly Button butTest;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly SpinButton butIterations;
        [Builder.Object] private readonly SpinButton butMemory;
        [Builder.Object] private readonly SpinButton butLanes;
        [Builder.Object] private readonly Label lblHelp;
        [Builder.Object] private readonly Image imgHelp;

        #endregion

        private PasswordEntry txtPassphrase;
        private PasswordEntry txtConfirmPassphrase;
        /// <summary>
        /// Rates the text of txtPassphrase, which it is given at construction.
        /// </summary>
        private readonly PasswordStrengthEntry txtPasswordStrength;

        /// <summary>
        /// Window height saved just before the advanced box is shown, and restored when it is
        /// collapsed.
        /// </summary>
        private int windowHeight;

        public SecurityProviderSharePasswordWindow(ISecurityProvider provider) : this(provider, BuilderHelper.CreateBuilder())
        {
        }

        private SecurityProviderSharePasswordWindow(ISecurityProvider provider, Builder builder) : base(builder.GetRawOwnedObject(nameof(SecurityProviderSharePasswordWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // For a shared password the advanced button is hidden and Parameters is left null,
            // which callers and OnOk treat as having no Argon2 settings.
            if (provider is SharedPasswordSecurityProvider)
            {
                butAdvancedSettings.Visible = false;
                Parameters = null;
            }
            else
            {
                ResetAdvancedSettings();
            }

            txtPassphrase = new PasswordEntry(builder.GetRawOwnedObject("txtPassphrase"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword")));
            txtConfirmPassphrase = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassphrase"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealConfirmPassword")));

            txtPasswordStrength = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassphrase);

            // OK starts disabled; OnChangedPassword enables it only while both entries match and
            // are not empty.
            butOk.Sensitive = false;
        }

        public string Passphrase => txtPassphrase.Password;

        public bool IsLocalMachine => false;

        public Argon2Parameters Parameters { get; set; }

        private void ResetAdvancedSettings()
        {
            // Defaults pass validation: Memory 4096 divided by Lanes 1 gives 4096, well above the
            // minimum of 8 per lane.
            Parameters = new Argon2Parameters
            {
                Iterations = 2,
                Lanes = 1,
                Memory = 4096
            };

            // The spin buttons are set to the same values so the next SetParametersFromControls
            // reads the defaults back unchanged.
            butIterations.Value = Parameters.Iterations;
            butLanes.Value = Parameters.Lanes;
            butMemory.Value = Parameters.Memory;
        }

        private void SetParametersFromControls()
        {
            // Null only in the shared-password case, where there are no controls to copy.
            if (Parameters == null)
            {
                return;
            }

            Parameters.Iterations = (uint)butIterations.ValueAsInt;
            Parameters.Lanes = (uint)butLanes.ValueAsInt;
            Parameters.Memory = (uint)butMemory.ValueAsInt;
        }

        private bool ValidateAdvancedSettings()
        {
            // Controls are copied first so the check sees the values currently shown, not stale
            // ones.
            SetParametersFromControls();

            // Integer division, so Memory 20 with Lanes 3 gives 6 and is rejected, while Memory 24
            // with Lanes 3 gives 8 and is accepted.
            if (Parameters.Memory / Parameters.Lanes < 8)
            {
                UIService.ShowErrorMessage(MsgResources.TheSpecifiedArgon2idParametersAreInvalid, false);
                return false;
            }

            return true;
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (Parameters != null && !ValidateAdvancedSettings())
            {
                return;
            }

            // OK is already disabled on mismatch, but the check is repeated here before
            // responding.
            if (txtConfirmPassphrase.Password != Passphrase)
            {
                UIService.ShowErrorMessage(MsgResources.ThePasswordsMustMatch, false);
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnClickedAdvancedSettings(object sender, EventArgs args)
        {
            GetSize(out var winWidth, out var winHeight);

            // When expanding, the current height is saved first; when collapsing, the box is
            // hidden and the window is resized back so it returns to its pre-expanded height.
            if (!boxAdvancedSettings.Visible)
            {
                windowHeight = winHeight;
            }
            else
            {
                boxAdvancedSettings.Visible = !boxAdvancedSettings.Visible;
                Resize(winWidth, windowHeight);
                return;
            }

            boxAdvancedSettings.Visible = !boxAdvancedSettings.Visible;
        }

        private void OnClickedDefault(object sender, EventArgs args)
        {
            ResetAdvancedSettings();
        }

        private async void OnClickedTest(object sender, EventArgs args)
        {
            if (!ValidateAdvancedSettings())
            {
                return;
            }

            // Disabled for the run so tests cannot overlap, and re-enabled once the result is
            // shown.
            butTest.Sensitive = false;

            var watch = new Stopwatch();
            // The password is read on the UI thread before the work moves to the thread pool.
            var password = txtPassphrase.Password;

            await Task.Run(() =>
            {
                byte[] passwordBytes;

                if (!string.IsNullOrEmpty(password))
                {
                    passwordBytes = Daldevel.Cryptography.Utils.StringToUtf8ByteArray(password);
                }
                else
                {
                    // With an empty passphrase a fixed sample string is used so the timing can
                    // still be measured.
                    passwordBytes = Daldevel.Cryptography.Utils.StringToUtf8ByteArray("test");
                }

                // Started after the byte conversion, so only the Argon2 derivation is timed.
                watch.Start();

                var _ = Daldevel.Cryptography.Managed.DeriveKeyArgon2(passwordBytes, Parameters);

                watch.Stop();

                // The returned value is not used; the message below reads the stopwatch directly
                // after the await.
                return watch.ElapsedMilliseconds;
            });

            UIService.ShowMessage(string.Format(MsgResources.ThePasswordDerivationTookXMs, watch.ElapsedMilliseconds));

            butTest.Sensitive = true;
        }

        private void OnClickedPasswordGenerator(object sender, EventArgs args)
        {
            var newPassword = Daldevel.RemoteDesktopManager.Managers.UIManager.ShowPasswordGenerator(true, null, null);
            // A null or empty generator result keeps the existing passphrase.
            txtPassphrase.Password = !string.IsNullOrEmpty(newPassword) ? newPassword : txtPassphrase.Password;
        }

        private void OnChangedPassword(object sender, EventArgs args)
        {
            // For example, both entries "abc" enable OK, while both empty, or "abc" and "abd",
            // disable it.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassphrase.Password) && txtPassphrase.Password == txtConfirmPassphrase.Password;
        }
    }
}
