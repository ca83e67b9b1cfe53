/*
 * Settings editor for data entries of the Other type, showing the entry's other values in a table
 * fed by the nib's array controller acOthers. AwakeFromNib adds seven buttons to the action bar
 * and binds their enabled or hidden state to HasConnection and to acOthers. The click handlers
 * add, edit, view, remove, reorder and copy items by working on acOthers, partly through modal
 * sheets. OnBeforeOKClick commits the data entry changes before deferring to the base check, but
 * skips both when the entry has no Other connection type info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.FileLocation;
using Daldevel.RemoteDesktopManager.Automation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Client.EditorForTypeDescriptorAttribute(typeof(DataEntryOtherConnectionTypeDescriptor))]
    [Register("OtherDataEntrySettingsViewController")]
    public class OtherDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        #region Variables

        /// <summary>
        /// These buttons are created in code by AwakeFromNib rather than being outlets, so
        /// ReleaseDesignerOutlets does not touch them.
        /// </summary>
        NSButton tbAdd;
        NSButton tbCopyToClipboard;
        NSButton tbEdit;
        NSButton tbMoveDown;
        NSButton tbMoveUp;
        NSButton tbDelete;
        NSButton tbView;

        #endregion

        #region Constructors

        public OtherDataEntrySettingsViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OtherDataEntrySettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public OtherDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "OtherDataEntryControl", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with a typed cast, so the loaded view must be an
        /// OtherDataEntrySettingsView.
        /// </summary>
        public new OtherDataEntrySettingsView View
        {
            get { return (OtherDataEntrySettingsView)base.View; }
        }

        #endregion

        #region Outlets

        [Outlet]
        ActionBar abActions { get; set; }

        [Outlet]
        NSArrayController acOthers { get; set; }

        [Outlet]
        NSTableView tvOthers { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (acOthers != null)
            {
                acOthers.Dispose();
                acOthers = null;
            }

            if (tvOthers != null)
            {
                tvOthers.Dispose();
                tvOthers = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Buttons that change the list are enabled only while HasConnection is true. AppKit
            // combines enabled and enabled2 bindings with a logical AND, so the move, remove and
            // edit buttons also need the value that HasSelectionTransformer derives from acOthers.
            tbAdd = abActions.AddActionButton(tbAdd_Clicked, NSImage.ImageNamed("toolbaradd32x32n"), UIResources.butAdd);
            tbAdd.Bind(new NSString("enabled"), this, "HasConnection", ObjectHelper.NSDictionaryEmpty);

            tbMoveUp = abActions.AddActionButton(tbMoveUp_Clicked, NSImage.ImageNamed("toolbarup32x32n"), UIResources.butMoveUp);
            tbMoveUp.Bind(new NSString("enabled"), this, "HasConnection", ObjectHelper.NSDictionaryEmpty);
            tbMoveUp.Bind(new NSString("enabled2"), acOthers, new NSString(), NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            tbMoveDown = abActions.AddActionButton(tbMoveDown_Clicked, NSImage.ImageNamed("toolbardown32x32n"), UIResources.butMoveDown);
            tbMoveDown.Bind(new NSString("enabled"), this, "HasConnection", ObjectHelper.NSDictionaryEmpty);
            tbMoveDown.Bind(new NSString("enabled2"), acOthers, new NSString(), NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            tbDelete = abActions.AddActionButton(tbDelete_Clicked, NSImage.ImageNamed("toolbarremove32x32n"), UIResources.butRemove);
            tbDelete.Bind(new NSString("enabled"), this, "HasConnection", ObjectHelper.NSDictionaryEmpty);
            tbDelete.Bind(new NSString("enabled2"), acOthers, new NSString(), NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            tbEdit = abActions.AddActionButton(tbEdit_Clicked, NSImage.ImageNamed("toolbaredit32x32n"), UIResources.butEdit);
            tbEdit.Bind(new NSString("enabled"), this, "HasConnection", ObjectHelper.NSDictionaryEmpty);
            tbEdit.Bind(new NSString("enabled2"), acOthers, new NSString(), NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // View uses the opposite rule: it is hidden whenever HasConnection is true, and its
            // enabled state depends only on the acOthers binding.
            tbView = abActions.AddActionButton(tbView_Clicked, Resources.ViewTemplate, UIResources.butView);
            tbView.Bind(new NSString("hidden"), this, "HasConnection", ObjectHelper.NSDictionaryEmpty);
            tbView.Bind(new NSString("enabled"), acOthers, new NSString(), NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // Copy ignores HasConnection entirely and is gated only by the acOthers binding.
            tbCopyToClipboard = abActions.AddActionButton(tbCopyToClipboard_Clicked, Resources.CopyTemplate, UIResources.butCopyToClipboard);
            tbCopyToClipboard.Bind(new NSString("enabled"), acOthers, new NSString(), NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // Starts with an empty selection so no item is selected when the editor opens.
            acOthers.SelectionIndexes = new NSIndexSet();
        }

        /// <summary>
        /// Returns true at once, without committing, when the entry has no Other connection type
        /// info. Otherwise pending DataEntry changes are committed first, and the result comes from
        /// the base decision.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            var cti = ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.Other);
            if (cti == null)
            {
                return true;
            }

            var isValid = ConnectionModel.DataEntry.CommitChanges();
            return base.OnBeforeOKClick();
        }

        #region Actions

        private void tbAdd_Clicked(object sender, EventArgs e)
        {
            // A fresh value is wrapped in a model and edited in a sheet. It reaches acOthers only
            // when the sheet ends with OK, so Cancel discards it. Add passes true, true to the
            // editor, Edit passes false, true, and View passes false, false.
            var credentialValue = new DataEntryOtherValueModel(new DataEntryOtherValue());
            if (DialogHelper.RunSheetForController(new EditOtherValueViewController(credentialValue, true, true)) != DialogResult.OK)
            {
                return;
            }

            acOthers.AddObject(credentialValue);
        }

        void tbCopyToClipboard_Clicked(object sender, EventArgs e)
        {
            // Only the first selected item is copied.
            if (acOthers.SelectedObjects.Length == 0)
                return;
            var credentialValue = (DataEntryOtherValueModel)acOthers.SelectedObjects[0];
            // Protected values are copied only when SecurityManager allows revealing passwords for
            // this connection, and a null ConnectionModel passes a null connection. On refusal an
            // error message is shown and the clipboard is left unchanged.
            if (credentialValue.IsProtected)
            {
                if (!SecurityManager.AllowRevealPassword(ConnectionModel?.Connection))
                {
                    bool ret = UIManager.ShowErrorMessage(MsgResources.UnableToCopyToTheClipboardTheValueIsProtected);
                    return;
                }
            }
            ClipboardManager.Copy(credentialValue.Value);
        }

        private void tbEdit_Clicked(object sender, EventArgs e)
        {
            if (acOthers.SelectedObjects.Length == 0)
                return;
            // The sheet edits the selected model in place, so the table is reloaded whatever the
            // result, and the earlier selection index is then set again.
            var selectionIndex = acOthers.SelectionIndex;
            DialogResult ret = DialogHelper.RunSheetForController(new EditOtherValueViewController((DataEntryOtherValueModel)acOthers.SelectedObjects[0], false, true));
            tvOthers.ReloadData();
            acOthers.SelectionIndex = selectionIndex;
        }

        void tbMoveDown_Clicked(object sender, EventArgs e)
        {
            // Needs at least two items and a selection that is not the last row. For [A, B, C]
            // with index 1 selected, the list is rebuilt as A, C, B and index 2 is selected, so
            // the moved item stays selected.
            if (acOthers.ArrangedObjects().Length > 1)
            {
                if ((int)acOthers.SelectionIndex != acOthers.ArrangedObjects().Length - 1)
                {
                    var lastIndex = acOthers.SelectionIndex;

                    var currentArray = acOthers.ArrangedObjects();
                    var currentValue = acOthers.ArrangedObjects()[lastIndex];
                    if (currentValue == null)
                        return;
                    var nextValue = acOthers.ArrangedObjects()[lastIndex + 1];
                    currentArray[lastIndex] = nextValue;
                    currentArray[lastIndex + 1] = currentValue;

                    // The controller is emptied and refilled from the swapped array so that it
                    // shows the new order.
                    acOthers.Clear();
                    foreach (DataEntryOtherValueModel item in currentArray)
                    {
                        acOthers.AddObject(item);
                    }

                    acOthers.SelectionIndex = lastIndex + 1;
                }
            }
        }

        void tbMoveUp_Clicked(object sender, EventArgs e)
        {
            if (acOthers.ArrangedObjects().Length > 1)
            {
                // Mirror of move down: for [A, B, C] with index 2 selected, the result is A, C, B
                // with index 1 selected.
                if (acOthers.SelectionIndex != 0)
                {
                    var lastIndex = acOthers.SelectionIndex;

                    var currentArray = acOthers.ArrangedObjects();
                    var currentValue = acOthers.ArrangedObjects()[lastIndex];
                    if (currentValue == null)
                        return;
                    var nextValue = acOthers.ArrangedObjects()[lastIndex - 1];
                    currentArray[lastIndex] = nextValue;
                    currentArray[lastIndex - 1] = currentValue;

                    acOthers.Clear();
                    foreach (DataEntryOtherValueModel item in currentArray)
                    {
                        acOthers.AddObject(item);
                    }

                    acOthers.SelectionIndex = lastIndex - 1;
                }
            }
        }

        private void tbDelete_Clicked(object sender, EventArgs e)
        {
            // Removes all selected objects from acOthers in one call.
            acOthers.Remove(acOthers.SelectedObjects);
        }

        void tbView_Clicked(object sender, EventArgs e)
        {
            // Opens the first selected item in the same editor sheet as Edit, but with both flags
            // false.
            if (acOthers.SelectedObjects.Length == 0)
                return;

            DialogResult ret = DialogHelper.RunSheetForController(new EditOtherValueViewController((DataEntryOtherValueModel)acOthers.SelectedObjects[0], false, false));
        }

        #endregion
    }
}
