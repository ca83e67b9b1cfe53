/*
 * Builds a dialog that asks for a reason and, when the supplied prerequisites require it, a
 * ticketing system and number. The prerequisites decide the reason control. It is a plain text
 * field when no reasons are predefined, an editable combo box when predefined reasons allow free
 * text, and otherwise a pop-up limited to the list. Controls write through bindings into the
 * exported properties, whose setters are private, so callers can only read the results. Observing
 * the reason key keeps OK enabled only while any required reason is filled in.
 */
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client
{
	public partial class CyberArkAskOptionsViewController : BaseViewController
	{
		private readonly CyberArkPrerequisites prerequisites;

		private string[] availableReasons;
		private string[] availableTicketingSystems;
		private string reason;
		private string ticketingSystem;
		private string ticketNumber;

		public CyberArkAskOptionsViewController(CyberArkPrerequisites prerequisites)
		{
			this.prerequisites = prerequisites;
		}

		public CyberArkAskOptionsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}

		public CyberArkAskOptionsViewController(NSCoder coder) : base(coder)
		{
		}

		public CyberArkAskOptionsViewController(ConnectionEngine engine, string nibName, NSBundle bundle) : base(engine, nibName, bundle)
		{
		}

		/// <summary>
		/// Set only through the binding from the reason control. Its change notifications also
		/// drive SetControlStates through the observer registered in LoadView.
		/// </summary>
		[Export("reason")]
		public string Reason
		{
			get => this.reason;
			private set
			{
				WillChangeValue("reason");
				this.reason = value;
				DidChangeValue("reason");
			}
		}

		[Export("ticketingSystem")]
		public string TicketingSystem
		{
			get => this.ticketingSystem;
			private set
			{
				WillChangeValue("ticketingSystem");
				this.ticketingSystem = value;
				DidChangeValue("ticketingSystem");
			}
		}

		[Export("ticketNumber")]
		public string TicketNumber
		{
			get => this.ticketNumber;
			private set
			{
				WillChangeValue("ticketNumber");
				this.ticketNumber = value;
				DidChangeValue("ticketNumber");
			}
		}

		/// <summary>
		/// Private but exported, so the pop-up or combo box can bind its content list to it by key.
		/// </summary>
		[Export("availableReasons")]
		private string[] AvailableReasons
		{
			get => this.availableReasons;
			set
			{
				WillChangeValue("availableReasons");
				this.availableReasons = value;
				DidChangeValue("availableReasons");
			}
		}

		[Export("availableTicketingSystems")]
		private string[] AvailableTicketingSystems
		{
			get => this.availableTicketingSystems;
			set
			{
				WillChangeValue("availableTicketingSystems");
				this.availableTicketingSystems = value;
				DidChangeValue("availableTicketingSystems");
			}
		}

		public override void LoadView()
		{
			base.LoadView();

			var grid = new UIGrid(this.Class.Name);

			var box = grid.CreateBox(UIResources.lblGeneral);

			// A null prerequisites, a null reason section or a non-required reason all give the
			// label for an optional reason.
			var lblReason = new UILabelCell(this.prerequisites?.Reason?.Required == true ? UIResources.lblReason : UIResources.lblReasonOptional, 140, true);

			UICell reasonCell;
			// With no prerequisites, no reason section or an empty predefined list, any typed text
			// is accepted.
			if (this.prerequisites?.Reason == null || this.prerequisites.Reason.PreDefinedReasons.Count == 0)
			{
				var txtReason = new UITextFieldCell(200);
				txtReason.NativeTextField.Bind("value", this, "reason", new BindingOptions{ContinuouslyUpdatesValue = true});

				reasonCell = txtReason;
			}
			else
			{
				this.AvailableReasons = this.prerequisites.Reason.PreDefinedReasons.ToArray();
				// Free text allowed: the combo box offers the list but also takes typed values.
				// Otherwise the pop-up restricts the choice to the list.
				if (this.prerequisites.Reason.AllowFreeText)
				{
					var cboReason = new UIComboBoxCell(200);
					cboReason.NativeComboBox.Bind("contentValues", this, "availableReasons");
					cboReason.NativeComboBox.Bind("value", this, "reason", new BindingOptions { ContinuouslyUpdatesValue = true });

					reasonCell = cboReason;
				}
				else
				{
					var cboReason = new UIPopUpButtonCell(200);
					cboReason.NativeButton.Bind("contentValues", this, "availableReasons");
					// The single-space placeholder shows a blank entry while reason is null,
					// instead of picking a value.
					cboReason.NativeButton.Bind("selectedValue", this, "reason", new BindingOptions {NullPlaceholder = " " });

					reasonCell = cboReason;
				}
			}

			// The Initial option calls SetControlStates right away, so OK starts disabled when a
			// reason is required and empty. It is then called again on every change of reason.
			this.ObservingHandler.StartObserving(this, "reason", NSKeyValueObservingOptions.Initial, this.SetControlStates);
			box.CreateStandardRow(lblReason, reasonCell);

			// A null prerequisites skips the ticket section through the null-conditional. Once
			// prerequisites is set, Ticketing must not be null.
			if (this.prerequisites?.Ticketing.Required == true)
			{
				var ticketBox = grid.CreateBox(UIResources.lblTicketInformation);

				this.AvailableTicketingSystems = this.prerequisites.Ticketing.TicketingSystems.ToArray();
				// Preselects the first system so the pop-up starts on a listed entry. An empty
				// list yields an empty string rather than null.
				this.TicketingSystem = this.AvailableTicketingSystems.FirstOrDefault() ?? string.Empty;

				var lblTicketingSystem = new UILabelCell(UIResources.lblTicketingSystem, 140, true);
				var cboTicketingSystems = new UIPopUpButtonCell(200);
				cboTicketingSystems.NativeButton.Bind("contentValues", this, "availableTicketingSystems");
				cboTicketingSystems.NativeButton.Bind("selectedValue", this, "ticketingSystem");
				ticketBox.CreateStandardRow(lblTicketingSystem, cboTicketingSystems);

				var lblTicketNumber = new UILabelCell(UIResources.lblTicketNumber, 140, true);
				var txtTicketNumber = new UITextFieldCell(200);
				// Without continuous updates, the number is committed only when editing ends.
				txtTicketNumber.NativeTextField.Bind("value", this, "ticketNumber");
				ticketBox.CreateStandardRow(lblTicketNumber, txtTicketNumber);
			}

			// The size is taken from the grid's minimum size before the grid is embedded in the
			// view.
			this.View.PreferredSize = grid.GetMinimumSize();
			grid.EmbedUnder(this.View);
		}

		private void SetControlStates()
		{
			var dialogHost = this.DialogHost;
			if (dialogHost != null)
			{
				// Example: with Reason.Required true and Reason empty, OK is disabled; with no
				// reason section, a non-required reason or any non-empty text, it is enabled. The
				// host check means nothing happens when no dialog host is attached.
				dialogHost.OKButton.Enabled = this.prerequisites?.Reason == null || !this.prerequisites.Reason.Required || !string.IsNullOrEmpty(this.Reason);
			}
		}
	}
}
