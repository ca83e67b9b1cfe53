/*
 * An AppKit view controller that shows the current two-factor authentication method for either a
 * data source or a server user, and lets it be changed. InitializeDataSourceMode or
 * InitializeServerMode has to run before the nib awakes, because AwakeFromNib reads Info,
 * DataSource and TwoFactorUsageMode to find the current descriptor and build the list of offered
 * types. The view binds to the exported properties, so each of their setters wraps the change in
 * WillChangeValue/DidChangeValue. Save and Settings both go through RunChange, which prepares a
 * descriptor and lets it configure Info. Afterwards RunChange either refreshes the display through
 * ConfigureInfo or restores the type that was loaded at start.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using AppKit;
	using Business;
	using Client;
	using Client.Scaffolds;
	using Properties;
	using Foundation;
	using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;

	[Register("TwoFactorConfigurationViewController")]
	public partial class TwoFactorConfigurationViewController : BaseViewController
	{
		#region Fields

		private string _authenticationName;

		private TwoFactorAuthenticationType _authenticationType;

		/// <summary>
		/// Holds EnumValueModel entries for the type selector; the AuthenticationType getter
		/// searches this array for the entry that matches _authenticationType.
		/// </summary>
		private NSArray _availableAuthenticationType;

		private bool _editMode;

		/// <summary>
		/// Holds the descriptor captured in AwakeFromNib; RunChange restores
		/// Info.AuthenticationType from it when a descriptor's Configure returns false.
		/// </summary>
		private BaseTwoFactorDescriptor _initialDescriptor;

		private bool _isConfigurable;

		private bool _isDuo;

		#endregion

		public TwoFactorConfigurationViewController(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public TwoFactorConfigurationViewController(NSCoder coder) : base(coder)
		{

		}

		public TwoFactorConfigurationViewController(Managers.ISecurityManager manager, TwoFactorAuthenticationType defaultAuthenticationType) : base("TwoFactorConfigurationViewController", NSBundle.MainBundle)
		{
			this.DefaultAuthenticationType = defaultAuthenticationType;
			this.Manager = manager;
		}

		#region Properties

		public IConnectionDataSourceModel DataSource { get; private set; }

		public TwoFactorAuthenticationType DefaultAuthenticationType { get; private set; }

		public BaseTwoFactorDescriptor Descriptor { get; private set; }

		[Export("editMode")]
		public bool EditMode
		{
			get
			{
				return _editMode;
			}
			set
			{
				WillChangeValue("editMode");
				_editMode = value;
				DidChangeValue("editMode");
			}
		}

		public TwoFactorInfo Info { get; private set; }

		[Export("isConfigurable")]
		public bool IsConfigurable
		{
			get
			{
				return _isConfigurable;
			}
			set
			{
				WillChangeValue("isConfigurable");
				_isConfigurable = value;
				DidChangeValue("isConfigurable");
			}
		}

		[Export("isDuo")]
		public bool IsDuo
		{
			get
			{
				return _isDuo;
			}
			set
			{
				WillChangeValue("isDuo");
				_isDuo = value;
				DidChangeValue("isDuo");
			}
		}

		public bool IsEmailTwoFactorAvailable { get; private set; }

		public Managers.ISecurityManager Manager { get; private set; }

		public TwoFactorUsageMode TwoFactorUsageMode { get; private set; }

		public Business.Entities.UserEntity User { get; set; }

		public Guid UserInfoID { get; private set; }

		public string UserName { get; private set; }

		public TwoFactorConfigurationView View
		{
			get
			{
				return (TwoFactorConfigurationView)base.View;
			}
		}

		#endregion

		#region AppKit Properties

		[Export("authenticationName")]
		private string AuthenticationName
		{
			get
			{
				return _authenticationName;
			}
			set
			{
				WillChangeValue("authenticationName");
				_authenticationName = value;
				DidChangeValue("authenticationName");
			}
		}

		/// <summary>
		/// Bridges the selector's EnumValueModel to the enum field by its int Value.
		/// </summary>
		[Export("authenticationType")]
		private EnumValueModel AuthenticationType
		{
			// The offered value of the chosen type (null when it is not offered).
			get => NSArray.FromArray<EnumValueModel>(this.AvailableAuthenticationType)?.FirstOrDefault(v => v.Value == (int)this._authenticationType);
			set
			{
				WillChangeValue("authenticationType");

				// A null model, or a Value that is not a member of the enum, falls back to None
				// instead of storing an undefined enum value.
				if (value == null || !Enum.IsDefined(typeof(TwoFactorAuthenticationType), value.Value))
				{
					this._authenticationType = TwoFactorAuthenticationType.None;
				}
				else
				{
					this._authenticationType = (TwoFactorAuthenticationType)value.Value;
				}

				DidChangeValue("authenticationType");
			}
		}

		[Export("availableAuthenticationType")]
		private NSArray AvailableAuthenticationType
		{
			get
			{
				return _availableAuthenticationType;
			}
			set
			{
				WillChangeValue("availableAuthenticationType");
				_availableAuthenticationType = value;
				DidChangeValue("availableAuthenticationType");
			}
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			//Header
			this.headerView.Title = UIResources.FrmTwoFactorConfiguration_WizardTitle;
			this.headerView.Image = Managers.ImageResources.RibbonSecurityProviderLarge;

			//Dialog Host
			this.DialogHost.OKButton.Title = UIResources.butClose;
			this.DialogHost.CancelButton.Hidden = true;

			//Initalize Descriptor
			this.ConfigureInfo(this.Info);

			//Save Initial Descriptor
			this._initialDescriptor = this.Descriptor;

			//Remove unsupported Two Fa

			if (this.DataSource == null)
			{
				// With no data source, the offered types come from the server.
				// GetTwoFactorAuthenticationsTypes turns that supported list into the list of
				// types to exclude.
				this.AvailableAuthenticationType = UIHelper.GetEnumValues<TwoFactorAuthenticationType>(this.GetTwoFactorAuthenticationsTypes(this.GetSupportedTwoFactorAuthenticationsTypes()), null);
			}
			else
			{
				var descriptors = new List<TwoFactorAuthenticationType>();

				// TwoFactorUsageMode holds one value, so at most one of the two checks passes and
				// each descriptor's type is added at most once.
				foreach (var d in Kernel.TwoFactorService.Descriptors)
				{
					if (this.TwoFactorUsageMode == TwoFactorUsageMode.DataSourceMode && d.SupportDataSourceMode)
					{
						descriptors.Add(d.AuthenticationType);
					}

					if (this.TwoFactorUsageMode == TwoFactorUsageMode.ServerMode && d.SupportServerMode)
					{
						descriptors.Add(d.AuthenticationType);
					}
				}

				this.AvailableAuthenticationType = UIHelper.GetEnumValues<TwoFactorAuthenticationType>(this.GetTwoFactorAuthenticationsTypes(descriptors.ToArray()), null);

				this.ConfigureInfo(this.Info);
			}
		}

		//Initialize Methods
		public void InitializeDataSourceMode(IConnectionDataSourceModel dataSource)
		{
			// A null data source leaves DataSource, Info and the usage mode unchanged.
			if (dataSource == null)
			{
				return;
			}

			this.DataSource = dataSource;
			this.Info = dataSource.DataSource.TwoFactorInfo;
			// The field is written directly, so no authenticationType change notification is
			// raised here.
			this._authenticationType = Info.AuthenticationType;

			this.TwoFactorUsageMode = TwoFactorUsageMode.DataSourceMode;

		}

		public void InitializeServerMode(Business.Entities.UserEntity user, TwoFactorInfo info, bool isEmailTwoFactorAvailable)
		{
			// user.UserSecurity must be non-null. Its ID later reaches descriptors as a string in
			// InitializeServerMode and as a Guid in Configure.
			this.UserInfoID = user.UserSecurity.ID;
			this.UserName = user.UserSecurity.Name;
			this.Info = info;
			this.User = user;
			this._authenticationType = Info.AuthenticationType;

			this.IsEmailTwoFactorAvailable = isEmailTwoFactorAvailable;
			this.TwoFactorUsageMode = TwoFactorUsageMode.ServerMode;
		}

		partial void butCancelChangeClick(NSObject sender)
		{
			this.ConfigureEditMode(false);
		}

		partial void butChangeClick(NSObject sender)
		{
			this.ConfigureEditMode(true);
		}

		partial void butDuoGeneralSettingsClick(NSObject sender)
		{
			this.RunChangeDuo();
		}

		//Utils
		private void ConfigureInfo(TwoFactorInfo info)
		{
			// Find must return a descriptor for the info's type, because its Name is read on the
			// next line.
			this.Descriptor = Kernel.TwoFactorService.Find(info.AuthenticationType);

			this.AuthenticationName = this.Descriptor.Name;

			this.ConfigureEditMode(false);
		}

		/// <summary>
		/// While editing, the close button is disabled and IsConfigurable is false.
		/// </summary>
		private void ConfigureEditMode(bool editMode)
		{
			this.EditMode = editMode;

			this.DialogHost.OKButton.Enabled = !this.EditMode;
			this.IsConfigurable = (this.Descriptor.IsConfigurable && !this.EditMode);

			// IsDuo is only computed outside server mode. In server mode nothing here ever sets it
			// true.
			if (this.TwoFactorUsageMode == TwoFactorUsageMode.ServerMode)
			{
				return;
			}

			this.IsDuo = (this.Descriptor != null && this.Descriptor.AuthenticationType == TwoFactorAuthenticationType.Duo);
		}

		[Action("butSaveClick:")]
		private void Save(NSObject sender)
		{
			// Uses the descriptor for the selected type. If there is no descriptor, nothing
			// changes and edit mode stays on.
			var authenticationType = Kernel.TwoFactorService.Find((TwoFactorAuthenticationType)this.AuthenticationType.Value);
			if (authenticationType == null)
			{
				return;
			}

			// Only InitializeServerMode sets IsEmailTwoFactorAvailable. In data source mode it
			// stays false, so choosing Email always shows the message and stops.
			if (authenticationType.AuthenticationType == TwoFactorAuthenticationType.Email)
			{
				if (!this.IsEmailTwoFactorAvailable)
				{
					Kernel.UIService.ShowMessage(MsgResources.TheEmailIsRequired);
					return;
				}
			}

			this.RunChange(authenticationType);
			this.ConfigureEditMode(false);
		}

		[Action("butSettingsClick:")]
		private void Settings(NSObject sender)
		{
			this.RunChange(this.Descriptor);
		}

		private void RunChange(BaseTwoFactorDescriptor da)
		{
			// Choosing None configures the constructor's DefaultAuthenticationType instead.
			if (da.AuthenticationType == TwoFactorAuthenticationType.None)
			{
				da = Kernel.TwoFactorService.Find(this.DefaultAuthenticationType);
			}

			// For Duo in data source mode, missing keys open the Duo settings sheet. Cancelling
			// that sheet aborts the whole change.
			if (!this.CheckDuoSupportedMode(da))
			{
				return;
			}

			switch (TwoFactorUsageMode)
			{
				case TwoFactorUsageMode.DataSourceMode:
					da.InitializeDataSourceMode(this.DataSource == null ? null : this.DataSource.DataSource, this.Info);
					break;
				case TwoFactorUsageMode.ServerMode:

					// SMS reads the user's cell phone into a static field on
					// SmsTwoFactorDescriptor before server initialization, so User must be set.
					if (da.AuthenticationType == TwoFactorAuthenticationType.Sms)
					{
						SmsTwoFactorDescriptor.CellPhone = User.UserProfile.CellPhone;
					}

					da.InitializeServerMode(this.UserInfoID.ToString(), this.Info, this.Manager);

					//Set the Data Source to check if it is in account mode
					if (da.AuthenticationType == TwoFactorAuthenticationType.Duo)
					{
						((DuoTwoFactorDescriptor)da).DataSource = this.DataSource == null ? null : this.DataSource.DataSource;
					}

					break;
			}

			// Duo descriptors get UserName in both modes; in data source mode UserName is never
			// assigned here, so it stays null.
			var d = da as DuoTwoFactorDescriptor;
			if (d != null)
			{
				d.Initialize(this.UserName);
			}

			if (da is EmailTwoFactorDescriptor)
			{
				// Email needs User, which only InitializeServerMode supplies.
				this.Info.AccountName = User.UserAccount.Email;
			}

			if (da is RadiusTwoFactorDescriptor || da is VascoSoapTwoFactorDescriptor)
			{
				this.Info.AccountName = this.UserName;
			}

			// The account label prefers the connection name and falls back to the user name. If
			// both are blank, AccountName keeps its previous value.
			if (da is GoogleAuthenticatorTwoFactorDescriptor)
			{
				var connectionName = this.DataSource?.DataSource?.Name;
				if (this.DataSource != null && !String.IsNullOrWhiteSpace(connectionName))
				{
					this.Info.AccountName = connectionName;
				}
				else if (!String.IsNullOrEmpty(this.UserName))
				{
					this.Info.AccountName = this.UserName;
				}
			}

			// When Configure returns true, the descriptor, name and flags are reloaded from Info.
			// When it returns false, only the type is rolled back.
			if (da.Configure(this.Info, this.Manager, this.UserInfoID))
			{
				this.ConfigureInfo(this.Info);
			}
			else
			{
				this.Info.AuthenticationType = this._initialDescriptor.AuthenticationType;
			}

			// Ending on None also clears IsPreConfigured, whichever branch ran above.
			if (this.Info.AuthenticationType == TwoFactorAuthenticationType.None)
			{
				this.Info.IsPreConfigured = false;
			}
		}

		/// <summary>
		/// Returns the complement of the supported types, and None always counts as supported.
		/// Example: if the enum held only None, Email, Sms and Duo, and [Sms] is passed, supported
		/// becomes [None, Sms] and the result is [Email, Duo]. A null argument excludes every type
		/// except None.
		/// </summary>
		private TwoFactorAuthenticationType[] GetTwoFactorAuthenticationsTypes(TwoFactorAuthenticationType[] currentSupported)
		{
			var list = System.Enum.GetValues(typeof(TwoFactorAuthenticationType)).Cast<TwoFactorAuthenticationType>().ToList();
			var exclude = new List<TwoFactorAuthenticationType>();

			var supported = new List<TwoFactorAuthenticationType>();
			if (currentSupported != null)
			{
				supported = currentSupported.ToList();
			}

			if (!supported.Contains(TwoFactorAuthenticationType.None))
			{
				supported.Insert(0, TwoFactorAuthenticationType.None);
			}

			foreach (TwoFactorAuthenticationType item in list)
			{
				if (!supported.Contains(item))
				{
					exclude.Add(item);
				}
			}

			return exclude.ToArray();
		}

		/// <summary>
		/// Asks the server client for supported types only when the manager's DataSourceType is the
		/// online value checked here. Without a manager, or with another data source type, the
		/// array is empty, so the exclusion list leaves only None.
		/// </summary>
		private TwoFactorAuthenticationType[] GetSupportedTwoFactorAuthenticationsTypes()
		{
			if (this.Manager == null)
			{
				return new TwoFactorAuthenticationType[0];
			}

			if (this.Manager.DataSourceType != DataSourceType.RemoteDesktopManagerOnline)
			{
				return new TwoFactorAuthenticationType[0];
			}

			// Assumes the connection manager's current data source is an RDMSConnectionDataSource
			// whenever the type check passes.
			return ((Business.DataSources.RDMSConnectionDataSource)Managers.ConnectionManager.DataSource).Client.GetTwoFactorSupportedType();
		}

		/// <summary>
		/// Returns false only for Duo in data source mode when a key, secret or host name is empty
		/// and the settings sheet is not confirmed.
		/// </summary>
		private bool CheckDuoSupportedMode(BaseTwoFactorDescriptor da)
		{
			if (this.TwoFactorUsageMode == TwoFactorUsageMode.DataSourceMode)
			{
				if (da.AuthenticationType == TwoFactorAuthenticationType.Duo)
				{
					if (String.IsNullOrEmpty(this.DataSource.DuoIntegrationKey) || String.IsNullOrEmpty(this.DataSource.DuoSecretKey) || String.IsNullOrEmpty(this.DataSource.DuoApiHostname))
					{
						return this.RunChangeDuo();
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Opens the Duo sheet prefilled with the data source's values and writes all four back
		/// only on OK. DataSource must be non-null, so the Duo settings button only works in data
		/// source mode.
		/// </summary>
		private bool RunChangeDuo()
		{
			var duoSettingsViewController = new DuoSettingsViewController(this.DataSource.DuoIntegrationKey, this.DataSource.DuoSecretKey, this.DataSource.DuoApiHostname, this.DataSource.DuoUsername);
			if (DialogHelper.RunSheetForController(duoSettingsViewController) == DialogResult.OK)
			{
				this.DataSource.DuoIntegrationKey = duoSettingsViewController.IntegrationKey;
				this.DataSource.DuoSecretKey = duoSettingsViewController.SecretKey;
				this.DataSource.DuoApiHostname = duoSettingsViewController.ApiHostname;
				this.DataSource.DuoUsername = duoSettingsViewController.DuoUsername;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches a selector entry against the stored type the same way the AuthenticationType
		/// getter does.
		/// </summary>
		private bool IsSelectedAuthenticationType(EnumValueModel model)
		{
			return model.Value == (int)this._authenticationType;
		}

	}
}
