using System;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The content of the image picker's popover: a list of the picker's image categories (its ImageList) and the
    /// images of the chosen one. A click on an image writes it to the picker (through its bindings when it has
    /// them, as ImageSelectionController does) and closes the popover. The picker's own image lists already
    /// follow its mode.
    /// </summary>
    public class RDMImageListPopover : NSViewController
    {
        const int ImageSize = 40;
        const int Columns = 7;

        readonly RDMImagePicker _imagePicker;
        NSPopUpButton _categories;
        NSScrollView _images;

        public RDMImageListPopover(RDMImagePicker imagePicker, RDMImagePickerMode mode)
        {
            _imagePicker = imagePicker;
        }

        public override void LoadView()
        {
            var width = ImageSize * Columns;
            View = new NSView(new CGRect(0, 0, width, 260));

            _categories = new NSPopUpButton(new CGRect(0, 234, width, 26), false);
            _categories.AddItems(_imagePicker.ImageList.Keys.ToArray());
            _categories.Activated += (sender, e) => ShowCategory(_categories.TitleOfSelectedItem);
            View.AddSubview(_categories);

            _images = new NSScrollView(new CGRect(0, 0, width, 230)) { HasVerticalScroller = true };
            View.AddSubview(_images);

            ShowCategory(_categories.TitleOfSelectedItem ?? _imagePicker.ImageList.Keys.FirstOrDefault());
        }

        void ShowCategory(string category)
        {
            RDMImage[] images = null;
            if (category != null && _imagePicker.ImageList.TryGetValue(category, out var method))
            {
                images = method?.Invoke();
            }

            images = images ?? new RDMImage[0];
            var rows = (images.Length + Columns - 1) / Columns;
            var grid = new NSView(new CGRect(0, 0, ImageSize * Columns, Math.Max(rows * ImageSize, 230)));

            for (var i = 0; i < images.Length; i++)
            {
                var image = images[i];
                var button = new NSButton
                {
                    Frame = new CGRect((i % Columns) * ImageSize, grid.Frame.Height - (i / Columns + 1) * ImageSize, ImageSize, ImageSize),
                    Title = string.Empty,
                    Image = image.Image?.ToNSImage(),
                    ImagePosition = NSCellImagePosition.ImageOnly,
                    Bordered = false,
                    ToolTip = image.ColorName ?? image.Image?.ImageName ?? string.Empty
                };
                button.Activated += (sender, e) => SelectImage(category, image);
                grid.AddSubview(button);
            }

            _images.DocumentView = grid;
        }

        void SelectImage(string category, RDMImage image)
        {
            try
            {
                if (category == RDMImagePicker.IMAGES_LABEL)
                {
                    // The library images are kept by name, without their size marker.
                    SetImageName((image.Image?.ImageName ?? string.Empty).Replace("32x32", string.Empty));
                }
                else if (category == RDMImagePicker.DEFAULT_IMAGES_LABEL)
                {
                    // The default image: no image of its own; a colour variant is kept as its bracketed name.
                    SetImage();
                    if (!string.IsNullOrEmpty(image.ColorName))
                    {
                        SetImageName("[" + image.ColorName + "]");
                    }
                }
                else if (image.SvgBytes == null || image.SvgBytes.Length == 0)
                {
                    SetImage(image.Image?.ToNSImage());
                }
                else
                {
                    SetSvgImageBytes(image.SvgBytes);
                }
            }
            finally
            {
                _imagePicker.Popover?.Close();
            }
        }

        /// <summary>
        /// Writes through the bound object's key path when the binding exists, else sets the picker's own key.
        /// </summary>
        void SetValue(string binding, string key, NSObject value)
        {
            var bindingInfo = _imagePicker.GetBindingInfo(new NSString(binding));
            if (bindingInfo != null)
            {
                bindingInfo[AppkitConstants.NSObservedObjectKey].SetValueForKeyPath(value, (NSString)bindingInfo[AppkitConstants.NSObservedKeyPathKey]);
            }
            else
            {
                _imagePicker.SetValueForKey(value, new NSString(key));
            }
        }

        void SetImageName(string imageName) => SetValue("imageName", "imageName", new NSString(imageName ?? string.Empty));

        void SetImage(NSImage image = null)
        {
            SetImageName(string.Empty);
            SetValue(AppkitConstants.NSValueBinding.ToString(), "image", image ?? new NSImage());
        }

        void SetSvgImageBytes(byte[] svgBytes)
        {
            SetImageName(string.Empty);
            SetValue("imageData", "imageData", NSData.FromArray(svgBytes));
        }
    }
}
