/*
 * Collects a passphrase with its confirmation, plus Argon2 settings (iterations, memory, lanes),
 * for a security provider. The settings are stored in the Parameters object but edited through KVO
 * properties: LoadInControls copies object to properties, and GetParametersFromControls copies
 * them back before OK and Test use them. OK is enabled only while the passphrase is non-empty and
 * equals the confirmation, and this is checked again each time either setter runs. Test validates
 * the settings, then times one key derivation on a background task and reports the milliseconds.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.Cryptography;
using Daldevel.Cryptography.Argon2;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityProviderSharePasswordV3ViewController")]
    public class SecurityProviderSharePasswordV3ViewController : Client.BaseViewController
    {
        private uint iteration;
        private uint lanes;
        private uint memory;
        private string password;
        private string passwordConfirmation;
        private bool testButtonEnabled;

        public SecurityProviderSharePasswordV3ViewController(NativeHandle handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public SecurityProviderSharePasswordV3ViewController(NSCoder coder) : base(coder)
        {
            
        }

        public SecurityProviderSharePasswordV3ViewController(ConnectionEngine engine) : base(engine, "SecurityProviderSharePasswordV3View", NSBundle.MainBundle)
        {
            // Starts from a default parameter set and copies it into the iteration, memory and
            // lanes properties.
            this.Parameters = new Argon2Parameters();
            
            this.LoadInControls();
        }
        
        public Argon2Parameters Parameters { get; set; }
        
        [Export("password")]
        public string Password
        {
            get
            {
                // A null password reads as empty, so callers of this property never get null.
                return this.password == null ? string.Empty : this.password;
            }
            set
            {
                this.WillChangeValue("password");
                this.password = value;
                // SetControlStates runs inside the change notification, so with the continuous
                // binding from AwakeFromNib, OK follows every keystroke.
                this.SetControlStates();
                this.DidChangeValue("password");
            }
        }
        
        /// <summary>
        /// Iteration, Lanes and Memory hold the Argon2 values being edited; they are private but
        /// exported, so KVO and bindings reach them by key.
        /// </summary>
        [Export("iteration")]
        private uint Iteration
        {
            get
            {
                return this.iteration;
            }
            set
            {
                this.WillChangeValue("iteration");
                this.iteration = value;
                this.DidChangeValue("iteration");
            }
        }
        
        [Export("lanes")]
        private uint Lanes
        {
            get
            {
                return this.lanes;
            }
            set
            {
                this.WillChangeValue("lanes");
                this.lanes = value;
                this.DidChangeValue("lanes");
            }
        }
        
        [Export("memory")]
        private uint Memory
        {
            get
            {
                return this.memory;
            }
            set
            {
                this.WillChangeValue("memory");
                this.memory = value;
                this.DidChangeValue("memory");
            }
        }
        
        [Export("passwordConfirmation")]
        private string PasswordConfirmation
        {
            get
            {
                return this.passwordConfirmation;
            }
            set
            {
                this.WillChangeValue("passwordConfirmation");
                this.passwordConfirmation = value;
                this.SetControlStates();
                this.DidChangeValue("passwordConfirmation");
            }
        }

        /// <summary>
        /// Exported by key; TestClicked clears it while a derivation runs and sets it again when
        /// the run ends.
        /// </summary>
        [Export("testButtonEnabled")]
        private bool TestButtonEnabled
        {
            get
            {
                return this.testButtonEnabled;
            }
            set
            {
                this.WillChangeValue("testButtonEnabled");
                this.testButtonEnabled = value;
                this.DidChangeValue("testButtonEnabled");
            }
        }
        
        public new SecurityProviderSharePasswordV3View View
        {
            get
            {
                return (SecurityProviderSharePasswordV3View) base.View;
            }
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private PasswordQualityView pqPasswordQuality { get; set; }

        [Outlet]
        private RDMPasswordView pvConfirmation { get; set; }

        [Outlet]
        private RDMPasswordView pvPassphrase { get; set; }
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = ImageResources.RibbonSecurityProviderLarge;
			this.hvHeaderView.Title = Properties.UIResources.gbSecurityProvider;
            
			// Both password fields update their bound keys on every keystroke, so the quality view
			// bound to password and the OK state both track typing.
			this.pvPassphrase.TextField.Bind("value".ToNSString(), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			this.pvConfirmation.ShowToggleButton = false;
			this.pvConfirmation.ShowOptionButton = false;
            this.pvConfirmation.TextField.Bind("value".ToNSString(), this, "passwordConfirmation", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pqPasswordQuality.Bind("password".ToNSString(), this, "password", ObjectHelper.NSDictionaryEmpty);
            
            this.TestButtonEnabled = true;
            
            // Called here because the setters may have fired before a dialog host existed, when
            // SetControlStates does nothing.
            this.SetControlStates();
        }

        public override bool OnBeforeOKClick()
        {
            // The base check runs first; if it fails, the parameters are not copied back.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            this.GetParametersFromControls();

            // Parameters are copied back before the equality test, so they are updated even when
            // the passwords differ and false is returned.
            return this.Password == this.PasswordConfirmation;
        }

        private void GetParametersFromControls()
        {
            this.Parameters.Iterations = this.Iteration;
            this.Parameters.Memory = this.Memory;
            this.Parameters.Lanes = this.Lanes;
        }

        private void LoadInControls()
        {
            this.Iteration = this.Parameters.Iterations;
            this.Memory = this.Parameters.Memory;
            this.Lanes = this.Parameters.Lanes;
        }

        private void SetControlStates()
        {
            // Setters can run before the page is hosted, so a missing DialogHost just skips the
            // update.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.Password) && this.Password == this.PasswordConfirmation;
            }
        }

        private bool ValidateAdvancedSettings()
        {
            // Validation checks the values currently in the controls, copied into Parameters
            // first, so a failed check leaves those values in Parameters.
            this.GetParametersFromControls();

            // Rejects a setting where memory divided by lanes, using integer division, is under 8;
            // for example 60 memory over 8 lanes gives 7 and fails. Zero lanes is rejected before
            // the division.
            if (this.Parameters.Lanes == 0 || (this.Parameters.Memory / this.Parameters.Lanes) < 8)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.TheSpecifiedArgon2idParametersAreInvalid);
                return false;
            }

            return true;
        }

        #region Control Handlers
        
        [Action("DefaultClicked:")]
        private void DefaultClicked(NSObject sender)
        {
            // Replaces the object with a fresh default one and pushes its values into the
            // controls; code that kept the old Parameters instance still sees the old values.
            this.Parameters = new Argon2Parameters();

            this.LoadInControls();
        }

        [Action("ShowInfo:")]
        private void ShowInfo(NSObject sender)
        {
            // Opens a fixed help address with the system open command.
            System.Diagnostics.Process.Start("open", "https://api.vendor.example/redirection/cc83dbb6-941f-4fdc-a5b1-7a4f5c9d9cc2");
        }

        [Action("TestClicked:")]
        private void TestClicked(NSObject sender)
        {
            if (!this.ValidateAdvancedSettings())
            {
                return;
            }

            this.TestButtonEnabled = false;

            var stopwatch = new Stopwatch();

            Task.Run(() =>
            {
                byte[] passwordBytes;

                // With an empty passphrase a fixed byte sequence is used instead, so a timing can
                // run before any password is typed.
                if (!string.IsNullOrEmpty(this.Password))
                {
                    passwordBytes = Daldevel.Cryptography.Utils.StringToUtf8ByteArray(this.Password);
                }
                else
                {
                    passwordBytes = new byte[] { (byte) 0x74, (byte) 0x65, (byte) 0x73, (byte) 0x74 };
                }
                
                // Only the derivation is timed; encoding the password happens before Start.
                stopwatch.Start();

                Managed.DeriveKeyArgon2(passwordBytes, this.Parameters);

                stopwatch.Stop();

                return stopwatch.ElapsedMilliseconds;
            }).ContinueWith(task => this.Invoke(() =>
            {
                // ContinueWith runs whether the task completed or faulted, so the Test button is
                // re-enabled either way; the message reads the shared stopwatch rather than the
                // task result, and the UI work is passed through this.Invoke.
                UIManager.ShowMessage(string.Format(Properties.MsgResources.ThePasswordDerivationTookXMs, stopwatch.ElapsedMilliseconds));
                this.TestButtonEnabled = true;
            }));
        }
        #endregion

        private void ReleaseDesignerOutlets()
        {
            // Disposes and clears each designer outlet that is set, skipping those already null.
            if (this.hvHeaderView != null)
            {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }

            if (this.pqPasswordQuality != null)
            {
                this.pqPasswordQuality.Dispose();
                this.pqPasswordQuality = null;
            }

            if (this.pvPassphrase != null)
            {
                this.pvPassphrase.Dispose();
                this.pvPassphrase = null;
            }

            if (this.pvConfirmation != null)
            {
                this.pvConfirmation.Dispose();
                this.pvConfirmation = null;
            }
        }
    }
}
