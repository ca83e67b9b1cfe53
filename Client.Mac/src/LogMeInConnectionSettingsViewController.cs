/*
 * Edits the LogMeIn settings of a connection, with two password views: one for the portal login
 * and one for the host login. AwakeFromNib registers observers on the LogMeIn settings and on the
 * connection, then binds the password views to the model's password keys. ObserveValue keeps the
 * derived flags in step: the portal custom-credentials flag, the Safari and hide-script-errors
 * flags, the browser forced to Safari in embedded mode, and LoginEnabled from the credential
 * source mode. Release removes every observer added in AwakeFromNib, but only after the base
 * release succeeds.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("LogMeInConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(LogMeInConnectionTypeDescriptor))]
	public class LogMeInConnectionSettingsViewController : BaseSettingsViewController
	{
		public LogMeInConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}
        
		[Export("initWithCoder:")]
		public LogMeInConnectionSettingsViewController (NSCoder coder) : base(coder)
		{

		}

		public LogMeInConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "LogMeInConnectionSettingsView", NSBundle.MainBundle)
		{
			
		}
        
		[Outlet]
		RDMPasswordView pvHostLoginPassword { get; set; }
        
		[Outlet]
		RDMPasswordView pvPortalLoginPassword { get; set; }

		/// <summary>
		/// The setter raises the change notifications by hand, so the host password view, whose
		/// "enabled" is bound to this key, follows it.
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
		
		[Action("butCredentialSessionClick:")]
		void OnButCredentialSessionClick(NSObject sender)
		{
			// A null result means nothing was chosen, so the dashboard credential is left as it
			// was.
			var connection = ActionManager.BrowseCredentials(null);
			if (connection != null)
			{
				// The chosen connection is wrapped in a new ConnectionModel before it is stored as
				// the dashboard credential.
				ConnectionModel.LogMeIn.DashboardCredentialConnection = new ConnectionModel(connection);
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (pvHostLoginPassword != null)
			{
				pvHostLoginPassword.Dispose();
				pvHostLoginPassword = null;
			}

			if (pvPortalLoginPassword != null)
			{
				pvPortalLoginPassword.Dispose();
				pvPortalLoginPassword = null;
			}
		}
		
		public LogMeInConnectionSettingsView View { get { return (LogMeInConnectionSettingsView)base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The Initial option fires ObserveValue right away for these three keys, so the
			// derived flags are set before the bindings below are made.
			ConnectionModel.LogMeIn.AddObserver(this, "isPortalCustomCredentials".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			ConnectionModel.LogMeIn.AddObserver(this, "webBrowserValue".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			ConnectionModel.AddObserver(this, "isEmbeddedInRDM".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			// The credential-mode observer uses only New and does not fire at registration, so the
			// starting value is computed here first.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.UseCredentialConnection;
			ConnectionModel.AddObserver(this, "credentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

			pvPortalLoginPassword.Bind("credential", ConnectionModel.LogMeIn, "loginPassword", ObjectHelper.NSDictionaryEmpty);
			pvPortalLoginPassword.Bind("value", ConnectionModel.LogMeIn, "loginPassword", ObjectHelper.NSDictionaryEmpty);
			// The portal password view's custom mode follows the isPortalCustomCredentials flag
			// kept by ObserveValue.
			pvPortalLoginPassword.Bind("isCustomEnabled", ConnectionModel.LogMeIn, "isPortalCustomCredentials", ObjectHelper.NSDictionaryEmpty);
			
			pvPortalLoginPassword.ShowOptionButton = true;
			pvPortalLoginPassword.ShowToggleButton = true;
			
			pvPortalLoginPassword.TextField.Bind("value", ConnectionModel.LogMeIn, "loginPassword", ObjectHelper.NSDictionaryEmpty);
			pvPortalLoginPassword.Bind("value", ConnectionModel.LogMeIn, "loginPassword", ObjectHelper.NSDictionaryEmpty);
			
			pvHostLoginPassword.Bind("credential", ConnectionModel.LogMeIn, "hostLoginPassword", ObjectHelper.NSDictionaryEmpty);
			// Host login entry is enabled only while the credential source mode is "use credential
			// connection".
			pvHostLoginPassword.Bind("enabled", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);

			pvHostLoginPassword.ShowOptionButton = true;
			pvHostLoginPassword.ShowToggleButton = true;
			
			
			pvHostLoginPassword.TextField.Bind("value", ConnectionModel.LogMeIn, "hostLoginPassword", ObjectHelper.NSDictionaryEmpty);
			pvHostLoginPassword.Bind("credential", ConnectionModel.LogMeIn, "hostLoginPassword", ObjectHelper.NSDictionaryEmpty);
		}

		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			// The flag is derived from the stored dashboard credential ID: a null or empty ID
			// gives true (custom credentials), any ID gives false.
			if (keyPath == ("isPortalCustomCredentials".ToNSString()))
			{
				if (control == ConnectionModel.LogMeIn)
				{
					ConnectionModel.LogMeIn.IsPortalCustomCredentials = string.IsNullOrEmpty(ConnectionModel.LogMeIn.DashboardCredentialConnectionID);
					return;
				}
			}
			else if (keyPath == "webBrowserValue".ToNSString())
			{
				if (control == ConnectionModel.LogMeIn)
				{
					// WebBrowserValue is read without a null check, so a browser must be selected.
					// Script errors can be hidden only when the connection is embedded and Safari
					// is chosen; embedded with any other browser gives false.
					ConnectionModel.LogMeIn.IsSafariBrowser = ConnectionModel.LogMeIn.WebBrowserValue.Value == (int)WebBrowserApplication.Safari;
					ConnectionModel.LogMeIn.CanHideScriptErrors = ConnectionModel.EmbeddedMode && ConnectionModel.LogMeIn.WebBrowserValue.Value == (int)WebBrowserApplication.Safari;
					return;
				}
			}
			else if (keyPath == "isEmbeddedInRDM".ToNSString())
			{
				if (control == ConnectionModel)
				{
					// Recomputed here too, because this flag depends on embedded mode as well as
					// on the browser.
					ConnectionModel.LogMeIn.CanHideScriptErrors = ConnectionModel.EmbeddedMode && ConnectionModel.LogMeIn.WebBrowserValue.Value == (int)WebBrowserApplication.Safari;
					if (ConnectionModel.EmbeddedMode)
					{
						// In embedded mode the browser is forced to the Safari entry of the list;
						// if the list has no Safari entry, FirstOrDefault sets it to null.
						ConnectionModel.LogMeIn.WebBrowserValue = ConnectionModel.LogMeIn.WebBrowsers.ToManagedArray<EnumValueModel>().FirstOrDefault(webBrowser => webBrowser.Value == (int)WebBrowserApplication.Safari);
					}
					return;
				}
			}
			else if (control == ConnectionModel)
			{
				if (keyPath == "credentialSourceModeValue")
				{
					// If the new mode is missing or not an EnumValueModel, host login is disabled.
					var newState = change[AppkitConstants.NSKeyValueChangeNewKey as NSString] as EnumValueModel;
					LoginEnabled = (newState != null && newState.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.UseCredentialConnection);
					return;
				}
			}
			
			// Unmatched keys, and matched keys from any other object, go to the base handler.
			base.ObserveValue(keyPath, control, change, context);
		}
		
		public override bool Release()
		{
			if (!base.Release()) return false;

			// These are the same four keys and objects registered in AwakeFromNib, each removed
			// once.
			ConnectionModel.LogMeIn.RemoveObserver(this, "isPortalCustomCredentials", IntPtr.Zero);
			ConnectionModel.LogMeIn.RemoveObserver(this, "webBrowserValue", IntPtr.Zero);
			ConnectionModel.RemoveObserver(this, "isEmbeddedInRDM", IntPtr.Zero);
			ConnectionModel.RemoveObserver(this, "credentialSourceModeValue", IntPtr.Zero);
			
			return true;
		}
	}
	
}
