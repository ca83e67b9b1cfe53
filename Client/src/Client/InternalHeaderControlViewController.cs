/*
 * A view controller that loads the "InternalHeaderControlView" nib from the main bundle and holds
 * the header's image, title and image-background flag. Each property is exported under a key-value
 * coding name and raises change notifications, so nib bindings on those keys redraw when
 * HeaderView assigns new values. Every constructor reads View so the view is loaded immediately.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Foundation;
using AppKit;
using System.ComponentModel.Design;

namespace Client
{
	[Register ("InternalHeaderControlViewController")]
	public class InternalHeaderControlViewController : AppKit.NSViewController
	{
		#region Constructors

        public InternalHeaderControlViewController(IntPtr handle) : base(handle)
    	{
    	    // Reading View forces the nib view to load now, so it exists before HeaderView adds it
    	    // as a subview.
    	    InternalHeaderControlView temp = View;
    	}

        [Export("initWithCoder:")]
        public InternalHeaderControlViewController(NSCoder coder) : base(coder)
    	{
            InternalHeaderControlView temp = View;
    	}

		public InternalHeaderControlViewController() : base("InternalHeaderControlView", NSBundle.MainBundle)
        {
            InternalHeaderControlView temp = View;
        }

		
		#endregion

        [Export("image")]
        public AppKit.NSImage Image
        {
            get { return _Image; }
            set
            {
                // WillChangeValue and DidChangeValue bracket the assignment so observers bound to
                // "image" see the new value. The key must match the Export name.
                WillChangeValue("image");
                _Image = value;
                DidChangeValue("image");
            }
        }

        [Export("imageBackgroundVisible")]
        public bool ImageBackgroundVisible
        {
            get {return _ImageBackgroundVisible; }
            set
            {
                WillChangeValue("imageBackgroundVisible");
                _ImageBackgroundVisible = value;
                DidChangeValue("imageBackgroundVisible");
            }

        }

        [Export("title")]
        public override string Title
        {
			get { return _Title; }
            set
            {
                WillChangeValue("title");
                _Title = value;
                DidChangeValue("title");
            }

        }

        /// <summary>
        /// Hides the base View behind a cast to the concrete view type. The cast throws if the
        /// loaded view is of a different type.
        /// </summary>
        public InternalHeaderControlView View
        {
            get
            {
                return (InternalHeaderControlView)base.View;
            }
        }
        
        #region Fields

        private AppKit.NSImage _Image;
        private bool _ImageBackgroundVisible;
        private string _Title;
		#endregion

    }
}
