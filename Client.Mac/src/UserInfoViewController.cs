/*
 * Runs the Mac dialog that adds or edits one user. Data flows from the user's model, a
 * CustomSecurityModel and an ISecurityManager into checkboxes and array controllers holding
 * wrapper rows for groups, roles, repositories and days, and SaveModel writes it all back.
 * AwakeFromNib fills everything in a fixed order: the access selectors, then the observers, then
 * LoadGroupInfos, then LoadUserSecurity, then UpdateControls. UpdateControls recomputes which
 * controls are enabled, hidden or warned, and every checkbox action and server-user-type change
 * calls it. On OK, OnBeforeOKClick saves first and validates second, and the caller must assign
 * CustomSecurityModel before the view loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;
using AppKit;
using static Daldevel.RemoteDesktopManager.Kernel;
using Core.Graphics;
using LocalizationManager = Daldevel.RemoteDesktopManager.Managers.LocalizationManager;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The Register name lets the Objective-C runtime and the nib find this managed class.
	/// </summary>
	[Register("UserInfoViewController")]
	public class UserInfoViewController : BaseViewController
	{
		/// <summary>
		/// Only the model-taking constructor sets this field. The IntPtr and NSCoder constructors
		/// leave it null, which is why UpdateControls returns at once when it is null.
		/// </summary>
		private readonly ISecurityManager _securityManager;
		/// <summary>
		/// Filled by LoadGroupInfos with the IDs of the groups the data source reports for this
		/// user, then handed to SecurityGroupManager.FillGroupInfoAttributes.
		/// </summary>
		private readonly List<Guid> _userGroupIds = new List<Guid>();
		private bool _authenticationTypeEnabled;
		private NSArray _availableAccessOptions;
		/// <summary>
		/// Snapshot of CustomSecurityModel.CustomRoles taken in LoadUserSecurity before the role
		/// rows are built; IsMemberOfRole compares role IDs against these strings.
		/// </summary>
		private string[] _previousUserGroups = ArrayUtils.Empty;
		/// <summary>
		/// True only when the manager supports exactly one server user type and that type is
		/// SqlAuthenticated; it then forces the selection to SqlAuthenticated.
		/// </summary>
		private bool _isSqlAuthenticationOnly;
		/// <summary>
		/// Starts true and is cleared when Windows authentication is unsupported; it gates
		/// chkIntegratedSecurity.Enabled in UpdateControls.
		/// </summary>
		private bool _integratedSecurityAllowed = true;
		private UserEntityModel _model;
		private RepositoryEntity[] _repositories;
		private RoleEntity[] _roles;
		/// <summary>
		/// These four fields back the four access selectors. SaveModel turns each into a bool, and
		/// only HasAccess counts as true.
		/// </summary>
		private PermissionRightValue accessRightDocumentManager;
		private PermissionRightValue accessRightLauncher;
		private PermissionRightValue accessRightRDM;
		private PermissionRightValue accessRightWeb;
		/// <summary>
		/// Backing value of the authentication-type popup. It is read only through
		/// SelectedServerUserType, so it must match an entry of ServerUserTypes to be reported.
		/// </summary>
		private ServerUserType _serverUserType = ServerUserType.NONE;
		private EnumValueModel[] _serverUserTypes;
		private bool _showCustomDays;
		private bool _showCustomHours;
		/// <summary>
		/// Set only when an existing user's type is missing from the supported list. UpdateControls
		/// keeps the authentication selector enabled for an existing user only while the selection
		/// equals this value, unless the type is assumed.
		/// </summary>
		private ServerUserType _serverUserTypeOnLoad = ServerUserType.NONE;
		private bool _warningVisible;

		/// <summary>
		/// Used when the runtime wraps an existing native instance. It builds the tab table but
		/// leaves _securityManager and _model null.
		/// </summary>
		public UserInfoViewController(IntPtr handle) : base(handle)
		{
			// Each tab entry pairs a localized "name" with an integer "value" from 0 to 7. The
			// table is exposed through the "tabs" export to acTabs, which AwakeFromNib may filter.
			Tabs = new NSDictionary[]
			{
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbInformation), new NSNumber(1)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUserGroups), new NSNumber(2)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPrivileges), new NSNumber(3)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPermissions), new NSNumber(4)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbRepositories), new NSNumber(5)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbSettings), new NSNumber(6)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbApplicationAccess), new NSNumber(7)}, new NSString[] { new NSString("name"), new NSString("value") })
			};
		}

		/// <summary>
		/// Used when the controller is decoded from a nib. Like the IntPtr constructor, it sets no
		/// security manager or model.
		/// </summary>
		[Export("initWithCoder:")]
		public UserInfoViewController(NSCoder coder) : base(coder)
		{
			Tabs = new NSDictionary[]
			{
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbInformation), new NSNumber(1)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUserGroups), new NSNumber(2)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPrivileges), new NSNumber(3)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPermissions), new NSNumber(4)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbRepositories), new NSNumber(5)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbSettings), new NSNumber(6)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbApplicationAccess), new NSNumber(7)}, new NSString[] { new NSString("name"), new NSString("value") })
			};
		}

		/// <summary>
		/// The user editor over a user's model, for the given security manager; isNew tells an added user from an
		/// edited one. The tab table is the one the other constructors build.
		/// </summary>
		public UserInfoViewController(UserEntityModel model, ISecurityManager securityManager, bool isNew) : base("UserInfoViewController", NSBundle.MainBundle)
		{
			Tabs = new NSDictionary[]
			{
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbInformation), new NSNumber(1)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUserGroups), new NSNumber(2)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPrivileges), new NSNumber(3)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPermissions), new NSNumber(4)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbRepositories), new NSNumber(5)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbSettings), new NSNumber(6)}, new NSString[] { new NSString("name"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbApplicationAccess), new NSNumber(7)}, new NSString[] { new NSString("name"), new NSString("value") })
			};
			// Stored before the nib loads, because AwakeFromNib and UpdateControls read both the
			// manager and the model.
			_securityManager = securityManager;
			_model = model;
			IsNew = isNew;
		}

		/// <summary>
		/// Outlets are connected by the nib and are null until it loads. The array controllers hold
		/// the wrapper rows (UalDaysObject, GroupInfoGrid, RepositoryWrapper, RoleGrid) that the
		/// table bindings display.
		/// </summary>
		[Outlet]
		private NSArrayController acDays { get; set; }

		[Outlet]
		private NSArrayController acGroups { get; set; }

		[Outlet]
		private NSArrayController acRepositories { get; set; }

		[Outlet]
		private NSArrayController acRoles { get; set; }

		[Outlet]
		private NSArrayController acTabs { get; set; }

		[Outlet]
		private NSButton chkAdministrator { get; set; }

		[Outlet]
		private NSButton chkAllowDragAndDrop { get; set; }

		[Outlet]
		private NSButton chkCanAdd { get; set; }

		[Outlet]
		private NSButton chkCanDelete { get; set; }

		[Outlet]
		private NSButton chkCanEdit { get; set; }

		[Outlet]
		private NSButton chkCanExport { get; set; }

		[Outlet]
		private NSButton chkCanImport { get; set; }

		[Outlet]
		private NSButton chkCanViewDetails { get; set; }

		[Outlet]
		private NSButton chkCanViewGlobalLogs { get; set; }

		[Outlet]
		private NSButton chkCanViewInformation { get; set; }

		[Outlet]
		private NSButton chkCreateSQLServerLogin { get; set; }

		[Outlet]
		private NSButton chkDenyAddInRoot { get; set; }

		[Outlet]
		private NSButton chkIntegratedSecurity { get; set; }

		[Outlet]
		private NSButton chkIsEnabled { get; set; }

		[Outlet]
		private NSBox gbInformation { get; set; }

		[Outlet]
		private NSBox gbTwoFactor { get; set; }

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private NSTextField lblPassword { get; set; }

		[Outlet]
		private NSTableView tcGroups { get; set; }

		[Outlet]
		private TwoFactorUserInfoView twoFactorUserInfoView { get; set; }

		[Outlet]
		private NSSecureTextField txtPassword { get; set; }

		[Outlet]
		private NSTextField txtUserName { get; set; }

		[Action("butSelectAllRepositoriesClick:")]
		private void ButSelectAllRepositoriesClick(NSObject sender)
		{
			SetAllRepositoriesAllowed(true);
		}

		[Action("butSelectAllRolesClick:")]
		private void ButSelectAllRolesClick(NSObject sender)
		{
			SetAllRolesMember(true);
		}

		[Action("butUnselectAllRepositoriesClick:")]
		private void ButUnselectAllRepositoriesClick(NSObject sender)
		{
			SetAllRepositoriesAllowed(false);
		}

		[Action("butUnselectAllRolesClick:")]
		private void ButUnselectAllRolesClick(NSObject sender)
		{
			SetAllRolesMember(false);
		}

		/// <summary>
		/// This and the checkbox actions below only call UpdateControls. Enabled and hidden states
		/// depend on several checkboxes at once, so any change recomputes all of them.
		/// </summary>
		[Action("cbOfflineMode_selectedIndexChanged:")]
		private void CbOfflineModeSelectedIndexChanged(NSObject sender)
		{
			UpdateControls();
		}

		[Action("chkAdministrator_CheckedChanged:")]
		private void ChkAdministratorCheckedChanged(NSObject sender)
		{
			UpdateControls();
		}

		[Action("chkCanAdd_CheckedChanged:")]
		private void ChkCanAddCheckedChanged(NSObject sender)
		{
			UpdateControls();
		}

		[Action("chkCanDelete_CheckedChanged:")]
		private void ChkCanDeleteCheckedChanged(NSObject sender)
		{
			UpdateControls();
		}

		[Action("chkCanEdit_CheckedChanged:")]
		private void ChkCanEditCheckedChanged(NSObject sender)
		{
			UpdateControls();
		}

		[Action("chkCreateSQLServerLogin_CheckedChanged:")]
		private void ChkCreateSQLServerLoginCheckedChanged(NSObject sender)
		{
			UpdateControls();
		}

		[Action("chkIntegratedSecurity_CheckedChanged:")]
		private void ChkIntegratedSecurityCheckedChanged(NSObject sender)
		{
			UpdateControls();
		}

		/// <summary>
		/// Disposes each outlet's managed wrapper and nulls the property. Afterwards every member
		/// that reads an outlet, such as CanAdd or UpdateControls, would throw
		/// NullReferenceException.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (acGroups != null)
			{
				acGroups.Dispose();
				acGroups = null;
			}

			if (acRepositories != null)
			{
				acRepositories.Dispose();
				acRepositories = null;
			}

			if (acRoles != null)
			{
				acRoles.Dispose();
				acRoles = null;
			}

			if (acTabs != null)
			{
				acTabs.Dispose();
				acTabs = null;
			}

			if (chkAdministrator != null)
			{
				chkAdministrator.Dispose();
				chkAdministrator = null;
			}

			if (chkAllowDragAndDrop != null)
			{
				chkAllowDragAndDrop.Dispose();
				chkAllowDragAndDrop = null;
			}

			if (chkCanAdd != null)
			{
				chkCanAdd.Dispose();
				chkCanAdd = null;
			}

			if (chkCanDelete != null)
			{
				chkCanDelete.Dispose();
				chkCanDelete = null;
			}

			if (chkCanEdit != null)
			{
				chkCanEdit.Dispose();
				chkCanEdit = null;
			}

			if (chkCanExport != null)
			{
				chkCanExport.Dispose();
				chkCanExport = null;
			}

			if (chkCanImport != null)
			{
				chkCanImport.Dispose();
				chkCanImport = null;
			}

			if (chkCanViewDetails != null)
			{
				chkCanViewDetails.Dispose();
				chkCanViewDetails = null;
			}

			if (chkCanViewGlobalLogs != null)
			{
				chkCanViewGlobalLogs.Dispose();
				chkCanViewGlobalLogs = null;
			}

			if (chkCanViewInformation != null)
			{
				chkCanViewInformation.Dispose();
				chkCanViewInformation = null;
			}

			if (chkCreateSQLServerLogin != null)
			{
				chkCreateSQLServerLogin.Dispose();
				chkCreateSQLServerLogin = null;
			}

			if (chkDenyAddInRoot != null)
			{
				chkDenyAddInRoot.Dispose();
				chkDenyAddInRoot = null;
			}

			if (chkIntegratedSecurity != null)
			{
				chkIntegratedSecurity.Dispose();
				chkIntegratedSecurity = null;
			}

			if (chkIsEnabled != null)
			{
				chkIsEnabled.Dispose();
				chkIsEnabled = null;
			}

			if (gbInformation != null)
			{
				gbInformation.Dispose();
				gbInformation = null;
			}

			if (gbTwoFactor != null)
			{
				gbTwoFactor.Dispose();
				gbTwoFactor = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (lblPassword != null)
			{
				lblPassword.Dispose();
				lblPassword = null;
			}

			if (tcGroups != null)
			{
				tcGroups.Dispose();
				tcGroups = null;
			}

			if (twoFactorUserInfoView != null)
			{
				twoFactorUserInfoView.Dispose();
				twoFactorUserInfoView = null;
			}

			if (txtPassword != null)
			{
				txtPassword.Dispose();
				txtPassword = null;
			}

			if (acDays != null)
			{
				acDays.Dispose();
				acDays = null;
			}

			if (txtUserName != null)
			{
				txtUserName.Dispose();
				txtUserName = null;
			}
		}

		/// <summary>
		/// Both authentication cases give the same result: true only when the box is checked and
		/// also enabled. Enabled comes from UpdateControls, so an existing user, whose box is
		/// disabled, reads false even when it is checked. Any other user type reads false.
		/// </summary>
		public bool CreateSQLServerLogin
		{
			get
			{
				ServerUserType userType = ServerUserType;
				switch (userType)
				{

					case ServerUserType.SqlAuthenticated:
						return (chkCreateSQLServerLogin.State == NSCellStateValue.On) && chkCreateSQLServerLogin.Enabled;

					case ServerUserType.SqlAndWindowsAuthenticated:
						return chkCreateSQLServerLogin.State == NSCellStateValue.On? chkCreateSQLServerLogin.Enabled : false;

					default:
						return false;
				}
			}
			// The setter changes only the checkbox state and does not call UpdateControls, so
			// dependent controls refresh only on the next UpdateControls call.
			set { chkCreateSQLServerLogin.State = value ? NSCellStateValue.On : NSCellStateValue.Off; }
		}

		[Export("customSecurityModel")]
		public CustomSecurityModel CustomSecurityModel { get; set; }

		/// <summary>
		/// Flags value edited bit by bit through the UalDaysObject rows. It is loaded from
		/// CustomSecurityModel.SelectedDayOfWeek and written back in SaveModel.
		/// </summary>
		public Days Days { get; set; }

		/// <summary>
		/// By operator precedence this reads (SQL case || SQL-and-Windows case) &amp;&amp; checked
		/// || Windows-typed case. For Administrator or User with Windows authentication supported
		/// it is true whatever the checkbox says. For SqlAuthenticated it needs Windows support and
		/// a checked box.
		/// </summary>
		public bool IntegratedSecurity 
		{ 
			get
			{
				var userType = ServerUserType;

				return ((_securityManager.IsWindowsAuthenticationSupported && userType == ServerUserType.SqlAuthenticated) ||
						(_securityManager.IsSQLWindowsAuthenticationSupported && userType == ServerUserType.SqlAndWindowsAuthenticated)) &&
						chkIntegratedSecurity.State == NSCellStateValue.On ||
						(_securityManager.IsWindowsAuthenticationSupported &&
						(userType == ServerUserType.Administrator || userType == ServerUserType.User));
			}
		}

		[Export("isNew")]
		public bool IsNew { get; private set; }

		/// <summary>
		/// True when the current data source type is Online.
		/// </summary>
		[Export("isRDMO")]
		public bool IsRDMO => ConnectionManager.DataSource.DataSourceType == DataSourceType.Online;

		[Export("isRDMS")]
		private bool IsRDMS => ConnectionManager.DataSource.DataSourceType == DataSourceType.Server;

		[Export("isTwoFactorSupported")]
		public bool IsTwoFactorSupported => _securityManager.IsTwoFactorSupported;

		[Export("isUserProfileSupported")]
		public bool IsUserProfileSupported => _securityManager.IsUserProfileSupported;

		/// <summary>
		/// The change notifications let bindings on "model" see a replaced model, including the
		/// two-factor view bound in LoadUserSecurity.
		/// </summary>
		[Export("model")]
		public UserEntityModel Model
		{
			get { return _model; }
			set
			{
				WillChangeValue("model");
				_model = value;
				DidChangeValue("model");
			}
		}

		[Export("password")]
		public string Password { get; set; }

		public ServerUserType ServerUserType
		{
			get
			{
				// Going through the list entry means callers always see the value the popup shows,
				// not a raw field value absent from the list.
				if (SelectedServerUserType != null)
				{
					return (ServerUserType)SelectedServerUserType.Value;
				}

				// With no type list loaded or no matching entry this is NONE, which validation
				// rejects when user profiles are supported.
				return ServerUserType.NONE;
			}
		}

		[Export("tabs")]
		public NSDictionary[] Tabs { get; }

		/// <summary>
		/// Administrators get an empty array. Otherwise the result holds the IDs of the group rows
		/// with at least one of view, add, edit or delete set. Only rows in ArrangedObjects, that
		/// is rows passing the controller's current filter, are considered.
		/// </summary>
		public Guid[] UserGroupInfos
		{
			get
			{
				if (IsAdministrator)
					return new Guid[0];

				var arrangedObjects = acGroups.ArrangedObjects();

				if (arrangedObjects != null && arrangedObjects.Length > 0)
				{
					return arrangedObjects.Select(value => value as GroupInfoGrid)
						.Where(value => value != null && (value.CanView || value.CanAdd || value.CanEdit || value.CanDelete))
						.Select(value => value.ID).ToArray();
				}

				return new Guid[0];
			}
		}

		/// <summary>
		/// Casts the base view, so a nib whose root view is not a UserInfoView throws
		/// InvalidCastException on first use.
		/// </summary>
		public new UserInfoView View => (UserInfoView)base.View;

		/// <summary>
		/// Recomputed by UpdateControls; the notifications let a binding enable or disable the
		/// authentication-type selector.
		/// </summary>
		[Export("authenticationTypeEnabled")]
		private bool AuthenticationTypeEnabled
		{
			get { return _authenticationTypeEnabled; }
			set
			{
				WillChangeValue("authenticationTypeEnabled");
				_authenticationTypeEnabled = value;
				DidChangeValue("authenticationTypeEnabled");
			}
		}

		[Export("availableAccessOptions")]
		private NSArray AvailableAccessOptions
		{
			// Built on first read and cached, so every access selector and AwakeFromNib look
			// values up in the same NSArray.
			get { return _availableAccessOptions ?? (_availableAccessOptions = UIHelper.GetEnumValues<PermissionRightValue>(new[] { default(PermissionRightValue), PermissionRightValue.Custom }, null)); }
		}

		/// <summary>
		/// These read checkbox states live from the outlets, so they are only meaningful after the
		/// nib has loaded.
		/// </summary>
		private bool CanAdd => chkCanAdd.State == NSCellStateValue.On;
		private bool CanDelete => chkCanDelete.State == NSCellStateValue.On;
		private bool CanEdit => chkCanEdit.State == NSCellStateValue.On;
		private bool CanExport => chkCanExport.State == NSCellStateValue.On;
		private bool CanImport => chkCanImport.State == NSCellStateValue.On;
		private bool CanViewDetails => chkCanViewDetails.State == NSCellStateValue.On;
		private bool CanViewGlobalLogs => chkCanViewGlobalLogs.State == NSCellStateValue.On;
		private bool CanViewInformation => chkCanViewInformation.State == NSCellStateValue.On;
		private bool IsAdministrator => chkAdministrator.State == NSCellStateValue.On;

		/// <summary>
		/// The setter calls UpdateControls, so chkIntegratedSecurity's enabled state follows
		/// immediately.
		/// </summary>
		private bool IntegratedSecurityAllowed
		{
			get
			{
				return _integratedSecurityAllowed;
			}
			set
			{
				_integratedSecurityAllowed = value;
				UpdateControls();
			}
		}

		/// <summary>
		/// The getter returns the option whose value equals the stored right, or null if none does.
		/// The setter stores NoAccess for null or for an integer not defined in
		/// PermissionRightValue. The stored value becomes HasAccessWebLogin in SaveModel.
		/// </summary>
		[Export("selectedDWLLoginAccess")]
		private EnumValueModel SelectedDWLLoginAccess
		{
			get { return AvailableAccessOptions.ToManagedArray<EnumValueModel>().FirstOrDefault(value => value.Value == (int)accessRightDocumentManager); }
			set
			{
				WillChangeValue("selectedDWLLoginAccess");

				if (value != null && Enum.IsDefined(typeof (PermissionRightValue), value.Value))
				{
					accessRightDocumentManager = (PermissionRightValue) value.Value;
				}
				else
				{
					accessRightDocumentManager = PermissionRightValue.NoAccess;
				}

				DidChangeValue("selectedDWLLoginAccess");
			} 
		}

		/// <summary>
		/// Same pattern as the document-manager selector; the stored value becomes
		/// HasAccessLauncher in SaveModel.
		/// </summary>
		[Export("selectedLauncherAccess")]
		private EnumValueModel SelectedLauncherAccess
		{
			get { return AvailableAccessOptions.ToManagedArray<EnumValueModel>().FirstOrDefault(value => value.Value == (int)accessRightLauncher); }
			set
			{
				WillChangeValue("selectedLauncherAccess");

				if (value != null && Enum.IsDefined(typeof(PermissionRightValue), value.Value))
				{
					accessRightLauncher = (PermissionRightValue)value.Value;
				}
				else
				{
					accessRightLauncher = PermissionRightValue.NoAccess;
				}

				DidChangeValue("selectedLauncherAccess");
			}
		}

		/// <summary>
		/// Same pattern; the stored value becomes HasAccessRDM in SaveModel.
		/// </summary>
		[Export("selectedRDMAccess")]
		private EnumValueModel SelectedRDMAccess
		{
			get { return AvailableAccessOptions.ToManagedArray<EnumValueModel>().FirstOrDefault(value => value.Value == (int)accessRightRDM); }
			set
			{
				WillChangeValue("selectedRDMAccess");

				if (value != null && Enum.IsDefined(typeof(PermissionRightValue), value.Value))
				{
					accessRightRDM = (PermissionRightValue)value.Value;
				}
				else
				{
					accessRightRDM = PermissionRightValue.NoAccess;
				}

				DidChangeValue("selectedRDMAccess");
			}
		}

		/// <summary>
		/// Same pattern; the stored value becomes HasAccessWeb in SaveModel.
		/// </summary>
		[Export("selectedWebAccess")]
		private EnumValueModel SelectedWebAccess
		{
			get { return AvailableAccessOptions.ToManagedArray<EnumValueModel>().FirstOrDefault(value => value.Value == (int)accessRightWeb); }
			set
			{
				WillChangeValue("selectedWebAccess");

				if (value != null && Enum.IsDefined(typeof(PermissionRightValue), value.Value))
				{
					accessRightWeb = (PermissionRightValue)value.Value;
				}
				else
				{
					accessRightWeb = PermissionRightValue.NoAccess;
				}

				DidChangeValue("selectedWebAccess");
			}
		}

		/// <summary>
		/// Content of the authentication-type popup, assigned once in LoadUserSecurity with
		/// notifications so the popup reloads.
		/// </summary>
		[Export("serverUserTypes")]
		private EnumValueModel[] ServerUserTypes
		{
			get
			{
				return _serverUserTypes;
			}
			set
			{
				WillChangeValue("serverUserTypes");
				_serverUserTypes = value;
				DidChangeValue("serverUserTypes");
			}
		}

		/// <summary>
		/// The getter is null when no list is loaded or no entry matches. The setter, used by the
		/// popup binding, sends undefined or null values to NONE. Both paths go through
		/// SetServerUserType, so every change reruns UpdateControls.
		/// </summary>
		[Export("serverUserType")]
		private EnumValueModel SelectedServerUserType
		{
			get
			{
				var userTypes = ServerUserTypes;
				if (userTypes == null || userTypes.Length == 0)
					return null;
				return userTypes.FirstOrDefault(value => value.Value == (int)_serverUserType);
			}
			set
			{
				if (value != null && Enum.IsDefined(typeof(ServerUserType), value.Value))
				{
					SetServerUserType((ServerUserType)value.Value);
				}
				else
				{
					SetServerUserType(ServerUserType.NONE);
				}
			}
		}

		/// <summary>
		/// Set by OnTimeBasedUsageDaysChanged; true only when the day mode is Custom.
		/// </summary>
		[Export("showCustomDays")]
		private bool ShowCustomDays
		{
			get { return _showCustomDays; }
			set
			{
				WillChangeValue("showCustomDays");
				_showCustomDays = value;
				DidChangeValue("showCustomDays");
			}
		}

		/// <summary>
		/// Set by OnTimeBasedUsageHoursChanged; true only when the hour mode is Custom.
		/// </summary>
		[Export("showCustomHours")]
		private bool ShowCustomHours
		{
			get { return _showCustomHours; }
			set
			{
				WillChangeValue("showCustomHours");
				_showCustomHours = value;
				DidChangeValue("showCustomHours");
			}
		}

		/// <summary>
		/// Recomputed in UpdateControls: shown for a new SQL-type user whose database-login box is
		/// unchecked while database login creation is supported.
		/// </summary>
		[Export("warningVisible")]
		private bool WarningVisible
		{
			get { return _warningVisible; }
			set
			{
				WillChangeValue("warningVisible");
				_warningVisible = value;
				DidChangeValue("warningVisible");
			}
		}

		/// <summary>
		/// The order here matters. Access selectors and observers come before LoadGroupInfos, and
		/// LoadGroupInfos comes before LoadUserSecurity, because group flags read the
		/// add/edit/delete checkboxes before LoadUserSecurity may turn them on for administrators.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonUsersLarge;
			hvHeaderView.Title = UIResources.FrmUserInfo_WizardTitle;

			if (!IsUserProfileSupported && !IsTwoFactorSupported)
			{
				// With neither profile nor two-factor support, the information box moves to the
				// two-factor box's origin and keeps its own width and height.
				gbInformation.Frame = new CGRect(gbTwoFactor.Frame.X, gbTwoFactor.Frame.Y, gbInformation.Frame.Width, gbInformation.Frame.Height);
			}

			// Check unsupported features
			var notSupported = "";

			if (!IsUserProfileSupported)
			{
				notSupported += UIResources.FrmUserInfo_AddPanelNotSupported + "\n";
			}

			if (!_securityManager.IsRoleSupported)
			{
				if (!_securityManager.IsCustomRoleSupported)
				{
					notSupported += string.Format(string.IsNullOrEmpty(notSupported) ? "{0}" : "\n{0}", UIResources.FrmUserInfo_RoleNotSupported);
				}
			}

			// Repositories are fetched once here and reused by LoadUserSecurity; an unsupported or
			// empty result adds the repository message.
			_repositories = _securityManager.IsRepositorySupported ? _securityManager.GetAllRepositories().ToArray() : new RepositoryEntity[0];
			if (!_securityManager.IsRepositorySupported || _repositories == null || _repositories.Length < 1)
			{
				notSupported += string.Format(string.IsNullOrEmpty(notSupported) ? "{0}" : "\n{0}", UIResources.FrmUserInfo_RepositoryNotSupported);
			}

			if (!string.IsNullOrEmpty(notSupported)){
				acTabs.FilterPredicate = NSPredicate.FromFormat(notSupported);
			}

			var permissionModels = AvailableAccessOptions.ToManagedArray<EnumValueModel>();
			// Each access selector starts from the model's nullable flag: true maps to HasAccess,
			// while false or null map to NoAccess. If the matching option is absent, the setter
			// receives null and stores NoAccess.
			this.SelectedRDMAccess = permissionModels.FirstOrDefault(value => value.Value == (Model.UserSecurity.HasAccessRDM == true ? (int)PermissionRightValue.HasAccess : (int)PermissionRightValue.NoAccess));
			this.SelectedDWLLoginAccess = permissionModels.FirstOrDefault(value => value.Value == (Model.UserSecurity.HasAccessWebLogin == true ? (int)PermissionRightValue.HasAccess : (int)PermissionRightValue.NoAccess));
			this.SelectedLauncherAccess = permissionModels.FirstOrDefault(value => value.Value == (Model.UserSecurity.HasAccessLauncher == true ? (int)PermissionRightValue.HasAccess : (int)PermissionRightValue.NoAccess));
			this.SelectedWebAccess = permissionModels.FirstOrDefault(value => value.Value == (Model.UserSecurity.HasAccessWeb == true ? (int)PermissionRightValue.HasAccess : (int)PermissionRightValue.NoAccess));

			// The Initial option makes each callback fire at once, so ShowCustomDays and
			// ShowCustomHours are correct before the view first appears.
			ObservingHandler.StartObserving(CustomSecurityModel,
				"customSecurity.timeBasedUsageDays", NSKeyValueObservingOptions.Initial,
				OnTimeBasedUsageDaysChanged);
			ObservingHandler.StartObserving(CustomSecurityModel,
				"customSecurity.timeBasedUsageHours", NSKeyValueObservingOptions.Initial,
				OnTimeBasedUsageHoursChanged);

			LoadGroupInfos();
			LoadUserSecurity();

			UpdateControls();
		}

		/// <summary>
		/// SaveModel runs before any check, so after a failed validation the model already holds
		/// the edited values. ValidateModel runs only when the base check passes.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			SaveModel();

			if (base.OnBeforeOKClick())
			{
				return ValidateModel();
			}

			return false;
		}

		/// <summary>
		/// Saving two-factor settings is left to the caller and is not part of OnBeforeOKClick.
		/// </summary>
		public bool SaveTwoFactor()
		{
			return twoFactorUserInfoView.Save();
		}

		/// <summary>
		/// A null snapshot means no role is checked. The Guid's string form is compared ignoring
		/// case, so a stored ID in upper case still matches.
		/// </summary>
		private bool IsMemberOfRole(Guid roleId)
		{
			if (_previousUserGroups == null)
				return false;

			return _previousUserGroups.Any(userGroup => string.Equals(userGroup, roleId.ToString(), StringComparison.CurrentCultureIgnoreCase));
		}

		/// <summary>
		/// Decides the user's authentication type and its list, seeds defaults for users without
		/// custom security, then fills the role, repository and day rows. It ends with
		/// UpdateControls.
		/// </summary>
		private void LoadUserSecurity()
		{
			var supportedUserTypes = _securityManager.SupportedServerUserTypes();

			// A null or empty list gives false, as does any list with more than one type.
			_isSqlAuthenticationOnly = !ArrayUtils.IsNullOrEmpty(supportedUserTypes) && supportedUserTypes.Length == 1 && supportedUserTypes[0] == ServerUserType.SqlAuthenticated;

			ServerUserType serverUserType;

			if (Model.UserSecurity.UserSecurityEntity.AuthenticationType.HasValue)
			{
				serverUserType = Model.UserSecurity.UserSecurityEntity.ServerUserType;

				// A new user with no type and exactly one supported type gets that type. For
				// example, with only DaldevelAuthenticated supported, NONE becomes
				// DaldevelAuthenticated.
				if (IsNew && supportedUserTypes.Length == 1 && serverUserType == ServerUserType.NONE)
					serverUserType = supportedUserTypes.First();
				
				// An existing user's unsupported type is appended to the list so the popup can
				// still show it, and it is remembered for UpdateControls. For example, supported
				// {SqlAuthenticated, DaldevelAuthenticated} with a stored User type gives a
				// three-entry list.
				if (!_isSqlAuthenticationOnly && !supportedUserTypes.Contains(serverUserType))
				{
					_serverUserTypeOnLoad = serverUserType;
					supportedUserTypes = supportedUserTypes.Union(new[] { serverUserType }).ToArray();
				}
			}
			else
			{
				// A model with no authentication type takes the first supported type, or
				// SqlAuthenticated when none are reported.
				serverUserType = ArrayUtils.IsNullOrEmpty(supportedUserTypes) ? ServerUserType.SqlAuthenticated : supportedUserTypes.First();
			}

			if (_isSqlAuthenticationOnly)
			{
				serverUserType = ServerUserType.SqlAuthenticated;
			}

			// The predicate marks the types not in supportedUserTypes. ServerUserTypes must be set
			// before SetServerUserType, because the getter resolves the selection through this
			// list.
			ServerUserTypes = UIHelper.GetEnumValues<ServerUserType>(value => !supportedUserTypes.Contains((ServerUserType)value.Value), null).ToManagedArray<EnumValueModel>();
			SetServerUserType(serverUserType);

			//Unprotected user should have full access in the custom preferences
			if (string.IsNullOrEmpty(Model.UserSecurity.CustomSecurity))
			{
				CustomSecurityModel.CanExport = CanAdd || IsAdministrator;
				CustomSecurityModel.CanImport = CanAdd || IsAdministrator;
				CustomSecurityModel.CanViewDetails = true;
				CustomSecurityModel.CanViewGlobalLogs = true;
				CustomSecurityModel.CanViewInformations = true;
				CustomSecurityModel.OfflineModeValue = CustomSecurityModel.AvailableOfflineModes.ToManagedArray<EnumValueModel>().FirstOrDefault(mode => mode.Value == (int)OfflineMode.Enabled);
				CustomSecurityModel.AllowDragAndDrop = true;
			}

			// if administrator, set all to true
			if (IsAdministrator)
			{
				// These are the states SaveModel reads; UpdateControls then disables them while
				// the administrator box stays checked.
				chkCanAdd.State = NSCellStateValue.On;
				chkCanDelete.State = NSCellStateValue.On;
				chkCanEdit.State = NSCellStateValue.On;
				chkCanImport.State = NSCellStateValue.On;
				chkCanViewGlobalLogs.State = NSCellStateValue.On;
				chkCanExport.State = NSCellStateValue.On;
				chkCanViewDetails.State = NSCellStateValue.On;
				chkCanViewInformation.State = NSCellStateValue.On;
				chkAllowDragAndDrop.State = NSCellStateValue.On;
			}

			if (!_securityManager.IsWindowsAuthenticationSupported)
			{
				chkIntegratedSecurity.State = NSCellStateValue.Off;
				IntegratedSecurityAllowed = false;
			}

			// The view is bound to "model" before Initialize, so it has the model when it sets
			// itself up.
			twoFactorUserInfoView.Bind("model", this, "model", null);
			twoFactorUserInfoView.Initialize(_securityManager);

			// Taken before the role loop, because IsMemberOfRole reads this snapshot to pre-check
			// each row.
			_previousUserGroups = CustomSecurityModel.CustomRoles;

			// Roles whose name contains "meta.api" are never shown, so SaveModel can never write
			// them into CustomRoles.
			_roles = _securityManager.GetAllRoles(false).Where(value => value.UserSecurity.Name.IndexOf("meta.api", StringComparison.InvariantCulture) == -1).ToArray();
			if (_roles != null)
			{
				foreach (var role in _roles)
				{
					var roleGrid = new RoleGrid(role)
					{
						IsMember = IsMemberOfRole(role.UserSecurity.ID)
					};

					acRoles.AddObject(roleGrid);
				}
				acRoles.SortDescriptors = new[] {new NSSortDescriptor("name", true)};
			}

			if (_repositories != null)
			{
				var currentRepositories = Model.UserEntity.UserSecurity.GetRepositories();

				foreach (var repository in _repositories)
				{
					// A repository row starts allowed when the user's current repositories include
					// one with the same ID.
					var repositoryWrapper = new RepositoryWrapper(repository)
					{
						IsAllowed = currentRepositories.Any(current => current.ID == repository.ID)
					};
					acRepositories.AddObject(repositoryWrapper);
				}
				acRepositories.SortDescriptors = new[] {new NSSortDescriptor("name", true)};
			}

			// The integer from the custom security model is cast to the Days flags without
			// validation.
			this.Days = (Days)CustomSecurityModel.SelectedDayOfWeek;

			// One row for every value that Days defines, each bound back to this controller's Days
			// property.
			var days = ((Days[]) Enum.GetValues(typeof (Days))).ToList().Select(day => new UalDaysObject(day, this));
			this.acDays.AddObjects(NSArray.FromNSObjects<UalDaysObject>(days.ToArray()));
			
			UpdateControls();
		}

		/// <summary>
		/// Returns without adding rows when the manager has no group list. Otherwise
		/// FillGroupInfoAttributes receives the administrator flag, the custom security, the
		/// membership IDs and the current add/edit/delete checkboxes, and each row copies the
		/// entity's View, Add, Edit and Delete.
		/// </summary>
		private void LoadGroupInfos()
		{
			var groupInfoEntities = _securityManager.GetAllGroupInfos();

			if (groupInfoEntities == null)
				return;

			_userGroupIds.AddRange(ConnectionManager.DataSource.Security.GetUserGroupInfos(Model.UserEntity.ID));

			SecurityGroupManager.FillGroupInfoAttributes(groupInfoEntities,
				Model.UserSecurity.IsAdministrator, CustomSecurityModel.CustomSecurity,
				_userGroupIds, CanAdd, CanEdit, CanDelete);

			foreach (var groupInfoEntity in groupInfoEntities)
			{
				var groupInfoGridModel = new GroupInfoGrid
				{
					ID = groupInfoEntity.ID,
					Name = groupInfoEntity.Name,
					CanView = groupInfoEntity.View,
					CanAdd = groupInfoEntity.Add
				};

				groupInfoGridModel.Bind(new NSString("enabled"), this, "includeDependentPermissions", ObjectHelper.NSDictionaryEmpty);

				groupInfoGridModel.CanEdit = groupInfoEntity.Edit;
				groupInfoGridModel.Bind(new NSString("enabled1"), this, "model.customSecurityModel.offlineMode", ObjectHelper.NSDictionaryEmpty);

				groupInfoGridModel.CanDelete = groupInfoEntity.Delete;
				groupInfoGridModel.Bind(new NSString("enabled2"), this, "model.customSecurityModel.offlineMode", ObjectHelper.NSDictionaryEmpty);

				acGroups.AddObject(groupInfoGridModel);
			}
			acGroups.SortDescriptors = new[] { new NSSortDescriptor("name", true) };
		}

		/// <summary>
		/// Touches only ArrangedObjects, the rows passing the current filter, and skips anything
		/// that is not a RepositoryWrapper.
		/// </summary>
		private void SetAllRepositoriesAllowed(bool allowed)
		{
			var filteredReposities = acRepositories.ArrangedObjects();

			if (filteredReposities == null)
				return;

			foreach (var @object in filteredReposities)
			{
				if (@object is RepositoryWrapper)
				{
					((RepositoryWrapper)@object).IsAllowed = allowed;
				}
			}
		}

		/// <summary>
		/// Like the repository version, this changes only the visible rows and ignores non-RoleGrid
		/// objects.
		/// </summary>
		private void SetAllRolesMember(bool isMember)
		{
			var arrangedObjects = acRoles.ArrangedObjects();
			if (arrangedObjects == null)
				return;

			foreach (var @object in arrangedObjects)
			{
				if (@object is RoleGrid)
				{
					((RoleGrid)@object).IsMember = isMember;
				}
			}
		}

		private void SaveModel()
		{
			// The administrator box forces add, delete and edit to true whatever their checkboxes
			// say.
			Model.UserSecurity.CanAdd = CanAdd || IsAdministrator;
			Model.UserSecurity.CanDelete = CanDelete || IsAdministrator;
			Model.UserSecurity.CanEdit = CanEdit || IsAdministrator;

			// May store NONE when no list entry matches; ValidateModel only rejects that when
			// profiles are supported.
			Model.UserSecurity.UserSecurityEntity.ServerUserType = ServerUserType;

			CustomSecurityModel.CanExport = CanExport || IsAdministrator;
			CustomSecurityModel.CanImport = CanImport || IsAdministrator;
			CustomSecurityModel.CanViewGlobalLogs = CanViewGlobalLogs || IsAdministrator;
			CustomSecurityModel.CanViewDetails = CanViewDetails || IsAdministrator;
			CustomSecurityModel.CanViewInformations = CanViewInformation || IsAdministrator;

			// These must run after the checkbox-derived flags above, since GetDeniedGroupIds takes
			// each global permission as an argument.
			CustomSecurityModel.DenyAdd = GetDeniedGroupIds("DenyAdd", CanAdd);
			CustomSecurityModel.DenyEdit = GetDeniedGroupIds("DenyEdit", CanEdit);
			CustomSecurityModel.DenyDelete = GetDeniedGroupIds("DenyDelete", CanDelete);

			CustomSecurityModel.SelectedDayOfWeek = (int) this.Days;

			var rolesArrangedObjects = acRoles.ArrangedObjects();
			if (rolesArrangedObjects != null)
			{
				// Stores the IDs of checked, visible role rows as strings. Filtered-out rows are
				// dropped even if they were checked.
				CustomSecurityModel.CustomRoles =
					rolesArrangedObjects.Select(value => value as RoleGrid)
						.Where(value => value != null && value.IsMember)
						.Select(value => value.Role)
						.Select(role => role.UserSecurity.ID.ToString())
						.ToArray();
			}
			else
			{
				CustomSecurityModel.CustomRoles = new string[0];
			}

			// Serializes CustomSecurityModel, so every CustomSecurityModel assignment must come
			// before this line or it is lost.
			Model.UserSecurity.CustomSecurity = CustomSecurityModel.ToXml();

			NSObject[] arrangedObjects = acRepositories.ArrangedObjects();
			if (arrangedObjects != null)
			{
				// Only repository rows that are visible and allowed are saved.
				Model.UserEntity.UserSecurity.SaveRepositories(arrangedObjects
								.Select(value => value as RepositoryWrapper)
								.Where(value => value != null && value.IsAllowed)
								.Select(value => value.Repository.Repository)
								.ToArray());
			}

			// When profiles are supported the account full name is cleared; otherwise every
			// profile field is cleared.
			if (IsUserProfileSupported)
			{
				Model.UserAccount.FullName = String.Empty;
			}
			else
			{
				Model.UserProfile.FirstName = string.Empty;
				Model.UserProfile.LastName = string.Empty;
				Model.UserProfile.CompanyName = string.Empty;
				Model.UserProfile.GravatarEmail = string.Empty;
				Model.UserProfile.Address = string.Empty;
				Model.UserProfile.State = string.Empty;
				Model.UserProfile.CountryName = string.Empty;
				Model.UserProfile.Phone = string.Empty;
				Model.UserProfile.CellPhone = string.Empty;
				Model.UserProfile.Fax = string.Empty;
				Model.UserProfile.Workphone = string.Empty;
			}

			// Only HasAccess yields true; NoAccess and any other value yield false.
			Model.UserSecurity.HasAccessRDM = accessRightRDM == PermissionRightValue.HasAccess;
			Model.UserSecurity.HasAccessWebLogin = accessRightDocumentManager == PermissionRightValue.HasAccess;
			Model.UserSecurity.HasAccessLauncher = accessRightLauncher == PermissionRightValue.HasAccess;
			Model.UserSecurity.HasAccessWeb = accessRightWeb == PermissionRightValue.HasAccess;
		}

		/// <summary>
		/// Recognizes exactly "DenyAdd", "DenyEdit" and "DenyDelete" as case-sensitive strings; any
		/// other string returns an empty array. A group is denied when its own flag is off or the
		/// global permission is off. For example, with CanEdit off, every group ID lands in
		/// DenyEdit.
		/// </summary>
		private string[] GetDeniedGroupIds(string permission, bool allowed)
		{
			List<string> sourceIDs = new List<string>();

			var arrangedObjects = acGroups.ArrangedObjects();
			if (arrangedObjects != null && arrangedObjects.Length > 0)
			{
				foreach (var @object in arrangedObjects)
				{
					var uald = @object as GroupInfoGrid;
					if (uald == null)
						continue;

					if (permission.Equals("DenyAdd"))
					{
						if (!uald.CanAdd || !allowed)
						{
							sourceIDs.Add(uald.ID.ToString());
						}
					}

					if (permission.Equals("DenyEdit"))
					{
						if (!uald.CanEdit || !allowed)
						{
							sourceIDs.Add(uald.ID.ToString());
						}
					}

					if (permission.Equals("DenyDelete"))
					{
						if (!uald.CanDelete || !allowed)
						{
							sourceIDs.Add(uald.ID.ToString());
						}
					}

				}
			}

			return sourceIDs.ToArray();
		}

		/// <summary>
		/// KVO callback registered in AwakeFromNib; it fires at registration and on each change of
		/// the day mode.
		/// </summary>
		private void OnTimeBasedUsageDaysChanged()
		{
			ShowCustomDays = CustomSecurityModel.CustomSecurity.TimeBasedUsageDays == TimeBasedConnectionUsageDays.Custom;
		}

		private void OnTimeBasedUsageHoursChanged()
		{
			ShowCustomHours = CustomSecurityModel.CustomSecurity.TimeBasedUsageHours == TimeBasedConnectionUsageHours.Custom;
		}

		/// <summary>
		/// Safe to call repeatedly, since it only derives control state from current values. It
		/// returns early without a security manager, as for controllers built by the runtime
		/// constructors.
		/// </summary>
		private void UpdateControls()
		{
			if (_securityManager == null)
			{
				return;
			}

			var userType = ServerUserType;

			chkCanDelete.Enabled = !IsAdministrator ;
			chkCanEdit.Enabled = !IsAdministrator ;
			chkCanAdd.Enabled = !IsAdministrator ;
			chkCanImport.Enabled = !IsAdministrator ;
			chkCanViewGlobalLogs.Enabled = !IsAdministrator ;
			chkCanExport.Enabled = !IsAdministrator ;
			chkCanViewDetails.Enabled = !IsAdministrator ;
			chkCanViewInformation.Enabled = !IsAdministrator ;


			// Parsed as (new && Windows && SQL) || (new && SQL-Windows && SQL-and-Windows) ?
			// allowed : false, so existing users always get a disabled box.
			this.chkIntegratedSecurity.Enabled = IsNew && _securityManager.IsWindowsAuthenticationSupported && userType == ServerUserType.SqlAuthenticated || IsNew && _securityManager.IsSQLWindowsAuthenticationSupported && userType == ServerUserType.SqlAndWindowsAuthenticated ? IntegratedSecurityAllowed : false;

			// Hidden unless the user is an administrator or can add or edit. Even then it is
			// hidden when the data source does not use legacy security.
			this.chkDenyAddInRoot.Hidden = IsAdministrator || CanAdd || CanEdit ? !ConnectionManager.DataSourceSettings.UseLegacySecurity : true;

			chkIsEnabled.Hidden = IsNew || !_securityManager.IsDisableUserSupported;

			chkAllowDragAndDrop.Enabled = !IsAdministrator && CanEdit;


			// Enabled only for a new user who is not integrated-security and whose create-login
			// box is checked.
			txtPassword.Enabled = IsNew && !IntegratedSecurity && chkCreateSQLServerLogin.State == NSCellStateValue.On;
			txtUserName.Enabled = IsNew;
			this.WarningVisible = IsNew && _securityManager.IsCreateDatabaseLoginSupported && (userType == ServerUserType.SqlAuthenticated || userType == ServerUserType.SqlAndWindowsAuthenticated) && chkCreateSQLServerLogin.State == NSCellStateValue.Off;

			chkCreateSQLServerLogin.Enabled = IsNew && _securityManager.IsCreateDatabaseLoginSupported && (userType == ServerUserType.SqlAuthenticated || userType == ServerUserType.SqlAndWindowsAuthenticated);

			// Existing users can change the type only when it is assumed or still equals the type
			// remembered at load.
			AuthenticationTypeEnabled = IsNew || Model.UserSecurity.IsServerUserTypeAssumed || userType == _serverUserTypeOnLoad;
		}

		/// <summary>
		/// The field change is wrapped in will/did notifications before UpdateControls recomputes
		/// the dependent controls.
		/// </summary>
		private void SetServerUserType(ServerUserType serverUserType)
		{
			WillChangeValue("c1b36d6e68d89d3becb0473bde684cd40");
			_serverUserType = serverUserType;
			DidChangeValue("c1b36d6e68d89d3becb0473bde684cd40");

			UpdateControls();
		}

		/// <summary>
		/// The checks run in order, and the first failure shows its own message and returns false.
		/// Later checks assume the name is non-empty.
		/// </summary>
		private bool ValidateModel()
		{
			if (_securityManager.IsUserProfileSupported)
			{
				if (ServerUserType == ServerUserType.NONE)
				{
					UIService.ShowValidationMessage(MsgResources.TheAuthenticationTypeIsRequired);
					return false;
				}
			}

			if (string.IsNullOrEmpty(Model.UserSecurity.Name))
			{
				UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}

			// A double quote in the name is rejected for every user.
			if (Model.UserSecurity.Name.Contains("\""))
			{
				AppKitExtension.ShowMessage(string.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, @""""));
				return false;
			}

			if (IsNew)
			{
				// A backslash is rejected only for new users on the IcesFile or Delinea data
				// source types.
				if (Model.UserSecurity.Name.Contains(@"\"))
				{
					if (DataSourceManager.DataSource.DataSourceType == DataSourceType.IcesFile || DataSourceManager.DataSource.DataSourceType == DataSourceType.Delinea)
					{
						AppKitExtension.ShowMessage(string.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, @"\"));
						return false;
					}
				}
			}

			// Shows no message here when the manager rejects the name.
			if (!_securityManager.ValidateUserName(Model.UserSecurity.Name, chkIntegratedSecurity.State == NSCellStateValue.On, IsNew))
			{
				return false;
			}

			// Passes the user's own ID along with the name to the duplicate check.
			if (UserManager.UserInfoDuplicateExists(Model.UserSecurity.Name, Model.UserSecurity.ID, _securityManager))
			{
				UIService.ShowValidationMessage(MsgResources.TheUserAlreadyExists);
				return false;
			}

			// An empty email is accepted; only a non-empty one is format-checked.
			if (!string.IsNullOrEmpty(Model.UserAccount.Email))
			{
				if (!ValidationUtils.IsValidEmailAddress(Model.UserAccount.Email))
				{
					AppKitExtension.ShowMessage(MsgResources.TheEmailHasInvalidFormat);
					return false;
				}
			}

			if (IsNew)
			{		
				// Password rules apply only to new DaldevelAuthenticated users.
				if (ServerUserType == ServerUserType.DaldevelAuthenticated)
				{
					DataSourceSettings settings = ConnectionManager.DataSourceSettings;

					if (settings.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.NoTemplate)
					{
						var ok = false;
						PasswordComplexity complexity = new PasswordComplexity();

						switch (settings.CustomUserPasswordTemplateUsage)
						{
							case PasswordComplexityTemplateUsage.Configured:
							{
								var passwordConfiguration = settings.PasswordConfigurationTemplates.FirstOrDefault(configuration => configuration.ID == settings.CustomUserPasswordTemplateID);
								// A configured template ID that matches no template lets the
								// password pass.
								if (passwordConfiguration == null)
								{
									ok = true;
									break;
								}

								complexity = passwordConfiguration.ToComplexity();
								ok = PasswordComplexityManager.CheckPasswordComplexity(Password, complexity);
							} break;

							case PasswordComplexityTemplateUsage.Custom:
							{
								// The minimums come directly from the data source settings; the
								// empty PasswordComplexity is filled here.
								complexity.MinimumLengthCount = settings.CustomUserPasswordMinimumLength;
								complexity.MinimumLowerCaseCount = settings.CustomUserPasswordMinimumLowercase;
								complexity.MinimumUpperCaseCount = settings.CustomUserPasswordMinimumUppercase;
								complexity.MinimumNumericCount = settings.CustomUserPasswordMinimumNumeric;
								complexity.MinimumSymbolCount = settings.CustomUserPasswordMinimumSymbols;

								ok = PasswordComplexityManager.CheckPasswordComplexity(Password, complexity);
							} break;
						}

						if (!ok)
						{
							DialogHelper.RunSheetForController(new PasswordComplexityValidationViewController(null,
								MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements,
								PasswordValidationManager.GetWarningDetails(Password, complexity)));
							return false;
						}
					}

					if (settings.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.UsedForConfigurationPassword)
					{
						PasswordPwnedResult result = Managers.PwnedManager.IsPasswordPwned(Password);

						// Pwned, TimedOut and Error all block saving; any other result falls
						// through to acceptance.
						switch (result)
						{
							case PasswordPwnedResult.Pwned:
								DialogHelper.ShowMessage(MsgResources
									.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword, null, null);
								return false;

							case PasswordPwnedResult.TimedOut:
							case PasswordPwnedResult.Error:
								var ok = DialogHelper.ShowMessage(MsgResources
									.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck, null, null);
								return false;
						}
					}
				}
			}

			return true;
		}


		/// <summary>
		/// One row per Days value in the day table. Activated reads and writes one bit of the
		/// controller's Days. For example, with Day = 4 and Days = 6, 6 &amp; 4 == 4, so the row is
		/// active; clearing it gives 6 &amp; ~4 = 2. A zero-valued Day always reads active.
		/// </summary>
		private class UalDaysObject : NSObject
		{
			public readonly Days Day;
			private readonly UserInfoViewController _controller;
			private readonly string _name;

			public UalDaysObject(Days day, UserInfoViewController controller)
			{
				_name = Daldevel.RemoteDesktopManager.Managers.LocalizationManager.TranslateEnum(day);
				Day = day;
				this._controller = controller;
			}

			[Export("activated")]
			private bool Activated
			{
				get { return (_controller.Days & Day) == Day; }
				set
				{
					this.WillChangeValue("activated");

					if(value)
						_controller.Days = _controller.Days | Day;
					else
						_controller.Days = _controller.Days & ~Day;

					this.DidChangeValue("activated");
				}
			}

			[Export("name")]
			private string Name { get { return _name; } }
		}

		/// <summary>
		/// Wraps a RoleEntity for the role table. IsMember raises notifications so the checkbox
		/// binding updates, and SaveModel reads Role.UserSecurity.ID for checked rows.
		/// </summary>
		private class RoleGrid : NSObject
		{
			private readonly RoleEntityModel _role;
			private bool _isMember;

			public RoleGrid(RoleEntity role)
			{
				this._role = new RoleEntityModel(role);
			}

			[Export("isMember")]
			public bool IsMember
			{
				get { return _isMember; }
				set
				{
					WillChangeValue("isMember");
					_isMember = value;
					DidChangeValue("isMember");
				}
			}

			[Export("role")]
			public RoleEntityModel Role { get { return _role; } }
		}
	}
}
