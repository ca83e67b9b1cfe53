/*
 * A borderless, link-coloured text field that acts as a hyperlink. A click opens NavigateUrl
 * through the tracking service with the Campaign value and raises Click. Hovering switches to a
 * pointing-hand cursor and underlines the text. Hover tracking is set up only in AwakeFromNib, so
 * instances built in code get clicks but no hover effect.
 */
using AppKit;
using CoreGraphics;
using static Daldevel.RemoteDesktopManager.Kernel;
using Foundation;
using ObjCRuntime;
using System;

namespace Client.Controls
{

    [Register("RDMWebLink")]
    public class RDMWebLink : NSTextField
    {
        private string campaign;
        public event EventHandler Click;
        private string navigateUrl;
        public RDMWebLink()
        {
            CommonInit();
        }

        public RDMWebLink(CGRect frameRectangle) : base(frameRectangle)
        {
            CommonInit();
        }

        public RDMWebLink(NSCoder coder) : base(coder)
        {
            CommonInit();
        }

        public RDMWebLink(NSObjectFlag t) : base(t)
        {
            CommonInit();
        }

        public RDMWebLink(IntPtr handle) : base(handle)
        {
            CommonInit();
        }

        [Export("campaign")]
        public string Campaign
        {
            get
            {
                return campaign;
            }
            set
            {
                // WillChangeValue and DidChangeValue let key-value observing and bindings see
                // changes to the exported property.
                WillChangeValue("campaign");
                campaign = value;
                DidChangeValue("campaign");
            }
        }

        [Export("navigateUrl")]
        public string NavigateUrl
        {
            get
            {
                return navigateUrl;
            }
            set
            {
                WillChangeValue("navigateUrl");
                navigateUrl = value;
                DidChangeValue("navigateUrl");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The area covers the frame size at load time and is not rebuilt on resize, so any
            // part beyond that size does not react to hover.
            AddTrackingArea(new NSTrackingArea(new CGRect(0, 0, Frame.Width, Frame.Height), NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.MouseEnteredAndExited, this, null));
        }

        public override void MouseDown(NSEvent theEvent)
        {
            // A blank or whitespace URL skips the open, but Click still fires, so the link can
            // also work purely as a button.
            if (!String.IsNullOrWhiteSpace(NavigateUrl))
            {
                TrackingService.OpenUrl(NavigateUrl, Campaign);
            }

            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }

            base.MouseDown(theEvent);
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            NSCursor.PointingHandCursor.Set();

            // AttributedStringValue is copied into a mutable string, underlined across its whole
            // length with single style (1) and assigned back. The value itself is not edited in
            // place.
            var attributedString = (NSMutableAttributedString)AttributedStringValue.MutableCopy();
            attributedString.AddAttribute(AppkitConstants.NSUnderlineStyleAttributeName, NSNumber.FromInt32(1), new NSRange(0, attributedString.Length));

            AttributedStringValue = attributedString;

            base.MouseEntered(theEvent);
        }

        public override void MouseExited(NSEvent theEvent)
        {
            NSCursor.ArrowCursor.Set();

            var attributedString = (NSMutableAttributedString)AttributedStringValue.MutableCopy();
            // Removes the underline over the whole range, undoing the change made in MouseEntered.
            attributedString.RemoveAttribute(AppkitConstants.NSUnderlineStyleAttributeName, new NSRange(0, attributedString.Length));
            AttributedStringValue = attributedString;

            base.MouseExited(theEvent);
        }

        private void CommonInit()
        {
            Bordered = false;
            TextColor = NSColor.LinkColor;
        }
    }
}
