/*
 * Edits the Pleasant Password Server URL, port, user name and password of a credentials entry and
 * keeps them in step with the user's account settings. The constructor wraps the given connection,
 * or a new empty one, in a model and prefills it from user settings. AwakeFromNib binds the
 * password field, sets up a Clear button and observes three model keys so the OK button's state
 * follows every edit. OnBeforeOKClick writes the values back to user settings and saves them, and
 * Release removes the observers.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PleasantPasswordServerMyAccountSettingsViewController")]
	public class PleasantPasswordServerMyAccountSettingsViewController : BasePasswordViewController
	{
		#region Fields

		/// <summary>
		/// The model the view binds to; it wraps either the passed connection or a new empty one.
		/// </summary>
		private readonly Client.Scaffolds.CredentialsConnectionModel _credentialsConnectionModel;
		private readonly bool _isNew;

		/// <summary>
		/// Created in code rather than in the nib, and handed to the dialog host through
		/// AdditionalDialogControls.
		/// </summary>
		NSButton _clearButton = new NSButton();

		#endregion

		#region Constructors

		public PleasantPasswordServerMyAccountSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		public PleasantPasswordServerMyAccountSettingsViewController(CredentialsConnection connection) : base("PleasantPasswordServerMyAccountSettingsView")
		{
			// A null connection means a new entry: IsNew is set, and every field is prefilled from
			// user settings whatever the my-account flags say.
			if(connection == null)
			{
				_isNew = true;
				_credentialsConnectionModel = new Client.Scaffolds.CredentialsConnectionModel(new CredentialsConnection());
			}
			else
			{
				_credentialsConnectionModel = new Client.Scaffolds.CredentialsConnectionModel(connection);
			}

			// Runs in the constructor, so the model already holds the user-setting values when
			// AwakeFromNib binds controls to it.
			InitializeControls();
		}

		[Export("initWithCoder:")]
		private PleasantPasswordServerMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		#endregion

		#region Called from Xib

		[Action("butOpenWebsiteClick:")]
		private void butOpenWebsiteClick(Foundation.NSObject sender)
		{
			// An empty URL shows an error and stops. Otherwise a reader is built from the
			// connection, and its Uri, if present, is opened in the browser before the reader is
			// disposed.
			if (string.IsNullOrEmpty(this.CredentialsConnectionModel.PleasantPasswordServerWebUrl))
			{
                var r = this.Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
				return;
			}

			using (PleasantPasswordServerReader reader = new PleasantPasswordServerReader(this.CredentialsConnectionModel.CredentialsConnection))
			{
				if (reader.Uri == null || string.IsNullOrEmpty(reader.Uri.ToString()))
				{
					return;
				}
				Kernel.WebBrowserService.OpenBrowser(reader.Uri.ToString());
			}
		}

		#endregion

		#region Properties - XCode

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		void ReleaseDesignerOutlets()
		{
			if(pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if(headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion

		#region Properties

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new[] {_clearButton};
			}
		}

		[Export("credentialsConnectionModel")]
		public Client.Scaffolds.CredentialsConnectionModel CredentialsConnectionModel
		{
			get { return _credentialsConnectionModel; }
		}

		[Export("isNew")]
		public bool IsNew
		{
			get { return _isNew; }
		}

		[Export("shouldUseMyAccountSettings")]
		public bool ShouldUseMyAccountSettings
		{
			// New entries always count as using my-account settings, which matches
			// InitializeControls and OnBeforeOKClick.
			get { return IsNew || this.CredentialsConnectionModel.UseMyAccountSettings; }
		}

		[Export("shouldUseMyAccountSettingsForHost")]
		public bool ShouldUseMyAccountSettingsForHost
		{
			get { return IsNew || this.CredentialsConnectionModel.UseMyAccountSettingsForHost; }
		}

		public new PleasantPasswordServerMyAccountSettingsView View
		{
			get
			{
				return (PleasantPasswordServerMyAccountSettingsView)base.View;
			}
		}

		#endregion

		#region AwakeFromNib

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmPleasantPasswordServerMyAccountSettings_WizardTitle;
			headerView.Image = ImageResources.CredentialPleasantPasswordServerLarge;

			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

			// Continuous updates push each keystroke into the model, so the password observer
			// below re-evaluates the OK button while the user types.
			pvPassword.TextField.Bind("value".ToNSString(), CredentialsConnectionModel, "PleasantPasswordServerPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvPassword.Bind("optionVisible".ToNSString(), this, "isSecurityGroupAvailable", ObjectHelper.NSDictionaryEmpty);

			_clearButton.Title = UIResources.butClear;
			_clearButton.BezelStyle = NSBezelStyle.Rounded;
			// Clearing is enabled only for new entries. It empties the URL, user name and password
			// and resets the port to 10001.
			_clearButton.Enabled = IsNew;
			_clearButton.Activated += (sender, e) =>
			{
				this.CredentialsConnectionModel.PleasantPasswordServerWebUrl = String.Empty;
				this.CredentialsConnectionModel.PleasantPasswordServerPort = 10001;
				this.CredentialsConnectionModel.PleasantPasswordServerUserName = String.Empty;
				this.CredentialsConnectionModel.PleasantPasswordServerPassword = String.Empty;
			};

			// The three observed keys are the ones SetControlsState reads, and Release removes
			// each of them again.
			CredentialsConnectionModel.AddObserver(this, "PleasantPasswordServerWebUrl".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
			CredentialsConnectionModel.AddObserver(this, "PleasantPasswordServerPassword".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
			CredentialsConnectionModel.AddObserver(this, "PleasantPasswordServerUserName".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
			// Sets the initial OK state, since the observers fire only on later changes.
			SetControlsState();
		}

		#endregion

		#region ObserveValue

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			// Only changes to these keys on this controller's own model are handled here; anything
			// else goes to the base implementation.
			if(keyPath == "PleasantPasswordServerWebUrl" || keyPath == "PleasantPasswordServerPassword" || keyPath == "PleasantPasswordServerUserName")
			{
				if(ofObject == CredentialsConnectionModel)
				{
					SetControlsState();
					return;
				}
			}

			base.ObserveValue(keyPath, ofObject, change, context);
		}

		#endregion
		
		#region Dialog

		private void InitializeControls()
		{
			// Host fields (URL, port) and credential fields (user name, password) are copied from
			// user settings under separate flags, and a new entry copies both groups.
			if(_isNew || _credentialsConnectionModel.UseMyAccountSettingsForHost)
			{
				this.CredentialsConnectionModel.PleasantPasswordServerWebUrl = this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
				this.CredentialsConnectionModel.PleasantPasswordServerPort = (int) this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
			}

			if(_isNew || _credentialsConnectionModel.UseMyAccountSettings)
			{
				this.CredentialsConnectionModel.PleasantPasswordServerUserName = this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
				this.CredentialsConnectionModel.PleasantPasswordServerPassword = this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
			} 
		}

		public override bool OnBeforeOKClick()
		{
			if(!base.OnBeforeOKClick())
			{
				return false;
			}

			// Mirrors InitializeControls: once base validation passes, each group of fields is
			// written back to user settings under the same flag that loaded it.
			if(this.IsNew || this.CredentialsConnectionModel.UseMyAccountSettingsForHost)
			{
				this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl = this.CredentialsConnectionModel.PleasantPasswordServerWebUrl;
				this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort = this.CredentialsConnectionModel.PleasantPasswordServerPort;
			}

			if(this.IsNew || this.CredentialsConnectionModel.UseMyAccountSettings)
			{
				this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName = this.CredentialsConnectionModel.PleasantPasswordServerUserName;
				this.Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword = this.CredentialsConnectionModel.PleasantPasswordServerPassword;
			}

			// User settings are saved once, and only when at least one group may have been
			// written.
			if(this.IsNew || this.CredentialsConnectionModel.UseMyAccountSettings || this.CredentialsConnectionModel.UseMyAccountSettingsForHost)
			{
				this.Kernel.DataSourceService.SaveUserSettings();
			}

			return true;
		}
		#endregion

		#region Custom methodes

		public void SetControlsState()
		{
			if(_isNew)
			{
				// A new entry needs the URL, and the user name and password must be both filled or
				// both empty. With the URL set, a user name alone disables OK, while neither one
				// enables it.
				DialogHost.OKButton.Enabled = ((!string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerUserName) &&
			                            (!string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerPassword))) ||
			                            (string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerUserName) &&
			                             (string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerPassword)))) &&
			                            !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerWebUrl);
			}
			else
			{
				// An existing entry needs all three values before OK is enabled.
				DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerUserName) && !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerPassword) && !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerWebUrl);
			}
		}


		#endregion

		#region Finalizer

		public override bool Release()
		{
			// Observers are removed only when the base release succeeds; a false result leaves
			// them registered and is passed on.
			if(!base.Release())
			{
				return false;
			}
			CredentialsConnectionModel.RemoveObserver(this, "PleasantPasswordServerWebUrl", IntPtr.Zero);
			CredentialsConnectionModel.RemoveObserver(this, "PleasantPasswordServerPassword", IntPtr.Zero);
			CredentialsConnectionModel.RemoveObserver(this, "PleasantPasswordServerUserName", IntPtr.Zero);
			return true;
		}

		#endregion
	}
}
