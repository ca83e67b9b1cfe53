/*
 * An image view that lets the user pick an image from named categories of candidates. Initialize
 * fills ImageList, which maps a category label to a delegate that builds that category's RDMImage
 * array only when it is invoked. Callers can add more categories or replace the default one.
 * AwakeFromNib lays a hidden, borderless button over the whole view and adds a hover tracking
 * area, so the button shows only while the pointer is over an editable view. Clicking the button
 * builds a fresh RDMImageListPopover inside a new NSPopover. ImageData and ImageName raise
 * key-value observing notifications, so bindings see their changes.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMImagePicker")]
    public class RDMImagePicker : NSImageView
    {
        /// <summary>
        /// These localized strings are also the ImageList keys, so a category's display label is
        /// its lookup key.
        /// </summary>
        public static readonly string CUSTOM_IMAGES_LABEL = UIResources.gbCustom;
        public static readonly string DEFAULT_IMAGES_LABEL = UIResources.butDefault;
        public static readonly string IMAGES_LABEL = UIResources.lblImage;

        NSButton _btnRemoveImage;
        /// <summary>
        /// Filled on the first call to GetDefaultCustomLargeImages and returned unchanged on every
        /// later call.
        /// </summary>
        RDMImage[] _defaultLargeFontAwesomeImages;
        NSData _imageData;
        string _imageName;
        RDMImageListPopover _imageListPopover;

        Dictionary<string, RDMImageListDelegate> _imageList;

        private RDMImagePickerMode _mode;
        NSPopover _popover;

        public RDMImagePicker()
        {
            Initialize();
        }

        public RDMImagePicker(CGRect frame) : base(frame)
        {
            Initialize();
        }

        public RDMImagePicker(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public RDMImagePicker(NSObjectFlag t) : base(t)
        {
            Initialize();
        }

        public RDMImagePicker(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        public Dictionary<string, RDMImageListDelegate> ImageList
        {
            get { return _imageList; }
            private set { _imageList = value; }
        }

        [Export("imageData")]
        public NSData ImageData
        {
            get { return _imageData; }

            set
            {
                // The Will/Did pair around the assignment sends a KVO change for the exported key,
                // so observers bound to "imageData" refresh; the key string must match the Export
                // name.
                WillChangeValue("imageData");
                _imageData = value;
                DidChangeValue("imageData");
            }
        }

        [Export("imageName")]
        public string ImageName
        {
            get { return _imageName; }

            set
            {
                WillChangeValue("imageName");
                _imageName = value;
                DidChangeValue("imageName");
            }
        }

        public RDMImagePickerMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public NSPopover Popover
        {
            get
            {
                return _popover;
            }

            private set
            {
                _popover = value;
            }
        }

        /// <summary>
        /// Recolors the connection's default SVG once per CustomImageManager definition and yields
        /// one image each; nothing is yielded when no default SVG name exists. Themed definitions
        /// get light and dark variants from Color and DarkColor, the rest use Color alone. Nothing
        /// is computed until the caller enumerates.
        /// </summary>
        public static IEnumerable<RDMImage> GetDefaultColoredLargeImages(Connection connection)
        {
            string imageName = ImageManager.GetDefaultSvgName(connection);

            if (string.IsNullOrEmpty(imageName))
            {
                yield break;
            }

            var colors = CustomImageManager.Definitions;

            foreach (var definition in colors)
            {
                if (definition is CustomImageManager.ThemedCustomImageColorDefinition customImageColorDefinition)
                {
                    // The SVG comes from the default name, but the themed image is registered
                    // under connection.ImageName.
                    var themedImage = CustomImageManager.GetThemedSvgImage(connection.ImageName, ImageResources.GetSvgRaw(imageName, customImageColorDefinition.Color),
                        ImageResources.GetSvgRaw(imageName, customImageColorDefinition.DarkColor), 32);

                    yield return new RDMImage(themedImage, null, customImageColorDefinition.Name);
                }
                else
                {
                    yield return new RDMImage(ImageResources.GetSvgLargeImage(imageName, definition.Color), null, definition.Name);
                }
            }
        }

        public void AddDefaultImageList(RDMImageListDelegate method)
        {
            // Removing any existing entry first makes this call a replace, because Dictionary.Add
            // throws on a duplicate key.
            if (ImageList.ContainsKey(DEFAULT_IMAGES_LABEL))
            {
                bool result = ImageList.Remove(DEFAULT_IMAGES_LABEL);
            }

            ImageList.Add(DEFAULT_IMAGES_LABEL, method);
        }

        public void AddImageList(string categoryName, RDMImageListDelegate method)
        {
            // Unlike AddDefaultImageList, this throws ArgumentException if categoryName is already
            // present, including the labels added by Initialize.
            ImageList.Add(categoryName, method);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Sized to the view's frame at this point and kept matched by the autoresizing mask;
            // it stays hidden until MouseEntered reveals it.
            _btnRemoveImage = new NSButton
            {
                AutoresizingMask = (NSViewResizingMask)(NSViewResizingMask.WidthSizable
                    | NSViewResizingMask.HeightSizable),
                Title = string.Empty,
                Image = NSImage.ImageNamed(AppkitConstants.NSImageNameActionTemplate),
                ImagePosition = NSCellImagePosition.ImageBelow,
                Hidden = true,
                Frame = new CGRect(0, 0, Frame.Width, Frame.Height),
                Bordered = false
            };

            _btnRemoveImage.SetButtonType(NSButtonType.MomentaryChange);
            _btnRemoveImage.Activated += _btnRemoveImage_Activated;
            AddSubview(_btnRemoveImage);

            // The rectangle is fixed to the current size, and events arrive only while the window
            // is key; the owner is this view, so MouseEntered and MouseExited fire here.
            AddTrackingArea(new NSTrackingArea(new CGRect(0, 0, Frame.Width, Frame.Height),
                NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInKeyWindow,
                this, null));
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            // A non-editable picker never shows the button.
            _btnRemoveImage.Hidden = !Editable;

            base.MouseEntered(theEvent);
        }

        public override void MouseExited(NSEvent theEvent)
        {
            _btnRemoveImage.Hidden = true;

            base.MouseExited(theEvent);
        }

        /// <summary>
        /// This work runs whatever the disposing flag is. ImageList is never null here because
        /// every constructor calls Initialize.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_btnRemoveImage != null)
            {
                _btnRemoveImage.Activated -= _btnRemoveImage_Activated;
            }

            ImageList.Clear();

            if (Popover != null)
            {
                Popover.Dispose();
                Popover = null;
            }

            if (_imageListPopover != null)
            {
                _imageListPopover.Dispose();
                _imageListPopover = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the "custom" category from connections, or from repositories in Repository mode.
        /// Images are deduplicated by the MD5 of their raw bytes, so three connections with
        /// identical bytes yield one entry and the first occurrence wins. SVG bytes are kept as the
        /// second argument; raster sources pass null there.
        /// </summary>
        private RDMImage[] GetConnectionImages()
        {
            var images = new Dictionary<string, RDMImage>();

            if (_mode != RDMImagePickerMode.Repository)
            {
                foreach (Connection dataSourceConnection in Kernel.ConnectionService.Connections)
                {
                    if (dataSourceConnection == null)
                    {
                        continue;
                    }

                    if (dataSourceConnection.HasImage)
                    {
                        string key = Kernel.UnsafeEncryptionService.CalculateMD5(dataSourceConnection.Image);

                        if (!images.ContainsKey(key))
                        {
                            byte[] svgBytes = null;
                            if (ImageManager.IsSvgBytes(dataSourceConnection.Image))
                            {
                                svgBytes = dataSourceConnection.Image;
                            }
                            images.Add(key, new RDMImage(ImageManager.GetImageFromImageBytes(dataSourceConnection.Image, 32), svgBytes));
                        }
                    }
                }
            }
            else
            {
                var repositories = RepositoryManager.GetAllRepositories(clone: true);
                foreach (Business.Entities.RepositoryEntity repo in repositories)
                {
                    if (repo == null)
                    {
                        continue;
                    }

                    if (!repo.ImageBytes.IsNullOrEmpty())
                    {
                        string key = Kernel.UnsafeEncryptionService.CalculateMD5(repo.ImageBytes);

                        if (!images.ContainsKey(key))
                        {
                            byte[] svgBytes = null;
                            if (ImageManager.IsSvgBytes(repo.ImageBytes))
                            {
                                svgBytes = repo.ImageBytes;
                            }
                            images.Add(key, new RDMImage(ImageManager.GetImageFromImageBytes(repo.ImageBytes, 32), svgBytes));
                        }
                    }
                }
            }

            return images.Values.ToArray();
        }

        /// <summary>
        /// Entries without an SVG path copy the raster LargeImage and set the name on the copy,
        /// leaving the manager's image untouched. Entries with an SVG path are loaded by name.
        /// </summary>
        private RDMImage[] GetDefaultCustomLargeImages()
        {
            var customLargeImages = CustomImageManager.GetCustomLargesImages();

            if (_defaultLargeFontAwesomeImages == null)
            {
                var images = new List<Core.Graphics.IImage>();
                customLargeImages.ForEach(i =>
                {
                    if (string.IsNullOrEmpty(i.SvgImagePath))
                    {
                        var copiedImage = i.LargeImage.Copy();
                        copiedImage.ImageName = i.ImageName;
                        images.Add(copiedImage);
                    }
                    else
                    {
                        images.Add(CustomImageManager.LoadCustomLargeImage(i.ImageName));
                    }
                });

                _defaultLargeFontAwesomeImages = images.Select(c => new RDMImage(c, null)).ToArray();
            }

            return _defaultLargeFontAwesomeImages;
        }

        /// <summary>
        /// Every constructor runs this. The default category is always present, and the custom
        /// category only when the current data source engine allows custom images. The delegates
        /// run later, so a Mode set after construction still affects GetConnectionImages.
        /// </summary>
        private void Initialize()
        {
            ImageList = new Dictionary<string, RDMImageListDelegate>();
            ImageList.Add(IMAGES_LABEL, new RDMImageListDelegate(GetDefaultCustomLargeImages));

            if (ImageManager.AllowCustomImage(EngineCurrencyManager.DataSourceEngine))
            {
                ImageList.Add(CUSTOM_IMAGES_LABEL, new RDMImageListDelegate(GetConnectionImages));
            }
        }

        private void _btnRemoveImage_Activated(object sender, EventArgs e)
        {
            // The sender's frame anchors the popover, so anything that is not an NSControl is
            // ignored.
            if (!(sender is NSControl objImage))
            {
                return;
            }

            // The previous popover objects are disposed before replacement, so repeated clicks
            // keep only one live pair.
            if (_imageListPopover != null)
            {
                _imageListPopover.Dispose();
            }

            _imageListPopover = new RDMImageListPopover(this, _mode);

            if (Popover != null)
            {
                Popover.Dispose();
            }

            Popover = new NSPopover()
            {
                Animates = true,
                Behavior = NSPopoverBehavior.Semitransient,
                ContentViewController = _imageListPopover
            };
            Popover.Show(objImage.Frame, objImage, NSRectEdge.MaxYEdge);
        }
    }
}
