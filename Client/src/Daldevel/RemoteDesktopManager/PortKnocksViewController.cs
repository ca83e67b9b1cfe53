/*
 * Manages an ordered list of port knocks in a table backed by an array controller. When the nib
 * wakes, the array passed in is wrapped in PortKnockModel objects. PortKnocks reads them back in
 * the controller's arranged order, so additions, edits, deletions and moves all show up there. New
 * and edit both open EditPortKnockViewController as a dialog, and edit works on a copy so a
 * cancelled dialog changes nothing. Action-bar buttons take their enabled state from bindings on
 * the selection count, while the edit and delete menu items are set by UpdateButtonsState after
 * each change.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PortKnocksViewController")]
	public class PortKnocksViewController : Client.BaseViewController, INSTableViewDelegate
	{
		/// <summary>
		/// Only read in AwakeFromNib; it is null when the parameterless or native constructors are
		/// used, which gives an empty list.
		/// </summary>
		readonly PortKnock[] portKnocks;

        public PortKnocksViewController(IntPtr handle) : base(handle)
        {
			
        }

		[Export("initWithCoder:")]
		public PortKnocksViewController (NSCoder coder) : base (coder)
		{

		}

		public PortKnocksViewController(PortKnock[] portKnocks) : base("PortKnocksView" , NSBundle.MainBundle)
		{
			this.portKnocks = portKnocks;
		}

		public PortKnocksViewController() : base("PortKnocksView", NSBundle.MainBundle)
		{

		}

		public PortKnock[] PortKnocks => GetPortKnocks();

		public new PortKnocksView View => (PortKnocksView)base.View;

		private PortKnockModel SelectedPortKnock
		{
			get
			{
				PortKnockModel[] selectedPortKnocks = portKnockArrayController.SelectedObjects.Select(x => x as PortKnockModel).ToArray();
				// An empty or multiple selection yields null, so the edit and delete commands act
				// only when exactly one row is selected.
				return selectedPortKnocks.Length == 1 ? selectedPortKnocks[0] : null;
			}
		}

		[Outlet]
		private ActionBar actionBar { get; set; }

		[Outlet]
		private NSMenuItem deleteMenu { get; set; }

		[Outlet]
		private NSMenuItem editMenu { get; set; }

		[Outlet]
		private NSMenuItem moveDownMenu { get; set; }

		[Outlet]
		private NSMenuItem moveUpMenu { get; set; }

		[Outlet]
		private NSArrayController portKnockArrayController { get; set; }

		[Outlet]
		private NSTableView portKnockTableView { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// One transformer instance is shared by the four bindings below, and each binds a
			// button's enabled state to the number of selected rows.
			HasSelectionTransformer hasSelectionTransformer = new HasSelectionTransformer();
			actionBar.AddActionButton(ArrowNewClick, NSImage.ImageNamed("fa-plus-24"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblNew);

			actionBar.AddActionButton(ArrowEditClick, NSImage.ImageNamed("fa-pencil-square-o-24"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblEdit)
					 .Bind(new NSString("enabled"), portKnockArrayController, "selectionIndexes.count", NSDictionary.FromObjectAndKey(hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			
			actionBar.AddActionButton(ArrowDeleteClick, NSImage.ImageNamed("fa-trash-o-24"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblDelete)
					 .Bind(new NSString("enabled"), portKnockArrayController, "selectionIndexes.count", NSDictionary.FromObjectAndKey(hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			
			actionBar.AddActionButton(ArrowUpClick, NSImage.ImageNamed("fa-arrow-up-24"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblMoveUp)
					 .Bind(new NSString("enabled"), portKnockArrayController, "selectionIndexes.count", NSDictionary.FromObjectAndKey(hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			
			actionBar.AddActionButton(ArrowDownClick, NSImage.ImageNamed("fa-arrow-down-24"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblMoveDown)
					 .Bind(new NSString("enabled"), portKnockArrayController, "selectionIndexes.count", NSDictionary.FromObjectAndKey(hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));

			// Rows are added here, after the outlets are connected, because the array controller
			// must exist before objects can be added to it.
			if (portKnocks != null)
			{
				foreach (PortKnock portKnock in portKnocks)
				{
					portKnockArrayController.AddObject(new PortKnockModel(portKnock));
				}
			}
		}

		[Action("DeleteMenuClick:")]
		private void DeleteMenuClick(NSObject sender)
		{
			DeleteCurrentPortKnock();
		}

		private void ArrowDeleteClick(object sender, EventArgs e)
		{
			DeleteCurrentPortKnock();
		}

		private void DeleteCurrentPortKnock()
		{
			PortKnockModel selectedPortKnock = SelectedPortKnock;
			if (selectedPortKnock == null)
			{
				return;
			}

			// Any answer other than Yes, including dismissing the prompt, leaves the list
			// unchanged.
			if (Kernel.UIService.ShowYesNoQuestionMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouReallyWantToDeleteTheSelectedPortKnock) != System.Windows.Forms.DialogResult.Yes)
			{
				return;
			}

			portKnockArrayController.Remove(selectedPortKnock);
			UpdateButtonsState();
		}

		[Action("EditMenuClick:")]
		private void EditMenuClick(NSObject sender)
		{
			EditCurrentPortKnock();
		}

		private void ArrowEditClick(object sender, EventArgs e)
		{
			EditCurrentPortKnock();
		}

		private void EditCurrentPortKnock()
		{
			PortKnockModel selectedPortKnock = SelectedPortKnock;
			if (selectedPortKnock == null)
			{
				return;
			}

			// The dialog edits this copy rather than the selected item, so Cancel leaves the row
			// as it was.
			PortKnockModel tmp = new PortKnockModel(new PortKnock());
			tmp.SetProtocolType(selectedPortKnock.PortKnock.ProtocolType);
			tmp.PortKnock.Port = selectedPortKnock.Port;

			EditPortKnockViewController editController = new EditPortKnockViewController(tmp.PortKnock);
			if (editController.ShowDialog(null) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}

			// Copied back field by field into the existing model, which keeps its place in the
			// list and its selection.
			selectedPortKnock.Port = tmp.PortKnock.Port;
			// editController.PortKnock is the same object as tmp.PortKnock, because a non-null
			// constructor argument replaces the dialog's default instance.
			selectedPortKnock.SetProtocolType(editController.PortKnock.ProtocolType);

			UpdateButtonsState();
		}

		private PortKnock[] GetPortKnocks()
		{
			// Follows the arranged order, which is what the move commands change.
			return portKnockArrayController.ArrangedObjects().Cast<PortKnockModel>().Select(x => x.PortKnock).ToArray();
		}

		[Action("MoveDownMenuClick:")]
		private void MoveDownMenuClick(NSObject sender)
		{
			ArrowDownClick(null, null);
		}

		private void ArrowDownClick(object sender, EventArgs e)
		{
			var objects = portKnockArrayController.ArrangedObjects();

			// A list of zero or one items has nothing to reorder.
			if (objects.Length <= 1)
			{
				return;
			}

			//can't move last entry down
			if ((int)portKnockArrayController.SelectionIndex < 0 || (int)portKnockArrayController.SelectionIndex == objects.Length - 1)
			{
				// Also returns when the selection index cast to int is negative, which counts as
				// no usable selection.
				return;
			}

			var index = (int)portKnockArrayController.SelectionIndex;

			var current = objects[index];

			if (current == null)
			{
				return;
			}

			// The item is removed, reinserted one place later and reselected. With three items and
			// the second selected (index 1), it moves to index 2 and stays selected.
			portKnockArrayController.RemoveAt((nint)index);
			portKnockArrayController.Insert(current, (nint)(index + 1));
			portKnockArrayController.SelectionIndex = (nuint)(index + 1);

			UpdateButtonsState();
		}

		[Action("MoveUpMenuClick:")]
		private void MoveUpMenuClick(NSObject sender)
		{
			ArrowUpClick(null, null);
		}

		private void ArrowUpClick(object sender, EventArgs e)
		{
			var objects = portKnockArrayController.ArrangedObjects();

			if (objects.Length <= 1)
			{
				return;
			}

			//can't move first entry up
			if ((int)portKnockArrayController.SelectionIndex <= 0)
			{
				// Index 0, or a negative value after the cast, leaves the list as it is.
				return;
			}

			var index = (int)portKnockArrayController.SelectionIndex;

			var current = objects[index];

			if (current == null)
			{
				return;
			}

			// Mirror of the move down: an item at index 2 is reinserted at index 1 and selected
			// there.
			portKnockArrayController.RemoveAt((nint)index);
			portKnockArrayController.Insert(current, (nint)(index - 1));
			portKnockArrayController.SelectionIndex = (nuint)(index - 1);

			UpdateButtonsState();
		}

		private void ArrowNewClick(object sender, EventArgs e)
		{
			var editPortKnockViewController = new EditPortKnockViewController();
			if (editPortKnockViewController.ShowDialog(null) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}

			// Appended at the end of the list, using the new PortKnock that the dialog filled.
			portKnockArrayController.AddObject(new PortKnockModel(editPortKnockViewController.PortKnock));

			UpdateButtonsState();
		}

		private void UpdateButtonsState()
		{
			// Only the menu items are set here; the action-bar buttons follow their selection
			// bindings.
			editMenu.Enabled = SelectedPortKnock != null;
			deleteMenu.Enabled = SelectedPortKnock != null;
		}

		void ReleaseDesignerOutlets()
		{
			// Disposes each connected outlet and clears its reference so it is not used again.
			if (actionBar != null)
			{
				actionBar.Dispose();
				actionBar = null;
			}

			if (portKnockArrayController != null)
			{
				portKnockArrayController.Dispose();
				portKnockArrayController = null;
			}

			if (portKnockTableView != null)
			{
				portKnockTableView.Dispose();
				portKnockTableView = null;
			}

			if (editMenu != null)
			{
				editMenu.Dispose();
				editMenu = null;
			}

			if (deleteMenu != null)
			{
				deleteMenu.Dispose();
				deleteMenu = null;
			}

			if (moveUpMenu != null)
			{
				moveUpMenu.Dispose();
				moveUpMenu = null;
			}

			if (moveDownMenu != null)
			{
				moveDownMenu.Dispose();
				moveDownMenu = null;
			}
		}
	}
}
