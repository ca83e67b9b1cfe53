/*
 * Shows a PAM checkout request in a modal dialog where the user either approves or denies it, or
 * checks it in, and can also hand the request to a reviewer. The constructor binds the widgets
 * from the builder and wires the buttons so that each one answers only in its own mode. It then
 * groups widgets so they show, hide or enable together, and LoadSettings fills them from the
 * checkout. After the dialog returns, the caller reads the response together with DurationMode,
 * Duration, the start and end times, ApproverMessage and JitElevationSettings. Assigning a
 * reviewer saves the assignment at once and closes the dialog with Cancel.
 */
using System;
using System.Linq;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Views;
using Client.Views.Controls;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.PAM
{
	public class PromptPAMCheckOutApprovalWindow : BaseModalDialog
	{
		#pragma warning disable CS0649
		[Builder.Object] private readonly Label lblDuration;
		[Builder.Object] private readonly Label lblElevatedAsGroups;
		[Builder.Object] private readonly Label lblElevatedAs;
		[Builder.Object] private readonly Label lblEndTime;
		[Builder.Object] private readonly Label lblHours;
		[Builder.Object] private readonly Label lblMinutes;
		[Builder.Object] private readonly Label lblStartTime;
		[Builder.Object] private readonly Label lblTicketNumber;
		[Builder.Object] private readonly Label lblTitle;
		[Builder.Object] private readonly Grid boxName;
		[Builder.Object] private readonly Entry txtCheckoutOwner;
		[Builder.Object] private readonly Entry txtRequestedApprover;
		[Builder.Object] private readonly TextView txtCheckoutReason;
		[Builder.Object] private readonly Entry txtTicketNumber;
		[Builder.Object] private readonly Grid boxDetails;
		[Builder.Object] private readonly SpinButton sbHours;
		[Builder.Object] private readonly SpinButton sbMinutes;
		[Builder.Object] private readonly TextView txtApproverMessage;
		[Builder.Object] private readonly Button butApprove;
		[Builder.Object] private readonly Button butCheckIn;
		[Builder.Object] private readonly Button butDeny;
		[Builder.Object] private readonly MenuButton mnuElevatedAs;
		[Builder.Object] private readonly MenuButton mnuAssignement;
		[Builder.Object] private readonly ModelButton mnuAssignReview;
		[Builder.Object] private readonly ModelButton mnuStartReview;
		[Builder.Object] private readonly ComboBox cbDuration;
		[Builder.Object] private readonly CheckButton chkSetCustomTimeFrame;
		#pragma warning restore CS0649

		private readonly ElevatedAsPopover elevatedAsPopover;
		private readonly PamCheckout pamCheckout;
		private readonly WidgetGroup elevatedAsGroup;
		private readonly WidgetGroup hoursMinutesGroup;
		private readonly WidgetGroup isCheckInGroup;
		private readonly WidgetGroup isPamActionsSupportedGroup;
		private readonly WidgetGroup ticketNumberGroup;
		private readonly PamSubDataSource pamDataSource;
		private readonly DateTimeSelector dtsEndTime;
		private readonly DateTimeSelector dtsStartTime;
		private readonly bool isCheckIn;
		/// <summary>
		/// Fetched once per credential in the constructor, then used both for the reviewer picker
		/// and to resolve the current reviewer's display name.
		/// </summary>
		private PamUserSummary[] reviewers;

		public PromptPAMCheckOutApprovalWindow(PamCheckout pamCheckout, bool isCheckIn)
			: this(pamCheckout, isCheckIn, BuilderHelper.CreateBuilder())
		{
		}

		private PromptPAMCheckOutApprovalWindow(PamCheckout pamCheckout, bool isCheckIn, Builder builder)
			: base(builder.GetRawOwnedObject(nameof(PromptPAMCheckOutApprovalWindow)))
		{
			// Fills every [Builder.Object] field, so it must run before any widget field is
			// touched below.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.pamCheckout = pamCheckout;
			this.pamDataSource = ConnectionManager.DataSource.Pam;
			this.elevatedAsPopover = new ElevatedAsPopover();
			
			mnuElevatedAs.Popover = elevatedAsPopover;
			this.reviewers = pamDataSource.GetPamCheckoutReviewers(this.pamCheckout.CredentialID);
			this.isCheckIn = isCheckIn;
			butApprove.Clicked += (_, _) => 
			{ 
				// Each button handler checks the mode, so Approve and Deny do nothing during
				// check-in and Check In does nothing otherwise; the response type is what the
				// caller acts on.
				if (this.isCheckIn)
					return;
				
				Respond(ResponseType.Ok);
				Hide();
			};
			
			butDeny.Clicked += (_, _) =>
			{
				if (this.isCheckIn)
					return;
				
				Respond(ResponseType.No);
				Hide();
			};
			
			butCheckIn.Clicked += (_, _) =>
			{ 
				if (!this.isCheckIn)
					return;
				
				Respond(ResponseType.Ok);
				Hide();
			};

			butCheckIn.Visible = this.isCheckIn;
			
			// In check-in mode the approve, assign and deny controls are destroyed rather than
			// hidden, which leaves Check In as the only action.
			if (this.isCheckIn)
			{
				var operationWidgets = new WidgetGroup(butApprove, mnuAssignement, butDeny);
				operationWidgets.DestroyWidgets();
			}

			// Wraps the builder-owned widget with date and time editing at minute precision,
			// because seconds are turned off.
			this.dtsStartTime = new DateTimeSelector(builder.GetRawOwnedObject(nameof(dtsStartTime)))
			{
				SelectTime = true,
				SelectSecond = false,
				SelectDate = true
			};

			this.dtsEndTime = new DateTimeSelector(builder.GetRawOwnedObject(nameof(dtsEndTime)))
			{
				SelectTime = true,
				SelectSecond = false,
				SelectDate = true
			};
			
			// Visible only when an AD or Azure request carries at least one group. Otherwise
			// LoadSettings destroys the group.
			this.elevatedAsGroup = new WidgetGroup(lblElevatedAsGroups, mnuElevatedAs)
			{
				Condition = () => pamCheckout?.JitElevationSettings switch
				{
					PamAdCheckoutJitElevationSettings ad => ad.GroupsRequested?.Length > 0,
					PamAzureCheckoutJitElevationSettings azure => azure.GroupsRequested?.Length > 0,
					_ => false
				},
				ChangeVisibilityOnToggle = true,
				ChangeSensitivityOnToggle = false,
				Visible = false
			};

			// LoadSettings makes this group insensitive during check-in, so the duration and
			// elevation values stay visible but read-only.
			this.isCheckInGroup = new WidgetGroup(sbHours, sbMinutes, lblElevatedAsGroups, mnuElevatedAs, chkSetCustomTimeFrame, dtsStartTime, dtsEndTime, cbDuration);
			// Starts hidden and disabled; LoadSettings turns it on only for BRAROVAN data sources.
			this.isPamActionsSupportedGroup = new WidgetGroup(cbDuration, chkSetCustomTimeFrame, dtsStartTime, dtsEndTime, lblStartTime, lblEndTime, lblDuration)
			{
				Visible = false,
				Sensitive = false
			};
			
			// Hours and minutes appear only when the combo holds the "Custom" StringTag entry,
			// which LoadSettings appends for BRAROVAN data sources.
			this.hoursMinutesGroup = new WidgetGroup(sbHours, sbMinutes, lblHours, lblMinutes)
			{
				Condition = () => cbDuration.GetSelectedValue<object>() is StringTag,
				MainToggleWidget = cbDuration,
				ChangeVisibilityOnToggle = true,
				Visible = false,
			};

			// This group is driven by the custom time frame checkbox with InverseValue set, so the
			// combo and spin buttons follow the opposite of the checkbox state.
			new WidgetGroup(cbDuration, sbHours, sbMinutes)
			{
				InverseValue = true,
				MainToggleWidget = chkSetCustomTimeFrame,
			};
			
			this.ticketNumberGroup = new WidgetGroup(lblTicketNumber, txtTicketNumber);

			// Runs only after every group exists, because it sets their visibility and may destroy
			// the elevated-as widgets.
			LoadSettings();

			mnuAssignement.Visible = ConnectionManager.DataSource.SupportPamCheckoutReviewers;
			// Start Review is offered only while nobody is reviewing the checkout yet.
			mnuStartReview.Visible = !pamCheckout.ReviewerID.HasValue;
			lblElevatedAs.Visible = this.elevatedAsGroup.Visible;
		}

		/// <summary>
		/// During check-in the mode stored on the checkout is kept; when approving, the checkbox
		/// chooses between Custom and FromNow.
		/// </summary>
		public PamCheckoutDurationMode DurationMode => isCheckIn ? pamCheckout.DurationMode : chkSetCustomTimeFrame.Active ? PamCheckoutDurationMode.Custom : PamCheckoutDurationMode.FromNow;

		public string ApproverMessage => txtApproverMessage.Buffer.Text;

		/// <summary>
		/// These are null for FromNow; otherwise the local picker value is converted to UTC, so a
		/// local 14:00 is reported as the matching UTC instant.
		/// </summary>
		public DateTime? StartTimeDuration => DurationMode == PamCheckoutDurationMode.FromNow ? null : dtsStartTime.Date.ConvertLocalTimeToUtc();
		public DateTime? EndTimeDuration => DurationMode == PamCheckoutDurationMode.FromNow ? null : dtsEndTime.Date.ConvertLocalTimeToUtc();
		public int Duration
		{
			get
			{
				// The branch is decided by the effective mode, so when approving the checkbox
				// counts. Outside Hub a Custom mode yields 0.
				if (pamDataSource.IsHub || DurationMode == PamCheckoutDurationMode.FromNow)
				{
					var selectedValue = cbDuration.GetSelectedValue<object>();
					// Fixed entries map to minutes, for example H3 gives 180; any other enum value
					// falls back to the spin buttons.
					if (selectedValue is TemporaryAccessDurationLength enumValue)
					{
						return enumValue switch
						{
							TemporaryAccessDurationLength.Minute30 => 30,
							TemporaryAccessDurationLength.Hour => 60,
							TemporaryAccessDurationLength.H3 => 180,
							TemporaryAccessDurationLength.Day => 1440,
							TemporaryAccessDurationLength.Days3 => 4320,
							TemporaryAccessDurationLength.Week => 10080,
							_ => (sbHours.ValueAsInt * 60) + sbMinutes.ValueAsInt
						};
					}

					// The Custom entry is read from the spin buttons, so 2 hours and 15 minutes
					// gives 135.
					if (selectedValue is StringTag _)
						return (sbHours.ValueAsInt * 60) + sbMinutes.ValueAsInt;
				}

				return 0;
			}
		}

		/// <summary>
		/// Builds a new settings object of the same kind as the request, filled only with the
		/// groups ticked in the popover; it is null when the request had no AD or Azure settings.
		/// </summary>
		public PamCredentialSettingsDto JitElevationSettings => pamCheckout.JitElevationSettings switch
		{
			PamAdCheckoutJitElevationSettings => new PamAdCheckoutJitElevationSettings() { GroupsRequested = elevatedAsPopover?.SelectedAdDomainValues?.ToArray() },
			PamAzureCheckoutJitElevationSettings => new PamAzureCheckoutJitElevationSettings() { GroupsRequested = elevatedAsPopover?.SelectedAzureValues?.ToArray() },
			_ => null
		};

		/// <summary>
		/// Saves the assignment through PAMManager and then closes with Cancel, so the caller does
		/// not take it as an approval or a denial.
		/// </summary>
		private void AssignReviewer(Guid? selectedReviewerID)
		{
			PAMManager.AssignCheckoutReviewer(pamCheckout, pamDataSource, selectedReviewerID);
			
			Respond(ResponseType.Cancel);
		}

		/// <summary>
		/// A duration that matches no fixed entry returns the enum's member count cast to the enum;
		/// LoadSettings compares against that same value to detect a custom duration.
		/// </summary>
		private TemporaryAccessDurationLength GetEnumFromDuration(int duration)
		{
			return duration switch
			{
				30 => TemporaryAccessDurationLength.Minute30,
				60 => TemporaryAccessDurationLength.Hour,
				180 => TemporaryAccessDurationLength.H3,
				1440 => TemporaryAccessDurationLength.Day,
				4320 => TemporaryAccessDurationLength.Days3,
				10080 => TemporaryAccessDurationLength.Week,
				_ => (TemporaryAccessDurationLength)Enum.GetValues(typeof(TemporaryAccessDurationLength)).Length
			};
		}

		private void LoadSettings()
		{
			this.txtCheckoutOwner.Text = this.pamCheckout.UserName;
			this.txtRequestedApprover.Text = this.pamCheckout.ApproverName;
			this.txtCheckoutReason.Buffer.Text = this.pamCheckout.Reason;

			this.ticketNumberGroup.Visible = this.pamDataSource.IsTicketingSupported;
			this.txtTicketNumber.Text = this.pamCheckout.TicketNumber;

			var isPamBRAROVAN = pamDataSource.IsBRAROVAN;
			this.isPamActionsSupportedGroup.Visible = this.isPamActionsSupportedGroup.Sensitive = isPamBRAROVAN;

			// The combo receives every localized enum value, and the one equal to the mapped
			// duration is preselected; the fallback value from GetEnumFromDuration selects none of
			// them.
			var accessDurationLengthEnum = GetEnumFromDuration(this.pamCheckout.Duration);
			WidgetUtils.PopulateLocalized<TemporaryAccessDurationLength>(cbDuration, duration => duration == accessDurationLengthEnum);

			if (isPamBRAROVAN)
			{
				var dtsWidget = new WidgetGroup(dtsEndTime, dtsStartTime)
				{
					MainToggleWidget = chkSetCustomTimeFrame
				};

				// The Custom entry is appended after the enum entries, and Duration and
				// hoursMinutesGroup recognise it by its StringTag type.
				var customDuration = new StringTag(UIResources.lblCustom);
				WidgetUtils.AppendValues(this.cbDuration, UIResources.lblCustom, customDuration);
				if (this.pamCheckout.DurationMode == PamCheckoutDurationMode.FromNow)
				{
					// For example, a duration of 90 minutes matches no fixed entry, so it is shown
					// as Custom with 1 hour and 30 minutes.
					if (accessDurationLengthEnum == (TemporaryAccessDurationLength)Enum.GetValues(typeof(TemporaryAccessDurationLength)).Length)
					{
						// 90 / 60.0 is 1.5, which truncates to 1, and 90 % 60.0 gives 30.
						this.sbHours.Value = (int)(this.pamCheckout.Duration / 60.0);
						this.sbMinutes.Value = (int)(this.pamCheckout.Duration % 60.0);
						this.cbDuration.SetValue(customDuration);
					}

					// Check-in shows the recorded checkout time, while approval starts from now;
					// the end time is the start plus the duration, so 10:00 plus 90 minutes gives
					// 11:30.
					var reservationTime = this.isCheckIn ? this.pamCheckout.CheckoutDateTime.ConvertUtcToLocalTime() : (DateTime?)DateTime.Now;
					this.dtsStartTime.Date = reservationTime ?? DateTime.Now;
					this.dtsEndTime.Date = reservationTime?.AddMinutes(this.pamCheckout.Duration) ?? DateTime.Now;
				}
				else
				{
					// For a Custom request the combo is parked on Minute30 while the checkbox is
					// ticked, and the pickers take the stored start and end times, falling back to
					// now when either is missing.
					this.cbDuration.SetValue(TemporaryAccessDurationLength.Minute30);
					this.chkSetCustomTimeFrame.Active = true;

					this.dtsStartTime.Date = this.pamCheckout.CheckoutDateTime.ConvertUtcToLocalTime() ?? DateTime.Now;
					this.dtsEndTime.Date = this.pamCheckout.RequestEndTime.ConvertUtcToLocalTime() ?? DateTime.Now;
				}
			}
			
			if (isCheckIn)
			{
				// The all-approvers ID is shown as the localized "all approvers" text instead of a
				// name.
				if (this.pamCheckout != null)
					this.txtRequestedApprover.Text = this.pamCheckout.ApproverID.Equals(PAMManager.AllApproversID) ? UIResources.gbAllApprovers : this.pamCheckout.ApproverName;
				
				this.isCheckInGroup.Sensitive = false;
			}

			// When the group's condition fails, the elevated-as widgets and their label are
			// destroyed and the popover setup below is skipped.
			if (!this.elevatedAsGroup.SetControlStates())
			{
				this.elevatedAsGroup.DestroyWidgets();
				this.lblElevatedAs.Destroy();
				return;
			}
			
			// Refreshes the label whenever the popover closes, so it reflects the groups ticked in
			// it.
			this.elevatedAsPopover.Hidden += (_, _) => UpdateElevatedAsLabel();
			var jitSettings = pamCheckout?.JitElevationSettings;

			switch (jitSettings)
			{
				case PamAdCheckoutJitElevationSettings adCheckoutJitElevationSettings when adCheckoutJitElevationSettings.GroupsRequested is { Length: > 0 }:
					this.elevatedAsPopover.LoadPamGroups(adCheckoutJitElevationSettings.GroupsRequested);
					break;
				case PamAzureCheckoutJitElevationSettings azureCheckoutJitElevationSettings when azureCheckoutJitElevationSettings.GroupsRequested is { Length: > 0 }:
					this.elevatedAsPopover.LoadPamGroups(azureCheckoutJitElevationSettings.GroupsRequested);
					break;
			}

			// Every requested group starts ticked, so approving without changes keeps the full
			// request.
			this.elevatedAsPopover.SelectAll();
			UpdateElevatedAsLabel();
		}

		private void OnStartReview(object sender, EventArgs args)
		{
			AssignReviewer(pamDataSource.User?.ID);
		}

		private void OnAssignReview(object sender, EventArgs args)
		{
			// Asks for confirmation before replacing an existing reviewer, and names that reviewer
			// in the question.
			if (pamCheckout.ReviewerID != null)
			{
				if (!UIManager.ShowConfirmationMessage(
					    string.Format(MsgResources.ThisCheckoutRequesIsAlreadyUnderReviewByXAreYouSureYouWantToAssignANewReviewer,
						    GetReviewerUsername()), false, System.Windows.Forms.MessageBoxIcon.Warning))
					return;
			}

			using var win = new SelectPAMReviewerWindow(reviewers);

			var response = (ResponseType)win.Run();
			// A cancelled picker or an empty ID leaves the assignment unchanged.
			if (response != ResponseType.Ok || win.SelectedReviewerID == Guid.Empty)
				return;

			AssignReviewer(win.SelectedReviewerID);
		}

		private string GetReviewerUsername()
		{
			var reviewer = reviewers.FirstOrDefault(reviewer => reviewer.ID.Equals(pamCheckout.ReviewerID));
			// Prefers FullName, falls back to Username, and returns an empty string when the
			// current reviewer is not in the fetched list.
			return reviewer != null ? string.IsNullOrWhiteSpace(reviewer.FullName) ? reviewer.Username : reviewer.FullName : string.Empty;
		}

		private void UpdateElevatedAsLabel()
		{
			var labelContent = this.elevatedAsPopover.SelectedValuesString;
			// A null selection string shows as an empty label.
			this.lblElevatedAsGroups.Text = string.IsNullOrEmpty(labelContent) ? string.Empty : labelContent;
		}
	}
}
