/*
 * A collection view that raises an event on double clicks, lets an item's text field be put into
 * rename mode, and can select the item under a right click. HitTest records the item view under
 * the pointer while SelectOnRightClick is set. RightMouseDown reads that record to adjust the
 * selection before the base handling runs, then clears it, and MouseDown clears it on left clicks.
 * NewItemForRepresentedObject links each item's text field to its PathNode, so a rename request
 * focuses and selects the field and ending the edit resets the node's flag.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
    using System.Linq;

	using Foundation;
	using AppKit;
	using CoreGraphics;

	using RemoteDesktopManager.Business;

	using Client;
    using Client.Controls;

	[Foundation.Register("EmbeddedFileExplorerCollectionView")]
	public class EmbeddedFileExplorerCollectionView : RDMCollectionView
	{
		public EmbeddedFileExplorerCollectionView(IntPtr handle) : base(handle)
		{

		}

		/// <summary>
		/// Subscribers are added to the private DoubleClick event, which MouseDown raises.
		/// </summary>
		public event EventHandler OnDoubleClick
		{
			add { DoubleClick += value; }
			remove { DoubleClick -= value; }
		}

		public bool SelectOnRightClick { get; set; }

		public override NSView HitTest(CGPoint thePoint)
		{
			var result = base.HitTest(thePoint);

			// A hit on the collection view itself means an empty area, so the recorded view is
			// cleared.
			if (SelectOnRightClick && result != null && result != this)
			{
				// TopLevelView maps a hit on a label or image inside an item to the item's own
				// view, which is what IndexOfItem compares against.
				rightClickedView = TopLevelView(result);
			}
			else if (SelectOnRightClick)
			{
				rightClickedView = null;
			}

			return result;
		}

		public override void MouseDown(NSEvent theEvent)
		{
			if (SelectOnRightClick)
			{
				rightClickedView = null;
			}

			base.MouseDown(theEvent);

			// Any ClickCount above 1 raises the event, so a triple click raises it a second time.
			if (theEvent.ClickCount > 1)
			{
				DoubleClick?.Invoke(this, EventArgs.Empty);
			}
		}

		public override NSCollectionViewItem NewItemForRepresentedObject(NSObject obj)
		{
			var result = base.NewItemForRepresentedObject(obj);

			// Only the first NSTextField among the item view's direct subviews is wired up.
			var res = result.View.Subviews.FirstOrDefault(c => c is NSTextField) as NSTextField;
			if (res != null)
			{
				var pn = obj as PathNode;
				if (pn != null)
				{
					res.Delegate = new EmbeddedCollectionViewItemTextFieldDelegate(pn);
					// Assigning replaces any callback already on the node. The Window check skips
					// items that are not in a window yet; otherwise the field becomes first
					// responder and all its text is selected for typing a new name.
					pn.OnCanRenameInCollectionViewChanged = () =>
					{
						if (pn != null && res != null && res.Window != null)
						{
							var r = res.Window.MakeFirstResponder(res);
							if (r)
								res.CurrentEditor.SelectAll(this);
						}
					};
				}
			}

			return result;
		}

		private class EmbeddedCollectionViewItemTextFieldDelegate : NSTextFieldDelegate
		{
			private readonly PathNode _pathNode;

			public EmbeddedCollectionViewItemTextFieldDelegate(PathNode pathNode)
			{
				this._pathNode = pathNode;
			}

			public override void EditingEnded(NSNotification notification)
			{
				if (_pathNode != null)
				{
					_pathNode.CanRenameInCollectionView = false;
				}
			}
		}

		public override void RightMouseDown(NSEvent theEvent)
		{
			if (SelectOnRightClick)
			{
				if (rightClickedView == null)
				{
					// Clearing selection because of a right click in an empty area of the collection view break multi-selection
					if (SelectionIndexes.Count == 1)
						SelectionIndexes = new NSIndexSet();
				}
				else
				{
					// IndexOfItem returns -1 when the view is not one of the current items' views,
					// and the selection is then left alone.
					var index = IndexOfItem(rightClickedView);
					if (index >= 0)
					{
						// Right-clicking an item that is already selected keeps the whole
						// selection as it is.
						if (!SelectionIndexes.Contains((nuint)index))
						{
							NSMutableIndexSet indexesToSelect;
							// With two or more selected, the clicked item is added; otherwise it
							// replaces the selection. Example: {2,5} plus a click on 7 gives
							// {2,5,7}, and {2} plus a click on 7 gives {7}.
							if (SelectionIndexes.Count > 1)
							{
								indexesToSelect = new NSMutableIndexSet(SelectionIndexes);
								indexesToSelect.Add((nuint)index);
							}
							else
							{
								indexesToSelect = new NSMutableIndexSet((nuint)index);
							}

							SelectionIndexes = indexesToSelect;
						}
					}

					rightClickedView = null;
				}
			}

			// Runs after the selection change, so the base handling sees the updated selection.
			base.RightMouseDown(theEvent);
		}

		private NSView TopLevelView(NSView view)
		{
			// Expects a descendant of this view; each recursion moves one level up until the
			// direct child is reached.
			if (view.Superview == this)
			{
				return view;
			}

			return TopLevelView(view.Superview);
		}

		private int IndexOfItem(NSView view)
		{
			// Linear scan that compares each item's view by reference.
			for (int i = 0; i < Content.Length; i++)
			{
				if (ItemAtIndex(i).View == view)
				{
					return i;
				}
			}

			return -1;
		}

		private event EventHandler DoubleClick;

		/// <summary>
		/// Set by HitTest, cleared by MouseDown and by RightMouseDown after use; only touched while
		/// SelectOnRightClick is true.
		/// </summary>
		private NSView rightClickedView;
	}
}
