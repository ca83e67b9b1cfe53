/*
 * Holds one custom image's category, name, display text, hash string and raw bytes; the
 * constructor empties each string and leaves Image and OriginalByteArray null.
 */
using System;
using Daldevel;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CustomImageInfo
    {
        public CustomImageInfo()
        {
            Category = String.Empty;
            ID = Guid.Empty;
            ImageName = String.Empty;
            IsDefault = false;
            MD5 = String.Empty;
            Text = String.Empty;
        }

        public string Category { get; set; }
        /// <summary>
        /// The type is nullable, but a new instance holds Guid.Empty, so HasValue is true until ID
        /// is set to null.
        /// </summary>
        public Guid? ID { get; set; }
        public Daldevel.Drawing.Image Image { get; set; }
        public string ImageName { get; set; }
        public bool IsDefault { get; set; }
        public string MD5 { get; set; }
        public byte[] OriginalByteArray { get; set; }
        public string Text { get; set; }
    }
}
