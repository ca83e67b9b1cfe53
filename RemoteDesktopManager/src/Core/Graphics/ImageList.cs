/*
 * Wraps an image collection with an indexer that returns null for an index past the last image.
 */
using Daldevel.Drawing;

namespace Core.Graphics
{
    public class ImageList
    {
        public ImageList()
        {
            Images = new ImageCollection();
        }

        /// <summary>
        /// An index of Count or more returns null instead of reaching the collection, so with three
        /// images index 3 yields null.
        /// </summary>
        public Daldevel.Drawing.Image this[int index] => index > (Images.Count - 1) ? null : Images[index];
        public ImageCollection Images { get; set; }
    }
}
