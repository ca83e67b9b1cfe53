using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The explorer's members that the blob storage view calls (EmbeddedAzureBlobStorageView), written from its calls: rows
    /// with their own icons under a named root, the context menu's items and the "Copy URL" item, the rows a menu opens
    /// on, a node's children listed again, the transfers' rows redrawn and the name prompts.
    /// </summary>
    public abstract partial class EmbeddedFileExplorerGenericView
    {
        private readonly Dictionary<string, Gdk.Pixbuf> customIcons = new Dictionary<string, Gdk.Pixbuf>();

        private MenuItem mnuCopyUrl;

        private Action<ItemData> mnuCopyUrlClicked;

        /// <summary>
        /// Raised by the context menu's "Copy URL" item, which shows once a view listens.
        /// </summary>
        public event Action<ItemData> MnuCopyUrlClicked
        {
            add
            {
                if (mnuCopyUrl == null)
                {
                    mnuCopyUrl = new MenuItem(UIResources.lblCopy + " URL") { Visible = true };
                    mnuCopyUrl.Activated += (sender, args) => mnuCopyUrlClicked?.Invoke(SelectedItems().FirstOrDefault());
                    mExplorer.Add(mnuCopyUrl);
                }

                mnuCopyUrlClicked += value;
            }
            remove => mnuCopyUrlClicked -= value;
        }

        /// <summary>
        /// Whether the view reports the bytes of its transfers as they go (the engines do; a view that only knows when a
        /// transfer ends doesn't).
        /// </summary>
        protected virtual bool SupportProgressUpdate => true;

        protected bool EnableSearchBox
        {
            get => cbSearch.Visible;
            set => cbSearch.Visible = value;
        }

        /// <summary>
        /// Whether the view shows a progress bar while it lists; set by the view.
        /// </summary>
        protected bool ShowProgressBar { get; set; }

        /// <summary>
        /// Set by the view while it lists a node being expanded.
        /// </summary>
        protected bool NodeExpanding { get; set; }

        /// <summary>
        /// The local folder the local files' pane shows.
        /// </summary>
        protected string LocalTreePath => localFiles.RootDirectory?.FullName;

        protected Menu MenuExtern => mExplorer;

        protected MenuItem MenuOpen => mnuOpen;

        protected MenuItem MenuRename => mnuRename;

        protected MenuItem MenuCut => mnuCut;

        protected MenuItem MenuNewFolder => mnuNewFolder;

        /// <summary>
        /// An icon that rows name by their CustomIconKey.
        /// </summary>
        protected void AddCustomIcon(Daldevel.Drawing.Image image, string key)
        {
            customIcons[key] = image.ToPixbuf();
        }

        /// <summary>
        /// The rows the context menu opened on: the tree's selection when it opened on the tree, else the list's.
        /// </summary>
        protected ItemData[] CurrentItemData(object source)
        {
            return source == tvTree ? tvTree.GetSelectedValues<ItemData>(VALUE_ID).ToArray() : SelectedItems();
        }

        /// <summary>
        /// A root named as given (not a path), with its own icon.
        /// </summary>
        protected void CreateRoot(string name, string iconKey)
        {
            var itemData = new ItemData
            {
                FullPath = name,
                Name = name,
                IsDirectory = true,
                IsRoot = true,
                CustomIconKey = iconKey
            };
            storeTree.Clear();
            root = storeTree.AppendValues(ItemImage(itemData), itemData.Name, itemData);
            itemData.Iter = root;
        }

        /// <summary>
        /// Removes the root's children.
        /// </summary>
        protected void ClearRoot()
        {
            if (!root.Equals(TreeIter.Zero))
            {
                ClearNode(((ItemData)storeTree.GetValue(root, VALUE_ID)).FullPath);
            }
        }

        protected void ExpandRoot()
        {
            if (!root.Equals(TreeIter.Zero))
            {
                tvTree.ExpandRow(storeTree.GetPath(root), false);
            }
        }

        /// <summary>
        /// Puts the given rows under the node of that path in place of its children; unless forced, only a node that was
        /// listed (no placeholder left) is listed again.
        /// </summary>
        protected void RefreshNode(ItemData[] items, string path, bool force)
        {
            var itr = FindTreeNode(path);
            if (itr.Equals(TreeIter.Zero))
            {
                return;
            }

            if (!force && storeTree.IterChildren(out var child, itr) && ((ItemData)storeTree.GetValue(child, VALUE_ID)).IsDummy)
            {
                return;
            }

            ClearNode(path);
            foreach (var item in items.OrderByDescending(x => x.IsDirectory).ThenBy(x => x.Name))
            {
                AddNode(item);
            }
        }

        /// <summary>
        /// Redraws the transfers' rows from their progress (completed or canceled as the view marked them).
        /// </summary>
        protected void RefreshTransfers()
        {
            storeTransfers.Foreach((model, _, currentIter) =>
            {
                var progress = (ItemTransferProgress)model.GetValue(currentIter, TRANSFER_VALUE_ID);
                storeTransfers.SetValue(currentIter, 2, progress.Percent);
                storeTransfers.SetValue(currentIter, 3, progress.Canceled ? UIResources.lblCanceled : progress.Completed ? string.Empty : progress.CurrentSpeed + " " + progress.EstimatedTime);
                return false;
            });
        }

        protected static string PromptForNewName()
        {
            return UIManager.ShowEntryPrompt(UIResources.lblNewName, ImageManager.DashboardApplicationLarge, UIResources.lblName);
        }

        /// <summary>
        /// Asks for the new name of a row, proposing the name given (the old one, or the one last refused).
        /// </summary>
        protected static string PromptForRename(string oldFilename, string proposedFilename)
        {
            return UIManager.ShowEntryPrompt($"{UIResources.lblRename} {oldFilename}", ImageManager.DashboardApplicationLarge, UIResources.lblNewName, proposedFilename);
        }

        private Gdk.Pixbuf ItemImage(ItemData itemData)
        {
            if (itemData.CustomIconKey != null && customIcons.TryGetValue(itemData.CustomIconKey, out var image))
            {
                return image;
            }

            return itemData.IsDirectory ? FolderImage() : FileImage();
        }
    }
}
