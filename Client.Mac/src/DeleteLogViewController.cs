/*
 * Drives a dialog that deletes local log entries in one of three modes chosen by radio buttons:
 * everything, the strings passed to the constructor, or entries matching a type and date filter.
 * AwakeFromNib labels the dialog, fills the date-range pop-up with the DateRangeSelectionType
 * names and wires the date checkbox and pop-up handlers. rbChanged keeps the radio buttons
 * exclusive and enables or disables the filter controls through SetLogsSelectedState. On OK,
 * OnBeforeOKClick asks for confirmation, reads the controls and calls the matching LocalLogManager
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.DataSources.Filters;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DeleteLogViewController : BaseViewController
    {
		/// <summary>
		/// Strings handed to the list constructor, used only when the delete-selection button is
		/// on; it stays null when the controller is built from a handle or a coder.
		/// </summary>
		readonly List<string> _selectedLogs;

		#region Constructors

		/**
         * Called when created from unmanaged code
         */
		public DeleteLogViewController(IntPtr handle) : base(handle)
		{
            
		}
        
		/**
         * Called when created directly from a XIB file
         */
        [Export("initWithCoder:")]
		public DeleteLogViewController(NSCoder coder) : base(coder)
		{
            
		}


		/**
         * Call to load from the XIB/NIB file
         */
		public DeleteLogViewController(List<string> selectedLogs) : base("DeleteLogView", NSBundle.MainBundle)
		{
			// The caller's list object itself is kept, so changes the caller makes to it before OK
			// is clicked are what gets deleted.
			this._selectedLogs = selectedLogs;
		}

		#endregion

		#region Properties

		///shadows NSViewController.View
		public new DeleteLogView View
		{
			get { return (DeleteLogView) base.View; }
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.DialogHost.OKButton.Title = UIResources.lblDelete;
			this.hvHeader.NSImage = ImageResources.RibbonCleanUpLogsLarge.ToNSImage();
			this.hvHeader.Title = UIResources.FrmDeleteLocalLog_WizardTitle;

			this.cbDate.RemoveAllItems();
			// The items are the enum member names in declaration order. Their titles are compared
			// with enum ToString results, and OnBeforeOKClick casts the selected index back to
			// DateRangeSelectionType, so the items must stay these names in this order. Index 1 is
			// selected at start.
			string[] enumList = Enum.GetNames(typeof(DateRangeSelectionType));
			this.cbDate.AddItems(enumList);
			this.cbDate.SelectItem((IntPtr)1);

			this.chkDate.Activated += (object sender, EventArgs e) =>
			{
				this.chkDateActivated(sender, e);
			};

			this.cbDate.Activated += (object sender, EventArgs e) =>
			{
				this.cbDateActivated(sender, e);
			};

        }

        public override bool OnBeforeOKClick()
        {
            // Unless the user answers Yes, nothing is deleted and false is returned.
            if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteSelectedLogs) != System.Windows.Forms.DialogResult.Yes)
	            return false;
			
            // One radio button is expected to be on; if none is, nothing is deleted but true is
            // still returned.
            if (this.rbDeleteAll.State == NSCellStateValue.On)
            {
                LocalLogManager.DeleteAllLogs();
            }

            else if (this.rbDeleteSelection.State == NSCellStateValue.On)
            {
				LocalLogManager.DeleteSelectedLogs(this._selectedLogs);
            }

            else if (this.rbCustom.State == NSCellStateValue.On)
            {
                // currentEntry stays Custom unless the date box is checked; each checked type box
                // adds its LocalLogType value as an int to filter.Type.
                LocalLogFilter filter = new LocalLogFilter();
                DateRangeSelectionType currentEntry = DateRangeSelectionType.Custom;

                if (this.chkDebug.State == NSCellStateValue.On)
                {
	                filter.Type.Add((int)LocalLogType.Debug);
                }

                if (this.chkError.State == NSCellStateValue.On)
                {
	                filter.Type.Add((int) LocalLogType.Error);
                }

				if (this.chkErrorSilent.State == NSCellStateValue.On)
                {
	                filter.Type.Add((int) LocalLogType.ErrorSilent);
                }

				if (this.chkInfo.State == NSCellStateValue.On)
                {
	                filter.Type.Add((int) LocalLogType.Info);
                }

                // With the date box on, dpMin always sets StartDate, while dpMax sets EndDate only
                // for Between. The selected index then replaces Custom: picking the item at index
                // 1 yields the enum member whose value is 1.
                if (this.chkDate.State == NSCellStateValue.On)
                {
                    filter.StartDate = this.dpMin.DateValue.ToDateTime();

                    if (this.cbDate.TitleOfSelectedItem == DateRangeSelectionType.Between.ToString())
                    {
                        filter.EndDate = this.dpMax.DateValue.ToDateTime();
                    }

                    currentEntry = (DateRangeSelectionType)this.cbDate.IndexOfSelectedItem;
                }
                 
                LocalLogManager.DeleteLogs(filter, currentEntry);
            }

			return true;
        }

        private void cbDateActivated(object sender, EventArgs e)
        {
            // Before and On need a single date, so the "to" label and dpMax are hidden; any other
            // choice, Between included, shows them again.
            if (this.cbDate.TitleOfSelectedItem == DateRangeSelectionType.Before.ToString() || this.cbDate.TitleOfSelectedItem == DateRangeSelectionType.On.ToString())
            {
                this.txtTo.Hidden = true;
                this.dpMax.Hidden = true;
            }
            else
            {
                this.txtTo.Hidden = false;
                this.dpMax.Hidden = false;
            }
        }

        /// <summary>
        /// Turns the filter controls on only for custom mode; the date pop-up and pickers
        /// additionally need the date box checked, so returning to custom mode with the box
        /// unchecked leaves them disabled.
        /// </summary>
        private void SetLogsSelectedState(bool state)
        {
            this.chkDebug.Enabled = state;
            this.chkError.Enabled = state;
            this.chkErrorSilent.Enabled = state;
			this.chkInfo.Enabled = state;
            this.chkDate.Enabled = state;
            bool dateEnabled = state && this.chkDate.State == NSCellStateValue.On;
            this.cbDate.Enabled = dateEnabled;
            this.dpMin.Enabled = dateEnabled;
            this.dpMax.Enabled = dateEnabled;
        }

        private void chkDateActivated(object sender, EventArgs e)
        {
            // Unlike SetLogsSelectedState, this does not look at the radio buttons; it relies on
            // chkDate being disabled outside custom mode.
            if (this.chkDate.State == NSCellStateValue.On)
            {
                this.cbDate.Enabled = true;
                this.dpMin.Enabled = true;
	            this.dpMax.Enabled = true;
            }
            else
            {
                this.cbDate.Enabled = false;
                this.dpMin.Enabled = false;
                this.dpMax.Enabled = false;
            }
        }

        partial void rbChanged(NSObject sender)
        {
            // The sender's Tag picks the mode: 0 deletes all, 2 is custom, and 1 or any other tag
            // deletes the selection. Each branch switches the other two buttons off itself.
            // Example: clicking the button tagged 2 turns rbCustom on, the other two off, and
            // enables the filter controls.
            long tag = ((NSButton)sender).Tag;

            switch (tag)
            {
                case 0:
                    this.rbDeleteAll.State = NSCellStateValue.On;
                    this.rbDeleteSelection.State = NSCellStateValue.Off;
                    this.rbCustom.State = NSCellStateValue.Off;
                    this.SetLogsSelectedState(false);
                    break;
	            case 2:
		            this.rbCustom.State = NSCellStateValue.On;
		            this.rbDeleteAll.State = NSCellStateValue.Off;
		            this.rbDeleteSelection.State = NSCellStateValue.Off;
		            this.SetLogsSelectedState(true);
		            break;
                case 1:
                default:
	                this.rbDeleteSelection.State = NSCellStateValue.On;
	                this.rbDeleteAll.State = NSCellStateValue.Off;
	                this.rbCustom.State = NSCellStateValue.Off;
	                this.SetLogsSelectedState(false);
	                break;
            }
        }
    }
}
