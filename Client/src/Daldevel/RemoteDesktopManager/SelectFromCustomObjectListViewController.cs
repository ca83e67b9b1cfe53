/*
 * Shows a header and a single labelled pop-up button whose choices are Item objects, with a blank
 * Item placed first. Cocoa bindings tie the pop-up to the availableItems and selectedItem keys, so
 * the user's choice arrives through the SelectedItem setter and is announced through key-value
 * observing. On OK, the chosen Item is copied to Result unless its text is empty, so the blank
 * entry works as a "nothing chosen" state.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	public class SelectFromCustomObjectListViewController<T> : BaseViewController
	{
		private readonly Item emptyItem;
		private readonly HeaderView headerView;
		private readonly List<Item> list = new List<Item>();
		private readonly string labelText;
		private Item selectedItem;

		public SelectFromCustomObjectListViewController(ConnectionEngine engine) : base(engine)
		{
		}

		public SelectFromCustomObjectListViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectFromCustomObjectListViewController(NSCoder coder) : base(coder)
		{
		}

		public SelectFromCustomObjectListViewController(
			ConnectionEngine engine,
			List<string> list,
			string labelText,
			string headerText) : base(engine)
		{
			// The blank Item goes first so the pop-up can start on it and the OK check can reject
			// it.
			this.emptyItem = new Item(String.Empty);
			this.list.Add(this.emptyItem);
			foreach (var t in list)
			{
				this.list.Add(new Item(t));
			}

			this.headerView = new HeaderView();

			this.headerView.Title = headerText;
			this.labelText = labelText;
		}

		public SelectFromCustomObjectListViewController(ConnectionEngine engine, List<Item> list, string labelText,
			string headerText) : base(engine, "SelectFromCustomObjectListView", NSBundle.MainBundle)
		{
			this.emptyItem = new Item(String.Empty);
			this.list.Add(this.emptyItem);
			this.list.AddRange(list);
			this.headerView = new HeaderView();

			this.headerView.Title = headerText;
			this.labelText = labelText;
		}

		public Item Result { get; set; }

		[Export("availableItems")]
		private NSArray AvailableItems
		{
			// Builds a new NSArray on each read, so the binding gets the list as it stands at that
			// moment.
			get { return NSArray.FromObjects(list.ToArray()); }
		}

		[Export("selectedItem")]
		private new NSObject SelectedItem
		{
			get { return this.selectedItem; }
			set
			{
				// Will/DidChangeValue bracket the assignment so the pop-up's selectedObject
				// binding is notified; a null coming back from the binding is mapped to the blank
				// Item.
				WillChangeValue("selectedItem");

				if (value == null)
				{
					this.selectedItem = this.emptyItem;
				}
				else
				{
					this.selectedItem = (Item) value;
				}

				DidChangeValue("selectedItem");
			}
		}

		public override void LoadView()
		{
			base.LoadView();

			this.headerView.TranslatesAutoresizingMaskIntoConstraints = false;
			this.headerView.Image = ImageResources.ApplicationRDMLarge;
			this.headerView.EmbedUnder(this.View);

			var ui = BuildUIGrid();

			var uiSize = ui.GetMinimumSize();

			// Height adds 75 to the grid's minimum height; for example, a 350 by 60 grid gives a
			// preferred size of 350 by 135.
			View.PreferredSize = new CGSize(uiSize.Width, uiSize.Height + 75);

			// Set after the bindings exist so the pop-up shows the blank Item, which
			// OnBeforeOKClick refuses until another is chosen.
			this.SelectedItem = emptyItem;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// Any item with empty text blocks OK, not just the blank placeholder.
			if (this.selectedItem.Text == String.Empty)
				return false;

			Result = selectedItem;

			return true;
		}

		private UIGrid.UIGrid BuildUIGrid()
		{
			var ui = new UIGrid.UIGrid(this.Class.Name);

			var box = ui.CreateBox();

			var popUpCell = new UIGrid.UIPopUpButtonCell(250);

			popUpCell.NativeButton.Bind("content", this, "self.availableItems");

			// contentValues reads the text key of each Item, so the pop-up titles come from
			// Item.Text, while selectedObject hands back the Item itself.
			popUpCell.NativeButton.Bind("contentValues", this, "self.availableItems.text");

			popUpCell.NativeButton.Bind("selectedObject", this, "self.selectedItem");


			box.CreateStandardRow(new UIGrid.UILabelCell(this.labelText, 100), popUpCell);

			ui.EmbedUnder(View, headerView);

			return ui;
		}


		/// <summary>
		/// Pairs a display string with an optional T payload; deriving from NSObject lets it sit in
		/// an NSArray and expose text to bindings. The text-only constructor leaves InternalItem at
		/// default(T).
		/// </summary>
		public class Item : NSObject
		{
			public Item(string text)
			{
				this.Text = text;
			}

			public Item(T item, string text)
			{
				this.InternalItem = item;
				this.Text = text;
			}

			public T InternalItem { get; }

			[Export("text")]
			public string Text { get; }
		}
	}
}
