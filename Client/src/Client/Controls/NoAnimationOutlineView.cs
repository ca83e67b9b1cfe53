using System;
using AppKit;
using Foundation;

namespace Client.Controls
{
    /// <summary>
    /// Outline view that expands and collapses without animation, and hands the Return key to OnEnter when it is set.
    /// </summary>
    [Register("NoAnimationOutlineView")]
    public class NoAnimationOutlineView : NSOutlineView
    {
        public NoAnimationOutlineView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NoAnimationOutlineView(NSCoder coder) : base(coder)
        {
        }

        public Action OnEnter { get; set; }

        public override void ExpandItem(NSObject item, bool expandChildren)
        {
            WithoutAnimation(() => base.ExpandItem(item, expandChildren));
        }

        public override void CollapseItem(NSObject item, bool collapseChildren)
        {
            WithoutAnimation(() => base.CollapseItem(item, collapseChildren));
        }

        public override void KeyDown(NSEvent theEvent)
        {
            if (OnEnter != null && (theEvent.Characters == "\r" || theEvent.Characters == "\u0003"))
            {
                OnEnter();
                return;
            }

            base.KeyDown(theEvent);
        }

        private static void WithoutAnimation(Action action)
        {
            NSAnimationContext.BeginGrouping();
            NSAnimationContext.CurrentContext.Duration = 0;
            action();
            NSAnimationContext.EndGrouping();
        }
    }
}
