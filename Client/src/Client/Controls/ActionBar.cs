/*
 * An AppKit box that lays out a horizontal row of small buttons and pull-down menu buttons inside
 * an inner container view, next to a spacer view that takes up the remaining width. Each add call
 * chains the new button to the right of the previous one and moves a single trailing constraint so
 * that the container ends at the newest button. Every button's width constraint is kept in a
 * dictionary and watched through key-value observation of "hidden", so a hidden button collapses
 * instead of leaving a gap. AlignLeft swaps between two constraint sets that Init builds, and
 * Bordered restyles the box and every added button.
 */
using AppKit;
using CoreGraphics;
using Daldevel.Resources;
using Foundation;
using System;
using ObjCRuntime;
using System.Collections.Generic;
using System.Linq;
using RemoteDesktopManager.Business;
using RemoteDesktopManager.NativeUI;
using Daldevel.Utils;

namespace Client.Controls
{
	[Register("ActionBar")]
	public class ActionBar : NSBox
	{
		/// <summary>
		/// Pins the right edge of the most recently added button to the container's right edge, so
		/// the container is exactly as wide as the row; each add call replaces it, so only one
		/// exists at a time.
		/// </summary>
		NSLayoutConstraint _aligmentLessConstraint;
		readonly NSView _container = new NSView();
		/// <summary>
		/// Holds every added button, pop-up buttons included, with its width constraint. The keys
		/// are what Bordered restyles and what Dispose unregisters from "hidden" observation, and
		/// the last key is taken as the previous button when chaining.
		/// </summary>
		private readonly Dictionary<NSButton, NSLayoutConstraint> _buttonsConstraints = new Dictionary<NSButton, NSLayoutConstraint>();
		/// <summary>
		/// Fills whatever width the container leaves: on the right side when left-aligned, on the
		/// left side otherwise.
		/// </summary>
		readonly NSView _spacerView = new NSView();
		NSLayoutConstraint[] _rightAlignedConstraints;
		NSLayoutConstraint[] _leftAlignedConstraints;
		bool _alignLeft = true;
		bool _bordered = true;

		public ActionBar()
		{
			Init();
		}

		public ActionBar(NSCoder coder) : base(coder)
		{
			Init();
		}

		public ActionBar(NSObjectFlag t) : base(t)
		{
			Init();
		}

		public ActionBar(IntPtr handle) : base(handle)
		{
			Init();
		}

		public ActionBar(CGRect frameRect) : base(frameRect)
		{
			Init();
		}

		public bool AlignLeft
		{
			get => _alignLeft;
			set
			{
				_alignLeft = value;

				// After each set, exactly one of the two sets built in Init is active; the null
				// checks cover a set that happens before Init has built the arrays.
				_leftAlignedConstraints?.ForEach(c => c.Active = _alignLeft);
				_rightAlignedConstraints?.ForEach(c => c.Active = !_alignLeft);
			}
		}

		public bool Bordered
		{
			get => _bordered;
			set
			{
				_bordered = value;

				BorderType = _bordered ? NSBorderType.LineBorder : NSBorderType.NoBorder;
				FillColor = _bordered ? ColorConstants.ActionBarBackground : NSColor.Clear;

				// Pop-up buttons derive from NSButton and are dictionary keys too, so they get the
				// same bezel and button type. BorderColor is left as Init set it.
				foreach (var button in _buttonsConstraints.Keys)
				{
					button.Bordered = _bordered;
					button.BezelStyle = _bordered ? NSBezelStyle.SmallSquare : NSBezelStyle.RegularSquare;
					button.SetButtonType(_bordered ? NSButtonType.MomentaryPushIn : NSButtonType.MomentaryChange);
				}
			}
		}

		/// <summary>
		/// The single character becomes the button's title, and clicks go to the given selector on
		/// the target.
		/// </summary>
		public NSButton AddActionButton(NSObject target, Selector action, char character, string tooltip)
		{
			var button = CreateButton(tooltip);
			button.Title = character.ToString();
			button.Target = target;
			button.Action = action;

			return button;
		}
		public NSButton AddActionButton(EventHandler action, char character, string tooltip)
		{
			var button = CreateButton(tooltip);
			button.Title = character.ToString();
			button.Activated += action;

			return button;
		}
		public NSButton AddActionButton(NSObject target, Selector action, NSImage image, string tooltip)
		{
			var button = CreateButton(tooltip);
			button.Image = image;
			button.Target = target;
			button.Action = action;

			return button;
		}
		public NSButton AddActionButton(EventHandler action, NSImage image, string tooltip)
		{
			var button = CreateButton(tooltip);
			button.Image = image;
			button.Activated += action;

			return button;
		}

		/// <summary>
		/// Subscribing a null handler adds nothing, so the button only shows its image and tooltip.
		/// </summary>
		public NSButton AddIcon(NSImage image, string tooltip)
		{
			return AddActionButton((EventHandler)null, image, tooltip);
		}

		/// <summary>
		/// Uses the same chaining as CreateButton, but the starting width is 35 instead of 25,
		/// which leaves room for the pull-down arrow.
		/// </summary>
		public NSPopUpButton AddMenuButton(NSImage image, params MenuItem[] menuItems)
		{
			var button = new NSPopUpButton();
			button.PullsDown = true;
			button.BezelStyle = Bordered ? NSBezelStyle.SmallSquare : NSBezelStyle.RegularSquare;
			button.SetButtonType(Bordered ? NSButtonType.MomentaryPushIn : NSButtonType.MomentaryChange);
			button.Bordered = Bordered;
			button.Cell.ArrowPosition = NSPopUpArrowPosition.ArrowAtBottom;
			button.TranslatesAutoresizingMaskIntoConstraints = false;
			button.ImageScaling = NSImageScale.ProportionallyDown;

			// A pull-down button shows its first menu item as its face, so the image goes on an
			// untitled first item and the given items come after it.
			var firstItem = new NSMenuItem(String.Empty)
			{
				Image = image
			};
			button.Menu.AddItem(firstItem);

			// With null or no items, the menu holds only the face item.
			if (menuItems != null && menuItems.Length > 0)
			{
				foreach (var item in menuItems)
				{
					button.Menu.AddItem(item.NativeItem);
				}
			}

			_container.AddSubview(button);
			NSLayoutConstraint leadingConstraint = null;
			// The first button is pinned to the container's left edge. Each later button's left
			// edge sits 1 point inside the previous button's right edge, so neighbouring borders
			// overlap: two 25-point buttons span 49 points.
			if (_buttonsConstraints.Count == 0)
			{
				leadingConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Left, 1, 0);
			}
			else
			{
				leadingConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
					_buttonsConstraints.Keys.ElementAt(_buttonsConstraints.Count - 1), NSLayoutAttribute.Right, 1, -1);
			}

			var widthConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 35);
			button.AddConstraint(widthConstraint);
			// Paired with the RemoveObserver call in Dispose; ObserveValue adjusts the width
			// constraint stored for this button.
			button.AddObserver(this, new NSString("hidden"), NSKeyValueObservingOptions.New, IntPtr.Zero);
			_container.AddConstraints(new NSLayoutConstraint[] {
				leadingConstraint,
				NSLayoutConstraint.Create(button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Bottom, 1, 0),
			});

			// Dropping the old trailing pin keeps the container's right edge on the newest button
			// only.
			if (_aligmentLessConstraint != null)
			{
				_container.RemoveConstraint(_aligmentLessConstraint);
			}
			_aligmentLessConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Right, 1, 0);
			_container.AddConstraint(_aligmentLessConstraint);
			_buttonsConstraints.Add(button, widthConstraint);

			return button;
		}

		/// <summary>
		/// Toggle type keeps the button on or off between clicks and shows alternateImage while it
		/// is on.
		/// </summary>
		public NSButton AddToggleButton(EventHandler action, NSImage image, NSImage alternateImage, string tooltip)
		{
			var button = AddActionButton(action, image, tooltip);
			button.SetButtonType(NSButtonType.Toggle);
			button.AlternateImage = alternateImage;

			return button;
		}

		/// <summary>
		/// A hidden button's width becomes 1 rather than 0. Together with the -1 overlap, this
		/// means it takes no net space: with three 25-point buttons and the middle one hidden, they
		/// sit at 0–25, 24–25 and 24–49, the same 49 points as two buttons. Showing it again
		/// restores 35 for pop-ups or 25 otherwise, matching their creation widths. Other key
		/// paths, or objects that are not our buttons, go to the base class.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			if ((string)keyPath == "hidden" && _buttonsConstraints.Keys.Contains(observed))
			{
				var button = (observed as NSButton);
				var constraint = _buttonsConstraints[button];
				if (button.Hidden)
				{
					constraint.Constant = 1;
				}
				else
				{
					constraint.Constant = button is NSPopUpButton ? 35 : 25;
				}
			}
			else
			{
				base.ObserveValue(keyPath, observed, change, context);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Each key was registered exactly once when it was added, so each needs exactly one
			// matching removal before the view goes away.
			_buttonsConstraints.Keys.ForEach(c => c.RemoveObserver(this, new NSString("hidden"), IntPtr.Zero));

			base.Dispose(disposing);
		}

		#region Items

		/// <summary>
		/// Wraps an NSMenuItem for AddMenuButton, which reads NativeItem; Enabled, Hidden and State
		/// pass straight through to the native item.
		/// </summary>
		public class MenuItem
		{
			readonly NSMenuItem _item;

			public MenuItem(string title, EventHandler eventHandler = null)
			{
				_item = new NSMenuItem(title);
				if (eventHandler != null)
				{
					_item.Activated += eventHandler;
					// Validation returns the item's own Enabled value, so the Enabled property
					// decides whether the item can be chosen. This applies only when a handler was
					// given.
					_item.ValidateMenuItem += c => c.Enabled;
				}
			}

			public MenuItem(string title, NSObject target, Selector action)
			{
				_item = new NSMenuItem(title);
				_item.Target = target;
				_item.Action = action;
			}

			/// <summary>
			/// Only used by SeparatorItem, which creates a new wrapper on each access.
			/// </summary>
			MenuItem()
			{
				_item = NSMenuItem.SeparatorItem;
			}

			public static MenuItem SeparatorItem => new MenuItem();

			public bool Enabled
			{
				get => _item.Enabled;
				set => _item.Enabled = value;
			}

			public bool Hidden
			{
				get => _item.Hidden;
				set => _item.Hidden = value;
			}

			public NSCellStateValue State
			{
				get => _item.State;
				set => _item.State = value;
			}

			public NSMenuItem NativeItem => _item;
		}

		#endregion

		#region Private

		/// <summary>
		/// Shared by every AddActionButton overload; it styles the button from the current Bordered
		/// value, gives it a starting width of 25, and chains, observes and records it the same way
		/// AddMenuButton does.
		/// </summary>
		private NSButton CreateButton(string tooltip)
		{
			var button = new NSButton();
			button.BezelStyle = Bordered ? NSBezelStyle.SmallSquare : NSBezelStyle.RegularSquare;
			button.SetButtonType(Bordered ? NSButtonType.MomentaryPushIn : NSButtonType.MomentaryChange);
			button.Bordered = Bordered;
			button.ImageScaling = NSImageScale.ProportionallyDown;
			button.ToolTip = tooltip;
			button.TranslatesAutoresizingMaskIntoConstraints = false;
			_container.AddSubview(button);

			NSLayoutConstraint leadingConstraint = null;
			if (_buttonsConstraints.Count == 0)
			{
				leadingConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Left, 1, 0);
			}
			else
			{
				leadingConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
					_buttonsConstraints.Keys.ElementAt(_buttonsConstraints.Count - 1), NSLayoutAttribute.Right, 1, -1);
			}

			var widthConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 25);
			button.AddConstraint(widthConstraint);
			button.AddObserver(this, new NSString("hidden"), NSKeyValueObservingOptions.New, IntPtr.Zero);
			_container.AddConstraints(new NSLayoutConstraint[] {
				leadingConstraint,
				NSLayoutConstraint.Create(button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Bottom, 1, 0),
			});

			if (_aligmentLessConstraint != null)
			{
				_container.RemoveConstraint(_aligmentLessConstraint);
			}
			_aligmentLessConstraint = NSLayoutConstraint.Create(button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Right, 1, 0);
			_container.AddConstraint(_aligmentLessConstraint);
			_buttonsConstraints.Add(button, widthConstraint);

			return button;
		}

		private void Init()
		{
			// A custom box with no title and zero content margins, so the container and spacer can
			// be laid out against the box's own edges.
			TitlePosition = NSTitlePosition.NoTitle;
			BoxType = NSBoxType.NSBoxCustom;
			BorderType = Bordered ? NSBorderType.LineBorder : NSBorderType.NoBorder;
			BorderColor = ColorConstants.ActionBarBorder;
			FillColor = Bordered ? ColorConstants.ActionBarBackground : NSColor.Clear;
			ContentViewMargins = new CoreGraphics.CGSize(0, 0);
			TranslatesAutoresizingMaskIntoConstraints = true;
			_container.TranslatesAutoresizingMaskIntoConstraints = false;
			_spacerView.TranslatesAutoresizingMaskIntoConstraints = false;
			AddSubview(_container);
			AddSubview(_spacerView);

			// Left alignment: box left, then container, then spacer out to the box's right edge.
			_leftAlignedConstraints = new[]
			{
				NSLayoutConstraint.Create(_container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_spacerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_spacerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
			};
			// Both sets are added, but only the one matching AlignLeft (true by default) is
			// activated, so the AlignLeft setter can later just flip Active.
			AddConstraints(_leftAlignedConstraints);
			_leftAlignedConstraints.ForEach(c => c.Active = AlignLeft);
			// Right alignment: spacer from the box's left edge, then the container ending at the
			// box's right edge.
			_rightAlignedConstraints = new[]
			{
				NSLayoutConstraint.Create(_spacerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _spacerView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_container, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
			};
			AddConstraints(_rightAlignedConstraints);
			_rightAlignedConstraints.ForEach(c => c.Active = !AlignLeft);
			// Both views span the box's full height whichever alignment is active, so button
			// height follows the box.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(_container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_container, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_spacerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_spacerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
			});
		}

		#endregion
	}
}
