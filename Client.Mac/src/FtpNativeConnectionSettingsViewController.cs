/*
 * Edits the FTP part of a connection model for the Mac settings screen. AwakeFromNib binds the
 * password, port and key controls to the model's FTP object and starts observing the model's
 * CredentialSourceMode to drive LoginEnabled. The button actions write chosen folders, log files
 * and hosts into the same FTP object. OnBeforeOKClick validates before the dialog closes. Release
 * removes the observer that AwakeFromNib added, so the two calls must pair up. The two view
 * classes only forward their constructors to BaseView.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Foundation;
	using AppKit;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.Utils.Mac;
	using Client;
	using Client.Controls;
	using Client.Scaffolds;
	using Core;
	using Core.Localization;

	/// <summary>
	/// View backing the FTP settings nib; it declares no outlets, so its ReleaseDesignerOutlets has
	/// nothing to free.
	/// </summary>
	[Register("FtpNativeConnectionSettingsView")]
	public class FtpNativeConnectionSettingsView : BaseView
	{
		public FtpNativeConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public FtpNativeConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("FtpNativeConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(NativeFtpConnectionTypeDescriptor))]
	public class FtpNativeConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Constructors
		public FtpNativeConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FtpNativeConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib named after this class from the main bundle, so the nib file name must
		/// match the class name.
		/// </summary>
		public FtpNativeConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(FtpNativeConnectionSettingsViewController), NSBundle.MainBundle)
		{
		}
		#endregion

		/// <summary>
		/// Backing field for LoginEnabled, set in AwakeFromNib and ObserveValue.
		/// </summary>
		private bool _loginEnabled = false;

		#region Outlets
		/// <summary>
		/// Shown only while the SSH authentication agent option is on; chkUseSSH_Click and
		/// AwakeFromNib keep it in step with the model flag.
		/// </summary>
		[Outlet]
		private NSView cvMessage { get; set; }
		[Outlet]
		private PrivateKeyView pkSSHPrivateKey { get; set; }
		[Outlet]
		private PortSelectorView psFTPPort { get; set; }
		[Outlet]
		private PortSelectorView psProxyPort { get; set; }
		[Outlet]
		private PortSelectorView psSSHPort { get; set; }
		[Outlet]
		private RDMPasswordView pvFTPPassword { get; set; }
		[Outlet]
		private RDMPasswordView pvProxyPassword { get; set; }
		[Outlet]
		private RDMPasswordView pvSSHPassword { get; set; }
		[Outlet]
		private NSTextField txtPath { get; set; }
		#endregion

		#region Action
		[Action("btnBrowse_Click:")]
		private void btnBrowse_Click(NSObject sender)
		{
			var folderBrowser = new NSOpenPanel();
			folderBrowser.CanChooseFiles = false;
			folderBrowser.CanChooseDirectories = true;
			// The result code is not checked; only a null Url is skipped.
			folderBrowser.BeginSheet(this.View.Window, delegate (nint result)
			{
				var url = folderBrowser.Url;
				if (url == null)
				{
					return;
				}
				// Assigning through LocalPath rather than the model raises the localPath change
				// notifications, so bound observers refresh.
				LocalPath = url.RelativePath;
			});

		}

		[Action("butBrowseLogFileClick:")]
		private void butBrowseLogFileClick(NSObject sender)
		{
			// The callback stores the chosen file name in the model's LogPath.
			DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true,
							  filename =>
							  {
								  ConnectionModel.FTP.LogPath = filename;
							  });
		}

		[Action("butFTPBrowseClick:")]
		private void butFTPBrowseClick(NSObject sender)
		{
			// A null result leaves the current host unchanged; the proxy and SSH actions below
			// follow the same rule.
			var selected = Kernel.UIService.SelectHost();
			if (selected != null)
			{
				ConnectionModel.FTP.Host = selected;
			}
		}

		[Action("butProxyBrowseClick:")]
		private void butProxyBrowseClick(NSObject sender)
		{
			var selected = Kernel.UIService.SelectHost();
			if (selected != null)
			{
				ConnectionModel.FTP.ProxyUrl = selected;
			}
		}

		[Action("butSSHBrowseClick:")]
		private void butSSHBrowseClick(NSObject sender)
		{
			var selected = Kernel.UIService.SelectHost();
			if (selected != null)
			{
				ConnectionModel.FTP.FtpSshHost = selected;
			}
		}

		[Action("chkUseSSH_Click:")]
		private void chkUseSSH_Click(NSObject sender)
		{
			NSButton button = (NSButton)sender;

			// Updates the model flag and the message visibility together from the checkbox state.
			ConnectionModel.FTP.UseSshAuthenticationAgent = button.State == NSCellStateValue.On;
			this.cvMessage.Hidden = button.State != NSCellStateValue.On;
		}
		#endregion

		/// <summary>
		/// Disposes each outlet and clears it; the null checks let the method run again without
		/// failing on outlets already freed.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (cvMessage != null)
			{
				cvMessage.Dispose();
				cvMessage = null;
			}

			if (pkSSHPrivateKey != null)
			{
				pkSSHPrivateKey.Dispose();
				pkSSHPrivateKey = null;
			}

			if (psFTPPort != null)
			{
				psFTPPort.Dispose();
				psFTPPort = null;
			}

			if (psProxyPort != null)
			{
				psProxyPort.Dispose();
				psProxyPort = null;
			}

			if (psSSHPort != null)
			{
				psSSHPort.Dispose();
				psSSHPort = null;
			}

			if (pvFTPPassword != null)
			{
				pvFTPPassword.Dispose();
				pvFTPPassword = null;
			}

			if (pvProxyPassword != null)
			{
				pvProxyPassword.Dispose();
				pvProxyPassword = null;
			}

			if (pvSSHPassword != null)
			{
				pvSSHPassword.Dispose();
				pvSSHPassword = null;
			}

			if (txtPath != null)
			{
				txtPath.Dispose();
				txtPath = null;
			}
		}

		/// <summary>
		/// Key-value compliant wrapper, so observers of localPath are told when the value changes.
		/// </summary>
		[Export("localPath")]
		public string LocalPath
		{
			get { return ConnectionModel.FTP.LocalPath; }
			set
			{
				WillChangeValue("localPath");
				ConnectionModel.FTP.LocalPath = value;
				DidChangeValue("localPath");
			}
		}

		/// <summary>
		/// Exported so the FTP password view's LoginOverride binding can follow this value.
		/// </summary>
		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get { return _loginEnabled; }
			set
			{
				WillChangeValue("loginEnabled");
				_loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		/// <summary>
		/// Hides the base View with a cast, which throws InvalidCastException if the loaded view is
		/// of another type.
		/// </summary>
		public new FtpNativeConnectionSettingsView View => (FtpNativeConnectionSettingsView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.pvFTPPassword.ShowToggleButton = true;
			this.pvFTPPassword.ShowOptionButton = true;
			this.cvMessage.Hidden = !this.ConnectionModel.FTP.UseSshAuthenticationAgent;

			// Continuous updating pushes each keystroke to the model instead of waiting for the
			// field to end editing.
			this.pvFTPPassword.TextField.Bind("value", ConnectionModel.FTP, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			this.pvFTPPassword.Bind("LoginOverride", this, "loginEnabled", null);
			// hidden is bound to the negated alwaysAskForPassword while visible is bound to it
			// directly.
			this.pvFTPPassword.Bind("hidden", ConnectionModel.FTP, "alwaysAskForPassword",	NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			this.pvFTPPassword.Bind("visible", ConnectionModel.FTP,	"alwaysAskForPassword", null);
			// Default ports are 21 for FTP, 22 for SSH and 3128 for the proxy.
			this.psFTPPort.DefaultPort = 21;
			this.psFTPPort.Bind("port", ConnectionModel.FTP, "port", null);

			// Only pvSSHPassword is null-checked; psSSHPort and pkSSHPrivateKey are used inside
			// the block as if present whenever it is.
			if (this.pvSSHPassword != null)
			{
				this.pvSSHPassword.ShowToggleButton = true;
				this.pvSSHPassword.ShowOptionButton = true;

				this.pvSSHPassword.TextField.Bind("value", ConnectionModel.FTP, "SSHPassword", null);
				this.pvSSHPassword.Bind("LoginOverride", ConnectionModel.FTP, "useSshAuthenticationAgent", null);
				this.pvSSHPassword.Bind("visible", ConnectionModel.FTP, "ftpSshAlwaysAskForPassword", null);
				this.psSSHPort.DefaultPort = 22;
				this.psSSHPort.Bind("visible", ConnectionModel.FTP, "useSshAuthenticationAgent", null);
				this.psSSHPort.Bind("port", ConnectionModel.FTP, "ftpSshPort", null);

				pkSSHPrivateKey.Bind("visible", ConnectionModel.FTP, "useSshAuthenticationAgent", null);
				pkSSHPrivateKey.Initialize(this, "IsSSHPasswordOverride", "SshUseKey", "SshKeyPassphrase");
			}

			this.pvProxyPassword.ShowToggleButton = true;
			this.pvProxyPassword.ShowOptionButton = true;

			this.pvProxyPassword.TextField.Bind("value", ConnectionModel.FTP, "proxyPassword", null);
			this.pvProxyPassword.Bind("LoginOverride", ConnectionModel.FTP, "HasProxy", null);
			this.pvProxyPassword.Bind("visible", ConnectionModel.FTP, "proxyAlwaysAskForPassword", null);

			this.psProxyPort.DefaultPort = 3128;
			this.psProxyPort.Bind("visible", ConnectionModel.FTP, "HasProxy", null);
			this.psProxyPort.Bind("port", ConnectionModel.FTP, "proxyPort", null);

			// Sets the starting value before observation begins: true only when the credential
			// source is present and equals Self, otherwise false.
			this.LoginEnabled = (ConnectionModel.CredentialSourceModeValue != null) && (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Self);
			// Release removes this observer with the same key path and context.
			ConnectionModel.AddObserver(this, "CredentialSourceMode", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, nint context)
		{
			// Handles only CredentialSourceMode changes from the connection model; anything else
			// goes to the base class. For example, a new value that is not an EnumValueModel gives
			// null and turns LoginEnabled off.
			if (ofObject == ConnectionModel)
			{
				if (keyPath == "CredentialSourceMode")
				{
					var newCredSourceMode = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
					this.LoginEnabled = (newCredSourceMode != null)
										&& (newCredSourceMode.Value == (int)CredentialSourceMode.Self);
					return;
				}
			}
			base.ObserveValue(keyPath, ofObject, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			// Checks run in order, with the first failure stopping the rest: base validation, the
			// private key view, then the host. For example, a host of "  " is whitespace, shows
			// the required message and returns false.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!this.pkSSHPrivateKey.OnBeforeOKClick())
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(this.ConnectionModel.FTP.Host))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			// The password is cleared only after every check passes, so a failed validation leaves
			// the typed password in place.
			if (ConnectionModel.FTP.AlwaysAskForPassword)
			{
				ConnectionModel.FTP.Password = string.Empty;
			}
			return true;
		}

		public override bool Release()
		{
			// The observer is removed only when the base release succeeds; otherwise false is
			// returned and it stays registered.
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.RemoveObserver(this, "CredentialSourceMode", IntPtr.Zero);
			return true;
		}
	}

	/// <summary>
	/// View class with only forwarding constructors and an empty ReleaseDesignerOutlets.
	/// </summary>
	[Register("EmbeddedFileExplorerView")]
	public class EmbeddedFileExplorerView : BaseView
	{

		public EmbeddedFileExplorerView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedFileExplorerView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
