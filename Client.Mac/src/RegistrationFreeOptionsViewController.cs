/*
 * Drives the registration dialog, where the user picks online account registration, a serial
 * number, or registering later. The choice lives in registrationOption, which AwakeFromNib binds
 * to three radio buttons, while name, serial and days-left text are KVO-compliant properties for
 * the nib's bindings. AwakeFromNib also builds a help button that the dialog host gets through
 * AdditionalDialogControls. It then preselects an option from any stored serial and fills the
 * labels. OnBeforeOKClick validates the chosen option and writes the serial and registration name
 * to RegistrationManager and OptionManager. OnBeforeCancelClick sets ShouldClose when the app is
 * not registered.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Collections.Generic;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RegistrationFreeOptionsViewController")]
	public partial class RegistrationFreeOptionsViewController : BaseViewController
	{
		#region Enum

		/// <summary>
		/// Each value is cast to int when it is mapped to its radio button in AwakeFromNib.
		/// </summary>
		private enum RegistrationOptions
		{
			Online,
			Serial,
			Later
		}

		#endregion
		#region Properties
		
		/// <summary>
		/// Set to true only by the cancel path, and only when the app is not registered.
		/// </summary>
		private bool shouldClose = false;
		private string _daysLeftText = string.Empty;
		private string _name = string.Empty;
		/// <summary>
		/// The default is overwritten by ResetRegistrationOption during AwakeFromNib.
		/// </summary>
		private RegistrationOptions _registrationOption = RegistrationOptions.Later;
		private string _serial = string.Empty;

		[Export("daysLeftText")]
		public string DaysLeftText
		{
			get => this._daysLeftText;
			set
			{
				this.WillChangeValue("daysLeftText");
				this._daysLeftText = value;
				this.DidChangeValue("daysLeftText");
			}
		}

		[Export("name")]
		public string Name
		{
			get => this._name;
			set
			{
				this.WillChangeValue("name");
				this._name = value;
				this.DidChangeValue("name");
			}
		}

		[Export("serial")]
		public string Serial
		{
			get => this._serial;
			set
			{
				this.WillChangeValue("serial");
				this._serial = value;
				this.DidChangeValue("serial");
			}
		}

		/// <summary>
		/// Private, but exported so that the radio button binding and the KVO dependency
		/// declaration can refer to it by key.
		/// </summary>
		[Export("registrationOption")]
		RegistrationOptions registrationOption
		{
			get => this._registrationOption;
			set
			{
				this.WillChangeValue("registrationOption");
				this._registrationOption = value;
				this.DidChangeValue("registrationOption");
			}
		}

		[Export("isRegisterLaterEnabled")]
		public bool IsRegisterLaterEnabled
		{
			// True only while free days remain and the app is not yet registered; for example, 0
			// days left disables the option.
			get => Kernel.RegistrationService.FreeRegistrationDaysLeft > 0 && !Kernel.RegistrationService.IsRegisteredFree;
		}

		[Export("isRegisterLaterVisible")]
		public bool IsRegisterLaterVisible
		{
			get => !Kernel.RegistrationService.IsRegisteredFree;
		}

		[Export("usesSerialNumber")]
		public bool UsesSerialNumber
		{
			// True only when the Serial option is selected.
			get => this.registrationOption == RegistrationOptions.Serial;
		}

		public RegistrationFreeOptionsView View => (RegistrationFreeOptionsView)base.View;

		public bool ShouldClose
		{
			get => this.shouldClose;
			private set => this.shouldClose = value;
		}
		
		#endregion
		#region Constructors

		public RegistrationFreeOptionsViewController(IntPtr handle) : base(handle)
		{
		
		}

		[Export("initWithCoder:")]
		public RegistrationFreeOptionsViewController(NSCoder coder) : base(coder)
		{
			
		}

		public RegistrationFreeOptionsViewController() : base(nameof(RegistrationFreeOptionsViewController), NSBundle.MainBundle)
		{
			
		}

		#endregion
		#region KVO

		/// <summary>
		/// Tells KVO which keys a computed key depends on. It starts from NSObject's default set
		/// and adds registrationOption for isRegisterLaterEnabled, so observers of that key are
		/// notified when the option changes.
		/// </summary>
		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

			if ((string)key == "isRegisterLaterEnabled")
			{
				string[] affectedKeyPaths = {"registrationOption"};
				keyPaths.AddObjects(affectedKeyPaths.Select(x => (NSString)x).ToArray());
			}

			return keyPaths;
		}

		#endregion
		#region Override

		/// <summary>
		/// Created in code rather than in the nib, and handed to the dialog host through
		/// AdditionalDialogControls.
		/// </summary>
		private readonly NSButton butCreateRDMAcount = new NSButton();

		public override void AwakeFromNib()
		{																																			  
			var radios = new Dictionary<NSButton, int>
			{
				{this.rbUseRDMORegistration, (int) RegistrationOptions.Online},				
				{this.rbUseSerial, (int) RegistrationOptions.Serial},				
				{this.rbUseRegisterLater, (int) RegistrationOptions.Later},				
			};
			// Selecting a radio button sets registrationOption to that button's mapped value, and
			// changing the property updates the selected button.
			ModelBinder.BindRadioButtonsToEnum(radios, this, nameof(this.registrationOption));						
			
			this.butCreateRDMAcount.SetButtonType(NSButtonType.MomentaryPushIn);
			this.butCreateRDMAcount.BezelStyle = NSBezelStyle.HelpButton;
			// Clicking the help button opens the free-registration help URL.
			this.butCreateRDMAcount.Activated += (sender, e) => TrackingManager.OpenUrl(ApplicationManager.Descriptor.RegisterFreeHelpUrl);
			this.butCreateRDMAcount.ImagePosition = NSCellImagePosition.ImageOnly;

			base.AwakeFromNib();

			// FindLabels runs after the cancel title is set to close the application, so for a
			// registered user it can replace that title with Cancel.
			this.ResetRegistrationOption();
			this.SetCancelButtonTitle(UIResources.butCloseApplication);
			this.FindLabels();	
		}

		/// <summary>
		/// Builds a new array on each call, but it always holds the same button instance.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls => new [] {this.butCreateRDMAcount};

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			
			// Registering later clears any stored serial and registration name, then accepts the
			// dialog.
			if (this.registrationOption == RegistrationOptions.Later)
			{
				RegistrationManager.Serial = string.Empty;
				OptionManager.Options.RegistrationName = string.Empty;
				return true;
			}

			if (this.registrationOption == RegistrationOptions.Online)
			{
				// If the user license cannot be applied, the dialog stays open.
				if (!RDMOManager.ApplyUserLicense())
				{
					return false;
				}

				string registrationName = string.Empty;

				// The registration name is taken from a claim in the bearer token; without a token
				// the name stays empty and the dialog stays open.
				if (!string.IsNullOrEmpty(RDMOManager.WebProxy?.BearerToken))
				{
					var token = new JwtSecurityTokenHandler().ReadJwtToken(RDMOManager.WebProxy.BearerToken);
					registrationName = token.Claims.First(claim => claim.Type == "CLAIM_TYPE_PLACEHOLDER").Value;
				}

				if (string.IsNullOrEmpty(registrationName))
				{
					return false;
				}

				// Generates a serial locally from the registration name, the product name and
				// version, the current time and 1, and stores it in both RegistrationManager and
				// the saved options.
				RegistrationManager.Serial = OptionManager.Options.RegistrationSerial = License.GenerateKey(registrationName, ApplicationManager.Descriptor.LicenseProductName, ApplicationManager.Descriptor.LicenseProductVersion, DateTime.Now, 1).Serial;
				OptionManager.Options.RegistrationName = registrationName;
				this.SendRegistrationStandard(registrationName);
				return true;
			}

			// This point is reached only after the Later and Online branches have returned. A name
			// is required before the serial is checked.
			if (string.IsNullOrEmpty(this.Name))
			{
				Forms.MsgBox.Show(MsgResources.PleaseEnterAYourNameOrCompanyName);
				return false;
			}
			var name = this.Name;
			var serial = this.Serial;

			if (!Kernel.RegistrationService.IsValidLicense(serial))
			{
				Forms.MsgBox.Show(MsgResources.TheSerialNumberIsNotValid);
				return false;
			}

			// Non-trial serials also send a standard registration under the entered name; trial
			// serials are saved without one.
			if (this.registrationOption == RegistrationOptions.Serial)
			{
				bool isTrial = License.IsTrial(serial, ApplicationManager.Descriptor.LicenseProductName, ApplicationManager.Descriptor.LicenseProductVersion);

				if (!isTrial)
				{
					this.SendRegistrationStandard(name);
				}
			}
			// The serial is written only when it differs from the stored one, but the name is
			// always saved.
			if (serial != RegistrationManager.Serial)
			{
				RegistrationManager.Serial = serial;
				OptionManager.Options.RegistrationSerial = serial;
			}

			OptionManager.Options.RegistrationName = name;

			return true;
		}

		protected override bool OnBeforeCancelClick()
		{
			if (!base.OnBeforeCancelClick())
			{
				return false;
			}

			// A registered user just closes the dialog. Otherwise ShouldClose is raised, matching
			// the close-application title set on the cancel button in AwakeFromNib.
			if (Kernel.RegistrationService.IsRegisteredFree)
			{
				return true;
			}
			
			this.ShouldClose = true;
			return true;
		}
		
		#endregion
		#region Methods

		partial void butCreateAFreeAccountClick(NSObject sender)
		{
			ActionManager.CreateRDMOAccount();
		}

		partial void butViewEnterpriseFeaturesClick(NSObject sender)
		{
			TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteFeatures, TrackingManager.CampaignRegistration);
		}

		void ResetRegistrationOption()
		{
			// With no stored serial the dialog preselects Later. Otherwise it preselects Serial
			// and prefills the stored name and serial.
			if (String.IsNullOrEmpty(RegistrationManager.Serial))
			{
				this.registrationOption = RegistrationOptions.Later;
			}
			else
			{
				this.registrationOption = RegistrationOptions.Serial;
				
				Name = OptionManager.Options.RegistrationName;
				Serial = RegistrationManager.Serial;
			}
		}

		private void FindLabels()
		{
			// For a registered user, shows the registered name and restores the plain Cancel
			// title.
			if (Kernel.RegistrationService.IsRegisteredFree)
			{
				this.DaysLeftText = UIResources.lblRegisteredTo + " " + OptionManager.Options.RegistrationName;
				this.SetCancelButtonTitle(UIResources.butCancel);
			}
			else
			{
				var daysLeft = Kernel.RegistrationService.FreeRegistrationDaysLeft;

				// Exactly 1 day uses the singular message, 5 days uses the plural one, and 0 or a
				// negative count asks the user to register.
				if (daysLeft > 0 && daysLeft < 2)
				{
					this.DaysLeftText = string.Format(MsgResources.YouHaveXDayLeftToRegister, daysLeft);
				}
				else if (daysLeft > 1)
				{
					this.DaysLeftText = string.Format(MsgResources.YouHaveXDaysLeftToRegister, daysLeft);
				}
				else
				{
					this.DaysLeftText = MsgResources.YouNeedToRegister;
				}
			}
		}

		private void SetCancelButtonTitle(string title)
		{
			// When no dialog host is attached, the title is left unchanged.
			if (this.DialogHost != null)
				this.DialogHost.CancelButton.Title = title;
		}
		
		private void SendRegistrationStandard(string name)
		{
			RDMOManager.SendRegistrationStandard(name);
		}
		
		#endregion
	}
}
