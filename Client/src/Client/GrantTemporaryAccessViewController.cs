/*
 * Builds a temporary-access request for one connection and shows a macOS dialog where the user
 * picks the recipient, the duration or a custom time frame, the action, the permissions and a
 * message. The constructor derives the entry structure from the parent connection once. It fills
 * the Request entity with the owner and its linked and grouped children. On hub data sources it
 * aborts if linked entries are restricted. When the nib loads, AwakeFromNib builds the dependency
 * tree for the outline view and a grid of controls bound by key-value coding to the exported
 * properties, whose setters keep fields and dependent controls in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;
using ObjCRuntime;

using static Daldevel.RemoteDesktopManager.Managers.SecurityManager;
using static Daldevel.RemoteDesktopManager.Managers.GroupConnectionManager;
using static Daldevel.RemoteDesktopManager.SecurityRoleBrowserViewController;
using static Daldevel.RemoteDesktopManager.Managers.PermissionSetManager;
using static Daldevel.RemoteDesktopManager.Managers.TemporaryAccessManager;
using static Daldevel.RemoteDesktopManager.Managers.VariableManager;
using static Daldevel.RemoteDesktopManager.Extensions;
using static Daldevel.RemoteDesktopManager.Managers.DaldevelHubDataSourceManager;
using static Daldevel.RemoteDesktopManager.Managers.DataSourceManager;
using static Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Daldevel.RemoteDesktopManager.Managers.UserManager;
using static Daldevel.RemoteDesktopManager.Managers.ImageResources;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.UIGrid;
using Daldevel.Utils;

namespace Client
{
	[Register(nameof(GrantTemporaryAccessViewController))]
	public partial class GrantTemporaryAccessViewController : BaseViewController
	{
		/// <summary>
		/// Defaults to Delegate, which is not among the choices in the action pop-up; the
		/// accessRequestAction setter also falls back to it for null or undefined values.
		/// </summary>
		public AccessRequestAction Action = AccessRequestAction.Delegate;
		/// <summary>
		/// Kept for building the entry structure and for naming the entry in the error shown by
		/// ValidateGrant.
		/// </summary>
		private readonly Connection parentConnection;
		/// <summary>
		/// Each available* array is built on first read by its exported getter and cached for the
		/// bound pop-ups.
		/// </summary>
		private NSArray availableAccessDurations = null;
		private NSArray availableAccessRequestActions;
		private NSArray availableHubRoles = null;
		private NSArray availableUsers = null;
		/// <summary>
		/// Holds an owner tuple (connection plus its linked connections) and ConnectionsInGroup
		/// tuples (group connection plus its members); it drives both the Request children and the
		/// dependency tree.
		/// </summary>
		private readonly AccessRequestEntryStructure entryStructure;
		private bool isCustomTimeRequest;
		private string message;
		/// <summary>
		/// These cells are created in BuildRequestInfoPanel, and the accessRequestAction,
		/// selectedUser and permission-set code use them, so they must exist before those bindings
		/// fire.
		/// </summary>
		private UIButtonCell permissionViewBtn;
		private UISectionedPopUpButtonCell popUpPermissionSet;
		private UIPopUpButtonCell popSendRequestTo;
		/// <summary>
		/// Set in AwakeFromNib to now and now plus 30 minutes, both in UTC.
		/// </summary>
		private DateTime? requestedDate;
		/// <summary>
		/// Row handles kept so SetTimeOptions can show or hide the start and end pickers.
		/// </summary>
		private UIRow requestEndTimeRow;
		private DateTime? requestExpirationDate;
		private UIRow requestStartTimeRow;
		private TemporaryAccessDurationLength selectedAccessDuration;
		private HubEntryRole selectedHubEntryRole;
		private UserEntityPopUpModel selectedUser;

		/// <summary>
		/// Filled by LoadUsers and searched by user ID to decide whether each recipient has vault
		/// access.
		/// </summary>
		public List<UserRoleItem> List { get; } = new List<UserRoleItem>();

		public GrantTemporaryAccessViewController(NativeHandle handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public GrantTemporaryAccessViewController(NSCoder coder)
			: base(coder)
		{
		}

		/// <summary>
		/// Order matters: entryStructure must exist before InitializeRequest reads it.
		/// ValidateGrant may throw UserCancelConnectionException, which makes the constructor
		/// itself fail.
		/// </summary>
		public GrantTemporaryAccessViewController(ConnectionEngine engine, Connection parentConnection)
			: base(engine, nameof(GrantTemporaryAccessView), NSBundle.MainBundle)
		{
			this.parentConnection = parentConnection;
			entryStructure = GenerateEntryStructure(Engine, this.parentConnection);
			InitializeRequest();
			ValidateGrant();
		}

		/// <summary>
		/// Null outside hub data sources; on a hub it converts the role chosen in the role pop-up.
		/// </summary>
		public HubEntryPermission HubEntryPermission => Engine.DataSource.IsHub ? ConvertHubEntryRoleToHubEntryPermission(selectedHubEntryRole) : null;

		/// <summary>
		/// Bound to the message text view with continuous updates, so it changes on every
		/// keystroke; the Will/DidChangeValue pair lets bindings observe changes made from code.
		/// </summary>
		[Export("message")]
		public string Message
		{
			get { return message; }
			set
			{
				WillChangeValue("message");
				message = value;
				DidChangeValue("message");
			}
		}

		public AccessRequestEntity Request { get; protected set; }

		/// <summary>
		/// Null until a recipient model has been selected.
		/// </summary>
		public UserEntity User => selectedUser?.User;

		public new GrantTemporaryAccessView View => (GrantTemporaryAccessView)base.View;

		/// <summary>
		/// Write-only; the action pop-up pushes its selected EnumValueModel here. Only
		/// DelegateWithCredentials shows the permission-set pop-up and its button. Any other action
		/// hides them and reselects the first item, so the next time they appear they start from
		/// the first default set.
		/// </summary>
		[Export("accessRequestAction")]
		private Client.Scaffolds.EnumValueModel AccessRequestActionValue
		{
			set
			{
				WillChangeValue("accessRequestAction");
				if (value == null || !Enum.IsDefined(typeof(AccessRequestAction), value.Value))
				{
					Action = AccessRequestAction.Delegate;
				}
				else
				{
					Action = (AccessRequestAction)value.Value;
				}

				if (Action == AccessRequestAction.DelegateWithCredentials)
				{
					popUpPermissionSet.Visible = true;
					permissionViewBtn.Visible = true;
				}
				else
				{
					popUpPermissionSet.Visible = false;
					permissionViewBtn.Visible = false;
					popUpPermissionSet.NativeButton.SelectItem(0);
				}
				DidChangeValue("accessRequestAction");
			}
		}

		[Export("availableAccessDurations")]
		private NSArray AvailableAccessDurations
		{
			get
			{
				if (availableAccessDurations == null)
				{
					availableAccessDurations = UIHelper.GetEnumValues<TemporaryAccessDurationLength>();
				}

				return availableAccessDurations;
			}
		}

		/// <summary>
		/// Offers only Connect, View and DelegateWithCredentials.
		/// </summary>
		[Export("availableAccessRequestActions")]
		private NSArray AvailableAccessRequestActions
		{
			get
			{
				if (availableAccessRequestActions == null)
				{
					availableAccessRequestActions = UIHelper.GetEnumValues(new[] { AccessRequestAction.Connect, AccessRequestAction.View, AccessRequestAction.DelegateWithCredentials });
				}

				return availableAccessRequestActions;
			}
		}

		/// <summary>
		/// On first read GetHubRoles also selects the first role, so the pop-up starts with a
		/// selection.
		/// </summary>
		[Export("availableHubRoles")]
		private NSArray AvailableHubRoles
		{
			get
			{
				if (availableHubRoles == null)
				{
					availableHubRoles = GetHubRoles();
				}

				return availableHubRoles;
			}
		}

		/// <summary>
		/// LoadUsers returns null when no recipients exist; the field then stays null and the next
		/// read tries again.
		/// </summary>
		[Export("availableUsers")]
		private NSArray AvailableUsers
		{
			get
			{
				if (availableUsers == null)
				{
					availableUsers = LoadUsers();
				}

				return availableUsers;
			}
		}

		/// <summary>
		/// Disables every recipient menu item whose title contains the no-vault-access label, which
		/// UserEntityPopUpModel.Name appends.
		/// </summary>
		private void DisableNoVaultAccess()
		{
			NSMenu menu = popSendRequestTo.NativeButton.Menu;

			//This turns off auto enable for menu items.
			menu.AutoEnablesItems = false;

			//Loop through popup menu items.
			foreach (NSMenuItem item in menu.Items)
			{
				// Item titles come from the bound "name" values, so this must run after the
				// binding has filled the menu.
				item.Enabled = !item.Title.Contains(UIResources.lblNoVaultAccess);
			}
		}

		/// <summary>
		/// Bound to the custom-time-frame checkbox; each change also refreshes the visibility of
		/// the start and end rows. The duration pop-up is bound to the negated value, so checking
		/// the box disables it.
		/// </summary>
		[Export("isCustomTimeRequest")]
		private bool IsCustomTimeRequest
		{
			get { return isCustomTimeRequest; }

			set
			{
				WillChangeValue("isCustomTimeRequest");
				isCustomTimeRequest = value;
				DidChangeValue("isCustomTimeRequest");
				SetTimeOptions();
			}
		}

		/// <summary>
		/// Write-only target of the duration pop-up; null or undefined values fall back to
		/// TemporaryAccessDurationLength.One.
		/// </summary>
		[Export("selectedAccessDuration")]
		private Client.Scaffolds.EnumValueModel SelectedAccessDuration
		{
			set
			{
				WillChangeValue("selectedAccessDuration");
				if (value == null || !Enum.IsDefined(typeof(TemporaryAccessDurationLength), value.Value))
				{
					selectedAccessDuration = TemporaryAccessDurationLength.One;
				}
				else
				{
					selectedAccessDuration = (TemporaryAccessDurationLength)value.Value;
				}

				DidChangeValue("selectedAccessDuration");
			}
		}

		/// <summary>
		/// A second guard behind the disabled menu items: choosing a name that carries the
		/// no-vault-access suffix resets the pop-up and selection to the first entry and shows an
		/// error. Otherwise a null value also falls back to the first entry.
		/// </summary>
		[Export("selectedUser")]
		private UserEntityPopUpModel SelectedUser
		{
			set
			{
				if (value != null && value.Name.Contains(UIResources.lblNoVaultAccess))
				{
					popSendRequestTo.NativeButton.SelectItem(0);
					popSendRequestTo.NativeButton.SelectCell(new NSCell(string.Empty));

					WillChangeValue("selectedUser");
					// Entry 0 is the blank placeholder user that LoadUsers puts first, unless it
					// was skipped as the current user.
					selectedUser = availableUsers.GetItem<UserEntityPopUpModel>(0);
					DidChangeValue("selectedUser");

					UIService.ShowErrorMessage(MsgResources.TheUserDoesntHaveAccessToTheVaultAndThereforeCantBeSelected);
				}
				else
				{
					WillChangeValue("selectedUser");
					if (value == null || value == null)
					{
						selectedUser = availableUsers.GetItem<UserEntityPopUpModel>(0);
					}
					else
					{
						selectedUser = value;
					}

					DidChangeValue("selectedUser");
				}
			}
		}

		[Outlet]
		private HeaderView hvHeader { get; set; }

		[Outlet]
		private NSOutlineView ovEntryDependencies { get; set; }

		[Outlet]
		private NSView requestView { get; set; }

		[Outlet]
		private NSTreeController tcConnections { get; set; }

		/// <summary>
		/// BuildRequestInfoPanel must run before SetTimeOptions because it creates the two rows
		/// SetTimeOptions toggles.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeader.Title = UIResources.gbGrantTemporaryAccess;
			hvHeader.Image = ApplicationRDMLarge;
			requestedDate = DateTime.UtcNow;
			requestExpirationDate = DateTime.UtcNow.AddMinutes(30);

			BuildDependenciesTable();
			BuildRequestInfoPanel();
			SetTimeOptions();
		}

		/// <summary>
		/// Matches the selected menu title by name, first against the default sets and then against
		/// the data source's custom sets. A custom set with the same name as a default one
		/// therefore resolves to the default. Returns null while the pop-up is hidden, that is, for
		/// any action other than DelegateWithCredentials.
		/// </summary>
		public PermissionSet GetPermissionSet()
		{
			if (!popUpPermissionSet.Visible)
			{
				return null;
			}

			string selectedItemTitle = popUpPermissionSet.NativeButton.SelectedItem.Title;
			// GenerateDefaultPermissionSets is called again here, so it must give the same names
			// it gave when the menu was built.
			foreach (PermissionSet item in GenerateDefaultPermissionSets())
			{
				if (item.Name == selectedItemTitle)
				{
					return item;
				}
			}

			foreach (PermissionSet item in Engine.DataSourceSettings.PermissionSets)
			{
				if (item.Name == selectedItemTitle)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Adds one node's contents. When there are no group tuples, the owner's linked connections
		/// are added directly. Otherwise the node gets the member connections of the tuple whose
		/// group has its ID, then every sub-connection whose ParentID equals its IDString.
		/// </summary>
		private void AddChildren(RequestConnectionNode root)
		{
			if (entryStructure.ConnectionsInGroup.IsNullOrEmpty())
			{
				foreach (Connection item in entryStructure.LinkedConnections)
				{
					root.AddChildren(new RequestConnectionNode(Engine, item));
				}
			}

			foreach ((Connection, Connection[]) c in entryStructure.ConnectionsInGroup.Where(c => c.Item1.ID == root.Connection.ID))
			{
				foreach (Connection item in c.Item2)
				{
					root.AddChildren(new RequestConnectionNode(Engine, item));
				}
			}

			foreach ((Connection, Connection[]) tab in entryStructure.ConnectionsInGroup.Where(c => c.Item1.ParentID == root.Connection.IDString && c.Item1.IsSubConnection))
			{
				root.AddChildren(new RequestConnectionNode(Engine, tab.Item1));
			}
		}

		/// <summary>
		/// The root node is the owner connection. It is labelled with lblRoot instead of its own
		/// name when the owner's name is empty. The first loop adds named group entries whose Group
		/// equals the root's NameToString, each filled by AddChildren. The second adds RDP groups
		/// whose ParentGroupName matches the root, each expanded recursively by BuildTree. The
		/// root's own members come last.
		/// </summary>
		private void BuildDependenciesTable()
		{
			RequestConnectionNode rootNode = new RequestConnectionNode(Engine, entryStructure.Owner.Item1, entryStructure.Owner.Item1.Name == string.Empty);
			foreach ((Connection, Connection[]) item in entryStructure.ConnectionsInGroup.Where(c => !string.IsNullOrEmpty(c.Item1.Name)
				&& c.Item1.Group == rootNode.Connection.NameToString))
			{
				RequestConnectionNode n = new RequestConnectionNode(Engine, item.Item1);
				AddChildren(n);
				rootNode.AddChildren(n);
			}

			foreach ((Connection, Connection[]) item in entryStructure.ConnectionsInGroup.Where(c => !string.IsNullOrEmpty(c.Item1.Name)
				&& c.Item1.ParentGroupName == rootNode.Connection.NameToString
				&& c.Item1.ConnectionType == ConnectionType.RDPGroup))
			{
				RequestConnectionNode n = new RequestConnectionNode(Engine, item.Item1);
				BuildTree(n);
				rootNode.AddChildren(n);
			}

			AddChildren(rootNode);
			// The tree controller receives a single root object, and the outline view starts fully
			// collapsed.
			tcConnections.AddObject(rootNode);
			ovEntryDependencies.CollapseAll();
		}

		/// <summary>
		/// Builds the request form as one grid box with fixed 150-point label and 200-point control
		/// columns. Each pop-up binds content, contentValues and selectedObject to the exported key
		/// paths above, so those names must stay in sync.
		/// </summary>
		private void BuildRequestInfoPanel()
		{
			UIGrid grid = new UIGrid(Class.Name);
			UIBox box = grid.CreateBox();

			popSendRequestTo = new UIPopUpButtonCell(200);
			popSendRequestTo.NativeButton.Bind("content", this, "self.availableUsers", null);
			popSendRequestTo.NativeButton.Bind("contentValues", this, "self.availableUsers.name", null);
			popSendRequestTo.NativeButton.Bind("selectedObject", this, "self.selectedUser", null);
			box.CreateStandardRow(new UILabelCell(UIResources.lblUser, 150, true), popSendRequestTo);

			UICheckBoxCell chkSetTempAccessTimeFrame = new UICheckBoxCell(UIResources.lblSetCustomTimeFrame, 200);
			chkSetTempAccessTimeFrame.NativeButton.Bind("value", this, "self.isCustomTimeRequest", null);
			box.CreateCheckboxRow(new UISpaceCell(150), chkSetTempAccessTimeFrame);

			UIPopUpButtonCell popTempAccess = new UIPopUpButtonCell(200);
			popTempAccess.NativeButton.Bind("content", this, "self.availableAccessDurations", null);
			popTempAccess.NativeButton.Bind("contentValues", this, "self.availableAccessDurations.text", null);
			popTempAccess.NativeButton.Bind("selectedObject", this, "self.selectedAccessDuration", null);
			popTempAccess.NativeButton.Bind("enabled", this, "self.isCustomTimeRequest", new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			box.CreateStandardRow(new UILabelCell(UIResources.lblAccessDuration, 150, true), popTempAccess);

			UIDatePickerCell requestStart = new UIDatePickerCell(200, NSDatePickerElementFlags.HourMinute | NSDatePickerElementFlags.YearMonthDateDay);
			requestStart.NativePicker.Bind("value", this, "self.startDate", null);
			requestStartTimeRow = box.CreateStandardRow(new UILabelCell(UIResources.lblStartTime, 150, true), requestStart);

			UIDatePickerCell requestExpiration = new UIDatePickerCell(200, NSDatePickerElementFlags.HourMinute | NSDatePickerElementFlags.YearMonthDateDay);
			requestExpiration.NativePicker.Bind("value", this, "self.endDate", null);
			requestEndTimeRow = box.CreateStandardRow(new UILabelCell(UIResources.lblEndTime, 150, true), requestExpiration);

			UIPopUpButtonCell popHubRoles = new UIPopUpButtonCell(200);
			popHubRoles.NativeButton.Bind("content", this, "self.availableHubRoles", null);
			popHubRoles.NativeButton.Bind("contentValues", this, "self.availableHubRoles.name", null);
			popHubRoles.NativeButton.Bind("selectedObject", this, "self.selectedHubEntryRole", null);
			UIRow rowHubRole = box.CreateStandardRow(new UILabelCell(UIResources.lblPermissions, 150, true), popHubRoles);
			// The permission-role row is shown only on hub data sources.
			rowHubRole.Visible = IsHub;

			UIPopUpButtonCell popActionType = new UIPopUpButtonCell(200);
			popActionType.NativeButton.Bind("content", this, "self.availableAccessRequestActions", null);
			popActionType.NativeButton.Bind("contentValues", this, "self.availableAccessRequestActions.text", null);
			popActionType.NativeButton.Bind("selectedObject", this, "self.accessRequestAction", null);
			popActionType.RightPadding = 1;

			popUpPermissionSet = new UISectionedPopUpButtonCell(200);
			popUpPermissionSet.RightPadding = 1;

			permissionViewBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
			// The add and remove lambdas let the helper attach ShowPermissions to the button and
			// detach it later.
			EventSubscriptionHandler.RegisterEventHandler(
				ShowPermissions,
				handler => permissionViewBtn.Activated += handler,
				handler => permissionViewBtn.Activated -= handler);

			// The action pop-up, permission-set pop-up and permissions button share one row;
			// RightPadding of 1 keeps them close together.
			box.CreateStandardRow(new UILabelCell(UIResources.lblPermissions, 150, true), popActionType, popUpPermissionSet, permissionViewBtn);

			List<NSMenuItem> items = new List<NSMenuItem>();
			foreach (PermissionSet item in GenerateDefaultPermissionSets())
			{
				items.Add(new NSMenuItem(item.Name));
			}

			// Default sets go in the first section and custom sets in the second; their titles are
			// the names GetPermissionSet matches.
			popUpPermissionSet.NativeButton.AddSection(items, UIResources.lblDefault);

			items = new List<NSMenuItem>();
			PermissionSet[] customPermissionSets = Engine.DataSourceSettings.PermissionSets;
			if (!customPermissionSets.IsNullOrEmpty())
			{
				foreach (PermissionSet item in customPermissionSets)
				{
					items.Add(new NSMenuItem(item.Name));
				}
			}

			popUpPermissionSet.NativeButton.AddSection(items, UIResources.lblCustom);
			popUpPermissionSet.NativeButton.SelectItem(0);

			UITextViewCell textMessage = new UITextViewCell(150, 401, true);
			textMessage.NativeTextView.Bind("value", this, "self.message", new BindingOptions() { ContinuouslyUpdatesValue = true });
			box.CreateRow(textMessage.GetMinimumRowHeight(), new UILabelCell(UIResources.lblMessage, 150, true), textMessage);
			grid.EmbedUnder(requestView);
			// Hidden at start because the initial action, Delegate, is not
			// DelegateWithCredentials.
			popUpPermissionSet.Visible = false;
			permissionViewBtn.Visible = false;
			DisableNoVaultAccess();
			popSendRequestTo.NativeButton.Menu.Update();
		}

		/// <summary>
		/// Recursively expands a group node. Child RDP groups whose ParentGroupName equals this
		/// node's Name are built first, so the depth follows the nesting of group names. Then the
		/// group's own entries are added with their contents. Sub-connections and the node itself
		/// are excluded so a node never appears under itself.
		/// </summary>
		private void BuildTree(RequestConnectionNode root)
		{
			(Connection, Connection[])[] groups = entryStructure.ConnectionsInGroup.Where(c =>
				c.Item1.ConnectionType == ConnectionType.RDPGroup &&
				!string.IsNullOrEmpty(c.Item1.Name) &&
				!string.IsNullOrEmpty(c.Item1.ParentGroupName) &&
				c.Item1.ParentGroupName == root.Connection.Name).ToArray();
			foreach ((Connection, Connection[]) item in groups)
			{
				RequestConnectionNode n = new RequestConnectionNode(Engine, item.Item1);
				BuildTree(n);
				root.AddChildren(n);
			}

			foreach ((Connection, Connection[]) item in entryStructure.ConnectionsInGroup.Where(c =>
				c.Item1.Group == root.Connection.NameToString &&
				!c.Item1.IsSubConnection &&
				!ReferenceEquals(c.Item1, root.Connection)))
			{
				RequestConnectionNode n = new RequestConnectionNode(Engine, item.Item1);
				AddChildren(n);
				root.AddChildren(n);
			}
		}

		/// <summary>
		/// Returns GroupMain unchanged when it is empty or no matching group connection is found.
		/// Otherwise it expands variables in the name against that group connection.
		/// </summary>
		private string GetGroup(Connection connection)
		{
			string currentGroup = connection.GroupMain;
			if (string.IsNullOrEmpty(currentGroup))
			{
				return currentGroup;
			}

			Connection groupMain = Engine.FindConnectionGroup(currentGroup, true);

			if (groupMain != null)
			{
				currentGroup = ReplaceVariables(Engine, currentGroup, groupMain, 0, true, false);
			}

			return currentGroup;
		}

		/// <summary>
		/// Outside a hub this returns an empty array. On a hub the last role returned is dropped:
		/// for roles A, B, C the pop-up lists A and B and selects A. If nothing remains, one empty
		/// model with a blank name is added so there is still an entry to select.
		/// </summary>
		private NSArray GetHubRoles()
		{
			if (!Engine.DataSource.IsHub)
			{
				return new NSArray();
			}

			List<HubEntryRole> roles = Engine?.DataSource.Security.GetHubEntryRoles();
			roles.RemoveAt(roles.Count - 1); // Remove last elem

			List<HubRoleModel> hubRolesModels = new List<HubRoleModel>();

			foreach (HubEntryRole role in roles)
			{
				hubRolesModels.Add(new HubRoleModel(role));
			}

			if (hubRolesModels.Count < 1)
			{
				hubRolesModels.Add(new HubRoleModel());
			}

			SelectedHubEntryRole = hubRolesModels[0];

			return NSArray.FromNSObjects(hubRolesModels.ToArray());
		}

		/// <summary>
		/// The root request is addressed to and authorized by the current user, starts in Request
		/// status, unlocked, with an empty message and requested user name. The owner's linked
		/// connections become Connection children. Each group tuple becomes a ConnectionGroup child
		/// with its members nested as Connection entries.
		/// </summary>
		private void InitializeRequest()
		{
			Request = new AccessRequestEntity()
			{
				ConnectionID = entryStructure.Owner.Item1.IDString,
				ConnectionNameResolved = entryStructure.Owner.Item1.GetNameExpanded(Engine),
				ConnectionName = entryStructure.Owner.Item1.Name,
				ConnectionGroupResolved = GetGroupName(Engine, entryStructure.Owner.Item1, true),
				RequestedUserName = string.Empty,
				Status = AccessRequestStatus.Request,
				ConnectionType = entryStructure.Owner.Item1.ConnectionType,
				ConnectionSubType = entryStructure.Owner.Item1.ConnectionSubType,
				RequestMessage = string.Empty,
				RequestedToID = Engine.DataSource.Context.User.UserID.ToString(),
				AuthorizedUserID = Engine.DataSource.Context.User.UserID.ToString(),
				AuthorizedUserName = CurrentWindowsUserName,
				AuthorizedLoggedUserName = Engine.Context.User.CurrentLoggedUserName,
				Locked = false
			};

			List<AccessRequestEntity> children = entryStructure.Owner.Item2.Select(connection => NewAccessRequestEntity(connection, AccessRequestChildType.Connection)).ToList();
			foreach ((Connection, Connection[]) tempStruct in entryStructure.ConnectionsInGroup)
			{
				children.Add(NewAccessRequestEntity(tempStruct.Item1, AccessRequestChildType.ConnectionGroup, tempStruct.Item2.Select(connection => NewAccessRequestEntity(connection, AccessRequestChildType.Connection)).ToArray()));
			}

			Request.Children = children.ToArray();
		}

		/// <summary>
		/// Index 0 is a blank UserEntity placeholder followed by the users sorted by Display. When
		/// only the placeholder exists, this returns null. The current user is skipped. The
		/// placeholder always counts as having vault access because its ID equals admins[0].ID, so
		/// it stays selectable.
		/// </summary>
		private NSArray LoadUsers()
		{
			List.AddRange(SecurityRoleBrowserViewController.FillLists(Engine, false, false, false, false));

			List<UserEntity> admins = new List<UserEntity> { new UserEntity() };
			admins.AddRange(Engine.DataSource.Security?.GetUsersForGrantTemporaryAccess()
				?.OrderBy(u => u.Display)
				.ToArray() ?? Array.Empty<UserEntity>());

			if (admins.Count <= 1)
			{
				return null;
			}

			NSMutableArray array = new NSMutableArray();
			foreach (UserEntity user in admins)
			{
				if (user.ID == Engine.Context.User.UserID)
				{
					continue;
				}

				UserRoleItem item = List.FirstOrDefault(i => i.ID == user.ID);
				// For example, a user whose role item reports HasVaultAccess false gets a model
				// whose name carries the suffix, and DisableNoVaultAccess later greys out that
				// item.
				bool hasVaultAccess = item?.HasVaultAccess == true || user.ID == admins[0].ID;
				array.Add(new UserEntityPopUpModel(user, hasVaultAccess));
			}

			return array;
		}

		private void SetTimeOptions()
		{
			requestStartTimeRow.Visible = isCustomTimeRequest;
			requestEndTimeRow.Visible = isCustomTimeRequest;
		}

		/// <summary>
		/// Opens the permissions dialog for the current set, which is null when the set pop-up is
		/// hidden. The finally block releases the controller even if ShowDialog throws.
		/// </summary>
		private void ShowPermissions(object sender, EventArgs e)
		{
			ConnectionPermissionsTabViewController permissionsTabViewController = new ConnectionPermissionsTabViewController(Engine, GetPermissionSet());
			try
			{
				permissionsTabViewController.ShowDialog();
			}
			finally
			{
				permissionsTabViewController.Release();
			}
		}

		/// <summary>
		/// Hub only. Gathers the name of each linked connection whose temporary-access authorizers
		/// exclude the current user, one per line; for entries A and B the detail text is "A",
		/// newline, "B", newline. Any hit shows an error and throws, so the controller is never
		/// built.
		/// </summary>
		private void ValidateGrant()
		{
			if (!IsHub)
			{
				return;
			}

			string restrictedString = entryStructure.LinkedConnections
				.Where(l => !l.Security.TemporaryAccessAuthorizerIDs.Contains(Engine.Context.UserInfoID))
				.Aggregate(string.Empty, (current, l) => current + l.Name + Environment.NewLine);

			if (!string.IsNullOrEmpty(restrictedString))
			{
				ShowErrorMessage(string.Format(MsgResources.YouDoNotHaveSufficientPermissionsToGrantAccessForDueToRestrictedLinkedEntries, parentConnection.Name), restrictedString);
				throw new UserCancelConnectionException();
			}
		}

		/// <summary>
		/// Disposes each designer outlet and clears the field so the view objects are not used
		/// after release.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (requestView != null)
			{
				requestView.Dispose();
				requestView = null;
			}

			if (tcConnections != null)
			{
				tcConnections.Dispose();
				tcConnections = null;
			}

			if (ovEntryDependencies != null)
			{
				ovEntryDependencies.Dispose();
				ovEntryDependencies = null;
			}
		}

		/// <summary>
		/// These predicates compare pop-up items with the current selection by enum value, role ID
		/// or user ID; IsSelectedUser needs selectedUser to be set.
		/// </summary>
		private bool IsSelectedAction(Client.Scaffolds.EnumValueModel val) => val.Value == (int)Action;

		private bool IsSelectedDuration(Client.Scaffolds.EnumValueModel value) => value.Value == (int)selectedAccessDuration;

		private bool IsSelectedRole(HubRoleModel d)
		{
			return d.Role.Id == selectedHubEntryRole?.Id;
		}

		private bool IsSelectedUser(UserEntityPopUpModel v)
		{
			return v.Id == selectedUser.Id;
		}

		/// <summary>
		/// Builds a child entry with only its type, connection identity, resolved names and
		/// optional nested children; status and user fields are left at their defaults.
		/// </summary>
		private AccessRequestEntity NewAccessRequestEntity(Connection connection, AccessRequestChildType childType, AccessRequestEntity[] children = null)
		{
			return new AccessRequestEntity()
			{
				ChildType = childType,
				ConnectionID = connection.IDString,
				ConnectionNameResolved = connection.GetNameExpanded(Engine),
				ConnectionName = connection.Name,
				ConnectionGroupResolved = GetGroupName(Engine, connection, true),
				ConnectionType = connection.ConnectionType,
				ConnectionSubType = connection.ConnectionSubType,
				Children = children
			};
		}

		/// <summary>
		/// NSObject wrapper so the role pop-up can read a "name" key; a model without a role shows
		/// an empty name.
		/// </summary>
		private class HubRoleModel : NSObject
		{
			public HubRoleModel()
			{
				Role = null;
			}

			public HubRoleModel(HubEntryRole role)
			{
				Role = role;
			}

			public HubEntryRole Role { get; }

			[Export("name")]
			private string Name => Role?.Name ?? string.Empty;
		}

		/// <summary>
		/// Tree node for NSTreeController, which reads the children, count and leaf keys; the
		/// outline cells use image and name. Children returns a new array copy on each read.
		/// </summary>
		private class RequestConnectionNode : NSObject
		{
			private readonly List<RequestConnectionNode> children = new List<RequestConnectionNode>();
			private readonly bool isRoot;

			public RequestConnectionNode(ConnectionEngine engine, Connection connection, bool isRoot = false)
			{
				this.isRoot = isRoot;
				Engine = engine;
				Connection = connection;
			}

			[Export("children")]
			public RequestConnectionNode[] Children => children.ToArray();

			public Connection Connection { get; private set; }

			[Export("count")]
			public int Count => children.Count;

			public ConnectionEngine Engine { get; private set; }

			[Export("leaf")]
			public bool Leaf => children.Count == 0;

			[Export("image")]
			private NSImage Image => (NSImage)Connection.GetSmallImage(Engine);

			[Export("name")]
			private string Name => isRoot ? UIResources.lblRoot : Connection.GetNameLabel(Engine);

			public void AddChildren(RequestConnectionNode connections)
			{
				children.Add(connections);
			}
		}

		/// <summary>
		/// Pop-up model for one recipient. Its display name gains the no-vault-access suffix when
		/// access is missing, and that suffix is what DisableNoVaultAccess and the selectedUser
		/// setter look for.
		/// </summary>
		private class UserEntityPopUpModel : NSObject
		{
			private bool hasVaultAccess;

			private UserEntity user;

			public UserEntityPopUpModel(UserEntity entity, bool hasVaultAccess)
			{
				user = entity;
				HasVaultAccess = hasVaultAccess;
			}

			public Guid Id => user.ID;

			public UserEntity User => user;

			[Export("hasVaultAccess")]
			public bool HasVaultAccess
			{
				get => hasVaultAccess;

				// Also signals a change to "name", because the displayed title depends on this
				// flag.
				set
				{
					WillChangeValue("hasVaultAccess");
					hasVaultAccess = value;
					DidChangeValue("hasVaultAccess");
					WillChangeValue("name");
					DidChangeValue("name");
				}
			}

			[Export("name")]
			public string Name
			{
				get
				{
					// A null Display becomes an empty string, so a user without access shows only
					// the bracketed label.
					string display = user.Display ?? string.Empty;
					return HasVaultAccess ? display : display + " (" + UIResources.lblNoVaultAccess + ")";
				}
			}
		}
	}
}
