/*
 * Edits the general Telnet settings (host, port and credentials) on the shared ConnectionModel.
 * AwakeFromNib observes the model's credential source so that UseDefaultCredentials follows it. It
 * also binds the port selector through PuttyPort and binds the password field's value, hidden
 * state and enabled state. OnBeforeOKClick first clears the credentials the chosen mode does not
 * use, then runs the base check. It then validates the host, the login name and the two id
 * strings, showing an error and returning false at the first failure. Release removes the observer
 * added in AwakeFromNib.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(TelnetGeneralTabViewController))]
    public class TelnetGeneralTabViewController : BaseSettingsViewController
    {
        public TelnetGeneralTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TelnetGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        public TelnetGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(TelnetGeneralTabViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Read from the data source settings on each access. It is bound negated to the password
        /// field's enabled state.
        /// </summary>
        [Export("disabledSharedPassword")]
        public bool DisabledSharedPassword => Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;

        /// <summary>
        /// Starts true; AwakeFromNib then sets it from the model's credential source.
        /// </summary>
        private bool _useDefaultCredentials = true;

        /// <summary>
        /// The getter turns the int port into an NSNumber. A null set leaves the port unchanged but
        /// still sends both change notifications.
        /// </summary>
        [Export("port")]
        public NSNumber PuttyPort
        {
            get => ConnectionModel.Putty.Port;
            set
            {
                WillChangeValue(nameof(PuttyPort));
                if (value != null)
                {
                    ConnectionModel.Putty.Port = value.Int32Value;
                }
                DidChangeValue(nameof(PuttyPort));

            }
        }

        /// <summary>
        /// Bound below to the password field's hidden state.
        /// </summary>
        [Export("useDefaultCredentials")]
        public bool UseDefaultCredentials
        {
            get => _useDefaultCredentials;
            set
            {
                WillChangeValue(nameof(UseDefaultCredentials));
                _useDefaultCredentials = value;
                DidChangeValue(nameof(UseDefaultCredentials));
            }
        }

        public TelnetGeneralTabView View => (TelnetGeneralTabView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            ConnectionModel.AddObserver(this, nameof(ConnectionModel.CredentialSourceModeValue).ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // The initial value comes from the model here, because the observer registered above
            // reports only later changes.
            UseDefaultCredentials = ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.DefaultCredentials;
            psPort.Bind(nameof(PuttyPort).ToNSString(), this, nameof(PuttyPort), ObjectHelper.NSDictionaryEmpty);
            // The port selector's default is 23, matching the port that
            // PuttyConnectionSettingsViewController gives new Telnet connections.
            psPort.DefaultPort = 23;

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = true;

            pvPassword.TextField.Bind(nameof(pvPassword) + "." + AppkitConstants.CocoaNSTextFieldValue, ConnectionModel.Putty, nameof(ConnectionModel.Putty.Password), null);
            pvPassword.TextField.Bind( AppkitConstants.CocoaNSHidden, this, nameof(UseDefaultCredentials), null);
            // The enabled binding goes through NSNegateBoolean, so the field is disabled when
            // DisabledSharedPassword is true.
            pvPassword.TextField.Bind(AppkitConstants.CocoaNSEnabled.ToNSString(), this, nameof(DisabledSharedPassword), NSDictionary.FromObjectAndKey((NSString)AppkitConstants.NSNegateBooleanTransformerName, (NSString)AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.Bind(nameof(pvPassword), ConnectionModel, nameof(pvPassword), null);

        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, System.IntPtr context)
        {
            if (observedObject == ConnectionModel)
            {
                if ((string) keyPath == $"{nameof(ConnectionModel.CredentialSourceModeValue)}")
                {
                    // A new value that is not an EnumValueModel, including null, turns
                    // UseDefaultCredentials off.
                    var sender = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

                    UseDefaultCredentials = sender != null && sender.Value == (int)CredentialSourceMode.DefaultCredentials;

                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Cleared before any check, so the session name is null even when validation fails.
            ConnectionModel.Putty.SessionName = null;

            // Without default credentials, the login and password are both cleared. With default
            // credentials and shared passwords disabled, only the password is cleared. This runs
            // before validation, so the checks below see the cleared values.
            if (!UseDefaultCredentials)
            {
                ConnectionModel.Putty.LoginName = string.Empty;
                ConnectionModel.Putty.Password = string.Empty;
            }
            else if (DisabledSharedPassword)
            {
                ConnectionModel.Putty.Password = string.Empty;
            }

            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The host is required only in Edit mode, and only when the host repository is not in
            // use.
            if (ConnectionEditMode == ConnectionEditMode.Edit)
            {
                if (string.IsNullOrWhiteSpace(ConnectionModel.Putty.Host))
                {
                    if (!ConnectionModel.UseHostRepository)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                        return false;
                    }
                }
            }

            // A password with a blank login name is rejected only when default credentials are in
            // use. In the other mode the password was already cleared above.
            if (!string.IsNullOrWhiteSpace(ConnectionModel.Putty.Password))
            {
                if (string.IsNullOrWhiteSpace(ConnectionModel.Putty.LoginName) && UseDefaultCredentials)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
                    return false;
                }
            }
                        
            // Both id strings must be non-blank in every credential mode.
            if (string.IsNullOrWhiteSpace(ConnectionModel.Putty.LoginIdString))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIdStringIsRequired, false);
                return false;
            }

            if (string.IsNullOrWhiteSpace(ConnectionModel.Putty.PasswordIdString))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThePasswordIdStringIsRequired, false);
                return false;
            }

            return true;
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), IntPtr.Zero);

            return true;
        }

        #region RegionOutlets

        [Outlet]
        private PortSelectorView psPort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Action("butBrowseClick:")]
        private void OnBrowseClick(NSObject sender)
        {
            // A null result from SelectHost leaves the current host unchanged.
            var host = Kernel.UIService.SelectHost(null);
            if (host != null)
            {
                ConnectionModel.Putty.Host = host;
            }
        }


        /// <summary>
        /// Disposes each outlet and clears its reference so it is not disposed twice.
        /// </summary>
        private void DisposeOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }

        #endregion
    }
}
