/*
 * Edits the list of extra values on a data entry of the Other type. An array controller (acOthers)
 * holds DataEntryOtherValueModel items shown in the table, and AwakeFromNib builds an action bar
 * with add, move, remove, edit, view and copy buttons. Button state comes from Cocoa bindings to
 * the connection model and to the controller's selection, not from handler code. Add, edit and
 * view open EditOtherValueViewController as a sheet, and reordering rebuilds the controller's
 * contents. On OK, the data entry's pending changes are committed before the base check runs.
 */
using System;
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Linq;
	//
	using AppKit;
	using Foundation;
	//
	using CoreGraphics;
	//
	using Client;
	using Client.Controls;
	using Client.Scaffolds;
	//
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Presentation;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.RemoteDesktopManager.Services;

	[EditorForTypeDescriptor(typeof(DataEntryOtherConnectionTypeDescriptor))]
	[Register ("OtherDataEntrySettingsViewController")]
	public class OtherDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		/// <summary>
		/// Buttons created on the action bar in AwakeFromNib; they are null until the nib has
		/// loaded.
		/// </summary>
		private NSButton btnAdd;
		private NSButton btnCopy;
		private NSButton btnEdit;
		private NSButton btnMoveDown;
		private NSButton btnMoveUp;
		private NSButton btnRemove;
		private NSButton btnView;

		/// <summary>
		/// Called when created from unmanaged code
		/// </summary>
		public OtherDataEntrySettingsViewController (IntPtr handle) : base (handle)
		{ }

		/// <summary>
		/// Called when created directly from a XIB file
		/// </summary>
		[Export ("initWithCoder:")]
		public OtherDataEntrySettingsViewController (NSCoder coder) : base (coder)
		{ }

		/// <summary>
		/// Call to load from the XIB/NIB file
		/// </summary>
		public OtherDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor):
			base (descriptor, "OtherDataEntrySettingsViewController", NSBundle.MainBundle)
		{
		}

		#region Outlets
		/// <summary>
		/// Outlets wired from the nib: abActions hosts the buttons, and acOthers supplies the rows
		/// of tvOthers and tracks the selection that each action reads.
		/// </summary>
		[Outlet]
		private ActionBar abActions { get; set;}

		[Outlet]
		private NSArrayController acOthers { get; set; }

		[Outlet]
		private NSTableView tvOthers { get; set; }

		#endregion

		/// <summary>
		/// Disposes each outlet that is set and clears its reference, so a second call skips
		/// objects already released.
		/// </summary>
		private  void DisposeOutlets()
		{
			if (null != this.acOthers)
			{
				this.acOthers.Dispose ();
				this.acOthers = null;
			}

			if (null != this.tvOthers)
			{
				this.tvOthers.Dispose ();
				this.tvOthers = null;
			}

			if (null != this.abActions)
			{
				this.abActions.Dispose ();
				this.abActions = null;
			}
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>The view.</value>
		public new OtherDataEntrySettingsView View
		{
			get
			{
				// The nib's root view must be an OtherDataEntrySettingsView, or this cast throws.
				return (OtherDataEntrySettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Add, move, remove, edit and view bind Enabled to
			// ConnectionModel.DataEntry.CanUpdate, so they are disabled whenever the entry cannot
			// be updated.
			btnAdd = this.abActions.AddActionButton(this.OnAdd, NSImage.ImageNamed("add.pdf"), @UIResources.butAdd);
			btnAdd.Bind("Enabled", this, "ConnectionModel.DataEntry.CanUpdate", ObjectHelper.NSDictionaryEmpty);
			
			btnMoveUp = this.abActions.AddActionButton(this.OnMoveUp, NSImage.ImageNamed("Up.pdf"), @UIResources.butMoveUp);
			btnMoveUp.Bind("Enabled", this, "ConnectionModel.DataEntry.CanUpdate", ObjectHelper.NSDictionaryEmpty);
			// Hidden is the negated selected count: with 0 rows selected, false is negated to true
			// and the button hides; with 1 or more selected, it shows.
			btnMoveUp.Bind("Hidden", this.acOthers, "selectedObjects.@count", NSDictionary.FromObjectAndKey(NSValueTransformer.NegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
			
			btnMoveDown = this.abActions.AddActionButton(this.OnMoveDown, NSImage.ImageNamed("Down.pdf"), @UIResources.butMoveDown);
			btnMoveDown.Bind("Enabled", this, "ConnectionModel.DataEntry.CanUpdate", ObjectHelper.NSDictionaryEmpty);
			btnMoveDown.Bind("Hidden", this.acOthers, "selectedObjects.@count", NSDictionary.FromObjectAndKey(NSValueTransformer.NegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
			
			btnRemove = this.abActions.AddActionButton(this.OnRemove, NSImage.ImageNamed("remove.pdf"), @UIResources.butRemove);
			btnRemove.Bind("Enabled", this, "ConnectionModel.DataEntry.CanUpdate", ObjectHelper.NSDictionaryEmpty);
			btnRemove.Bind("Hidden", this.acOthers, "selectedObjects.@count", NSDictionary.FromObjectAndKey(NSValueTransformer.NegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));

			btnEdit = this.abActions.AddActionButton(this.OnEdit, NSImage.ImageNamed("edit.pdf"), @UIResources.butEdit);
			btnEdit.Bind("Enabled", this, "ConnectionModel.DataEntry.CanUpdate", ObjectHelper.NSDictionaryEmpty);
			btnEdit.Bind("Hidden", this.acOthers, "selectedObjects.@count", NSDictionary.FromObjectAndKey(NSValueTransformer.NegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));

			btnView = this.abActions.AddActionButton(this.OnView, Resources.ViewTemplate, @UIResources.butView);
			btnView.Bind("Enabled", this, "ConnectionModel.DataEntry.CanUpdate", ObjectHelper.NSDictionaryEmpty);
			btnView.Bind("Enabled", this.acOthers, "selection.@count", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			// Copy is not tied to CanUpdate; its Enabled follows the selection through
			// HasSelectionTransformer, so a value can still be copied from an entry that cannot be
			// updated.
			btnCopy = this.abActions.AddActionButton(this.OnCopy, Resources.CopyTemplate, @UIResources.butCopyToClipboard);
			btnCopy.Bind("Enabled", this.acOthers, "selection.@count", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			// Starts with no row selected, so the move, remove and edit buttons start hidden.
			this.acOthers.SelectionIndexes = new NSIndexSet();

		}

		/// <summary>
		/// Returns true without committing when the entry has no connection type info of the Other
		/// type; otherwise it commits DataEntry changes before deferring to the base check.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			var connectionTypeInfo = this.ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(p => p.DataEntryConnectionType == DataEntryConnectionType.Other);
			if (connectionTypeInfo == null)
			{
				return true;
			}

			bool saved = this.ConnectionModel.DataEntry.CommitChanges();

			return base.OnBeforeOKClick();
		}

		#region Actions
		/// <summary>
		/// The new value is only a local model until the sheet returns OK; on cancel it is dropped
		/// and the list is unchanged.
		/// </summary>
		private void OnAdd(object sender, EventArgs e)
		{
			var other = new DataEntryOtherValueModel(new Business.DataEntryOtherValue());

			if (DialogHelper.RunSheetForController(new EditOtherValueViewController(other, true, true)) != System.Windows.Forms.DialogResult.OK)
				return;

			this.acOthers.AddObject(other);
		}

		private void OnCopy(object sender, EventArgs e)
		{
			// Nothing is done when no row is selected; only the first selected value is copied.
			if (this.acOthers.SelectedObjects.Length == 0)
				return;

			var other = (DataEntryOtherValueModel)this.acOthers.SelectedObjects[0];

			// Protected values reach the clipboard only if SecurityManager allows revealing
			// passwords for this connection; otherwise an error is shown.
			if (other.IsProtected)
			{
				if (!SecurityManager.AllowRevealPassword(this.ConnectionModel?.Connection, false))
				{
					MessageHelper.ShowError(@MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, null, null);
					return;
				}
			}

			ClipboardManager.Copy(other.Value, false);
		}

		private void OnEdit(object sender, EventArgs e)
		{
			if (this.acOthers.SelectedObjects.Length == 0)
				return;

			// The sheet edits the selected model in place; the table is then reloaded and the
			// earlier selection index is set again.
			var selectedIndex = this.acOthers.SelectionIndex;
			DialogHelper.RunSheetForController(new EditOtherValueViewController((DataEntryOtherValueModel)this.acOthers.SelectedObjects[0], false, true));
			this.tvOthers.ReloadData();
			this.acOthers.SelectionIndex = selectedIndex;
		}

		private void OnMoveDown(object sender, EventArgs e)
		{
			// Nothing to move with fewer than two items, or when the selection is already on the
			// last index.
			if (this.acOthers.ArrangedObjects().Length <= 1)
				return;

			if (this.acOthers.SelectionIndex == (nuint)this.acOthers.ArrangedObjects().Length - 1)
				return;

			var selectedIndex = this.acOthers.SelectionIndex;
			// Swapping entries of the returned array does not reorder the controller by itself, so
			// the controller is cleared and refilled in the new order.
			var arr = this.acOthers.ArrangedObjects();
			var old = arr[selectedIndex];
			
			if (old == null)
				return;
			
			var newValue = arr[selectedIndex + 1];
			arr[selectedIndex] = newValue;
			arr[selectedIndex+1] = old;
			this.acOthers.Clear();
			foreach (var item in arr)
			{
				this.acOthers.AddObject((DataEntryOtherValueModel)item);
			}

			// The selection follows the moved item: with 3 items and index 1 selected, items 1 and
			// 2 swap and the selection becomes 2.
			this.acOthers.SelectionIndex = selectedIndex + 1;
		}

		private void OnMoveUp(object sender, EventArgs e)
		{
			if (this.acOthers.ArrangedObjects().Length <= 1)
				return;

			// Index 0 cannot move up; with a single item the earlier guard returns first.
			if (this.acOthers.SelectionIndex == 0)
				return;

			var selectedIndex = this.acOthers.SelectionIndex;
			var arr = this.acOthers.ArrangedObjects();
			var old = arr[selectedIndex];

			if (old == null)
				return;

			var newValue = arr[selectedIndex - 1];
			arr[selectedIndex] = newValue;
			arr[selectedIndex - 1] = old;
			this.acOthers.Clear();
			foreach (var item in arr)
			{
				this.acOthers.AddObject((DataEntryOtherValueModel)item);
			}

			// With 3 items and index 2 selected, items 1 and 2 swap and the selection becomes 1.
			this.acOthers.SelectionIndex = selectedIndex - 1;
		}

		private void OnRemove(object sender, EventArgs e)
		{
			// Removes every selected object; with an empty selection nothing changes.
			this.acOthers.Remove(this.acOthers.SelectedObjects);
		}

		private void OnView(object sender, EventArgs e)
		{
			if (this.acOthers.SelectedObjects.Length == 0)
				return;

			// Opens the same sheet for the first selected value with both flags false, unlike
			// true/true in OnAdd and false/true in OnEdit.
			var result = DialogHelper.RunSheetForController(new EditOtherValueViewController((DataEntryOtherValueModel)acOthers.SelectedObjects[0], false, false)); 
		}

		#endregion
	}
}
