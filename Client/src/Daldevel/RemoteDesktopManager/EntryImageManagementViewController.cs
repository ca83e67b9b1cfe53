/*
 * Lets the user browse, add, edit and delete custom entry images, grouped in a folder tree.
 * RefreshImages reloads every image from CustomImageManager into the images list. It then fills
 * the acImages array controller with those matching the selected folder (or all of them, when the
 * root or nothing is selected) and the typed filter. LoadFolderView rebuilds the tcFolders tree
 * from the groups found in that same list. Add, Edit and Delete change the stored images through
 * CustomImageManager and then rerun LoadFolderView and RefreshImages, while SetControlStates turns
 * the selection count into the bound EditEnabled and DeleteEnabled flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Timers;
using System.Linq;
using System.Text;
using AppKit;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EntryImageManagementViewController")]
    public class EntryImageManagementViewController : Client.BaseViewController
    {
        /// <summary>
        /// Debounce timer for Filter with a 500 ms interval. Each Filter change stops and restarts
        /// it, so a burst of keystrokes produces a single RefreshImages call 500 ms after the last
        /// one.
        /// </summary>
        private readonly Timer filterTimer = new Timer(500);
        private string filter = string.Empty;
        /// <summary>
        /// Every image model from the last RefreshImages, before folder and text filtering.
        /// LoadFolderView builds the tree from it, and Add, Delete and UpdateImage edit it in
        /// place.
        /// </summary>
        private List<Client.Scaffolds.ConnectionModel> images = new List<Client.Scaffolds.ConnectionModel>();
        /// <summary>
        /// Set for the whole of RefreshImages, so any call that arrives while a refresh is running
        /// returns without reloading.
        /// </summary>
        private bool isRefreshingImages;
        private bool editEnabled;
        private bool deleteEnabled;

        public EntryImageManagementViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EntryImageManagementViewController(NSCoder coder) : base(coder)
        {
        }

        public EntryImageManagementViewController(ConnectionEngine engine) : base(engine, "EntryImageManagementView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Connection of the first selected image, or null when nothing is selected. With several
        /// images selected, the others are ignored.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection Current => CurrentModel?.Connection;

        /// <summary>
        /// The Delete button's enabled state is bound to this key in AwakeFromNib. The setter posts
        /// the will/did change notifications so the binding sees each update.
        /// </summary>
        [Export("deleteEnabled")]
        public bool DeleteEnabled
        {
            get
            {
                return deleteEnabled;
            }
            set
            {
                WillChangeValue("deleteEnabled");
                deleteEnabled = value;
                DidChangeValue("deleteEnabled");
            }
        }

        /// <summary>
        /// Bound to the Edit button's enabled state, with the same change notifications as
        /// DeleteEnabled.
        /// </summary>
        [Export("editEnabled")]
        public bool EditEnabled
        {
            get
            {
                return editEnabled;
            }
            set
            {
                WillChangeValue("editEnabled");
                editEnabled = value;
                DidChangeValue("editEnabled");
            }
        }

        [Export("filter")]
        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                WillChangeValue("filter");
                filter = value.NullToEmpty();
                DidChangeValue("filter");

                // Stopping before starting resets the countdown, so the refresh waits a full 500
                // ms after the latest change.
                filterTimer.Stop();
                filterTimer.Start();
            }
        }

        /// <summary>
        /// Assumes the base view is an EntryImageManagementView; any other view type throws
        /// InvalidCastException.
        /// </summary>
        public new EntryImageManagementView View => (EntryImageManagementView)base.View;

        private Client.Scaffolds.ConnectionModel CurrentModel
        {
            get
            {
                // Before content is set, SelectedObjects can be null. The ?. then makes the
                // comparison false and the property returns null.
                return acImages.SelectedObjects?.Length >= 1 ? acImages.SelectedObjects[0] as Client.Scaffolds.ConnectionModel : null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            filterTimer.Elapsed += FilterTimerElapsed;

            hvHeader.Title = UIResources.gbEntryImageManagement;
            hvHeader.Image = ImageResources.DashboardImageLarge;

            cvImages.AutoBindItem = false;
            cvImages.OnDoubleClick += ImagesDoubleClick;

            // When shown in a dialog, OK becomes Close and Cancel is hidden, because each action
            // below saves its change straight away.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.lblClose;
                DialogHost.CancelButton.Hidden = true;
            }

            // Every change to the image list's selection recomputes EditEnabled and DeleteEnabled.
            ObservingHandler.StartObserving(acImages, "selectionIndexes", NSKeyValueObservingOptions.New, SetControlStates);

            // Each button calls one of the butXxxClick: actions below by selector. Only Edit and
            // Delete have their enabled state bound.
            abActionBar.AddActionButton(this, new Selector("butAddClick:"), NSImage.ImageNamed(NSImageName.AddTemplate),
                UIResources.lblAdd);
            NSButton button = abActionBar.AddActionButton(this, new Selector("butEditClick:"),
                NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
            button.Bind(new NSString("enabled"), this, "editEnabled", null);
            NSButton button1 = abActionBar.AddActionButton(this, new Selector("butDeleteClick:"),
                NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
            button1.Bind(new NSString("enabled"), this, "deleteEnabled", null);
            abActionBar.AddActionButton(this, new Selector("butRefreshClick:"),
                NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.lblRefresh);

            // The first call runs while images is still empty, so it yields only the root "All"
            // node. The subfolders appear in the second call, after RefreshImages has filled
            // images.
            LoadFolderView();
            RefreshImages();

            // We need a second load of the node or else it is sometimes cut the first time
            LoadFolderView();

            // This observer is registered last, so the selection changes made by the initial loads
            // do not trigger extra refreshes.
            ObservingHandler.StartObserving(tcFolders, "selectionIndexPaths",
                NSKeyValueObservingOptions.New, SelectedNodeChanged);
        }

        /// <summary>
        /// When the base release declines, this returns false and leaves the handlers attached.
        /// Otherwise it detaches the timer and double-click handlers so they no longer call into
        /// this controller.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            filterTimer.Elapsed -= FilterTimerElapsed;
            cvImages.OnDoubleClick -= ImagesDoubleClick;
            return true;
        }

        /// <summary>
        /// Lets the user pick an image file and builds a new Image-type connection in the selected
        /// folder. The connection is saved only if the edit sheet returns OK.
        /// </summary>
        private void Add()
        {
            Kernel.UIService.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, filenames =>
            {
                // A null or empty result, or a blank first path, ends the callback without doing
                // anything. Only the first path is used.
                if (filenames == null || filenames.Length < 1)
                {
                    return;
                }

                if (string.IsNullOrEmpty(filenames[0]))
                {
                    return;
                }

                try
                {
                    Image image;
                    byte[] imageBytes;
                   
                    // For SVG files the original text is stored as UTF-8 bytes, and
                    // ConvertSvgToImage produces the displayed image. Other formats store the
                    // file's bytes unchanged.
                    if (filenames[0].EndsWith(".svg", true, CultureInfo.InvariantCulture))
                    {
                        string svgString = File.ReadAllText(filenames[0]);
                        image = ImageManager.ConvertSvgToImage(svgString, 32);

                        imageBytes = Encoding.UTF8.GetBytes(svgString);
                    }
                    else
                    {
                        imageBytes = File.ReadAllBytes(filenames[0]);
                        image = ImageManager.GetImageFromImageBytes(imageBytes, 32);
                    }

                    // ImageMD5 is computed over exactly the bytes stored in Image. Name is the
                    // file name without its extension, e.g. /tmp/logo.png gives "logo".
                    Daldevel.RemoteDesktopManager.Business.Connection connection = new Daldevel.RemoteDesktopManager.Business.Connection
                    {
                        ID = Guid.NewGuid(),
                        ConnectionType = ConnectionType.Image,
                        Name = Path.GetFileNameWithoutExtension(filenames[0]),
                        CustomImage =
                        {
                            Image = imageBytes,
                            ImageMD5 = UnsafeEncryptionManager.CalculateMD5(imageBytes)
                        }
                    };

                    // With no folder selected, Group stays empty and the image lands at the top
                    // level. Selecting the root gives the same result, since its FullPath is
                    // empty.
                    var folder = string.Empty;

                    if (tcFolders.SelectedObjects.Length > 0)
                    {
                        FolderNode folderNode = tcFolders.SelectedObjects[0] as FolderNode;
                        folder = folderNode.FullPath;
                    }

                    connection.Group = folder;

                    var imageConnection = new Client.Scaffolds.ConnectionModel(Engine, connection);
                    // The preview is decoded from the bytes just placed in CustomImage.
                    imageConnection.Image = (NSImage)ImageManager.GetImageFromImageBytes(connection.CustomImage.Image, 32);

                    EditEntryImageViewController viewController = new EditEntryImageViewController(Engine, imageConnection);

                    // On anything but OK the callback returns, and the new connection is discarded
                    // because nothing has been saved yet.
                    DialogResult dialogResult = DialogHelper.RunSheetForController(viewController, true);

                    if (dialogResult != DialogResult.OK)
                    {
                        return;
                    }

                    // The model is added to images before LoadFolderView, which reads images, so a
                    // new folder shows in the tree. RefreshImages then reloads the whole list from
                    // CustomImageManager.
                    images.Add(imageConnection);
                    CustomImageManager.SaveImage(connection);

                    LoadFolderView();
                    RefreshImages();
                    SetControlStates();
                }
                catch (Exception e)
                {
                    // Any failure while reading, decoding, editing or saving is reported as an
                    // unsupported format, and the exception is logged at debug level.
                    UIManager.ShowErrorMessage(MsgResources.ImageFormatIsNotSupported);
                    LogManager.LogDebug(e);
                }
            }, false, true);
        }

        /// <summary>
        /// Removes every selected image from images and from CustomImageManager after a single
        /// confirmation. Unlike Add and Edit, it also reloads Kernel.ImageService's connection
        /// images and refreshes the main form.
        /// </summary>
        private void Delete()
        {
            Client.Scaffolds.ConnectionModel[] selectedObjects = acImages.SelectedObjects
                .Select(x => x as Client.Scaffolds.ConnectionModel).ToArray();

            if (selectedObjects == null || selectedObjects.Length < 1)
            {
                return;
            }

            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedImages))
            {
                return;
            }

            foreach (Client.Scaffolds.ConnectionModel imageConnection in selectedObjects)
            {
                // Matches by connection ID. Models whose Connection is null give null from ?. and
                // are kept.
                images.RemoveAll(x => x.Connection?.ID == imageConnection.Connection.ID);
                CustomImageManager.DeleteImage(imageConnection.Connection);
            }

            LoadFolderView();
            RefreshImages();

            Kernel.ImageService.LoadConnectionImages();

            UIManager.FrmMain.RefreshView();
        }

        /// <summary>
        /// Opens the edit sheet on a new model wrapping the same Connection as the current image.
        /// On OK, UpdateImage copies the sheet's values back and saves them.
        /// </summary>
        private void Edit()
        {

            Daldevel.RemoteDesktopManager.Business.Connection connection = Current;

            if (connection == null)
            {
                return;
            }

            var imageConnection = new Client.Scaffolds.ConnectionModel(Engine, connection);
            EditEntryImageViewController viewController = new EditEntryImageViewController(Engine, imageConnection);

            DialogResult dialogResult = DialogHelper.RunSheetForController(viewController, true);

            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            // Only the sheet's image, name and group are applied. If the image is null,
            // UpdateImage returns at once and the name and group are not applied either.
            UpdateImage(connection.ID, viewController.ConnectionModel.Image, viewController.ConnectionModel.Name, viewController.ConnectionModel.Group);

            LoadFolderView();
            RefreshImages();
            SetControlStates();
        }

        private void FilterTimerElapsed(object sender, ElapsedEventArgs args)
        {
            // The System.Timers.Timer repeats by default, so stopping it here limits each burst of
            // typing to one refresh.
            filterTimer.Stop();

            // The refresh goes through ThreadManager.Invoke instead of running on the timer's
            // thread.
            ThreadManager.Invoke(() => RefreshImages());
        }

        private void ImagesDoubleClick(object sender, EventArgs args)
        {
            if (Current == null)
            {
                return;
            }

            Edit();
        }

        /// <summary>
        /// Rebuilds the folder tree from the groups in images, then restores the previous
        /// selection. The restored selection is a set of index paths, not folders, so after folders
        /// are added or removed it can point at a different node. Once the observer from
        /// AwakeFromNib is installed, restoring it also triggers RefreshImages through
        /// SelectedNodeChanged.
        /// </summary>
        private void LoadFolderView()
        {
            NSIndexPath[] _selectedNodes = null;

            if (tcFolders.SelectedObjects.Length > 0)
            {
                _selectedNodes = tcFolders.SelectionIndexPaths;
            }

            tcFolders.Content = new NSMutableArray();

            var rootFolderNode = new FolderNode(UIResources.lblAll, string.Empty, true);
            List<Daldevel.RemoteDesktopManager.Business.Connection> allImages = new List<Daldevel.RemoteDesktopManager.Business.Connection>();
            // Only images with a non-empty group contribute folders; ungrouped images appear only
            // under the root.
            foreach (var imageModel in images)
            {
                if (!string.IsNullOrEmpty(imageModel.Group))
                {
                    allImages.Add(imageModel.Connection);
                }
            }

            rootFolderNode.BuildTreeFromRoot(allImages);

            tcFolders.AddObject(rootFolderNode);
            ovFolders.ExpandItem(rootFolderNode, false);

            // The root is expanded explicitly first, then ExpandAll opens every level below it.
            ovFolders.ExpandAll();

            if (_selectedNodes != null)
            {
                tcFolders.SelectionIndexPaths = _selectedNodes;
            }
        }

        /// <summary>
        /// Refreshes the global connections, reloads all stored images into images, and shows those
        /// that pass the folder and text filters in acImages.
        /// </summary>
        private void RefreshImages()
        {
            if (isRefreshingImages)
            {
                return;
            }

            isRefreshingImages = true;
            try
            {
            NSIndexSet savedIndices = null;

            // The list selection is kept by index only while a folder is selected. Otherwise the
            // first item is selected afterwards.
            if (tcFolders.SelectedObjects.Length > 0)
            {
                savedIndices = acImages.SelectionIndexes;
            }

            try
            {
                // HideWaitProgress runs even if the refresh throws. The exception still
                // propagates, and the outer finally clears isRefreshingImages.
                GlobalConnectionManager.Refresh(Engine.GlobalEngine);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

            var globalImages = new List<Client.Scaffolds.ConnectionModel>();

            // With no folder selected, or with the root "All" node selected, every image is shown.
            // Otherwise only exact group matches are shown: node Icons\Apps shows group Icons\Apps
            // but not Icons\Apps\Small or Icons.
            var isAll = false;

            FolderNode currentNode = new FolderNode(string.Empty, string.Empty);

            if (tcFolders.SelectedObjects.Length > 0)
            {
                currentNode = (FolderNode)tcFolders.SelectedObjects[0];
                isAll = currentNode.IsRoot;
            }
            else
            {
                isAll = true;
            }

            foreach (Daldevel.RemoteDesktopManager.Business.Connection image in CustomImageManager.Images)
            {
                // Entries without image bytes are dropped here, so they never reach images or the
                // folder tree.
                if (image.CustomImage.Image.IsNullOrEmpty())
                {
                    continue;
                }

                Client.Scaffolds.ConnectionModel imageConnection = new Client.Scaffolds.ConnectionModel(Engine, image);
                imageConnection.Image = (NSImage)ImageManager.GetImageFromImageBytes(image.CustomImage.Image, 32);

                globalImages.Add(imageConnection);
            }

            images = globalImages;

            NSMutableArray ar = new NSMutableArray();

            if (images != null)
            {
                // The name filter is a case-insensitive substring match using invariant lowering,
                // e.g. "srv" matches "WebSRV01". An empty filter lets everything through.
                var lowerFilter = Filter.ToLowerInvariant();

                foreach (Client.Scaffolds.ConnectionModel image in images)
                {
                    if (!isAll && image.Group != currentNode.FullPath)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(lowerFilter) && !image.Name.ToLowerInvariant().Contains(lowerFilter))
                    {
                        continue;
                    }

                    ar.Add(image);
                }
            }

            acImages.Content = ar;

            if (savedIndices != null)
            {
                acImages.SelectionIndexes = savedIndices;
            }
            else
            {
                // With no saved selection, index 0 selects the first image if there is one.
                acImages.SelectionIndex = 0;
            }

            SetControlStates();

            }
            finally
            {
                isRefreshingImages = false;
            }
        }

        /// <summary>
        /// Observer callback for the folder tree's selection; its arguments are not used.
        /// </summary>
        private void SelectedNodeChanged(string keyPath, NSObject observable, NSDictionary change)
        {
            RefreshImages();
        }

        /// <summary>
        /// Edit needs exactly one selected image and Delete at least one, so selecting three
        /// enables only Delete.
        /// </summary>
        private void SetControlStates()
        {
            var selectedImages = acImages.SelectedObjects.Select(x => x as Client.Scaffolds.ConnectionModel).ToArray();

            EditEnabled = selectedImages.Length == 1;
            DeleteEnabled = selectedImages.Length >= 1;
        }
        
        /// <summary>
        /// Finds the model in images whose ID matches id and updates its Connection. The image is
        /// re-encoded with GetImageBytes, ImageMD5 is recomputed from those bytes, and the model's
        /// name and preview are updated before saving. Nothing changes when image is null or no
        /// model matches.
        /// </summary>
        private void UpdateImage(Guid id, Image image, string name, String folder)
        {
            if (image == null)
            {
                return;
            }

            Daldevel.RemoteDesktopManager.Business.Connection connection = images.FirstOrDefault(x => x?.ID == id.ToString())?.Connection;

            if (connection == null)
            {
                return;
            }

            byte[] imageBytes = ImageManager.GetImageBytes(image);

            connection.Name = name;
            connection.CustomImage.Image = imageBytes;
            connection.CustomImage.ImageMD5 =
                UnsafeEncryptionManager.CalculateMD5(imageBytes);
            connection.Group = folder;

            images.FirstOrDefault(i => i.Connection == connection).Name = name;
            images.FirstOrDefault(i => i.Connection == connection).Image = (NSImage)image;

            CustomImageManager.SaveImage(connection);
        }

        /// <summary>
        /// Tree node exposed to KVC for the outline view's bindings. FullPath joins the ancestor
        /// folder names with backslashes, and the root's FullPath is empty.
        /// </summary>
        private class FolderNode : NSObject
        {
            readonly List<FolderNode> children = new List<FolderNode>();
            string fullPath;
            string name;

            public FolderNode(string name, string fullPath, bool isRoot = false)
            {
                this.name = name;
                IsRoot = isRoot;
                this.fullPath = fullPath;
            }

            /// <summary>
            /// Returns a new array on each read, so callers cannot change the internal list.
            /// </summary>
            [Export("children")]
            public FolderNode[] Children => children.ToArray();

            [Export("count")]
            public int Count => children.Count;

            [Export("fullPath")]
            public string FullPath
            {
                get
                {
                    return fullPath;
                }
                set
                {
                    WillChangeValue("fullPath");
                    fullPath = value;
                    DidChangeValue("fullPath");
                }
            }

            /// <summary>
            /// Only the "All" node created in LoadFolderView is built with isRoot true.
            /// RefreshImages checks this flag to show every image.
            /// </summary>
            public bool IsRoot
            {
                get; private set;
            }

            [Export("leaf")]
            public bool Leaf => Count == 0;

            [Export("name")]
            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    WillChangeValue("name");
                    name = value;
                    DidChangeValue("name");
                }
            }

            [Export("image")]
            NSImage Image
            {
                get { return ImageResources.GroupFolderSmall; }
            }

            /// <summary>
            /// Consumes the first path segment, reusing the child of that exact name or creating
            /// it, then recurses into that child with the remaining segments. For example, on the
            /// root with [Icons, Apps] it yields Icons (FullPath Icons) and beneath it Apps
            /// (FullPath Icons\Apps).
            /// </summary>
            public void BuildNode(string[] splittedGroup)
            {
                if (splittedGroup.Length == 0)
                {
                    return;
                }

                List<string> _splittedGroupToBuild = splittedGroup.ToList();

                var currentFolderName = splittedGroup[0];
                _splittedGroupToBuild.RemoveAt(0);

                FolderNode group = FindGroup(currentFolderName);

                if (group != null)
                {
                    group.BuildNode(_splittedGroupToBuild.ToArray());
                }
                else
                {
                    // Under the root, whose FullPath is empty, a child's path is just its name, so
                    // no leading backslash appears. The initializer overrides the fullPath passed
                    // to the constructor.
                    FolderNode newGroup = new FolderNode(currentFolderName, currentFolderName) { FullPath = FullPath == String.Empty ? currentFolderName : FullPath + "\\" + currentFolderName };
                    children.Add(newGroup);
                    newGroup.BuildNode(_splittedGroupToBuild.ToArray());
                }
            }

            /// <summary>
            /// Skips Folder-type entries and empty groups. A trailing backslash is trimmed before
            /// splitting, so A\B\ gives [A, B] rather than ending with an empty segment.
            /// </summary>
            public void BuildTreeFromRoot(List<Daldevel.RemoteDesktopManager.Business.Connection> allImages)
            {
                foreach (Daldevel.RemoteDesktopManager.Business.Connection image in allImages)
                {
                    var folderToProcess = image.Group;

                    if (string.IsNullOrEmpty(folderToProcess)) // empty folder
                    {
                        continue;
                    }

                    if (image.ConnectionType == ConnectionType.Folder) // can be ignored since at least one image is in there
                    {
                        continue;
                    }

                    folderToProcess = folderToProcess.TrimEnd('\\');

                    String[] splittedGroup = folderToProcess.Split("\\");

                    BuildNode(splittedGroup);
                }
            }

            /// <summary>
            /// Searches direct children only, matching Name exactly and case-sensitively.
            /// </summary>
            FolderNode FindGroup(string folderName)
            {
                return Children.FirstOrDefault(x => x.Name == folderName);
            }
        }

        #region Designer generated code
        /// <summary>
        /// acImages holds the filtered image list shown by cvImages, and tcFolders holds the
        /// FolderNode tree shown by ovFolders.
        /// </summary>
        [Outlet] Client.Controls.ActionBar abActionBar { get; set; }
        [Outlet] NSArrayController acImages { get; set; }
        [Outlet] Client.SimpleCollectionView cvImages { get; set; }
        [Outlet] Client.HeaderView hvHeader { get; set; }
        [Outlet] NSOutlineView ovFolders { get; set; }
        [Outlet] NSTreeController tcFolders { get; set; }

        /// <summary>
        /// The action-bar buttons added in AwakeFromNib reach these actions by selector.
        /// </summary>
        [Action("butAddClick:")]
        void butAddClick(NSObject sender)
        {
            Add();
        }

        [Action("butDeleteClick:")]
        void butDeleteClick(NSObject sender)
        {
            Delete();
        }

        [Action("butEditClick:")]
        void butEditClick(NSObject sender)
        {
            Edit();
        }

        [Action("butRefreshClick:")]
        void butRefreshClick(NSObject sender)
        {
            RefreshImages();
        }
        
        /// <summary>
        /// Disposes each outlet and clears it. The null checks make a repeated call do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (abActionBar != null)
            {
                abActionBar.Dispose();
                abActionBar = null;
            }

            if (acImages != null)
            {
                acImages.Dispose();
                acImages = null;
            }

            if (cvImages != null)
            {
                cvImages.Dispose();
                cvImages = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (ovFolders != null)
            {
                ovFolders.Dispose();
                ovFolders = null;
            }

            if (tcFolders != null)
            {
                tcFolders.Dispose();
                tcFolders = null;
            }
        }
        #endregion
    }
}
