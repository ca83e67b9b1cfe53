using System;
using AppKit;
using Foundation;

namespace Client.Controls
{
    /// <summary>
    /// A view that takes the keyboard focus, with the view that follows it in the focus chain.
    /// </summary>
    [Register("FirstResponderView")]
    public class FirstResponderView : NSView
    {
        public FirstResponderView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FirstResponderView(NSCoder coder) : base(coder)
        {
        }

        public virtual NSView ViewNextKeyView { get; set; }

        public override bool AcceptsFirstResponder() => true;
    }
}
