/*
 * Edits the PuTTY General tab: port, password, session mode and the port forwarding list, all
 * backed by ConnectionModel.Putty. AwakeFromNib binds the controls, registers key-value observers
 * on the credential source and on the three session-mode flags, and then sets the initial login
 * and protocol state. ObserveValue then keeps login availability in step with the credential
 * source and keeps the three flags mutually exclusive. Release removes exactly the observers that
 * AwakeFromNib added, so the two must stay paired. The add and remove actions edit the forwarding
 * list through its array controller.
 */
using System;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PuttyGeneralTabViewController")]
	public partial class PuttyGeneralTabViewController : BaseSettingsViewController
	{
		public PuttyGeneralTabViewController (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public PuttyGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        public PuttyGeneralTabViewController(IConnectionTypeDescriptor descriptor) 
	        : base(descriptor, nameof(PuttyGeneralTabViewController), NSBundle.MainBundle)
        {
        }
	    
	    

	    public new PuttyGeneralTabView View => (PuttyGeneralTabView)base.View;        


        #region Ui Binding

        /// <summary>
        /// Exposed to key-value coding so the password field's enabled state can bind to it; the
        /// setter brackets the change with will/did notifications so that binding updates.
        /// </summary>
        [Export("loginEnabled")]
        private bool LoginEnabled
        {
	        get => _loginEnabled;
	        set
	        {
		        WillChangeValue(nameof(LoginEnabled));
		        _loginEnabled = value;
		        DidChangeValue(nameof(LoginEnabled));
	        }
        }

		
        private bool _loginEnabled;
        
        /// <summary>
        /// Holds the port forwarding text being entered; the setter notifies observers, so anything
        /// bound to portForward sees the reset after an add.
        /// </summary>
        [Export("portForward")]
        private string PortForward
        {
	        get => _portForward;
	        set
	        {
		        WillChangeValue(nameof(PortForward));
		        _portForward = value;
		        DidChangeValue(nameof(PortForward));
	        }
        }
        
        private string _portForward;

        #endregion

        #region Ui Outlats

        [Outlet]
        private NSArrayController acPortsForward { get; set; }

        [Outlet]
        private PortSelectorView psPort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes each outlet and nulls it, so a repeated call skips the ones already released.
        /// </summary>
        void ReleaseDesignerOutlets()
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

        #region View life cycle
        
        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();
	        
	        psPort.Bind("port", ConnectionModel.Putty, "port", null);
	        psPort.DefaultPort = 22;

	        pvPassword.ShowOptionButton = true;
	        pvPassword.ShowToggleButton = true;

	        // The password text follows the model, its enabled state follows LoginEnabled, and the
	        // whole password view hides when the model's alwaysAskForPassword is set.
	        pvPassword.TextField.Bind("Value", ConnectionModel.Putty, "password", null);
	        pvPassword.TextField.Bind("TextFieldEnabled", this, "loginEnabled", null);
	        pvPassword.Bind("Hidden", ConnectionModel.Putty, "alwaysAskForPassword", null);
	        
	        // Observers are registered before the defaults below are written, so the
	        // UseTheseSettings default already passes through ObserveValue and clears the other
	        // two flags.
	        ConnectionModel.AddObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), NSKeyValueObservingOptions.New, IntPtr.Zero);

	        ConnectionModel.Putty.AddObserver(this, nameof(ConnectionModel.Putty.UseTheseSettings), NSKeyValueObservingOptions.New, IntPtr.Zero);
	        ConnectionModel.Putty.AddObserver(this, nameof(ConnectionModel.Putty.UseSession), NSKeyValueObservingOptions.New, IntPtr.Zero);
	        ConnectionModel.Putty.AddObserver(this, nameof(ConnectionModel.Putty.UseEmbeddedSession), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Initial value for the observer-driven flag: it is enabled only when the credential
            // source is the connection itself, and a null mode gives false.
            LoginEnabled = (ConnectionModel.CredentialSourceModeValue?.Value == (long) CredentialSourceMode.CredentialSourceModeConnection);
	        // With neither session option chosen, direct settings become the default, so after
	        // load one of the three modes is selected.
	        if (!ConnectionModel.Putty.UseSession  && !ConnectionModel.Putty.UseEmbeddedSession)
	        {
		        ConnectionModel.Putty.UseTheseSettings = true;
	        }

	        // Protocol options apply only to concrete protocols; Auto and Local both give false.
	        ConnectionModel.Putty.ProtocolSupported = ConnectionModel.Connection.Putty.ProtocolType != PuttyProtocolType.Auto &&
	                                                  ConnectionModel.Connection.Putty.ProtocolType != PuttyProtocolType.Local;

        }
        
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
	        if (ofObject == ConnectionModel)
	        {
		        if (keyPath == nameof(ConnectionModel.CredentialSourceModeValue))
		        {
			        // A missing or non-enum new value disables login, the same as any mode other
			        // than the connection's own.
			        var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
			        
			        LoginEnabled = (newValue != null && newValue.Value == (long)CredentialSourceMode.CredentialSourceModeConnection);
					return;
		        }
	        }
	        else if (ofObject == ConnectionModel.Putty)
	        {
		        if (keyPath == nameof(ConnectionModel.Putty.UseTheseSettings) || keyPath == nameof(ConnectionModel.Putty.UseEmbeddedSession)
		                                                                      || keyPath == nameof(ConnectionModel.Putty.UseSession))
		        {
			        var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as NSNumber;
			        bool value = newValue.BoolValue;
			        
			        // Only a flag turning true clears the other two. Those clears come back here
			        // with false and do nothing, so the exchange stops after one round. Example:
			        // setting UseSession to true clears UseEmbeddedSession and UseTheseSettings,
			        // and their false notifications are ignored.
			        if (value)
			        {
				        switch (keyPath)
				        {
					        case nameof(ConnectionModel.Putty.UseTheseSettings):
					        {
						        ConnectionModel.Putty.UseEmbeddedSession = false;
						        ConnectionModel.Putty.UseSession = false;
						        break;
					        }
					        case nameof(ConnectionModel.Putty.UseEmbeddedSession):
					        {
						        ConnectionModel.Putty.UseSession = false;
						        ConnectionModel.Putty.UseTheseSettings = false;
						        break;
					        }
					        case nameof(ConnectionModel.Putty.UseSession):
					        {
						        ConnectionModel.Putty.UseEmbeddedSession = false;
						        ConnectionModel.Putty.UseTheseSettings = false;
						        break;
					        }
				        }
			        }
			        
			        // Handled keys return without calling the base; the base is reached only for
			        // other keys or objects.
			        return;
		        }
	        }
		        
	        base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool Release()
        {
	        // When the base declines to release, the observers stay registered and false is passed
	        // on.
	        if(!base.Release())
		        return false;
	        
	        // Each removal matches an AddObserver call in AwakeFromNib by object and key.
	        ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceModeValue));
	        
	        ConnectionModel.Putty.RemoveObserver(this, nameof(ConnectionModel.Putty.UseTheseSettings));
	        ConnectionModel.Putty.RemoveObserver(this, nameof(ConnectionModel.Putty.UseEmbeddedSession));
	        ConnectionModel.Putty.RemoveObserver(this, nameof(ConnectionModel.Putty.UseSession));
	        
	        return true;
        }

        #endregion

        
        #region Actions

        [Action("butAddPortForwardingClick:")]
        private void butAddPortForwardingClick(NSObject sender)
        {
	        // Empty input is ignored; otherwise the text is appended as a string entry and the
	        // input is cleared for the next one.
	        if (string.IsNullOrEmpty(PortForward))
		        return;
	        
	        acPortsForward.AddObject(new NSString(PortForward));
	        PortForward = string.Empty;
        }

        [Action("butRemovePortForwardingClick:")]
        private void butRemovePortForwardingClick(NSObject sender)
        {
	        // A negative selection index means there is nothing to remove.
	        if (acPortsForward.SelectionIndex < 0)
		        return;
	        
	        acPortsForward.RemoveAt((nint)acPortsForward.SelectionIndex);
        }

        #endregion
    }
}
