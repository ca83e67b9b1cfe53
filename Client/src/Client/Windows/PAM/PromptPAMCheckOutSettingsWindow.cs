/*
 * Builds and drives a modal GTK dialog that collects the settings for checking out a privileged
 * credential. The constructor loads widgets from a builder, copies the approval, reason and ticket
 * modes from the PamEntryNextAction, fills the approver or reader combo, and calls InitForm to set
 * duration presets, spin-button limits, date ranges and which sections are visible. Event handlers
 * keep the limits in step as hours, start time or the custom time-frame checkbox change, and call
 * SetOkButtonState to enable OK only when the required fields are filled. OnOk runs
 * IsCheckoutValid, then responds Ok and hides the window. The public properties read the live
 * widgets and convert their values into a duration in minutes, an optional UTC start and end, a
 * reason, a ticket, an approver and elevation groups.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using static Client.Utils.WidgetUtils;
using static Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;

using Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.Windows.PAM
{
    public partial class PromptPAMCheckOutSettingsWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the store column that holds the PAMApprover object; column 0 holds its display
        /// text, as written by FillUserComboBox.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 1;

        /// <summary>
        /// Container that receives the TicketingServiceChooserView created in the constructor;
        /// TicketNumber reads its SelectedTicket.
        /// </summary>
        [UI] private readonly Gtk.Box boxTicketingServiceChooser;

        // Duration
        [UI] private readonly Gtk.SpinButton sbMinutes;

        /// <summary>
        /// Whole hours of a custom duration; Duration adds them as hours * 60 to the minutes spin
        /// button.
        /// </summary>
        [UI] private readonly Gtk.SpinButton sbHours;

        [UI] private readonly Gtk.Label lblTitle;
        [UI] private readonly Gtk.Label lblSendRequestTo;
        [UI] private readonly Gtk.Label lblElevatedAs;
        [UI] private readonly Gtk.Label lblElevatedAsGroups;
        [UI] private readonly Gtk.Label lblTicketNumberService;
        [UI] private readonly Gtk.Label lblComment;
        [UI] private readonly Gtk.Label lblHours;
        [UI] private readonly Gtk.Label lblMinutes;
        [UI] private readonly Gtk.Label lblMaxCheckoutTime;
        [UI] private readonly Gtk.Label lblStartTime;
        [UI] private readonly Gtk.Label lblEndTime;
        [UI] private readonly Gtk.Label lblMaxCheckoutEndTime;
        [UI] private readonly Gtk.ComboBox cbApprovers;
        [UI] private readonly Gtk.ComboBox cbDuration;
        [UI] private readonly Gtk.ListStore storeApprovers;
        [UI] private readonly Gtk.TextView txtReason;
        [UI] private readonly Gtk.Button butOk;
        [UI] private readonly Gtk.MenuButton mnuElevatedAs;
        [UI] private readonly Gtk.CheckButton chkSetCustomTimeFrame;

        /// <summary>
        /// Created in the constructor, it raises OnTicketTextChanged, which re-runs
        /// SetOkButtonState. It loads its services only in OnShown.
        /// </summary>
        private readonly TicketingServiceChooserView ticketingServiceChooserView;

        private readonly CheckoutTicketNumberMode checkoutTicketNumberMode;
        /// <summary>
        /// Copied from checkOutInformation. It decides whether the approver list is filled and
        /// shown, and whether SetOkButtonState requires a selected approver.
        /// </summary>
        private readonly PamCheckoutApprovalMode pamPamCheckoutApprovalMode;
        private readonly CheckoutReasonMode pamPamCheckoutReasonMode;
        private readonly PamSubDataSource pamDataSource;

        /// <summary>
        /// Hidden by default; InitForm makes it visible only when ShowAdJitElevation finds
        /// authorized groups.
        /// </summary>
        private readonly WidgetGroup jitElevationGroup;
        private readonly WidgetGroup reasonGroup;
        private readonly WidgetGroup durationGroup;
        private readonly WidgetGroup ticketServiceGroup;
        /// <summary>
        /// Minutes. It is the lower bound of the minutes spin button while hours are 0, and the
        /// smallest gap between the start time and the end time.
        /// </summary>
        private const int minimumDuration = 10;

        /// <summary>
        /// Server-side checkout policy for this credential. Its default and maximum times, in
        /// minutes, drive every duration limit. A maximum of 0 means no cap.
        /// </summary>
        private readonly PamEntryNextAction checkOutInformation;

        private readonly ElevatedAsPopover elevatedAsPopover;

        private readonly bool isLoading;
        /// <summary>
        /// True when the dialog picks a reader for a grant checkout instead of an approver for a
        /// request; it swaps the list source and the label text.
        /// </summary>
        private readonly bool isForGrantCheckOut;

        /// <summary>
        /// Reads the text view buffer directly, so it returns whatever text is there when called,
        /// including text that is only whitespace.
        /// </summary>
        public string Reason
        {
            get
            {
                return this.txtReason.Buffer.Text;
            }
        }

        private readonly DateTimeSelector dtsEndTime;
        private readonly DateTimeSelector dtsStartTime;

        /// <summary>
        /// Duration in minutes. It returns 0 in time-frame mode unless the data source is a hub;
        /// hub sources always use the preset or spin-button value.
        /// </summary>
        public int Duration
        {
            get
            {
                if (pamDataSource.IsHub || DurationMode == PamCheckoutDurationMode.Duration)
                {
                    var selectedDurationTag = WidgetUtils.GetSelectedValue<object>(this.cbDuration, -1);
                    
                    // A preset row carries a TemporaryAccessDurationLength tag. The custom row
                    // carries a StringTag, so it falls through to the spin buttons. Example: Days3
                    // gives 3 * 24 * 60 = 4320.
                    if (selectedDurationTag is TemporaryAccessDurationLength tempAccess)
                    {
                        return tempAccess switch
                        {
                            TemporaryAccessDurationLength.Minute30 => 30,
                            TemporaryAccessDurationLength.Hour => 60,
                            TemporaryAccessDurationLength.H3 => 3 * 60,
                            TemporaryAccessDurationLength.Day => 24 * 60,
                            TemporaryAccessDurationLength.Days3 => 3 * 24 * 60,
                            TemporaryAccessDurationLength.Week => 7 * 24 * 60,
                            _ => this.sbHours.ValueAsInt * 60 + this.sbMinutes.ValueAsInt,
                        };
                    }
                    else
                    {
                        // Used when nothing is selected (GetSelectedValue with default -1) or the
                        // custom row is chosen. Example: 2 hours and 15 minutes gives 135.
                        return this.sbHours.ValueAsInt * 60 + this.sbMinutes.ValueAsInt;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Passes through whatever ticket the chooser view currently holds; SetOkButtonState checks
        /// it against the ticket mode.
        /// </summary>
        public string TicketNumber
        {
            get
            {
                return this.ticketingServiceChooserView.SelectedTicket;
            }
        }

        /// <summary>
        /// AD groups chosen in the elevation popover; the popover is loaded with groups only when
        /// ShowAdJitElevation succeeds.
        /// </summary>
        public PamAdDomainGroup[] AdGroups
        {
            get
            {
                return elevatedAsPopover.SelectedAdDomainValues;
            }
        }

        public PamAzureAdGroup[] AzureGroups
        {
            get
            {
                return elevatedAsPopover.SelectedAzureValues;
            }
        }

        /// <summary>
        /// Row object stored in column MODEL_COLUMN_VALUE of storeApprovers; its ToString supplies
        /// the visible text in column 0.
        /// </summary>
        private sealed class PAMApprover
        {
            #region Constructors
            public PAMApprover(PamUserSummary pamUserSummary) => this.PamUserAccountApprover = pamUserSummary;
            #endregion

            #region Properties
            public PamUserSummary PamUserAccountApprover { get; set; }

            public Guid ID => this.PamUserAccountApprover.ID;
            #endregion

            /// <summary>
            /// A full name that is empty or only whitespace falls back to the bare username;
            /// otherwise it shows "full name (username)".
            /// </summary>
            public override string ToString()
            {
                if (this.PamUserAccountApprover == null)
                {
                    return string.Empty;
                }

                return string.IsNullOrEmpty(this.PamUserAccountApprover.FullName?.Trim()) ?
                    this.PamUserAccountApprover.Username :
                    $"{this.PamUserAccountApprover.FullName} ({this.PamUserAccountApprover.Username})";
            }
        }

        /// <summary>
        /// Wraps either an AD group or an Azure AD group and records which one it holds in isAzure.
        /// </summary>
        private sealed class PAMAuthorizedGroup
        {
            #region Constructors
            public PAMAuthorizedGroup(PamAdDomainGroup group)
            {
                this.Group = group;
                this.isAzure = false;
            }

            public PAMAuthorizedGroup(PamAzureAdGroup group)
            {
                this.AzureGroup = group;
                this.isAzure = true;
            }
            #endregion

            #region Properties
            public bool isAzure { get; }

            public PamAdDomainGroup Group { get; set; }

            public PamAzureAdGroup AzureGroup { get; set; }

            #endregion

            /// <summary>
            /// Only the AD Group is read, so an instance built from an Azure group renders as an
            /// empty string.
            /// </summary>
            public override string ToString()
            {
                if (this.Group == null)
                {
                    return string.Empty;
                }
                return this.Group.Name;
            }
        }

        /// <summary>
        /// Returns the PAMApprover payload of the active combo row, or null when no row is active;
        /// the All approvers row also counts as a selection.
        /// </summary>
        public PamUserSummary PamUserAccountApprover
        {
            get 
            {
                if (!this.cbApprovers.GetActiveIter(out Gtk.TreeIter iter))
                {
                    return null;
                }

                // Reads the object column, not the text column; the cast below yields null if the
                // cell holds anything other than a PAMApprover.
                var summary = this.storeApprovers.GetValue(iter, MODEL_COLUMN_VALUE);

                return (summary as PAMApprover)?.PamUserAccountApprover;
            }
        }

        /// <summary>
        /// Unchecked custom time-frame box means a plain duration; checked means explicit start and
        /// end dates.
        /// </summary>
        public PamCheckoutDurationMode DurationMode => this.chkSetCustomTimeFrame.Active == false ? PamCheckoutDurationMode.Duration : PamCheckoutDurationMode.TimeFrame;

        /// <summary>
        /// Null in duration mode. In time-frame mode the local date from the selector is converted
        /// to UTC, and IsCheckoutValid sends it as RequestEndTime.
        /// </summary>
        public DateTime? EndTimeDuration => this.DurationMode == PamCheckoutDurationMode.Duration ? null : this.dtsEndTime.Date.ConvertLocalTimeToUtc();

        public DateTime? StartTimeDuration => this.DurationMode == PamCheckoutDurationMode.Duration ? null : this.dtsStartTime.Date.ConvertLocalTimeToUtc();

        /// <summary>
        /// Replaces a zero maximum with int.MaxValue, so Math.Min caps and AddMinutes ranges leave
        /// an uncapped policy unlimited.
        /// </summary>
        private int CheckoutInformationMaxDefaultTimeValue => !HasCheckoutMaxDefaultTime ? int.MaxValue : checkOutInformation.CheckoutMaxDefaultTime;

        /// <summary>
        /// A zero CheckoutMaxDefaultTime means no maximum; this flag controls whether the maximum
        /// labels are shown.
        /// </summary>
        private bool HasCheckoutMaxDefaultTime => checkOutInformation.CheckoutMaxDefaultTime != 0;

        /// <summary>
        /// Public entry point; it creates a fresh builder so the private constructor can pull the
        /// window and the date selector objects from it.
        /// </summary>
        public PromptPAMCheckOutSettingsWindow(
            ConnectionEngine engine, 
            PamEntryNextAction checkOutInformation,
            Guid? userID,
            PamSubDataSource pamDataSource,
            bool isForGrantCheckOut) : 
            this(engine, checkOutInformation, userID, pamDataSource, isForGrantCheckOut, BuilderHelper.CreateBuilder())
        {}

        /// <summary>
        /// The window object named in the builder becomes this dialog's widget. Autoconnect must
        /// run before any [UI] field is touched, because it is what assigns them.
        /// </summary>
        private PromptPAMCheckOutSettingsWindow(
            ConnectionEngine engine, 
            PamEntryNextAction checkOutInformation,
            Guid? userID,
            PamSubDataSource pamDataSource,
            bool isForGrantCheckOut,
            Gtk.Builder builder) : base(engine, builder.GetRawOwnedObject("PromptPAMCheckOutSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.isForGrantCheckOut = isForGrantCheckOut;
            this.lblTitle.Text = $"{UIResources.lblCheckOut} - {checkOutInformation.CredentialLabel}";
            this.pamDataSource = pamDataSource;
            this.checkOutInformation = checkOutInformation;
            this.elevatedAsPopover = new ElevatedAsPopover();

            this.pamPamCheckoutApprovalMode = checkOutInformation.CheckoutApprovalMode;
            // Data sources that do not support reason modes always require a reason.
            this.pamPamCheckoutReasonMode = this.pamDataSource.IsCheckoutReasonModeSupported ? checkOutInformation.CheckoutReasonMode : CheckoutReasonMode.Required;
            // Seeds the spin buttons from the default time in minutes. InitForm later resets hours
            // by integer division and reassigns minutes only for a custom default.
            this.sbHours.Value = checkOutInformation.CheckoutDefaultTime / 60d;
            this.sbMinutes.Value = checkOutInformation.CheckoutDefaultTime % 60d;
            this.checkoutTicketNumberMode = checkOutInformation.CheckoutTicketNumberMode;

            // The chooser is added to its box and stored in the field in one expression, so the
            // handler on the next line has a non-null view to attach to.
            this.boxTicketingServiceChooser.Add(this.ticketingServiceChooserView = new TicketingServiceChooserView(this.Engine.Context.DataSourceSettings, true));
            this.ticketingServiceChooserView.OnTicketTextChanged += (_, _) => this.SetOkButtonState();

            // Start defaults to now. Changing it recalculates the end selector's range through
            // OnStartTimeChange.
            this.dtsStartTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartTime")) { SelectTime = true, SelectSecond = false, SelectDate = true, Date = DateTime.Now };
            this.dtsStartTime.OnDateSelected += this.OnStartTimeChange;
            // End defaults to now plus the default checkout time; InitForm recalculates it with
            // the maximum applied.
            this.dtsEndTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndTime")) { SelectTime = true, SelectSecond = false, SelectDate = true, Date = DateTime.Now.AddMinutes(checkOutInformation.CheckoutDefaultTime) };

            this.jitElevationGroup = new WidgetGroup(this.mnuElevatedAs, this.lblElevatedAs) { Visible = false };
            this.reasonGroup = new WidgetGroup(this.lblComment, this.txtReason, this.txtReason.Parent);
            this.ticketServiceGroup = new WidgetGroup(this.boxTicketingServiceChooser, this.lblTicketNumberService);
            // Date selectors and their labels are tied to the custom time-frame checkbox and
            // hidden entirely when the data source cannot take a custom time frame.
            this.durationGroup = new WidgetGroup(this.dtsEndTime, this.dtsStartTime, this.lblStartTime, this.lblEndTime)
            {
                MainToggleWidget = this.chkSetCustomTimeFrame,
                Visible = this.pamDataSource.IsCheckoutCustomTimeFrameSupported
            };
            // The checkbox itself has to be hidden separately, because it is the group's toggle
            // widget, not a member of the group.
            this.chkSetCustomTimeFrame.Visible = pamDataSource.IsCheckoutCustomTimeFrameSupported;
            
            var widgetGroup = new WidgetGroup(this.sbMinutes, this.sbHours, this.cbDuration);
            widgetGroup.InverseValue = true;
            widgetGroup.MainToggleWidget = this.chkSetCustomTimeFrame;

            // Hours and minutes widgets are only relevant when the duration combo's selected tag
            // is a StringTag, meaning the custom row; cbDuration is the toggle that re-evaluates
            // this.
            var widgetGroupForHourOrMinute = new WidgetGroup(this.sbMinutes, this.sbHours, this.lblHours, this.lblMinutes)
            {
            Condition = () => WidgetUtils.GetSelectedValue<object>(this.cbDuration, -1) is StringTag,
            ChangeVisibilityOnToggle = true,
            };
            widgetGroupForHourOrMinute.MainToggleWidget = this.cbDuration;

            // Requests that need no approval and are not grant checkouts get no list at all. Grant
            // checkouts list readers instead; both fill the same combo and store.
            if (this.pamPamCheckoutApprovalMode != PamCheckoutApprovalMode.Auto && !this.isForGrantCheckOut)
            {
                this.InitApproverList(userID);
            }

            if (this.isForGrantCheckOut)
            {
                this.InitReaderList(userID);
            }

            if (this.pamDataSource.IsBRAROVAN && this.isForGrantCheckOut == false && this.pamDataSource.Parent.SupportPamCheckoutSendToAllApprovers)
            {
                // Inserted after the list is filled, so it sits at row 0. It carries
                // PAMManager.AllApproversID instead of a real user, and it only appears for BRAROVAN
                // requests, never for grant checkouts.
                this.storeApprovers.InsertWithValues(0, UIResources.gbAllApprovers, new PAMApprover(new PamUserSummary(string.Empty, PAMManager.AllApproversID, UIResources.gbAllApprovers)));
            }

            this.isLoading = false;
            this.InitForm();
            this.SetOkButtonState();
        }

        /// <summary>
        /// A null ApproverList is treated as empty, which leaves the combo with no rows.
        /// </summary>
        private void InitApproverList(Guid? userID)
        {
            var approvers = checkOutInformation.ApproverList ?? new List<PamUserSummary>();
            FillUserComboBox(approvers, userID);
        }

        /// <summary>
        /// Same as InitApproverList, but draws on ReaderList for grant checkouts.
        /// </summary>
        private void InitReaderList(Guid? userID)
        {
            var readers = checkOutInformation.ReaderList ?? new List<PamUserSummary>();
            FillUserComboBox(readers, userID);
        }

        /// <summary>
        /// One row per user (its text, then the user); the row of userID, when listed, is selected.
        /// </summary>
        private void FillUserComboBox(List<PamUserSummary> users, Guid? userID)
        {
            foreach (var user in users)
            {
                var approver = new PAMApprover(user);
                var iter = this.storeApprovers.AppendValues(approver.ToString(), approver);

                // If userID appears more than once, the last matching row stays active; a null
                // userID matches no row.
                if (user.ID == userID)
                {
                    this.cbApprovers.SetActiveIter(iter);
                }
            }
        }

        /// <summary>
        /// Configures the form once after the lists are filled. The order matters: the combo is
        /// populated before its active row is set, and the Custom row is appended last so it can
        /// become the selection.
        /// </summary>
        private void InitForm()
        {
            this.mnuElevatedAs.Popover = this.elevatedAsPopover;
            this.lblElevatedAsGroups.Text = string.Empty;
            // Grant checkouts label the combo as the recipient; normal checkouts label it as the
            // request target.
            this.lblSendRequestTo.Text = !this.isForGrantCheckOut ? UIResources.lblSendRequestTo : UIResources.lblFor;

            // Collects each preset whose minute threshold is greater than the maximum (30, 60,
            // 180, 1440, 4320, 10080). Example: a maximum of 100 adds H3, Day, Days3 and Week; a
            // maximum of 0 adds nothing.
            var validDurations = new List<TemporaryAccessDurationLength>();
            if (checkOutInformation.CheckoutMaxDefaultTime != 0)
            {
                if (checkOutInformation.CheckoutMaxDefaultTime < 30)
                {
                    validDurations.Add(TemporaryAccessDurationLength.Minute30);
                }

                if (checkOutInformation.CheckoutMaxDefaultTime < 60)
                {
                    validDurations.Add(TemporaryAccessDurationLength.Hour);
                }

                if (checkOutInformation.CheckoutMaxDefaultTime < 180)
                {
                    validDurations.Add(TemporaryAccessDurationLength.H3);
                }

                if (checkOutInformation.CheckoutMaxDefaultTime < 1440)
                {
                    validDurations.Add(TemporaryAccessDurationLength.Day);
                }

                if (checkOutInformation.CheckoutMaxDefaultTime < 4320)
                {
                    validDurations.Add(TemporaryAccessDurationLength.Days3);
                }

                if (checkOutInformation.CheckoutMaxDefaultTime < 10080)
                {
                    validDurations.Add(TemporaryAccessDurationLength.Week);
                }
            }

            // Fills the combo from the TemporaryAccessDurationLength values, with validDurations
            // passed alongside, before the active index is computed.
            this.cbDuration.PopulateLocalized(TemporaryAccessDurationLength.Minute30, validDurations);

            // Uses the enum value of a matching preset as the row index. A default that matches no
            // preset yields the enum count, which also serves as the marker for a custom duration
            // below.
            var FindDurationIndexOfCheckoutInformation = checkOutInformation.CheckoutDefaultTime switch
                {
                    30 => (int)TemporaryAccessDurationLength.Minute30,
                    60 => (int)TemporaryAccessDurationLength.Hour,
                    180 => (int)TemporaryAccessDurationLength.H3,
                    1440 => (int)TemporaryAccessDurationLength.Day,
                    4320 => (int)TemporaryAccessDurationLength.Days3,
                    10080 => (int)TemporaryAccessDurationLength.Week,
                    _ => Enum.GetValues<TemporaryAccessDurationLength>().Length,
                };

            // Clamps the index to the last row actually in the model. Example: a default of 45
            // gives the enum count, which is cut down to the last row.
            var durationIndex = Math.Min(cbDuration.Model.IterNChildren() - 1, FindDurationIndexOfCheckoutInformation);
            this.cbDuration.Active = durationIndex;

            // Default time (hour/minute)
            var defaultHours = checkOutInformation.CheckoutDefaultTime / 60;
            // With no maximum this is int.MaxValue / 60, so the hours spin button is effectively
            // unbounded.
            var checkoutInformationMaxHours = this.CheckoutInformationMaxDefaultTimeValue / 60;
            // Hours come from the capped value, minutes from the raw maximum. Example: a maximum
            // of 150 shows 2 hours and 30 minutes.
            this.lblMaxCheckoutTime.Text = string.Format(UIResources.lblMaxCheckoutTimeXHoursYMinutes, checkoutInformationMaxHours, checkOutInformation.CheckoutMaxDefaultTime % 60);
            this.sbHours.Adjustment.Upper = checkoutInformationMaxHours;
            // Integer hours of the default, capped at the maximum. Example: a default of 95 with a
            // maximum of 120 gives 1.
            this.sbHours.Value = Math.Min(checkoutInformationMaxHours, defaultHours);

            // With zero hours, minutes must lie between minimumDuration and the smaller of the
            // maximum and 60. Example: a maximum of 45 gives a 10 to 45 range.
            if (this.sbHours.ValueAsInt == 0)
            {
                this.sbMinutes.Adjustment.Upper = this.CheckoutInformationMaxDefaultTimeValue <= 60 ? this.CheckoutInformationMaxDefaultTimeValue : 60;
                this.sbMinutes.Adjustment.Lower = minimumDuration;
            }

            // Only a default that matches no preset shows the spin buttons and loads them with its
            // remainder.
            if (FindDurationIndexOfCheckoutInformation == Enum.GetValues<TemporaryAccessDurationLength>().Length)
            {
                // Custom duration
                this.lblHours.Visible = true;
                this.sbHours.Visible = true;
                this.lblMinutes.Visible = true;
                this.sbMinutes.Visible = true;
                var duration = Math.Min(checkOutInformation.CheckoutDefaultTime, this.CheckoutInformationMaxDefaultTimeValue);
                // Keeps the minutes part of the capped default. Example: 95 gives 35, which pairs
                // with the 1 hour set above.
                this.sbMinutes.Value = duration < 60 ? duration : (duration % 60);

                // The maximum label only means something when a nonzero maximum exists.
                this.lblMaxCheckoutTime.Visible = this.HasCheckoutMaxDefaultTime;
            }

            // Checkout dates
            var n = DateTime.Now;
            // Start cannot be set earlier than the moment the form opened.
            this.dtsStartTime.MinDate = n;
            this.dtsStartTime.Date = n;
            this.dtsEndTime.MinDate = n.AddMinutes(minimumDuration);
            // The end range runs from now plus 10 minutes to start plus the maximum; with no
            // maximum, int.MaxValue minutes is used as the upper span.
            this.dtsEndTime.MaxDate = this.dtsStartTime.DateValue.AddMinutes(this.CheckoutInformationMaxDefaultTimeValue);
            // End defaults to now plus the default, capped at the maximum. Example: a default of
            // 480 and a maximum of 240 puts the end 240 minutes ahead.
            this.dtsEndTime.Date = n.AddMinutes(Math.Min(checkOutInformation.CheckoutDefaultTime, CheckoutInformationMaxDefaultTimeValue));
            this.lblMaxCheckoutEndTime.Text = string.Format(UIResources.lblMaxCheckoutEndTimeX, n.AddMinutes(CheckoutInformationMaxDefaultTimeValue));

            // When custom time frames are supported, a Custom row tagged with StringTag is
            // appended and selected, which replaces the index set above and brings up the spin
            // buttons.
            if (this.pamDataSource.IsCheckoutCustomTimeFrameSupported)
            {
                var customTag = new StringTag(UIResources.lblCustom);
                cbDuration.AppendValues(UIResources.lblCustom, customTag);
                cbDuration.SelectValue(customTag);
            }

            // The reason section is hidden only when the mode is Disabled; Optional and Required
            // both show it.
            this.reasonGroup.Visible = pamPamCheckoutReasonMode != CheckoutReasonMode.Disabled;
            // Matches the list filling in the constructor: the combo is shown for grant checkouts
            // or when approval is not Auto.
            this.cbApprovers.Visible = this.pamPamCheckoutApprovalMode != PamCheckoutApprovalMode.Auto || this.isForGrantCheckOut;
            this.lblSendRequestTo.Visible = this.pamPamCheckoutApprovalMode != PamCheckoutApprovalMode.Auto || this.isForGrantCheckOut;
            // Ticket entry needs both data source support and a mode other than Disabled.
            this.ticketServiceGroup.Visible = this.pamDataSource.IsTicketingSupported && checkOutInformation.CheckoutTicketNumberMode != CheckoutTicketNumberMode.Disabled;
            // Without supported elevation and at least one authorized group, the elevation section
            // stays hidden and no popover handler is attached.
            if (!ShowAdJitElevation(checkOutInformation))
            {
                return;
            }

            // AD settings list their groups; Azure AD settings list group names.
            if (checkOutInformation?.JitElevationSettings is PamAdJitElevationSettings adSettings)
            {
                elevatedAsPopover.LoadPamGroups(adSettings.AuthorizedGroups);
            }
            else
            {
                // The cast holds because ShowAdJitElevation only passes AD or Azure AD settings.
                // Azure settings hold only names, so each name is wrapped in a PamAzureAdGroup.
                elevatedAsPopover.LoadPamGroups(((PamAzureAdJitElevationSettings)checkOutInformation.JitElevationSettings).AuthorizedGroups.Select(name => new PamAzureAdGroup { Name = name }).ToArray());
            }

            // Shown only after the popover has groups; the closed handler copies the chosen groups
            // into lblElevatedAsGroups.
            this.jitElevationGroup.Visible = true;
            this.elevatedAsPopover.Closed += this.OnElevatedAsPopoverClosed;
        }

        /// <summary>
        /// Enables OK only when all three checks pass; it runs on approver, reason and ticket
        /// changes and again in OnOk.
        /// </summary>
        private void SetOkButtonState()
        {
            if (this.isLoading)
            {
                return;
            }

            // A reason is required only in Required mode, and any non-empty text satisfies it.
            var reasonIsOk = this.pamPamCheckoutReasonMode != CheckoutReasonMode.Required || !string.IsNullOrEmpty(txtReason.Buffer.Text);
            // An approver or reader must be selected when approval is ApprovalRequired or the
            // checkout is a grant; other modes pass without one.
            var approverIsOk = (this.pamPamCheckoutApprovalMode != PamCheckoutApprovalMode.ApprovalRequired && !this.isForGrantCheckOut) || this.PamUserAccountApprover != null;
            // A ticket is required only in Required mode, and it must be a non-empty string.
            var ticketIsOk = this.checkoutTicketNumberMode != CheckoutTicketNumberMode.Required || !string.IsNullOrEmpty(this.TicketNumber);
            this.butOk.Sensitive = reasonIsOk && approverIsOk && ticketIsOk;
        }

        /// <summary>
        /// True only if the data source supports elevation and the settings are AD or Azure AD with
        /// at least one authorized group; null settings or null group arrays give false.
        /// </summary>
        private bool ShowAdJitElevation(PamEntryNextAction checkOutInformation)
        {
            return pamDataSource.IsJitElevationSupported && checkOutInformation.JitElevationSettings switch
            {
                PamAdJitElevationSettings adSettings => adSettings.AuthorizedGroups?.Length > 0,
                PamAzureAdJitElevationSettings azureSettings => azureSettings.AuthorizedGroups?.Length > 0,
                _ => false,
            };
        }

        /// <summary>
        /// Runs when OK is pressed. The server-side overlap check comes first, then, in time-frame
        /// mode only, the checks for required dates and their order.
        /// </summary>
        private bool IsCheckoutValid()
        {
            // Builds a PamCheckout from the current form values. On failure the out parameter
            // holds the period that conflicts, which is shown in local time.
            if (!PAMManager.IsCheckoutTimeFrameValid(
                new PamCheckout
                {
                    CredentialID = this.checkOutInformation.CredentialID,
                    Duration = this.Duration,
                    DurationMode = this.DurationMode,
                    CheckoutDateTime = this.StartTimeDuration,
                    RequestEndTime = this.EndTimeDuration
                },
                this.pamDataSource,
                out var checkoutPeriod))
            {
                var fromStr = checkoutPeriod.checkoutDate?.ToLocalTime().ToShortDateString() + " " + checkoutPeriod.checkoutDate?.ToLocalTime().ToShortTimeString();
                var toStr = checkoutPeriod.endDate?.ToLocalTime().ToShortDateString() + " " + checkoutPeriod.endDate?.ToLocalTime().ToShortTimeString();

                ShowErrorMessage(string.Format(MsgResources.ThisAccountHasAlreadyBeenApprovedWithinTheSpecifiedTimeFrameTheAccountIsCheckedOutFromXToY, fromStr, toStr));

                return false;
            }

            // These checks apply only to explicit start and end dates; DateTime.MinValue counts as
            // not set.
            if (this.chkSetCustomTimeFrame.Active)
            {
                if (this.dtsStartTime.Date == DateTime.MinValue)
                {
                    ShowValidationErrorMessage(MsgResources.TheStartTimeIsRequired, this.dtsStartTime);
                    return false;
                }
                else if (this.dtsEndTime.Date == DateTime.MinValue)
                {
                    ShowValidationErrorMessage(MsgResources.TheEndTimeIsRequired, this.dtsEndTime);
                    return false;
                }

                // Equal start and end times pass this check; only a start later than the end is
                // rejected.
                if (this.dtsStartTime.Date > this.dtsEndTime.Date)
                {
                    ShowValidationErrorMessage(MsgResources.TheStartTimeMustBeLowerThanTheEndTime, this.dtsStartTime);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles the OK button. It rechecks the state first, so a press goes through only with
        /// current values and a passing validation.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            this.SetOkButtonState();

            if (!this.butOk.Sensitive || !this.IsCheckoutValid())
            {
                return;
            }

            // The window is hidden rather than destroyed, so the widgets that the public
            // properties read are still there after the response.
            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }

        private void OnApproverChange(object sender, EventArgs args)
        {
            this.SetOkButtonState();
        }

        private void OnReasonChange(object sender, EventArgs args)
        {
            this.SetOkButtonState();
        }

        /// <summary>
        /// Ticket services are loaded when the dialog is shown, not in the constructor.
        /// </summary>
        private void OnShown(object sender, EventArgs args)
        {
            this.ticketingServiceChooserView.LoadTicketServices();
        }

        /// <summary>
        /// An empty or null selection clears the label instead of showing stale text.
        /// </summary>
        private void OnElevatedAsPopoverClosed(object sender, EventArgs args)
        {
            var valueString = this.elevatedAsPopover.SelectedValuesString;
            this.lblElevatedAsGroups.Text = valueString.IsNullOrEmpty() ? string.Empty : valueString;
        }

        /// <summary>
        /// Enables either the duration controls or the date selectors, never both, according to the
        /// checkbox.
        /// </summary>
        private void OnSetCustomTimeFrame(object sender, EventArgs args)
        {
            this.cbDuration.Sensitive = !this.chkSetCustomTimeFrame.Active;
            this.sbHours.Sensitive = !this.chkSetCustomTimeFrame.Active;
            this.sbMinutes.Sensitive = !this.chkSetCustomTimeFrame.Active;
            this.dtsStartTime.Sensitive = this.chkSetCustomTimeFrame.Active;
            this.dtsEndTime.Sensitive = this.chkSetCustomTimeFrame.Active;

            // The maximum duration label is shown only in duration mode with the Custom row
            // selected and a maximum set; the end-time label only in time-frame mode with a
            // maximum set.
            this.lblMaxCheckoutTime.Visible = !this.chkSetCustomTimeFrame.Active && WidgetUtils.GetSelectedValue<object>(this.cbDuration, -1) is StringTag && this.HasCheckoutMaxDefaultTime;
            this.lblMaxCheckoutEndTime.Visible = this.chkSetCustomTimeFrame.Active && this.HasCheckoutMaxDefaultTime;
        }

        /// <summary>
        /// The maximum duration label follows the combo: it is visible only on the Custom row with
        /// a nonzero maximum.
        /// </summary>
        private void OnDurationChange(object sender, EventArgs args)
        {
            this.lblMaxCheckoutTime.Visible = WidgetUtils.GetSelectedValue<object>(this.cbDuration, -1) is StringTag && this.HasCheckoutMaxDefaultTime;
        }

        /// <summary>
        /// Recomputes the allowed minutes for the new hour count, then pulls the current minutes
        /// back into range.
        /// </summary>
        private void OnHoursChange(object sender, EventArgs args)
        {
            // Minutes still available below the maximum. Example: a maximum of 150 with 2 hours
            // leaves 30.
            var minutesLeftOver = this.CheckoutInformationMaxDefaultTimeValue - this.sbHours.ValueAsInt * 60;

            // Capped at 60 per hour; the lower bound of 10 applies only when hours are 0, so the
            // total never drops below minimumDuration.
            this.sbMinutes.Adjustment.Upper = Math.Min(minutesLeftOver, 60);
            this.sbMinutes.Adjustment.Lower = this.sbHours.ValueAsInt == 0 ? minimumDuration : 0;

            // Example: with an upper bound of 30 and 45 minutes entered, the value becomes 30;
            // with hours at 0 and 5 minutes entered, it becomes 10.
            if (this.sbMinutes.Adjustment.Upper < this.sbMinutes.ValueAsInt)
            {
                this.sbMinutes.Value = this.sbMinutes.Adjustment.Upper;
            }
            else if (this.sbMinutes.Adjustment.Lower > this.sbMinutes.ValueAsInt)
            {
                this.sbMinutes.Value = this.sbMinutes.Adjustment.Lower;
            }
        }

        /// <summary>
        /// Moves the end selector's allowed window with the start. Example: a start of 09:00 and a
        /// maximum of 120 allow 09:10 to 11:00.
        /// </summary>
        private void OnStartTimeChange(object sender, EventArgs args)
        {
            this.dtsEndTime.MinDate = this.dtsStartTime.DateValue.AddMinutes(minimumDuration);
            this.dtsEndTime.MaxDate = this.dtsStartTime.DateValue.AddMinutes(this.CheckoutInformationMaxDefaultTimeValue);
            // End always jumps to the latest allowed time, so any end picked earlier is replaced.
            this.dtsEndTime.Date = this.dtsEndTime.MaxDate;
            // Unlike InitForm, which adds to now, this label shows the recalculated MaxDate based
            // on the new start.
            this.lblMaxCheckoutEndTime.Text = string.Format(UIResources.lblMaxCheckoutEndTimeX, this.dtsEndTime.MaxDate);
        }

    }
}
