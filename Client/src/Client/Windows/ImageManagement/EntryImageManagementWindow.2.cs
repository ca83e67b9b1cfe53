/*
 * A modal window that shows custom images as tiles in a FlowBox, next to a folder tree built from
 * the images' backslash-separated group paths. RefreshImages is the central path: it clears the
 * tiles, can reload the data source and rebuild the tree, adds a tile for each image that has
 * bytes and matches the selected folder, and then applies the search filter. Add, edit and delete
 * change both the tiles and CustomImageManager storage. The first selected tile defines
 * CurrentImage, which also controls whether Edit and Delete are enabled.
 */
using System;
using System.Linq;
using System.Text;
using Client.Helpers;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.OpenSSH;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager.Services;
using Image = Daldevel.Drawing.Image;

namespace Client.Windows.ImageManagement
{
    public class EntryImageManagementWindow : BaseModalDialog
    {
        /// <summary>
        /// Column 1 of storeFolders holds the folder name and column 0 holds the icon, matching the
        /// order of AppendValues below.
        /// </summary>
        private const int TREEFOLDER_COLUMN_NAME = 1;

        [Builder.Object] readonly Button butAdd;
        [Builder.Object] readonly Button butEdit;
        [Builder.Object] readonly Button butDelete;
        [Builder.Object] readonly Button butRefresh;
        [Builder.Object] readonly Button butCollapse;
        [Builder.Object] readonly Button butExpand;

        [Builder.Object] readonly TreeStore storeFolders;
        [Builder.Object] readonly TreeView tvFolders;
        [Builder.Object] readonly SearchEntry txtSearch;
        [Builder.Object] readonly FlowBox flowImages;

        #region Init

        public EntryImageManagementWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private EntryImageManagementWindow(Builder builder) : base(builder.GetRawOwnedObject("EntryImageManagementWindow"))
        {

            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Activating a tile opens the editor for it through OnEdit.
            this.flowImages.ChildActivated += this.OnEdit;

            // Passing true reloads the data source and rebuilds the folder tree; LoadFolders also
            // attaches the folder selection handler.
            this.RefreshImages(true);
            this.SetControlStates();

            // Path "0" is the "All" root row that LoadFolders adds first. The handler is already
            // attached, so selecting it fires OnSelectedFolderChanged, which fills the tiles for
            // all folders.
            this.tvFolders.Selection.SelectPath(new TreePath("0"));
        }

        #endregion

        /// <summary>
        /// Sets only the icon and name columns; the other columns keep their defaults.
        /// </summary>
        private TreeIter AddNode(TreeIter parent, string group)
        {
            return this.storeFolders.AppendValues(parent, ImageResources.GroupRootSmall.ToPixbuf(), group);
        }

        private void FilterImages()
        {
            // Case-insensitive substring match on the tile label, so an empty search shows every
            // tile. Hidden tiles are unselected so that CurrentImage cannot return a tile the user
            // no longer sees.
            foreach (EntryImageFlowBoxChild child in this.flowImages.Children.Cast<EntryImageFlowBoxChild>())
            {
                child.Visible = child.Name.ToLowerInvariant().Contains(this.txtSearch.Text.ToLowerInvariant());

                if (!child.Visible)
                    this.flowImages.UnselectChild(child);
            }
        }

        private TreeIter FindOrAddNode(TreeIter parent, string nodeName)
        {
            // Scans only the direct children of parent and returns the first one with an equal
            // name; if none matches, it appends a new child. For example, "A\B" followed by "A\C"
            // reuses A and adds C under it.
            if (this.storeFolders.IterChildren(out var child, parent))
                do
                {
                    if (this.storeFolders.GetValue(child, TREEFOLDER_COLUMN_NAME) as string == nodeName)
                        return child;
                }
                while (this.storeFolders.IterNext(ref child));

            return AddNode(parent, nodeName);
        }

        /// <summary>
        /// Encodes as PNG and falls back to BMP if PNG encoding throws. Returns null for a null
        /// image.
        /// </summary>
        private static byte[] GetImageBytes(Image bitmap)
        {
            if (bitmap == null) return null;

            try
            {
                return bitmap.ToPixbuf().SaveToBuffer("png");
            }
            catch
            {
                return bitmap.ToPixbuf().SaveToBuffer("bmp");
            }
        }

        #region Event Methods

        private void OnAdd(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, fileNames =>
            {
                if (fileNames == null || fileNames.Length < 1)
                    return;

                var filename = fileNames[0];

                try
                {
                    byte[] imgBytes;
                    Image img;
                    // For SVG, the stored bytes are the original SVG text in UTF-8 while the tile
                    // shows a 64-pixel raster. Other formats store the re-encoded 64-pixel image,
                    // not the original file bytes.
                    if (filename.EndsWith(".svg", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        var svg = System.IO.File.ReadAllText(filename);
                        img = ImageManager.ConvertSvgToImage(svg, 64);
                        imgBytes = Encoding.UTF8.GetBytes(svg);
                    }
                    else
                    {
                        img = ImageManager.GetImage(filename, 64);
                        imgBytes = GetImageBytes(img);
                    }

                    // The new entry gets a fresh ID, the Image connection type, the file name
                    // without its extension, and an MD5 of exactly the bytes being stored.
                    var connection = new Connection
                    {
                        ID = Guid.NewGuid(),
                        ConnectionType = ConnectionType.Image,
                        Name = System.IO.Path.GetFileNameWithoutExtension(filename),
                        CustomImage =
                        {
                            Image = imgBytes,
                            ImageMD5 = UnsafeEncryptionManager.CalculateMD5(imgBytes)
                        }
                    };

                    var flowBoxChild = new EntryImageFlowBoxChild(img, connection);

                    this.flowImages.Add(flowBoxChild);

                    CustomImageManager.SaveImage(connection);

                    // Re-applies the current search so the new tile is hidden if its name does not
                    // match.
                    this.FilterImages();
                }
                catch (Exception e)
                {
                    // Any failure in reading, converting or saving reaches this handler, which
                    // shows the unsupported-format message and logs the details.
                    UIManager.ShowErrorMessage(MsgResources.ImageFormatIsNotSupported);
                    LogManager.LogDebug(e);
                }
            });
        }

        private void OnButCollapse(object sender, EventArgs args)
        {
            this.tvFolders.CollapseAll();
        }

        private void OnButExpand(object sender, EventArgs args)
        {
            this.tvFolders.ExpandAll();
        }

        private void LoadFolders()
        {
            // Becomes true once any image has a non-empty group. It decides whether the tree and
            // the collapse/expand buttons are shown.
            var folder = false;
            TreeIter selected = TreeIter.Zero;
            TreePath selectedPath = null;
            try
            {
                if (this.tvFolders.Selection.GetSelected(out selected))
                    selectedPath = this.storeFolders.GetPath(selected);

                // Clearing the store changes the selection, which would call RefreshImages again
                // through this handler while the rebuild is running. The finally block reattaches
                // the handler even if the rebuild throws.
                this.tvFolders.Selection.Changed -= this.OnSelectedFolderChanged;
                this.storeFolders.Clear();

                // The root "All" row has a null third column and true in the fourth. Each group
                // path is attached beneath it.
                var root = this.storeFolders.AppendValues(ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblAll, null, true);

                foreach (var item in CustomImageManager.Images)
                {
                    var groupName = item.Group;

                    if (string.IsNullOrEmpty(groupName))
                        continue;

                    folder = true; //if there any folder show the tree view

                    // Group paths use backslashes: "A\\B\\C" is folder C under B under A.
                    var parent = root;
                    var groupNames = groupName.Split('\\');

                    foreach (var group in groupNames)
                    {
                        parent = this.FindOrAddNode(parent, group);
                    }
                }
            }
            finally
            {
                // Runs even if reading the images throws, so the visibility and handler state are
                // always restored.
                this.tvFolders.ExpandAll();

                this.tvFolders.Visible = folder;
                this.butCollapse.Visible = folder;
                this.butExpand.Visible = folder;

                // The path saved before Clear is reselected here in the rebuilt store.
                if (selectedPath != null)
                    this.tvFolders.Selection.SelectPath(selectedPath);
                this.tvFolders.Selection.Changed += this.OnSelectedFolderChanged;
            }
        }

        private void OnDelete(object sender, EventArgs args)
        {
            // The connection of the first selected tile, or null when nothing is selected.
            var image = CurrentImage;

            if (image == null)
                return;

            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedImages))
                return;

            // Removes the same first selected tile that CurrentImage read from.
            this.flowImages.Remove(this.flowImages.SelectedChildren[0]);

            CustomImageManager.DeleteImage(image);

            this.FilterImages();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            if (CurrentImage == null)
                return;

            // The dialog is pre-filled from the selected entry and disposed when the using block
            // ends.
            using (var window = new EditEntryImageWindow
            {
                ImageName = CurrentImage.Name,
                Image = ImageManager.GetImageFromImageBytes(CurrentImage.CustomImage.Image, size: 64),
                ImageGroup = CurrentImage.Group
            })
            {
                if (window.Run() != (int)ResponseType.Ok)
                    return;

                // The edited image is re-encoded from the dialog's raster, so an entry that held
                // SVG text is stored as raster bytes after editing. The MD5 is recomputed over
                // these new bytes.
                var bytes = ImageManager.GetImageBytes(window.Image);
                CurrentImage.Name = window.ImageName;
                CurrentImage.CustomImage.Image = bytes;
                CurrentImage.CustomImage.ImageMD5 = UnsafeEncryptionManager.CalculateMD5(bytes);
                CurrentImage.Group = window.ImageGroup;

                if (this.flowImages.SelectedChildren.Length > 0)
                {
                    if (this.flowImages.SelectedChildren[0] is EntryImageFlowBoxChild flowBoxChild)
                    {
                        flowBoxChild.Connection = CurrentImage;
                        flowBoxChild.Name = CurrentImage.Name;
                        flowBoxChild.Image = new Pixbuf(bytes);
                    }
                }

                // After saving, a full refresh with a data source reload rebuilds both the tree
                // and the tiles, so a newly typed group appears as a folder.
                CustomImageManager.SaveImage(CurrentImage);

                this.RefreshImages(true);
            }
        }

        private void OnImageSelectionChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshImages(true);
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            this.FilterImages();
        }

        #endregion

        #region Private Methods

        public Connection CurrentImage
        {
            get
            {
                // Only the first selected child is used, even when several are selected.
                var items = flowImages.SelectedChildren;
                if (items == null || items.Length < 1)
                {
                    return null;
                }

                return (items[0] as EntryImageFlowBoxChild)?.Connection;
            }
        }

        /// <summary>
        /// With checkOnline true, it reloads through GlobalConnectionManager.Refresh and rebuilds
        /// the folders, and the wait progress is hidden in finally even if that throws. With false,
        /// only the tiles for the current folder are rebuilt.
        /// </summary>
        private void RefreshImages(bool checkOnline = false)
        {
            flowImages.ClearWidgets();

            if (checkOnline)
                try
                {
                    UIManager.ShowWaitProgress(MsgResources.LoadingImages);

                    GlobalConnectionManager.Refresh(EngineCurrencyManager.GlobalEngine.DataSource);

                    this.LoadFolders();
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }

            // Entries with null or empty image bytes get no tile.
            foreach (var item in CustomImageManager.Images.Where(item => !item.CustomImage.Image.IsNullOrEmpty()))
            {
                var folderName = this.tvFolders.GetSelectedValue<string>();

                // Only the last path segment is compared. With folder "B" selected, images in
                // "A\B" and "X\B" both show, but those in "A\B\C" do not. A null group splits to a
                // single empty segment and never matches a selected folder.
                if (!string.IsNullOrEmpty(folderName) && folderName != UIResources.lblAll)
                {
                    var groupNames = (item.Group ?? string.Empty).Split('\\');

                    if (groupNames[groupNames.Length - 1] != folderName)
                        continue;
                }

                var flowBoxChild = new EntryImageFlowBoxChild(ImageManager.GetImageFromImageBytes(item.CustomImage.Image, size: 64), item);

                this.flowImages.Add(flowBoxChild);
            }

            this.FilterImages();
        }

        /// <summary>
        /// On a folder change, the tiles are rebuilt without reloading the data source.
        /// </summary>
        private void OnSelectedFolderChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            this.RefreshImages();
        }

        private void SetControlStates()
        {
            // Edit and Delete are enabled only while some tile is selected.
            this.butEdit.Sensitive = this.butDelete.Sensitive = CurrentImage != null;
        }

        #endregion
        /// <summary>
        /// A tile showing the image above a wrapped label. FilterImages reads Name through this
        /// type, so the search matches the label text.
        /// </summary>
        private class EntryImageFlowBoxChild : FlowBoxChild
        {
            private readonly Label label;

            private readonly Gtk.Image image;

            protected internal EntryImageFlowBoxChild(Image image, Connection connection)
            {
                Connection = connection;

                var box = new Box(Orientation.Vertical, 5)
                {
                    Visible = true
                };

                box.Add(this.image = new Gtk.Image(image.ToPixbuf())
                {
                    Visible = true
                });

                box.Add(label = new Label(connection.Name)
                {
                    Visible = true,
                    Halign = Align.Center,
                    Hexpand = true,
                    MaxWidthChars = 15,
                    Justify = Justification.Center,
                    Wrap = true,
                    LineWrapMode = Pango.WrapMode.WordChar
                });

                Add(box);

                Visible = true;
            }

            public Connection Connection { get; set; }

            public Image Image
            {
                get => image.Pixbuf;
                set => image.Pixbuf = value;
            }

            public string Name
            {
                get => label.Text;
                set => label.Text = value;
            }
        }
    }
}
