/*
 * Edits CyberArk AIM settings: an application ID, a certificate mode chosen from a popup, and a
 * certificate thumbprint picked from the keychain. KVO-exported properties back the bindings
 * created in AddAccountSpecificRowsToBox. The mode popup is fed a lazily built list of
 * EnumValueModel entries and maps its selection back to the CyberArkAimCertificateMode enum. Load
 * and save copy the three values to and from DataSourceUserSettings. The button handler subscribed
 * when the rows are built is unsubscribed in Release.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

using Foundation;

using ObjCRuntime;
namespace Client;

public class CyberArkAimMyAccountSettingsViewController : BaseMyAccountSettingsViewController
{
	String applicationID;

	/// <summary>
	/// Built once, on the first read of AvailableCertificateModes, and reused afterwards, so the
	/// popup content and the CertificateMode lookup see the same item objects.
	/// </summary>
	NSArray availableCertificateModes;

	UIButtonCell butThumbprint;

	CyberArkAimCertificateMode certificateMode;

	Boolean isManualCertificate;

	String thumbprint;

	public CyberArkAimMyAccountSettingsViewController(NativeHandle handle) : base(handle)
	{

	}

	[Export("initWithCoder:")]
	public CyberArkAimMyAccountSettingsViewController(NSCoder coder) : base(coder)
	{
	}

	public CyberArkAimMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
	{
	}

	protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.CyberArkAIM;

	[Export("applicationID")]
	private String ApplicationID
	{
		get { return this.applicationID; }
		set
		{
			this.WillChangeValue("applicationID");
			this.applicationID = value;
			this.DidChangeValue("applicationID");
		}
	}

	[Export("availableCertificateModes")]
	private NSArray AvailableCertificateModes
	{
		get
		{
			if (this.availableCertificateModes == null)
			{
				// The list holds a single entry, Automatic, whose label has the unsupported suffix
				// appended; the popup therefore offers only that choice.
				this.availableCertificateModes = UIHelper.GetEnumValues(new Dictionary<CyberArkAimCertificateMode, String>() {
                    { CyberArkAimCertificateMode.Automatic, BusinessResources.CyberArkAimCertificateMode_Automatic + " - " + UIResources.lblUnsupported },
                });
			}
			return this.availableCertificateModes;
		}
	}

	/// <summary>
	/// KVO key fed by the popup's selectedObject binding, which reads back the matching entry of
	/// the available modes; a null or undefined enum value falls back to Automatic.
	/// </summary>
	[Export("certificateMode")]
	private EnumValueModel CertificateMode
	{
		get
		{
			// Linear search over the available modes for the entry whose integer Value equals the
			// current enum. Because the list holds only Automatic, any other mode loaded from
			// settings yields null and the popup shows no selection.
			for (nuint i = 0; i < this.AvailableCertificateModes.Count; i++)
			{
				var item = this.AvailableCertificateModes.GetItem<EnumValueModel>(i);
				if (item != null && item.Value == (int)this.certificateMode)
				{
					return item;
				}
			}

			return null;
		}
		// An EnumValueModel whose Value is not a defined CyberArkAimCertificateMode is mapped to
		// Automatic, the same as null. Every path goes through SetCertificateMode, so observers
		// are notified.
		set
		{
			if (value == null)
			{
				this.SetCertificateMode(CyberArkAimCertificateMode.Automatic);
			}
			else if (Enum.IsDefined(typeof(CyberArkAimCertificateMode), value.Value))
			{
				this.SetCertificateMode((CyberArkAimCertificateMode)value.Value);
			}
			else
			{
				this.SetCertificateMode(CyberArkAimCertificateMode.Automatic);
			}
		}
	}
	/// <summary>
	/// Exported as isManualCertificate although the C# property is named PropertyName. The
	/// thumbprint field and its button are hidden while this flag is false.
	/// </summary>
	[Export("isManualCertificate")]
	private Boolean PropertyName
	{
		get { return this.isManualCertificate; }
		set
		{
			this.WillChangeValue("isManualCertificate");
			this.isManualCertificate = value;
			this.DidChangeValue("isManualCertificate");
		}
	}

	[Export("thumbprint")]
	private String Thumbprint
	{
		get { return this.thumbprint; }
		set
		{
			this.WillChangeValue("thumbprint");
			this.thumbprint = value;
			this.DidChangeValue("thumbprint");
		}
	}

	/// <summary>
	/// Unsubscribes the thumbprint button handler only after the base release succeeds. If the base
	/// returns false, the handler stays attached and false is passed on. Expects butThumbprint to
	/// have been created by AddAccountSpecificRowsToBox.
	/// </summary>
	public override Boolean Release()
	{
		if (!base.Release())
		{
			return false;
		}

		this.butThumbprint.NativeButton.Activated -= this.butThumbprint_Activated;

		return true;
	}

	protected override void AddAccountSpecificRowsToBox(UIBox box)
	{
		var defaultBindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };
		// Controls bound with this negating transformer are hidden when isManualCertificate is
		// false and shown when it is true.
		var negateBindingOptions = new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

		var applicationIDPasswordTextField = new UIPasswordViewCell(this.Engine, 300f);
		applicationIDPasswordTextField.NativePasswordView.TextField.Bind("value", this, "applicationID", defaultBindingOptions);
		applicationIDPasswordTextField.NativePasswordView.ShowToggleButton = false;
		applicationIDPasswordTextField.NativePasswordView.ShowOptionButton = false;

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblApplicationId, 150f, true),
			applicationIDPasswordTextField
		);

		var certificateModeCell = new UIPopUpButtonCell(300f);
		// content supplies the EnumValueModel objects and contentValues supplies their text for
		// display. selectedObject round-trips the chosen object through the CertificateMode
		// property.
		certificateModeCell.NativeButton.Bind("content", this, "availableCertificateModes");
		certificateModeCell.NativeButton.Bind("contentValues", this, "availableCertificateModes.text");
		certificateModeCell.NativeButton.Bind("selectedObject", this, "certificateMode");

		box.CreateStandardRow(
			new UILabelCell(UIResources.lblCertificateMode, true),
			certificateModeCell
		);

		var thumbprintTextField = new UITextFieldCell(300f);
		thumbprintTextField.NativeTextField.Bind("value", this, "thumbprint", defaultBindingOptions);
		thumbprintTextField.NativeTextField.Enabled = false; //the 'Select' button handles this TextField
		thumbprintTextField.NativeTextField.Bind("hidden", this, "isManualCertificate", negateBindingOptions);

		this.butThumbprint = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
		this.butThumbprint.NativeButton.Bind("hidden", this, "isManualCertificate", negateBindingOptions);
		this.butThumbprint.NativeButton.Activated += this.butThumbprint_Activated;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.CyberArkAimApplicationID = String.Empty;
		userSettings.CyberArkAimCertificateMode = CyberArkAimCertificateMode.Automatic;
		userSettings.CyberArkAimCertificateThumbprint = String.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		this.ApplicationID = userSettings.CyberArkAimApplicationID;
		this.certificateMode = userSettings.CyberArkAimCertificateMode;
		this.Thumbprint = userSettings.CyberArkAimCertificateThumbprint;
	}

	protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
	{
		return DataSourceManager.UserSettings.CyberArkAimSaveLocation;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.CyberArkAimApplicationID = this.ApplicationID;
		userSettings.CyberArkAimCertificateMode = this.certificateMode;
		userSettings.CyberArkAimCertificateThumbprint = this.Thumbprint;
	}

	protected override void SaveSettingsGeneral()
	{
		DataSourceManager.UserSettings.CyberArkAimSaveLocation = saveLocation;
	}

	void butThumbprint_Activated(Object sender, EventArgs e)
	{
		// SelectCertificate receives the view's window and a callback that gets the chosen
		// thumbprint. The assignment goes through ThreadManager.Invoke, and the Thumbprint setter
		// then notifies the bound, non-editable text field.
		KeychainManager.SelectCertificate(this.View.Window, UIResources.lblCertificate, (certificateThumbprint) =>
		{
			ThreadManager.Invoke(() => this.Thumbprint = certificateThumbprint);
		});
	}

	/// <summary>
	/// Changes certificateMode with KVO notifications on the certificateMode key, which the popup's
	/// selectedObject binding observes.
	/// </summary>
	void SetCertificateMode(CyberArkAimCertificateMode mode)
	{
		this.WillChangeValue("certificateMode");
		this.certificateMode = mode;
		this.DidChangeValue("certificateMode");
	}
}
