/*
 * Shows an access request to the person answering it and records their decision on that request
 * object. The constructor binds the designer widgets, builds the date pickers and the permission
 * details popover, and then runs three steps in order: load the action and permission choices,
 * fill in the request details, and set the control states. Hub data sources offer hub entry roles
 * as actions. Other sources offer actions plus a list of default and custom permission sets.
 * Pressing send copies the chosen action, duration or time frame, message and approver identity
 * onto Request.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Daldevel.Utils;
using DataSourceType = Daldevel.RemoteDesktopManager.DataSourceType;

namespace Client.Windows.TemporaryAccess
{
	public class TemporaryAccessResponseWindow : BaseModalDialog
	{
		private const int REQUEST_EXPIRATION_VALUE = 1;

		[UI] private readonly Button butSendResponse;
		[UI] private readonly TreeView tvEntries;
		[UI] private readonly TreeStore storeEntries;
		[UI] private readonly Entry txtRequestedBy;
		[UI] private readonly Entry txtStartTime;
		[UI] private readonly Entry txtEndTime;
		[UI] private readonly Entry txtAccessDuration;
		[UI] private readonly Entry txtPermission;
		[UI] private readonly Entry txtAction;
		[UI] private readonly Entry txtRequestedOn;
		[UI] private readonly TextView txtMessageRequest;
		[UI] private readonly SizeGroup sgRequestDuration;
		[UI] private readonly SizeGroup sgRequestTimeFrame;
		[UI] private readonly SizeGroup sgRequestPermissions;
		[UI] private readonly SizeGroup sgResponsePermissions;
		[UI] private readonly SizeGroup sgAction;
		[UI] private readonly SizeGroup sgRequestedOn;
		[UI] private readonly ComboBox cbDurationResponse;
		[UI] private readonly ComboBox cbAction;
		[UI] private readonly ComboBox cbPermissionSets;
		[UI] private readonly ListStore storeActions;
		[UI] private readonly ListStore storePermissionSets;
		[UI] private readonly TextView txtMessageResponse;
		[UI] private readonly SizeGroup sgResponseDuration;
		[UI] private readonly SizeGroup sgResponseTimeFrame;
		[UI] private readonly Image imgPermissionDetails;
		private readonly DateTimeSelector dtsStartTimeResponse;
		private readonly DateTimeSelector dtsEndTimeResponse;
		private readonly Connection connection;
		private readonly Popover popoverPermissionDetails;
		private readonly PermissionSetDetailsView permissionSetDetailsView;
		private bool isFixedDuration;

		/// <summary>
		/// Creates a fresh builder and passes it to the private constructor, which loads the dialog
		/// from it.
		/// </summary>
		public TemporaryAccessResponseWindow(AccessRequestEntity request, AccessRequestStatus status, ConnectionEngine engine) 
			: this(request, status, engine, BuilderHelper.CreateBuilder())
		{
		}

		private TemporaryAccessResponseWindow(AccessRequestEntity request, AccessRequestStatus status, ConnectionEngine engine, Builder builder) 
			: base(engine, builder.GetRawOwnedObject("TemporaryAccessResponseWindow"))
		{
			// Autoconnect fills the [UI] fields, so it must run before any of them is read below.
			builder.Autoconnect(this);
			this.Translate();
			this.Engine = engine;

			// Both pickers have to exist before LoadRequestInfo, because it writes the requested
			// dates into them.
			this.dtsStartTimeResponse = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartTime"))
			{
				ClearSupported = true,
				SelectTime = true
			};
			this.dtsEndTimeResponse = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndTime"))
			{
				ClearSupported = true,
				SelectTime = true,
			};
			this.dtsStartTimeResponse.OnDateSelected += OnStartTimeChange;

			this.Request = request;
			this.Status = status;

			this.permissionSetDetailsView = new PermissionSetDetailsView(null) { Visible = true };
			// The popover hangs off the details icon and starts hidden. The tooltip handler below
			// reuses one details view and reloads it each time.
			this.popoverPermissionDetails = new Popover(imgPermissionDetails) { Visible = false };
			this.popoverPermissionDetails.Add(this.permissionSetDetailsView);

			// Hovering the icon opens the details of the selected permission set. It does nothing
			// if the popover is already open, or if the selected row carries no set, as with the
			// section header rows.
			this.imgPermissionDetails.QueryTooltip += (sender, args) =>
			{
				if (this.popoverPermissionDetails.Visible)
				{
					return;
				}

				PermissionSet selectedPermissions = WidgetUtils.GetSelectedValue<PermissionSet>(this.cbPermissionSets);
				if (selectedPermissions == null)
				{
					return;
				}

				this.permissionSetDetailsView.LoadOptions(selectedPermissions);
				this.popoverPermissionDetails.Popup();
			};
			
			this.LoadPermissions();
			this.LoadRequestInfo();
			this.SetControlStates();
		}

		public AccessRequestEntity Request { get; }
		private AccessRequestStatus Status { get; }

		/// <summary>
		/// Gives a set only while the action combo holds AccessRequestAction.PermissionSet;
		/// otherwise it is null, so the saved permission set ID and name become null.
		/// </summary>
		private PermissionSet PermissionSet =>
			WidgetUtils.GetSelectedValue<AccessRequestAction>(this.cbAction) == AccessRequestAction.PermissionSet
				? WidgetUtils.GetSelectedValue<PermissionSet>(this.cbPermissionSets)
				: null;

		private void LoadPermissions()
		{
			if (this.Engine.DataSource.DataSourceType == DataSourceType.Hub)
			{
				List<HubEntryRole> roles = this.Engine.DataSource.Security.GetHubEntryRoles();
				// Expects at least one role; the last role in the returned list is left out of the
				// choices.
				roles.RemoveAt(roles.Count - 1);
				roles.ForEach(r =>
				{
					// Column 0 holds the display name and column 1 the role object, which later
					// selection lookups read.
					storeActions.AppendValues(r.Name, r);
				});
				if (storeActions.GetIterFirst(out var iter))
				{
					cbAction.SetActiveIter(iter);
					txtPermission.Text = (storeActions.GetValue(iter, 1) as HubEntryRole)?.Name ?? string.Empty;
				}
			}
			else
			{
				// The predicate preselects the entry equal to the action the requester asked for.
				WidgetUtils.PopulateLocalized(this.cbAction, obj => obj == Request.RequestedAction, AccessRequestAction.Action, AccessRequestAction.Script);
				txtPermission.Text = Request.RequestedPermissionDisplayName;
				storePermissionSets.Clear();
				// Header rows carry a null object and false in the flag column, while real sets
				// carry the set and true. Lookups on a header row therefore give null.
				storePermissionSets.AppendValues($"---{UIResources.lblDefault}---", null, false);
				PermissionSetManager.GenerateDefaultPermissionSets().ForEach(s =>
				{
					storePermissionSets.AppendValues(s.Name, s, true);
				});

				// The "Custom" header and its sets are added only when the data source settings
				// hold at least one custom set.
				PermissionSet[] customSets = Engine.DataSourceSettings.PermissionSets;
				if (!ArrayUtils.IsNullOrEmpty(customSets))
				{
					storePermissionSets.AppendValues($"---{UIResources.lblCustom}---", null, false);
					customSets.ForEach(s =>
					{
						storePermissionSets.AppendValues(s.Name, s, true);
					});
				}

				if (Request.RequestedAction == AccessRequestAction.PermissionSet)
				{
					// Walks every row and selects the first set whose ID matches the requested ID,
					// ignoring case. Returning true stops the walk; header rows fail the type test
					// and are skipped.
					this.storePermissionSets.Foreach((model, a, iter) =>
					{
						if (!(model.GetValue(iter, 1) is PermissionSet s)
						    || !s.ID.Equals(Request.RequestedPermissionSetID, StringComparison.OrdinalIgnoreCase))
						{
							return false;
						}

						this.cbPermissionSets.SetActiveIter(iter);
						return true;
					});
				}
			}
		}

		private void LoadRequestInfo()
		{
			this.butSendResponse.Label = Status == AccessRequestStatus.Approved ? 
				UIResources.lblApprove : UIResources.lblDeny;

			// A nonzero RequestedDuration, in minutes, means a fixed length; zero means a
			// start/end time frame. For example, 60 becomes TimeSpan.FromMinutes(60), which is
			// mapped to its duration enum value for display and for preselecting the response
			// combo.
			this.isFixedDuration = Request.RequestedDuration != 0;
			this.txtAction.Text = LocalizationManager.GetEnumText(Request.RequestedAction);
			this.txtMessageRequest.Buffer.Text = Request.RequestMessage;
			this.txtRequestedBy.Text = Request.RequestedLoggedUserName;
			this.txtRequestedOn.Text = FormatManager.FormatDateTime(Request.LocalCreationDate);
			// The default duration is selected first; in fixed mode the line below replaces it
			// with the requested length.
			WidgetUtils.PopulateLocalized(this.cbDurationResponse, 
				value => value == default(TemporaryAccessDurationLength));

			if (this.isFixedDuration)
			{
				this.txtAccessDuration.Text = LocalizationManager.GetEnumText(
					TemporaryAccessManager.GetEnumValueTimeSpan(TimeSpan.FromMinutes(Request.RequestedDuration)));
				WidgetUtils.SetValue(this.cbDurationResponse, 
					value => value == TemporaryAccessManager.GetEnumValueTimeSpan(TimeSpan.FromMinutes(Request.RequestedDuration)));
			}
			else
			{
				// Each requested date is copied only when present, so a missing one leaves its
				// text box and picker as they are.
				if (Request.LocalRequestedDate.HasValue)
				{
					this.txtStartTime.Text = FormatManager.FormatDateTime(Request.LocalRequestedDate);
					this.dtsStartTimeResponse.Date = Request.LocalRequestedDate.Value;
				}

				if (Request.LocalRequestedExpirationDate.HasValue)
				{
					this.txtEndTime.Text = FormatManager.FormatDateTime(Request.LocalRequestedExpirationDate);
					this.dtsEndTimeResponse.Date = Request.LocalRequestedExpirationDate.Value;
				}
			}

			// Uses the connection's own icon when the engine still knows the connection, and
			// otherwise a default icon chosen by connection type and subtype.
			var entryConnection = Engine.FindConnection(Request.ConnectionID);
			Gdk.Pixbuf img;

			if (entryConnection != null)
			{
				img = entryConnection.GetSmallImage();
			}
			else
			{
				img = ImageResources.GetSvgSmallImage(
					ImageManager.GetDefaultSvgName(Request.ConnectionType, Request.ConnectionSubType),
					ImageManager.GetImagePaletteType(Request.ConnectionType));
			}

			// The request is the root row. Requests whose ParentID matches its ID exactly
			// (ordinal, case-sensitive) are added beneath it with the same columns: name, image,
			// entity.
			var root = storeEntries.AppendValues(Request.ConnectionName, img, Request);
			TemporaryAccessManager
				.GetAccessRequests()
				.Where(r => string.Equals(r.ParentID, Request.ID))
				.ForEach(r =>
				{
					var connection = Engine.FindConnection(r.ConnectionID);
					Gdk.Pixbuf image;

					if (connection != null)
					{
						image = connection.GetSmallImage();
					}
					else
					{
						image = ImageResources.GetSvgSmallImage(
							ImageManager.GetDefaultSvgName(r.ConnectionType, r.ConnectionSubType),
							ImageManager.GetImagePaletteType(r.ConnectionType));
					}

					storeEntries.AppendValues(root, r.ConnectionName, image, r);
				});

			tvEntries.ExpandAll();
		}

		private void SaveRequestParameters()
		{
			// Nothing is written unless a duration row is active, and this holds in time-frame
			// mode as well.
			if (!this.cbDurationResponse.GetActiveIter(out var iter)) 
				return;
			var dbSource = Engine.DataSource;
			Request.Status = Status;
			Request.AuthorizationMessage = txtMessageResponse.Buffer.Text;
			Request.AuthorizedUserID = dbSource.Context.UserInfoID;
			Request.AuthorizedUserName = SecurityManager.CurrentWindowsUserName;
			Request.AuthorizedLoggedUserName = dbSource.Context.User.CurrentLoggedUserName;

			if (isFixedDuration)
			{
				// Fixed mode starts access now, in UTC. The end is now plus the length in column 1
				// of the selected duration row, so a row mapping to one hour expires an hour from
				// now.
				Request.AuthorizationDate = DateTime.UtcNow;
				Request.AuthorizationExpirationDate = DateTime.UtcNow + TemporaryAccessManager.GetTimeSpanFromEnumValue((TemporaryAccessDurationLength)cbDurationResponse.Model.GetValue(iter, 1));
			}
			else
			{
				// Picker values are local times converted to UTC. A cleared picker gives
				// DateTime.MinValue.
				Request.AuthorizationDate = this.dtsStartTimeResponse.Date?.ToUniversalTime() ?? DateTime.MinValue;
				Request.AuthorizationExpirationDate = this.dtsEndTimeResponse.Date?.ToUniversalTime() ?? DateTime.MinValue;
			}
			
			// Hub sources store a permission converted from the selected role. Other sources store
			// the action and the permission set ID and name.
			if (this.Engine.DataSource.IsHub)
			{
				this.Request.HubEntryPermission = DaldevelHubDataSourceManager.ConvertHubEntryRoleToHubEntryPermission(WidgetUtils.GetSelectedValue<HubEntryRole>(this.cbAction));
			}
			else
			{
				this.Request.AuthorizedAction = WidgetUtils.GetSelectedValue<AccessRequestAction>(this.cbAction);
				this.Request.AuthorizedPermissionSetID = this.PermissionSet?.ID;
				this.Request.AuthorizedPermissionSetName = this.PermissionSet?.DisplayName;
			}
		}

		/// <summary>
		/// Signal handler wired by Autoconnect that forwards to the parameterless SetControlStates.
		/// </summary>
		private void SetControlStates(object sender, EventArgs e)
		{
			SetControlStates();
		}

		private void OnStartTimeChange(object sender, EventArgs args)
		{
			// Keeps the start from being later than the end. If either date is null the lifted
			// comparison is false, and the start stays unchanged.
			if (this.dtsStartTimeResponse.Date > this.dtsEndTimeResponse.Date)
			{
				this.dtsStartTimeResponse.Date = dtsEndTimeResponse.Date;
			}
		}

		private void OnChkChangeAccessDurationToggle(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnChangeTimeFrameToggle(object sender, EventArgs args)
		{
			SetControlStates();
		}

		/// <summary>
		/// Writes the dialog's choices onto Request, where the caller can read them through the
		/// public property.
		/// </summary>
		private void OnSendResponse(object sender, EventArgs args)
		{
			SaveRequestParameters();
		}
	}
}
