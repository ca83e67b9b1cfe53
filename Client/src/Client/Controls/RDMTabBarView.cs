using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Foundation;

namespace Client.Controls
{
	/// <summary>
	/// Registered under this name so Objective-C, including nib and storyboard loading, can create
	/// and refer to the class.
	/// </summary>
	[Register("RDMTabBarView")]
	public class RDMTabBarView : NSView
	{
		RDMTabBarItem _selectedTabBarItem;
		RDMTabBarDelegate _Delegate;
		bool _DrawBackground;

		/// <summary>
		/// The color for the separator which is drawn on top (in an unflipped view) or at the bottom (in a flipped view) of
		/// the TabBarView when DrawBackground is set.
		/// </summary>
		static readonly NSColor BorderColor = NSColor.FromDeviceWhite((nfloat)0.2, (nfloat)1.0);

		/// <summary>
		/// The top color of the gradient the background gets painted in when DrawBackground is set.
		/// </summary>
		static readonly NSColor BackgroundColorTop = NSColor.FromCalibratedRgba((nfloat)0.851, (nfloat)0.851, (nfloat)0.851, (nfloat)1.0);

		/// <summary>
		/// The bottom color of the gradient the background gets painted in when DrawBackground is set.
		/// </summary>
		static readonly NSColor BackgroundColorBottom = NSColor.FromCalibratedRgba((nfloat)0.7, (nfloat)0.7, (nfloat)0.7, (nfloat)1.0);

		/// <summary>
		/// The gradient to paint a TabBarItem in, from a transparent to an opaque gray.
		/// </summary>
		public static readonly NSGradient TabBarItemGradient = new NSGradient(
			new[]
					{
						NSColor.FromCalibratedWhite((nfloat)0.7f, 0f),
						NSColor.FromCalibratedWhite((nfloat)0.7f, (nfloat)1.0),
					},
			new[] { 0f, 0.5f, 1.0f },
			NSColorSpace.GenericGrayColorSpace
		);

		/// <summary>
		/// Called when creating the managed representation of an unmanaged view.
		/// </summary>
		/// <param name="handle">A pointer to the native view.</param>
		public RDMTabBarView (IntPtr handle) : base (handle)
		{
		}

		public RDMTabBarView ()
		{
		}

		public RDMTabBarView (CGRect frameRect) : base (frameRect)
		{
		}

		/// <summary>
		/// Initializes the view from the given coder.
		/// </summary>
		/// <param name="coder">A <see cref="NSCoder" /> instance.</param>
		public RDMTabBarView (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// The object which gets notified when tabs are selected.
		/// </summary>
		public RDMTabBarDelegate Delegate
		{
			get
			{
				return _Delegate;
			}
			set
			{
				_Delegate = value;
			}
		}

		/// <summary>
		/// Whether to draw a gradient background or not.
		/// </summary>
		public bool DrawBackground
		{
			get
			{
				return _DrawBackground;
			}
			set
			{
				_DrawBackground = value;
			}
		}

		/// <summary>
		/// Whether the coordinate origin is in the top left corner or in the bottom left corner.
		/// </summary>
		public override bool IsFlipped
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The width a tab (see <see cref="RDMTabBarItem" />) will get.
		/// </summary>
		public float TabBarItemWidth
		{
			get
			{
				return 32;
			}
		}

		/// <summary>
		/// The object wrapping the currently selected item. Setting this property will make it the currently selected item.
		/// </summary>
		public RDMTabBarItem SelectedTabBarItem
		{
			get
			{
				return _selectedTabBarItem;
			}
			set
			{
				// Values not in Items, including null, are ignored and leave the selection
				// unchanged.
				if (_Items.Contains(value))
				{
					SelectedIndex = (int)_Items.IndexOf(value);

					// Re-applies every state so that only the selected item is On, even if several
					// were On before.
					int index = 0;
					_Items.ForEach(i => {
						i.State = (index == this.SelectedIndex) ? NSCellStateValue.On : NSCellStateValue.Off;
						index++;
					});
				}
			}
		}

		List<RDMTabBarItem> _Items = new List<RDMTabBarItem>();
		/// <summary>
		/// The list of items (tabs, see <see cref="RDMTabBarItem" />).
		/// </summary>
		public List<RDMTabBarItem> Items
		{
			get
			{
				return _Items;
			}
			set
			{
				// Assigning the same list instance again does nothing. Otherwise the previous list
				// is emptied as its buttons are removed.
				if (!object.ReferenceEquals (value, _Items))
				{
					ClearSubviews ();
					_Items = value;

					// Found against the new list, so this is -1 when the old selection isn't in it
					// and every button starts Off.
					int index = _Items.IndexOf (SelectedTabBarItem);

					int i = 0;
					_Items.ForEach(item => {
						NSButton itemButton = item.Item;
						// Only the size matters here; PositionSubviews sets the x coordinates once
						// all buttons are added.
						itemButton.Frame = new CGRect (0, 0, TabBarItemWidth, Bounds.Height);
						itemButton.State = (i == index) ? NSCellStateValue.On : NSCellStateValue.Off;
						// This must match the Action export on SelectTabBarItem, or clicks reach
						// no handler.
						itemButton.Action = new Selector ("selectTabBarItem:");
						itemButton.Target = this;
						AddSubview (itemButton);
						i++;
					});
					
					PositionSubviews ();

					// Falls back to the first tab, or to null when the new list is empty.
					if (!_Items.Contains (SelectedTabBarItem)) {
						if (_Items.Count > 0) {
							SelectedTabBarItem = _Items[0];
						} else {
							_selectedTabBarItem = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// The selected object in the list <see cref="Items" />.
		/// </summary>
		[Export ("selectedIndex")]
		public int SelectedIndex {
			get {
				// This is -1 when nothing is selected.
				return (int)_Items.IndexOf (SelectedTabBarItem);
			}
			set {
				if (value != SelectedIndex) {
					if (value < _Items.Count) {
						// The Will/DidChangeValue pair lets key-value observers of the exported
						// "selectedIndex" see the change.
						WillChangeValue ("selectedIndex");

						if (_selectedTabBarItem != null) {
							_selectedTabBarItem.State = NSCellStateValue.Off;
						}
						_selectedTabBarItem = _Items [value];
						_selectedTabBarItem.State = NSCellStateValue.On;

						DidChangeValue ("selectedIndex");
					}
				}
			}
		}

		#region Drawing

		/// <summary>
		/// Does the drawing.
		/// </summary>
		/// <param name="dirtyRect">The area that needs to be drawn.</param>
		public override void DrawRect (CGRect dirtyRect)
		{
			if (DrawBackground) {
				/* draw the background */
				if (BackgroundColorTop != null && BackgroundColorBottom != null)
				{
					var gradient = new NSGradient (BackgroundColorTop, BackgroundColorBottom);
					gradient.DrawInRect (Bounds, 90);
				}

				/* draw the border */
				if (BorderColor != null) {
					BorderColor.SetStroke ();
					// A width of 0 draws the thinnest line the device can show. This is a
					// process-wide default, so it also applies to later strokes that use it.
					NSBezierPath.DefaultLineWidth = 0.0f;
					// Because the view is flipped, y = Bounds.Height is the bottom edge.
					NSBezierPath.StrokeLine (new CGPoint (Bounds.X, Bounds.Height), new CGPoint (Bounds.X + Bounds.Width, Bounds.Height));
				}
			}
		}
		#endregion

		#region Positioning

		public override void ResizeSubviewsWithOldSize (CGSize oldSize)
		{
			base.ResizeSubviewsWithOldSize (oldSize);
			// Centres the buttons again after the width changes.
			PositionSubviews ();
		}

		/// <summary>
		/// Evenly positions the buttons by calculating their x coordinate.
		/// </summary>
		void PositionSubviews ()
		{
			float itemsWidth = (float)_Items.Count * TabBarItemWidth;
			// For example, 3 tabs in a 200-wide view take 96, so startX = floor(104 / 2) = 52.
			// startX goes negative once the tabs are wider than the view.
			float startX = (float)Math.Floor ((Bounds.Width - (nfloat)itemsWidth) / (nfloat)2);
			float nextX = startX;
			_Items.ForEach(item => {
				NSButton itemButton = item.Item;
				itemButton.Frame = new CGRect(nextX, Bounds.Y, TabBarItemWidth, Bounds.Height);
				nextX += TabBarItemWidth;
			});
		}
		#endregion

		#region Button Actions

		[Action("selectTabBarItem:")]
		void SelectTabBarItem (NSObject sender)
		{
			int index = -1;
			for ( int i = 0 ; i < _Items.Count ; i++ ) {
				// Matches the clicked button by reference, so a sender that isn't one of the tab
				// buttons is ignored.
				if (object.ReferenceEquals(sender, _Items[i].Item)) {
					index = i;
					break;
				}
			}

			if (index == -1) {
				return;
			}

			RDMTabBarItem item = _Items[index];

			// The delegate hears WillSelectTab before the selection changes and DidSelectTab after
			// it.
			if (Delegate != null)
			{
				Delegate.WillSelectTab(index);
			}
			this.SelectedTabBarItem = item;
			if (Delegate != null)
			{
				Delegate.DidSelectTab(index);
			}
		}
		#endregion

		#region NSResponder-related methods

		protected override void Dispose (bool disposing)
		{
			// Detaches the buttons before native teardown. This runs only when disposing is
			// true.
			if (disposing) {
				ClearSubviews ();
			}
			base.Dispose (disposing);
		}

		void ClearSubviews ()
		{
			_Items.ForEach (item => { ((NSView)item.Item).RemoveFromSuperview (); });
			_Items.Clear ();
		}
		#endregion
	}
}
