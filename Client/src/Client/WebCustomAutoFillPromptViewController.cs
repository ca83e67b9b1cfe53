/*
 * Builds a prompt that shows one row per WebCustomAutoFillHtmlItem, stacked in a scrollable
 * content view under a header. AwakeFromNib sizes the view and the content, then adds one item
 * view per row. The view grows with the item count but by at most six rows; further rows must be
 * scrolled to.
 */
using System;
using System.Linq;
using AppKit;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
	[Register("WebCustomAutoFillPromptViewController")]
	public class WebCustomAutoFillPromptViewController : BaseViewController
	{
		#region Properties

		private readonly WebCustomAutoFillHtmlItem[] _items;

		public WebCustomAutoFillHtmlItem[] Items
		{
			get { return _items; }
		}

		public new WebCustomAutoFillPromptView View
		{
			get { return (WebCustomAutoFillPromptView)base.View; }
		}

		[Outlet]
		private NSView contentView { get; set; }

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private NSScrollView scrollView { get; set; }

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public WebCustomAutoFillPromptViewController(IntPtr handle) : base(handle)
		{}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
        public WebCustomAutoFillPromptViewController(NSCoder coder) : base(coder)
		{}

		public WebCustomAutoFillPromptViewController(WebCustomAutoFillHtmlItem[] items) : base("WebCustomAutoFillPromptViewController", NSBundle.MainBundle)
		{
            // The prompt works on the objects that Duplicate returns, not on the items in the
            // caller's array.
            _items = items.Select(c => c.Duplicate()).ToArray();
		}

        #endregion
        #region overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            headerView.Image = ImageResources.RibbonOpenWebLarge;
            headerView.Title = UIResources.FrmWebCustomAutoFillPrompt_WizardTitle;

            // _items is null when the controller was created through the handle or coder
            // constructors. In that case only the header is set up.
            if (_items == null)
                return;
            
            contentView.Frame = new CGRect(contentView.Frame.X, contentView.Frame.Y, contentView.Frame.Width, _items.Length * 32);

            // The view grows by at most six 32-point rows. With 10 items it grows by min(10, 6) *
            // 32 = 192, and the remaining four rows are reached by scrolling.
            var addHeight = Math.Min(_items.Length, 6) * 32;
            View.SetFrameSize(new CGSize(View.Frame.Width, View.Frame.Height + addHeight));
            View.PreferredSize = View.Frame.Size;

            var itemHeight = _items.Length * 32;
            // The content height replaces the height set at 491 and adds 40 points of padding.
            // With 10 items it becomes 40 + 320 = 360.
            contentView.SetFrameSize(new CGSize(contentView.Frame.Width, 40 + itemHeight));
            // The origin's y is the scroll view's height minus the content height. This lines the
            // content's top edge up with the top of the scroll view.
            contentView.SetFrameOrigin(new CGPoint(0, scrollView.Frame.Height - contentView.Frame.Height));

            var y = 20f;
            // Rows are placed upward from y = 20 in reverse order. The last item therefore sits
            // lowest and the first item ends up at the top.
            foreach (var item in _items.Reverse())
            {
                var itemView = new WebCustomAutoFillPromptItemView(new WebCustomAutoFillHtmlItemModel(item));
                contentView.AddSubview(itemView);
                itemView.Frame = new CGRect(0, y, contentView.Frame.Width, 32);
                y += 32f;
            }
        }

	    public override bool OnBeforeOKClick()
	    {
		    return base.OnBeforeOKClick();
	    }

	    #endregion

       	/// <summary>
       	/// Disposes each outlet that is still set and clears the reference.
       	/// </summary>
       	void ReleaseDesignerOutlets ()
	    {
	        if (contentView != null) {
	            contentView.Dispose ();
	            contentView = null;
	        }
	        if (headerView != null) {
	            headerView.Dispose ();
	            headerView = null;
	        }
	        if (scrollView != null) {
	            scrollView.Dispose ();
	            scrollView = null;
	        }
	    }
	}
}
