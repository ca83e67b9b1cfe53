/*
 * Builds the security page of the data source settings as one grid holding two titled boxes. The
 * first box has five checkboxes for security flags. The second handles time-based usage: popups
 * for days, time and time zone, seven weekday checkboxes, and a start/end time row. Controls are
 * bound by key through Cocoa bindings, most of them to this controller. Two key-value observers on
 * DataSourceSettingsModel show or hide the weekday rows and the start/end row to match the chosen
 * day and hour modes, and the Initial option applies that visibility as soon as each observer is
 * registered.
 */
using System.Collections.Generic;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.UIGrid;
using Foundation;
using PassMan.Business;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourceSettingsSecurityViewController : BgalvoTecSourceSettingsViewController
	{
		/// <summary>
		/// These are widths passed to the cell constructors: 120 for each time picker, 100 for the
		/// label column and 220 for each popup.
		/// </summary>
		private const int DateTimePickerSize = 120;
		private const int GridLabelsWidth = 100;
		private const int GridPopup = 220;

		// Row that must be shown when the time based usage hours are set to specific hours
		private UIRow _singleRow;
		
		// Rows that must be shown when the time based usage days are set to selected days of the week
		private readonly List<UIRow> _dayRows = new List<UIRow>();

		/// <summary>
		/// Parameterless constructor; LoadView builds the whole view in code.
		/// </summary>
		public DataSourceSettingsSecurityViewController()
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		public override void LoadView()
		{
			View = new BaseView();

			// The grid is named after the Objective-C runtime class name of this instance.
			var uigrid = new UIGrid.UIGrid(this.Class.Name);

			CreateSecurityBox(uigrid);
			CreateTimeBasedUsageBox(uigrid);

			// EmbedUnder places the grid inside the BaseView assigned above, so View must be set
			// before this call.
			uigrid.EmbedUnder(View);
		}

		private void CreateSecurityBox(UIGrid.UIGrid uigrid)
		{
			var box = uigrid.CreateBox(Properties.UIResources.gbSecurity);

			var lockedDefault = new UICheckBoxCell(Properties.UIResources.lblIsLockedDownByDefault);
			// Each key comes from nameof on DataSourceSettings, which yields only the property
			// name, and is bound on this controller rather than on a settings object.
			lockedDefault.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettings.IsCredentialSecurityDefault));

			var forceTwoFactorAuth = new UICheckBoxCell(Properties.UIResources.lblForceDataSourceTwoFactor);
			forceTwoFactorAuth.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettings.ForceTwoFactorAuth));

			var resolvedSSOInOverview = new UICheckBoxCell(Properties.UIResources.lblResolveCredentialsInOverview);
			resolvedSSOInOverview.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettings.ResolvedSSOInOverview));

			var useLegacySecurity = new UICheckBoxCell(Properties.UIResources.lblUseLegacySecurity);
			useLegacySecurity.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettings.UseLegacyDataSourceSecurity));

			var hide = new UICheckBoxCell(Properties.UIResources.lblHidePortInRDP);
			hide.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettings.HideRdpPort));

			// Each CreateCheckboxRow call adds one row holding the given checkbox; the returned
			// rows are not used afterwards.
			var rowLocked = box.CreateCheckboxRow(lockedDefault);
			var rowForceTwoFactorAuth = box.CreateCheckboxRow(forceTwoFactorAuth);
			var resolvedSSORow = box.CreateCheckboxRow(resolvedSSOInOverview);
			var useLegacyDataSourceSecurityRow = box.CreateCheckboxRow(useLegacySecurity);
			var hidePort = box.CreateCheckboxRow(hide);
		}

		private void CreateTimeBasedUsageBox(UIGrid.UIGrid uigrid)
		{
			var box = uigrid.CreateBox(Properties.UIResources.gbTimeBasedUsage);

			var row0a = new UIPopUpButtonCell(GridPopup);
			// All three popups bind Enabled to AllowTimeBasedUsage on this
			// controller, which ties each popup to that flag.
			row0a.NativeButton.Bind(AppkitConstants.Enabled, this, nameof(DataSourceSettingsModel.AllowTimeBasedUsage));
			// ContentValues fills the popup from the list key, and SelectedObject binds the chosen
			// entry two-way, so the popup both shows and changes the days mode.
			row0a.NativeButton.Bind(AppkitConstants.ContentValues, this, nameof(DataSourceSettingsModel.TimeBasedUsageDaysList));
			row0a.NativeButton.Bind(AppkitConstants.SelectedObject, this, nameof(DataSourceSettingsModel.DataSourceSettingsTimeBasedUsageDays));

			// Fill the first row of the dialog
			var label0 = new UILabelCell(Properties.UIResources.lblDays, GridLabelsWidth, true);
			var row0 = box.CreateStandardRow(label0, row0a);

			// Days Per Week

			var checkSunday = new UICheckBoxCell(Properties.UIResources.lblSunday);
			checkSunday.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.TimeBasedUsageSunday));
			// The leading UISpaceCell is 100 wide, the same as the label column, so each weekday
			// checkbox lines up under the popup rather than under the Days label.
			var rowSunday = box.CreateCheckboxRow(new UISpaceCell(GridLabelsWidth), checkSunday);

			var checkMonday = new UICheckBoxCell(Properties.UIResources.lblMonday);
			checkMonday.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.TimeBasedUsageMonday));
			var rowMonday = box.CreateCheckboxRow(new UISpaceCell(GridLabelsWidth), checkMonday);

			var checkTuesday = new UICheckBoxCell(Properties.UIResources.lblTuesday);
			checkTuesday.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.TimeBasedUsageTuesday));
			var rowTuesday = box.CreateCheckboxRow(new UISpaceCell(GridLabelsWidth), checkTuesday);

			var checkWednesday = new UICheckBoxCell(Properties.UIResources.lblWednesday);
			checkWednesday.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.TimeBasedUsageWednesday));
			var rowWednesday = box.CreateCheckboxRow(new UISpaceCell(GridLabelsWidth), checkWednesday);

			var checkThursday = new UICheckBoxCell(Properties.UIResources.lblThursday);
			checkThursday.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.TimeBasedUsageThursday));
			var rowThursday = box.CreateCheckboxRow(new UISpaceCell(GridLabelsWidth), checkThursday);

			var checkFriday = new UICheckBoxCell(Properties.UIResources.lblFriday);
			checkFriday.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.TimeBasedUsageFriday));
			var rowFriday = box.CreateCheckboxRow(new UISpaceCell(GridLabelsWidth), checkFriday);

			var checkSaturday = new UICheckBoxCell(Properties.UIResources.lblSaturday);
			checkSaturday.NativeButton.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.TimeBasedUsageSaturday));
			var rowSaturday = box.CreateCheckboxRow(new UISpaceCell(GridLabelsWidth), checkSaturday);

			// Sunday through Saturday are collected here so the days observer can toggle all seven
			// rows together.
			_dayRows.Add(rowSunday);
			_dayRows.Add(rowMonday);
			_dayRows.Add(rowTuesday);
			_dayRows.Add(rowWednesday);
			_dayRows.Add(rowThursday);
			_dayRows.Add(rowFriday);
			_dayRows.Add(rowSaturday);

			// Time

			var row1a = new UIPopUpButtonCell(GridPopup);
			row1a.NativeButton.Bind(AppkitConstants.Enabled, this, nameof(DataSourceSettingsModel.AllowTimeBasedUsage));
			row1a.NativeButton.Bind(AppkitConstants.ContentValues, this, nameof(DataSourceSettingsModel.TimeBasedUsageTimesList));
			row1a.NativeButton.Bind(AppkitConstants.SelectedObject, this, nameof(DataSourceSettingsModel.DataSourceSettingsTimeBasedUsageHours));

			// Fill the second Row
			var label1 = new UILabelCell(Properties.UIResources.lblTime, GridLabelsWidth, true);
			var row1 = box.CreateStandardRow(label1, row1a);

			// Fill the third row of the dialog
			var dateCellStart = new UIDatePickerCell(DateTimePickerSize, NSDatePickerElementFlags.HourMinuteSecond);
			// Both pickers show only hours, minutes and seconds, and each is 120 wide.
			dateCellStart.NativePicker.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.DataSourceTimeBasedUsageStart));
            
			var dateCellEnd = new UIDatePickerCell(DateTimePickerSize, NSDatePickerElementFlags.HourMinuteSecond);
			dateCellEnd.NativePicker.Bind(AppkitConstants.NSValue, this, nameof(DataSourceSettingsModel.DataSourceTimeBasedUsageEnd));

			// The start/end row is kept in a field because the hours observer changes its
			// visibility later.
			_singleRow = box.CreateStandardRow(new UILabelCell(Properties.UIResources.lblStart, GridLabelsWidth, true), dateCellStart, new UILabelCell(Properties.UIResources.lblEnd, GridLabelsWidth, true), dateCellEnd);

			// Fill the fourth row of the dialog
			var row2a = new UIPopUpButtonCell(GridPopup);
			row2a.NativeButton.Bind(AppkitConstants.Enabled, this, nameof(DataSourceSettingsModel.AllowTimeBasedUsage));
			row2a.NativeButton.Bind(AppkitConstants.ContentValues, this, nameof(DataSourceSettingsModel.TimeBasedUsageTimeZonesList));
			row2a.NativeButton.Bind(AppkitConstants.SelectedObject, this, nameof(DataSourceSettingsModel.DataSourceTimeBasedUsageTimeZone));
			// The time-zone popup follows the same pattern as the other two: enabled by the usage
			// flag, items from the zone list, and the selection bound two-way.
			var row2 = box.CreateStandardRow(new UILabelCell(Properties.UIResources.lblTimeZone, GridLabelsWidth, true), row2a);

			// Initial makes the callback run once right away, inside StartObserving, so _dayRows
			// must already be filled at this point; every later change to the days key runs it
			// again.
			ObservingHandler.StartObserving(DataSourceSettingsModel, "DataSourceSettingsTimeBasedUsageDays", NSKeyValueObservingOptions.Initial, (s, o, a) =>
			{
				// Example: with WeeklySelectedDays all seven rows become visible, and any other
				// mode hides all seven at once.
				_dayRows.ForEach(row => row.Visible = DataSourceSettingsModel.DataSourceSettings.TimeBasedUsageDays == TimeBasedConnectionUsageDays.WeeklySelectedDays);
			});

			// This observer also fires immediately, so _singleRow must be assigned before this
			// call, or the callback would dereference null.
			ObservingHandler.StartObserving(DataSourceSettingsModel, "DataSourceSettingsTimeBasedUsageHours", NSKeyValueObservingOptions.Initial, (s, o, a) =>
			{
				// Only SpecificHours shows the start/end pickers; every other hours mode hides
				// them.
				_singleRow.Visible = DataSourceSettingsModel.DataSourceSettings.TimeBasedUsageHours == TimeBasedConnectionUsageHours.SpecificHours;
			});
        }
	}
}
