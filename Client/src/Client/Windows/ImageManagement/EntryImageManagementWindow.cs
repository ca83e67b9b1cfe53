/*
 * Manages custom images, each stored as an Image-type Connection, with a folder tree built from
 * backslash-separated Group paths and a flow box of thumbnails filtered by the selected folder and
 * the search text. RefreshImages(true) refreshes the global repositories, rebuilds the folder tree
 * and then refills the thumbnails, while a folder selection change refills them without going
 * online. Add, edit and delete update the flow box and persist through CustomImageManager, and the
 * Edit action opens EditEntryImageWindow on the selected entry. FilterImages runs after each
 * change so visibility follows the search box, and Edit and Delete are enabled from CurrentImage.
 */
using System;
using Gdk;
using Gtk;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Client.Helpers;
using Client.Utils;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.ImageManagement
{
    public class EntryImageManagementWindow : BaseModalDialog
    {
        /// <summary>
        /// Column 1 of storeFolders holds the folder name; column 0 holds the icon pixbuf, as
        /// AppendValues puts the icon first.
        /// </summary>
        private const int TREEFOLDER_COLUMN_NAME = 1;

        /// <summary>
        /// A thumbnail tile that keeps the Connection it shows, so a selected tile leads back to
        /// its entry.
        /// </summary>
        private class EntryImageFlowBoxChild : FlowBoxChild
        {
            private readonly Label label;
            private readonly Gtk.Image image;

            public Connection Connection { get; set; }

            public Daldevel.Drawing.Image Image
            {
                get => (Daldevel.Drawing.Image)image.Pixbuf;

                set => image.Pixbuf = (Pixbuf)value;
            }

            public string Name
            {
                get => label.Text;

                set => label.Text = value;
            }

            protected internal EntryImageFlowBoxChild(Daldevel.Drawing.Image image, Connection connection)
            {
                this.Connection = connection;

                Box box = new Box(Orientation.Vertical, 5) { Visible = true };

                Gtk.Image img = new Gtk.Image(image.ToPixbuf()) { Visible = true };
                this.image = img;
                box.Add(img);

                // MaxWidthChars of 15 with word-or-character wrapping makes long names wrap onto
                // more lines instead of widening the tile.
                Label lbl = new Label(connection.Name) { Visible = true, Halign = Align.Center, Hexpand = true, MaxWidthChars = 15, Justify = Justification.Center, Wrap = true, LineWrapMode = Pango.WrapMode.WordChar };
                label = lbl;
                box.Add(lbl);

                Add(box);
                Visible = true;
            }
        }

        #pragma warning disable 169
        #pragma warning disable 649

        [Builder.Object] private readonly Button butAdd;
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butDelete;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butCollapse;
        [Builder.Object] private readonly Button butExpand;
        [Builder.Object] private readonly TreeStore storeFolders;
        [Builder.Object] private readonly TreeView tvFolders;
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly FlowBox flowImages;

        #pragma warning restore 169
        #pragma warning restore 649

        /// <summary>
        /// Only the first selected child counts; the result is null when nothing is selected or
        /// that child is not a tile.
        /// </summary>
        public Connection CurrentImage
        {
            get
            {
                var selected = flowImages.SelectedChildren;
                if (selected == null || selected.Length < 1) return null;

                return (selected[0] as EntryImageFlowBoxChild)?.Connection;
            }
        }

        public EntryImageManagementWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private EntryImageManagementWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(EntryImageManagementWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Activating a tile runs the same handler as the Edit button.
            flowImages.ChildActivated += new ChildActivatedHandler(OnEdit);

            // LoadFolders, called from RefreshImages(true), reattaches the folder-selection
            // handler, so selecting path "0" (the All root) afterwards fires
            // OnSelectedFolderChanged and refills the thumbnails once more without the online
            // check.
            RefreshImages(true);
            SetControlStates();

            tvFolders.Selection.SelectPath(new TreePath("0"));
        }

        /// <summary>
        /// Every folder node gets the same Root icon.
        /// </summary>
        private TreeIter AddNode(TreeIter parent, string group)
        {
            return storeFolders.AppendValues(parent, ImageResources.GetSvgSmallImage(SvgNames.Root).ToPixbuf(), group);
        }

        private void FilterImages()
        {
            // Only EntryImageFlowBoxChild tiles are added to flowImages, which the Cast relies on.
            foreach (EntryImageFlowBoxChild child in flowImages.Children.Cast<EntryImageFlowBoxChild>())
            {
                // The substring match ignores case, and empty search text matches every name, so
                // clearing the search shows all tiles. A hidden tile is also unselected so that
                // CurrentImage cannot return an entry the user no longer sees.
                child.Visible = child.Name.Contains(txtSearch.Text, StringComparison.InvariantCultureIgnoreCase);
                if (!child.Visible) flowImages.UnselectChild(child);
            }
        }

        private TreeIter FindOrAddNode(TreeIter parent, string nodeName)
        {
            // The lookup is by name among the children of `parent` only.
            if (storeFolders.IterChildren(out TreeIter child, parent))
            {
                do
                {
                    // Returns the first sibling with exactly this name; otherwise a new node is
                    // appended. Paths sharing a prefix therefore share nodes: "A\B" and "A\C" give
                    // one A node with children B and C.
                    if (storeFolders.GetValue(child, TREEFOLDER_COLUMN_NAME) as string == nodeName) return child;
                }
                while (storeFolders.IterNext(ref child));
            }

            return AddNode(parent, nodeName);
        }

        /// <summary>
        /// Walks the whole tree for the first node, other than the root, whose name equals
        /// nodeName, and returns TreeIter.Zero when there is none. Only the name is compared, so
        /// when two folders share a name under different parents, the first one met is returned.
        /// </summary>
        private TreeIter GetNode(string nodeName)
        {
            TreeIter node = TreeIter.Zero;

            storeFolders.Foreach((ITreeModel model, TreePath _, TreeIter iter) =>
            {
                // Returning false continues the walk; returning true stops it at the match.
                if (!model.GetIterFirst(out TreeIter rootIter)) return false;
                if (iter.Equals(rootIter)) return false;

                string iterName = model.GetValue(iter, TREEFOLDER_COLUMN_NAME) as string;
                if (iterName != nodeName) return false;

                node = iter;
                return true;
            });

            return node;
        }

        /// <summary>
        /// Encodes as PNG and falls back to BMP if the PNG save throws; a null image gives null
        /// bytes.
        /// </summary>
        private static byte[] GetImageBytes(Daldevel.Drawing.Image bitmap)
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

        private void OnAdd(object sender, EventArgs args)
        {
            // An SVG keeps its original text as the stored bytes, while other files are resampled
            // to 64 and re-encoded. The MD5 is computed over the bytes that are stored. Any
            // exception while loading or saving shows the unsupported-format message and is logged
            // at debug level.
            UIManager.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, (fileNames) =>
            {
                if (fileNames == null || fileNames.Length < 1) return;
                string fileName = fileNames[0];

                try
                {
                    Daldevel.Drawing.Image image;

                    byte[] imageBytes;
                    if (fileName.EndsWith(".svg", true, CultureInfo.InvariantCulture))
                    {
                        // svg goes directly in DB without resize
                        string content = File.ReadAllText(fileName);
                        image = ImageManager.ConvertSvgToImage(content, 64);
                        imageBytes = Encoding.UTF8.GetBytes(content);
                    }
                    else
                    {
                        image = ImageManager.GetImage(Engine, fileName, 64);
                        imageBytes = GetImageBytes(image);
                    }
                    
                    // CustomImage = { ... } without new sets Image and ImageMD5 on the CustomImage
                    // object the Connection already holds rather than creating a new one.
                    Connection con = new Connection
                    {
                        ID = Guid.NewGuid(),
                        ConnectionType = ConnectionType.Image,
                        Name = Path.GetFileNameWithoutExtension(fileName),
                        CustomImage =
                        {
                            Image = imageBytes,
                            ImageMD5 = UnsafeEncryptionManager.CalculateMD5(imageBytes)
                        }
                    };

                    EntryImageFlowBoxChild child = new EntryImageFlowBoxChild(image, con);
                    flowImages.Add(child);

                    CustomImageManager.SaveImage(Engine, con, false);
                    // Hides the new tile if its name does not match the current search.
                    FilterImages();
                }
                catch (Exception ex)
                {
                    UIManager.ShowErrorMessage(MsgResources.ImageFormatIsNotSupported);
                    LogManager.LogDebug(ex);
                }
            });
        }

        private void OnButCollapse(object sender, EventArgs args)
        {
            tvFolders.CollapseAll();
        }

        private void OnButExpand(object sender, EventArgs args)
        {
            tvFolders.ExpandAll();
        }

        /// <summary>
        /// Rebuilds the folder tree from CustomImageManager.Images and keeps the previously
        /// selected folder by name. The selection handler is detached while the store is cleared
        /// and refilled, so that work does not trigger refreshes. When no image has a group,
        /// visible stays false and the tree and expand/collapse buttons are hidden.
        /// </summary>
        private void LoadFolders()
        {
            bool visible = false;

            TreeIter iter = TreeIter.Zero;
            string selectedName = null;

            try
            {
                selectedName = tvFolders.GetSelectedValue<string>();
                tvFolders.Selection.Changed -= new EventHandler(OnSelectedFolderChanged);

                storeFolders.Clear();
                // The root row carries the localized "All" label, which RefreshImages treats as no
                // folder filter.
                TreeIter root = storeFolders.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root).ToPixbuf(), UIResources.lblAll, null, true);

                foreach (Connection connection in CustomImageManager.Images)
                {
                    string group = connection.Group;
                    if (string.IsNullOrEmpty(group)) continue;

                    visible = true;

                    // Groups are backslash-separated paths, for example "A\B" splits into ["A",
                    // "B"], folder B under folder A.
                    string[] folders = group.Split('\\');
                    TreeIter parent = root;

                    foreach (string folder in folders)
                    {
                        parent = FindOrAddNode(parent, folder);
                    }
                }
            }
            finally
            {
                tvFolders.ExpandAll();
                tvFolders.Visible = visible;
                butCollapse.Visible = visible;
                butExpand.Visible = visible;

                // The former selection is restored by name: "All" goes to the first row and other
                // names go through GetNode. If the name is no longer found, iter stays Zero and
                // nothing is selected.
                if (selectedName == UIResources.lblAll) storeFolders.GetIterFirst(out iter);
                else if (!string.IsNullOrEmpty(selectedName)) iter = GetNode(selectedName);
                if (!iter.Equals(TreeIter.Zero)) tvFolders.Selection.SelectIter(iter);
                tvFolders.Selection.Changed += new EventHandler(OnSelectedFolderChanged);
            }
        }

        private void OnDelete(object sender, EventArgs args)
        {
            Connection connection = CurrentImage;
            if (connection == null) return;
            if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedImages)) return;

            // Removes the first selected tile, the same one CurrentImage returned, before deleting
            // the entry and refiltering.
            flowImages.Remove(flowImages.SelectedChildren[0]);
            CustomImageManager.DeleteImage(connection);
            FilterImages();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            Connection connection = CurrentImage;
            if (connection == null) return;

            // The dialog is prefilled from the entry, with its stored bytes decoded at size 64.
            EditEntryImageWindow window = new EditEntryImageWindow(Engine)
            {
                ImageName = connection.Name,
                Image = ImageManager.GetImageFromImageBytes(connection.CustomImage.Image, 64),
                ImageGroup = connection.Group
            };

            try
            {
                // Changes are applied only on Ok; any other response leaves the entry untouched,
                // and the finally block still disposes the dialog.
                if (window.Run() != (int)ResponseType.Ok) return;

                // can't just assign to connection.CustomImage.Image directly, because that makes the save operation believe the image is unchanged
                byte[] imageBytes = ImageManager.GetImageBytes(window.Image);

                connection.Name = window.ImageName;
                connection.CustomImage.Image = imageBytes;
                connection.CustomImage.ImageMD5 = UnsafeEncryptionManager.CalculateMD5(imageBytes);
                connection.Group = window.ImageGroup;

                // Updates the selected tile in place from the new values before saving;
                // RefreshImages(true) then rebuilds the tiles and the folder tree, so a changed
                // group appears in the tree.
                if (flowImages.SelectedChildren.Length > 0 && flowImages.SelectedChildren[0] is EntryImageFlowBoxChild entryImage)
                {
                    entryImage.Connection = connection;
                    entryImage.Name = connection.Name;
                    entryImage.Image = (Daldevel.Drawing.Image)new Pixbuf(imageBytes);
                }

                CustomImageManager.SaveImage(Engine, connection, false);
                RefreshImages(true);
            }
            finally
            {
                window.Dispose();
            }
        }

        private void OnImageSelectionChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshImages(true);
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            FilterImages();
        }

        /// <summary>
        /// Clears all tiles and, when checkOnline is set, refreshes the global repositories and
        /// rebuilds the folders, with the wait indicator hidden in finally even if the refresh
        /// throws. It then adds a tile for each global custom image whose bytes are not empty and
        /// applies the search filter.
        /// </summary>
        private void RefreshImages(bool checkOnline = false)
        {
            flowImages.ClearWidgets();

            if (checkOnline)
            {
                try
                {
                    UIManager.ShowWaitProgress(MsgResources.LoadingImages);

                    // fetch images from online repositories
                    GlobalConnectionManager.Refresh(Engine.GlobalEngine);
                    LoadFolders();    // refresh connection.Group list
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }
            }

            foreach (Connection connection in Engine.GlobalCustomImages)
            {
                if (connection.CustomImage.Image.IsNullOrEmpty()) continue;

                string selectedFolder = tvFolders.GetSelectedValue<string>();
                // Only the last segment of the group path is compared with the selected folder. A
                // group of "A\B" shows under folder B, including any other folder named B, but not
                // under A. A null group becomes "", which never equals a selected folder name, so
                // ungrouped images appear only under All or when nothing is selected.
                if (!string.IsNullOrEmpty(selectedFolder) && selectedFolder != UIResources.lblAll)
                {
                    string[] folders = (connection.Group ?? string.Empty).Split('\\');
                    string folder = folders[folders.Length - 1];

                    if (folder != selectedFolder) continue;
                }

                EntryImageFlowBoxChild child = new EntryImageFlowBoxChild(ImageManager.GetImageFromImageBytes(connection.CustomImage.Image, 64), connection);
                flowImages.Add(child);
            }

            FilterImages();
        }

        private void OnSelectedFolderChanged(object sender, EventArgs args)
        {
            SetControlStates();
            // Calls RefreshImages without the online check, so switching folders does not refetch
            // repositories.
            RefreshImages();
        }

        private void SetControlStates()
        {
            // Edit and Delete are enabled only while an image tile is selected.
            butEdit.Sensitive = butDelete.Sensitive = (CurrentImage != null);
        }
    }
}
