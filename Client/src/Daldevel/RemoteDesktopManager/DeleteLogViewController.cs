/*
 * Drives a dialog for deleting log entries. The caller hands in a list of selected logs, the
 * window loads from a nib, and AwakeFromNib fills the date-range popup and wires the checkbox and
 * popup handlers. The three radio buttons all route through rbChanged, which picks one by its Tag
 * and enables the log-type and date controls only for the custom choice. Date controls sit behind
 * two gates: the custom radio enables chkDate, and chkDate's state then decides cbDate and both
 * pickers. The popup's selection hides the end-date picker and its label for ranges that need no
 * end.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{

	public partial class DeleteLogViewController : BaseViewController
	{
		/// <summary>
		/// Log list handed in by the caller; only the reference is stored.
		/// </summary>
		private readonly List<string> selectedLogs;

		#region Constructors

		// Called when created from unmanaged code
		public DeleteLogViewController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DeleteLogViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the dialog layout from the nib named frmDeleteLogFile in the main bundle.
		/// </summary>
		public DeleteLogViewController(List<string> selectedLogs) : base("frmDeleteLogFile", NSBundle.MainBundle)
		{
			this.selectedLogs = selectedLogs;
		}

		public new DeleteLogView View {
			get {
				// The cast throws if the nib's root view is not a DeleteLogView.
				return (DeleteLogView)base.View;
			}
		}

		#endregion


		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		    DialogHost.OKButton.Title = UIResources.lblDelete;
			hvHeader.NSImage = (NSImage) ImageResources.RibbonCleanUpLogsLarge;
			hvHeader.Title = UIResources.FrmDeleteLocalLog_WizardTitle;

			this.cbDate.RemoveAllItems();
			// Popup items are the enum member names, so the popup titles and the enum stay in step
			// without a separate list.
			string[] action = Enum.GetNames (typeof (DateRangeSelectionType));
			this.cbDate.AddItems(action);
			// Preselects the second name that GetNames returns.
			this.cbDate.SelectItem(1);
			
            chkDate.Activated += ChkDate_Activated;
            cbDate.Activated += CbDate_Activated;

		}
        void CbDate_Activated(object sender, EventArgs e)
        {
            // Compares titles against enum names, which works only because the items were built
            // from those same names. For example, choosing Today or AllLogs hides the end label
            // and picker, and any other range shows them.
            if (cbDate.TitleOfSelectedItem == DateRangeSelectionType.Today.ToString() || cbDate.TitleOfSelectedItem == DateRangeSelectionType.AllLogs.ToString())
            {
                txtTo.Hidden = true;
                dpMax.Hidden = true;
            } else {
                txtTo.Hidden = false;
                dpMax.Hidden = false;
            }
        }

        /// <summary>
        /// cbDate and the pickers are enabled only while chkDate is enabled and checked;
        /// ChkDate_Activated updates them when the box is toggled.
        /// </summary>
        private void SetLogsTypesEnable(bool enable)
        {
            chkDebug.Enabled = enable;
            chkError.Enabled = enable;
            chkErrorSilent.Enabled = enable;
            chkInfo.Enabled = enable;
            chkDate.Enabled = enable;
            // With enable true but chkDate unchecked, as right after choosing the custom radio,
            // the popup and pickers stay off until the box is ticked.
            bool dateEnabled = enable && chkDate.State == NSCellStateValue.On;
            cbDate.Enabled = dateEnabled;
            dpMin.Enabled = dateEnabled;
            dpMax.Enabled = dateEnabled;
        }

        void ChkDate_Activated(object sender, EventArgs e)
        {
            if (chkDate.State == NSCellStateValue.On){
                cbDate.Enabled = true;
                dpMin.Enabled = true;
                dpMax.Enabled = true;
            } else {
                cbDate.Enabled = false;
                dpMin.Enabled = false;
                dpMax.Enabled = false;
            }
        }
        #region Properties

        [Outlet]
        NSPopUpButton cbDate { get; set; }
		[Outlet]
		NSButton chkDate { get; set; }
		[Outlet]
		NSButton chkDebug { get; set; }
		[Outlet]
		NSButton chkError { get; set; }
		[Outlet]
		NSButton chkErrorSilent { get; set; }
		[Outlet]
		NSButton chkInfo { get; set; }
		[Outlet]
		NSDatePicker dpMax { get; set; }
		[Outlet]
		NSDatePicker dpMin { get; set; }
		[Outlet]
		HeaderView hvHeader { get; set; }
		[Outlet]
		NSButton rbCustom { get; set; }
		[Outlet]
		NSButton rbDeleteAll { get; set; }
		[Outlet]
		NSButton rbDeleteSelection { get; set; }
		[Outlet]
		NSTextField txtTo { get; set; }
        #endregion

        partial void rbChanged(NSObject sender)
        {
                // Each radio's Tag from the nib is cast to DeleteCheckedState. A tag matching none
                // of the three values falls into the default branch and behaves as
                // DeleteSelection.
                switch ((DeleteCheckedState)(int)((NSButton)sender).Tag)
                {
                    case DeleteCheckedState.DeleteAll: //delete all
                        rbDeleteAll.State = NSCellStateValue.On;
                        rbDeleteSelection.State = NSCellStateValue.Off;
                        rbCustom.State = NSCellStateValue.Off;
                        SetLogsTypesEnable(false);
                        break;
                    case DeleteCheckedState.DeleteSelection:
                    default:
                        rbDeleteSelection.State = NSCellStateValue.On;
                        rbDeleteAll.State = NSCellStateValue.Off;
                        rbCustom.State = NSCellStateValue.Off;
                        SetLogsTypesEnable(false);
                        break;
                    case DeleteCheckedState.DeleteCustom:
                        rbCustom.State = NSCellStateValue.On;
                        rbDeleteAll.State = NSCellStateValue.Off;
                        rbDeleteSelection.State = NSCellStateValue.Off;
                        // Only the custom choice unlocks the log-type checkboxes and chkDate; the
                        // date controls then follow chkDate's state.
                        SetLogsTypesEnable(true);
                        break;
                }
        }
	}
}
