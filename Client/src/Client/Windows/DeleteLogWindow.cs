/*
 * Modal dialog that deletes local log entries in one of three modes chosen by radio buttons: all
 * logs, the log identifiers passed in by the caller, or a custom filter by log type and date
 * range. Start and end dates live in fields and are shown as button labels. A single popover
 * calendar edits either date, and OnCalendarClose tells which one by checking the button the
 * popover is anchored to. Toggle and change handlers only adjust widget sensitivity and
 * visibility. The filter is built from the widgets only once Delete is confirmed.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources.Filters;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
	public class DeleteLogWindow : BaseModalDialog
	{
		public DeleteLogWindow(List<string> selectedLogs)
			: this(selectedLogs, BuilderHelper.CreateBuilder())
		{
		}

		private DeleteLogWindow(List<string> selectedLogs, Builder builder)
			: base(builder.GetRawOwnedObject(nameof(DeleteLogWindow)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.selectedLogs = selectedLogs;

			this.butMinDate.Label = this.startDate.ToShortDateString();
			this.butMaxDate.Label = this.endDate.ToShortDateString();

			this.cbDate.PopulateLocalized<DateRangeSelectionType>(value => value == DateRangeSelectionType.Between);
		}

		private void OnDelete(object sender, EventArgs args)
		{
			// Declining the confirmation returns before any deletion and without a response, so
			// the dialog stays open.
			if (!UIManager.ShowConfirmationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouReallyWantToDeleteSelectedLogs, false))
			{
				return;
			}

			if (this.radDeleteAll.Active == true)
			{
				LocalLogManager.DeleteAllLogs();
			}
			else if (this.radDeleteSelection.Active == true)
			{
				LocalLogManager.DeleteSelectedLogs(this.selectedLogs);
			}
			else
			{
				// The type defaults to Between, so when the date box is unchecked or the combo has
				// no active row, DeleteLogs still receives Between; with chkDate off, neither
				// filter date is set.
				var filter = new LocalLogFilter();
				var type = DateRangeSelectionType.Between;

				// Each checked type box adds its LocalLogType as an int to filter.Type, so
				// checking Debug and Error yields a list of those two values.
				if (this.chkDebug.Active == true)
				{
					filter.Type.Add((int)LocalLogType.Debug);
				}

				if (this.chkError.Active == true)
				{
					filter.Type.Add((int)LocalLogType.Error);
				}

				if (this.chkErrorSilent.Active == true)
				{
					filter.Type.Add((int)LocalLogType.ErrorSilent);
				}

				if (this.chkInfo.Active == true)
				{
					filter.Type.Add((int)LocalLogType.Information);
				}

				if (this.chkDate.Active == true)
				{
					filter.StartDate = this.startDate;

					if (this.cbDate.GetActiveIter(out var iter))
					{
						// Column 1 of dateStore holds the DateRangeSelectionType value for each
						// combo row.
						type = (DateRangeSelectionType)this.dateStore.GetValue(iter, 1);
					}

					// Only Between uses the end date; any other range type sends StartDate alone.
					if (type == DateRangeSelectionType.Between)
					{
						filter.EndDate = this.endDate;
					}
				}

				LocalLogManager.DeleteLogs(filter, type);
			}

			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		private void OnRadioToggle(object sender, EventArgs args)
		{
			// Sensitivity follows whether the sender is radCustom, not the sender's Active state;
			// both frames get the same value.
			this.frameDate.Sensitive = this.frameType.Sensitive = sender == this.radCustom;
		}

		private void OnDateToggle(object sender, EventArgs args)
		{
			// Every widget in the sgDate size group follows the date checkbox, so unchecking it
			// greys out the combo and both date buttons together.
			this.sgDate.Widgets.ForEach(widget => widget.Sensitive = this.chkDate.Active);
		}

		private void OnDateChange(object sender, EventArgs args)
		{
			if (!this.cbDate.GetActiveIter(out var iter))
			{
				return;
			}

			// Widgets in sgDateMax are shown only while the active row's type is Between and are
			// hidden for any other type.
			this.sgDateMax.Widgets.ForEach(widget => widget.Visible = (DateRangeSelectionType)this.dateStore.GetValue(iter, 1) == DateRangeSelectionType.Between);
		}

		private void OnMinDate(object sender, EventArgs args)
		{
			// The calendar is seeded with the current start date, and the popover is anchored to
			// the min button; OnCalendarClose later reads that anchor to decide which date to
			// store.
			this.calDateSelection.Date = this.startDate;
			this.popDateSelection.RelativeTo = this.butMinDate;
			this.popDateSelection.Show();
		}

		private void OnMaxDate(object sender, EventArgs args)
		{
			// Same as OnMinDate, but the calendar is seeded with the end date and anchored to the
			// max button.
			this.calDateSelection.Date = this.endDate;
			this.popDateSelection.RelativeTo = this.butMaxDate;
			this.popDateSelection.Show();
		}

		private void OnCalendarClose(object sender, EventArgs args)
		{
			// Any anchor other than butMaxDate is treated as the start date.
			if (this.popDateSelection.RelativeTo == this.butMaxDate)
			{
				this.endDate = this.calDateSelection.Date;
				this.butMaxDate.Label = this.endDate.ToShortDateString();
			}
			else
			{
				this.startDate = this.calDateSelection.Date;
				this.butMinDate.Label = this.startDate.ToShortDateString();
			}

			this.popDateSelection.Hide();

		}

		#region Fields & Properties

		[Builder.Object] private readonly RadioButton radDeleteAll = default;
		[Builder.Object] private readonly RadioButton radDeleteSelection = default;
		[Builder.Object] private readonly RadioButton radCustom = default;
		[Builder.Object] private readonly Frame frameType = default;
		[Builder.Object] private readonly CheckButton chkDebug = default;
		[Builder.Object] private readonly CheckButton chkError = default;
		[Builder.Object] private readonly CheckButton chkErrorSilent = default;
		[Builder.Object] private readonly CheckButton chkInfo = default;
		[Builder.Object] private readonly Frame frameDate = default;
		[Builder.Object] private readonly CheckButton chkDate = default;
		[Builder.Object] private readonly ComboBox cbDate = default;
		[Builder.Object] private readonly ListStore dateStore = default;
		[Builder.Object] private readonly Button butMinDate = default;
		[Builder.Object] private readonly Button butMaxDate = default;
		[Builder.Object] private readonly SizeGroup sgDate = default;
		[Builder.Object] private readonly SizeGroup sgDateMax = default;
		[Builder.Object] private readonly Popover popDateSelection = default;
		[Builder.Object] private readonly Calendar calDateSelection = default;
		private readonly List<string> selectedLogs;

		/// <summary>
		/// Both dates start as today's date, which the constructor shows on the two buttons.
		/// </summary>
		private DateTime startDate = DateTime.Today;
		private DateTime endDate = DateTime.Today;

		#endregion
	}
}
