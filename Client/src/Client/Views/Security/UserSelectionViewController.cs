/*
 * Shows a list of user names, sorted alphabetically, each with a checkbox whose starting state
 * comes from the dictionary passed to the constructor. Select All and Unselect All buttons tick or
 * clear every row's checkbox. The ticked state lives only in the NSButton stored in each row of
 * ListCell; this class never writes it back to the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using ConnectionEngine = Daldevel.RemoteDesktopManager.Managers.ConnectionEngine;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Daldevel.UIGrid;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;

namespace Client.Views.Security
{
	public class UserSelectionViewController : BaseViewController
	{
		public UIMultiColumnListCell ListCell;
		/// <summary>
		/// Key is the user name shown in the name column; value is that row's starting checkbox
		/// state.
		/// </summary>
		readonly Dictionary<string, bool> users;

		public UserSelectionViewController(ConnectionEngine engine, Dictionary<String, bool> users) : base(engine)
		{
			this.users = users;
		}

		public override void LoadView()
		{
			base.LoadView();

			var grid = new UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);

			var selectAllBtn = new UIButtonCell(UIResources.lblSelectAll, 200, true);
			EventSubscriptionHandler.RegisterEventHandler(SelectAll, eventHandler => selectAllBtn.NativeButton.Activated += eventHandler, eventHandler => selectAllBtn.NativeButton.Activated -= eventHandler);

			var unselectAllBtn = new UIButtonCell(UIResources.butUnselectAll, 200, true);
			EventSubscriptionHandler.RegisterEventHandler(UnselectAll, eventHandler => unselectAllBtn.NativeButton.Activated += eventHandler, eventHandler => unselectAllBtn.NativeButton.Activated -= eventHandler);

			box.CreateStandardRow(selectAllBtn, unselectAllBtn);

			// Each tuple is (column id, header title, width). The ids double as keys in each row's
			// dictionary, and the widths 32 + 468 = 500 fill the 500-wide list.
			var headerTitles = new (string, string, float)[]
			{
				("selected", string.Empty, 32),
				("name", UIResources.lblName, 468),
			};

			var content = new List<Dictionary<string, NSObject>>();
			// Sorting by key fixes the row order, so it does not depend on the dictionary's
			// enumeration order.
			foreach (var user in users.OrderBy((u) => u.Key))
			{
				var item = new Dictionary<string, NSObject>();

				var switchControl = new NSButton();
				switchControl.SetButtonType(NSButtonType.Switch);
				switchControl.Title = string.Empty;
				switchControl.State = (user.Value) ? NSCellStateValue.On : NSCellStateValue.Off;
				// The key is "selected", and SelectAll and UnselectAll look buttons up by that
				// literal, so the two must stay equal.
				item.Add(headerTitles[0].Item1, switchControl);

				item.Add(headerTitles[1].Item1, new NSString(user.Key));
				content.Add(item);
			}

			ListCell = new UIMultiColumnListCell(500, headerTitles, false);
			ListCell.SetContent(content.ToArray());
			box.CreateRow(500, ListCell);

			// Header with icon
			var headerView = new HeaderView();
			headerView.TranslatesAutoresizingMaskIntoConstraints = false;
			headerView.Title = UIResources.gbUserSynchronization;
			headerView.Image = ImageResources.RibbonRefreshFromADLarge;
			headerView.EmbedUnder(this.View);
			// End of header with icon

			var parentSize = grid.GetMinimumSize(false, false);
			parentSize.Height += 75;
			// The width is forced to 500 to match the list cell's width instead of the grid's
			// computed minimum.
			parentSize.Width = 500;
			View.PreferredSize = parentSize;

			grid.EmbedUnder(View, headerView);
		}

		private void SelectAll(object sender, EventArgs e)
		{
			// Each arranged row's "selected" entry is cast straight to NSButton, which holds
			// because LoadView stores an NSButton under that key for every row.
			foreach (UIMultiColumnListCell.ListObject item in ListCell.NativeArrayController.ArrangedObjects())
			{
				var button = (NSButton)item.RowData["selected"];
				button.State = NSCellStateValue.On;
			}
		}

		private void UnselectAll(object sender, EventArgs e)
		{
			foreach (UIMultiColumnListCell.ListObject item in ListCell.NativeArrayController.ArrangedObjects())
			{
				var button = (NSButton)item.RowData["selected"];
				button.State = NSCellStateValue.Off;
			}
		}
	}
}
