/*
 * Edits the TeamViewer settings of a connection. It binds the password control and ID field to the
 * TeamViewer model and keeps a key-value-observable VPNSelected flag true while the selected
 * connection type has value 3. An observer on SelectedConnectionType is added in AwakeFromNib and
 * removed in Release, so the two calls must stay paired. Before OK, the ID and password are
 * cleared when they should not be stored.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Foundation;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.ViewModels;
using Daldevel.RemoteDesktopManager.Utils.Observers;
using Daldevel.Utils.Mac;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(TeamViewerConnectionTypeDescriptor))]
	public partial class TeamViewConnectionViewController : BaseSettingsViewController
	{
		[Export("vpnSelected")]
		public bool VPNSelected 
		{ 
			get { return this.vpnSelected; } 
			// WillChangeValue and DidChangeValue send key-value notifications, so bindings on
			// "vpnSelected" refresh.
			set 
			{
				this.WillChangeValue("vpnSelected");
				this.vpnSelected = value;
				this.DidChangeValue("vpnSelected");
			} 
		}
		private bool vpnSelected = false;

		public TeamViewConnectionView View
		{
			get { return (TeamViewConnectionView)base.View; }
		}

		private ConnectionType ConnectionType
		{
			get { return base.ConnectionModel.Connection.ConnectionType; }
		}

		public override void AwakeFromNib()
		{
			// Set before base.AwakeFromNib, so the flag already holds its starting value when the
			// base setup runs.
			this.VPNSelected = base.ConnectionModel.TeamViewer.ConnectionType.Value == 3;

			base.AwakeFromNib();
			
			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;
			
			this.pvPassword.Bind("PasswordText", this.ConnectionModel, "TeamViewString", ObjectHelper.NSDictionaryEmpty);
			// Continuous updates push every keystroke into TeamViewer.Password instead of waiting
			// for editing to end.
			this.pvPassword.TextField.Bind("Value", this.ConnectionModel.TeamViewer, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean( true),AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The negated transformer shows the control only while PromptForPassword is false.
			this.pvPassword.Bind ("Visible",this.ConnectionModel.TeamViewer, "PromptForPassword", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// Strips spaces as the user types; for example, "123 456 789" becomes "123456789".
			this.tfId.Changed += (sender, e) => this.tfId.StringValue = this.tfId.StringValue.Replace(@" ", @"");

			this.ConnectionModel.TeamViewer.AddObserver(this, new NSString("SelectedConnectionType"), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}
		
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if ((string)keyPath == "SelectedConnectionType")
			{
				if (ofObject == this.ConnectionModel.TeamViewer)
				{
					// Finds the available type whose value is 3 and compares it with the newly
					// selected model.
					var value = this.ConnectionModel.TeamViewer.AvailableConnectionType.ToManagedArray().FirstOrDefault(x => x.Value == 3);
					var val = (CustomEnumValueModel)change[AppkitConstants.NSKeyValueChangeNewKey];
					this.VPNSelected = value == val;
					return;
				}
			}
			// Notifications for other key paths or other objects go on to the base.
			base.ObserveValue(keyPath, ofObject, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			// For a connection that is not a TeamViewer connection, the ID and password are
			// blanked and OK is accepted without calling the base check.
			if (this.ConnectionType != ConnectionType.TeamViewer)
			{
				this.ConnectionModel.TeamViewer.ID = string.Empty;
				this.ConnectionModel.TeamViewer.Password = string.Empty;
				return true;
			}

			// When the password is prompted for, any stored password is cleared so none is saved.
			if (this.ConnectionModel.TeamViewer.PromptForPassword)
			{
				this.ConnectionModel.TeamViewer.Password = string.Empty;
			}
			return base.OnBeforeOKClick();
		}

		public override bool Release()
		{
			if (!base.Release()) { return false; }

			// Must match the AddObserver call in AwakeFromNib. It runs only after the base agrees
			// to release.
			this.ConnectionModel.TeamViewer.RemoveObserver(this, new NSString("SelectedConnectionType"), IntPtr.Zero);
			return true;
		}
	}
}
