/*
 * Controller for a sharing view. It sets up the split view, a centring clip view and an OpenGLView
 * when the nib wakes. Callers set Width and Height, then call InitializeRender to allocate the
 * pixel buffer that Buffer exposes to the producer. Update, the IRenderer entry point, forwards
 * dirty rectangles to the main thread for upload and redraw. ScaleGL resizes the GL view, places
 * it in the scroll view and replaces its size constraints.
 */
using System;
using System.Linq;

using AppKit;

using CoreGraphics;

using Foundation;

using WaykView;

namespace WaykSharee
{
    [Register ("ShareeViewController")]
    public class ShareeViewController : NSViewController, IRenderer
    {
        /// <summary>
        /// Created in InitializeView but not added to any view there; UpdateOpenGL places it.
        /// </summary>
        OpenGLView openGLView;
        NSLayoutConstraint openGLWidthConstraint;
        NSLayoutConstraint openGLHeightConstraint;

		[Outlet]
        NSTabViewItem activityTab { get; set; }

        [Outlet]
		NSTabViewItem chatTab { get; set; }

        [Outlet]
        NSMenu mnuFileTransfer { get; set; }

        [Outlet]
        NSMenu mnuRemoteExecution { get; set; }

        [Outlet]
		NSScrollView scrollChat { get; set; }

        [Outlet]
        NSScrollView scrollView { get; set; }

        [Outlet]
        NSSplitView splitView { get; set; }

        [Outlet]
        NSTabView tabview { get; set; }

        [Outlet]
        NSTableView tvChat { get; set; }

        [Outlet]
        NSTableView tvFileTransfer { get; set; }

        [Outlet]
        NSTableView tvRemoteExecution { get; set; }

        [Outlet]
        NSTextField txtChat { get; set; }

        /// <summary>
        /// Disposes and nulls each outlet; a second call does nothing because nulled outlets are
        /// skipped.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (mnuFileTransfer != null) {
                mnuFileTransfer.Dispose ();
                mnuFileTransfer = null;
            }

            if (mnuRemoteExecution != null) {
                mnuRemoteExecution.Dispose ();
                mnuRemoteExecution = null;
            }

            if (scrollChat != null) {
                scrollChat.Dispose ();
				scrollChat = null;
            }

            if (scrollView != null) {
                scrollView.Dispose ();
                scrollView = null;
            }

            if (splitView != null) {
                splitView.Dispose();
                splitView = null;
            }

            if (tabview != null) {
                tabview.Dispose();
                tabview = null;
            }

            if (tvChat != null) {
                tvChat.Dispose ();
				tvChat = null;
            }

            if (tvFileTransfer != null) {
                tvFileTransfer.Dispose ();
                tvFileTransfer = null;
            }

            if (tvRemoteExecution != null) {
                tvRemoteExecution.Dispose ();
                tvRemoteExecution = null;
            }

            if (txtChat != null) {
                txtChat.Dispose();
                txtChat = null;
            }

            if (activityTab != null) {
                activityTab.Dispose ();
                activityTab = null;
            }

            if (chatTab != null) {
                chatTab.Dispose ();
                chatTab = null;
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public ShareeViewController (IntPtr handle) : base (handle)
        {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ShareeViewController (NSCoder coder) : base (coder)
        {
        }

        // Call to load from the XIB/NIB file
        public ShareeViewController () : base ("ShareeView", NSBundle.MainBundle)
        {
        }

        #endregion

        /// <summary>
        /// Outlets are connected by the time AwakeFromNib runs, which InitializeView relies on.
        /// </summary>
        public override void AwakeFromNib()
        {
            InitializeView();

            base.AwakeFromNib();
        }

        public bool IsInitialized { get; set; }

        public bool ChatSelected => tabview.Selected == chatTab;

        public Sharee Sharee { get; set; }

        /// <summary>
        /// Remote frame size in pixels; it must be set before InitializeRender and ScaleGL, which
        /// size the buffer, view and constraints from it.
        /// </summary>
        public uint Width { get; set; }

        public uint Height { get; set; }

        public NSScrollView Scrollview => scrollView;

        public NSSplitView SplitView => splitView;

        public NSMenu MenuContext => mnuFileTransfer;

        public NSTableView TableViewTransfer => tvFileTransfer;

        /// <summary>
        /// Valid only after InitializeRender, because before that the GL view's MemoryBuffer is
        /// null.
        /// </summary>
        public IntPtr Buffer => openGLView.MemoryBuffer.Handle;

        public OpenGLView OpenGlView => openGLView;

        public NSTextField TxtChat => txtChat;

        public NSTableView TvChat => tvChat;

        public NSTabView Tabview => tabview;

        public NSScrollView ScrollChat => scrollChat;

        /// <summary>
        /// Bytes per buffer row, set by InitializeRender; a Width of 1280 gives 5120.
        /// </summary>
        public uint Stride { get; set; }

        void InitializeView()
        {
            splitView.DividerStyle = NSSplitViewDividerStyle.Thin;

			openGLView = new OpenGLView ();
            openGLView.WantsLayer = true;
            openGLView.TranslatesAutoresizingMaskIntoConstraints = false;
            openGLView.Layer.BackgroundColor = new CGColor (0f, 0f, 0f, 1f);

            scrollView.AutohidesScrollers = true;
			// The custom ClipView replaces the content view so a document smaller than the scroll
			// view is centred.
			scrollView.ContentView = new ClipView (scrollView.Frame);
            scrollView.BackgroundColor = NSColor.FromPatternImage (NSImage.ImageNamed ("background_pattern.png"));
        }

        public void InitializeRender()
        {
            Stride = Width * 4;

            // Allocates four bytes per pixel, so a 1280 by 720 frame needs 3,686,400 bytes.
            openGLView.Initialize (UnmanagedMemoryBuffer.NewInstance ((int)(Width * Height) * 4), (int)Width, (int)Height);
            // On the first call the texture does not exist yet, so DrawRect returns after
            // base.DrawRect without drawing the frame.
            openGLView.DrawRect (new CGRect (0f, 0f, (float)Width, (float)Height));

            IsInitialized = true;
        }

        void UpdateOpenGL()
        {
            // A GL view smaller than the scroll view in both dimensions becomes a plain subview.
            // Otherwise it becomes the scrollable document view, and the split view is added to
            // View again.
            if(openGLView.Frame.Width < scrollView.Frame.Width && openGLView.Frame.Height < scrollView.Frame.Height) {
                scrollView.AddSubview(openGLView);
            } else {
                scrollView.ContentView.DocumentView = openGLView;
                View.AddSubview(splitView);
            }
        }

        public void ScaleGL(int width, int height, double ratio)
        {
            // The size comes from the Width and Height properties times ratio, so 1920 by 1080 at
            // 0.5 gives 960 by 540.
            openGLView.SetFrameSize(new CGSize((float)(Width * ratio), (float)(Height * ratio)));
            UpdateOpenGL();

            UpdateConstraint(ratio);
            openGLView.NeedsDisplay = true;
        }

        public void ReinitializeGL()
        {
            openGLView.Layer.BackgroundColor = new CGColor (0f, 0f, 0f, 1f);
            openGLView.NeedsDisplay = true;
        }

        void UpdateConstraint(double ratio = 1)
        {
            // On the first call both constraint fields are null, so Contains is false and nothing
            // is removed.
            if (View.Constraints.Contains (openGLHeightConstraint) && View.Constraints.Contains (openGLWidthConstraint)) {
                View.RemoveConstraints (new NSLayoutConstraint[] { openGLHeightConstraint, openGLWidthConstraint });
            }

            // The constants are truncated to whole points: a Height of 1080 at ratio 0.75 gives
            // 810.
            openGLHeightConstraint = NSLayoutConstraint.Create (openGLView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, (int)(Height * ratio));
            openGLWidthConstraint = NSLayoutConstraint.Create (openGLView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, (int)(Width * ratio));

            View.AddConstraints (new NSLayoutConstraint[] { openGLHeightConstraint, openGLWidthConstraint });
        }

        public void Update (CGRect dirtyRect)
        {
            // Update may be called from any thread. The upload and redraw are queued to the main
            // thread and run later, and the caller does not wait for them.
            BeginInvokeOnMainThread (() => {
                openGLView.RegionUpdated (dirtyRect);
                openGLView.NeedsDisplay = true;
            });
        }

        class ClipView : NSClipView
        {
            public ClipView (CGRect frame) : base (frame)
            {
            }

            public ClipView ()
            {
            }

            public override CGRect ConstrainBoundsRect (CGRect proposedBounds)
            {
                CGRect constraint = base.ConstrainBoundsRect (proposedBounds);

                if (DocumentView == null) {
                    return constraint;
                }

                CGRect docFrame = DocumentView.Frame;

                // A negative origin centres a narrower document: with a clip width of 1000 and a
                // document width of 800, X becomes -100, so the document starts 100 points in.
                if (proposedBounds.Width >= docFrame.Width) {
                    constraint.X = (proposedBounds.Width - docFrame.Width) / -2;
                }

                // The same centring applies vertically when the clip view is taller than the
                // document.
                if (proposedBounds.Height >= docFrame.Height) {
                    constraint.Y = (proposedBounds.Height - docFrame.Height) / -2;
                }

                return constraint;
            }
        }
    }
}
