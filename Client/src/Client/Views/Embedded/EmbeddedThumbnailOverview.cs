/*
 * Keeps a grid of session thumbnails in step with ThumbnailManager. The constructor subscribes to
 * the manager's opened and closed events, turns thumbnail capture on and starts a three-second
 * timer whose ticks are posted to the GTK main loop to call RefreshThumbnails. Each refresh asks
 * the manager for thumbnails at the current width and height. Still images are added or updated in
 * the flow container, while a live session that asked to detach hands its widget to the matching
 * ThumbnailView. Dispose undoes the subscriptions and the capture flag, and the size handler
 * rescales what later requests ask for.
 */
using System;
using System.Linq;
using Gdk;
using GLib;
using Gtk;
using Client.Interfaces;
using Client.Views.Controls;
using Timer = System.Timers.Timer;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Client.Views.Embedded
{
    public class EmbeddedThumbnailOverview : FlowBox
    {
        private const int DefaultHeight = 200;
        private const int DefaultWidth = 300;

        //GTK
        [Builder.Object] private readonly FlowBox flowContainer;
        private readonly Timer timerRefresh;
        /// <summary>
        /// Checked by timer callbacks already queued on the main loop, which can run after Dispose
        /// has stopped the timer.
        /// </summary>
        private bool disposed;
        public EmbeddedThumbnailOverview() : this(BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Current thumbnail size, starting at the defaults; only ThumbnailSizeChanged changes it.
        /// </summary>
        private int height = DefaultHeight;
        private int width = DefaultWidth;
        private EmbeddedThumbnailOverview(Builder builder) : base(builder.GetRawOwnedObject(nameof(EmbeddedThumbnailOverview)))
        {
            // Fills the [Builder.Object] flowContainer field, so it must run before anything below
            // touches flowContainer.
            builder.Autoconnect(this);

            ThumbnailManager.OnOpened += OpenedHandler;
            ThumbnailManager.OnClosed += ClosedHandler;
            ThumbnailManager.CaptureThumbnails = true;

            this.timerRefresh = new Timer(3000);
            // Elapsed fires on a thread-pool thread, so the refresh is posted to the GTK main loop.
            this.timerRefresh.Elapsed += (sender, args) => Gtk.Application.Invoke((s, e) =>
            {
                if (!this.disposed) this.RefreshThumbnails();
            });
            this.timerRefresh.Start();

            // Initial fill so thumbnails appear without waiting for the first three-second tick.
            RefreshThumbnails();

        }

        public void Dispose()
        {
            foreach (var view in this.flowContainer.Children.OfType<ThumbnailView>())
            {
                if (view.HasDetachedControl) view.CancelLivePreview();
            }
            
            // Set before the timer is stopped so any tick already posted to the main loop skips
            // its refresh.
            this.disposed = true;
            this.timerRefresh.Stop();
            this.timerRefresh.Dispose();

            ThumbnailManager.CaptureThumbnails = false;
            ThumbnailManager.OnOpened -= OpenedHandler;
            ThumbnailManager.OnClosed -= ClosedHandler;
            base.Dispose();
        }

        public void RefreshThumbnails()
        {
            // Stopping the timer keeps ticks from stacking up while a refresh runs; the finally
            // block restarts it even if GetThumbnails throws.
            timerRefresh.Stop();
            try
            {
                var thumbnails = ThumbnailManager.GetThumbnails(width, height);
                foreach (var info in thumbnails)
                {
                    if (info == null) continue;

                    // Live entries carry no image to show; they change the view only when their
                    // controller has requested a detach, and otherwise nothing happens for them on
                    // this tick.
                    if (info.IsLive)
                    {
                        Widget detachedWidget = null;

                        if (info.Controller.IsDetachRequested)
                        {
                            detachedWidget = info.Controller.Detach();
                        }

                        // With no detached widget the loop exits at the first match; otherwise
                        // only the first matching view receives the widget, sized to that view's
                        // allocation.
                        foreach (var view in this.flowContainer.Children.OfType<ThumbnailView>().Where(view => view.Controller == info.Controller))
                        {
                            if (detachedWidget == null) break;

                            detachedWidget.SizeAllocate(new Gdk.Rectangle(0, 0, view.Allocation.Width, view.Allocation.Height));

                            view.Attach(detachedWidget);
                            break;
                        }

                    }
                    else
                    {
                        AddOrUpdateThumbnailInView(info);
                    }
                }
            }
            finally
            {
                timerRefresh.Start();
            }
        }

        private void AddOrUpdateThumbnailInView(ThumbnailInfo info)
        {
            if (info == null) return;

            // Views are matched by controller; the first match is updated and the method returns,
            // otherwise a new view is inserted at index 0 so the newest session comes first.
            foreach (var view in this.flowContainer.Children.OfType<ThumbnailView>().Where(view => view.Controller == info.Controller))
            {
                view.UpdateImage(info.Image);
                view.SetSizeRequest(width, height);
                return;
            }

            var thumbnail = new ThumbnailView(info);
            thumbnail.UpdateImage(info.Image);

            thumbnail.SetSizeRequest(width, height); // Force Size
            flowContainer.Insert(thumbnail, 0);
        }

        private void ClosedHandler(IEmbeddedView controller)
        {
            // Removes only the first view bound to the closed controller.
            foreach (var view in this.flowContainer.Children.OfType<ThumbnailView>().Where(view => view.Controller == controller))
            {
                flowContainer.Remove(view);
                break;
            }
        }

        private void OpenedHandler(IEmbeddedView view)
        {
            ThumbnailInfo info = view.GetThumbnail(width, height);
            AddOrUpdateThumbnailInView(info);
        }

        private void ThumbnailSizeChanged(object sender, ChangeValueArgs args)
        {
            var factor = 1.0;

            // The slider value is truncated to an int: 2 gives ×1.5, 3 gives ×2, 4 gives ×2.5, and
            // any other value keeps 1.0; for example, 3 yields 600×400 and 2 yields 450×300.
            switch ((int)((Gtk.Range)sender).Value)
            {
                case 2:
                    factor *= 1.5;
                    break;
                case 3:
                    factor *= 2;
                    break;
                case 4:
                    factor *= 2.5;
                    break;
            }


            width = (int)(DefaultWidth * factor);
            height = (int)(DefaultHeight * factor);
                  
            // Refreshing at once reapplies SetSizeRequest to existing image views through
            // AddOrUpdateThumbnailInView; live views are not resized here.
            RefreshThumbnails();
        }

    }
}
