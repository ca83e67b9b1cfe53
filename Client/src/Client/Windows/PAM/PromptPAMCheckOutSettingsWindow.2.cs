/*
 * Collects the settings for checking out a PAM credential: reason, approver or reader, ticket
 * number, duration or custom start and end times, and elevated groups. The constructor
 * autoconnects the widgets, derives the reason, approval and ticket modes from the
 * PamEntryNextAction, builds WidgetGroups that link controls to the custom-time-frame checkbox and
 * the duration combo, fills the approver or reader list, then calls InitForm and SetOkButtonState.
 * Change handlers and the ticket chooser rerun SetOkButtonState. OnOk rechecks that state and runs
 * IsCheckoutValid before responding Ok. Callers then read the public properties, with start and
 * end times converted to UTC.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Models.Shared.Pam;
using Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;

namespace Client.Windows.PAM
{
    public partial class PromptPAMCheckOutSettingsWindow : BaseModalDialog
    {
        /// <summary>
        /// Column in storeApprovers that holds the PAMApprover object; the InsertWithValues call
        /// below writes the display text first and the approver second.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 1;
        /// <summary>
        /// These Builder fields stay null until builder.Autoconnect runs in the private
        /// constructor, so nothing may touch them before that call.
        /// </summary>
        [Builder.Object] private readonly Box boxTicketingServiceChooser = null;
        [Builder.Object] private readonly SpinButton sbMinutes = null;
        [Builder.Object] private readonly SpinButton sbHours = null;
        [Builder.Object] private readonly Label lblTitle = null;
        [Builder.Object] private readonly Label lblSendRequestTo = null;
        [Builder.Object] private readonly Label lblElevatedAs = null;
        [Builder.Object] private readonly Label lblElevatedAsGroups = null;
        [Builder.Object] private readonly Label lblTicketNumberService = null;
        [Builder.Object] private readonly Label lblComment = null;
        [Builder.Object] private readonly Label lblHours = null;
        [Builder.Object] private readonly Label lblMinutes = null;
        [Builder.Object] private readonly Label lblStartTime = null;
        [Builder.Object] private readonly Label lblEndTime = null;
        [Builder.Object] private readonly ComboBox cbApprovers = null;
        [Builder.Object] private readonly ComboBox cbDuration = null;
        [Builder.Object] private readonly ListStore storeApprovers = null;
        [Builder.Object] private readonly TextView txtReason = null;
        [Builder.Object] private readonly Button butOk = null;
        [Builder.Object] private readonly MenuButton mnuElevatedAs = null;
        [Builder.Object] private readonly CheckButton chkSetCustomTimeFrame = null;
        private readonly TicketingServiceChooserView ticketingServiceChooserView = null;
        private readonly PamCheckoutTicketNumberMode checkoutTicketNumberMode;
        private readonly PamCheckoutApprovalMode pamPamCheckoutApprovalMode;
        /// <summary>
        /// Set once in the constructor and read by InitForm and SetOkButtonState; it is forced to
        /// Required when the data source does not support reason modes.
        /// </summary>
        private readonly PamCheckoutReasonMode pamPamCheckoutReasonMode;
        private readonly DataSourceSettings dataSourceSettings;
        private readonly PamSubDataSource pamDataSource;
        /// <summary>
        /// These three groups are stored because InitForm changes their visibility later; the
        /// time-frame groups are created in the constructor and not kept.
        /// </summary>
        private readonly WidgetGroup jitElevationGroup;
        private readonly WidgetGroup reasonGroup;
        private readonly WidgetGroup ticketServiceGroup;
        /// <summary>
        /// Supplies the credential label, default time, the three modes, the approver and reader
        /// lists and the JIT elevation settings.
        /// </summary>
        private readonly PamEntryNextAction checkOutInformation;
        private readonly ElevatedAsPopover elevatedAsPopover;
        private readonly bool isLoading;
        private readonly bool isForGrantCheckOut;
        private readonly DateTimeSelector dtsEndTime;
        private readonly DateTimeSelector dtsStartTime;

        /// <summary>
        /// Creates a new Builder and hands it to the private constructor, which loads the window
        /// and its widgets from it.
        /// </summary>
        public PromptPAMCheckOutSettingsWindow(PamEntryNextAction checkOutInformation, Guid? userID, DataSourceSettings settings, PamSubDataSource pamDataSource, bool isForGrantCheckOut)
            : this(checkOutInformation, userID, settings, pamDataSource, isForGrantCheckOut, BuilderHelper.CreateBuilder())
        {
            
        }

        /// <summary>
        /// The window root is the builder object named after this class. The order matters:
        /// Autoconnect fills the widget fields, the groups are built before InitForm sets
        /// visibility, and SetOkButtonState runs last so the OK button matches the initial values.
        /// </summary>
        private PromptPAMCheckOutSettingsWindow(PamEntryNextAction checkOutInformation, Guid? userID, DataSourceSettings settings, PamSubDataSource pamDataSource, bool isForGrantCheckOut, Builder builder) : base(builder.GetRawOwnedObject(nameof(PromptPAMCheckOutSettingsWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.isForGrantCheckOut = isForGrantCheckOut;
            this.lblTitle.Text = $"{UIResources.lblCheckOut} - {checkOutInformation.CredentialLabel}";
            this.dataSourceSettings = settings;
            this.pamDataSource = pamDataSource;
            this.checkOutInformation = checkOutInformation;
            this.elevatedAsPopover = new ElevatedAsPopover();
            this.pamPamCheckoutApprovalMode = checkOutInformation.CheckoutApprovalMode;
            // When reason modes are unsupported the mode becomes Required, so OK stays disabled
            // until a reason is typed.
            this.pamPamCheckoutReasonMode = this.pamDataSource.IsCheckoutReasonModeSupported ? checkOutInformation.CheckoutReasonMode : PamCheckoutReasonMode.Required;
            // Splits the default minutes into the two spin buttons, e.g. 90 gives 1 hour and 30
            // minutes. The hour count is floored so the spinner always holds a whole number.
            this.sbHours.Value = Math.Floor(checkOutInformation.CheckoutDefaultTime / 60.0);
            this.sbMinutes.Value = checkOutInformation.CheckoutDefaultTime % 60;
            this.checkoutTicketNumberMode = checkOutInformation.CheckoutTicketNumberMode;
            // The chooser is created with the data source settings, and any change to the ticket
            // text re-evaluates OK, because a Required ticket mode gates it.
            this.boxTicketingServiceChooser.Add(this.ticketingServiceChooserView = new TicketingServiceChooserView(this.dataSourceSettings, true));
            this.ticketingServiceChooserView.OnTicketTextChanged += (_, _) => this.SetOkButtonState();
            // Start defaults to now and end to now plus the default minutes; with a default of 90
            // the end is 1 hour 30 minutes later. Seconds cannot be picked.
            this.dtsStartTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartTime"))
            {
                SelectTime = true,
                SelectSecond = false,
                SelectDate = true,
                Date = DateTime.Now
            };
            this.dtsEndTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndTime"))
            {
                SelectTime = true,
                SelectSecond = false,
                SelectDate = true,
                Date = DateTime.Now.AddMinutes(checkOutInformation.CheckoutDefaultTime)
            };
            // Hidden here; InitForm shows it only when authorized AD or Azure groups exist.
            this.jitElevationGroup = new WidgetGroup(this.mnuElevatedAs, this.lblElevatedAs)
            {
                Visible = false
            };
            // The reason view's parent is included so its container hides and shows together with
            // the text view.
            this.reasonGroup = new WidgetGroup(this.lblComment, this.txtReason, this.txtReason.Parent);
            this.ticketServiceGroup = new WidgetGroup(this.boxTicketingServiceChooser, this.lblTicketNumberService);
            
            // The custom start and end pickers are linked to chkSetCustomTimeFrame, and the whole
            // group is hidden when the data source does not support custom time frames.
            new WidgetGroup(this.dtsEndTime, this.dtsStartTime, this.lblStartTime, this.lblEndTime)
            {
                MainToggleWidget = this.chkSetCustomTimeFrame,
                Visible = this.pamDataSource.IsCheckoutCustomTimeFrameSupported
            };
            // The spinners and duration combo are linked to the same checkbox but with
            // InverseValue set, which pairs them against the date pickers above.
            new WidgetGroup(this.sbMinutes, this.sbHours, this.cbDuration)
            {
                InverseValue = true,
                MainToggleWidget = this.chkSetCustomTimeFrame,
            };
            // The hour and minute controls follow cbDuration; the Condition is true only when the
            // selected value is a StringTag, which is the Custom entry that InitForm appends.
            new WidgetGroup(this.sbMinutes, this.sbHours, this.lblHours, this.lblMinutes)
            {
                Condition = () => this.cbDuration.GetSelectedValue<object>() is StringTag,
                ChangeVisibilityOnToggle = true,
                MainToggleWidget = this.cbDuration,
            };


            // In a request, approvers are listed only when approval is not None; a grant check-out
            // lists readers instead.
            if (this.pamPamCheckoutApprovalMode != PamCheckoutApprovalMode.None && !this.isForGrantCheckOut)
            {
                this.InitApproverList(userID);
            }

            if (this.isForGrantCheckOut)
            {
                this.InitReaderList(userID);
            }

            // The "all approvers" entry goes at index 0 so it is first in the list, and it is
            // offered only for BRAROVAN sources that support sending to all approvers.
            if (this.pamDataSource.IsBRAROVAN && !this.isForGrantCheckOut && ConnectionManager.DataSource.SupportPamCheckoutSendToAllApprovers)
            {
                // The entry wraps PAMManager.AllApproversID in a PamUserSummary, so
                // PamUserAccountApprover returns it like any other approver.
                storeApprovers.InsertWithValues(0, UIResources.gbAllApprovers, new PAMApprover(new PamUserSummary(string.Empty, PAMManager.AllApproversID, UIResources.gbAllApprovers)));
            }
            
            isLoading = false;
            // InitForm runs after the lists are filled, and SetOkButtonState runs after InitForm,
            // so the first button state reflects the final selections.
            InitForm();
            SetOkButtonState();
        }

        public string Reason => this.txtReason.Buffer.Text;

        /// <summary>
        /// Returns minutes. For a Hub source or in Basic mode, a preset maps to a fixed value, e.g.
        /// _3Days gives 60 * 24 * 3 = 4320. A non-enum selection such as Custom uses hours * 60 +
        /// minutes, e.g. 2 h 15 m gives 135. In Advanced mode on a non-Hub source it returns 0, and
        /// the start and end times define the span.
        /// </summary>
        public int Duration
        {
            get
            {
                var value = this.cbDuration.GetSelectedValue<object>();
                if (this.pamDataSource.IsHub || this.DurationMode == PamCheckoutDurationMode.Basic)
                {
                    if (value is TemporaryAccessDurationLength duration)
                    {
                        dynamic intValue;

                        switch (duration)
                        {
                            case TemporaryAccessDurationLength._30Minutes:
                                intValue = 30;
                                break;
                            case TemporaryAccessDurationLength._1Hour:
                                intValue = 60;
                                break;
                            case TemporaryAccessDurationLength._3Hours:
                                intValue = 60 * 3;
                                break;
                            case TemporaryAccessDurationLength._1Day:
                                intValue = 60 * 24;
                                break;
                            case TemporaryAccessDurationLength._3Days:
                                intValue = 60 * 24 * 3;
                                break;
                            case TemporaryAccessDurationLength._1Week:
                                intValue = 60 * 24 * 7;
                                break;
                            default:
                                intValue = (int)(this.sbHours.ValueAsInt * 60 + this.sbMinutes.ValueAsInt);
                                break;
                        }

                        return intValue;
                    }

                    return (int)(this.sbHours.ValueAsInt * 60 + this.sbMinutes.ValueAsInt);
                }

                return 0;
            }
        }

        public string TicketNumber => this.ticketingServiceChooserView.SelectedTicket;

        public PamAdDomainGroup[] AdGroups => this.elevatedAsPopover.SelectedAdDomainValues;

        public PamAzureAdGroup[] AzureGroups => this.elevatedAsPopover.SelectedAzureValues;

        /// <summary>
        /// Null when no row is active or the row holds no PAMApprover; otherwise the summary stored
        /// in MODEL_COLUMN_VALUE.
        /// </summary>
        public PamUserSummary PamUserAccountApprover => this.cbApprovers.GetActiveIter(out var iter) ? (this.storeApprovers.GetValue(iter, MODEL_COLUMN_VALUE) as PAMApprover)?.PamUserAccountApprover : null;

        public PamCheckoutDurationMode DurationMode => this.chkSetCustomTimeFrame.Active ? PamCheckoutDurationMode.Advanced : PamCheckoutDurationMode.Basic;

        /// <summary>
        /// Null in Basic mode; otherwise the picked local time converted to UTC. StartTimeDuration
        /// below follows the same rule.
        /// </summary>
        public DateTime? EndTimeDuration => this.DurationMode != PamCheckoutDurationMode.Basic ? this.dtsEndTime.Date.ConvertLocalTimeToUtc() : (DateTime?)null;

        public DateTime? StartTimeDuration => this.DurationMode != PamCheckoutDurationMode.Basic ? this.dtsStartTime.Date.ConvertLocalTimeToUtc() : (DateTime?)null;

        /// <summary>
        /// A null ApproverList becomes an empty list before it goes to FillUserComboBox with the
        /// user ID; InitReaderList does the same with ReaderList.
        /// </summary>
        private void InitApproverList(Guid? userID)
        {
            List<PamUserSummary> approverList = this.checkOutInformation.ApproverList ?? [];
            this.FillUserComboBox(approverList, userID);
        }

        private void InitReaderList(Guid? userID)
        {
            List<PamUserSummary> approverList = this.checkOutInformation.ReaderList ?? [];
            this.FillUserComboBox(approverList, userID);
        }

        private void InitForm()
        {
            this.mnuElevatedAs.Popover = this.elevatedAsPopover;
            this.lblElevatedAsGroups.Text = string.Empty;
            this.lblSendRequestTo.Text = !this.isForGrantCheckOut ? UIResources.lblSendRequestTo : UIResources.lblFor;

            // The predicate matches only _30Minutes among the localized duration presets.
            this.cbDuration.PopulateLocalized<TemporaryAccessDurationLength>(duration => duration == TemporaryAccessDurationLength._30Minutes);
            if (this.pamDataSource.IsCheckoutCustomTimeFrameSupported)
            {
                // When custom time frames are supported, Custom is appended and selected, which
                // replaces the 30 minute choice and lets the StringTag condition show the
                // spinners.
                StringTag customTag = new StringTag(UIResources.lblCustom);
                this.cbDuration.AppendValues(UIResources.lblCustom, customTag);
                this.cbDuration.SetValue(customTag);
            }

            this.reasonGroup.Visible = this.pamPamCheckoutReasonMode != PamCheckoutReasonMode.None;
            this.cbApprovers.Visible = this.pamPamCheckoutApprovalMode != PamCheckoutApprovalMode.None || this.isForGrantCheckOut;
            this.lblSendRequestTo.Visible = this.pamPamCheckoutApprovalMode != PamCheckoutApprovalMode.None || this.isForGrantCheckOut;
            // Ticketing is shown only when the data source supports it and the entry's ticket mode
            // is not None.
            this.ticketServiceGroup.Visible = this.pamDataSource.IsTicketingSupported && this.checkOutInformation.CheckoutTicketNumberMode != PamCheckoutTicketNumberMode.None;

            // Returning here leaves the JIT group hidden and the popover's Closed handler
            // unsubscribed.
            if (!this.ShowAdJitElevation(this.checkOutInformation))
            {
                return;
            }

            // Loads the authorized groups of whichever setting type is present; the default branch
            // returns before the group is shown or Closed is hooked.
            switch (this.checkOutInformation?.JitElevationSettings)
            {
                case PamAdJitElevationSettings { AuthorizedGroups.Length: > 0 } adSetting:
                    this.elevatedAsPopover.LoadPamGroups(adSetting.AuthorizedGroups);
                    break;
                case PamAzureAdJitElevationSettings { AuthorizedGroups.Length: > 0 } azureSetting:
                    this.elevatedAsPopover.LoadPamGroups(azureSetting.AuthorizedGroups);
                    break;
                default:
                    return;
            }

            this.jitElevationGroup.Visible = true;
            this.elevatedAsPopover.Closed += this.OnElevatedAsPopoverClosed;
        }

        /// <summary>
        /// OK is enabled only when all three rules hold: a reason exists if reasons are Required;
        /// an approver is chosen if approval is Required or this is a grant check-out; a ticket
        /// exists if tickets are Required. With reason None, approval Optional and ticket Required,
        /// an empty ticket keeps OK disabled.
        /// </summary>
        private void SetOkButtonState()
        {
            if (this.isLoading)
            {
                return;
            }
            this.butOk.Sensitive = (this.pamPamCheckoutReasonMode != PamCheckoutReasonMode.Required || !string.IsNullOrEmpty(this.txtReason.Buffer.Text))
                                   && (!(this.pamPamCheckoutApprovalMode == PamCheckoutApprovalMode.Required || this.isForGrantCheckOut) || this.PamUserAccountApprover != null)
                                   && (this.checkoutTicketNumberMode != PamCheckoutTicketNumberMode.Required || !string.IsNullOrEmpty(TicketNumber));
        }

        /// <summary>
        /// True only when the data source supports JIT elevation and the settings are AD or Azure
        /// with at least one authorized group; a null entry, a null group array or any other
        /// settings type gives false.
        /// </summary>
        private bool ShowAdJitElevation(PamEntryNextAction checkOutInformation)
        {
            var isSupported = this.pamDataSource.IsJitElevationSupported;

            isSupported &= checkOutInformation?.JitElevationSettings switch
            {
                PamAdJitElevationSettings adJitElevationSettings => adJitElevationSettings.AuthorizedGroups?.Length > 0,
                PamAzureAdJitElevationSettings azureAdJitElevationSettings => azureAdJitElevationSettings.AuthorizedGroups?.Length > 0,
                _ => false
            };

            return isSupported;
        }

        /// <summary>
        /// First asks PAMManager whether this credential already has an approved check-out that
        /// overlaps the requested span; a non-null start or end means a conflict, and it is
        /// reported in local time. In custom mode it then rejects an unset start or end
        /// (DateTime.MinValue) and a start later than the end. Equal times pass.
        /// </summary>
        private bool IsCheckoutValid()
        {
            var (start, end) = PAMManager.IsCheckoutTimeFrameValid(new PamCheckout
            {
                CredentialID = this.checkOutInformation.CredentialID,
                Duration = this.Duration,
                DurationMode = this.DurationMode,
                CheckoutDateTime = this.StartTimeDuration,
                RequestEndTime = this.EndTimeDuration
            }, this.pamDataSource);
            
            if (start != null || end != null)
            {
                // A null start or end yields an empty string for that part of the message.
                var formattedStartTime = $"{start?.ToLocalTime().ToShortDateString()} {start?.ToLocalTime().ToShortTimeString()}";
                var formattedEndTime = $"{end?.ToLocalTime().ToShortDateString()} {end?.ToLocalTime().ToShortTimeString()}";
                UIManager.ShowErrorMessage(string.Format(MsgResources.ThisAccountHasAlreadyBeenApprovedWithinTheSpecifiedTimeFrameTheAccountIsCheckedOutFromXToY, formattedStartTime, formattedEndTime));
                return false;
            }

            

            if (this.chkSetCustomTimeFrame.Active)
            {
                if (this.dtsStartTime.Date == DateTime.MinValue)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeIsRequired, this.dtsStartTime);
                    return false;
                }

                if (this.dtsEndTime.Date == DateTime.MinValue)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheEndTimeIsRequired, this.dtsEndTime);
                    return false;
                }

                if (this.dtsStartTime.Date > this.dtsEndTime.Date)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeMustBeLowerThanTheEndTime, this.dtsStartTime);
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Re-evaluating the button state first keeps a stale enabled button from bypassing the
        /// rules; the dialog is then hidden, not destroyed.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            this.SetOkButtonState();
            if (!this.butOk.Sensitive || !this.IsCheckoutValid())
            {
                return;
            }
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnApproverChange(object sender, EventArgs args)
        {
            this.SetOkButtonState();
        }
        
        private void OnReasonChange(object sender, EventArgs args)
        {
            this.SetOkButtonState();    
        }

        private void OnShown(object sender, EventArgs args)
        {
            // Ticket services load only when settings exist and name a ticketing type; null
            // settings skip loading.
            if (this.dataSourceSettings is { TicketingServiceType: not TicketingServiceType.None })
            {
                this.ticketingServiceChooserView.LoadTicketServices();
            }
        }

        /// <summary>
        /// Copies the popover's selection summary into the label, or clears it when the summary is
        /// empty.
        /// </summary>
        private void OnElevatedAsPopoverClosed(object sender, EventArgs args)
        {
            var elevatedAsSummary = this.elevatedAsPopover.SelectedValuesString;
            this.lblElevatedAsGroups.Text = elevatedAsSummary.IsNullOrEmpty() ? string.Empty : elevatedAsSummary;
        }

        /// <summary>
        /// Row object for the approver combo. ToString shows "FullName (Username)", or the username
        /// alone when the full name is null or whitespace; a null summary shows as empty.
        /// </summary>
        private class PAMApprover
        {
            public PAMApprover(PamUserSummary pamUserSummary)
            {
                this.PamUserAccountApprover = pamUserSummary;
            }

            public PamUserSummary PamUserAccountApprover { get; set; }
            
            public Guid ID => this.PamUserAccountApprover.ID;

            public override string ToString()
            {
                if (this.PamUserAccountApprover == null)
                {
                    return string.Empty;
                }

                return string.IsNullOrEmpty(this.PamUserAccountApprover.FullName?.Trim()) ? this.PamUserAccountApprover.Username : $"{this.PamUserAccountApprover.FullName} ({this.PamUserAccountApprover.Username})";
            }
        }
        
        /// <summary>
        /// Wraps either an AD group or an Azure group, and isAzure records which constructor filled
        /// which property. ToString returns the AD group's name, or an empty string when Group is
        /// null.
        /// </summary>
        private sealed class PAMAuthorizedGroup
        {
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

            public bool isAzure { get; }
            public PamAdDomainGroup Group { get; set; }
            public PamAzureAdGroup AzureGroup { get; set; }

            public override string ToString()
            {
                if (this.Group == null)
                {
                    return string.Empty;
                }

                return this.Group.Name;
            }
        }
    }
}
