/*
 * Shows the dialog where a user sets up a privileged-account checkout and holds the values they
 * pick until OK is pressed. The controller exposes its state as key-value observable properties,
 * and LoadView binds the approver, reader, duration, time-frame, group, ticket and comment
 * controls to them. Setters that affect whether the request is complete call SetOKButtonState, so
 * the OK button tracks the mandatory-field rules of the checkout settings. On OK, OnBeforeOKClick
 * runs IsCheckoutValid, which rejects time frames that overlap an existing approved checkout and
 * reversed custom ranges. Callers then read Duration, the selected approver or reader, the
 * elevation groups, the ticket number and the reason.
 */
using Daldevel.Cloud.Shared.Models.Telemetries;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Cloud;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Newtonsoft.Json;
using Client;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	public partial class PromptPAMCheckOutSettingsViewController : BaseViewController
	{
		// Defines the value that will be used to identify the custom duration mode.
		private readonly int defaultDurationMode = Enum.GetValues(typeof(TemporaryAccessDurationLength)).Length;

		/// <summary>
		/// Checkout policy for the credential; may be null, so most reads below use
		/// null-conditional access.
		/// </summary>
		private readonly PamEntryNextAction checkOutInformation;
		private readonly DataSourceSettings dataSourceSettings;
		private readonly PamSubDataSource pamDataSource;

		/// <summary>
		/// Explicit approver choice; SelectedApprover falls back to the first entry of Approvers
		/// while this is null.
		/// </summary>
		private PamUser approver;
		private PamUser[] approvers;
		/// <summary>
		/// Private KVO-backed state follows; each bound setter raises Will/DidChangeValue so the
		/// bound controls refresh.
		/// </summary>
		private DurationModeItem[] availableDurationModes;
		private UICheckboxListCell elevatedAsCheckboxListCell;
		private int hoursDuration;
		/// <summary>
		/// When true the dialog asks for a reader ("For") instead of an approver, and approval is
		/// not required to enable OK.
		/// </summary>
		private readonly bool isForGrantCheckout;
		private AllowCheckoutOwnerAsApproverOptions IsSelfApproveCheckoutRequestAllowed;
		private int minutesDuration;
		private PamUser reader;
		private PamUser[] readers;
		private string reason;
		private bool setCustomTimeFrame;
		private string ticketNumber;

		public PromptPAMCheckOutSettingsViewController(ConnectionEngine engine, PamEntryNextAction checkOutInformation, PamSubDataSource pamDataSource, bool isForGrantCheckout = false)
			: base(engine)
		{
			this.checkOutInformation = checkOutInformation;
			dataSourceSettings = engine.Context.DataSourceSettings;
			this.pamDataSource = pamDataSource;
			this.isForGrantCheckout = isForGrantCheckout;
		}

		/// <summary>
		/// Returns null when the elevation list was never built or nothing is checked, so callers
		/// can treat "no elevation" and "no list" alike.
		/// </summary>
		public PamAdDomainGroup[] AdGroups
		{
			get
			{
				if (elevatedAsCheckboxListCell == null)
				{
					return null;
				}

				var checkedItems = elevatedAsCheckboxListCell.GetSelectedValues();

				if (checkedItems.Length < 1)
				{
					return null;
				}

				// Null entries are skipped here; an unmatched privilege set produces a null item
				// in LoadView.
				var authorizedGroups = new List<PamJitGroup>();

				foreach (PamJitGroup group in checkedItems)
				{
					if (group != null)
						authorizedGroups.Add(group);
				}
				// Maps each group to an AD domain group using ExternalId as the SID and keeps one
				// entry per SID, so two checked groups sharing an ExternalId yield a single
				// result.
				return authorizedGroups.Select((PamJitGroup group) => new PamAdDomainGroup { Name = group.Name, Sid = group.ExternalId }).DistinctBy((PamAdDomainGroup a) => a.Sid).ToArray();
			}
		}

		public PamAzureAdGroup[] AzureGroups
		{
			get
			{
				if (elevatedAsCheckboxListCell == null)
				{
					return null;
				}

				// Same null rules as AdGroups, but the selected values are cast directly rather
				// than converted.
				var checkedItems = elevatedAsCheckboxListCell.GetSelectedValues();

				if (checkedItems.Length < 1)
				{
					return null;
				}

				return checkedItems.Cast<PamAzureAdGroup>().ToArray();
			}
		}

		/// <summary>
		/// Minutes requested for a preset or custom duration; 0 when an explicit start/end time
		/// frame is used instead.
		/// </summary>
		public int Duration
		{
			get
			{
				if (SetCustomTimeFrame)
					return 0;

				// Modes 0 to 5 are the presets; any other mode, in practice the custom sentinel,
				// uses the hour and minute fields, e.g. 2 h 15 min gives 2*60+15 = 135.
				return DurationMode switch
				{
					0 => 30,
					1 => 60,
					2 => 180,
					3 => 1440,
					4 => 4320,
					5 => 10080,
					_ => HoursDuration * 60 + MinutesDuration,
				};
			}
		}

		public int DurationMode { get; private set; }

		public DateTime EndTimeDuration { get; private set; }

		/// <summary>
		/// True if at least one AD or Azure group is selected; null results from either property
		/// compare as false.
		/// </summary>
		public bool IsJitElevationRequested => AdGroups?.Length > 0 || AzureGroups?.Length > 0;
		/// <summary>
		/// Bound to the ticket field's editable flag through a negating transformer, so a mandatory
		/// ticketing service makes the field read-only.
		/// </summary>
		[Export("isTicketingEnforced")]
		public bool IsTicketingEnforced => dataSourceSettings.TicketingServiceEnforcement == TicketingServiceEnforcement.TicketingServiceEnforcementMandatory;

		/// <summary>
		/// Both expose the underlying user summary of the selection; null when nothing is selected.
		/// </summary>
		public PamUserSummary PamUserAccountApprover => SelectedApprover?.PamUserAccountApprover;

		public PamUserSummary PamUserAccountReader => SelectedReader?.PamUserAccountApprover;

		/// <summary>
		/// Bound with continuous updates, so the OK state is re-evaluated on every keystroke in the
		/// comment box.
		/// </summary>
		[Export("reason")]
		public string Reason
		{
			get { return reason; }
			private set
			{
				WillChangeValue("reason");
				reason = value;
				DidChangeValue("reason");
				SetOKButtonState();
			}
		}

		/// <summary>
		/// Toggles between the duration controls and the start/end date pickers; bindings enable
		/// one group and disable the other.
		/// </summary>
		[Export("setCustomTimeFrame")]
		public bool SetCustomTimeFrame
		{
			get { return setCustomTimeFrame; }
			private set
			{
				WillChangeValue("setCustomTimeFrame");
				setCustomTimeFrame = value;
				DidChangeValue("setCustomTimeFrame");
			}
		}

		public DateTime StartTimeDuration { get; private set; }

		/// <summary>
		/// Public setter so the ticket picker and the bound text field both funnel through the
		/// OK-state refresh.
		/// </summary>
		[Export("ticketNumber")]
		public string TicketNumber
		{
			get { return ticketNumber; }
			set
			{
				WillChangeValue("ticketNumber");
				ticketNumber = value;
				DidChangeValue("ticketNumber");
				SetOKButtonState();
			}
		}

		/// <summary>
		/// Built once and cached; later changes to checkOutInformation are not reflected.
		/// </summary>
		[Export("approvers")]
		private PamUser[] Approvers
		{
			get
			{
				if (approvers == null)
				{
					var approversList = new List<PamUser>();

					// Set default item as "All Approvers" item only for BRAROVAN when supported.
					if (pamDataSource.IsBRAROVAN && pamDataSource.Parent.SupportPamCheckoutSendToAllApprovers)
					{
						// Placeholder user carrying the special all-approvers ID, placed first so
						// it becomes the default selection.
						approversList.Add(new PamUser(new PamUserSummary(string.Empty, PAMManager.AllApproversID, "--- " + UIResources.gbAllApprovers + " ---")));
					}

					if (checkOutInformation != null)
					{
						approversList.AddRange(checkOutInformation.ApproverList.Select((PamUserSummary approver) => new PamUser(approver)));
					}

					// Set all available approvers to request from.
					approvers = approversList.ToArray();
				}

				return approvers;
			}
		}

		[Export("durationMode")]
		private DurationModeItem DurationModeValue
		{
			get
			{
				// Finds the list item whose Value matches the current mode; null if no item has
				// that value.
				return AvailableDurationModes.FirstOrDefault((DurationModeItem val) => val.Value == DurationMode);
			}
			set
			{
				// A null item or a value outside the enum range switches to the custom sentinel,
				// which shows the hour and minute fields.
				if (value == null || !Enum.IsDefined(typeof(TemporaryAccessDurationLength), value.Value))
				{
					SetDurationMode(defaultDurationMode);
				}
				else
				{
					SetDurationMode(value.Value);
				}
			}
		}

		[Export("hoursDuration")]
		private int HoursDuration
		{
			get
			{
				return hoursDuration;
			}
			set
			{
				WillChangeValue("hoursDuration");
				hoursDuration = value;
				DidChangeValue("hoursDuration");
			}
		}

		/// <summary>
		/// The sentinel equals the enum's value count, so it never collides with a defined preset
		/// value.
		/// </summary>
		[Export("isCustomDuration")]
		private bool IsCustomDuration => DurationMode == defaultDurationMode;

		[Export("minutesDuration")]
		private int MinutesDuration
		{
			get
			{
				return minutesDuration;
			}
			set
			{
				WillChangeValue("minutesDuration");
				minutesDuration = value;
				DidChangeValue("minutesDuration");
			}
		}

		[Export("readers")]
		private PamUser[] Readers
		{
			get
			{
				if (readers == null)
				{
					// Readers have no "all" entry; an empty array when there is no checkout
					// information.
					readers = (checkOutInformation == null) ? new PamUser[0] : ((checkOutInformation.ReaderList.Select((PamUserSummary reader) => new PamUser(reader))).ToArray());
				}

				return readers;
			}
		}

		[Export("approver")]
		private PamUser SelectedApprover
		{
			// Never null while Approvers has entries, which lets hasApprover pass without an
			// explicit choice.
			get
			{
				if (approver != null)
				{
					return approver;
				}

				if (!ArrayUtils.IsNullOrEmpty<PamUser>(Approvers))
				{
					return Approvers[0];
				}

				return null;
			}
			set
			{
				WillChangeValue("approver");
				approver = value;
				DidChangeValue("approver");
				SetOKButtonState();
			}
		}

		[Export("reader")]
		private PamUser SelectedReader
		{
			get
			{
				return reader;
			}
			set
			{
				WillChangeValue("reader");
				reader = value;
				DidChangeValue("reader");
				SetOKButtonState();
			}
		}

		/// <summary>
		/// Tells KVO that isCustomDuration depends on durationMode, so the hidden bindings on the
		/// hour and minute controls update when the mode changes.
		/// </summary>
		[Export("keyPathsForValuesAffectingIsCustomDuration")]
		public static NSSet KeyPathForValuesAffectingIsCustomDuration()
		{
			return new NSSet("durationMode");
		}

		public override void LoadView()
		{
			base.LoadView();

			View.TranslatesAutoresizingMaskIntoConstraints = false;
			var header = new HeaderView
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
			};
			header.Title = $"{UIResources.lblCheckOut}{" - "}{checkOutInformation?.CredentialLabel}";
			header.Image = ImageResources.RibbonCheckOutLarge;
			header.EmbedUnder(View);

			// Maps the policy's default minutes back to a preset; e.g. 90 matches none, so the
			// mode becomes custom with 1 hour and 30 minutes.
			int duration = checkOutInformation?.CheckoutDefaultTime ?? 60;
			int selectedDurationMode = duration switch
			{
				30 => 0,
				60 => 1,
				180 => 2,
				1440 => 3,
				4320 => 4,
				10080 => 5,
				_ => defaultDurationMode,
			};
			SetDurationMode(selectedDurationMode);
			if (DurationMode == defaultDurationMode)
			{
				HoursDuration = duration / 60;
				MinutesDuration = duration % 60;
			}
			StartTime = NSDate.Now;
			// End time is initialised from the same default duration in seconds, e.g. 60 minutes
			// gives now plus 3600 s.
			EndTime = NSDate.Now.AddSeconds(duration * 60);

			// Negating transformer used to invert boolean bindings such as enabled and hidden.
			BindingOptions negateOptions = new()
			{
				ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
			};

			UIGrid.UIGrid grid = new(Class.Name);
			UIBox box = grid.CreateBox(false);

			// Approver picker only when approval applies and this is not a grant; otherwise
			// hasApprover is satisfied by the other conditions.
			if (checkOutInformation != null && checkOutInformation.CheckoutApprovalMode != PamCheckoutApprovalMode.NoApproval && !isForGrantCheckout)
			{
				UIPopUpButtonCell approverList = new();
				// Bindings: content supplies the objects, contentValues the displayed names via
				// PamUser.Name, selectedObject writes the choice back to SelectedApprover.
				approverList.NativeButton.Bind("content", this, "self.approvers", null);
				approverList.NativeButton.Bind("contentValues", this, "self.approvers.name", new BindingOptions
				{
					NullPlaceholder = " ",
				});
				approverList.NativeButton.Bind("selectedObject", this, "self.approver", null);

				box.CreateStandardRow(
					new UILabelCell(UIResources.lblSendRequestTo, 200f),
					approverList
				);
			}

			// For grants the reader picker takes the approver's place; it has no default, so OK
			// stays disabled until a reader is chosen.
			if (checkOutInformation != null && isForGrantCheckout)
			{
				var readerList = new UIPopUpButtonCell();
				readerList.NativeButton.Bind("content", this, "self.readers", null);
				readerList.NativeButton.Bind("contentValues", this, "self.readers.name", new BindingOptions
				{
					NullPlaceholder = " ",
				});
				readerList.NativeButton.Bind("selectedObject", this, "self.reader", null);

				box.CreateStandardRow(
					new UILabelCell(UIResources.lblFor, 200f),
					readerList
				);
			}

			UIPopUpButtonCell durationModeList = new(150f);
			durationModeList.NativeButton.Bind("content", this, "self.availableDurationModes", null);
			durationModeList.NativeButton.Bind("contentValues", this, "self.availableDurationModes.text", null);
			durationModeList.NativeButton.Bind("selectedObject", this, "self.durationMode", null);
			// The preset list is disabled while a custom time frame is set.
			durationModeList.NativeButton.Bind("enabled", this, "self.setCustomTimeFrame", negateOptions);

			UILabelCell hours = new(UIResources.lblHours, 80f);
			hours.NativeLabel.Bind("hidden", this, "self.isCustomDuration", negateOptions);

			// Hours are limited to 0 to 480 and minutes to 0 to 59; the null-to-zero transformer
			// turns a cleared field into 0.
			UINumFieldCell hoursTxtField = new(60f, 0, 480)
			{
				RightPadding = 1f,
			};
			hoursTxtField.NativeTextField.Bind("value", this, "self.hoursDuration", new BindingOptions
			{
				ValueTransformer = new NullToZeroTransformer(),
			});
			hoursTxtField.NativeTextField.Bind("hidden", this, "self.isCustomDuration", negateOptions);
			hoursTxtField.NativeTextField.Bind("enabled", this, "self.setCustomTimeFrame", negateOptions);

			UIStepperCell hoursStepper = new(0, 480);
			hoursStepper.NativeStepper.Bind("value", this, "self.hoursDuration", null);
			hoursStepper.NativeStepper.Bind("hidden", this, "self.isCustomDuration", negateOptions);
			hoursStepper.NativeStepper.Bind("enabled", this, "self.setCustomTimeFrame", negateOptions);

			UILabelCell minutes = new(UIResources.lblMinutes, 60f);
			minutes.NativeLabel.Bind("hidden", this, "self.isCustomDuration", negateOptions);

			UINumFieldCell minutesTxtField = new(60f, 0, 59)
			{
				RightPadding = 1f,
			};
			minutesTxtField.NativeTextField.Bind("value", this, "self.minutesDuration", new BindingOptions
			{
				ValueTransformer = new NullToZeroTransformer(),
			});
			minutesTxtField.NativeTextField.Bind("hidden", this, "self.isCustomDuration", negateOptions);
			minutesTxtField.NativeTextField.Bind("enabled", this, "self.setCustomTimeFrame", negateOptions);

			UIStepperCell minutesStepper = new(0, 59);
			minutesStepper.NativeStepper.Bind("value", this, "self.minutesDuration", null);
			minutesStepper.NativeStepper.Bind("hidden", this, "self.isCustomDuration", negateOptions);
			minutesStepper.NativeStepper.Bind("enabled", this, "self.setCustomTimeFrame", negateOptions);

			box.CreateStandardRow(
				new UILabelCell(UIResources.lblAccessDuration, 200f),
				durationModeList,
				hours,
				hoursTxtField,
				hoursStepper,
				minutes,
				minutesTxtField,
				minutesStepper
			);

			UICheckBoxCell setCustomTimeFrameCheck = new(UIResources.lblSetCustomTimeFrame);
			setCustomTimeFrameCheck.NativeButton.Bind("value", this, "self.setCustomTimeFrame", null);
			box.CreateCheckboxRow(new UISpaceCell(200), setCustomTimeFrameCheck);

			// The pickers show seconds as well, are enabled only for a custom time frame, and
			// cannot select a time earlier than when the view loaded.
			UIDatePickerCell startDate = new(200, NSDatePickerElementFlags.YearMonthDateDay | NSDatePickerElementFlags.HourMinute);
			startDate.NativePicker.DatePickerElements = NSDatePickerElementFlags.YearMonthDateDay | NSDatePickerElementFlags.HourMinuteSecond;
			startDate.NativePicker.Bind("value", this, "self.startTime", null);
			startDate.NativePicker.Bind("enabled", this, "self.setCustomTimeFrame", null);
			startDate.NativePicker.MinDate = NSDate.Now;

			UIDatePickerCell endDate = new(200, NSDatePickerElementFlags.YearMonthDateDay | NSDatePickerElementFlags.HourMinute);
			endDate.NativePicker.DatePickerElements = NSDatePickerElementFlags.YearMonthDateDay | NSDatePickerElementFlags.HourMinuteSecond;
			endDate.NativePicker.Bind("value", this, "self.endTime", null);
			endDate.NativePicker.Bind("enabled", this, "self.setCustomTimeFrame", null);
			endDate.NativePicker.MinDate = NSDate.Now;

			box.CreateStandardRow(
				new UILabelCell(UIResources.lblStartTime, 200f),
				startDate,
				new UILabelCell(UIResources.lblEndTime, 100f),
				endDate
			);

			if (ShowAdJitElevation(checkOutInformation))
			{
				UICheckboxListCell.Item[] authorizedGroups;
				// With privilege sets enabled, each set is looked up among the authorized groups;
				// one without a match yields a null item.
				if (checkOutInformation?.JitElevationSettings?.PrivilegeSetsEnabled == true)
				{
					authorizedGroups = checkOutInformation
						?.JitElevationSettings
						?.PrivilegeSets
						?.Select((PamJitPrivilegeSet groupSid) =>
							{
								var selected = checkOutInformation.JitElevationSettings.AuthorizedGroups.FirstOrDefault((PamJitGroup domainGroup) => domainGroup.ExternalId.Equals(groupSid));
								return selected != null ? new UICheckboxListCell.Item(selected.Name, selected) : null;
							})
						.ToArray();
				}
				else
				{
					authorizedGroups = checkOutInformation?.JitElevationSettings?.AuthorizedGroups?.Select(group => new UICheckboxListCell.Item(group.Name, group)).ToArray();
				}

				// The elevation list is only created when items exist, so AdGroups and AzureGroups
				// return null otherwise.
				if (authorizedGroups != null)
				{
					elevatedAsCheckboxListCell = new(authorizedGroups, 400f);

					box.CreateStandardRow(
						new UILabelCell(UIResources.lblElevatedAs, 200f),
						elevatedAsCheckboxListCell
					);
				}
			}

			// Ticket row only when the policy asks for a ticket and the data source supports
			// ticketing.
			if (checkOutInformation != null && checkOutInformation.CheckoutTicketNumberMode != PamCheckoutTicketNumberMode.NoTicketNumberRequired && pamDataSource.IsTicketingSupported)
			{
				UITextFieldCell ticketingTxtField = new();
				ticketingTxtField.NativeTextField.Bind("value", this, "self.ticketNumber", new BindingOptions
				{
					ContinuouslyUpdatesValue = true,
				});
				ticketingTxtField.NativeTextField.Bind("editable", this, "self.isTicketingEnforced", new BindingOptions
				{
					ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName,
				});

				UIRow ticketRow = box.CreateStandardRow(
					new UILabelCell(UIResources.lblTicketNumber, 200f),
					ticketingTxtField
				);

				// With a configured ticketing service, a picker button is added; it opens
				// SelectTicket.
				if (dataSourceSettings.TicketingServiceType != TicketingServiceType.None)
				{
					ticketingTxtField.RightPadding = 1f;

					var ticketButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
					// Registered through the subscription helper, which is given both the attach
					// and detach delegates for the handler.
					EventSubscriptionHandler.RegisterEventHandler(SelectTicket, (EventHandler handler) => ticketButtonCell.NativeButton.Activated += handler, (EventHandler handler) => ticketButtonCell.NativeButton.Activated -= handler);
					ticketRow.AddCell(ticketButtonCell);
				}
			}

			// The comment box appears for any mode other than NoReasonRequired, though only
			// MandatoryReason blocks OK.
			if (checkOutInformation != null && checkOutInformation.CheckoutReasonMode != PamCheckoutReasonMode.NoReasonRequired)
			{
				UITextViewCell commentBox = new(90f, false);
				commentBox.NativeTextView.Bind("value", this, "self.reason", new BindingOptions
				{
					ContinuouslyUpdatesValue = true,
				});

				box.CreateRow(commentBox.GetMinimumRowHeight(),
					new UILabelCell(UIResources.lblComment, 200f),
					commentBox
				);
			}

			box.EmbedUnder(View, header);
			var size = box.GetMinimumSize(false, false);
			// Fixed width of 649; height is the box's minimum height plus 75.
			View.PreferredSize = new CoreGraphics.CGSize(649, 75 + size.Height);

			// Preselects the current user as approver when present in the list; with no current
			// user the ID is Guid.Empty.
			if (IsSelfApproveCheckoutRequestAllowed == AllowCheckoutOwnerAsApproverOptions.EnabledByDefault || pamDataSource.IsHub)
			{
				var currentUserID = EngineCurrencyManager.DataSourceEngine.Context.User?.UserEntity.ID ?? Guid.Empty;
				var currentUser = Approvers.FirstOrDefault((PamUser x) => x.ID == currentUserID);
				if (currentUser != null)
					SelectedApprover = currentUser;
			}

			// Final sync after all bindings are set, since earlier setter calls may have run
			// before the dialog host existed.
			SetOKButtonState();
		}

		/// <summary>
		/// Base checks run first; validation runs only if they pass.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!IsCheckoutValid())
			{
				return false;
			}

			return true;
		}

		private bool IsCheckoutValid()
		{
			// Snapshot of the request used for the overlap check; Duration is 0 for a custom time
			// frame, which then relies on the start and end times.
			var checkout = new PamCheckout()
			{
				CredentialID = checkOutInformation.CredentialID,
				Duration = Duration,
				DurationMode = SetCustomTimeFrame ? PamCheckoutDurationMode.SpecifyStartEndTime : PamCheckoutDurationMode.SpecifyDuration,
				CheckoutDateTime = StartTimeDuration,
				RequestEndTime = EndTimeDuration,
			};

			(DateTime?, DateTime?) overlappingCheckout = default;
			// On overlap the existing checkout's range is returned through the tuple and shown in
			// local date and time.
			if (!PAMManager.IsCheckoutTimeFrameValid(checkout, pamDataSource, ref overlappingCheckout))
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.ThisAccountHasAlreadyBeenApprovedWithinTheSpecifiedTimeFrameTheAccountIsCheckedOutFromXToY, overlappingCheckout.Item1?.ToLocalTime().ToShortDateString() + " " + overlappingCheckout.Item1?.ToLocalTime().ToShortTimeString(), overlappingCheckout.Item2?.ToLocalTime().ToShortDateString() + " " + overlappingCheckout.Item2?.ToLocalTime().ToShortTimeString()));
				return false;
			}

			// The order check applies only to custom time frames; start equal to end passes.
			if (SetCustomTimeFrame)
			{
				if (StartTimeDuration > EndTimeDuration)
				{
					UIManager.ShowErrorMessage(MsgResources.TheStartTimeMustBeLowerThanTheEndTime);
					return false;
				}
			}

			return true;
		}

		private void SelectTicket(object sender, EventArgs e)
		{
			// Opens the ticket chooser as a sheet; on OK an absent ticket sets an empty number,
			// which fails a mandatory ticket requirement.
			var selectTicketController = new SelectTicketingServiceTicketWindowController(Engine, dataSourceSettings);

			if (DialogHelper.RunSheetForController(selectTicketController) == DialogResult.OK)
			{
				TicketNumber = selectTicketController.ServiceTicket?.Code ?? string.Empty;
			}
		}

		/// <summary>
		/// Wraps the private setter in KVO notifications so the preset list and dependent
		/// isCustomDuration bindings refresh.
		/// </summary>
		private void SetDurationMode(int value)
		{
			WillChangeValue("durationMode");
			DurationMode = value;
			DidChangeValue("durationMode");
		}

		/// <summary>
		/// Does nothing before a dialog host exists; LoadView calls it again at the end.
		/// </summary>
		private void SetOKButtonState()
		{
			if (DialogHost != null)
			{
				PamCheckoutReasonMode? reasonMode = checkOutInformation?.CheckoutReasonMode ?? PamCheckoutReasonMode.NoReasonRequired;

				// Data sources without reason-mode support always require a reason.
				reasonMode = pamDataSource.IsCheckoutReasonModeSupported ? reasonMode : PamCheckoutReasonMode.MandatoryReason;

				PamCheckoutApprovalMode approvalMode = checkOutInformation?.CheckoutApprovalMode ?? PamCheckoutApprovalMode.NoApproval;
				PamCheckoutTicketNumberMode ticketMode = checkOutInformation?.CheckoutTicketNumberMode ?? PamCheckoutTicketNumberMode.NoTicketNumberRequired;

				bool hasReason = (reasonMode != PamCheckoutReasonMode.MandatoryReason || !string.IsNullOrEmpty(Reason));
				// An approver is needed only when approval is required and this is not a grant.
				bool hasApprover = (isForGrantCheckout || approvalMode != PamCheckoutApprovalMode.ApprovalRequired || SelectedApprover != null);
				bool hasReader = (!isForGrantCheckout || SelectedReader != null);
				// Both ticket branches reduce to "mode not mandatory or ticket non-empty",
				// whatever the service type.
				bool hasTicketNumber = ticketMode != PamCheckoutTicketNumberMode.MandatoryTicketNumber || (!string.IsNullOrEmpty(TicketNumber) && dataSourceSettings.TicketingServiceType != TicketingServiceType.None) || (dataSourceSettings.TicketingServiceType == TicketingServiceType.None && !string.IsNullOrEmpty(TicketNumber));

				DialogHost.OKButton.Enabled = hasReason && hasApprover && hasReader && hasTicketNumber;
			}
		}

		/// <summary>
		/// The parameter shadows the field of the same name; elevation needs data source support,
		/// settings and at least one authorized group.
		/// </summary>
		private bool ShowAdJitElevation(PamEntryNextAction checkOutInformation)
		{
			if (!pamDataSource.IsJitElevationSupported || checkOutInformation?.JitElevationSettings == null) return false;
			if (checkOutInformation?.JitElevationSettings?.AuthorizedGroups == null || checkOutInformation?.JitElevationSettings?.AuthorizedGroups.Length == 0) return false;

			return true;
		}

		/// <summary>
		/// NSObject so popup bindings can read Text through the exported "text" key; Value is
		/// compared with DurationMode.
		/// </summary>
		private class DurationModeItem : NSObject
		{
			public DurationModeItem(int value, string text)
			{
				Value = value;
				Text = text;
			}

			[Export("text")]
			public string Text { get; }

			public int Value { get; }
		}

		/// <summary>
		/// Wraps a user summary for binding; the exported name is what the approver and reader
		/// popups display.
		/// </summary>
		private class PamUser : NSObject
		{
			public PamUser(PamUserSummary pamUserSummary)
			{
				PamUserAccountApprover = pamUserSummary;
			}

			public Guid ID => PamUserAccountApprover.ID;

			[Export("name")]
			public string Name
			{
				get
				{
					// A null summary shows as an empty name.
					if (PamUserAccountApprover == null)
					{
						return string.Empty;
					}

					// The full name is trimmed first; e.g. full name "Admin User" and username
					// "admin" display as "Admin User (admin)", while a blank full name shows just
					// "admin".
					string fullName = PamUserAccountApprover.FullName?.Trim();
					if (string.IsNullOrEmpty(fullName))
					{
						return PamUserAccountApprover.Username;
					}

					return fullName + " (" + PamUserAccountApprover.Username + ")";
				}
			}

			public PamUserSummary PamUserAccountApprover { get; private set; }
		}
	}
}
