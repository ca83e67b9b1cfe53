/*
 * Edits the Hyper-V part of a connection model. It binds a password field to the model, lets
 * Browse pick the host, and can create an embedded RDP connection aimed at the same host and
 * machine ID. A Mode, chosen by which of machine name or ID is filled, decides which field is
 * kept; changing the mode and confirming with OK each clear the field that is not kept.
 * AwakeFromNib registers an observer on CredentialSourceModeValue that drives LoginEnabled, and
 * Release removes it, so the two calls are paired.
 */
using System;
using Client;
using Client.Controls;
using Client.Services;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Dynamic;
using Foundation;
using Client.Scaffolds;


namespace Daldevel.RemoteDesktopManager
{
    [Register("HyperVConnectionSettingsView")]
    public class HyperVConnectionSettingsView : BaseView
    {
        public HyperVConnectionSettingsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public HyperVConnectionSettingsView(NSCoder coder) : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [EditorForTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor))]
    [Register("HyperVConnectionSettingsViewController")]
    public class HyperVConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Console keeps neither machine name nor ID, ByName keeps only MachineName, and ByID keeps
        /// only MachineID.
        /// </summary>
        enum HyperVMode
        {
            Console,
            ByName,
            ByID
        }

        RDMPasswordView __pvPassword;

        public HyperVConnectionSettingsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public HyperVConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public HyperVConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "HyperVConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        [Outlet]
        RDMPasswordView pvPassword
        {
            get { return __pvPassword; }
            set { __pvPassword = value; }
        }

        [Action("butBrowseClick:")]
        private void ButBrowseClick(NSObject sender)
        {
            // A null result leaves the current host unchanged.
            string selectHost = UIService.SelectHost(null);
            if (selectHost != null)
            {
                ConnectionModel.HyperV.Host = selectHost;
            }
        }

        [Action("butCreateNewRDPHyperVSesssionClick:")]
        private void ButCreateNewRDPHyperVSesssionClick(NSObject sender)
        {
            // The new connection is an embedded RDP session of the HyperV type that reuses this
            // model's host and MachineID. When ByName was chosen, the Mode setter cleared
            // MachineID, so the instance ID copied here is empty.
            var newConnection = ConnectionService.CreateConnectionInstance(ConnectionType.RDPConfigured, true);
            newConnection.OpenEmbedded = true;
            newConnection.RDP.RDPType = RDPType.HyperV;
            newConnection.Host = ConnectionModel.HyperV.Host;
            newConnection.RDP.HyperVInstanceID = ConnectionModel.HyperV.MachineID;

            ActionService.AddConnection(newConnection, true, true);
        }

        /// <summary>
        /// Disposes the password outlet and sets it to null so the disposed wrapper is not touched
        /// again.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        public new HyperVConnectionSettingsView View
        {
            get
            {
                return (HyperVConnectionSettingsView)base.View;
            }
        }


        /// <summary>
        /// Starts true, but AwakeFromNib replaces it with the value derived from the credential
        /// source.
        /// </summary>
        bool _loginEnabled = true;

        /// <summary>
        /// Exported so the password view's "enabled" binding can follow it. The Will/DidChangeValue
        /// pair is what sends the change to that binding.
        /// </summary>
        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get { return _loginEnabled; }
            set
            {
                WillChangeValue("loginEnabled");
                _loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        HyperVMode _mode;

        /// <summary>
        /// Inside the change-notification pair, the setter clears the field the new mode does not
        /// use, so observers see the cleared value together with the mode. Console clears nothing
        /// here; OnBeforeOKClick clears both fields for it.
        /// </summary>
        [Export("mode")]
        private HyperVMode Mode
        {
            get { return _mode; }
            set
            {
                WillChangeValue("mode");
                _mode = value;
                if (_mode == HyperVMode.ByID)
                    ConnectionModel.HyperV.MachineName = String.Empty;
                if (_mode == HyperVMode.ByName)
                    ConnectionModel.HyperV.MachineID = String.Empty;

                DidChangeValue("mode");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The cast assumes the nib connects a PasswordView to this outlet.
            var pView = (PasswordView)this.pvPassword;
            pView.ShowOptionButton = true;
            pView.ShowToggleButton = true;
            // The password text goes to HyperV.password, enabled follows LoginEnabled, and the
            // placeholder follows the model's hasCredentials.
            pView.TextField.Bind(new NSString("value"), ConnectionModel.HyperV, "password".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pView.Bind(new NSString("enabled"), this, "loginEnabled".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pView.Bind(new NSString("HasCredentialPlaceHolder"), ConnectionModel, "hasCredentials".ToNSString(), ObjectHelper.NSDictionaryEmpty);

            // NSKeyValueObservingOptions.New puts the new value under NSKeyValueChangeNewKey,
            // which ObserveValue reads. Release must remove this observer.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Login is enabled only when the credential source equals Inherit. A null source
            // disables it, and so does any other value.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null ? ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Inherit : false;


            // The machine name takes precedence: if both name and ID are filled, ByName is chosen,
            // and its setter then clears the ID.
            if (!string.IsNullOrEmpty(ConnectionModel.HyperV.MachineName))
            {
                Mode = HyperVMode.ByName;
            }
            else if (!string.IsNullOrEmpty(ConnectionModel.HyperV.MachineID))
            {
                Mode = HyperVMode.ByID;
            }
            else
            {
                Mode = HyperVMode.Console;
            }
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Only this key on ConnectionModel is handled here; every other notification goes to
            // the base so its own observations keep working.
            if (observed == ConnectionModel)
            {
                if ((string)keyPath == "CredentialSourceModeValue")
                {
                    // The as-cast yields null for any object that is not an EnumValueModel, and
                    // that disables login.
                    var credentialSourceModeValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = credentialSourceModeValue != null && credentialSourceModeValue.Value == (int)CredentialSourceMode.Inherit;
                    return;
                }
            }
            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// Base validation runs first. The result is false if the base fails, or if the field the
        /// mode requires is empty, in which case an error is shown first. On success the model is
        /// normalized so that only the mode's field survives: Console with name "vm1" and an ID set
        /// ends with both empty.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (Mode == HyperVMode.ByName)
            {
                if (String.IsNullOrEmpty(ConnectionModel.HyperV.MachineName))
                {
                    var result = UIService.ShowErrorMessage(MsgResources.TheVirtualMachineNameIsRequired, false);
                    return false;
                }
            }

            if (Mode == HyperVMode.ByID)
            {
                if (String.IsNullOrEmpty(ConnectionModel.HyperV.MachineID))
                {
                    var result = UIService.ShowErrorMessage(MsgResources.TheVirtualMachineIDIsRequired, false);
                    return false;
                }
            }

            if (Mode == HyperVMode.Console)
            {
                ConnectionModel.HyperV.MachineName = string.Empty;
                ConnectionModel.HyperV.MachineID = string.Empty;
            }
            else if (Mode == HyperVMode.ByID)
            {
                ConnectionModel.HyperV.MachineName = string.Empty;
            }
            else
            {
                ConnectionModel.HyperV.MachineID = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// The observer is removed only after the base release succeeds. If the base returns false,
        /// the observer stays registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);

            return true;
        }
    }
}
