/*
 * Settings tab controller for PuTTY's general options, wiring nib controls to the connection model
 * and keeping three session choices mutually exclusive. AwakeFromNib binds the port selector, the
 * password view and its enabled state, then registers for key-value observation on the credential
 * source mode and the three session flags. ObserveValue reacts by toggling login or clearing the
 * other flags, and Release removes those same observers. Two exported properties raise change
 * notifications so the nib's bindings see updates. The port forward buttons add the typed entry
 * to, or remove the selected entry from, an array controller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Credentials;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PuttyGeneralTabViewController")]
    public partial class PuttyGeneralTabViewController : BaseSettingsViewController
    {
		#region Private/Protected Fields

        /// <summary>
        /// Backs the exported loginEnabled key, true only when credentials come from the Fixed
        /// credential source mode.
        /// </summary>
        private bool _localLoginEnabled;
        /// <summary>
        /// Backs the text typed for a new port forward; cleared after each successful add.
        /// </summary>
        private string _portForward;

		#endregion

		#region Constructors

		public PuttyGeneralTabViewController(IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public PuttyGeneralTabViewController(NSCoder coder) : base(coder)
		{
		}

        public PuttyGeneralTabViewController(IConnectionTypeDescriptor descriptor) : 
            base(descriptor, "PuttyGeneralTabViewController", NSBundle.MainBundle)
        {
		}
		
        #endregion

        #region Properties

        public new PuttyGeneralTabView View => (PuttyGeneralTabView)base.View;

        /// <summary>
        /// Wrapped in Will/DidChangeValue so bindings such as the password view's Off binding pick
        /// up every assignment.
        /// </summary>
        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get => _localLoginEnabled;
            set
            {
                this.WillChangeValue(nameof(LoginEnabled));
                _localLoginEnabled = value;
                this.DidChangeValue(nameof(LoginEnabled));
            }
        }
        [Export("portForward")]
        private string PortForward
        {
            get => _portForward;
            set
            {
                this.WillChangeValue(nameof(PortForward));
                _portForward = value;
                this.DidChangeValue(nameof(PortForward));
            }
        }

        #endregion
        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The port selector reads and writes the Putty model's SessionPort, with 22 as its
            // default port.
            psPort.Bind(nameof(PortSelectorView.Port).ToNSString(), ConnectionModel.Putty, nameof(ConnectionModel.Putty.SessionPort), ObjectHelper.NSDictionaryEmpty);
            psPort.DefaultPort = 22;

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // The text field edits this controller's Password key and Off follows LoginEnabled,
            // while the view's own Password binding goes to the model.
            pvPassword.TextField.Bind(nameof(NSTextField.Value).ToNSString(), this, nameof(Password), ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(nameof(RDMPasswordView.Off).ToNSString(), this, nameof(LoginEnabled), ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(nameof(ConnectionModel.Password).ToNSString(), ConnectionModel, nameof(ConnectionModel.Password), ObjectHelper.NSDictionaryEmpty);

            // These observers are registered before the defaults below are written, so forcing
            // UseTheseSettings true also runs the exclusivity logic in ObserveValue; Release
            // removes each one again.
            ConnectionModel.AddObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), NSKeyValueObservingOptions.New, IntPtr.Zero);

            ConnectionModel.Putty.AddObserver(this, (NSString)nameof(ConnectionModel.Putty.UseSession), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Putty.AddObserver(this, (NSString)nameof(ConnectionModel.Putty.UseEmbeddedSession), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Putty.AddObserver(this, (NSString)nameof(ConnectionModel.Putty.UseTheseSettings), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // A null credential source mode leaves login disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Fixed;

            // With neither session option chosen, the entry falls back to its own settings, so one
            // of the three flags is set after load.
            if (!ConnectionModel.Putty.UseSession
                && !ConnectionModel.Putty.UseEmbeddedSession)
            {
                ConnectionModel.Putty.UseTheseSettings = true;
            }

            // ProtocolSupported is false for mosh and telnet and true for any other protocol type.
            ConnectionModel.Putty.ProtocolSupported = ConnectionModel.Connection.Putty.ProtocolType != PuttyProtocolType.mosh &&
                                        ConnectionModel.Connection.Putty.ProtocolType != PuttyProtocolType.telnet;
        }

		/// <summary>
		/// Routes notifications by sender and key; anything not handled here goes to the base
		/// implementation.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (ofObject == ConnectionModel)
            {
                if ((string)keyPath == nameof(ConnectionModel.CredentialSourceModeValue))
                {
                    // The new value is an enum value model; a null or non-Fixed value turns login
                    // off.
                    var credentialValue = change[AppkitConstants.NSKeyValueChangeNewKey] as Scaffolds.EnumValueModel;
                    LoginEnabled = credentialValue != null && credentialValue.Value == (int)CredentialSourceMode.Fixed;
                    return;
                }
            }
            else if(ofObject == ConnectionModel.Putty)
            {
                if ((string)keyPath == nameof(ConnectionModel.Putty.UseSession)
                    || (string)keyPath == nameof(ConnectionModel.Putty.UseEmbeddedSession)
                    || (string)keyPath == nameof(ConnectionModel.Putty.UseTheseSettings))
                {
                    // Only a flag turning on has an effect: it sets the other two to false. Those
                    // writes notify again with false values, which return without further changes,
                    // so the cascade stops after one round. For example, UseSession becoming true
                    // clears UseEmbeddedSession and UseTheseSettings.
                    var newNumber = change[AppkitConstants.NSKeyValueChangeNewKey] as NSNumber;
                    if (newNumber.BoolValue)
                    {
                        switch ((string)keyPath)
                        {
                            case nameof(ConnectionModel.Putty.UseSession):
                                {
                                    ConnectionModel.Putty.UseEmbeddedSession = false;
                                    ConnectionModel.Putty.UseTheseSettings = false;
                                    return;
                                }
                            case nameof(ConnectionModel.Putty.UseEmbeddedSession):
                                {
                                    ConnectionModel.Putty.UseSession = false;
									ConnectionModel.Putty.UseTheseSettings = false;
									return;
                                }
                            
                            case nameof(ConnectionModel.Putty.UseTheseSettings):
                                {
                                    ConnectionModel.Putty.UseSession = false;
                                    ConnectionModel.Putty.UseEmbeddedSession = false;
                                    return;
                                }
                        }
                    }
                    // False values for the three flags end here without reaching the base class.
                    return;
                }
            }
			
            base.ObserveValue(keyPath, ofObject, change, context);
        }
        /// <summary>
        /// Observers are removed only when the base release succeeds; a false result leaves them
        /// registered and is passed back to the caller.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), IntPtr.Zero);

			ConnectionModel.Putty.RemoveObserver(this, (NSString)nameof(ConnectionModel.Putty.UseSession), IntPtr.Zero);
            ConnectionModel.Putty.RemoveObserver(this, (NSString)nameof(ConnectionModel.Putty.UseEmbeddedSession), IntPtr.Zero);
            ConnectionModel.Putty.RemoveObserver(this, (NSString)nameof(ConnectionModel.Putty.UseTheseSettings), IntPtr.Zero);

            return true;
        }
        
		#endregion

		#region Actions

		[Action("butAddPortForwardingClick:")]
        private void AddPortForwardingClick([SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Is a part of the Model")]NSObject sender)
        {
            // A null or empty entry is ignored, so no blank rows are added.
            if (String.IsNullOrEmpty(PortForward))
            {
                return;
            }

            // The entry is appended to the array controller's content; clearing PortForward then
            // empties the field through its binding for the next entry.
            acPortsForward.AddObject(new NSString(PortForward));

            PortForward = String.Empty;
        }

        [Action("butRemovePortForwardingClick:")]
        private void RemovePortForwardingClick([SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Is a part of the Model")]NSObject sender)
        {
            // With nothing selected the click does nothing; otherwise the row at SelectionIndex is
            // removed.
            if (acPortsForward.SelectionIndexes.Count == 0)
            {
                return;
            }

            acPortsForward.RemoveAt((nint)acPortsForward.SelectionIndex);
        }
        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acPortsForward { get; set; }

        [Outlet]
        private PortSelectorView psPort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes each outlet that was connected and clears its reference.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acPortsForward != null)
            {
                acPortsForward.Dispose();
                acPortsForward = null;
            }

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
