/*
 * Batch-edit page for general fields: the group, the image, and the clipboard, display, group and
 * image override flags. The browse action opens a group-picking sheet over the private or the
 * shared connection list and writes the picked groups into ConnectionOverride.Group. AwakeFromNib
 * binds the image picker to the override model and supplies default images through
 * GetDefaultImageList, which builds them from the connection's type and subtype. Each override
 * flag is key-value observable and has a private setter.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditGeneralGeneralViewController")]
    public class BatchEditGeneralGeneralViewController : BaseBatchEditGeneralViewController
    {
        /// <summary>
        /// Backing fields for the exported override flags; each one changes only through its
        /// private setter, which raises the key-value notifications.
        /// </summary>
        private bool insOverrideClipboard;
        private bool insOverrideDisplay;
        private bool insOverrideGroup;
        private bool insOverrideImage;

        public BatchEditGeneralGeneralViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchEditGeneralGeneralViewController(NSCoder coder) : base(coder)
        {
        }

        public BatchEditGeneralGeneralViewController() : base("BatchEditGeneralGeneralViewController", NSBundle.MainBundle)
        {
            
        }

        /// <summary>
        /// The nib connects to the selector string "butBrowseClick:", so renaming the method is
        /// harmless, but the selector must keep matching the nib.
        /// </summary>
        [Action("butBrowseClick:")]
        private void butBrowserClick(NSObject sender)
        {
            SelectGroupController dialog = new SelectGroupController();
            dialog.ShowSessionGroup = true;
            // Multiple selection lets one batch edit place the entries in several groups at once.
            dialog.AllowsMultipleSelection = true;

            // The dialog lists groups from the private connection set when that service is
            // current, otherwise from the shared connection service.
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                dialog.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                dialog.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            // On cancel or an empty selection the method returns before touching Group, so the
            // existing value is kept.
            if ((DialogHelper.RunSheetForController(dialog) == System.Windows.Forms.DialogResult.Cancel) || dialog.SelectedNodes.IsNullOrEmpty())
                return;

            var group = string.Empty;

            // Selected node tags are joined with the group separator, so picking "A" and "B" puts
            // the entries in both groups ("A;B").
            // Nodes without a parent are skipped, so a root alone yields an empty group.
            foreach (var node in dialog.SelectedNodes)
            {
                if (node.ParentNode != null)
                {
                    if (!String.IsNullOrEmpty(group))
                        group += Separators.Group;
                    group += node.Tag.ToString();
                }
            }
			
			ConnectionOverride.Group = group;
        }

        
        [Outlet]
        private Daldevel.RemoteDesktopManager.RDMImagePicker ipImage
        {
            get;
            set;
        }

        /// <summary>
        /// Disposes and clears the image picker outlet so the native view is released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ipImage != null)
            {
                ipImage.Dispose();
                ipImage = null;
            }
        }
        
        
        [Export("overrideClipboard")]
        public bool OverrideClipboard
        {
            get
            {
                return insOverrideClipboard;
            }
            private set
            {
                WillChangeValue("overrideClipboard");
                insOverrideClipboard = value;
                DidChangeValue("overrideClipboard");
            }
        }

        [Export("overrideDisplay")]
        public bool OverrideDisplay
        {
            get
            {
                return insOverrideDisplay;
            }
            private set
            {
                WillChangeValue("overrideDisplay");
                insOverrideDisplay = value;
                DidChangeValue("overrideDisplay");
            }
        }

        [Export("overrideGroup")]
        public bool OverrideGroup
        {
            get
            {
                return insOverrideGroup;
            }
            private set
            {
                WillChangeValue("overrideGroup");
                insOverrideGroup = value;
                DidChangeValue("overrideGroup");
            }
        }

        [Export("overrideImage")]
        public bool OverrideImage
        {
            get
            {
                return insOverrideImage;
            }
            private set
            {
                WillChangeValue("overrideImage");
                insOverrideImage = value;
                DidChangeValue("overrideImage");
            }
        }

        public new BatchEditGeneralGeneralView View
        {
            get
            {
                return (BatchEditGeneralGeneralView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // When the picker outlet is not connected, the image setup is skipped entirely.
            if (ipImage != null)
            {
                // These bindings target the model object held right now rather than the
                // "connectionOverride" key, so a later replacement of ConnectionOverride is not
                // followed by the picker.
                ipImage.Bind("source", this.ConnectionOverride, "Image", null);
                ipImage.Bind("imageName", this.ConnectionOverride, "imageName", null);

                // The picker receives the method itself, so it can ask for the default list when
                // it needs it.
                ipImage.AddDefaultImageList(GetDefaultImageList);

                // With no image on the model, the picker shows the first default, which is the
                // type's large image when one exists.
                if (ConnectionOverride.Image == null)
                {
                    var images = GetDefaultImageList();

                    if (images.Length > 0)
                    {
                        ipImage.Image = images[0].Image.ToNSImage();
                    }
                }
            }

        }

        /// <summary>
        /// Builds the defaults in order: the large image for the connection's type and subtype
        /// first, then its colored variants. When no default large image exists, an empty array is
        /// returned and no colored variants are added.
        /// </summary>
        private RDMImage[] GetDefaultImageList()
        {
            var image = Kernel.ImageService.GetDefaultLargeImage(ConnectionOverride.Connection.ConnectionType,
                                                                 ConnectionOverride.Connection.ConnectionSubType);
            if (image != null)
            {
                var list = new System.Collections.Generic.List<RDMImage>();

                list.Add(new RDMImage(image));

                var coloredImages = RDMImagePicker.GetDefaultColoredLargeImages(ConnectionOverride.Connection).ToArray();

                if (coloredImages != null)
                {
                    list.AddRange(coloredImages);
                }

                return list.ToArray();
            }

            return new RDMImage[0];
        }
    }
}
