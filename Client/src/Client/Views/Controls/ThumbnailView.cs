/*
 * One tile in a thumbnail overview, showing a connection's name and snapshot, with a button that
 * starts or stops a live view. LivePreview asks the controller to detach and asks the overview,
 * when one exists, to refresh its thumbnails. Attach puts the detached widget on the stack and
 * switches the button to stop. CancelLivePreview removes that widget, reattaches the controller
 * and switches the button back to play.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls
{
    public class ThumbnailView : FlowBoxChild
    {
        [UI] private readonly Label title = null;
        [UI] private readonly Image image = null;
        [UI] private readonly Button butStartStop = null;
        [UI] private readonly Image imgStartStop = null;
        [UI] private readonly Stack stack = null;

        public IEmbeddedView Controller { get; }

        public ThumbnailView(ThumbnailInfo info) : this(info, BuilderHelper.CreateBuilder())
        {
        }

        private ThumbnailView(ThumbnailInfo info, Builder builder) : base(builder.GetRawOwnedObject("ThumbnailView"))
        {
            builder.Autoconnect(this);
            Controller = info.Controller;
            image.Pixbuf = info.Image;
            title.Text = info.Controller.Connection.Name;
            // The start/stop button appears only for controllers that support live display.
            butStartStop.Visible = Controller.CanLiveDisplay;
            imgStartStop.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.TVPlay);
        }

        public bool HasDetachedControl { get; private set; }

        public void Attach(Widget detachedView)
        {
            stack.AddNamed(detachedView, "liveView");
            stack.SetVisibleChildFull("liveView", StackTransitionType.None);

            HasDetachedControl = true;
            imgStartStop.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.TVStop);
        }

        public void CancelLivePreview()
        {
            // After Attach the visible child is the live view, so this call removes it.
            stack.Remove(stack.VisibleChild);
            Controller.Attach();
            HasDetachedControl = false;

            imgStartStop.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.TVPlay);
        }

        public void LivePreview()
        {
            Controller.RequestDetach();
            EmbeddedViewManager.ThumbnailOverview?.RefreshThumbnails();
        }

        public void UpdateImage(Gdk.Pixbuf img)
        {
            image.Pixbuf = img;
        }

        private void OnStartStop(object sender, System.EventArgs args)
        {
            // The button toggles: it stops the live view while one is attached, and starts one
            // otherwise.
            if (HasDetachedControl)
            {
                CancelLivePreview();
                return;
            }

            LivePreview();
        }
    }
}
