/*
 * Makes a right-click on an outline row select that row before the context menu opens. If nothing
 * is selected afterwards, it returns a copy of the menu with every item disabled. Only
 * MenuForEvent is overridden; the constructors forward to NSOutlineView.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client
{
    [Register("BaseOutlineView")]
    public class BaseOutlineView : NSOutlineView
    {
        public BaseOutlineView(NSObjectFlag t) : base(t)
        {
        }

        public BaseOutlineView(IntPtr handle) : base(handle)
        {
        }

        public BaseOutlineView()
        {
        }

        public BaseOutlineView(NSCoder coder) : base(coder)
        {
        }

        public override NSMenu MenuForEvent(NSEvent theEvent)
        {
            var result = Window.MakeFirstResponder(this);
            // The click location is in window coordinates; a null view converts it into this
            // view's own coordinates so GetRow can hit-test it.
            var pos = ConvertPointFromView(theEvent.LocationInWindow, null);

            //selection part
            var rowHovered = GetRow(pos);
            // GetRow gives -1 off any row, which leaves the selection alone, and a click on an
            // already selected row keeps a multi-selection intact.
            if (rowHovered >= 0 && !SelectedRows.Contains((nuint)rowHovered))
            {
                SelectRow(rowHovered, false);
            }

            //no selection
            if (SelectedRows.Count <= 0)
            {
                var noSelectionMenu = (NSMenu)Menu.Copy();
                for (var index = 0; index < noSelectionMenu.Count; index++)
                {
                    noSelectionMenu.ItemAt(index).Enabled = false;
                }
                return noSelectionMenu;
            }
            else
            {
                return Menu;
            }
        }

    }
}
