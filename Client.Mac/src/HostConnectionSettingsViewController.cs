/*
 * Edits the host details of a connection: the host name, the template list and a password field.
 * The password view's text is bound to the host password, and LoginEnabled tracks whether the
 * credential source mode is "use credential connection". AwakeFromNib sets LoginEnabled once by
 * hand and then registers for changes to that mode, ObserveValue recomputes it on each change, and
 * Release removes the observer after the base release succeeds.
 */
using System;
using Foundation;
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HostConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(HostConnectionTypeDescriptor))]
    public partial class HostConnectionSettingsViewController : BaseSettingsViewController
    {
        public HostConnectionSettingsViewController (IntPtr handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public HostConnectionSettingsViewController (NSCoder coder) : base(coder)
        {
        }

        public HostConnectionSettingsViewController(IConnectionTypeDescriptor descriptor): base(descriptor, "HostConnectionSettingsView", NSBundle.MainBundle)
        {
        }
        
        [Outlet]
        RDMPasswordView pvPassword { get; set; }

		[Action("butBrowseHostClick:")]
		void OnbutBrowseHostClick(NSObject sender)
		{
			// A null result leaves the current host unchanged.
			string host = Kernel.UIService.SelectHost(null);
			if (host != null)
			{
				ConnectionModel.HostDetails.Host = host;
			}
		}
		
		[Action("butSelectTemplateClick:")]
		void OnbutSelectTemplateClick(NSObject sender)
		{
			// A null or empty selection keeps the existing template list instead of clearing it.
			var templateIDs = TemplateManager.SelectTemplatesID();

			if (templateIDs != null && templateIDs.Length > 0)
			{
				ConnectionModel.HostDetails.TemplateIDList = templateIDs;
			}
		}
		
		/// <summary>
		/// The setter raises the change notifications by hand, so views bound to "loginEnabled"
		/// refresh whenever it is assigned.
		/// </summary>
		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get { return _loginEnabled; }
			set { WillChangeValue("loginEnabled"); _loginEnabled = value; DidChangeValue("loginEnabled"); }
		}
		/// <summary>
		/// Starts true until AwakeFromNib computes the real value.
		/// </summary>
		private bool _loginEnabled = true;

		public HostConnectionSettingsView View { get { return (HostConnectionSettingsView)base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The observer below uses only the New option, so no callback fires at registration;
			// the starting value has to be computed here.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.UseCredentialConnection;
			ConnectionModel.AddObserver(this, "credentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			pvPassword.TextField.Bind("value", ConnectionModel.HostDetails, "password", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind("value", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind("credential", ConnectionModel.HostDetails, "password", ObjectHelper.NSDictionaryEmpty);

			// Seeds the template count from the current list, so TemplateIDList must not be null
			// here.
			ConnectionModel.HostDetails.SetTemplatesNumber(ConnectionModel.HostDetails.TemplateIDList.Length);
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (ofObject == ConnectionModel)
			{
				if (keyPath == "credentialSourceModeValue")
				{
					// The new mode comes from the change dictionary; if it is missing or not an
					// EnumValueModel, login is disabled.
					var newState = change[AppkitConstants.NSKeyValueChangeNewKey as NSString] as EnumValueModel;
					LoginEnabled = (newState != null && newState.Value == (int)CredentialSourceMode.UseCredentialConnection);
					return;
				}
			}

			// Any other key or object falls through to the base handler.
			base.ObserveValue(keyPath, ofObject, change, context);
		}

		public override bool Release()
		{
			if (!base.Release()) return false;
			
			// The observer is removed only when the base release succeeds, matching the
			// registration made in AwakeFromNib.
			ConnectionModel.RemoveObserver(this, "credentialSourceModeValue", IntPtr.Zero);

			return true;
		}
	}
}
