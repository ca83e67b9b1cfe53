/*
 * Collects thumbnails of open tabs on request and passes view opened and closed notifications to
 * subscribers through static events. Thumbnails are gathered only while CaptureThumbnails is true.
 */
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Interfaces;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    using TabPage = global::Client.Views.Controls.TabPage;

    public static class ThumbnailManager
    {
        public delegate void ThumbnailNotification(global::Client.Interfaces.IEmbeddedView view);

        public static event ThumbnailNotification OnClosed;
        public static event ThumbnailNotification OnOpened;

        public static bool CaptureThumbnails { get; set; }

        public static ThumbnailInfo[] GetThumbnails(int width, int height)
        {
            List<ThumbnailInfo> thumbnailInfo = new List<ThumbnailInfo>();

            // When capture is off, an empty array is returned rather than null.
            if (!CaptureThumbnails)
            {
                return thumbnailInfo.ToArray();
            }

            // Tabs without a connection are skipped; each remaining tab adds one thumbnail, in
            // TabPages order.
            foreach (TabPage container in EmbeddedViewManager.TabPages.Where(container => container.Connection != null))
            {
                thumbnailInfo.Add(container.EmbeddedView.GetThumbnail(width, height));
            }
            return thumbnailInfo.ToArray();
        }

        public static void ViewClosed(global::Client.Interfaces.IEmbeddedView view)
        {
            // With no subscribers the null-conditional call does nothing.
            OnClosed?.Invoke(view);
        }

        public static void ViewOpened(global::Client.Interfaces.IEmbeddedView view)
        {
            OnOpened?.Invoke(view);
        }
    }
}
