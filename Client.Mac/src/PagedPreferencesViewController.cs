/*
 * Preference page that groups other preference pages behind a sidebar outline and a tab view. The
 * constructor wraps each page in a TabPage, adds its name to the tree model shown in the sidebar,
 * and adds its view to the tab view. It then grows its own view to fit the tallest page and the
 * widest page plus 200 points. The sidebar selection is mirrored into currentTabIndex through KVO,
 * and close and key-window updates are forwarded to every page in order.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PagedPreferencesViewController")]
	public partial class PagedPreferencesViewController : BasePreferencesViewController
	{
		private readonly NSImage icon;
		/// <summary>
		/// Index of the shown tab, exported for KVO and kept equal to the first index of the
		/// sidebar's selection.
		/// </summary>
		private nuint _currentTabIndex = 0;
		private TabPage<BasePreferencesViewController>[] Pages { get; set; }
		
		[Export("currentTabIndex")]
		private nuint currentTabIndex { 
			get { return _currentTabIndex; } 
			set {
				WillChangeValue("currentTabIndex");
				this._currentTabIndex = value;
				DidChangeValue("currentTabIndex");
			}
		}

		[Export("preferencesTabsModel")]
		private SimpleTreeModel PreferencesTabsModel { get; set; }

		[Export("initWithCoder:")]
		public PagedPreferencesViewController(NSCoder coder) : base(coder) {
		}

		public PagedPreferencesViewController(string title, NSImage icon, BasePreferencesViewController[] pages) : base(nameof(PagedPreferencesViewController)) {
			PreferencesTabsModel = new SimpleTreeModel();
			Title = title;
			this.icon = icon;
			Pages = pages.Select(c => new TabPage<BasePreferencesViewController>(c.Title, c)).ToArray();
			// Sizes start from the nib's own view, so pages can only enlarge it.
			nfloat minHeight = View.Frame.Height;
			nfloat minWidth = View.Frame.Width;
			ovPreferencesTabs.Delegate = new OVPreferencesTabs ();
			ovPreferencesTabs.IntercellSpacing = new CGSize(3, 5);

			foreach (TabPage<BasePreferencesViewController> tabPage in Pages) {
			    PreferencesTabsModel.InsertObject(new TreeNode(Extensions.ToNSString(tabPage.Label)));
				NSTabViewItem item = new NSTabViewItem();
				tabPage.ViewController.Bind(Extensions.ToNSString("view"), this, "view", ObjectHelper.NSDictionaryEmpty);
				item.View = tabPage.ViewController.View;
				nfloat currentHeight = tabPage.ViewController.View.Frame.Height;
				// Each page's width counts with 200 added; a 500-point-wide page requires at least
				// 700.
				nfloat currentWidth = tabPage.ViewController.View.Frame.Width + 200;
				if(minHeight < currentHeight) {
					minHeight = currentHeight;
				}
				if (minWidth < currentWidth) {
					minWidth = currentWidth;
				}
				tvPreferencesTabs.Add (item);
			}
			// Applied once, after every page has been measured.
			View.SetFrameSize(new CGSize(minWidth, minHeight));
			// The nib's binding: the sidebar's tree controller lists the pages' names (and selects the first).
			tcPreferencesTabs.Bind("contentArray", this, "preferencesTabsModel.content", ObjectHelper.NSDictionaryEmpty);
			// Set here so the index is correct before any selection change is observed.
			currentTabIndex = (nuint)tcPreferencesTabs.SelectionIndexPath.IndexAtPosition (0);
			// Every later sidebar selection change updates currentTabIndex, which notifies its KVO
			// observers.
			ObservingHandler.StartObserving (tcPreferencesTabs, "selectionIndexPaths", NSKeyValueObservingOptions.New, (key, observedObject, change) => {
				currentTabIndex = (nuint)tcPreferencesTabs.SelectionIndexPath.IndexAtPosition (0);
			});
		}

		public override void OnClose() {
			// Each page receives OnClose; the base implementation is not called.
			Array.ForEach (Pages, c => c.ViewController.OnClose ());
		}

		public override void UpdateWhenWindowIsKey()
		{
			Array.ForEach(Pages, c => c.ViewController.UpdateWhenWindowIsKey());
		}

		public override NSImage Icon {
			get {
				return icon;
			}
		}

		public new PagedPreferencesView View {
			get {
				return (PagedPreferencesView)base.View;
			}
		}

		private class OVPreferencesTabs : NSOutlineViewDelegate
		{
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Makes the cell from the outline view's "preferencesTabsItem" template; the cast
				// throws if that view is not an NSTableCellView.
				NSTableCellView view = (NSTableCellView)outlineView.MakeView("preferencesTabsItem", this);
				return view;
			}
		}
	}
}
