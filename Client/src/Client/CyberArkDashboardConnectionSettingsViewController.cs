/*
 * Edits a CyberArk dashboard entry through a nib-based view, with the controller exposing
 * key-value properties that the nib's bindings read and write. AwakeFromNib binds the custom
 * password field and starts observers on the model's authentication and domain settings; each
 * observer runs once at once and again on every change, switching the credential tab, the SAML
 * flag and the enabled state of the domain controls. The credential pickers list CyberArk
 * dashboard entries of one credential type, built lazily from ConnectionManager, and store the
 * chosen entry's ID as a string on the model. OnBeforeOKClick checks the licence and the required
 * fields in order before the entry can be saved.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Security;
using DRDM = Daldevel.RemoteDesktopManager;
using DRDMBUSINESS = Daldevel.RemoteDesktopManager.Business;
using DRDMKERNEL = Daldevel.RemoteDesktopManager.Kernel;
using DRDMPROPERTIES = Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Providers.Cloud;
using Daldevel.RemoteDesktopManager.Tools;
using Client.Controls;
using Client.Scaffolds;

namespace Client
{
    /// <summary>
    /// Registered under the name the nib uses, so the nib can create this view class.
    /// </summary>
    [Register("CyberArkDashboardConnectionSettingsView")]
	public class CyberArkDashboardConnectionSettingsView : BaseView
	{
		public CyberArkDashboardConnectionSettingsView (NativeHandle handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public CyberArkDashboardConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("CyberArkDashboardConnectionSettingsViewController")]
	[EditorForTypeDescriptorAttribute(typeof(CyberArkDashboardConnectionTypeDescriptor))]
	public class CyberArkDashboardConnectionSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Cached list of AAM credential entries; it stays a snapshot for the lifetime of the
		/// controller once it is built.
		/// </summary>
		private NSArray aamConnections;
		/// <summary>
		/// Bound UI flags. Each one is set through a setter that sends change notifications, so
		/// bound controls update.
		/// </summary>
		private bool clearRDPVisible;
		private bool customFieldActivated;
		private bool domainFieldActivated;
		private bool isSAMLMode;
		private NSArray rsaConnections;

		#region Constructors

		public CyberArkDashboardConnectionSettingsViewController(NativeHandle handle)
			: base(handle)
		{ }

		[Export("initWithCoder:")]
		public CyberArkDashboardConnectionSettingsViewController(NSCoder coder)
			: base(coder)
		{ }
		
		/// <summary>
		/// Uses the current UI engine and loads the nib named after the view from the main bundle.
		/// </summary>
		public CyberArkDashboardConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(DRDM.Managers.EngineCurrencyManager.CurrentUIEngine, descriptor, "CyberArkDashboardConnectionSettingsView", NSBundle.MainBundle)
		{ }
		
		public CyberArkDashboardConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle)
			: base(engine, descriptor, nibName, bundle)
		{ }
		
		#endregion
		
		#region Properties and Outlets

		[Export("aamConnections")]
		public NSArray AamConnections
		{
			get
			{
				if (aamConnections == null)
				{
					aamConnections = InitializeAAMCredentialList();
				}
				
				return aamConnections;
			}
		}
		
		[Export("clearRDPVisible")]
		public bool ClearRDPVisible
		{
			get { return clearRDPVisible; }
			set
			{
				WillChangeValue("clearRDPVisible");
				clearRDPVisible = value;
				DidChangeValue("clearRDPVisible");
			}
		}
		
		[Export("customFieldActivated")]
		public bool CustomFieldActivated
		{
			get { return customFieldActivated; }
			set
			{
				WillChangeValue("customFieldActivated");
				customFieldActivated = value;
				DidChangeValue("customFieldActivated");
			}
		}
		
		[Export("domainFieldActivated")]
		public bool DomainFieldActivated
		{
			get { return domainFieldActivated; }
			set
			{
				WillChangeValue("domainFieldActivated");
				domainFieldActivated = value;
				DidChangeValue("domainFieldActivated");
			}
		}
		
		[Export("isSAMLMode")]
		public bool IsSAMLMode
		{
			get { return isSAMLMode; }
			set
			{
				WillChangeValue("isSAMLMode");
				isSAMLMode = value;
				DidChangeValue("isSAMLMode");
			}
		}
		
		[Export("rsaConnections")]
		public NSArray RsaConnections
		{
			get
			{
				if (rsaConnections == null)
				{
					rsaConnections = InitializeRSASecurIDCredentialList();
				}
				
				return rsaConnections;
			}
		}

		[Export("selectedAamConnection")]
		public ConnectionModel SelectedAamConnection
		{
			// Reading this property can write to the model: when no ID is stored and the list has
			// entries, the first entry is selected and saved. The getter reads AamConnections
			// first, so the backing field is filled before it is used below.
			get
			{
				if (string.IsNullOrEmpty(ConnectionModel.CyberArkDashboard.CyberArkAAMConnectionID) && AamConnections.Count > 0)
				{
					SelectedAamConnection = aamConnections.GetItem<ConnectionModel>(0);
				}

				for (nuint i = 0; i < AamConnections.Count; i++)
				{
					if (aamConnections.GetItem<ConnectionModel>(i).Connection.ID.ToString() == ConnectionModel.CyberArkDashboard.CyberArkAAMConnectionID)
					{
						return aamConnections.GetItem<ConnectionModel>(i);
					}
				}

				return null;
			}
			// A null selection stores an empty string, which makes the getter pick the first entry
			// again on its next read. Otherwise the ID is stored as its string form, and the
			// getter matches it by string equality.
			set
			{
				WillChangeValue("selectedAamConnection");
				if (value == null)
				{
					ConnectionModel.CyberArkDashboard.CyberArkAAMConnectionID = string.Empty;
				}
				else
				{
					ConnectionModel.CyberArkDashboard.CyberArkAAMConnectionID = value.Connection.ID.ToString();
				}
				DidChangeValue("selectedAamConnection");
			}
		}

		[Export("selectedRsaConnection")]
		public ConnectionModel SelectedRsaConnection
		{
			// Works like SelectedAamConnection, but it reads the rsaConnections field directly, so
			// it expects RsaConnections to have been read first.
			get
			{
				if (string.IsNullOrEmpty(ConnectionModel.CyberArkDashboard.CyberArkRSASecurIDConnectionID) && rsaConnections.Count > 0)
				{
					SelectedRsaConnection = rsaConnections.GetItem<ConnectionModel>(0);
				}

				for (nuint i = 0; i < rsaConnections.Count; i++)
				{
					if (rsaConnections.GetItem<ConnectionModel>(i).Connection.ID.ToString() == ConnectionModel.CyberArkDashboard.CyberArkRSASecurIDConnectionID)
					{
						return rsaConnections.GetItem<ConnectionModel>(i);
					}
				}

				return null;
			}
			set
			{
				WillChangeValue("selectedRsaConnection");
				if (value == null)
				{
					ConnectionModel.CyberArkDashboard.CyberArkRSASecurIDConnectionID = string.Empty;
				}
				else
				{
					ConnectionModel.CyberArkDashboard.CyberArkRSASecurIDConnectionID = value.Connection.ID.ToString();
				}
				DidChangeValue("selectedRsaConnection");
			}
		}

		[Export("sharedPasswordEnabled")]
		public bool SharedPasswordEnabled => !DRDMKERNEL.ConnectionService.DataSourceSettings.DisableSharedPassword;
		
		/// <summary>
		/// Casts the base view to the registered view type, so it assumes the nib supplies that
		/// class.
		/// </summary>
		public new CyberArkDashboardConnectionSettingsView View
		{
			get { return (CyberArkDashboardConnectionSettingsView)base.View; }
		}

		[Export("isLicensed")]
		private bool IsLicensed
		{
			// Read by the nib through the isLicensed key.
			get { return RegistrationManager.IsLicensed(Engine, Daldevel.Licensing.Enums.Product.CyberArkDashboard, false); }
		}

		[Export("unlicensedWarning")]
		private string UnlicensedWarning
		{
			get { return RegistrationManager.GetNotLicensedWarningMessage(Daldevel.Licensing.Enums.Product.CyberArkDashboard); }
		}

		[Outlet]
		private RDMPasswordView pvCustomCred { get; set; }

		[Outlet]
		private NSTabViewItem tabCustom { get; set; }

		[Outlet]
		private NSTabViewItem tabEmpty { get; set; }

		[Outlet]
		private NSTabViewItem tabLinked { get; set; }

		[Outlet]
		private NSTabViewItem tabUserVault { get; set; }

		[Outlet]
		private NSTabView tvCyberArk { get; set; }
		
		#endregion
		
		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Bind custom credentials
			pvCustomCred.ShowOptionButton = true;
			pvCustomCred.ShowToggleButton = true;
			// The password text field binds directly to the model's password key, without going
			// through the controller.
			pvCustomCred.TextField.Bind("value".ToNSString(), ConnectionModel.CyberArkDashboard, "password", ObjectHelper.NSDictionaryEmpty);
			pvCustomCred.Bind("enabled".ToNSString(), this, "self.sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
			
			// The Initial option calls each handler right away, so the tab, the SAML flag and the
			// control states match the loaded entry before any edit. This step needs the outlets,
			// which are connected by the time AwakeFromNib runs.
			ObservingHandler.StartObserving(ConnectionModel.CyberArkDashboard, "cyberArkAuthenticationMode", NSKeyValueObservingOptions.Initial, ChangeAuthenticationMode);
			ObservingHandler.StartObserving(ConnectionModel.CyberArkDashboard, "cyberArkDashboardAuthenticationMode", NSKeyValueObservingOptions.Initial, ChangeDashboardAuthenticationMode);
			ObservingHandler.StartObserving(ConnectionModel.CyberArkDashboard, "cyberArkDomainFields", NSKeyValueObservingOptions.Initial, SetControlStates);
			ObservingHandler.StartObserving(ConnectionModel.CyberArkDashboard, "cyberArkDomainSearchMethods", NSKeyValueObservingOptions.Initial, SetControlStates);
		}

		/// <summary>
		/// Checks run in a fixed order, and the first one that fails shows its message and blocks
		/// the save. The DefaultSafe clearing below happens before the credential checks, so it
		/// remains even when one of them fails.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			
			// Unlike the isLicensed getter, this call passes true as its last argument.
			if (!RegistrationManager.IsLicensed(Engine, Daldevel.Licensing.Enums.Product.CyberArkDashboard, true))
			{
				return false;
			}
			
			if (string.IsNullOrEmpty(ConnectionModel.CyberArkDashboard.Host))
			{
				UIManager.ShowErrorMessage(DRDMPROPERTIES.MsgResources.CyberArkAimTheWebServicesUrlIsRequired);
				return false;
			}
			
			if (ConnectionModel.CyberArkDashboard.AllowConnectPSM && string.IsNullOrEmpty(ConnectionModel.CyberArkDashboard.PSMServerConnectionID))
			{
				UIManager.ShowErrorMessage(DRDMPROPERTIES.MsgResources.ThePSMServerIsRequired);
				return false;
			}

			if (ConnectionModel.CyberArkDashboard.LoadFavoritesByDefault)
			{
				ConnectionModel.CyberArkDashboard.DefaultSafe = string.Empty;
			}

			// SAML mode skips every credential check. Only the Aam and Custom modes have
			// requirements; the other modes pass.
			if (ConnectionModel.CyberArkDashboard.CyberArkDashboardConnection.AuthenticationMode != CyberArkAuthenticationMode.SAML)
			{
				switch (ConnectionModel.CyberArkDashboard.CyberArkDashboardConnection.DashboardAuthenticationMode)
				{
					case CyberArkDashboardAuthenticationMode.Aam:
						// Reading the getter may select and store the first AAM entry, so this
						// check fails only when no AAM entry exists or the stored ID matches none
						// of them.
						if (SelectedAamConnection == null)
						{
							UIManager.ShowErrorMessage(DRDMPROPERTIES.MsgResources.TheAAMCredentialIsRequired);
							return false;
						}
						break;
					case CyberArkDashboardAuthenticationMode.Custom:
						if (string.IsNullOrEmpty(ConnectionModel.CyberArkDashboard.Username))
						{
							UIManager.ShowErrorMessage(DRDMPROPERTIES.MsgResources.TheUserNameIsRequired);
							return false;
						}
						// An empty password is accepted when the user is asked for the password at
						// connect time.
						if (string.IsNullOrEmpty(ConnectionModel.CyberArkDashboard.Password) && !ConnectionModel.CyberArkDashboard.AlwaysAskPassword)
						{
							UIManager.ShowErrorMessage(DRDMPROPERTIES.MsgResources.ThePasswordIsRequired);
							return false;
						}
						break;
				}
			}
			
			return true;
		}
		
		[Action("BrowseDefaultVault:")]
		private void BrowseDefaultVault(NSObject sender)
		{
			// Logs in with the host, virtual directory, version, authentication mode and
			// credentials currently in the form, then lets the user pick a safe from that session.
			var pvwa = CyberArkManager.Login(ConnectionModel.CyberArkDashboard.Host, ConnectionModel.CyberArkDashboard.VirtualDirectory, ConnectionModel.Connection.CyberArkDashboard.Version, ConnectionModel.Connection.CyberArkDashboard.AuthenticationMode, ConnectionModel.Connection.CyberArkDashboard.Username, ConnectionModel.Connection.CyberArkDashboard.Password);
			var safeController = new SelectCyberArkSafeViewController(Engine, pvwa);

			try
			{
				// The safe name is written only when the sheet returns OK; the controller is
				// released whatever the result.
				if (DialogHelper.RunSheetForController(safeController) == DialogResult.OK)
				{
					ConnectionModel.CyberArkDashboard.DefaultSafe = safeController.Safe.SafeName;
				}
			}
			finally
			{
				safeController.Release();
			}
		}

		[Action("BrowsePSMServer:")]
		private void BrowsePSMServer(NSObject sender)
		{
			// Only SSH shell entries from the current UI engine are offered as PSM servers.
			var list = DRDM.Managers.EngineCurrencyManager.CurrentUIEngine.Connections.Where(c => c.ConnectionType == DRDM.ConnectionType.SSHShell).ToArray();

			if (list.Length == 0)
			{
				UIManager.ShowErrorMessage(DRDMPROPERTIES.MsgResources.YouDontHaveAnyPSMServersConfiguredInThisVault);
			}
			else
			{
				DRDMBUSINESS.Connection conn = DRDMKERNEL.UIService.ShowSelectEntry(list, false, null);

				if (conn != null)
				{
					// The ID and the display name are stored together; ClearPSMServer empties both
					// so they stay in step.
					ConnectionModel.CyberArkDashboard.PSMServerConnectionID = conn.ID.ToString();
					ConnectionModel.CyberArkDashboard.PSMServerConnectionName = conn.Name;
				}
			}
		}

		[Action("ClearDefaultSafe:")]
		private void ClearDefaultSafe(NSObject sender)
		{
			ConnectionModel.CyberArkDashboard.DefaultSafe = string.Empty;
		}

		[Action("ClearPSMServer:")]
		private void ClearPSMServer(NSObject sender)
		{
			ConnectionModel.CyberArkDashboard.PSMServerConnectionID = string.Empty;
			ConnectionModel.CyberArkDashboard.PSMServerConnectionName = string.Empty;
		}

		[Action("ClearRDPSettings:")]
		private void ClearRDPSettings(NSObject sender)
		{
			// Replaces the override with a new BaseConnectionOverride. No observer covers this
			// property, so SetControlStates is called by hand to refresh the clear button.
			ConnectionModel.Connection.CyberArkDashboard.RDPOverride = new BaseConnectionOverride();
			SetControlStates();
		}

		private void ChangeAuthenticationMode()
		{
			// Compares the numeric value of the mode wrapper with SAML cast to int.
			IsSAMLMode = ConnectionModel.CyberArkDashboard.CyberArkAuthenticationModeValue.Value == (int)CyberArkAuthenticationMode.SAML;
		}

		private void ChangeDashboardAuthenticationMode()
		{
			// Selects the credential tab for the mode. Modes without a case, such as Aam, leave
			// the current tab as it is.
			switch (ConnectionModel.Connection.CyberArkDashboard.DashboardAuthenticationMode)
			{
				case CyberArkDashboardAuthenticationMode.Custom:
					tvCyberArk.Select(tabCustom);
					break;
				case CyberArkDashboardAuthenticationMode.Linked:
					tvCyberArk.Select(tabLinked);
					break;
				case CyberArkDashboardAuthenticationMode.NoCredentials:
					tvCyberArk.Select(tabEmpty);
					break;
				case CyberArkDashboardAuthenticationMode.PSM:
					tvCyberArk.Select(tabUserVault);
					break;
			}
		}

		private NSArray InitializeAAMCredentialList()
		{
			var list = new NSMutableArray();

			foreach (var conn in ConnectionManager.Connections)
			{
				// Keeps CyberArk dashboard entries whose credentials use the AAM credential
				// provider, each wrapped in a ConnectionModel bound to this engine.
				if (conn.ConnectionType == DRDM.ConnectionType.CyberArkDashboard && conn.Credentials.CredentialType == CredentialResolverConnectionType.CYBERARK_AAM_CREDENTIAL_PROVIDER)
				{
					list.Add(new ConnectionModel(Engine, conn));
				}
			}

			return list;
		}

		private NSArray InitializeRSASecurIDCredentialList()
		{
			var list = new NSMutableArray();

			foreach (var conn in ConnectionManager.Connections)
			{
				// Same filter as the AAM list, but for entries with the RSA SecurID code
				// credential type.
				if (conn.ConnectionType == DRDM.ConnectionType.CyberArkDashboard && conn.Credentials.CredentialType == CredentialResolverConnectionType.CYBERARK_RSA_SECURID_CODE)
				{
					list.Add(new ConnectionModel(Engine, conn));
				}
			}

			return list;
		}

		private void SetControlStates()
		{
			// DomainFieldActivated is set first because the next line reads it. For example, with
			// the search method ByCustomField and the field CustomField4, both flags are true;
			// with any other search method, both are false.
			DomainFieldActivated = ConnectionModel.CyberArkDashboard.CyberArkDashboardConnection.CyberArkDomainSearchMethod == CyberArkDomainSearchMethod.ByCustomField;
			CustomFieldActivated = DomainFieldActivated && ConnectionModel.CyberArkDashboard.CyberArkDashboardConnection.CyberArkDomainField == CyberArkDomainField.CustomField4;
			
			BaseConnectionOverride rdpOverride = ConnectionModel.Connection.CyberArkDashboard.RDPOverride;
			// The clear button is hidden only when an override exists and is empty; a null
			// override or one with settings shows it.
			ClearRDPVisible = !((rdpOverride != null) && rdpOverride.IsEmpty);
		}
		
		[Action("butHelp_Click:")]
		private void butHelp_Click(Foundation.NSObject sender)
		{
			RegistrationManager.ModuleHelpAction(Engine, Daldevel.Licensing.Enums.Product.CyberArkDashboard);
		}

		[Action("OverrideRDPSettings:")]
		private void OverrideRDPSettings(Foundation.NSObject sender)
		{
			// Edits the existing override object in Password mode. The control states are
			// refreshed after the sheet closes, whatever its result.
			var frm = new ConnectionOverrideViewController(ConnectionModel.Connection.CyberArkDashboard.RDPOverride, ConnectionModel.Connection, ConnectionOverrideMode.Password, false);

			try
			{
				DialogHelper.RunSheetForController(frm);
			}
			finally
			{
				frm.Release();
			}

			SetControlStates();
		}

		/// <summary>
		/// Disposes each outlet that is set and clears its reference, so a second call does
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvCustomCred != null)
			{
				pvCustomCred.Dispose();
				pvCustomCred = null;
			}

			if (tabCustom != null)
			{
				tabCustom.Dispose();
				tabCustom = null;
			}

			if (tabEmpty != null)
			{
				tabEmpty.Dispose();
				tabEmpty = null;
			}

			if (tabLinked != null)
			{
				tabLinked.Dispose();
				tabLinked = null;
			}

			if (tabUserVault != null)
			{
				tabUserVault.Dispose();
				tabUserVault = null;
			}

			if (tvCyberArk != null)
			{
				tvCyberArk.Dispose();
				tvCyberArk = null;
			}
		}

		#endregion
	}
}
