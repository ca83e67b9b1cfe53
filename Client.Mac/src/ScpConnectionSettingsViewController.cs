/*
 * Edits the SCP settings of a connection on macOS. AwakeFromNib binds the password, port and proxy
 * controls to ConnectionModel.SCP through Cocoa bindings and starts observing the model's
 * credential source mode. Changes to that mode update LoginEnabled, which in turn enables or
 * disables the SCP password view. OnBeforeOKClick validates the input and writes the private key
 * back into the connection. Release removes the observer that AwakeFromNib added. The paired view
 * class only registers its Cocoa type.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	#region Controllers

	[Register("ScpConnectionSettingsViewController")]
	[EditorForTypeDescriptorAttribute(typeof(NativeScpConnectionTypeDescriptor))]
	public class ScpConnectionSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Backing store for LoginEnabled; AwakeFromNib sets it first and ObserveValue keeps it
		/// current.
		/// </summary>
		private bool __loginEnabled;

		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get
			{
				return __loginEnabled;
			}
			set
			{
				// The WillChangeValue/DidChangeValue pair notifies bindings on loginEnabled, such
				// as the SCP password view's enabled binding.
				WillChangeValue("loginEnabled");
				__loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		#region LocalPath

		/// <summary>
		/// Reads and writes straight through to ConnectionModel.SCP, so no local copy is kept;
		/// btnBrowse assigns through this setter so observers of localPath are notified.
		/// </summary>
		[Export("localPath")]
		public string LocalPath
		{
			get
			{
				return ConnectionModel.SCP.LocalPath;
			}
			set
			{
				WillChangeValue("localPath");
				ConnectionModel.SCP.LocalPath = value;
				DidChangeValue("localPath");
			}
		}

		#endregion

		/// <summary>
		/// Hides the base View with a typed cast, which throws InvalidCastException if the loaded
		/// view is not a ScpConnectionSettingsView.
		/// </summary>
		public new ScpConnectionSettingsView View
		{
			get
			{
				return (ScpConnectionSettingsView)base.View;
			}
		}

		#region Constructors

		public ScpConnectionSettingsViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ScpConnectionSettingsViewController(NSCoder coder)
			: base(coder)
		{
		}

		public ScpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ScpConnectionSettingsViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The agent message shows only while the SSH authentication agent is in use;
			// chkUseSSH_Click keeps it in sync after load.
			cvMessage.Hidden = !ConnectionModel.SCP.UseSshAuthenticationAgent;

			pvSCPPassword.ShowToggleButton = true;
			pvSCPPassword.ShowOptionButton = true;
			// Continuous updates push each keystroke into the model's password instead of waiting
			// for editing to end.
			pvSCPPassword.TextField.Bind(new NSString("value"), ConnectionModel.SCP, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// Enabled state follows this controller's loginEnabled key, so it tracks the
			// credential source mode.
			pvSCPPassword.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			// The negate transformer inverts OverrideCredentials before it reaches isEnabled.
			pvSCPPassword.Bind(new NSString("isEnabled"), ConnectionModel.SCP, "OverrideCredentials", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvSCPPassword.Bind(new NSString("Connection"), ConnectionModel, "connection", ObjectHelper.NSDictionaryEmpty);

			// Port 22, the standard SSH port, is given to the selector as its default before the
			// port binding is made.
			psSCPPort.DefaultPort = 22;
			psSCPPort.Bind(new NSString("Port"),ConnectionModel.SCP, "port", ObjectHelper.NSDictionaryEmpty);

			pvProxyPassword.ShowToggleButton = true;
			pvProxyPassword.ShowOptionButton = true;
			pvProxyPassword.TextField.Bind(new NSString("value"), ConnectionModel.SCP, "proxyPassword", ObjectHelper.NSDictionaryEmpty);
			// The proxy password and proxy port controls are enabled only while EnableProxy is
			// true.
			pvProxyPassword.Bind(new NSString("enabled"), ConnectionModel.SCP, "EnableProxy", ObjectHelper.NSDictionaryEmpty);

			psProxyPort.DefaultPort = 80;
			psProxyPort.Bind(new NSString("enabled"), ConnectionModel.SCP, "EnableProxy", ObjectHelper.NSDictionaryEmpty);
			psProxyPort.Bind(new NSString("Port"), ConnectionModel.SCP, "proxyPort", ObjectHelper.NSDictionaryEmpty);
			pvProxyPassword.Bind(new NSString("Connection"), ConnectionModel, "connection", ObjectHelper.NSDictionaryEmpty);
            
			// The key is built from the connection's SCP data and given the connection-level ID
			// before the view gets it; OnBeforeOKClick copies the edited values back the other
			// way.
			var privateKey = ConnectionModel.Connection.Scp.ToPrivateKey();
			privateKey.PrivateKeyConnectionID = ConnectionModel.Connection.PrivateKeyConnectionID;
			privateKeyView.Initialize(privateKey, this, "PrivateKeyConnectionID");

			// Inherit gives true, while a null mode or any other mode gives false; ObserveValue
			// recomputes this on each change.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Inherit;
            
			// Only new values are requested, and ObserveValue reads them from the change
			// dictionary; Release removes this observer.
			ConnectionModel.AddObserver(this, "CredentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			// Handles only the credential source mode on this controller's model and passes every
			// other notification to the base class.
			if (observed == ConnectionModel && keyPath == "CredentialSourceModeValue")
			{
				// The as cast yields null for a missing value or one that is not an
				// EnumValueModel, and that disables login.
				var mode = (change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel);
				LoginEnabled = (mode != null && mode.Value == (int)CredentialSourceMode.Inherit);	
			}
			else
			{
				base.ObserveValue(keyPath, observed, change, context);
			}
		}

        public override bool OnBeforeOKClick()
        {
			// Base validation runs first, and its failure stops the checks below.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
            
            // A null or empty host shows a validation message and returns before any model change.
            if (string.IsNullOrEmpty(ConnectionModel.SCP.Host))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

			// When the user is prompted each time, the stored password is cleared so none is saved
			// with the connection.
			if (ConnectionModel.SCP.AlwaysAskForPassword)
			{
				ConnectionModel.SCP.Password = string.Empty;
			}

			// After the key view accepts its input, its key ID and key data are copied back to the
			// model and the connection.
			if (!privateKeyView.OnBeforeOKClick()) return false;
			ConnectionModel.PrivateKeyConnectionID = privateKeyView.PrivateKey.DataPrivateKey.PrivateKeyConnectionID;
			ConnectionModel.Connection.Scp.SetPrivateKey(privateKeyView.PrivateKey.DataPrivateKey);

			return true;
        }

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

		    // Runs only after the base release succeeds and undoes the AddObserver made in
		    // AwakeFromNib.
		    ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);

			return true;
		}

		#endregion

		#region Outlets
				
		[Outlet]
		NSView cvMessage { get; set; }

		[Outlet]
		PrivateKeyView privateKeyView { get; set; }
		     
		[Outlet]
		PortSelectorView psProxyPort { get; set; }

		[Outlet]
		PortSelectorView psSCPPort { get; set; }

		[Outlet]
		RDMPasswordView pvProxyPassword { get; set; }

		[Outlet]
		RDMPasswordView pvSCPPassword { get; set; }

		[Outlet]
		NSTextField txtPath { get; set; }

		/// <summary>
		/// Disposes each connected outlet and sets it to null so later code sees null rather than a
		/// disposed object.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (cvMessage != null)
			{
				cvMessage.Dispose();
				cvMessage = null;
			}

			if (psProxyPort != null)
			{
				psProxyPort.Dispose();
				psProxyPort = null;
			}

			if (psSCPPort != null)
			{
				psSCPPort.Dispose();
				psSCPPort = null;
			}

			if (pvProxyPassword != null)
			{
				pvProxyPassword.Dispose();
				pvProxyPassword = null;
			}

			if (pvSCPPassword != null)
			{
				pvSCPPassword.Dispose();
				pvSCPPassword = null;
			}

			if (txtPath != null)
			{
				txtPath.Dispose();
				txtPath = null;
			}

			if (privateKeyView != null)
			{
				privateKeyView.Dispose();
				privateKeyView = null;
			}
		}

		#endregion

		#region Actions

		[Action("btnBrowse_Click:")]
		void btnBrowse(NSObject sender)
		{
			// The panel lets the user choose folders only, not files.
			var openDialog = new NSOpenPanel();
			openDialog.CanChooseFiles = false;
			openDialog.CanChooseDirectories = true;

			openDialog.BeginSheet(View.Window, delegate(nint result)
			{                
				// With no URL selected, LocalPath is left unchanged.
				if (openDialog.Url == null)
				{
					return;
				}                
				LocalPath = openDialog.Url.RelativePath;
			});
		}

		[Action("butBrowseLogFileClick:")]
		void butBrowseLogFileClick(NSObject sender)
		{
			// The callback writes the chosen save path into the SCP log path.
			DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true,
				path => ConnectionModel.SCP.LogPath = path);
		}

		[Action("butProxyBrowseClick:")]
		void butProxyBrowseClick(NSObject sender)
		{
			// A null host selection leaves the proxy URL unchanged.
			var url = Kernel.UIService.SelectHost(null);
			if (url != null)
			{
				ConnectionModel.SCP.ProxyUrl = url;
			}
		}

		[Action("butSCPBrowseClick:")]
		void butSCPBrowseClick(NSObject sender)
		{
			// A null host selection leaves the SCP host unchanged.
			var url = Kernel.UIService.SelectHost(null);
			if (url != null)
			{
				ConnectionModel.SCP.Host = url;
			}
		}

		[Action("chkUseSSH_Click:")]
		void chkUseSSH_Click(NSObject sender)
		{
			var chkBtn = (NSButton) sender;
			// The checkbox state sets both the model flag and the message visibility, the same
			// pairing AwakeFromNib makes on load.
			ConnectionModel.SCP.UseSshAuthenticationAgent = chkBtn.State == NSCellStateValue.On;

			cvMessage.Hidden = chkBtn.State != NSCellStateValue.On;
		}

        #endregion
	}
	#region Views

	/// <summary>
	/// Registers the view type so the nib can create it from a handle or a coder.
	/// </summary>
	[Register ("ScpConnectionSettingsView")]
	public class ScpConnectionSettingsView : BaseView
	{
		#region Constructors

		public ScpConnectionSettingsView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ScpConnectionSettingsView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}

	#endregion
}

#endregion
