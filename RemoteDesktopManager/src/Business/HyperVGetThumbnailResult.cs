/*
 * Returns a thumbnail image as raw bytes, along with its width and height, which start at 320 by
 * 240 like the request defaults.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVGetThumbnailResult
    {
        private const int DefaultHeight = 240;
        private const int DefaultWidth = 320;

        public HyperVGetThumbnailResult()
        {
            Height = DefaultHeight;
            ImageData = null;
            Width = DefaultWidth;
        }

        [DefaultValue(HyperVGetThumbnailResult.DefaultHeight)]
        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as null. A null array is not written, so a result with no image data is read back
        /// with ImageData still null.
        /// </summary>
        [DefaultValue(null)]
        public byte[] ImageData
        {
            get;
            set;
        }

        [DefaultValue(HyperVGetThumbnailResult.DefaultWidth)]
        public int Width
        {
            get;
            set;
        }
    }
}
