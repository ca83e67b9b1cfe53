/*
 * Provides the settings page for alarm data entries: a view with no behaviour of its own and a
 * controller that edits a list of alarm values through an array controller shown in a table. The
 * Add, Edit and View buttons each open EditAlarmValueViewController as a sheet on the selected or
 * new value. Of these, only Add looks at the dialog result. On OK, data-entry changes are
 * committed when the connection has an Alarm type info.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Mac.Console;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Main;
using Foundation;
using SparkleLib;
using System.Linq;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{    
	[Register("AlarmDataEntrySettingsView")]
	public class AlarmDataEntrySettingsView : BaseView
	{
		public AlarmDataEntrySettingsView (IntPtr handle) : base (handle) {}

		[Export("initWithCoder:")]
		public AlarmDataEntrySettingsView (NSCoder coder) : base (coder) {}

		void DisposeUIElements () {}
	}

	[Register("AlarmDataEntrySettingsViewController")]
	[EditorForTypeDescriptor(typeof(DataEntryAlarmConnectionTypeDescriptor))]
	public class AlarmDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		public AlarmDataEntrySettingsViewController (IntPtr handle) : base (handle) {}

		[Export("initWithCoder:")]
		public AlarmDataEntrySettingsViewController (NSCoder coder) : base (coder) {}

		public AlarmDataEntrySettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, NibHelper.ControllerName("AlarmDataEntrySettingsView"), NSBundle.MainBundle)
		{}

		public new AlarmDataEntrySettingsView View => (AlarmDataEntrySettingsView)base.View;

		#region UI Elements		
		[Outlet]		
		NSArrayController acAlarms { get; set; }	


		[Outlet]		
		NSTableView tvAlarms { get; set; }	
		#endregion	

		#region UI Actions

		[Action("butAddClick:")]
		void butAddClick(NSObject sender)
		{
			// The new value is passed with both flags true, while Edit passes false, true and View
			// passes false, false.
			var value = new DataEntryAlarmValueModel(new DataEntryAlarmValue());
			var f = new EditAlarmValueViewController(value, true, true, this.ConnectionModel.Connection);
			var result = DialogHelper.RunSheetForController(f);
			// If the sheet is cancelled, the new value is dropped and the list is left unchanged.
			if (result != System.Windows.Forms.DialogResult.OK)
				return;
			
			this.acAlarms.AddObject(value);
		}


		[Action("butEditClick:")]
		void butEditClick(NSObject sender)
		{
			// Saved before the sheet opens and restored after the reload, so the same row stays
			// selected.
			var selectedIndex = this.acAlarms.SelectionIndex;
			if (this.acAlarms.SelectedObjects == null || this.acAlarms.SelectedObjects.Length == 0)
				return;
			            
			// The selected model is edited in place and the result is not checked, so the table is
			// reloaded whichever way the sheet closes.
			var f = new EditAlarmValueViewController((DataEntryAlarmValueModel)this.acAlarms.SelectedObjects[0], false, true, this.ConnectionModel.Connection);
			var result = DialogHelper.RunSheetForController(f);			

            this.tvAlarms.ReloadData();
			this.acAlarms.SelectionIndex = selectedIndex;
		}


		[Action("butRemoveClick:")]
		void butRemoveClick(NSObject sender)
		{
			// Removes every selected row in one call.
			NSIndexSet selectedIndex = this.acAlarms.SelectionIndexes;
			this.acAlarms.Remove(selectedIndex);
		}


		[Action("butViewClick:")]
		void butViewClick(NSObject sender)
		{
			if (this.acAlarms.SelectedObjects == null || this.acAlarms.SelectedObjects.Length == 0)
				return;

			var f = new EditAlarmValueViewController((DataEntryAlarmValueModel)this.acAlarms.SelectedObjects[0], false, false, this.ConnectionModel.Connection);
			var result = DialogHelper.RunSheetForController(f);			
		}
		#endregion

		public override bool OnBeforeOKClick()
		{
			// With no Alarm type info, OK is accepted at once and both the commit and the base
			// check are skipped.
			var info = this.ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(t => t.DataEntryConnectionType == DataEntryConnectionType.Alarm);
			if (info == null)
				return true;

			// Changes are committed before the base check runs.
			var valid = this.ConnectionModel.DataEntry.CommitChanges();
			
			return base.OnBeforeOKClick();
		}

		//==========================================================
		// UIElements
		//==========================================================

		void DisposeUIElements ()
		{
			// Each outlet is disposed and cleared, so a repeated call does nothing.
			if (acAlarms != null) {
				acAlarms.Dispose ();
				acAlarms = null;
			}
			if (tvAlarms != null) {
				tvAlarms.Dispose ();
				tvAlarms = null;
			}
		}
	}
}
