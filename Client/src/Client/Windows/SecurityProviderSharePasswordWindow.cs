/*
 * Collects a passphrase twice and, unless the provider is a SharedPasswordSecurityProvider, also
 * Argon2 key-derivation settings. For a shared-password provider Parameters is null, the advanced
 * settings button is hidden and validation of the settings is skipped. The iteration, lane and
 * memory spin buttons are copied into Parameters on validation, which both OK and the Test button
 * run. Test times one derivation on a background task. OK stays disabled until both entries hold
 * the same non-empty passphrase, and the caller reads Passphrase and Parameters after the dialog
 * responds.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Daldevel.Cryptography;
using Daldevel.Cryptography.Argon2;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Views.Controls;

namespace Client.Windows
{
    public class SecurityProviderSharePasswordWindow : BaseModalDialog
    {
        [Builder.Object] readonly Box boxAdvancedSettings;
        [Builder.Object] readonly Button butAdvancedSettings;
        [Builder.Object] readonly Button butTest;
        [Builder.Object] readonly Button butOk;
        [Builder.Object] readonly SpinButton butIterations;
        [Builder.Object] readonly SpinButton butMemory;
        [Builder.Object] readonly SpinButton butLanes;
        [Builder.Object] readonly Label lblHelp;
        [Builder.Object] readonly Image imgHelp;
        [Builder.Object] readonly PasswordStrength txtPasswordStrength;

        PasswordEntry txtPassphrase;
        PasswordEntry txtConfirmPassphrase;
        /// <summary>
        /// Window height saved just before the advanced settings are shown, and restored when they
        /// are hidden.
        /// </summary>
        int windowHeight;

        public SecurityProviderSharePasswordWindow(ISecurityProvider provider) : this(provider, BuilderHelper.CreateBuilder()) { }

        SecurityProviderSharePasswordWindow(ISecurityProvider provider, Builder builder) : base(builder.GetRawOwnedObject(nameof(SecurityProviderSharePasswordWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            if (provider is SharedPasswordSecurityProvider)
            {
                butAdvancedSettings.Visible = false;
                // Null marks that no Argon2 settings apply; OnOk and SetParametersFromControls
                // check for it.
                Parameters = null;
            }
            else
            {
                ResetAdvancedSettings();
            }

            txtPassphrase = new PasswordEntry(builder.GetRawOwnedObject("txtPassphrase"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword")));
            txtConfirmPassphrase = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassphrase"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealConfirmPassword")));
            txtPasswordStrength.PasswordEntry = txtPassphrase;

            // Starts disabled because both entries are empty; OnChangedPassword enables it once
            // they match.
            butOk.Sensitive = false;
        }

        public string Passphrase => txtPassphrase.Password;

        public bool IsLocalMachine => false;

        public Argon2Parameters Parameters { get; set; }

        void ResetAdvancedSettings()
        {
            // Defaults are 2 iterations, 1 lane and 4 * 1024 = 4096 memory, and the spin buttons
            // are set to match so a later read-back yields the same values.
            Parameters = new Argon2Parameters
            {
                Iterations = 2,
                Lanes = 1,
                Memory = 4  * 1024
            };

            butIterations.Value = Parameters.Iterations;
            butLanes.Value = Parameters.Lanes;
            butMemory.Value = Parameters.Memory;
        }

        void SetParametersFromControls()
        {
            if (Parameters is null)
            {
                return;
            }

            // Updates the existing Parameters object in place, so anything holding that reference
            // sees the new values.
            Parameters.Iterations = (uint)butIterations.ValueAsInt;
            Parameters.Lanes = (uint)butLanes.ValueAsInt;
            Parameters.Memory = (uint)butMemory.ValueAsInt;
        }

        bool ValidateAdvancedSettings()
        {
            SetParametersFromControls();
            // Integer division: 4096 memory over 1 lane gives 4096 and passes, while 16 memory
            // over 4 lanes gives 4 and is rejected.
            if (Parameters.Memory / Parameters.Lanes < 8)
            {
                UIService.ShowErrorMessage(MsgResources.TheSpecifiedArgon2idParametersAreInvalid, false, false);
                return false;
            }

            return true;
        }

        void OnOk(object sender, System.EventArgs args)
        {
            // Settings are validated only when they apply; a shared-password provider goes
            // straight to the match check.
            if (Parameters is not null)
            {
                if (!ValidateAdvancedSettings())
                {
                    return;
                }
            }

            // On a mismatch an error is shown and the dialog stays open.
            if (txtConfirmPassphrase.Password != Passphrase)
            {
                UIService.ShowErrorMessage(MsgResources.ThePasswordsMustMatch, false, false);
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        void OnClickedAdvancedSettings(object sender, System.EventArgs args)
        {
            GetSize(out var width, out var height);

            // Hiding the box resizes back to the height saved when it was shown, so the window
            // shrinks again; showing it saves the current height first.
            if (boxAdvancedSettings.Visible)
            {
                boxAdvancedSettings.Visible = !boxAdvancedSettings.Visible;
                Resize(width, windowHeight);
            }
            else
            {
                windowHeight = height;
                boxAdvancedSettings.Visible = !boxAdvancedSettings.Visible;
            }
        }

        void OnClickedDefault(object sender, System.EventArgs args)
        {
            ResetAdvancedSettings();
        }

        async void OnClickedTest(object sender, System.EventArgs args)
        {
            if (!ValidateAdvancedSettings())
            {
                return;
            }

            // Disabled for the whole run so a second test cannot start while one is in progress,
            // and enabled again after the message.
            butTest.Sensitive = false;

            Stopwatch watch = new Stopwatch();
            // The passphrase is read on the UI thread before Task.Run, so the background work only
            // touches local values.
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
                    // With an empty passphrase a fixed byte sequence is used instead, so the
                    // timing can still run.
                    passwordBytes = new byte[] { 0x74, 0x65, 0x73, 0x74 };
                }

                // The stopwatch covers only the derivation, not the byte conversion, and its
                // elapsed time is read after the await rather than from the task result.
                watch.Start();
                Managed.DeriveKeyArgon2(passwordBytes, Parameters);
                watch.Stop();

                return watch.ElapsedMilliseconds;
            });

            UIService.ShowMessage(string.Format(MsgResources.ThePasswordDerivationTookXMs, watch.ElapsedMilliseconds));

            butTest.Sensitive = true;
        }

        void OnClickedPasswordGenerator(object sender, System.EventArgs args)
        {
              var response = UIManager.ShowPasswordGenerator(Engine, true, null);

              // A null or empty generator result keeps the current passphrase.
              txtPassphrase.Password = !string.IsNullOrEmpty(response) ? response : txtPassphrase.Password;
        }

        void OnChangedPassword(object sender, System.EventArgs args)
        {
            // Ok is enabled only when the entries match and are not empty.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassphrase.Password) && txtPassphrase.Password == txtConfirmPassphrase.Password;
        }
    }
}
