/*
 * An NSButton subclass that, while an enabled button handles a mouse press, sets IsMouseDown on
 * its cell when that cell is an ActionButtonCell.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client.Controls
{
    [Register("ActionButton")]
    public class ActionButton : NSButton
    {
        public ActionButton(CGRect frameRect)
            : base(frameRect)
        {
        }

        public ActionButton()
        {
        }

        public ActionButton(NSCoder coder)
            : base(coder)
        {
        }

        public ActionButton(NSObjectFlag t)
            : base(t)
        {
        }

        public ActionButton(IntPtr handle)
            : base(handle)
        {
        }

        public ActionButtonCell ActionButtonCell => Cell as ActionButtonCell;

        public override void MouseDown(NSEvent theEvent)
        {
            // A disabled button drops the press: neither the flag nor the base handling runs.
            if (!Enabled)
            {
                return;
            }

            if (ActionButtonCell != null)
            {
                ActionButtonCell.IsMouseDown = true;
            }

            base.MouseDown(theEvent);

            // This is cleared after base.MouseDown returns, so the flag is true only while the
            // base press handling runs.
            if (ActionButtonCell != null)
            {
                ActionButtonCell.IsMouseDown = false;
            }
        }
    }
}
