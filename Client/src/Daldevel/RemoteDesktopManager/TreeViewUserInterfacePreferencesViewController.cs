/*
 * Builds the Tree View preferences page in code as one box of rows. Three label-plus-popup rows
 * choose modifier keys and the default vault root type. Each checkbox row after them starts with a
 * 250-point spacer, so the checkboxes line up under the popups past the 250-point label column.
 * Every control is wired by Cocoa bindings to key paths on this controller, and the grid is
 * finally embedded under a new base view.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class TreeViewUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public TreeViewUserInterfacePreferencesViewController(NSCoder coder)
            : base(coder)
        {
        }

        public TreeViewUserInterfacePreferencesViewController()
        {
        }

        public override AppKit.NSImage Icon
        {
            get
            {
				return AppKit.NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
            }
        }

        public override void LoadView()
        {
			// create this.UI
			var grid = new UIGrid.UIGrid(UIResources.gridTreeView);
			var box = grid.CreateBox(UIResources.gbTreeView);

			var popUp1 = new UIPopUpButtonCell(260f);
			// The popup takes its items from ModifierItems, shows each item's Title, and writes
			// the selected item's tag to Modifier, so the current choice is matched by tag, not by
			// index or title.
			popUp1.NativeButton.Bind("content", this, "ModifierItems");
			popUp1.NativeButton.Bind("contentValues", this, "ModifierItems.Title");
			popUp1.NativeButton.Bind("selectedTag", this, "Modifier");

			var row1 = box.CreateStandardRow();
			row1.AddCell(new UILabelCell(UIResources.lblShortcutOverlay, 250f, true));
			row1.AddCell(popUp1);

			var popUp2 = new UIPopUpButtonCell(260f);
			// Shares the ModifierItems list with the first popup but stores its choice in
			// JumpToModifier, so the two settings can differ.
			popUp2.NativeButton.Bind("content", this, "ModifierItems");
			popUp2.NativeButton.Bind("contentValues", this, "ModifierItems.Title");
			popUp2.NativeButton.Bind("selectedTag", this, "JumpToModifier");

			var row2 = box.CreateStandardRow();
			row2.AddCell(new UILabelCell(UIResources.lblJumpDisplayClue, 250f, true));
			row2.AddCell(popUp2);

			var popUp4 = new UIPopUpButtonCell(260f);
			// Uses a separate ModifierRootItems list whose tags feed DefaultVaultRootType.
			popUp4.NativeButton.Bind("content", this, "ModifierRootItems");
			popUp4.NativeButton.Bind("contentValues", this, "ModifierRootItems.Title");
			popUp4.NativeButton.Bind("selectedTag", this, "DefaultVaultRootType");

			var row4 = box.CreateStandardRow();
			row4.AddCell(new UILabelCell(UIResources.lblDefaultVaultRootLabel, 250f, true));
			row4.AddCell(popUp4);

			var cb1 = new UICheckBoxCell(UIResources.lblAutoFocusTabOnItemSelect);
			cb1.NativeButton.Bind("value", this, "AutoFocusTabOnItemSelect");

			var row5 = box.CreateCheckboxRow();
			// The spacer's 250 width matches the label cells above, keeping this checkbox in the
			// popup column.
			row5.AddCell(new UISpaceCell(250));
			row5.AddCell(cb1);

			var cb2 = new UICheckBoxCell(UIResources.lblAutoFocusTabContentOnSelect);
			cb2.NativeButton.Bind("value", this, "AutoFocusTabContentOnSelect");

			var row6 = box.CreateCheckboxRow();
			row6.AddCell(new UISpaceCell(250));
			row6.AddCell(cb2);

			var cb3 = new UICheckBoxCell(UIResources.lblAutoFocusItemOnTabSelect);
			cb3.NativeButton.Bind("value", this, "AutoFocusItemOnTabSelect");

			var row7 = box.CreateCheckboxRow();
			row7.AddCell(new UISpaceCell(250));
			row7.AddCell(cb3);

			var cb5 = new UICheckBoxCell(UIResources.lblDisableDragAndDrop);
			cb5.NativeButton.Bind("value", this, "DisableDrag");

			var row9 = box.CreateCheckboxRow();
			row9.AddCell(new UISpaceCell(250));
			row9.AddCell(cb5);


			var cb8 = new UICheckBoxCell(UIResources.lblLoadCredentialsInSessions);
			cb8.NativeButton.Bind("value", this, "LoadCredentialsInSessions");

			var row18 = box.CreateCheckboxRow();
			row18.AddCell(new UISpaceCell(250));
			row18.AddCell(cb8);

			var cb10 = new UICheckBoxCell(UIResources.lblLoadSessionToolInSessions);
			cb10.NativeButton.Bind("value", this, "LoadSessionToolInSessions");

			var row20 = box.CreateCheckboxRow();
			row20.AddCell(new UISpaceCell(250));
			row20.AddCell(cb10);

			// this.View
			this.View = new BaseView(new CoreGraphics.CGRect(0, 0, 410, 200));
		    // EmbedUnder attaches the grid's view to this.View in place of the explicit edge
		    // constraints the other pages add by hand; the two null arguments are passed as they
		    // stand.
		    grid.EmbedUnder(this.View, null, null);

        }

        protected override void Initialize()
        {
            this.Title = UIResources.butTreeView;
            base.Initialize();
        }
    }
}
