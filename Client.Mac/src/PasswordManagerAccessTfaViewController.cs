/*
 * Provides the Mac dialog content for second-factor sign-in: one controller collects a passcode or
 * a request to send an out-of-band authentication, and another lets the user pick a Duo device and
 * factor. The controllers expose state through exported, key-value-observable properties, so nib
 * bindings can read and update it. AwakeFromNib fills in header titles and wires up the controls.
 * Each user choice stores its result before closing DialogHost with DialogResult.Yes, and the
 * caller then reads Passcode, or SelectedDuoDevice, SelectedDuoFactor and RememberMe. The
 * remaining view classes only supply the constructors needed for nib loading.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Foundation;
	using AppKit;
	using ObjCRuntime;
	using System.Collections.Generic;
	using System.Linq;
	using CoreGraphics;
	using Core.Graphics;
	using Client;
	using PasswordManagerAccess.Common;
	using PasswordManagerAccess.Duo;
	using Client.Controls;

	/// <summary>
	/// The send button clears Passcode before closing with Yes, so an empty passcode on close marks
	/// a request to send an authentication rather than a typed code.
	/// </summary>
	[Register("PasswordManagerAccessOOB2FAViewController")]
	public class PasswordManagerAccessOOB2FAViewController : BaseViewController
	{
		readonly string authentificationMessage;

		string passcodeValue;

		bool showRemembermeValue;

		HeaderView hvHeaderValue;

		RDMPasswordView pvPasscodeValue;

		public PasswordManagerAccessOOB2FAViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordManagerAccessOOB2FAViewController(NSCoder coder) : base(coder)
		{
		}
		
		public PasswordManagerAccessOOB2FAViewController(string authentificationType, bool showRememberMe) : base("PasswordManagerAccessOOB2FAView", NSBundle.MainBundle)
		{
			// The authentication type is inserted into the localized message, which the nib reads
			// through the authentificationMessage key.
			authentificationMessage = string.Format(Properties.MsgResources.AuthenticationRequestIsGoingToBeSentViaXMakeSureYourDeviceIsReadyBeforeContinuing, authentificationType);

			showRemembermeValue = showRememberMe;

		}

		/// <summary>
		/// Created in code rather than in the nib and handed to the dialog host through
		/// AdditionalDialogControls; its look and handler are set in AwakeFromNib.
		/// </summary>
		readonly NSButton butAuthentification = new NSButton();
		public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { butAuthentification };

		[Export("passcode")]
		public string Passcode
		{
			get
			{ return passcodeValue; }

			set
			{
				// The change notifications let the bound text field show values set in code, such
				// as the clearing in ButAuthentification_Activated.
				WillChangeValue("passcode");
				passcodeValue = value;
				DidChangeValue("passcode");
			}
		}

		public new PasswordManagerAccessOOB2FAView View => (PasswordManagerAccessOOB2FAView)base.View;

		[Export("authentificationMessage")]
		string AuthentificationMessage => authentificationMessage;

		[Export("showRememberMe")]
		bool ShowRememberMe
		{
			get { return showRemembermeValue; }

			set
			{
				WillChangeValue("showRememberMe");
				showRemembermeValue = value;
				DidChangeValue("showRememberMe");
			}
		}

		[Outlet]
		HeaderView hvHeader
		{
			get { return hvHeaderValue; }
			set { hvHeaderValue = value; }
		}

		[Outlet]
		RDMPasswordView pvPasscode
		{
			get { return pvPasscodeValue; }
			set { pvPasscodeValue = value; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeader.Title = Properties.UIResources.gbTwoFactor;
			// ContinuouslyUpdatesValue pushes each keystroke into Passcode rather than only when
			// editing ends, so Passcode is current whenever the dialog closes.
			pvPasscode.TextField.Bind("value", this, "passcode", new AppKit.NSObjectExtensions.BindingOptions
			{
				ContinuouslyUpdatesValue = true
			});

			pvPasscode.ShowToggleButton = true;
			pvPasscode.ShowOptionButton = false;

			butAuthentification.Title = Properties.UIResources.butSendRequest;
			butAuthentification.BezelStyle = NSBezelStyle.Rounded;
			butAuthentification.Bordered = true;
			butAuthentification.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			butAuthentification.SetButtonType(NSButtonType.MomentaryPushIn);
			butAuthentification.Activated += ButAuthentification_Activated;

		}

		private void ButAuthentification_Activated(object sender, EventArgs e)
		{
			// Clearing first keeps a partly typed code from being mistaken for a passcode when the
			// caller sees Yes.
			Passcode = string.Empty;
			DialogHost.Close(System.Windows.Forms.DialogResult.Yes);
		}

		/// <summary>
		/// Disposes each outlet that is set and nulls it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (pvPasscode != null)
			{
				pvPasscode.Dispose();
				pvPasscode = null;
			}
		}

	}

	[Register("PasswordManagerAccessDuo2FAView")]
	public class PasswordManagerAccessDuo2FAView : BaseView
	{
		public PasswordManagerAccessDuo2FAView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordManagerAccessDuo2FAView(NSCoder coder) : base(coder)
		{
		}


	}

	/// <summary>
	/// The user picks a device from the bound list and then a factor through one of three buttons;
	/// the chosen factor is stored before the dialog closes with Yes.
	/// </summary>
	[Register("PasswordManagerAccessDuo2FAViewController")]
	public class PasswordManagerAccessDuo2FAViewController : BaseViewController
	{
		readonly DuoDevice[] availableDevices;
		readonly bool showUsePasscodeValue;

		/// <summary>
		/// Built on first read of AvailableDuoDevices and kept afterwards.
		/// </summary>
		NSArray availableDuoDeviceValue;

		bool showPhoneValue;
		bool showRememberMeValue;
		bool rememberMeValue;
		DuoDevice selectedDuoDeviceValue;
		DuoFactor selectedDuoFactorValue;

		HeaderView hvHeaderValue;
		NSView pvDeviceValue;

		public PasswordManagerAccessDuo2FAViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordManagerAccessDuo2FAViewController(NSCoder coder) : base(coder)
		{
		}
		
		/// <summary>
		/// showPhone defaults to true, so the phone option stays visible unless the caller turns it
		/// off.
		/// </summary>
		public PasswordManagerAccessDuo2FAViewController(DuoDevice[] devices, bool showUsePasscode, bool showRememberMe, bool showPhone = true) : base("PasswordManagerAccessDuo2FAView", NSBundle.MainBundle)
		{
			availableDevices = devices;
			showUsePasscodeValue = showUsePasscode;
			showRememberMeValue = showRememberMe;
			showPhoneValue = showPhone;
		}

		[Export("rememberMe")]
		public bool RememberMe
		{
			get { return rememberMeValue; }

			private set
			{
				WillChangeValue("rememberMe");
				rememberMeValue = value;
				DidChangeValue("rememberMe");
			}
		}

		public DuoDevice SelectedDuoDevice
		{
			get { return selectedDuoDeviceValue; }
			private set { selectedDuoDeviceValue = value; }
		}

		public DuoFactor SelectedDuoFactor
		{
			get { return selectedDuoFactorValue; }
			private set { selectedDuoFactorValue = value; }
		}

		public new PasswordManagerAccessDuo2FAView View => (PasswordManagerAccessDuo2FAView)base.View;

		[Export("availableDuoDevices")]
		NSArray AvailableDuoDevices
		{
			get
			{
				// The wrapper array is built once and then reused, so the selection lookup returns
				// the same item objects that the bound list holds. For example, devices [A, B]
				// give two items in the same order. A null device array makes the foreach throw.
				if (availableDuoDeviceValue == null)
				{
					List<DuoDeviceItem> items = new List<DuoDeviceItem>();

					foreach (DuoDevice device in availableDevices)
					{
						items.Add(new DuoDeviceItem(device));
					}

					availableDuoDeviceValue = NSArray.FromNSObjects(items.ToArray());
				}

				return availableDuoDeviceValue;
			}
		}

		[Export("showPhone")]
		bool ShowPhone
		{
			get { return showPhoneValue; }
			set
			{
				WillChangeValue("showPhone");
				showPhoneValue = value;
				DidChangeValue("showPhone");
			}
		}

		[Export("showRememberMe")]
		bool ShowRememberMe
		{
			get { return showRememberMeValue; }

			set
			{
				WillChangeValue("showRememberMe");
				showRememberMeValue = value;
				DidChangeValue("showRememberMe");
			}
		}

		[Export("butPasscodeTitle")]
		string ButPasscodeTitle
		{
			get
			{
				// butUsePasscode_Click branches on the same flag, so the label matches the factor:
				// true gives the passcode title and DuoFactor.Passcode, and false gives the SMS
				// title and DuoFactor.Sms.
				if (showUsePasscodeValue)
				{
					return Properties.UIResources.butUsePasscode;
				}
				else
				{
					return Properties.UIResources.butSendSMS;
				}
			}
		}

		[Export("selectedDuoDevice")]
		DuoDeviceItem SelectedDuoDeviceItem
		{
			get
			{
				// Matches on device Id rather than reference and returns the item from the cached
				// array. The result is null when no device is selected or when no Id matches.
				DuoDeviceItem[] array = AvailableDuoDevices.ToManagedArray<DuoDeviceItem>();
				if (SelectedDuoDevice != null)
				{
					return array.FirstOrDefault(x => x.duoDevice.Id == SelectedDuoDevice.Id);
				}

				return null;
			}

			set
			{
				WillChangeValue("selectedDuoDeviceItem");
				// A null value leaves the previously selected device in place.
				if (value != null)
				{
					SelectedDuoDevice = value.duoDevice;

				}
				DidChangeValue("selectedDuoDeviceItem");
			}
		}

		[Outlet]
		HeaderView hvHeader
		{
			get { return hvHeaderValue; }
			set { hvHeaderValue = value; }
		}

		[Outlet]
		NSView pvDevice
		{
			get { return pvDeviceValue; }
			set { pvDeviceValue = value; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeader.Title = Properties.UIResources.gbPasswordManagerAccessDuo2FA;
			hvHeader.Image = Managers.ImageResources.DashboardDuoLarge;
			
			// The OK button is retitled Cancel and the real cancel button is hidden, so the dialog
			// shows a single dismiss button; choices are made through the factor buttons instead.
			DialogHost.OKButton.Title = Properties.UIResources.butCancel;
			DialogHost.CancelButton.Hidden = true;
		}

		[Action("butDuoPush_Click:")]
		void butDuoPush_Click(NSObject sender)
		{
			SelectedDuoFactor = DuoFactor.Push;
			DialogHost.Close(System.Windows.Forms.DialogResult.Yes);
		}

		[Action("butPhone_Click:")]
		void butPhone_Click(NSObject sender)
		{
			SelectedDuoFactor = DuoFactor.Phone;
			DialogHost.Close(System.Windows.Forms.DialogResult.Yes);
		}

		[Action("butUsePasscode_Click:")]
		void butUsePasscode_Click(NSObject sender)
		{
			// Uses the same flag as ButPasscodeTitle, so the factor matches the label shown on the
			// button.
			if (showUsePasscodeValue)
			{
				SelectedDuoFactor = DuoFactor.Passcode;
			}
			else
			{
				SelectedDuoFactor = DuoFactor.Sms;
			}
			DialogHost.Close(System.Windows.Forms.DialogResult.Yes);
		}

		void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (pvDevice != null)
			{
				pvDevice.Dispose();
				pvDevice = null;
			}
		}

		/// <summary>
		/// Wraps a DuoDevice in an NSObject so that AppKit bindings can read its name through the
		/// "name" key.
		/// </summary>
		private class DuoDeviceItem : NSObject
		{
			DuoDevice duoDeviceValue;

			public DuoDeviceItem(DuoDevice device)
			{
				duoDevice = device;
			}

			public DuoDeviceItem()
			{
			}

			public DuoDevice duoDevice
			{
				get { return duoDeviceValue; }
				private set { duoDeviceValue = value; }

			}

			[Export("name")]
			string Name => duoDevice.Name ?? string.Empty;
		}

	}

	/// <summary>
	/// Carries only the constructors needed when the view is created from a handle or loaded from a
	/// nib.
	/// </summary>
	[Register("TransferToRepositoryView")]
	public class TransferToRepositoryView : BaseView
	{
		public TransferToRepositoryView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TransferToRepositoryView(NSCoder coder) : base(coder)
		{
		}

	}
}
