/*
 * Shows a connection's embedded document as a zoomable image. The constructor decodes the image,
 * taking the offline embedded bytes when present and otherwise exporting the document, and records
 * its native size; if anything fails the image stays null, which ImageLoaded reports. LoadView
 * builds an action bar with zoom buttons and a preset menu, a scroll view whose document view
 * centres the image, and a footer with the pixel size and current zoom. ViewDidAppear sizes the
 * image to fit the superview and enables magnification; every magnification change then reaches
 * ZoomChanged through key-value observation.
 */
using System;
using System.IO;
using AppKit;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Client.Controls.ActionBar;

namespace Client
{
    public class EmbeddedImageViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Null when the connection is null, no bytes are found or decoding throws;
        /// originalImageSize then keeps its default zero size.
        /// </summary>
        private readonly Image image;
        private readonly CGSize originalImageSize;
        /// <summary>
        /// Scale that fits the whole image in the superview, so scroll magnification 1 means "fit"
        /// and 1 / baseScale means native size.
        /// </summary>
        private nfloat baseScale;
        private NSImageView imageView;
        /// <summary>
        /// Ordered bottom, top, right, left; ZoomChanged sets their constants by index, so this
        /// order must be kept.
        /// </summary>
        private NSLayoutConstraint[] imgContentConstraints;
        private NSLayoutConstraint[] imgSizeConstraints;
        private NSScrollView imgScroll;
        private NSTextField zoomLabel;

        public EmbeddedImageViewController(ConnectionEngine engine, EmbeddedConnectionResult result) : base(engine)
        {
            var connection = result.Connection;
            ConnectionResult = result;

            if (connection == null)
            {
                return;
            }

            try
            {
                byte[] bytes;

                // Stored offline data is used only when the flag is set and its Data is non-null;
                // otherwise the bytes come from exporting the document.
                if (!connection.HasOfflineEmbeddedDataInfo || connection.OfflineEmbeddedDataInfo?.Data == null)
                {
                    bytes = DocumentTypeManager.ExportDocumentToBytes(engine, connection);
                }
                else
                {
                    bytes = connection.OfflineEmbeddedDataInfo?.Data;
                }

                // No bytes leaves image null and returns before originalImageSize is measured.
                if (bytes == null)
                {
                    return;
                }

                // The stream is disposed once the image has been decoded from it.
                using (var stream = new MemoryStream(bytes))
                {
                    image = Image.FromStream(stream);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged without interrupting the user; the controller is still built,
                // but ImageLoaded returns false.
                LogManager.LogSilentError(ex, true);
                return;
            }

            // The native size is taken from the NSImage form, in the same units later used for the
            // layout constraints.
            originalImageSize = image.ToNSImage().Size;
        }

        public bool ImageLoaded => image != null;

        public override void LoadView()
        {
            // Action bar
            var actionBar = new Controls.ActionBar {TranslatesAutoresizingMaskIntoConstraints = false};
            // Each button is bound to a handler below; all zoom changes go through SetZoom, which
            // clamps the value.
            actionBar.AddActionButton(SetOriginalSize, Resources.ImageResizeActualTemplate, UIResources.lblActualSize);
            actionBar.AddActionButton(FitImage, Resources.ImageTemplate, UIResources.butFitImage);
            actionBar.AddActionButton(ZoomIn, Resources.MagnifierZoomInTemplate, UIResources.butZoomIn);
            actionBar.AddActionButton(ZoomOut, Resources.MagnifierZoomOutTemplate, UIResources.butZoomOut);

            var items = new System.Collections.Generic.List<MenuItem>();
            // Presets are 25%, 50% and 75%, then the next loop adds 100% to 800% in steps of 100,
            // eleven entries in all. Each title ends in "%", which ZoomSelectionChanged strips
            // before parsing.
            for (var i = 25; i < 100; i += 25)
            {
                items.Add(new MenuItem(i + "%", ZoomSelectionChanged));
            }

            for (var i = 100; i < 900; i += 100)
            {
                items.Add(new MenuItem(i + "%", ZoomSelectionChanged));
            }

            var actionMenuButton = actionBar.AddMenuButton(Resources.SearchTemplate, items.ToArray());
            actionMenuButton.ToolTip = UIResources.lblZoomFactor;


            // The 20 point bar height matches the 20 point top offset given to the scroll view
            // below.
            actionBar.AddConstraint(NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));

            // Image scrollview
            imgScroll = new NSScrollView();
            imgScroll.TranslatesAutoresizingMaskIntoConstraints = false;
            // These limits are the same 0.01 to 8 range that SetZoom clamps to.
            imgScroll.MaxMagnification = 8.0f;
            imgScroll.MinMagnification = 0.01f;
            imgScroll.HasHorizontalScroller = true;
            imgScroll.HasVerticalScroller = true;

            imageView = new NSImageView();
            imageView.Image = image.ToNSImage();
            // Scaling each axis independently makes the image fill whatever size the width and
            // height constraints give the image view.
            imageView.ImageScaling = NSImageScale.AxesIndependently;
            imageView.TranslatesAutoresizingMaskIntoConstraints = false;

            var docView = new BaseView(Engine);
            docView.TranslatesAutoresizingMaskIntoConstraints = false;
            docView.AddSubview(imageView);

            imgScroll.DocumentView = docView;
            // The document view starts flush with the scroll view on all four sides; ZoomChanged
            // later changes these constants to pad around a smaller image.
            imgContentConstraints = new[] {
                NSLayoutConstraint.Create(docView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, imgScroll, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(docView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, imgScroll, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(docView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, imgScroll, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(docView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, imgScroll, NSLayoutAttribute.Left, 1, 0)
            };

            // Size image view and label
            var sizeImgView = NSImageView.FromImage(Resources.ImageSizeTemplate);
            sizeImgView.TranslatesAutoresizingMaskIntoConstraints = false;
            sizeImgView.AddConstraints(
              NSLayoutConstraint.Create(sizeImgView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),
              NSLayoutConstraint.Create(sizeImgView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 19)
            );

            // Shows the native size, for example "1600 x 900".
            var sizeInPixelLabel = new NSTextField
            {
                StringValue = originalImageSize.Width + " x " + originalImageSize.Height,
                Editable = false,
                Selectable = false,
                DrawsBackground = false,
                Bordered = false,
                Alignment = NSTextAlignment.Left,
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            // Zoom image and label
            var zoomImage = NSImageView.FromImage(Resources.ZoomFitFullTemplate);
            zoomImage.TranslatesAutoresizingMaskIntoConstraints = false;
            zoomImage.AddConstraints(
              NSLayoutConstraint.Create(zoomImage, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),
              NSLayoutConstraint.Create(zoomImage, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 19)
            );
            // Starts with the fit label because ViewDidAppear ends by fitting the image.
            zoomLabel = new NSTextField
            {
                StringValue = UIResources.butFitImage,
                Editable = false,
                Selectable = false,
                DrawsBackground = false,
                Bordered = false,
                Alignment = NSTextAlignment.Left,
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            // The scroll view sits between the 20 point action bar and a 25 point footer strip
            // that holds the size and zoom labels.
            View = new BaseView(Engine);

            View.AddSubview(actionBar);

            // Add scrollview
            View.AddSubview(imgScroll);

            // Add size and label
            View.AddSubview(sizeImgView);
            View.AddSubview(sizeInPixelLabel);

            // Add zoom and label
            View.AddSubview(zoomImage);
            View.AddSubview(zoomLabel);

            // Add constraints
            View.AddConstraints(
                NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, -1),
                NSLayoutConstraint.Create(actionBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 1),
                NSLayoutConstraint.Create(imgScroll, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 20),
                NSLayoutConstraint.Create(imgScroll, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -25),
                NSLayoutConstraint.Create(imgScroll, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(imgScroll, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, docView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, docView, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(sizeImgView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -2),
                NSLayoutConstraint.Create(sizeImgView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 2),
                NSLayoutConstraint.Create(sizeInPixelLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(sizeInPixelLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -20),
                NSLayoutConstraint.Create(sizeInPixelLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, sizeImgView, NSLayoutAttribute.Right, 1, 5),
                NSLayoutConstraint.Create(zoomImage, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -2),
                NSLayoutConstraint.Create(zoomImage, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, -150),
                NSLayoutConstraint.Create(zoomLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(zoomLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -20),
                NSLayoutConstraint.Create(zoomLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, zoomImage, NSLayoutAttribute.Right, 1, 5)
            );
            // These are added separately because ZoomChanged keeps references to them in
            // imgContentConstraints.
            View.AddConstraints(imgContentConstraints);

            // Observation covers every magnification change, whether from SetZoom or from a pinch
            // once AllowsMagnification is on.
            ObservingHandler.StartObserving(imgScroll, "magnification", NSKeyValueObservingOptions.New, ZoomChanged);
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            // Determine the basic scale (actually fit the original image) since
            // NSScrollView uses this internally to calculate the magnification.
            var viewSize = View.Superview.Frame.Size;
            // Needs View.Superview, so this only works once the view is in the hierarchy. Example:
            // superview 800 x 600, image 1600 x 900, giving 0.5 and about 0.667.
            var scaleWidth = viewSize.Width / originalImageSize.Width;
            var scaleHeight = viewSize.Height / originalImageSize.Height;
            // The smaller ratio wins so both axes fit; in the example baseScale is 0.5.
            baseScale = scaleWidth < scaleHeight ? scaleWidth : scaleHeight;

            // Set the size to 1 original image pixel = screen pixel so
            // the magnification == 1 is the original image size
            var imgConstraintWidth = NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, originalImageSize.Width * baseScale);
            // In the example the image view becomes 800 wide and 450 - 40 = 410 high.
            var imgConstraintHeight = NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, originalImageSize.Height * baseScale - 40);
            // ViewDidAppear can run more than once, so the previous size pair is removed before
            // the new one is added.
            if (imgSizeConstraints != null)
            {
                imageView.RemoveConstraints(imgSizeConstraints);
            }

            imgSizeConstraints = new[] { imgConstraintWidth, imgConstraintHeight };
            imageView.AddConstraints(imgSizeConstraints);

            // Magnification is enabled only after the image view has its fitted size.
            imgScroll.AllowsMagnification = true;

            FitImage(null, null);
        }

        private void FitImage(object sender, EventArgs eventArgs)
        {
            // Magnification 1 is the fitted size because the image view was sized at baseScale.
            SetZoom(1);
            zoomLabel.StringValue = UIResources.butFitImage;
            var point = new CGPoint(0, 0);
            imgScroll.ContentView.ScrollToPoint(point);
            // Scrolls to the origin and updates the scrollers to match the clip view's new
            // position.
            imgScroll.ReflectScrolledClipView(imgScroll.ContentView);
        }

        private void SetOriginalSize(object sender, EventArgs eventArgs)
        {
            // Example: with baseScale 0.5 the zoom becomes 2, so one image point covers one screen
            // point.
            SetZoom(1.0f / baseScale);
        }

        private void SetZoom(nfloat zoom)
        {
            // Any request outside 0.01 to 8 is clamped to the nearest limit, matching
            // MinMagnification and MaxMagnification.
            if (zoom < 0.01f)
            {
                zoom = 0.01f;
            }
            else if (zoom > 8)
            {
                zoom = 8;
            }

            imgScroll.Magnification = zoom;
        }

        private void ZoomChanged()
        {
            var currentImageSize = originalImageSize;
            // Rendered size = native size × magnification × baseScale; at 1600 x 900 with
            // baseScale 0.5 and magnification 1 this is 800 x 450.
            currentImageSize.Width *= imgScroll.Magnification * baseScale;
            currentImageSize.Height *= imgScroll.Magnification * baseScale;

            var viewport = View.Superview.Frame.Size;

            // Calculate new y position
            var dy = (currentImageSize.Height - viewport.Height) / 2;
            if (dy > 0)
            {
                dy = 0;
            }

            // Calculate new x position
            var dx = (currentImageSize.Width - viewport.Width) / 2;
            if (dx > 0)
            {
                dx = 0;
            }

            // The gap is divided by the magnification, so at 2x a 100 point gap becomes 50 in the
            // document view's constraints.
            dy /= imgScroll.Magnification;
            dx /= imgScroll.Magnification;

            // Update constraints
            imgContentConstraints[0].Constant = -dy;
            // Bottom gets -dy and top gets dy, so the document view grows by the same amount on
            // both sides and the centred image view stays in the middle.
            imgContentConstraints[1].Constant = dy;
            imgContentConstraints[2].Constant = -dx;
            imgContentConstraints[3].Constant = dx;

            // Example: magnification 1.5 shows "150%". The percentage is relative to the fitted
            // size, not the native size.
            zoomLabel.StringValue = (int) Math.Round(imgScroll.Magnification * 100.0f) + "%";
        }

        private void ZoomIn(object sender, EventArgs eventArgs)
        {
            // Each step multiplies by 1.5; ZoomOut multiplies by 0.6666, so one step in and one
            // step out returns almost exactly to the start.
            SetZoom(imgScroll.Magnification * 1.5f);
        }

        private void ZoomOut(object sender, EventArgs eventArgs)
        {
            SetZoom(imgScroll.Magnification * 0.6666f);
        }

        private void ZoomSelectionChanged(object sender, EventArgs e)
        {
            var item = (NSMenuItem) sender;

            var title = item.Title;
            // "200%" loses its last character to give "200", which parses to 200 and becomes
            // factor 2.0. A preset of 100% therefore means fitted size, not native size.
            var t = title.Substring(0, title.Length - 1);
            var v = int.Parse(t);
            var factor = (float) v / 100;
            SetZoom(factor);
        }
    }
}
