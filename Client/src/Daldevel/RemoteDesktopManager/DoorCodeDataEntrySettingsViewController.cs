/*
 * Edits the list of door code values on a data entry connection using an action bar over an array
 * controller that feeds the table. Add opens an edit sheet on a fresh value and appends it only
 * when the sheet returns OK. Edit and view open the same sheet on the first selected item, with
 * editing on or off. Every button is bound to the view's IsNotReadOnly, and all but add are also
 * bound to the controller's canRemove through a selection transformer. On OK, base validation runs
 * first, then the data entry commits its changes if the connection has a door code type info.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Client;
using Client.Services;
using Client.Scaffolds;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(DataEntryDoorCodeConnectionTypeDescriptor))]
    [Register("DoorCodeDataEntrySettingsViewController")]
    public class DoorCodeDataEntrySettingsViewController: BgalvoTecEntrySettingsViewController
    {
        #region Outlets

        [Outlet]
        NSArrayController acDoors { get; set; }

        [Outlet]
        ActionBar actionBar { get; set; }

        [Outlet]
        NSTableView tvDoorCodes { get; set; }

        #endregion

        #region Constructors

        public DoorCodeDataEntrySettingsViewController (IntPtr handle) : base (handle)
        {

        }

        [Export ("initWithCoder:")]
        public DoorCodeDataEntrySettingsViewController (NSCoder coder) : base (coder)
        {

        }

        /// <summary>
        /// The nib name carries the current OS name as a suffix, so each platform loads its own
        /// layout.
        /// </summary>
        public DoorCodeDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DoorCodeDataEntrySettingsView_" + Desktop.CurrentOSName, NSBundle.MainBundle)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with a typed cast; it only works when the loaded nib's root view is
        /// a DoorCodeDataEntrySettingsView.
        /// </summary>
        new public DoorCodeDataEntrySettingsView View { get { return (DoorCodeDataEntrySettingsView)base.View; } }

        #endregion

        #region Base Class Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // One transformer instance is shared by the option dictionaries of the edit, remove
            // and view buttons.
            var selecttionTransformer = new HasSelectionTransformer();

            actionBar.AddActionButton((s, arg) =>
            {
                // The new value lives only in this closure until OK, so a cancelled sheet leaves
                // the array controller untouched.
                var doorCodeValue = new DataEntryDoorCodeValueModel(new DataEntryDoorCodeValue());

                var resp = DialogHelper.RunSheetForController(new EditDoorCodeValueViewController(doorCodeValue, true, true, this.ConnectionModel.Connection));

                if (resp != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                acDoors.AddObject(doorCodeValue);
            }, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAddAttachment).Bind(TemplateNames.Enabled, this, "View.IsNotReadOnly", null);

            var btnAdd = actionBar.AddActionButton(delegate (object sender, EventArgs arg)
            {
                // The selection index is saved before the sheet runs so it can be put back after
                // the table reloads.
                var selectedIndex = acDoors.SelectionIndex;

                if (acDoors.SelectedObjects == null || acDoors.SelectedObjects.Length == 0)
                {
                    return;
                }

                // The sheet is given the selected model object itself, not a copy, so edits land
                // on the list item and the result is not checked.
                var resp = DialogHelper.RunSheetForController(new EditDoorCodeValueViewController((DataEntryDoorCodeValueModel)acDoors.SelectedObjects[0], false, true, this.ConnectionModel.Connection));
             
                // The table is reloaded so rows show values changed in the sheet, then the
                // selection is set back to the saved index.
                tvDoorCodes.ReloadData();

                acDoors.SelectionIndex = selectedIndex;
            }, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEditAttachment);

            btnAdd.Bind(TemplateNames.Enabled, acDoors, "canRemove", NSDictionary.FromObjectAndKey(selecttionTransformer, AppkitConstants.NSValueTransformerBindingOption));

            btnAdd.Bind(TemplateNames.Enabled, this, "View.IsNotReadOnly", null);

            var btnMinus = actionBar.AddActionButton(delegate(object sender, EventArgs arg)
            {
                var indexSet = acDoors.SelectionIndexes;

                // Removes every selected row, not just the first one.
                acDoors.Remove(indexSet);
            }, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDeleteAttachment);

            btnMinus.Bind(TemplateNames.Enabled, acDoors, "canRemove", NSDictionary.FromObjectAndKey(selecttionTransformer, AppkitConstants.NSValueTransformerBindingOption));

            btnMinus.Bind(TemplateNames.Enabled, this, "View.IsNotReadOnly", null);

            var btnViewAttachment = actionBar.AddActionButton((sender, e) =>
            {
                // This passes false for isEditable, so the sheet opens as a read-only view with
                // Close as its only button.
                var res = DialogHelper.RunSheetForController(
                    new EditDoorCodeValueViewController((DataEntryDoorCodeValueModel)acDoors.SelectedObjects[0], false, false, this.ConnectionModel.Connection)
                );
            }, Properties.Resources.ViewTemplate, UIResources.lblViewAttachment);

            btnViewAttachment.Bind(TemplateNames.Enabled, this, "View.IsNotReadOnly", null);

            btnViewAttachment.Bind(TemplateNames.Enabled, acDoors, "canRemove", NSDictionary.FromObjectAndKey(selecttionTransformer, AppkitConstants.NSValueTransformerBindingOption));
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Commits only when at least one type info on the connection's data entry has the
            // DoorCode type. Otherwise OK succeeds without committing.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(p => p.DataEntryConnectionType == DataEntryConnectionType.DoorCode) != null)
            {
                // If the commit fails, this method returns false as well.
                var success = ConnectionModel.DataEntry.CommitChanges();

                if (!success)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
