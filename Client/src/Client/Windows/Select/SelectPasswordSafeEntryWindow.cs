/*
 * Browses the entries of a Password Safe database file as a folder tree and returns the UUID and
 * name of the chosen entry. The constructor clicks the refresh button, so the first load runs
 * through the same handler as a manual refresh. That handler opens a new PasswordSafeReader, reads
 * its UUID-to-path pairs and calls RefreshTree. RefreshTree adds a root row named after the file
 * and places each entry whose name matches the search under folder rows built from its path. The
 * caller can then read PasswordSafeReader, PasswordSafeUuid and PasswordSafeName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectPasswordSafeEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Row columns in AppendValues order: display name, icon, UUID; folder and root rows store
        /// null for the UUID.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        private const int MODEL_COLUMN_UUID = 2;

        #pragma warning disable CS0649
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView treePasswordSafe;
        [Builder.Object] private readonly TreeStore storePasswordSafe;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;
        #pragma warning restore CS0649

        private readonly string database;
        /// <summary>
        /// Key is the entry UUID and Value its path, split below into a directory part and a name.
        /// </summary>
        private KeyValuePair<string, string>[] itemKeyValuePairs;

        public SelectPasswordSafeEntryWindow(string database)
            : this(database, BuilderHelper.CreateBuilder(GetThisCallerString()))
        {
        }

        private SelectPasswordSafeEntryWindow(string database, Builder builder)
            : base(builder.GetRawOwnedObject("SelectPasswordSafeEntryWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            
            this.database = database;
            // Clicking the button loads the file through OnRefresh, assuming the builder connects
            // that handler to the button.
            this.butRefresh.Click();
        }
        
        /// <summary>
        /// Replaced on every refresh, so it reflects the last read of the file.
        /// </summary>
        public PasswordSafeReader PasswordSafeReader { get; private set; }

        public string PasswordSafeUuid
        {
            get
            {
                // Returns an empty string when nothing is selected; folder rows return null, and
                // the OK check treats both as no selection.
                if (!this.treePasswordSafe.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return string.Empty;
                }

                return (string)model.GetValue(iter, MODEL_COLUMN_UUID);
            }
        }

        public string PasswordSafeName
        {
            get
            {
                if (!this.treePasswordSafe.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return string.Empty;
                }

                return (string)model.GetValue(iter, MODEL_COLUMN_NAME);
            }
        }

        private void RefreshTree()
        {
            this.storePasswordSafe.Clear();

            // The root row is added even when there are no entries, so the tree is never empty.
            TreeIter rootNode = this.storePasswordSafe.AppendValues(System.IO.Path.GetFileNameWithoutExtension(this.database),
                                                                    ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.Medium).ToPixbuf(),
                                                                    null);

            if (this.itemKeyValuePairs == null || this.itemKeyValuePairs.Length == 0)
            {
                return;
            }

            foreach (KeyValuePair<string, string> itemKeyValuePair in this.itemKeyValuePairs)
            {
                string name = FileManager.GetFileName(itemKeyValuePair.Value),
                       directory = FileManager.GetDirectoryName(itemKeyValuePair.Value),
                       uuid = itemKeyValuePair.Key;

                // Only the entry name is searched, case-insensitively through ToUpper; folders are
                // created on demand, so a folder appears only if some entry under it matches.
                if (name.ToUpper().Contains(this.txtSearch.Text.ToUpper()))
                {
                    TreeIter entryNode = this.GetEntryNode(directory, rootNode);
                    this.storePasswordSafe.AppendValues(entryNode, name,
                        ImageResources.GetSvgSmallImage(SvgNames.Credentials, ImagePaletteType.LightWithDarkBlueAccent).ToPixbuf(), uuid);
                }
            }
            
            this.treePasswordSafe.ExpandAll();
        }

        /// <summary>
        /// Walks or creates one folder row per path segment under rootNode and returns the deepest
        /// one. For example, "Work\Mail" ends at root &gt; Work &gt; Mail, reusing existing rows.
        /// </summary>
        private TreeIter GetEntryNode(string directory, TreeIter rootNode)
        {
            // Splits on backslashes and drops empty segments, so leading or doubled separators add
            // no blank folders; an empty directory returns rootNode.
            var stackDirectory = new Queue<string>(directory.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
            TreeIter currentNode = rootNode;

            foreach (string dir in stackDirectory)
            {
                // A node with no children cannot already contain the segment, so a new folder row
                // is added without searching.
                if (!this.storePasswordSafe.IterHasChild(currentNode))
                {
                    currentNode = this.storePasswordSafe.AppendValues(currentNode, dir,
                        ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.Medium).ToPixbuf(), null);
                }
                else
                {
                    this.storePasswordSafe.IterChildren(out TreeIter childNode, currentNode);
                    bool isFound;

                    do
                    {
                        // Compares sibling names in column 0 exactly and case-sensitively,
                        // stopping at the first match or the last sibling.
                        isFound = (this.storePasswordSafe.GetValue(childNode, 0)?.ToString() ?? string.Empty).Equals(dir);
                    }
                    while (isFound == false && this.storePasswordSafe.IterNext(ref childNode));

                    if (isFound)
                    {
                        currentNode = childNode;
                    }
                    else
                    {
                        currentNode = this.storePasswordSafe.AppendValues(currentNode, dir,
                            ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.Medium).ToPixbuf(), null);
                    }
                }
            }

            return currentNode;
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            // A new reader on each refresh rereads the database file from disk.
            this.PasswordSafeReader = new PasswordSafeReader(this.database);
            this.itemKeyValuePairs = this.PasswordSafeReader.GetEntries();

            this.RefreshTree();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            this.RefreshTree();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // Enables OK only for entry rows, since folder and root rows have no UUID.
            this.butOk.Sensitive = !string.IsNullOrEmpty(PasswordSafeUuid);
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}
