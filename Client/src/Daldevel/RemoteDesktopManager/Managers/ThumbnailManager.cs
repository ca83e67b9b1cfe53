/*
 * Collects thumbnails of open embedded views at a requested size and passes view open and close
 * notifications on to subscribers. GetThumbnails returns an empty array while CaptureThumbnails is
 * false. Otherwise it asks each tab that has a connection for one thumbnail, in
 * EmbeddedViewManager.Children order.
 */
using Client;
using Client.Interfaces;
using Client.Views.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ThumbnailManager
    {
        public static bool CaptureThumbnails { get; set; }

        public delegate void ThumbnailNotification(IEmbeddedView view);

        public static event ThumbnailNotification OnClosed;
        public static event ThumbnailNotification OnOpened;

        public static ThumbnailInfo[] GetThumbnails(int width, int height)
        {
            var result = new List<ThumbnailInfo>();

            if (!CaptureThumbnails)
                return result.ToArray();

            foreach (var container in EmbeddedViewManager.Children.Where(container => container.Connection != null))
            {
                result.Add(container.EmbeddedView.GetThumbnail(width, height));
            }

            return result.ToArray();
        }

        public static void ViewClosed(IEmbeddedView view)
        {
            // With no subscribers attached, the null-conditional invoke does nothing.
            OnClosed?.Invoke(view);
        }

        public static void ViewOpened(IEmbeddedView view)
        {
            OnOpened?.Invoke(view);
        }
    }
}
