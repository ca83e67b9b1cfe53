/*
 * Builds a tabbed dashboard panel: a strip of 20-point icon toggle buttons with a title label at
 * its right, above a box whose border colour follows the selected page and which holds a tab view
 * with no visible tabs. AddTabPage appends a button, a page and the layout constraints that chain
 * them left to right. The exported selectedTab property, observed through bindings, drives which
 * button is on and which title the label shows. Its setter also sets the border colour, shows the
 * page and runs the page callback. A separate transformer compares a string's length before and
 * after illegal-character trimming.
 */
using System;
using System.Linq;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using CoreImage;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager;
using System.Collections.Generic;
using Foundation;

namespace Client
{
	[Register("DashboardTabView")]
	public class DashboardTabView:NSView
	{
		/// <summary>
		/// Index of the current page; starts at 0 and may hold an index with no page, in which case
		/// the setter only stores it.
		/// </summary>
		private int _selectedTab = 0;
        private readonly NSBox _backgroundView = new NSBox();
        private readonly NSTabView _tabView = new NSTabView();
		private readonly NSTextField _descriptionTextField = new NSTextField();
		/// <summary>
		/// Pages in insertion order; each page's position equals its button Tag and the index its
		/// StringToBoolValueTransformer compares against.
		/// </summary>
		private readonly List<DashboardTabViewItem> Tabs = new List<DashboardTabViewItem>();
		private readonly NSView controlWrapperView = new NSView();

		/// <summary>
		/// Exported under the key that the buttons and description label bind to, so writes through
		/// this property reach them via key-value observing.
		/// </summary>
		[Export("selectedTab")]
		public int SelectedTab
		{
			get { return _selectedTab;}
			set
			{
				// Re-selecting the current index returns here without calling OnSelected;
				// ReloadSelectedTab calls it directly for that case.
				if (value == _selectedTab)
				{
					return;
				}
				// Only this setter applies the page's border colour, shows the page and calls
				// OnSelected; a button click goes through it too.
				SetSelectedTabValue(value);

				// An out-of-range index is still stored and announced, so every bound button turns
				// off and the label goes empty, but the page and border stay as they were.
				if (_selectedTab < Tabs.Count)
				{
					var currentTab = Tabs[_selectedTab];
					if (currentTab != null)
					{
						_tabView.SelectAt(_selectedTab);
						_backgroundView.BorderColor = currentTab.BorderColor;
						if (currentTab.OnSelected != null)
						{
							currentTab.OnSelected();
						}
					}
				}
			}
		}

		public int TabCount
		{
			get { return Tabs.Count(); }
		}

		public DashboardTabView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

	    public DashboardTabView()
	    {
		    Initialize();
	    }

		public void AddTabPage(NSView view, string title, NSImage image, NSColor tabBorderColor, Func<bool> visible = null, Action onSelected = null)
		{
			NSButton button = new NSButton();
			button.BezelStyle = NSBezelStyle.RegularSquare;
			button.SetButtonType(NSButtonType.Toggle);
			button.Bordered = false;
			button.ToolTip = title;
			button.Image = image;
			button.ImageScaling = NSImageScale.ProportionallyDown;
			// Tag and the transformer's index both equal the page's future position in Tabs, since
			// the page is appended at the end of this method.
			button.Tag = Tabs.Count;
			button.Activated += (sender, args) =>
			{
				if (sender is NSButton btn)
				{
					SelectedTab = (int)btn.Tag;
				}
			};
			// Binding the button state to selectedTab turns it on only when its index is selected;
			// toggling it off writes back the current selection, so the value does not change.
			button.Bind(DeviceSettingsExtension.StringValueProperty, this, "selectedTab", NSDictionary.FromObjectAndKey(new StringToBoolValueTransformer(this, Tabs.Count), AppkitConstants.NSValueTransformerBindingOption));

			button.TranslatesAutoresizingMaskIntoConstraints = false;
			controlWrapperView.AddSubview(button);
			// Kept on the page item so RefreshButtons can collapse the button to zero width.
			var widthConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 20);
			button.AddConstraints(new []
			{
				widthConstraint,
				NSLayoutConstraint.Create(button, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20),
			});

			// The first button is pinned to the wrapper's left edge. Its colour is applied here
			// because selectedTab already starts at 0 and the setter would return early for 0.
			if (Tabs.Count == 0)
			{
				controlWrapperView.AddConstraint(NSLayoutConstraint.Create(button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, controlWrapperView, NSLayoutAttribute.Left, 1, 0));
				_backgroundView.BorderColor = tabBorderColor;
			}
			else
			{
				var last = Tabs.Last();
				// The previous last button's padding tied the description label to it; it is
				// swapped for a 10-point gap to the new button, so the label always follows the
				// newest button. With three tabs the buttons start at x=0, 30 and 60 and the label
				// at 90.
				controlWrapperView.RemoveConstraint(last.TabButtonRightPadding);

				last.TabButtonRightPadding = NSLayoutConstraint.Create(button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, last.TabButton, NSLayoutAttribute.Right, 1, 10);
				controlWrapperView.AddConstraint(last.TabButtonRightPadding);
			}

			var tabViewItem = new DashboardTabViewItem(Tabs.Count, tabBorderColor, button, widthConstraint, visible, onSelected);
			tabViewItem.Label = title;
			tabViewItem.View = view;

			// Each item's padding constraint is the gap after its button, to the next button or,
			// for the newest, to the label.
			tabViewItem.TabButtonRightPadding = NSLayoutConstraint.Create(_descriptionTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, button, NSLayoutAttribute.Right, 1, 10);
			controlWrapperView.AddConstraint(tabViewItem.TabButtonRightPadding);
			Tabs.Add(tabViewItem);
			_tabView.Add(tabViewItem);
		}

		public void RefreshButtons()
		{
			foreach (var tab in Tabs)
			{
				// A tab with no visibility callback counts as visible; only an explicit false
				// hides it.
				var visibility = tab.IsVisible?.Invoke() != false;
				// Hiding collapses both the button and the 10-point gap after it, so later buttons
				// close up; with the middle of three hidden, the third starts at x=30.
				tab.TabButtonWidth.Constant = visibility ? 20 : 0;
				tab.TabButtonRightPadding.Constant = visibility ? 10 : 0;
			}
		}

		public void ReloadSelectedTab()
		{
			if (SelectedTab < TabCount)
			{
				var currentTab = Tabs[SelectedTab];
				// If the current page has become hidden, the first visible page in order is
				// selected instead, which runs its OnSelected through the setter; if none is
				// visible the selection is left unchanged.
				if (currentTab.IsVisible != null && !currentTab.IsVisible())
				{
					for (var i = 0; i < Tabs.Count; i++)
					{
						currentTab = Tabs[i];
						if (currentTab.IsVisible == null || currentTab.IsVisible())
						{
							SelectedTab = i;
							break;
						}
					}
				}
				else if (currentTab != null)
				{
					// Otherwise the current page's callback runs again, which the setter skips for
					// an unchanged index.
					currentTab.OnSelected?.Invoke();
				}
			}
		}

		private void Initialize()
		{
			#region Wrapper view
			controlWrapperView.TranslatesAutoresizingMaskIntoConstraints = false;

			AddSubview(controlWrapperView);
			// The wrapper spans the full width at the top and is 20 points high; the background
			// box below starts 8 points under it.
			AddConstraints(new[]
			{
				// controlWrapperView constraint to parent
				NSLayoutConstraint.Create(controlWrapperView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(controlWrapperView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(controlWrapperView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
			});
			// controlWrapperView height
			controlWrapperView.AddConstraint(NSLayoutConstraint.Create(controlWrapperView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
			#endregion Wrapper view
			#region NSTextField
			_descriptionTextField.DrawsBackground = false;
			_descriptionTextField.Bordered = false;
			_descriptionTextField.Editable = false;
			_descriptionTextField.Selectable = false;
			_descriptionTextField.Font = FontHelper.GetFont("Font Awesome 5 Pro-Solid-900", 18);
			// Label text follows selectedTab through ToStringValueTransformer, showing the
			// selected page's title.
			_descriptionTextField.Bind(DeviceSettingsExtension.StringValueProperty, this, "selectedTab", NSDictionary.FromObjectAndKey(new ToStringValueTransformer(this), AppkitConstants.NSValueTransformerBindingOption));

			_descriptionTextField.TranslatesAutoresizingMaskIntoConstraints = false;
			controlWrapperView.AddSubview(_descriptionTextField);
			// Only top and right are pinned here; the label's left edge comes from the newest
			// button's padding constraint added in AddTabPage.
			controlWrapperView.AddConstraints(new[]
			{
				// _descriptionTextField constraint to parent
				NSLayoutConstraint.Create(_descriptionTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, controlWrapperView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_descriptionTextField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, controlWrapperView, NSLayoutAttribute.Right, 1, 0),
			});
			// _descriptionTextField height
			_descriptionTextField.AddConstraint(NSLayoutConstraint.Create(_descriptionTextField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
			#endregion NSTextField
			#region Background color
			_backgroundView.TitlePosition = NSTitlePosition.NoTitle;
			_backgroundView.BoxType = NSBoxType.Custom;
			// The border stays clear until the first page is added or a page is selected.
			_backgroundView.BorderColor = NSColor.Clear;
			_backgroundView.FillColor = NSColor.Clear;
			_backgroundView.ContentViewMargins = new CGSize(0, 0);
			_backgroundView.TranslatesAutoresizingMaskIntoConstraints = false;
			AddSubview(_backgroundView);
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(_backgroundView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_backgroundView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, controlWrapperView, NSLayoutAttribute.Bottom, 1, 8),
				NSLayoutConstraint.Create(_backgroundView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_backgroundView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
			});
			#endregion Background color

	        #region _tabView
			// The tab view draws no tabs or border; pages change only through SelectAt in the
			// selectedTab setter.
			_tabView.TabViewType = NSTabViewType.NSNoTabsNoBorder;
			_tabView.DrawsBackground = false;
			_tabView.Hidden = false;

			_tabView.TranslatesAutoresizingMaskIntoConstraints = false;
			_backgroundView.AddSubview(_tabView);
			_backgroundView.AddConstraints(new[]
			{
				// _tabView constraint to parent
				NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _backgroundView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _backgroundView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _backgroundView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _backgroundView, NSLayoutAttribute.Bottom, 1, 0),
			});
			#endregion _tabView
		}

		/// <summary>
		/// Wrapping the assignment in WillChangeValue and DidChangeValue notifies the bound buttons
		/// and label; the setter calls this before reading _selectedTab for the page.
		/// </summary>
		private void SetSelectedTabValue(int value)
		{
			WillChangeValue("selectedTab");
			_selectedTab = value;
			DidChangeValue("selectedTab");
		}

		/// <summary>
		/// Page item holding its button, layout constraints and callbacks; IsVisible and OnSelected
		/// may be null.
		/// </summary>
		private class DashboardTabViewItem:NSTabViewItem
		{
			public DashboardTabViewItem(int index, NSColor borderColor, NSButton tabButton, NSLayoutConstraint tabButtonWidth, Func<bool> visible, Action onSelected)
			{
				this.Index = index;
				this.BorderColor = borderColor;
				this.TabButton = tabButton;
				this.TabButtonWidth = tabButtonWidth;
				this.IsVisible = visible;
				this.OnSelected = onSelected;
			}

			public NSColor BorderColor { get; private set; }
			public int Index { get; private set; }
			public Func<bool> IsVisible { get; private set; }
			public Action OnSelected { get; private set; }
			public NSButton TabButton { get; private set; }
			public NSLayoutConstraint TabButtonRightPadding { get; set; }
			public NSLayoutConstraint TabButtonWidth { get; private set; }
		}

		private class ToStringValueTransformer:NSValueTransformer
		{
			private readonly DashboardTabView _view;
			public ToStringValueTransformer(DashboardTabView view)
			{
				_view = view;
			}

			public override NSObject TransformedValue(NSObject value)
			{
				var selectedTab = 0;
				if (value is NSNumber tag)
				{
					selectedTab = tag.Int32Value;
				}

				// Non-number input counts as index 0; an index at or past the page count yields an
				// empty string.
				return new NSString(selectedTab >= _view.TabCount ? string.Empty : _view.Tabs[selectedTab].Label);
			}
		}

		private class StringToBoolValueTransformer : NSValueTransformer
		{
			private readonly DashboardTabView _view;
			private readonly int _tab;
			public StringToBoolValueTransformer(DashboardTabView view, int tab)
			{
				_view = view;
				_tab = tab;
			}

			public override NSObject TransformedValue(NSObject value)
			{
				var selectedTab = 0;
				if (value is NSNumber tag)
				{
					selectedTab = tag.Int32Value;
				}

				// The button for index 2 gets true only when selectedTab is 2; a non-number value
				// is treated as 0.
				return NSNumber.FromBoolean(selectedTab == _tab);
			}

			public override NSObject ReverseTransformedValue(NSObject value)
			{
				var isTrue = false;
				if (value is NSNumber bValue)
				{
					isTrue = bValue.BoolValue;
				}

				// Toggled on, the button's own index becomes the selection; toggled off, the
				// current selection is returned unchanged, so clicking a selected button cannot
				// leave nothing selected.
				return NSNumber.FromInt32(isTrue ? _tab : _view.SelectedTab);
			}
		}
	}

	[Register("HasNoInvalidCharactersTransformer")]
	public class HasNoInvalidCharactersTransformer:NSValueTransformer
	{
		/// <summary>
		/// Non-string input yields false; otherwise true when trimming with an empty string and a
		/// backslash as arguments leaves the length unchanged.
		/// </summary>
		public override NSObject TransformedValue(NSObject value)
		{
			var text = value as NSString;
			if (text == null)
			{
				return new NSNumber(false);
			}
			var str = text.ToString();
			return new NSNumber(str.Length == Daldevel.Hub.Interoperability.Common.FileUtils.TrimIllegalChars(str, string.Empty, new[] { '\\' }).Length);
		}
	}
}
