/*
 * Drives the account panel of the navigation area. It fills in the name, email, full name, avatar
 * and role tokens from the engine's logged-in user, and lets the user switch theme, ribbon layout
 * and usage profile. AwakeFromNib labels the segmented controls once the nib outlets are
 * connected, and LoadAccountInformation and UpdateSettings write into those same outlets, so they
 * depend on them being present. The action handlers write each choice into OptionManager.Options
 * and save it. The usage-profile setter persists either through the data source or to local
 * options, depending on whether the data source supports usage profiles. UserImage and the
 * usage-profile properties are exported for Cocoa bindings, so changes are announced with
 * will/did-change notifications.
 */
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using System.Windows.Forms;
namespace Daldevel.RemoteDesktopManager;

[Register("NavigationAccountViewController")]
public partial class NavigationAccountViewController : BaseViewController
{
	/// <summary>
	/// Lazily built list of usage-profile choices for the popup binding; it is created on first
	/// read and reused afterwards.
	/// </summary>
	private NSArray _usageProfiles;
	private NSImage _userImage;

	public NavigationAccountViewController(NativeHandle handle) : base(handle)
	{ }

	[System.Runtime.Versioning.SupportedOSPlatform("macos")]
	[Export("initWithCoder:")]
	public NavigationAccountViewController(NSCoder coder) : base(coder)
	{ }

	public NavigationAccountViewController(ConnectionEngine engine) : base(engine, "NavigationAccountView", NSBundle.MainBundle)
	{ }

	public new NavigationAccountView View => (NavigationAccountView)base.View;

	/// <summary>
	/// Setter for the popup binding. When the data source supports usage profiles, the choice is
	/// saved through the data source and mirrored into the data-source engine's cached user
	/// profiles; otherwise it goes to local options. An unchanged value returns early without
	/// refreshing the main form, and in the supported branch so do offline mode and a failed save.
	/// </summary>
	[Export("selectedUsageProfiles")]
	EnumValueModel SelectedUsageProfiles
	{
		set
		{
			WillChangeValue("selectedUsageProfile");

			if (ConnectionManager.DataSource.IsUsageProfileSupported)
			{
				if (Engine.IsOffline) return;

				UserEntity user = Engine.DataSource.Context.User.UserEntity;
				
				if ((UsageProfile?)value.Value == user.UserProfile.UsageProfile) return;
				if (!ConnectionManager.DataSource.SaveUsageProfile((UsageProfile)value.Value)) return;

				// The context user and the offline engine user each carry their own profile
				// object, so each is updated separately and skipped when its chain is null;
				// otherwise they would keep the old profile after a successful save.
				var offlineEngine = EngineCurrencyManager.DataSourceEngine;

				if (offlineEngine?.Context.User?.UserEntity.UserProfile != null)
				{
					 offlineEngine.Context.User.UserEntity.UserProfile.UsageProfile = (UsageProfile)value.Value;
                }

				if (offlineEngine?.OfflineEngine?.User?.UserProfile != null)
				{
					offlineEngine.OfflineEngine.User.UserProfile.UsageProfile = (UsageProfile)value.Value;
                }

				LogManager.LogUserEdited(Engine, user);
			}
			else
			{
				if ((UsageProfile?)value.Value == OptionManager.Options.UsageProfile) return;
				OptionManager.Options.UsageProfile = (UsageProfile)value.Value;
			}

			// Main form control states are refreshed only after a real change, because every no-op
			// path has already returned.
			UIManager.FrmMain.SetControlStates();
			DidChangeValue("selectedUsageProfile");
		}
	}

	[Export("usageProfiles")]
	NSArray UsageProfiles
	{
		get
		{
			if (_usageProfiles == null)
			{
				_usageProfiles = UIHelper.GetEnumValues([UsageProfile.Full]);
			}
			return _usageProfiles;
		}
	}

    [Export("userImage")]
    NSImage UserImage
    {
        get => _userImage;
        set
        {
            WillChangeValue("userImage");
            _userImage = value;
            DidChangeValue("userImage");
        }
    }

    [Outlet] NSBox boxUserInterfaceProfile { get; set; }
	[Outlet] NSSegmentedControl butRibbon { get; set; }
	[Outlet] NSButton butSharedSettings { get; set; }
	[Outlet] NSSegmentedControl butTheme { get; set; }
	[Outlet] NSImageView imageViewUserIcon { get; set; }
	[Outlet] NSTextField lblEmail { get; set; }
	[Outlet] NSTextField lblFullName { get; set; }
	[Outlet] NSTextField lblName { get; set; }
	[Outlet] NSPopUpButton popUpInterfaceProfile { get; set; }
	[Outlet] NSTokenField tokenField { get; set; }

	public override void AwakeFromNib()
	{
		base.AwakeFromNib();

		// Segment indexes must match the CommonUITheme mapping used in ChangeTheme and
		// UpdateSettings: 0 is System, 1 is Light, 2 is Dark.
		butTheme.SetLabel(UIResources.lblSystem, 0);
		butTheme.SetLabel(UIResources.lblLight, 1);
		butTheme.SetLabel(UIResources.lblDark, 2);

		butTheme.SetImage(Resources.SystemTemplate, 0);
		butTheme.SetImage(Resources.LightTemplate, 1);
		butTheme.SetImage(Resources.DarkTemplate, 2);

		// Segment 0 is the ribbon layout and segment 1 the classic one, matching how ChangeRibbon
		// and UpdateSettings map DisableRibbonMac.
		butRibbon.SetLabel(UIResources.gbRibbon, 0);
		butRibbon.SetLabel(UIResources.lblClassic, 1);
		butRibbon.SetImage(Resources.DockingRibbonTemplate, 0);
		butRibbon.SetImage(Resources.DockingClassicTemplate, 1);

		butSharedSettings.Image = Resources.OptionsTemplate;
	}

	/// <summary>
	/// Because this is async void, callers cannot await it. The text labels fill synchronously,
	/// then the method yields while the user image loads, so the avatar, token flags and profile
	/// box are set only after that await completes.
	/// </summary>
	public async void LoadAccountInformation()
	{
		UserEntity user = Engine.Context.User.UserEntity;

		lblName.StringValue = Engine.Context.User.CurrentLoggedUserName;

		butSharedSettings.Hidden = !SharedSettingsManager.IsSupported();

		var email = SecurityManager.GetUserEmail(Engine);
		// Email is shown only when it differs from the login name; for example, a login that is
		// itself the email address leaves the field blank.
		lblEmail.StringValue = email != lblName.StringValue ? email : string.Empty;

		// With no distinct email, the current Windows user name fills the slot, unless it equals
		// the displayed login name.
		if (string.IsNullOrEmpty(lblEmail.StringValue) && lblName.StringValue != SecurityManager.CurrentWindowsUserName)
		{
			lblEmail.StringValue = SecurityManager.CurrentWindowsUserName;
		}

		if (user != null)
		{
			lblFullName.StringValue = $"{user.UserProfile.FirstName} {user.UserProfile.LastName}";
        }
		else
		{
			lblFullName.StringValue = string.Empty;
		}

		var image = await SecurityManager.GetUserImage(Engine);

		// Falls back to the adaptive "Avatar" SVG when no user image is returned.
		UserImage = image != null
			? (NSImage)image
			: (NSImage)ImageResources.GetSvgImage("Avatar", ImagePaletteType.AdaptedColor);
		
        LoadAccountFlags();
		// The usage-profile box is hidden offline, consistent with the setter, which ignores
		// changes offline in the supported branch.
		boxUserInterfaceProfile.Hidden = Engine.IsOffline;
		popUpInterfaceProfile.SelectItem(SelectedUsageProfiles.Text);
	}

	public void UpdateSettings()
	{
		butTheme.SelectedSegment = (int)OptionManager.Options.CommonUITheme;
		butRibbon.SelectedSegment =  OptionManager.Options.DisableRibbonMac ? (nint)1 : (nint)0;
	}

	/// <summary>
	/// Builds the role tokens: at most one of Administrator or Vault owner, then System DBA, then
	/// the server tag flags.
	/// </summary>
	void LoadAccountFlags()
	{
		NSMutableArray flags = new NSMutableArray();

		if (Engine.Context.IsAdministrator)
		{
			flags.Add(new NSString(UIResources.lblAdministrator));
		}
		else if (Engine.IsVaultOwner)
		{
			flags.Add(new NSString(UIResources.lblVaultOwner));
		}

		// If we are on the IsSQLite datasource (single user), the underlying database is an SQLITE one that is connected using an admin : sa...
		bool allowSystemDBA = Engine.DataSource.IsAdvancedDataSource && !DataSourceManager.IsSQLite;

		// System DBA requires being online, an advanced non-SQLite data source, and security
		// reporting system administrator rights.
		if (!IsOffline && allowSystemDBA && Engine.DataSource.Security.IsSystemAdministrator)
		{
			flags.Add(new NSString(UIResources.lblSystemDBA));
		}

		// SERVER Tags
		int tags = Engine.DataSource.Security.IsUserSupported
			? Engine.Context.User.UserEntity?.UserSecurity?.Tags?.SystemTags ?? 0
			: 0;

		// SystemTags is a bit mask and falls back to 0 when users aren't supported or any link in
		// the chain is null. Bit 0x01 adds External and bit 0x02 adds Privileged, so tags = 3
		// shows both tokens.
		if ((tags & 0x01) == 1)
		{
			flags.Add(new NSString(UIResources.lblExternal));
		}

		if ((tags & 0x02) == 2)
		{
			flags.Add(new NSString(UIResources.lblPrivileged));
		}

		// Assigning ObjectValue replaces the whole token set, so repeated loads don't accumulate
		// flags.
		tokenField.ObjectValue = flags;
	}

	#region Actions

	[Action("ChangeRibbon:")]
	void ChangeRibbon(NSObject sender)
	{
		var control = sender as NSSegmentedControl;
		switch (control.SelectedSegment)
		{
			case 0:
				OptionManager.Options.DisableRibbonMac = false;
				break;
			case 1:
				OptionManager.Options.DisableRibbonMac = true;
				break;
		}

		// The main window is reinitialized to apply the chosen layout, and the options are then
		// persisted.
		UIManager.FrmMain.ReinitializeWindow();
		OptionManager.SaveOptions();
	}

	[Action("ChangeTheme:")]
	void ChangeTheme(NSObject sender)
	{
		var control = sender as NSSegmentedControl;
		switch (control.SelectedSegment)
		{
			case 0:
				OptionManager.Options.CommonUITheme = CommonUITheme.System;
				break;
			case 1:
				OptionManager.Options.CommonUITheme = CommonUITheme.Light;
				break;
			case 2:
				OptionManager.Options.CommonUITheme = CommonUITheme.Dark;
				break;
		}

		// System maps to a null appearance, which makes AppKit follow the system-wide appearance
		// again.
		NSApplication.SharedApplication.Appearance = OptionManager.Options.CommonUITheme switch
		{
            CommonUITheme.Light => NSAppearance.GetAppearance(NSAppearance.NameAqua),
            CommonUITheme.Dark => NSAppearance.GetAppearance(NSAppearance.NameDarkAqua),
            _ => null,
        };

        OptionManager.SaveOptions();
	}

	[Action("OpenSharedSettings:")]
	void OpenSharedSettings(NSObject sender)
	{
		// The dialog controller is released in finally, whether the sheet ends with OK, another
		// result or an exception.
		var dialog = new SharedSettingsViewController(Engine);
		try
		{
			if (DialogHelper.RunSheetForController(dialog, true) != DialogResult.OK)
			{
				return;
			}
		}
		finally
		{
			dialog.Release();
		}
	}

	#endregion

	/// <summary>
	/// Disposes each connected outlet and nulls it, so the fields no longer reference released
	/// native objects.
	/// </summary>
	void ReleaseDesignerOutlets()
	{
		if (boxUserInterfaceProfile != null)
		{
			boxUserInterfaceProfile.Dispose();
			boxUserInterfaceProfile = null;
		}

		if (butRibbon != null)
		{
			butRibbon.Dispose();
			butRibbon = null;
		}

		if (butSharedSettings != null)
		{
			butSharedSettings.Dispose();
			butSharedSettings = null;
		}

		if (butTheme != null)
		{
			butTheme.Dispose();
			butTheme = null;
		}

		if (imageViewUserIcon != null)
		{
			imageViewUserIcon.Dispose();
			imageViewUserIcon = null;
		}

		if (lblEmail != null)
		{
			lblEmail.Dispose();
			lblEmail = null;
		}

		if (lblFullName != null)
		{
			lblFullName.Dispose();
			lblFullName = null;
		}

		if (lblName != null)
		{
			lblName.Dispose();
			lblName = null;
		}

		if (popUpInterfaceProfile != null)
		{
			popUpInterfaceProfile.Dispose();
			popUpInterfaceProfile = null;
		}

		if (tokenField != null)
		{
			tokenField.Dispose();
			tokenField = null;
		}
	}
}
