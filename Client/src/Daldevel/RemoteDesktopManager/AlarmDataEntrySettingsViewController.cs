/*
 * Edits the alarm list of a data entry connection. The acAlarms array controller holds
 * DataEntryAlarmValueModel items and feeds the tvAlarms table. The add, edit and view buttons each
 * open EditAlarmValueViewController as a sheet on an item. On OK, data entry changes are committed
 * only when the connection has alarm settings type info, and the base check then runs. The
 * EditorForTypeDescriptor attribute links this controller to
 * DataEntryAlarmConnectionTypeDescriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Queue;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AlarmDataEntrySettingsViewController")]
    [EditorForTypeDescriptor(typeof(DataEntryAlarmConnectionTypeDescriptor))]
    public class AlarmDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        public AlarmDataEntrySettingsViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public AlarmDataEntrySettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the "AlarmDataEntrySettingsView" nib from the main bundle, so the nib must exist
        /// under that name.
        /// </summary>
        public AlarmDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "AlarmDataEntrySettingsView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides the base View with a typed cast. It throws InvalidCastException if the nib's view
        /// is of another class.
        /// </summary>
        public new AlarmDataEntrySettingsView View
        {
            get { return (AlarmDataEntrySettingsView)base.View; }
        }

        #region Outlet

        [Outlet]
        AppKit.NSArrayController acAlarms { get; set; }

        [Outlet]
        AppKit.NSTableView tvAlarms { get; set; }

        #endregion


        public override bool OnBeforeOKClick()
        {
            // FirstOrDefault gives null when no type info is AlarmSettings. In that case the
            // dialog may close without a commit and without the base check.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.AlarmSettings) == null)
            {
                return true;    
            }

            // Changes are committed before the base check runs.
            var res = ConnectionModel.DataEntry.CommitChanges();

            return base.OnBeforeOKClick();
        }
        #region Action
        [Action("butAddClick:")]
        void butAddClick(NSObject obj)
        {
            // A fresh model wraps an empty value. It reaches acAlarms only if the sheet returns
            // OK, so cancelling discards it.
            DataEntryAlarmValueModel dataEntryAlarmValueModel = new DataEntryAlarmValueModel(new DataEntryAlarmValue());
            // The two flags differ between the buttons: add passes true/true, edit passes
            // false/true and view passes false/false.
            if (DialogHelper.RunSheetForController(new EditAlarmValueViewController(dataEntryAlarmValueModel, true, true, ConnectionModel.Connection)) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            acAlarms.AddObject(dataEntryAlarmValueModel);
        }

        [Action("butEditClick:")]
        void butEditClick(NSObject obj)
        {
            // The index is saved before the sheet opens so it can be restored after the table
            // reload.
            var sel = acAlarms.SelectionIndex;
            // With nothing selected the button does nothing.
            if (acAlarms.SelectedObjects == null || acAlarms.SelectedObjects.Length == 0)
            {
                return;
            }
            // The selected model instance itself goes to the sheet. Edits land in place and need
            // no re-adding, and the table reloads whatever the result.
            var result = DialogHelper.RunSheetForController(new EditAlarmValueViewController((DataEntryAlarmValueModel)acAlarms.SelectedObjects[0], false, true, ConnectionModel.Connection));
            tvAlarms.ReloadData();
            acAlarms.SelectionIndex = sel;
        }

        [Action("butRemoveClick:")]
        void butRemoveClick(NSObject obj)
        {
            var selectionIndexes = acAlarms.SelectionIndexes;
            // Every selected row is removed in one call.
            acAlarms.Remove(selectionIndexes);
        }

        [Action("butViewClick:")]
        void butViewClick(NSObject obj)
        {
            if (acAlarms.SelectedObjects == null || acAlarms.SelectedObjects.Length == 0)
            {
                return;
            }
            // Opens the same editor with both flags false.
            var result = DialogHelper.RunSheetForController(new EditAlarmValueViewController((DataEntryAlarmValueModel)acAlarms.SelectedObjects[0], false, false, ConnectionModel.Connection));
        }
        #endregion


        // Makes sure we are cleaning up our managed references.
        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and then set to null. The null check lets repeated calls
            // pass harmlessly.
            if (acAlarms != null)
            {
                acAlarms.Dispose();
                acAlarms = null;
            }

            if (tvAlarms != null)
            {
                tvAlarms.Dispose();
                tvAlarms = null;
            }
        }


    }
}
