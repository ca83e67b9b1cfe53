/*
 * A view controller for a folder item that loads its view from a nib. It exposes the label, image
 * and highlight box outlets through properties and keeps a selection flag.
 */
using AppKit;
using Client;
using Client.Controls;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FolderViewController")]
    public partial class FolderViewController : NSViewController
    {
        /// <summary>
        /// Backing store for Selected; it starts as false.
        /// </summary>
        bool _selected;

        public FolderViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public FolderViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Loads the view from the nib named FolderViewController in the main bundle. Loading that
        /// nib connects the outlets that the properties below return.
        /// </summary>
        public FolderViewController() : base("FolderViewController", NSBundle.MainBundle)
        {
                     
        }

        /// <summary>
        /// Each getter returns its designer outlet directly, so all of them are null before the nib
        /// has loaded.
        /// </summary>
        public NSTextField Text
        {
            get
            {
                return labelFolder;
            }
            set
            {

            }
        }

        public NSImageView Image
        {
            get
            {
                return imageFolder;
            }
            set
            {

            }
        }

        public SelectionHighlightBox Box
        {
            get
            {
                return highBox;
            }
            set
            {

            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
    }
}
