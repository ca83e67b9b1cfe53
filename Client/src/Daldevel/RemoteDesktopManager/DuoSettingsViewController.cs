/*
 * A macOS settings panel that collects a Duo integration key, secret key, API hostname and,
 * optionally, a Duo username, exposing each as a key-value-observable property so bound controls
 * stay in sync. A Check button, handed to the base dialog as an extra control, and the OK button
 * both run the same path: validate the form, push the three credentials into DuoManager, then ask
 * DuoManager to check them. OK is blocked unless that check reports success, while Check only
 * shows a success message.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DuoSettingsViewController")]
    public class DuoSettingsViewController : BaseViewController
    {
        private string m_apiHostname;
        private string m_duoUsername;
        private string m_integrationKey;
        private string m_secretKey;

        private readonly NSButton m_btnCheck = new NSButton();
        /// <summary>
        /// Starts true, so the four-argument constructor keeps the username required; only the
        /// three-argument constructor sets it otherwise.
        /// </summary>
        private bool m_duoUsernameVisible = true;

        #region Constructors

        // Called when created from unmanaged code
        public DuoSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DuoSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public DuoSettingsViewController(string integrationKey, string secretKey, string apiHostname, string duoUsername) : base("DuoSettingsView", NSBundle.MainBundle)
        {
            IntegrationKey = integrationKey;
            SecretKey = secretKey;
            ApiHostname = apiHostname;
            DuoUsername = duoUsername;
        }

        public DuoSettingsViewController(string integrationKey, string secretKey, string apiHostname) :
            this(integrationKey, secretKey, apiHostname, String.Empty)
        {
            // The chained constructor has just stored String.Empty as the username, so this always
            // evaluates to false, hiding the username and skipping its validation.
            DuoUsernameVisible = !String.IsNullOrEmpty(m_duoUsername);
        }

        #endregion

        [Outlet] private HeaderView headerView { get; set; }

        private void ReleaseHeaderView()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #region Overrides of BaseViewController

        /// <summary>
        /// Lets the base dialog host the Check button next to its own controls; the button is
        /// configured in AwakeFromNib.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] {m_btnCheck};

        #endregion

        /// <summary>
        /// Every exported property brackets its write with WillChangeValue and DidChangeValue using
        /// its export key, so key-value observers and bindings see each change; the key string must
        /// match the Export name.
        /// </summary>
        [Export("apiHostname")]
        public string ApiHostname
        {
            get { return m_apiHostname; }
            set
            {
                WillChangeValue("apiHostname");
                m_apiHostname = value;
                DidChangeValue("apiHostname");
            }
        }

        [Export("duoUsername")]
        public string DuoUsername
        {
            get { return m_duoUsername; }
            set
            {
                WillChangeValue("duoUsername");
                m_duoUsername = value;
                DidChangeValue("duoUsername");
            }
        }

        [Export("duoUsernameVisible")]
        public bool DuoUsernameVisible
        {
            get { return m_duoUsernameVisible; }
            set
            {
                WillChangeValue("duoUsernameVisible");
                m_duoUsernameVisible = value;
                DidChangeValue("duoUsernameVisible");
            }
        }

        [Export("integrationKey")]
        public string IntegrationKey
        {
            get { return m_integrationKey; }
            set
            {
                WillChangeValue("integrationKey");
                m_integrationKey = value;
                DidChangeValue("integrationKey");
            }
        }

        [Export("secretKey")]
        public string SecretKey
        {
            get { return m_secretKey; }
            set
            {
                WillChangeValue("secretKey");
                m_secretKey = value;
                DidChangeValue("secretKey");
            }
        }

        /// <summary>
        /// Casts the base view, so it fails if the loaded nib's root view is not a DuoSettingsView.
        /// </summary>
        public new DuoSettingsView View
        {
            get { return (DuoSettingsView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Runs here because the headerView outlet is only connected once the nib has loaded.
            headerView.Title = UIResources.FrmDuoSettings_WizardTitle;
            headerView.Image = ImageResources.RibbonDuoSelectDeviceLarge;

            m_btnCheck.SetButtonType(NSButtonType.MomentaryPushIn);
            m_btnCheck.Title = UIResources.butCheck;
            m_btnCheck.BezelStyle = NSBezelStyle.Rounded;
            m_btnCheck.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);

            // Only success needs a message here, because CheckButton_Clicked already reports every
            // failure itself.
            m_btnCheck.Activated += (sender, e) =>
            {
                if (CheckButton_Clicked())
                    UIService.ShowMessage(MsgResources.Success);
            };
        }

        /// <summary>
        /// The dialog stays open unless the base checks pass and the Duo credentials verify
        /// successfully.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!CheckButton_Clicked())
                return false;

            return true;
        }

        /// <summary>
        /// Returns true only when DuoManager.Check reports DuoStatus.Success. The settings are
        /// applied to DuoManager before checking, so they stay set even when the check fails. An
        /// exception is logged and shown as invalid information, and any other status shows the
        /// same message.
        /// </summary>
        private bool CheckButton_Clicked()
        {
            if (!ValidateForm())
                return false;

            DuoManager.SetSettings(IntegrationKey, SecretKey, ApiHostname);

            try
            {
                if (DuoManager.Check().Status == DuoStatus.Success)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                UIService.ShowMessage(MsgResources.InvalidInformations);

                return false;
            }

            UIService.ShowMessage(MsgResources.InvalidInformations);
            return false;
        }

        /// <summary>
        /// Checks run in order and stop at the first missing value, so only one message is shown.
        /// For example, if both the integration key and the hostname are empty, only the
        /// integration-key message appears.
        /// </summary>
        private bool ValidateForm()
        {
            if (String.IsNullOrEmpty(IntegrationKey))
            {
                UIService.ShowMessage(MsgResources.IntegrationKeyIsRequired);
                return false;
            }

            if (String.IsNullOrEmpty(SecretKey))
            {
                UIService.ShowMessage(MsgResources.SecretKeyIsRequired);
                return false;
            }

            if (String.IsNullOrEmpty(ApiHostname))
            {
                UIService.ShowMessage(MsgResources.APIHostnameIsRequired);
                return false;
            }

            // The username is required only while its field is visible.
            if (DuoUsernameVisible)
            {
                if (String.IsNullOrEmpty(DuoUsername))
                {
                    UIService.ShowMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
            }


            return true;
        }
    }
}
