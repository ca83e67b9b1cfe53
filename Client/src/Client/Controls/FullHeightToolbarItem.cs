/*
 * The toolbar item shows no label. Each time its view is read, the view's frame is forced to 45
 * high starting at y 8, keeping its x and width. Setting Label or View still stores the value in
 * the base item.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client.Controls
{
    [Register("FullHeightToolbarItem")]
    public class FullHeightToolbarItem : NSToolbarItem
    {
        public FullHeightToolbarItem(string itemIdentifier) : base(itemIdentifier)
        { }

        public override string Label
        {
            get { return String.Empty; }
            set { base.Label = value; }
        }

        public override NSView View
        {
            get
            {
                var view = base.View;
                var frame = view.Frame;

                view.Frame = new CGRect(frame.X, (nfloat)8F, frame.Width, (nfloat)45F);
                return view;
            }
            set
            {
                base.View = value;
            }
        }
    }
}
