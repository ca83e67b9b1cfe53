/*
 * Edits a list of custom auto-fill HTML items. A bordered box holds a vertically scrolling
 * document view, and AddItem stacks fixed-height item views in it by chaining each row's top to
 * the previous row's bottom. Each row keeps its own constraint references, so View_OnDelete can
 * undo the chain and rewire it when a row goes. Only the last row is pinned to the document
 * bottom, and that pin is what gives the document its height. Enabled is key-value observed and
 * bound to every row and to the add button, and Release removes the rows from last to first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client.Controls;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
	[Register("WebCustomAutoFillSettingsView")]
	public class WebCustomAutoFillSettingsView : BaseView
	{
		#region Fields

		ActionBar actionBar;
		/// <summary>
		/// List order is the vertical order; the last element is the only row pinned to the
		/// document bottom.
		/// </summary>
		readonly List<WebCustomAutoFillSettingsItemView> items = new List<WebCustomAutoFillSettingsItemView>();
		NSBox box;
		/// <summary>
		/// Has no height constraint of its own, so its height comes entirely from the chain of
		/// rows.
		/// </summary>
		NSView documentView;
		bool enabled = true;
		NSScrollView scrollView;

		#endregion

		#region Constructors

		public WebCustomAutoFillSettingsView()
		{
		}

		public WebCustomAutoFillSettingsView(CGRect frameRect)
			: base(frameRect)
		{
		}

		public WebCustomAutoFillSettingsView(nint handle)
			: base(handle)
		{
		}

		public WebCustomAutoFillSettingsView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		#region Properties

		[Export("enabled")]
		public bool Enabled
		{
			get => enabled;
			set
			{
				WillChangeValue("enabled");
				enabled = value;
				DidChangeValue("enabled");
			}
		}

		/// <summary>
		/// Builds a new array on each call, in display order, from the copies held by the row
		/// views.
		/// </summary>
		public WebCustomAutoFillHtmlItem[] Items => items.Select(x => x.Item).ToArray();

		#endregion

		#region Methods

		public void AddItem(WebCustomAutoFillHtmlItem item)
		{
			// The previous last row gives up its bottom pin because the new row takes that role.
			// Example: with A pinned to the bottom, adding B drops A's pin, ties B's top to A's
			// bottom and pins B to the bottom.
			WebCustomAutoFillSettingsItemView lastItem = items.LastOrDefault();
			if (lastItem is not null)
			{
				documentView.RemoveConstraint(lastItem.BottomConstraint);
				lastItem.BottomConstraint = null;
			}

			// The view holds item.Duplicate() rather than the caller's instance.
			WebCustomAutoFillSettingsItemView view = new WebCustomAutoFillSettingsItemView(item.Duplicate());
			// Binding the row's enabled to this view's enabled makes a change to Enabled reach
			// every row.
			view.Bind(new NSString("enabled"), this, "enabled", ObjectHelper.NSDictionaryEmpty);
			view.OnDelete += View_OnDelete;
			items.Add(view);

			view.LeftConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, documentView, NSLayoutAttribute.Left, 1, 0);
			// The first row ties to the document top, and every later row ties to the bottom of
			// the row before it.
			view.TopConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, lastItem ?? documentView, lastItem is null ? NSLayoutAttribute.Top : NSLayoutAttribute.Bottom, 1, 0);
			view.RightConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, documentView, NSLayoutAttribute.Right, 1, 0);
			view.BottomConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, documentView, NSLayoutAttribute.Bottom, 1, 0);

			documentView.AddSubview(view);
			documentView.AddConstraints(new NSLayoutConstraint[] { view.LeftConstraint, view.TopConstraint, view.RightConstraint, view.BottomConstraint });

			// Every row is 145 points high, so three rows give a document 435 points high.
			view.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 145));

			// Rebuilding the key view loop lets Tab reach the new row's controls; before the view
			// is in a window there is no loop to rebuild.
			if (Window is not null)
			{
				Window.RecalculateKeyViewLoop();
			}
		}

		/// <summary>
		/// Each item goes through AddItem, so each one is copied and chained in array order.
		/// </summary>
		public void AddItems(WebCustomAutoFillHtmlItem[] items)
		{
			foreach (WebCustomAutoFillHtmlItem item in items)
			{
				AddItem(item);
			}
		}

		public override bool Release()
		{
			// If the base refuses to release, the rows are left untouched.
			if (!base.Release())
			{
				return false;
			}

			// Deleting from the end means each call removes the current last row, so the earlier
			// indices stay valid.
			for (int i = items.Count - 1; i >= 0; i--)
			{
				View_OnDelete(items[i]);
			}

			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// This view is still placed by its autoresizing mask, while its children are placed by
			// explicit constraints.
			TranslatesAutoresizingMaskIntoConstraints = true;

			box = new NSBox
			{
				TitlePosition = NSTitlePosition.NoTitle,
				BoxType = NSBoxType.Custom,
				BorderType = NSBorderType.LineBorder,
				BorderWidth = 1,
				BorderColor = ColorConstants.ActionBarBorder,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			AddSubview(box);
			// The box stops 20 points above the bottom edge, leaving room for the action bar that
			// is pinned there.
			AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(box, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(box, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(box, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(box, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, -20) });

			scrollView = new NSScrollView();
			// A custom clip view replaces the default so that ConstrainBoundsRect below takes
			// effect.
			scrollView.ContentView = new ClipVew(scrollView.Frame);
			scrollView.BorderType = NSBorderType.NoBorder;
			scrollView.DrawsBackground = false;
			scrollView.AutohidesScrollers = true;
			scrollView.HasVerticalScroller = true;
			scrollView.HasHorizontalScroller = false;
			scrollView.TranslatesAutoresizingMaskIntoConstraints = false;
			documentView = new NSView();
			scrollView.DocumentView = documentView;
			documentView.TranslatesAutoresizingMaskIntoConstraints = false;
			box.AddSubview(scrollView);
			box.ContentViewMargins = new CGSize(0, 0);
			box.SizeToFit();
			box.AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, box, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, box, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, box, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, box, NSLayoutAttribute.Bottom, 1, 0) });
			// There is no bottom constraint, so the document can grow taller than the clip view,
			// and that overflow is what scrolls.
			scrollView.ContentView.AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(documentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, scrollView.ContentView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(documentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, scrollView.ContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(documentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, scrollView.ContentView, NSLayoutAttribute.Right, 1, 0) });

			actionBar = new ActionBar();
			NSImage addImage = NSImage.ImageNamed(NSImageName.AddTemplate);
			// A new row starts with its name set to the resource label.
			NSButton addButton = actionBar.AddActionButton((_, __) => AddItem(new WebCustomAutoFillHtmlItem { Name = UIResources.lblName }), addImage, UIResources.butAdd);
			addButton.Bind(new NSString("enabled"), this, "enabled", ObjectHelper.NSDictionaryEmpty);
			actionBar.TranslatesAutoresizingMaskIntoConstraints = false;
			AddSubview(actionBar);
			AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0) });
			actionBar.AddConstraint(NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 21));
		}

		/// <summary>
		/// Called both by a row's OnDelete event and by Release; a sender not in the list is
		/// ignored, so a repeated call does nothing.
		/// </summary>
		void View_OnDelete(WebCustomAutoFillSettingsItemView sender)
		{
			int index = items.IndexOf(sender);
			if (index < 0)
			{
				return;
			}

			documentView.RemoveConstraints(new NSLayoutConstraint[] { sender.LeftConstraint, sender.TopConstraint, sender.RightConstraint });

			// Only the last row holds a bottom constraint, so other rows have none to remove.
			if (sender.BottomConstraint is not null)
			{
				documentView.RemoveConstraint(sender.BottomConstraint);
			}

			// When the only row is removed, nothing needs rewiring and the document is left
			// without a bottom pin.
			if (items.Count > 1)
			{
				// Removing the first row moves the next row's top up to the document top; that row
				// keeps its own bottom pin if it is last.
				if (index == 0)
				{
					WebCustomAutoFillSettingsItemView nextItem = items[index + 1];
					documentView.RemoveConstraint(nextItem.TopConstraint);
					nextItem.TopConstraint = NSLayoutConstraint.Create(nextItem, NSLayoutAttribute.Top, NSLayoutRelation.Equal, documentView, NSLayoutAttribute.Top, 1, 0);
					documentView.AddConstraint(nextItem.TopConstraint);
				}
				else if (index == items.Count - 1)
				{
					WebCustomAutoFillSettingsItemView beforeItem = items[items.Count - 2];
					beforeItem.BottomConstraint = NSLayoutConstraint.Create(beforeItem, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, documentView, NSLayoutAttribute.Bottom, 1, 0);
					documentView.AddConstraint(beforeItem.BottomConstraint);
				}
				else
				{
					WebCustomAutoFillSettingsItemView beforeItem = items[index - 1];
					WebCustomAutoFillSettingsItemView nextItem = items[index + 1];
					documentView.RemoveConstraint(nextItem.TopConstraint);
					nextItem.TopConstraint = NSLayoutConstraint.Create(nextItem, NSLayoutAttribute.Top, NSLayoutRelation.Equal, beforeItem, NSLayoutAttribute.Bottom, 1, 0);
					documentView.AddConstraint(nextItem.TopConstraint);
				}
			}

			// The handler and the binding are detached before the view leaves the hierarchy, so
			// the removed row neither calls back nor follows Enabled.
			sender.OnDelete -= View_OnDelete;
			sender.Unbind(new NSString("enabled"));
			sender.RemoveFromSuperview();
			items.RemoveAt(index);

			// Forces a layout pass so the document shrinks at once to fit the remaining rows.
			scrollView.ContentView.Layout();
		}

		#endregion

		#region ClipVew

		/// <summary>
		/// Keeps the document at the origin on any axis where it fits inside the visible area.
		/// </summary>
		class ClipVew : NSClipView
		{
			#region Constructors

			public ClipVew(CGRect rect)
				: base(rect)
			{
			}

			#endregion

			#region Methods

			/// <summary>
			/// Takes the base result, then sets X or Y to zero when the proposed size on that axis
			/// is at least the document's. Example: a 290-point document in a 400-point view gets Y
			/// of 0 and cannot scroll away.
			/// </summary>
			public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
			{
				CGRect clipFrame = base.ConstrainBoundsRect(proposedBounds);

				if (DocumentView is null)
				{
					return clipFrame;
				}

				CGRect contentFrame = DocumentView.Frame;
				if (proposedBounds.Width >= contentFrame.Width)
				{
					clipFrame.X = 0;
				}

				if (proposedBounds.Height >= contentFrame.Height)
				{
					clipFrame.Y = 0;
				}

				return clipFrame;
			}

			#endregion
		}

		#endregion
	}
}
