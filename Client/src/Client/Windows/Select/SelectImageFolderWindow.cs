/*
 * Shows the folder tree of custom images under a fixed "All" root, built from each image's group
 * path. LoadFolders walks each group's backslash-separated segments with FindOrAddNode, so groups
 * sharing a prefix share nodes: "A\B" and "A\C" give All, then A, then B and C. SelectedFolder
 * reads the selected row's value and maps the root to an empty string.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Gtk;
using UI = Client.Utils.UI;

namespace Client.Windows.Select
{
    public class SelectImageFolderWindow : BaseModalDialog
    {
        private const int TREEFOLDER_COLUMN_NAME = 1;
        private const int TREEFOLDER_COLUMN_TAG = 2;

        [UI] private readonly TreeStore storeFolders = null;
        [UI] private readonly TreeView tvFolders = null;

        public SelectImageFolderWindow() : this(BuilderHelper.CreateBuilder())
        {

        }

        private SelectImageFolderWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectImageFolderWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            LoadFolders();
        }

        public string SelectedFolder
        {
            get
            {
                // The root row's label is the lblAll text, so selecting the root maps to an empty
                // string.
                if (UIResources.lblAll.Equals(WidgetUtils.GetSelectedValue<string>(tvFolders, -1)))
                {
                    return string.Empty;
                }

                return WidgetUtils.GetSelectedValue<string>(tvFolders, -1);
            }
        }

        /// <summary>
        /// Appends a child row with only the icon and name columns set.
        /// </summary>
        private TreeIter AddNode(TreeIter parent, string group)
        {
            return storeFolders.AppendValues(parent,
                ImageResources.GroupRootSmall.ToPixbuf(), group);
        }

        /// <summary>
        /// Returns the direct child of parent whose name column equals nodeName under ordinal
        /// string equality, creating the child when none matches. The search is a linear scan of
        /// the siblings.
        /// </summary>
        private TreeIter FindOrAddNode(TreeIter parent, string nodeName)
        {
            if (storeFolders.IterChildren(out var child, parent))
            {
                do
                {
                    if (storeFolders.GetValue(child, TREEFOLDER_COLUMN_NAME) as string == nodeName)
                    {
                        return child;
                    }
                }
                while (storeFolders.IterNext(ref child));
            }

            return AddNode(parent, nodeName);
        }

        /// <summary>
        /// Walks the whole store depth first for the first row named nodeName, skipping the root
        /// row so the "All" label never matches; returning true from the callback stops the walk.
        /// Returns TreeIter.Zero when nothing matches, which is what NodeExist tests for.
        /// </summary>
        private TreeIter GetNode(string nodeName)
        {
            TreeIter node = TreeIter.Zero;

            storeFolders.Foreach((model, path, iter) =>
            {
                if (!model.GetIterFirst(out var rootIter))
                {
                    return false;
                }

                if (iter.Equals(rootIter)) { return false; }

                if (model.GetValue(iter, TREEFOLDER_COLUMN_NAME) as string != nodeName)
                {
                    return false;
                }

                node = iter;

                return true;
            });

            return node;
        }

        private void LoadFolders()
        {
            // The root row sets values in the later columns (an empty StringTag and true); group
            // nodes added by AddNode leave those columns unset.
            var all = storeFolders.AppendValues(ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblAll, new StringTag(string.Empty), true);

            var bShowFolder = false;

            tvFolders.Selection.GetSelected(out var selectedIter);

            foreach (var conn in CustomImageManager.Images)
            {
                if (string.IsNullOrEmpty(conn.Group)) { continue; }

                var groupName = conn.Group;

                if (string.IsNullOrEmpty(groupName)) { continue; }

                // The tree is shown only when at least one image has a non-empty group.
                bShowFolder = true;

                // Group paths are split on backslashes, e.g. "A\B\C" is folder C under B under A.
                var currentCenterIter = all;

                var nodeNames = groupName.Split('\\');

                foreach (var nodeName in nodeNames)
                {
                    currentCenterIter = FindOrAddNode(currentCenterIter, nodeName);
                }
            }

            tvFolders.ExpandAll();

            tvFolders.Visible = bShowFolder;

            tvFolders.Selection.SelectIter(selectedIter);
        }

        private bool NodeExist(string nodeName)
        {
            return !GetNode(nodeName).Equals(TreeIter.Zero);
        }


    }
}
