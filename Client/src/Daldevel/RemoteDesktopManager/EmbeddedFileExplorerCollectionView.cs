/*
 * Extends a file-explorer collection view with right-click selection, a double-click event and
 * in-place renaming of items. When SelectOnRightClick is on, HitTest records the item view under
 * the pointer in ClickNSView, and RightMouseDown turns that record into a selection change before
 * passing the event on; a left mouse down drops the record. NewItemForRepresentedObject wires each
 * PathNode item's text field so the node can request focus with the whole name selected. A private
 * delegate clears the node's rename flag when editing ends.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using System;
using System.Linq;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedFileExplorerCollectionView")]
	public class EmbeddedFileExplorerCollectionView : RDMCollectionView
	{
		public EmbeddedFileExplorerCollectionView(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Item view found by the latest HitTest while SelectOnRightClick is set; null means the
        /// pointer was over empty space or the collection view itself.
        /// </summary>
        NSView ClickNSView;

        /// <summary>
        /// Raised after the base mouse-down handling whenever the click count exceeds one, so a
        /// triple click raises it too.
        /// </summary>
        public event EventHandler OnDoubleClick;

        private bool _selectOnRightClick;
        public bool SelectOnRightClick
        {
            get { return _selectOnRightClick; }
            set { _selectOnRightClick = value; }
        }

        public override NSView HitTest(CoreGraphics.CGPoint thePoint)
        {
            var view = base.HitTest(thePoint);

            if (SelectOnRightClick)
            {
                if (view != null && view != this)
                {
                    // Climbs from the hit subview to the direct child of this collection view,
                    // which is the item's view.
                    ClickNSView = GetCollectionViewItemView(view);
                }
                else
                {
                    ClickNSView = null;
                }
            }

            return view;
        }

        public override void MouseDown(NSEvent theEvent)
        {
            if (SelectOnRightClick)
            {
                // Drops the item recorded by HitTest for this press, since only RightMouseDown
                // consumes it.
                ClickNSView = null;
            }

            base.MouseDown(theEvent);

            if (theEvent.ClickCount > 1) 
            {
                OnDoubleClick?.Invoke(this, EventArgs.Empty);
            }
        }

        public override NSCollectionViewItem NewItemForRepresentedObject(NSObject obj)
        {
			var newItem = base.NewItemForRepresentedObject(obj);

            // Only the first NSTextField directly among the item view's subviews is wired; items
            // without one, or whose object is not a PathNode, are returned unchanged.
            NSTextField oNSTextField = (NSTextField)newItem.View.Subviews.FirstOrDefault(iNSView => iNSView is NSTextField);
            if (oNSTextField != null)
            {
                var node = obj as PathNode;
                if (node != null)
                {

                    oNSTextField.Delegate = new MyNSTextFieldDelegate(node);
                    // Assignment replaces any earlier callback, so the node focuses the text field
                    // of the item created for it most recently.
                    node.OnCanRenameInCollectionViewChanged = () =>
                    {
                        if (node != null)
                        {
                            if (oNSTextField != null)
                            {
                                if (oNSTextField.Window != null)
                                {
                                    // CurrentEditor is used only after MakeFirstResponder
                                    // succeeds, when the field editor is active.
                                    var success = oNSTextField.Window.MakeFirstResponder(oNSTextField);
                                    if (success)
                                        oNSTextField.CurrentEditor.SelectAll(this);
                                }
                            }
                        }
                    };
                }
            }

            return newItem;
        }

        public override void RightMouseDown(NSEvent theEvent)
        {
            if (SelectOnRightClick)
            {
                if (ClickNSView == null)
                {
                    // A right click on empty space clears a single selection but keeps a multiple
                    // selection.
                    if (SelectionIndexes.Count == 1)
                    {
                        SelectionIndexes = new Foundation.NSIndexSet();
                    }
                }
                else
                {
                    var index = IndexOfItemFromView(ClickNSView);
                    if (index >= 0)
                    {
                        // Right-clicking an item that is already selected leaves the selection
                        // unchanged.
                        if (!SelectionIndexes.Contains((nuint)(uint)index))
                        {
                            Foundation.NSMutableIndexSet idxset;

                            // With several items selected the clicked one joins them; with zero or
                            // one it replaces the selection. Example: selection {2,5} and a right
                            // click on item 7 gives {2,5,7}; selection {2} gives {7}.
                            if (SelectionIndexes.Count > 1)
                            {
                                idxset = new Foundation.NSMutableIndexSet(SelectionIndexes);
                                ((Foundation.NSMutableIndexSet)idxset).Add((nuint)(uint)index);
                            }
                            else
                            {
                                idxset = new Foundation.NSMutableIndexSet((nuint)(uint)index);
                            }


                            SelectionIndexes = idxset;
                        }
                    }
                    ClickNSView = null;
                }
            }

            // The selection is updated before the base handler runs, so the base handling sees the
            // clicked item as selected.
            base.RightMouseDown(theEvent);
        }

        /// <summary>
        /// Recurses up the superview chain until it reaches a view whose superview is this
        /// collection view.
        /// </summary>
        NSView GetCollectionViewItemView(NSView iNSView)
        {
            if (iNSView.Superview == this)
            {
                return iNSView;
            }
            else
            {
                return GetCollectionViewItemView(iNSView.Superview);
            }
        }

        /// <summary>
        /// Linear search over the content comparing each item's view by reference; returns -1 when
        /// no item owns the view.
        /// </summary>
        int IndexOfItemFromView(NSView iView)
        {
            for (int i = 0; i < Content.Length; i++)
            {
                var item = ItemAtIndex(i);
                if (item.View == iView)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Text field delegate that ends its PathNode's rename mode when editing of the field
        /// finishes.
        /// </summary>
        private class MyNSTextFieldDelegate : NSTextFieldDelegate
        {
            private readonly PathNode node;

            public MyNSTextFieldDelegate(PathNode node)
            {
                this.node = node;
            }
            public override void EditingEnded(Foundation.NSNotification notification)
            {
                if (node != null)
                {
                    node.CanRenameInCollectionView = false;
                }
            }
        }
    }
}
