/*
 * Modal dialog that collects the settings for a temporary-access grant: target user, action or hub
 * role, permission set, time window and message. The constructor builds its widgets from a Gtk
 * Builder. It then checks, on hub data sources, that the current user may authorize every linked
 * entry, and throws to cancel if not. Next it fills the action and permission-set lists, the entry
 * tree and the user list, and last sets which controls are enabled. Once the dialog responds Ok,
 * callers read the public properties, which return times in UTC.
 */
using Client.Helpers;
using Client.Utils;
using Client.ViewModels;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using System;
using System.Linq;
using UI = Client.Utils.UI;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.TemporaryAccess
{
	public partial class GrantTemporaryAccessWindow : BaseModalDialog
	{
		#region UI declarations

		[UI] private readonly TreeView tvEntries;
		[UI] private readonly TreeStore storeEntries;
		[UI] private readonly ComboBox cbUsers;
		[UI] private readonly ListStore storeUsers;
		[UI] private readonly ComboBox cbDuration;
		[UI] private readonly ListStore storeAccessDuration;
		[UI] private readonly CheckButton chkSetCustomTimeFrame;
		[UI] private readonly Label lblPermissions;
		[UI] private readonly ComboBox cbAction;
		[UI] private readonly ComboBox cbPermissionSets;
		[UI] private readonly ListStore storeActions;
		[UI] private readonly ListStore storePermissionSets;
		[UI] private readonly TextView txtMessage;
		[UI] private readonly Button butGrantAccess;
		[UI] private readonly SizeGroup sgCustomTime;
		[UI] private readonly Image imgPermissionDetails;

		#endregion UI declarations

		#region Members

		/// <summary>
		/// Date/time pickers built from the "StartTimeSelector" and "EndTimeSelector" builder
		/// objects; their values only matter while the custom time frame is checked.
		/// </summary>
		private readonly DateTimeSelector dtsStart;
		private readonly DateTimeSelector dtsEnd;

		private readonly Connection[] linkedConnections;
		private readonly Connection loadedConnection;
		private readonly ConnectionEngine engine;
		private readonly Popover popoverPermissionDetails;
		private readonly PermissionSetDetailsView permissionSetDetailsView;
		#endregion Members

		#region Properties

		public AccessRequestAction Action => cbAction.GetSelectedValue<AccessRequestAction>();

		public TemporaryAccessDurationLength Duration => cbDuration.GetSelectedValue<TemporaryAccessDurationLength>();

		/// <summary>
		/// Worked out again on each read, so two reads give different values. For example, at 10:00
		/// UTC with a preset that GetTimeSpanFromEnumValue maps to one hour, it returns 11:00 UTC.
		/// </summary>
		public DateTime EndTime =>
			//when the custom timeframe is enabled, we choose the custom endtime selector
			chkSetCustomTimeFrame.Active ? dtsEnd.DateValue.ToUniversalTime() :
			//otherwise, we choose the timespan
			 DateTime.UtcNow.Add(TemporaryAccessManager.GetTimeSpanFromEnumValue(Duration));

		/// <summary>
		/// Reads the role stored in column 1 of the action combo; on non-hub data sources it is
		/// always null.
		/// </summary>
		public HubEntryPermission HubEntryPermission =>

			DataSourceManager.IsHub
				? DaldevelHubDataSourceManager.ConvertHubEntryRoleToHubEntryPermission(
					cbAction.GetSelectedValue<HubEntryRole>(1))
				: null;

		public string Message => txtMessage.Buffer.Text;

		/// <summary>
		/// Null unless the action in column 1 is Use, matching the rule that permission sets only
		/// apply to Use.
		/// </summary>
		public PermissionSet PermissionSet =>
			cbAction.GetSelectedValue<AccessRequestAction>(1) == AccessRequestAction.Use
				? cbPermissionSets.GetSelectedValue<PermissionSet>()
				: null;

		/// <summary>
		/// Without a custom frame the start is the time of the read, not the time the dialog
		/// opened.
		/// </summary>
		public DateTime StartTime =>
			//when the custom timeframe is not enabled, we just set it to now
			chkSetCustomTimeFrame.Active ? dtsStart.DateValue.ToUniversalTime() : DateTime.UtcNow;

		public UserEntity User => cbUsers.GetSelectedValue<UserEntity>();

		#endregion Properties

		#region Constructors

		public GrantTemporaryAccessWindow(Connection connection, Connection[] linkedConnections, ConnectionEngine engine)
			: this(connection, linkedConnections, engine, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// The public constructor passes in a fresh builder, so each dialog owns its own widget
		/// tree.
		/// </summary>
		private GrantTemporaryAccessWindow(Connection connection, Connection[] linkedConnections, ConnectionEngine engine, Builder builder) : base(
			builder.GetRawOwnedObject("GrantTemporaryAccessWindow"))
		{
			// Must run before anything below, since the later steps use the [UI] fields it binds.
			builder.Autoconnect(this);

			BuilderHelper.Translate(this);

			this.engine = engine;

			dtsStart = new DateTimeSelector(builder.GetRawOwnedObject("StartTimeSelector"));
			dtsEnd = new DateTimeSelector(builder.GetRawOwnedObject("EndTimeSelector"));

			dtsStart.SelectTime = true;
			dtsEnd.SelectTime = true;

			// Only the start picker is watched; this keeps the end from falling behind a newly
			// chosen start.
			dtsStart.OnDateSelected += OnStartDateSelected;

			loadedConnection = connection;

			this.linkedConnections = linkedConnections;

			// The popover is anchored to the info image and shows the details of the chosen
			// permission set.
			permissionSetDetailsView = new PermissionSetDetailsView(null, true) { Visible = true };
			popoverPermissionDetails = new Popover(imgPermissionDetails) { Visible = false };
			popoverPermissionDetails.Add(permissionSetDetailsView);

			// Hovering the image opens the details. It does nothing if the popover is already open
			// or if the selected row has a null set, as the heading rows do.
			imgPermissionDetails.QueryTooltip += (sender, args) =>
			{
				if (popoverPermissionDetails.Visible)
				{
					return;
				}

				var selectedValue = cbPermissionSets.GetSelectedValue<PermissionSet>();
				if (selectedValue == null)
				{
					return;
				}

				permissionSetDetailsView.LoadOptions(selectedValue);
				popoverPermissionDetails.Popup();
			};

			// Can throw UserCancelConnectionException out of the constructor, so the dialog is
			// never filled or shown.
			ValidateGrant();

			LoadPermissions();

			LoadInControls();

			// Runs last because it reads the action combo, which LoadPermissions fills.
			SetControlStates();
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// Signature suited to event handlers; it just reapplies the visibility and sensitivity
		/// rules.
		/// </summary>
		private void SetControlStates(object sender, EventArgs args)
		{
			SetControlStates();
		}

		/// <summary>
		/// The preset duration is chosen unless the custom time frame is checked; then the start and
		/// end times show instead. The permission sets apply to the Use action only.
		/// </summary>
		private void SetControlStates()
		{
			sgCustomTime.Widgets.ForEach(widget => widget.Visible = chkSetCustomTimeFrame.Active);
			cbDuration.Sensitive = !chkSetCustomTimeFrame.Active;
			cbPermissionSets.Sensitive = cbAction.GetSelectedValue<AccessRequestAction>(1) == AccessRequestAction.Use;
		}

		#endregion Events

		#region Methods

		/// <summary>
		/// Only hub data sources are checked. Linked connections whose TemporaryAccessAuthorizerIDs
		/// lack the current user's ID string are gathered one name per line. For example, with
		/// linked entries A and B where only B lacks it, the text is "B" plus a newline, an error
		/// is shown and the grant is cancelled.
		/// </summary>
		private void ValidateGrant()
		{
			if (!DataSourceManager.IsHub)
			{
				return;
			}

			var invalidLinkedConnections = linkedConnections
				.Where(linkedConnection =>
					!linkedConnection.Security.TemporaryAccessAuthorizerIDs.Contains(
						engine.Context.User.UserID.ToString())).Aggregate(string.Empty,
					(current, linkedConnection) =>
						current + linkedConnection.Name + Environment.NewLine);

			if (!string.IsNullOrEmpty(invalidLinkedConnections))
			{
				UIManager.ShowErrorMessage(
					string.Format(MsgResources.YouDoNotHaveSufficientPermissionsToGrantAccessForDueToRestrictedLinkedEntries,
						loadedConnection.Name), invalidLinkedConnections, null);
				throw new UserCancelConnectionException();
			}

		}

		private void LoadInControls()
		{
			cbDuration.PopulateLocalized<TemporaryAccessDurationLength>(value => value == default);

			// The custom window defaults to the next 30 minutes in local time; StartTime and
			// EndTime convert it to UTC.
			dtsStart.Date = DateTime.Now;
			dtsEnd.Date = DateTime.Now.AddMinutes(30);

			storeEntries.Clear();

			if (loadedConnection != null)
			{
				var parentIcon = loadedConnection.GetSmallImage().ToPixbuf();

				// Tree columns are name, icon and the connection object; linked connections become
				// children of the loaded connection.
				var parentIter = storeEntries.AppendValues(
					loadedConnection.Name,
					parentIcon,
					loadedConnection
				);

				if (!linkedConnections.IsNullOrEmpty())
				{

					foreach (var c in linkedConnections)
					{
						var childIcon = c.GetSmallImage().ToPixbuf();

						storeEntries.AppendValues(
							parentIter,
							c.Name,
							childIcon,
							c
						);
					}
				}

				tvEntries.ExpandAll();
			}

			// If engine is null, users is null and the user list stays empty.
			var users = engine?.DataSource.Security.GetUsers();

			storeUsers.Clear();

			if (users == null)
			{
				return;
			}

			foreach (var user in users)
			{
				// The current user is left out, so nobody can grant access to themselves.
				if (user.ID != engine.Context.User.UserID)
				{
					storeUsers.AppendValues(user.Display, user);
				}
			}
		}

		/// <summary>
		/// On a hub the action combo holds hub roles and the permission-set store is not filled.
		/// Otherwise it holds AccessRequestAction values followed by the default and custom
		/// permission sets.
		/// </summary>
		private void LoadPermissions()
		{
			if (Engine.DataSource.DataSourceType == DataSourceType.DaldevelHub)
			{
				var availableAccessActions = Engine!.DataSource.Security!.GetHubEntryRoles();
				// The last role in the returned list is dropped before the roles are listed.
				availableAccessActions.RemoveAt(availableAccessActions.Count - 1);

				availableAccessActions.ForEach(r => { storeActions.AppendValues(r.Name, r); });

				if (storeActions.GetIterFirst(out var iter))
				{
					cbAction.SetActiveIter(iter);
				}
				else
				{
					cbAction.Active = -1;
				}

				return;
			}

			cbAction.PopulateLocalized<AccessRequestAction>(obj => obj == AccessRequestAction.Edit,
				new[] { AccessRequestAction.None, AccessRequestAction.View });

			storePermissionSets.Clear();

			// Heading rows carry a null set and false in the third column, while real sets carry
			// true.
			storePermissionSets.AppendValues("---" + UIResources.lblDefault + "---", null, false);

			var defaultPermissionSets = PermissionSetManager.GenerateDefaultPermissionSets();

			defaultPermissionSets.ForEach(s => { storePermissionSets.AppendValues(s.Name, s, true); });

			var permissionSets = Engine.DataSourceSettings.PermissionSets;

			if (!permissionSets.IsNullOrEmpty())
			{
				// The custom heading is only added when the data source has its own sets.
				storePermissionSets.AppendValues("---" + UIResources.lblCustom + "---", null, false);

				permissionSets.ForEach(s => { storePermissionSets.AppendValues(s.Name, s, true); });
			}
		}

		/// <summary>
		/// Only the custom time frame is checked; preset durations always pass. Equal start and end
		/// are accepted, since only start &gt; end fails.
		/// </summary>
		private bool ValidateParameters()
		{
			if (chkSetCustomTimeFrame.Active)
			{
				if (dtsStart.Date == DateTime.MinValue)
				{
					UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeIsRequired, dtsStart);
					return false;
				}

				if (dtsEnd.Date == DateTime.MinValue)
				{
					UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeIsRequired, dtsEnd);
					return false;
				}

				var start = dtsStart.Date;
				var end = dtsEnd.Date;

				if (start > end)
				{
					UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeMustBeLowerThanTheEndTime, dtsStart);
					return false;
				}
			}


			return true;
		}

		#endregion Methods

		#region Events

		private void OnGrantAccess(object sender, EventArgs args)
		{
			if (!ValidateParameters())
			{
				return;
			}

			// Hide keeps the widgets alive, so the caller can still read the properties after the
			// Ok response.
			Respond(ResponseType.Ok);
			Hide();
		}

		private void OnStartDateSelected(object sender, EventArgs args)
		{
			// For example, if the end is 14:30 and the start is moved to 15:00, the end becomes
			// 15:00.
			var end = dtsEnd.Date;
			var start = dtsStart.Date;
			if (end < start)
			{
				dtsEnd.Date = dtsStart.Date;
			}
		}

		/// <summary>
		/// Applies, to a single widget, the same visibility rule SetControlStates uses for the size
		/// group.
		/// </summary>
		private void ShowCustomTimeControls(Widget w)
		{
			w.Visible = chkSetCustomTimeFrame.Active;
		}

		#endregion Events
	}
}
