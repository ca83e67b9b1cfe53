/*
 * An NSView that hosts the view of an InternalHeaderControlViewController and passes the image,
 * title and background flag through to that controller. Each constructor runs InitFrame, which
 * adds the controller's view as a subview. After a nib load, AwakeFromNib supplies a default image
 * if none was set. EmbedUnder attaches the header to a parent view with Auto Layout.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
namespace Client
{
    [Foundation.Register("HeaderView")]
    public class HeaderView: NSView
    {
        /// <summary>
        /// Created together with this view. Every property below reads and writes through this
        /// controller.
        /// </summary>
        private readonly InternalHeaderControlViewController _headerViewController = new InternalHeaderControlViewController();

        public Image Image
        {
            // A null image stays null. Otherwise it converts the NSImage to the drawing
            // Image type.
            get { return _headerViewController.Image == null ? null : _headerViewController.Image.ToImage(); }
            // The controller stores an NSImage, so reading Image back converts a second time.
            set { _headerViewController.Image = value.ToNSImage(); }
        }

        public NSImage NSImage
        {
            get { return _headerViewController.Image == null ? null : _headerViewController.Image; }
            set { _headerViewController.Image = value; }
        }

        public string Title
        {
            get { return _headerViewController.Title == null ? null : _headerViewController.Title.ToString(); }
            // The text goes through NSString and is cast back to string before the controller
            // stores it. The getter returns null when the controller's title is null.
            set { _headerViewController.Title = (string)value.ToNSString(); }
        }

        public bool ImageBackgroundVisible
        {
            get { return _headerViewController.ImageBackgroundVisible;}
            set { _headerViewController.ImageBackgroundVisible = value; }
        }

        public HeaderView()
        {
            InitFrame();
        }

        public HeaderView(IntPtr handle) : base(handle)
        {
            InitFrame();
        }

        [Foundation.Export("initWithCoder:")]
        public HeaderView(Foundation.NSCoder coder) : base(coder)
        {
            InitFrame();
        }

        public HeaderView(CoreGraphics.CGRect frame) : base(frame)
        {
            InitFrame();
        }

        /// <summary>
        /// Places the header across the top of parentView, 75 points high, as the settings views
        /// lay it out; the views embedded under it then take their top from its bottom.
        /// </summary>
        public void EmbedUnder(NSView parentView)
        {
            // Turned off so the autoresizing mask does not generate constraints that clash with
            // the explicit ones added below.
            TranslatesAutoresizingMaskIntoConstraints = false;
            parentView.AddSubview(this);

            // Height involves only this view, so it goes on this view. The edge constraints relate
            // this view to the parent, so they go on the parent.
            AddConstraint(NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 75));
            parentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Right, 1, 0),
            });
        }

        private void InitFrame()
        {
            var view = _headerViewController.View;
            // Gives the hosted view this view's size as it is at construction time.
            view.SetFrameSize(Frame.Size);
            AddSubview(view);

        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Sets a default only when the nib left no image, so an image assigned earlier is
            // kept.
            if (Image == null)
            {
                Image = ImageManager.DashboardApplicationLarge;
            }
        }

    }
}
