/*
 * Edits the image of a connection model in a dialog loaded from a nib. The user picks a file,
 * which is decoded to a 32-size image, converted to an NSImage and assigned to the model. When the
 * nib awakens, the controller also gathers the distinct groups of the custom images into an
 * exported array that raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using AppKit;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the nib can create it. The handle and coder constructors are
    /// the ones the runtime calls while loading.
    /// </summary>
    [Register("EditEntryImageView")]
    public class EditEntryImageView : BaseView
    {
        public EditEntryImageView(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public EditEntryImageView(NSCoder coder) : base(coder) { }
    }

    [Register("EditEntryImageViewController")]
    public class EditEntryImageViewController : BaseViewController
    {
        private ConnectionModel connectionModel;
        private string[] groups;

        public EditEntryImageViewController(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public EditEntryImageViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads its view from the nib named by the second argument in the main bundle.
        /// </summary>
        public EditEntryImageViewController(ConnectionEngine engine, ConnectionModel connectionModel) : base(engine, "EditEntryImageView", NSBundle.MainBundle)
        {
            this.ConnectionModel = connectionModel;
        }

        [Export("connectionModel")]
        public ConnectionModel ConnectionModel
        {
            get { return connectionModel; }
            set
            {
                this.WillChangeValue("connectionModel");
                connectionModel = value;
                this.DidChangeValue("connectionModel");
            }
        }

        /// <summary>
        /// Hides the base View behind a typed cast, which throws InvalidCastException if the nib's
        /// root view is not an EditEntryImageView.
        /// </summary>
        public new EditEntryImageView View
        {
            get { return (EditEntryImageView)base.View; }
        }

        [Export("groups")]
        string[] Groups
        {
            get { return groups; }
            set
            {
                this.WillChangeValue("groups");
                groups = value;
                this.DidChangeValue("groups");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeader.Title = UIResources.gbEditEntryImage;

            this.LoadFolders();
        }

        /// <summary>
        /// Keeps the first occurrence of each non-empty group in image order, so groups "A", "",
        /// "B", "A" give ["A", "B"]. Contains compares case-sensitively, so "a" and "A" both
        /// appear. Assigning through Groups raises the change notifications.
        /// </summary>
        private void LoadFolders()
        {
            var groups = new List<string>();

            foreach (var connection in CustomImageManager.Images)
            {
                if (string.IsNullOrEmpty(connection.Group))
                {
                    continue;
                }

                if (groups.Contains(connection.Group))
                {
                    continue;
                }

                groups.Add(connection.Group);
            }

            Groups = groups.ToArray();
        }

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        NSImageView ivImage { get; set; }

        [Action("ChangeImage:")]
        void ChangeImage(NSObject sender)
        {
            // Only the first chosen file is used. The callback returns early when the list is null
            // or empty or when the first name is empty, so cancelling leaves the model's image
            // unchanged.
            Kernel.UIService.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, (filenames) =>
            {
                if (filenames == null || filenames.Length < 1)
                {
                    return;
                }

                if (string.IsNullOrEmpty(filenames[0]))
                {
                    return;
                }

                Daldevel.Drawing.Image image;


                // The extension test ignores case under the invariant culture, so "LOGO.SVG" is
                // read as text and rasterized. Every other file is read as raw bytes. Both paths
                // request size 32.
                if (filenames[0].EndsWith(".svg", ignoreCase: true, culture: CultureInfo.InvariantCulture))
                {
                    string svgContent = File.ReadAllText(filenames[0]);
                    image = ImageManager.ConvertSvgToImage(svgContent, 32);
                }
                else
                {
                    byte[] imageData = File.ReadAllBytes(filenames[0]);
                    image = ImageManager.GetImageFromImageBytes(imageData, 32);
                }

                ConnectionModel.Image = image.ToNSImage();
            }, false, true);
        }

        /// <summary>
        /// Disposes each outlet that is set and then clears it, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (ivImage != null)
            {
                ivImage.Dispose();
                ivImage = null;
            }
        }
    }
}
