/*
 * Edits the Dashlane username, password and device identifier kept in the data source's user
 * settings. AwakeFromNib binds the two password views to the exported properties and then loads
 * the saved values into them. The generate action derives a device identifier from the current
 * username and password. OnBeforeOKClick writes all three values back and saves them. Each
 * property raises will/did-change notifications, so bound fields follow values set from code.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.CodeDom.Compiler;
	using AppKit;
	using Business;
	using Client;
	using Client.Controls;
	using Core;
	using Foundation;
	using ObjCRuntime;
	using Managers;
	using Interfaces.Connection;
	using Properties;
	using ConstantsNS = AssemblyConstants;

#pragma warning disable 169, 67

	/// <summary>
	/// Encapsulates the UI of the MyAccountSettings for Dashlane
	/// </summary>
	[Register(@"DashlaneMyAccountSettingsViewController")]
	public class DashlaneMyAccountSettingsViewController : BaseViewController {
		#region instance fields
		/// <summary>
		/// Backing field for DeviceID; it is set only through the property so that observers are
		/// notified.
		/// </summary>
		string m__devicedID;

		string m__password;

		string m__username;
		#endregion

		#region constructors
		public DashlaneMyAccountSettingsViewController (IntPtr handle) : base(handle)
		{
		}

		[Export(@"initWithCoder:")]
		public DashlaneMyAccountSettingsViewController (NSCoder coder) : base(coder)
		{
		}

		public DashlaneMyAccountSettingsViewController () : base((global::Client.DashlaneMyAccountSettingsViewController.Constants.NibName), (NSBundle.MainBundle))
		{
			// Note: this .ctor should not contain any initialization logic.
		}
		#endregion

		#region properties
		public new DashlaneMyAccountSettingsView View {
			get { return (DashlaneMyAccountSettingsView)base.View; }
		}

		[Export(@"deviceID")]
		string DeviceID {
			get { return m__devicedID; }
			// The WillChangeValue/DidChangeValue pair lets the bound pvDeviceID field refresh when
			// the value is set from code, such as by the generate button.
			set
			{
				WillChangeValue(@"deviceID");
				m__devicedID = value;
				DidChangeValue(@"deviceID");
			}
		}

		[Export(@"password")]
		string Password {
			get { return m__password; }
			set
			{
				WillChangeValue(@"password");
				m__password = value;
				DidChangeValue(@"password");
			}
		}

		[Export(@"username")]
		string Username {
			get { return m__username; }
			set
			{
				WillChangeValue(@"username");
				m__username = value;
				DidChangeValue(@"username");
			}
		}
		#endregion

		#region instance methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();

			hvHeader.Image = ImageResources.DashboardDashlaneLarge;
			hvHeader.Title = UIResources.gbDashlaneMyAccountSettings;

			// ContinuouslyUpdatesValue pushes each keystroke into Password, so the generate action
			// sees the current text even while the field is still being edited.
			pvPassword.TextField.Bind(@"value", this, @"password", new NSObjectExtensions.BindingOptions() {ContinuouslyUpdatesValue = true});
			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

			pvDeviceID.TextField.Bind(@"value", this, @"deviceID", new NSObjectExtensions.BindingOptions() {ContinuouslyUpdatesValue = true});
			pvDeviceID.ShowToggleButton = true;
			pvDeviceID.ShowOptionButton = false;

			// The values are loaded after the bindings are set up, so the change notifications
			// fill the bound fields.
			Username = DataSourceManager.UserSettings.DashlaneUsername;
			Password = DataSourceManager.UserSettings.DashlanePassword;
			DeviceID = DataSourceManager.UserSettings.DashlaneUki;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// The values are copied back only when the base check passes, and SaveUserSettings
			// then persists them.
			DataSourceManager.UserSettings.DashlaneUsername = Username;
			DataSourceManager.UserSettings.DashlanePassword = Password;
			DataSourceManager.UserSettings.DashlaneUki = DeviceID;
			DataSourceManager.SaveUserSettings();

			return true;
		}
		#endregion

		#region outlets
		[Outlet]
		HeaderView hvHeader { get; set; }

		[Outlet]
		RDMPasswordView pvDeviceID { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }
		#endregion

		[Action(@"butGenerateDeviceID_Click:")]
		void butGenerateDeviceID_Click(NSObject sender)
		{
			// This replaces any device identifier that was loaded or typed earlier.
			DeviceID = DashlaneHelper.GetDeviceID(Username, Password);
		}

		/// <summary>
		/// Each outlet is disposed and set to null, so a second call finds nothing left to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvDeviceID != null)
			{
				pvDeviceID.Dispose();
				pvDeviceID = null;
			}

			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}
		}
	}
}
