/*
 * Placeholder editor returned by the factory for any data source with no mapped controller. It
 * builds a 200 by 140 view in code and centers a read-only label in it saying the feature is not
 * supported.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class UnsupportedDataSourceViewController : BgalvoTecSourceViewController
	{
        /// <summary>
        /// The nib name is empty because the whole view is built in LoadView.
        /// </summary>
        public UnsupportedDataSourceViewController(BaseConnectionDataSource model)
            : base(String.Empty, NSBundle.MainBundle, model)
        {
        }


        public override void LoadView()
        {
            this.LoadView(new CGRect(0, 0, 200, 140));

            NSTextField label = new NSTextField() { Editable = false, Selectable = false, Bordered = false, DrawsBackground = false, Alignment = NSTextAlignment.Center, StringValue = UIResources.lblFeatureNotSupported };
            this.View.AddSubview(label);

            // SizeToFit gives the text width, then 10 points are added. A 120-point label becomes
            // 130 wide and is placed at x = (200 - 130) / 2 = 35.
            label.SizeToFit();
            label.SetFrameSize(new CGSize(label.Frame.Width + 10, label.Frame.Height));
            label.SetFrameOrigin(new CGPoint((this.View.Frame.Width - label.Frame.Width) / 2, (this.View.Frame.Height - label.Frame.Height) / 2));
            // Flexible margins on all four sides keep the label centered when the view is resized.
            label.AutoresizingMask = NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MinYMargin;
        }
    }
}
