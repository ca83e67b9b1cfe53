/*
 * Drives a popover image picker: an outline of categories on the left and a collection of images
 * on the right, whose choice is written back into the owning RDMImagePicker. The category names
 * and their loader delegates come from the picker's ImageList, stored in parallel arrays whose
 * index equals the outline row. Changing the category runs a background worker that relays UI work
 * through Kernel.UIService.Invoke and fills acImageList. After image management, a second worker
 * rebuilds acColoredImageList from the selected image. Done, double-click or loading a file from
 * disk writes the result through the picker's bindings (or plain key-value coding) and closes the
 * popover.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.ImageResources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registered under this name so the nib named "ImageSelection", passed in the engine
	/// constructor, can instantiate it.
	/// </summary>
	[Register ("ImageSelectionController")]
	class ImageSelectionController : BaseViewController
	{
		#region Private Fields

		/// <summary>
		/// Root list of the category outline, one TreeNode per picker ImageList entry, in the same
		/// order as categoriesNames.
		/// </summary>
		readonly SimpleTreeModel categories;

		/// <summary>
		/// Indexed by outline row, so row N maps to categoriesNames[N] and ImageListDelegates[N].
		/// </summary>
		readonly string[] categoriesNames;
		/// <summary>
		/// Both workers support cancellation and are wired up in AwakeFromNib and unwired in
		/// Release.
		/// </summary>
		readonly BackgroundWorker updateCurrentColoredImageListWorker = new BackgroundWorker();
		readonly BackgroundWorker updateCurrentImageListWorker = new BackgroundWorker();

		private bool loadingColoredImages;
		private bool loadingImages;
		private bool showInfoBox;

		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acColoredImageList { get; set; }

		[Outlet]
		NSArrayController acImageList { get; set; }

		[Outlet]
		SimpleCollectionView cvColoredImageList { get; set; }

		[Outlet]
		SimpleCollectionView cvImageList { get; set; }

		[Outlet]
		NSBox gbLoadingColoredOverlay { get; set; }

		[Outlet]
		NSBox gbLoadingOverlay { get; set; }

		[Outlet]
		NSOutlineView ovCategories { get; set; }

		[Outlet]
		NSScrollView scColoredImageList { get; set; }

		[Outlet]
		NSScrollView scImageList { get; set; }

		#endregion

		#region Constructors

		public ImageSelectionController(NativeHandle handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ImageSelectionController(NSCoder coder)
			: base(coder)
		{
		}

		/// <summary>
		/// Walks ImageList once, so the tree nodes, names and loader delegates all share one index
		/// order; for example, the third key becomes row 2, categoriesNames[2] and
		/// ImageListDelegates[2].
		/// </summary>
		public ImageSelectionController(ConnectionEngine engine, RDMImagePicker imagePicker, RDMImagePickerMode mode)
			: base(engine, "ImageSelection", NSBundle.MainBundle)
		{
			ImagePicker = imagePicker;
			Mode = mode;
			categories = new SimpleTreeModel();
			ImageListDelegates = new RDMImageListDelegate[ImagePicker.ImageList.Count];
			categoriesNames = new string[ImagePicker.ImageList.Count];

			int index = 0;
			foreach (var pair in ImagePicker.ImageList) {
				categories.InsertObject(new TreeNode(pair.Key));
				ImageListDelegates[index] = pair.Value;
				categoriesNames[index] = pair.Key;
				index++;
			}
		}

		#endregion

		#region Properties

		public bool IsConnection
		{
			get;
			set;
		} = true;

		/// <summary>
		/// True only when the engine allows custom images and the selected row is 2 while the data
		/// source supports the global vault, or row 1 while it does not.
		/// </summary>
		[Export("allowCustomImage")]
		public bool AllowCustomImage
		{
			get {
				return ImageManager.AllowCustomImage(Engine)
					&& ((ovCategories.SelectedRow == 2 && ConnectionManager.DataSource.IsGlobalVaultSupported)
						|| (ovCategories.SelectedRow == 1 && !ConnectionManager.DataSource.IsGlobalVaultSupported));
			}
		}

		[Export("categories")]
		public SimpleTreeModel Categories
		{
			get { return categories; }
		}

		/// <summary>
		/// Requires a connection picker, row 1 selected, image management available for the engine,
		/// and global vault support.
		/// </summary>
		[Export("isImageManagementAvailable")]
		public bool IsImageManagementAvailable
		{
			get {
				return !IsRepository
					&& ovCategories.SelectedRow == 1
					&& CustomImageManager.IsImageManagementAvailable(Engine)
					&& ConnectionManager.DataSource.IsGlobalVaultSupported;
			}
		}

		[Export("isRepository")]
		public bool IsRepository
		{
			get { return !IsConnection; }
		}

		public RDMImagePickerMode Mode
		{
			get;
			set;
		}

		/// <summary>
		/// Raises key-value notifications so views bound to "showInfoBox" refresh.
		/// </summary>
		[Export("showInfoBox")]
		public bool ShowInfoBox
		{
			get { return showInfoBox; }
			set {
				WillChangeValue("showInfoBox");
				showInfoBox = value;
				DidChangeValue("showInfoBox");
			}
		}

		public new ImageSelection View
		{
			get { return (ImageSelection)base.View; }
		}

		RDMImageListDelegate[] ImageListDelegates
		{
			get;
			set;
		}

		RDMImagePicker ImagePicker
		{
			get;
			set;
		}

		/// <summary>
		/// Derived from both loading flags; each flag's setter also announces "loading" so bindings
		/// on it update.
		/// </summary>
		[Export("loading")]
		bool Loading
		{
			get { return LoadingImages || LoadingColoredImages; }
		}

		[Export("loadingColoredImages")]
		bool LoadingColoredImages
		{
			get { return loadingColoredImages; }
			// The "loading" notifications wrap the specific key, so observers see the derived
			// value change around the underlying one.
			set {
				WillChangeValue("loading");
				WillChangeValue("loadingColoredImages");
				loadingColoredImages = value;
				DidChangeValue("loadingColoredImages");
				DidChangeValue("loading");
			}
		}

		[Export("loadingImages")]
		bool LoadingImages
		{
			get { return loadingImages; }
			set {
				WillChangeValue("loading");
				WillChangeValue("loadingImages");
				loadingImages = value;
				DidChangeValue("loadingImages");
				DidChangeValue("loading");
			}
		}

		/// <summary>
		/// Returns null when no row is selected (-1) or the row has no matching name.
		/// </summary>
		string SelectedCategory
		{
			get {
				if (ovCategories.SelectedRow < 0 || ovCategories.SelectedRow >= categoriesNames.Length)
					return null;

				return categoriesNames[ovCategories.SelectedRow];
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Runs once the nib outlets exist; the order matters because the delegate must be set
		/// before row 0 is selected.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			cvImageList.OnDoubleClick += CollectionViewDoubleClick;
			// Turns off the collection views' automatic item binding; items are supplied through
			// the array controllers instead.
			cvImageList.AutoBindItem = false;
			cvColoredImageList.OnDoubleClick += CollectionViewDoubleClick;
			cvColoredImageList.AutoBindItem = false;

			updateCurrentImageListWorker.WorkerSupportsCancellation = true;
			updateCurrentImageListWorker.DoWork += UpdateCurrentImageList;
			updateCurrentImageListWorker.RunWorkerCompleted += UpdateCurrentImageListCompleted;

			updateCurrentColoredImageListWorker.WorkerSupportsCancellation = true;
			updateCurrentColoredImageListWorker.DoWork += UpdateCurrentColoredImageList;
			updateCurrentColoredImageListWorker.RunWorkerCompleted += UpdateCurrentColoredImageListCompleted;

			// The outline delegate starts the image-list worker on every selection change.
			ovCategories.Delegate = new CategoriesDelegate(this);
			acImageList.AddObserver(this, "selectionIndexes", NSKeyValueObservingOptions.New, IntPtr.Zero);
			// Selecting the first row raises SelectionDidChange through the delegate set above,
			// which starts the first image load.
			ovCategories.SelectRow(0, false);
		}

		/// <summary>
		/// Undoes the observer and every handler added in AwakeFromNib, but only when the base
		/// class agrees to release.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
				return false;

			acImageList.RemoveObserver(this, "selectionIndexes", IntPtr.Zero);
			cvImageList.OnDoubleClick -= CollectionViewDoubleClick;
			cvColoredImageList.OnDoubleClick -= CollectionViewDoubleClick;
			updateCurrentImageListWorker.DoWork -= UpdateCurrentImageList;
			updateCurrentImageListWorker.RunWorkerCompleted -= UpdateCurrentImageListCompleted;
			updateCurrentColoredImageListWorker.DoWork -= UpdateCurrentColoredImageList;
			updateCurrentColoredImageListWorker.RunWorkerCompleted -= UpdateCurrentColoredImageListCompleted;
			return true;
		}

		#endregion

		#region Actions

		[Action("btnCancelClick:")]
		void btnCancelClick(NSObject sender)
		{
			ImagePicker.Popover.Close();
		}

		[Action("btnDoneClick:")]
		void btnDoneClick(NSObject sender)
		{
			SaveAndClose();
		}

		[Action("btnLoadFromDisk:")]
		void btnLoadFromDisk(NSObject sender)
		{
			// Offers every NSImage file type plus "svg"; an empty or cancelled choice leaves the
			// picker unchanged.
			Kernel.UIService.ShowOpenPanel(NSImage.ImageFileTypes.Union(new[] { "svg" }).ToArray(), false, (string[] fileNames) => {
				if (fileNames == null || fileNames.Length < 1)
					return;

				// Files are loaded at 32 pixels, or 64 when the picker is in Repository mode.
				int size = 32;
				if (Mode == RDMImagePickerMode.Repository)
					size = 64;

				string fileName = fileNames[0];
				// SVG files bypass the image service and are stored as raw bytes, with a
				// case-insensitive extension check.
				if (fileName.EndsWith(".svg", true, CultureInfo.InvariantCulture)) {
					byte[] svgBytes = File.ReadAllBytes(fileName);
					SetSvgImageBytes(svgBytes);
					ImagePicker.Popover.Close();
				} else {
					// For bitmap files the popover closes only when the service returned an image.
					Daldevel.Drawing.Image image = Kernel.ImageService.GetImage(Engine, fileName, size);
					if (image != null) {
						SetImage(image);
						ImagePicker.Popover.Close();
					}
				}
			}, true, true);
		}

		[Action("ManageImages:")]
		void ManageImages(NSObject sender)
		{
			// The management sheet runs modally and its controller is released even when the sheet
			// throws.
			var controller = new EntryImageManagementViewController(Engine);
			try {
				DialogHelper.RunSheetForController(controller, true);
			} finally {
				controller.Release();
			}

			// Rebuilds the colored list to reflect management changes unless that worker is
			// already running.
			if (!updateCurrentColoredImageListWorker.IsBusy)
				updateCurrentColoredImageListWorker.RunWorkerAsync();
		}

		#endregion

		#region Private Methods

		static IEnumerable<TSource> DistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			var knownKeys = new HashSet<TKey>();
			return source.Where(element => knownKeys.Add(keySelector(element)));
		}

		void CollectionViewDoubleClick(object sender, EventArgs e)
		{
			SaveAndClose();
		}

		void ReleaseDesignerOutlets()
		{
			if (acColoredImageList != null) {
				acColoredImageList.Dispose();
				acColoredImageList = null;
			}

			if (acImageList != null) {
				acImageList.Dispose();
				acImageList = null;
			}

			if (cvColoredImageList != null) {
				cvColoredImageList.Dispose();
				cvColoredImageList = null;
			}

			if (cvImageList != null) {
				cvImageList.Dispose();
				cvImageList = null;
			}

			if (gbLoadingColoredOverlay != null) {
				gbLoadingColoredOverlay.Dispose();
				gbLoadingColoredOverlay = null;
			}

			if (gbLoadingOverlay != null) {
				gbLoadingOverlay.Dispose();
				gbLoadingOverlay = null;
			}

			if (ovCategories != null) {
				ovCategories.Dispose();
				ovCategories = null;
			}

			if (scColoredImageList != null) {
				scColoredImageList.Dispose();
				scColoredImageList = null;
			}

			if (scImageList != null) {
				scImageList.Dispose();
				scImageList = null;
			}
		}

		/// <summary>
		/// Reads the first selected item, choosing the colored list for the images category and the
		/// main list otherwise, then stores it in a way that depends on the category; the popover
		/// closes in every case, including when nothing is selected or a setter throws.
		/// </summary>
		void SaveAndClose()
		{
			try {
				string category = SelectedCategory;
				ImageSelectionItem item = null;

				// For example, in the images category, a selected name "Server32x32" is stored as
				// "Server".
				if (category == RDMImagePicker.IMAGES_LABEL) {
					if (acColoredImageList.SelectedObjects != null && acColoredImageList.SelectedObjects.Length != 0)
						item = acColoredImageList.SelectedObjects[0] as ImageSelectionItem;
				} else if (acImageList.SelectedObjects != null && acImageList.SelectedObjects.Length != 0) {
					item = acImageList.SelectedObjects[0] as ImageSelectionItem;
				}

				if (item == null)
					return;

				if (category == RDMImagePicker.IMAGES_LABEL) {
					SetImageName(item.SourceImage.ImageName.Replace("32x32", string.Empty));
				} else if (category == RDMImagePicker.GLOBAL_IMAGES_LABEL) {
					SetGlobalImageID(item.ID);
				} else if (category == RDMImagePicker.DEFAULT_IMAGES_LABEL) {
					// The default category clears the image and global ID, then records the item's
					// color, if any, as "[color]".
					SetImage();
					SetGlobalImageID(string.Empty);
					if (!string.IsNullOrEmpty(item.ColorName))
						SetImageName("[" + item.ColorName + "]");
				} else if (ArrayUtils.IsNullOrEmpty(item.SvgBytes)) {
					// Custom items carry either SVG bytes or a bitmap; the bytes take priority
					// when present.
					SetImage(item.Image);
				} else {
					SetSvgImageBytes(item.SvgBytes);
				}
			} finally {
				ImagePicker.Popover.Close();
			}
		}

		/// <summary>
		/// Writes the ID to whatever object and key path is bound to the picker's "customImageID";
		/// with no binding nothing is written.
		/// </summary>
		void SetGlobalImageID(string id)
		{
			var bindingInfo = ImagePicker.GetBindingInfo(new NSString("customImageID"));
			if (bindingInfo != null)
				bindingInfo[AppkitConstants.NSObservedObjectKey].SetValueForKeyPath(id.ToNSString(), (NSString)bindingInfo[AppkitConstants.NSObservedKeyPathKey]);
		}

		/// <summary>
		/// Clears the image name first so only the image stands; a null argument stores an empty
		/// NSImage.
		/// </summary>
		void SetImage(NSImage imageRepresentation = null)
		{
			SetImageName(string.Empty);

			var bindingInfo = ImagePicker.GetBindingInfo(AppkitConstants.NSValueBinding);
			if (bindingInfo != null)
				bindingInfo[AppkitConstants.NSObservedObjectKey].SetValueForKeyPath(imageRepresentation ?? new NSImage(), (NSString)bindingInfo[AppkitConstants.NSObservedKeyPathKey]);
			else
				ImagePicker.SetValueForKey(imageRepresentation ?? new NSImage(), (NSString)"image");
		}

		/// <summary>
		/// Uses the "imageName" binding when one exists, otherwise sets the picker's own
		/// "imageName" key.
		/// </summary>
		void SetImageName(string imageName)
		{
			var bindingInfo = ImagePicker.GetBindingInfo(new NSString("imageName"));
			if (bindingInfo != null)
				bindingInfo[AppkitConstants.NSObservedObjectKey].SetValueForKeyPath(imageName.ToNSString(), (NSString)bindingInfo[AppkitConstants.NSObservedKeyPathKey]);
			else
				ImagePicker.SetValueForKey(imageName.ToNSString(), (NSString)"imageName");
		}

		/// <summary>
		/// Clears the name first, then stores the bytes as NSData through the "imageData" binding
		/// or key.
		/// </summary>
		void SetSvgImageBytes(byte[] svgBytes)
		{
			SetImageName(string.Empty);

			var bindingInfo = ImagePicker.GetBindingInfo(new NSString("imageData"));
			if (bindingInfo != null)
				bindingInfo[AppkitConstants.NSObservedObjectKey].SetValueForKeyPath(NSData.FromArray(svgBytes), (NSString)bindingInfo[AppkitConstants.NSObservedKeyPathKey]);
			else
				ImagePicker.SetValueForKey(NSData.FromArray(svgBytes), (NSString)"imageData");
		}

		/// <summary>
		/// Its whole body runs through UIService.Invoke, since it reads the main list's selection
		/// and updates the colored controller.
		/// </summary>
		void UpdateCurrentColoredImageList(object sender, DoWorkEventArgs args)
		{
			Kernel.UIService.Invoke(() => {
				LoadingColoredImages = true;

				if (acImageList.SelectedObjects != null && acImageList.SelectedObjects.Length != 0) {
					var selectedItem = acImageList.SelectedObjects[0] as ImageSelectionItem;

					string baseName;
					// The base name drops the default color name and "32x32", then each definition
					// name is appended to form one variant per definition.
					if (selectedItem.SourceImage.ImageName != null)
						baseName = selectedItem.SourceImage.ImageName.Replace(CustomImageManager.DefaultColorName, string.Empty).Replace("32x32", string.Empty);
					else
						baseName = string.Empty;

					var items = new List<ImageSelectionItem>();
					foreach (var definition in CustomImageManager.Definitions) {
						string imageName = baseName + definition.Name;
						Daldevel.Drawing.Image image = CustomImageManager.LoadCustomLargeImage(imageName);
						items.Add(new ImageSelectionItem(image, null, null));
					}

					acColoredImageList.Content = NSArray.FromNSObjects(items.ToArray());
					// Selects the first variant.
					acColoredImageList.SelectionIndexes = NSIndexSet.FromIndex(0);
				}
			});
		}

		void UpdateCurrentColoredImageListCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			Kernel.UIService.Invoke(() => LoadingColoredImages = false);
		}

		/// <summary>
		/// Layout and the selected row are read through UIService.Invoke; the delegate call runs
		/// outside Invoke, and the results are handed back through Invoke.
		/// </summary>
		void UpdateCurrentImageList(object sender, DoWorkEventArgs args)
		{
			// Filled in by the UI callback below.
			nint selectedCategory = 0;

			Kernel.UIService.Invoke(() => {
				LoadingImages = true;

				// Both layouts share a top edge at 365 (45 + 320 and 129 + 236); row 0 makes room
				// for the colored list beneath, other rows hide it and collapse its overlay.
				if (ovCategories.SelectedRow != 0) {
					scColoredImageList.Hidden = true;
					scImageList.Frame = new CGRect(196, 45, 379, 320);
					gbLoadingColoredOverlay.Frame = new CGRect(196, 45, 0, 0);
				} else {
					scColoredImageList.Hidden = false;
					scImageList.Frame = new CGRect(196, 129, 379, 236);
					gbLoadingColoredOverlay.Frame = scColoredImageList.Frame;
				}

				gbLoadingOverlay.Frame = scImageList.Frame;
				selectedCategory = ovCategories.SelectedRow;
			});

			// Row index chooses the delegate; with no row selected there is nothing to load.
			if (selectedCategory < 0)
				return;

			// The outline row picks the loader delegate, matching the order set in the
			// constructor.
			RDMImage[] images = ImageListDelegates[selectedCategory]();
			var items = new List<ImageSelectionItem>();
			foreach (var image in images) {
				// Entries without an image are dropped, so the list can be shorter than what the
				// delegate returned.
				if (image.Image == null)
					continue;

				items.Add(new ImageSelectionItem(image.Image, image.SvgBytes, image.ColorName, image.ID));
			}

			// Replaces the content and selects index 0, which also raises the "selectionIndexes"
			// change observed in AwakeFromNib.
			Kernel.UIService.Invoke(() => {
				acImageList.Content = NSArray.FromNSObjects(items.ToArray());
				acImageList.SelectionIndexes = NSIndexSet.FromIndex(0);
			});
		}

		/// <summary>
		/// Clears the flag through UIService.Invoke, so the loading overlays bound to it update.
		/// </summary>
		void UpdateCurrentImageListCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			Kernel.UIService.Invoke(() => LoadingImages = false);
		}

		#endregion

		#region Private Classes

		/// <summary>
		/// Supplies "DataCell" views for the categories outline and starts a reload when its
		/// selection changes.
		/// </summary>
		class CategoriesDelegate : NSOutlineViewDelegate
		{
			readonly ImageSelectionController controller;

			public CategoriesDelegate(ImageSelectionController controller)
			{
				this.controller = controller;
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				return outlineView.MakeView("DataCell", this);
			}

			public override void SelectionDidChange(NSNotification notification)
			{
				// A selection change that arrives while a load is running starts no new load and
				// leaves ShowInfoBox unchanged.
				if (!controller.updateCurrentImageListWorker.IsBusy) {
					controller.updateCurrentImageListWorker.RunWorkerAsync();
					// The info box appears only for connection pickers that allow custom images on
					// a data source with global vault support.
					controller.ShowInfoBox = !controller.IsRepository && controller.AllowCustomImage && ConnectionManager.DataSource.IsGlobalVaultSupported;
				}
			}
		}

		/// <summary>
		/// One entry in either image collection; Image is exported for binding and the other
		/// properties are read when saving.
		/// </summary>
		class ImageSelectionItem : NSObject
		{
			#region Private Fields

			readonly NSImage image;
			readonly Daldevel.Drawing.Image sourceImage;
			readonly byte[] svgBytes;

			#endregion

			#region Constructors

			/// <summary>
			/// The same image is kept both as the source, whose ImageName is used for name
			/// handling, and as the NSImage bound under "image".
			/// </summary>
			public ImageSelectionItem(Daldevel.Drawing.Image image, byte[] svgBytes, string colorName, string id = "")
			{
				sourceImage = image;
				this.image = image;
				this.svgBytes = svgBytes;
				ColorName = colorName;
				ID = id;
			}

			public ImageSelectionItem(NSObjectFlag t)
				: base(t)
			{
			}

			// Called when created from unmanaged code
			public ImageSelectionItem(NativeHandle handle)
				: base(handle)
			{
			}

			#endregion

			#region Properties

			public string ColorName
			{
				get;
				private set;
			}

			public string ID
			{
				get;
				private set;
			}

			[Export("image")]
			public NSImage Image
			{
				get { return image; }
			}

			public Daldevel.Drawing.Image SourceImage
			{
				get { return sourceImage; }
			}

			public byte[] SvgBytes
			{
				get { return svgBytes; }
			}

			#endregion
		}

		#endregion
	}
}
