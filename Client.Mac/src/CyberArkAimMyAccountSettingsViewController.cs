/*
 * Edits the current user's CyberArk AIM application ID, certificate mode and certificate
 * thumbprint. AwakeFromNib copies these from the user settings into key-value-observable
 * properties, and the view's bindings edit them. OnBeforeOKClick then writes them back and saves.
 * The certificate mode is stored as an enum field but is shown to the UI as an EnumValueModel
 * picked from a cached list. The Select Certificate action fills the thumbprint from a keychain
 * picker.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Security.Cryptography;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using System;
using Foundation;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using CoreImage;
using CoreMedia;
using MediaPlayer;
using CoreFoundation;
using Security;
using ObjCRuntime;
using AudioUnit;
using AudioToolbox;
using AVFoundation;
using SceneKit;
using SpriteKit;
using SearchKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Core.Collections;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("CyberArkAimMyAccountSettingsViewController")]
	public class CyberArkAimMyAccountSettingsViewController : BaseViewController
	{
		public CyberArkAimMyAccountSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CyberArkAimMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public CyberArkAimMyAccountSettingsViewController() : base("CyberArkAimMyAccountSettingsViewController", NSBundle.MainBundle)
		{
		}

		new public CyberArkAimMyAccountSettingsView View
		{
			get
			{
				return (CyberArkAimMyAccountSettingsView)base.View;
			}
		}

		[Export("applicationID")]
		private string applicationID
		{
			get
			{
				return _applicationID;
			}

			set
			{
				WillChangeValue("applicationID");
				_applicationID = value;
				DidChangeValue("applicationID");
			}
		}

		private string _applicationID;


		/// <summary>
		/// Built on first access and cached in _availableCertificateModes. The list holds one
		/// entry, Automatic, whose label joins the Automatic caption and the unsupported label with
		/// " - ".
		/// </summary>
		[Export("availableCertificateModes")]
		private NSArray availableCertificateModes =>  _availableCertificateModes ?? ( _availableCertificateModes = new Dictionary<CyberArkAimCertificateMode, string>()
		{
			{CyberArkAimCertificateMode.Automatic, $"{BusinessResources.CyberArkAimCertificateMode_Automatic} - {UIResources.lblUnsupported}"}
		}.GetEnumValues());


        private NSArray _availableCertificateModes;

        private CyberArkAimCertificateMode _certificateMode;


		[Export("certificateMode")]
		private EnumValueModel certificateMode
		{
			get
			{
				// Converts the cached list and returns the entry whose Value equals the enum's
				// integer. If the current mode has no entry in that list, the result is null.
				return availableCertificateModes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int) _certificateMode);
			}
			set
			{
				// A null selection, or an integer outside the enum's defined values, falls back to
				// Automatic. For example, a value of 99 stores Automatic instead of the raw
				// number.
				if (value == null || !Enum.IsDefined(typeof (CyberArkAimCertificateMode), value.Value))
				{
					certificateMode_set(CyberArkAimCertificateMode.Automatic);
					return;
				}

				certificateMode_set((CyberArkAimCertificateMode)value.Value);
			}
		}

		/// <summary>
		/// Raises the certificateMode change notifications around the field write so the bound
		/// popup refreshes. AwakeFromNib calls this directly with the stored enum, which skips the
		/// defined-value check in the setter.
		/// </summary>
		void certificateMode_set(CyberArkAimCertificateMode value)
		{
			WillChangeValue("certificateMode");
			_certificateMode = value;
			DidChangeValue("certificateMode");
		}


		[Export("thumbprint")]
		private string thumbprint
		{
			get
			{
				return _thumbprint;
			}

			set
			{
				WillChangeValue("thumbprint");
				_thumbprint = value;
				DidChangeValue("thumbprint");
			}
		}

		private string _thumbprint;

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.CredentialCyberArkAimLarge;
			hvHeaderView.Title = UIResources.FrmCyberArkAimMyAccountSettings_WizardTitle;

			// Values load through the KVO setters, so the bound fields show the stored settings.
			applicationID = Kernel.DataSourceService.UserSettings.CyberArkAimApplicationID;
			certificateMode_set(Kernel.DataSourceService.UserSettings.CyberArkAimCertificateMode);
			thumbprint = Kernel.DataSourceService.UserSettings.CyberArkAimCertificateThumbprint;
		}

		public override bool OnBeforeOKClick()
		{
			// If the base class rejects OK, nothing is written to the user settings.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			Kernel.DataSourceService.UserSettings.CyberArkAimApplicationID = applicationID;
			Kernel.DataSourceService.UserSettings.CyberArkAimCertificateMode = _certificateMode;
			Kernel.DataSourceService.UserSettings.CyberArkAimCertificateThumbprint = thumbprint;
			// All three values are copied first, so one save persists them together.
			Kernel.DataSourceService.SaveUserSettings();

			return true;
		}

		[Action("SelectCertificate:")]
		private void SelectCertificate(NSObject sender)
		{
			// The picker reports the chosen certificate through a callback. The thumbprint is then
			// assigned through ThreadManager.Invoke rather than directly, and its setter raises
			// the change notification.
			KeychainManager.SelectCertificate(View.Window, UIResources.FrmSelectCertificate_WizardTitle, (cert) =>
			{
				ThreadManager.Invoke(() => thumbprint = cert, false);
			});
		}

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
