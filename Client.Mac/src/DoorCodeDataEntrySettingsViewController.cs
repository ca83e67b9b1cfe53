/*
 * Settings controller for the door-code entries of a data entry. AwakeFromNib adds add, edit,
 * remove and view buttons to the action bar, and three of them follow the selection in the acDoors
 * array controller. Add, edit and view each open EditDoorCodeValueViewController as a sheet on a
 * DataEntryDoorCodeValueModel, passing different isNew and isEditable flags. Add appends its new
 * model only after OK. On the dialog's OK, changes are committed only when the connection's data
 * entry has a DoorCode type info.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager {

	/// <summary>
	/// Registered with the Objective-C runtime under this name so the nib can instantiate it; the
	/// EditorForTypeDescriptor attribute ties it to DataEntryDoorCodeConnectionTypeDescriptor.
	/// </summary>
	[Register ("DoorCodeDataEntrySettingsViewController")]
	[EditorForTypeDescriptor(typeof(DataEntryDoorCodeConnectionTypeDescriptor))]
	public class DoorCodeDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController {
		/// <summary>
		/// Array controller holding the door-code models; its selection drives the buttons, and the
		/// click handlers add to it and remove from it.
		/// </summary>
		[Outlet]
		private NSArrayController acDoors { get; set; }
		[Outlet]
		private ActionBar actionBar { get; set; }
		[Outlet]
		private NSTableView tvDoorCodes { get; set; }

		#region Constructors

		// Called when created from unmanaged code
		public DoorCodeDataEntrySettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DoorCodeDataEntrySettingsViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public DoorCodeDataEntrySettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "DoorCodeDataEntrySettingsViewController", NSBundle.MainBundle)
		{
		}
		
		#endregion

		//strongly typed view accessor
		public new DoorCodeDataEntrySettingsView View {
			get {
				return (DoorCodeDataEntrySettingsView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// One transformer instance is shared by the edit, remove and view bindings below.
			var hasSelectionTransformer = new HasSelectionTransformer ();

			actionBar.AddActionButton(AddDoorCodeActionButton_Click, NSImage.ImageNamed (NSImageName.AddTemplate), UIResources.lblAddAttachment)
				.Bind ("enabled", this, "self", null);

			var editButton = actionBar.AddActionButton(EditDoorCodeActionButton_Click, NSImage.ImageNamed (NSImageName.ActionTemplate), UIResources.lblEditAttachment);
			// Enabled is bound to the count of selected objects, passed through the transformer,
			// so the button follows the table selection without any code in the handlers.
			editButton.Bind (new NSString ("enabled"), acDoors, "selectedObjects.@count", NSDictionary.FromObjectAndKey (hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			editButton.Bind ("hidden", this, "self", null);

			var removeButton = actionBar.AddActionButton(RemoveDoorCodeActionButton_Click, NSImage.ImageNamed (NSImageName.RemoveTemplate), UIResources.lblDeleteAttachment);
			removeButton.Bind (new NSString ("enabled"), acDoors, "selectedObjects.@count", NSDictionary.FromObjectAndKey (hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			removeButton.Bind ("hidden", this, "self", null);

			actionBar.AddActionButton(ViewDoorCodeActionButton_Click, Resources.ViewTemplate, UIResources.lblViewAttachment)
				.Bind (new NSString ("enabled"), acDoors, "selectedObjects.@count", NSDictionary.FromObjectAndKey (hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
		}

		public override bool OnBeforeOKClick ()
		{
			// If the base validation refuses, nothing is committed and the dialog stays open.
			if (!base.OnBeforeOKClick ()) {
				return false;
			}

			// Picks the first type info of the DoorCode kind; when there is none the result is
			// null, the commit is skipped and OK proceeds.
			var doorCodeEntries = ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.Where(connectionTypeInfo => connectionTypeInfo.DataEntryConnectionType == DataEntryConnectionType.DoorCode).FirstOrDefault();
			if (doorCodeEntries != null) {
				// A failed commit blocks OK, so the dialog stays open.
				if (!ConnectionModel.DataEntry.CommitChanges ()) {
					return false;
				}
			}

			return true;
		}

		private void AddDoorCodeActionButton_Click(object sender, EventArgs e)
		{
			// A fresh empty value wrapped in a model is opened with isNew and isEditable both
			// true.
			var model = new DataEntryDoorCodeValueModel (new DataEntryDoorCodeValue ());

			// Only an OK result reaches AddObject; on any other result the new model is dropped.
			if (DialogHelper.RunSheetForController (new EditDoorCodeValueViewController (model, true, true, ConnectionModel.Connection)) != System.Windows.Forms.DialogResult.OK) {
				return;
			}

			acDoors.AddObject (model);
		}

		private void EditDoorCodeActionButton_Click(object sender, EventArgs e)
		{
			// The index is saved before the sheet runs so it can be restored after the table
			// reloads.
			var selectionIndex = acDoors.SelectionIndex;
			if ((acDoors.SelectedObjects == null) || acDoors.SelectedObjects.Length == 0) {
				return;
			}

			var result = DialogHelper.RunSheetForController (new EditDoorCodeValueViewController ((DataEntryDoorCodeValueModel)acDoors.SelectedObjects [0], false, true, ConnectionModel.Connection));
			// The sheet's text field is bound to this same model object, so edits land in it
			// directly; the reload shows them, and the saved selection is then put back.
			tvDoorCodes.ReloadData ();
			acDoors.SelectionIndex = selectionIndex;
		}

		private void RemoveDoorCodeActionButton_Click (object sender, EventArgs e)
		{
			// Takes the whole index set, so a multi-row selection is removed in one call.
			var selectedIndex = acDoors.SelectionIndexes;
			acDoors.Remove (selectedIndex);
		}

		private void ViewDoorCodeActionButton_Click (object sender, EventArgs e)
		{
			// isNew and isEditable are both false, which opens the sheet read-only with a single
			// close button.
			var result = DialogHelper.RunSheetForController (new EditDoorCodeValueViewController ((DataEntryDoorCodeValueModel)acDoors.SelectedObjects [0], false, false, ConnectionModel.Connection));
		}

		/// <summary>
		/// Each outlet is disposed and set to null; the null checks let this run when an outlet was
		/// never connected or was already released.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (acDoors != null) {
				acDoors.Dispose ();
				acDoors = null;
			}

			if (actionBar != null) {
				actionBar.Dispose ();
				actionBar = null;
			}

			if (tvDoorCodes != null) {
				tvDoorCodes.Dispose ();
				tvDoorCodes = null;
			}
		}
	}
}
