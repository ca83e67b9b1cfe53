/*
 * A collection view that raises a double-click event and selects the item under the pointer before
 * showing its context menu. When AutoBindItem is on, it binds each new item's image index and
 * selection state to the item's represented object. Image lookups go through one lazily created
 * transformer that holds the current image list, and setting Images pushes the new list into that
 * transformer.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using CoreImage;
using Core.Graphics;

namespace Client
{
    [Register("SimpleCollectionView")]
    public class SimpleCollectionView : NSCollectionView
    {
        #region Events

        /// <summary>
        /// Raised from MouseDown after the base handling whenever the click count exceeds one, so a
        /// triple click raises it too.
        /// </summary>
        public event EventHandler OnDoubleClick;

        #endregion

        #region Properties

        /// <summary>
        /// Change this property when the ItemPrototype property of the NSCollectionView is set.
        /// Use this when the source(ArrayController) of the NSCollectionView binds its ImageIndex
        /// properties to the ArrayController in the Xcode Interface Builder.
        /// </summary>
        public bool AutoBindItem { get; set; } = true;

        public ImageList Images
        {
            // A null backing field yields a fresh empty list on each read, and that list is not
            // stored.
            get { return images ?? new ImageList(); }
            set
            {
                images = value;
                // Reads back through the getter, so assigning null hands the transformer an empty
                // list rather than null; the first set also creates the transformer.
                ImageTransformer.ImageList = Images;
            }
        }
     
        private ImageList images;
        private ImageListIndexToImageTransformer transformer;
        /// <summary>
        /// Created on first use with the image list current at that moment; later changes reach it
        /// only through the Images setter.
        /// </summary>
        private ImageListIndexToImageTransformer ImageTransformer => transformer ?? (transformer = new ImageListIndexToImageTransformer(Images));

        #endregion

        #region Constructors

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public SimpleCollectionView(IntPtr handle) : base(handle) { Constructor(); }

        [Export("initWithFrame:")]
        public SimpleCollectionView(CGRect frameRect) : base(frameRect) { Constructor(); }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public SimpleCollectionView(NSObjectFlag t) : base(t) { Constructor(); }

        [Export("init")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public SimpleCollectionView() { Constructor(); }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        [Export("initWithCoder:")]
        public SimpleCollectionView(NSCoder coder) : base(coder) { Constructor(); }

        #endregion

        #region Methods

        public override NSMenu MenuForEvent(NSEvent theEvent)
        {
            // A null view converts from window coordinates into this view's space, so the point
            // can be compared with item frames.
            var mouseLocation = this.ConvertPointFromView(theEvent.LocationInWindow, null);
            for (var i = 0; i < Content.Length; i++)
            {
                var itemFrame = this.FrameForItemAtIndex(i);
                // Every item whose frame contains the point is selected, and items elsewhere keep
                // their existing selection state.
                if (this.IsMouseInRect(mouseLocation, itemFrame) == true)
                {
                    this.ItemAtIndex(i).Selected = true;
                }
            }

            // The view's own menu is returned whether or not any item was hit.
            return Menu;
        }

		public override void MouseDown(NSEvent theEvent)
		{
			base.MouseDown(theEvent);
			if (theEvent.ClickCount > 1)
			{
				OnDoubleClick?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Extends the default functionality with bindings for the image index and the selection state.
		/// </summary>
		public override NSCollectionViewItem NewItemForRepresentedObject(NSObject obj)
        {
            var item = base.NewItemForRepresentedObject(obj);
            if (this.AutoBindItem == true)
            {
                // Binds the item's image-index key to the whole represented object ("self"), and
                // the shared transformer turns it into an image from the current list.
                item.Bind(Constants.ImageIndexKey.ToNSString(),item.RepresentedObject, "self", NSDictionary.FromObjectAndKey(ImageTransformer, AppkitConstants.NSValueTransformerBindingOption));
                // Keeps the item's selected state in step with the represented object's selected
                // key, with no binding options.
                item.Bind(Constants.SelectedKey.ToNSString(),item.RepresentedObject,Constants.SelectedKey, ObjectHelper.NSDictionaryEmpty);
            }

            return item;
        }

        #endregion

        private void Constructor()
        {
            // Repeats the property initializer on every constructor path.
            this.AutoBindItem = true;
        }
    }
}
