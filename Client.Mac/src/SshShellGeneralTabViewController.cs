/*
 * General tab for SSH shell settings: it binds a port selector and a password view to the model's
 * Putty settings and tracks whether default credentials are in use. AwakeFromNib reads the
 * credential source mode and starts observing it, ObserveValue keeps the flag current, and Release
 * removes the observer. On OK it first clears credential fields the mode does not use, then runs
 * base validation, then requires a host for new connections and a login name whenever a password
 * is set.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshShellGeneralTabViewController")]
	public class SshShellGeneralTabViewController : BaseSettingsViewController
	{		
		/// <summary>
		/// True means the model's credential source mode has value 0; AwakeFromNib overwrites this
		/// initial value.
		/// </summary>
		private bool mUseDefaultCredentials = true;

		public SshShellGeneralTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SshShellGeneralTabViewController(NSCoder coder) : base(coder)
		{
		}

		public SshShellGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SshShellGeneralTabView", NSBundle.MainBundle)
		{
		}

		[Outlet]
		PortSelectorView psPort { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }
		
		[Action("butBrowseClick:")]
		private void onButtonBrowseClick(NSObject sender)
		{
			// Only a non-null result replaces the host, so a dismissed picker leaves it unchanged.
			var host = Kernel.UIService.SelectHost(null);

			if (host != null)
			{
				ConnectionModel.Putty.Host = host;
			}
		}

		void ReleaseDesignerOutlets()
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
		
		[Export("disabledSharedPassword")]
		public bool DisabledSharedPassword => Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;

		[Export("puttyPort")]
		public NSNumber PuttyPort
		{
			get => (NSNumber)ConnectionModel.Putty.Port;
			// A null value leaves the port unchanged, though the change notifications still fire.
			set
			{
				WillChangeValue("PuttyPort");
				if (value != null)
				{
					ConnectionModel.Putty.Port = value.Int32Value;
				}
				DidChangeValue("PuttyPort");
			}
		}

		[Export("useDefaultCredentials")]
		public bool UseDefaultCredentials
		{
			get => mUseDefaultCredentials;
			set
			{
				WillChangeValue("UseDefaultCredentials");
				mUseDefaultCredentials = value;
				DidChangeValue("UseDefaultCredentials");
			}
		}

		public SshShellGeneralTabView View => (SshShellGeneralTabView)base.View;
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			ConnectionModel.AddObserver(this, "CredentialSourceMode", NSKeyValueObservingOptions.New, IntPtr.Zero);

			// A null mode value gives null == 0, which is false, so default credentials start off.
			UseDefaultCredentials = ConnectionModel.CredentialSourceModeValue?.Value == 0;

			// The selector edits the port through PuttyPort and shows 22 as its default.
			psPort.Bind("PortString", this, "PuttyPort", ObjectHelper.NSDictionaryEmpty);
			psPort.DefaultPort = 22;
			
			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			pvPassword.TextField.Bind("Value", ConnectionModel.Putty, "Password", ObjectHelper.NSDictionaryEmpty);
			pvPassword.TextField.Bind("TextFieldEnabled", this, "UseDefaultCredentials", ObjectHelper.NSDictionaryEmpty);
			// The negate transformer hides the field when UseDefaultCredentials is false.
			pvPassword.TextField.Bind("Hidden", this, "UseDefaultCredentials", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName,AppkitConstants.NSValueTransformerNameBindingOption));
			// A second binding ties the same Hidden property to the negated AlwaysAskForPassword
			// flag.
			pvPassword.TextField.Bind("Hidden", ConnectionModel.Putty, "AlwaysAskForPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName,AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.Bind("Hidden", ConnectionModel, "Hidden", ObjectHelper.NSDictionaryEmpty);
			
		}
		
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (ofObject == ConnectionModel)
			{
				if (keyPath == "CredentialSourceMode")
				{
					// Anything other than an EnumValueModel, such as NSNull, turns default
					// credentials off.
					UseDefaultCredentials = change[AppkitConstants.NSKeyValueChangeNewKey] is EnumValueModel newMode && newMode.Value == 0;

					return;
				}
			}
			base.ObserveValue(keyPath, ofObject, change, context);
		}
		
		public override bool OnBeforeOKClick()
		{
			// The session name is cleared on every OK, even one that fails validation later.
			ConnectionModel.Putty.SessionName = null;
			// Without default credentials the login name and password are cleared; with them, only
			// the password is cleared, and only if shared passwords are disabled or the password
			// is always asked for.
			if (!UseDefaultCredentials)
			{
				ConnectionModel.Putty.LoginName = string.Empty;
				ConnectionModel.Putty.Password = string.Empty;
			}
			else
			{
				if (DisabledSharedPassword || ConnectionModel.Putty.AlwaysAskForPassword)
				{
					ConnectionModel.Putty.Password = string.Empty;
				}
			}

			// The clearing above has already changed the model when base validation rejects.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Only new connections must have a host; edits may keep an empty one.
			if (ConnectionEditMode == ConnectionEditMode.New)
			{
				if (string.IsNullOrEmpty(ConnectionModel.Putty.Host))
				{
					var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
					return false;
				}
			}

			// A login name is needed only when a password remains and default credentials are on,
			// e.g. password set with an empty login shows an error.
			if (!string.IsNullOrEmpty(ConnectionModel.Putty.Password))
			{
				if (string.IsNullOrEmpty(ConnectionModel.Putty.LoginName))
				{
					if (UseDefaultCredentials)
					{
						var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
						return false;
					}
				}
			}

			return true;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}
			
			// The observer added in AwakeFromNib is removed only after the base release succeeds.
			ConnectionModel.RemoveObserver(this, "CredentialSourceMode", IntPtr.Zero);

			return true;
		}
	}
}
