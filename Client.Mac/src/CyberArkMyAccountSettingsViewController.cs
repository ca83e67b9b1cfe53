/*
 * Edits the current user's CyberArk username and password. AwakeFromNib copies both from the user
 * settings into key-value-observable properties bound to the view. OnBeforeOKClick writes them
 * back and saves the settings if the base check passes. The credential settings browse action
 * opens this dialog when the user settings hold no username.
 */
using System.CodeDom.Compiler;
using System.Timers;
using System.Security.Cryptography;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreAnimation;
using CoreGraphics;
using CoreImage;
using CoreMedia;
using MediaPlayer;
using CoreFoundation;
using Security;
using AudioToolbox;
using AudioUnit;
using AVFoundation;
using SceneKit;
using SpriteKit;
using SearchKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("CyberArkMyAccountSettingsViewController")]
	public class CyberArkMyAccountSettingsViewController : BaseViewController
	{
		public CyberArkMyAccountSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CyberArkMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public CyberArkMyAccountSettingsViewController() : base("CyberArkMyAccountSettingsViewController", NSBundle.MainBundle)
		{
		}

		private string _password;

		private string _username;

		[Export("password")]
		public string Password
		{
			get
			{
				return _password;
			}

			set
			{
				// The change notifications use the exported key, so bound fields refresh when the
				// value is set in code.
				WillChangeValue("password");
				_password = value;
				DidChangeValue("password");
			}
		}

		[Export("username")]
		public string Username
		{
			get
			{
				return _username;
			}

			set
			{
				// Same notification pattern as Password; the key must match the Export name
				// "username".
				WillChangeValue("username");
				_username = value;
				DidChangeValue("username");
			}
		}

		new public CyberArkMyAccountSettingsView View
		{
			get
			{
				return (CyberArkMyAccountSettingsView)base.View;
			}
		}

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.CredentialCyberArkLarge;
			hvHeaderView.Title = BusinessResources.CredentialResolverConnectionType_CyberArk;

			// Loading through the properties rather than the fields raises change notifications,
			// so the bound controls show the stored values.
			Username = Kernel.DataSourceService.UserSettings.CyberArkUsername;
			Password = Kernel.DataSourceService.UserSettings.CyberArkPassword;
		}

		public override bool OnBeforeOKClick()
		{
			// A rejected base check leaves the stored settings untouched.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			Kernel.DataSourceService.UserSettings.CyberArkUsername = Username;
			Kernel.DataSourceService.UserSettings.CyberArkPassword = Password;
			// Both values are copied before one save persists them together.
			Kernel.DataSourceService.SaveUserSettings();
			return true;
		}

		/// <summary>
		/// Disposes and clears the header outlet. The null check makes repeated calls harmless.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}
	}
}
