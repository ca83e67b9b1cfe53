/*
 * Shows one thumbnail in a flow box: the connection's name, a still image and a start/stop button
 * for a live preview. LivePreview asks the embedded view's controller to detach and refreshes the
 * thumbnail overview. Attach then adds the detached widget to the stack under "liveView", shows it
 * and switches the button to the stop icon. CancelLivePreview undoes this, and HasDetachedControl
 * records which of the two states the thumbnail is in, so that OnStartStop can choose between
 * them.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Client.Views.Controls
{
    public class ThumbnailView : FlowBoxChild
    {
        [Builder.Object] private readonly Label title;
        [Builder.Object] private readonly Image image;
        [Builder.Object] private readonly Button butStartStop;
        [Builder.Object] private readonly Image imgStartStop;
        [Builder.Object] private readonly Gtk.Stack stack;
        
        public ThumbnailView(ThumbnailInfo info) : this(info, BuilderHelper.CreateBuilder())
        {
        }
        
        private ThumbnailView(ThumbnailInfo info, Builder builder) : base(builder.GetRawOwnedObject(nameof(ThumbnailView)))
        {                        
            builder.Autoconnect(this);

            Controller = info.Controller;            
            image.Pixbuf = info.Image;
            title.Text = info.Controller.Connection.Name;
            // The start/stop button is shown only when the controller supports live display.
            butStartStop.Visible = Controller.CanLiveDisplay;
            imgStartStop.Pixbuf = ImageResources.RibbonTVPlaySmall;
        }
    
        public bool HasDetachedControl { get; private set; }
        public IEmbeddedView Controller { get; }

        public void Attach(Widget detachedView) 
        {
            stack.AddNamed(detachedView, "liveView");
            stack.SetVisibleChildFull("liveView", StackTransitionType.None);
            HasDetachedControl = true;
            imgStartStop.Pixbuf = ImageResources.RibbonTVStopSmall;
        }
    
        /// <summary>
        /// Removes whichever stack child is visible, so it expects Attach to have run first; the
        /// controller is then re-attached.
        /// </summary>
        public void CancelLivePreview() 
        {   
            ((Container)stack).Remove(stack.VisibleChild);
            
            Controller.Attach();
            HasDetachedControl = false;
            imgStartStop.Pixbuf = ImageResources.RibbonTVPlaySmall;
        }
        
        public void LivePreview() 
        {
            Controller.RequestDetach();
            EmbeddedViewManager.ThumbnailOverview?.RefreshThumbnails();
        }
        
        public void UpdateImage(Pixbuf img) 
        {
            image.Pixbuf = img;
        }
        
        private void OnStartStop(object sender, EventArgs args)
        {
            if (HasDetachedControl)
            {
                CancelLivePreview();
            }
            else
            {
                LivePreview();
            }
        }
    }
}
