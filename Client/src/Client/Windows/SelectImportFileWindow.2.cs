/*
 * Runs a modal dialog that gathers file paths to import and chooses whether they go to the root or
 * to the current folder. The private constructor builds and translates the UI, then the public one
 * stores the folder in the label text. The folder option is enabled only when that folder is
 * non-empty, and it is pre-selected in that case. Paths are added through an open panel and
 * removed one at a time, and FilesList reads them back from the store's single column.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.Vnc.Linux;
using Client.Helpers;
using Client.Utils;
using Gtk;

namespace Client.Windows
{
    public class SelectImportFileWindow : BaseModalDialog
    {

        [Builder.Object] private readonly RadioButton radImportInRoot;
        [Builder.Object] private readonly RadioButton radImportInFolder;
        [Builder.Object] private readonly Label lblFolderName;
        [Builder.Object] private readonly Button butRemove;
        [Builder.Object] private readonly TreeView treeImports;
        [Builder.Object] private readonly ListStore storeImports;

        public SelectImportFileWindow(string currentFolder)
            : this(BuilderHelper.CreateBuilder())
        {
            CurrentFolder = currentFolder;

            if (!string.IsNullOrEmpty(CurrentFolder))
            {
                radImportInFolder.Active = true;
            }
        }

        private SelectImportFileWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectImportFileWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Cleared here so that an empty current folder leaves the label blank and the folder
            // option disabled.
            lblFolderName.Text = string.Empty;
        }

        /// <summary>
        /// Returns the paths in store order from column 0.
        /// </summary>
        public string[] FilesList
        {
            get
            {
                List<string> files = new List<string>();

                storeImports.Foreach((model, path, iter) =>
                {
                    files.Add((string)model.GetValue(iter, 0));
                    return false;
                });

                return files.ToArray();
            }
        }

        /// <summary>
        /// An empty string means the root was chosen.
        /// </summary>
        public string SelectedFolder => radImportInFolder.Active ? CurrentFolder : string.Empty;
        public string[] ImportFilter { get; set; }
        public string FileChooserStartingDirectory { get; set; }

        private string CurrentFolder
        {
            get => lblFolderName.Text;
            set
            {
                lblFolderName.Text = value;
                radImportInFolder.Sensitive = !string.IsNullOrEmpty(value);
            }
        }

        private void OnAdd(object sender, EventArgs args)
        {
            // The application's default filter is used only when no filter was set, and it is then
            // kept for later additions.
            ImportFilter ??= ApplicationManager.Descriptor.ImportFilter;

            UIManager.ShowOpenPanel(ImportFilter, true, filenames =>
            {
                // A cancelled or empty choice adds nothing.
                if (filenames.IsNullOrEmpty())
                {
                    return;
                }

                filenames.ForEach(f =>
                {
                    storeImports.AppendValues(f);
                });
            }, FileChooserStartingDirectory);
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if (treeImports.Selection.GetSelected(out var iter))
            {
                storeImports.Remove(ref iter);
            }
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // Remove is enabled only while a row is selected.
            butRemove.Sensitive = treeImports.Selection.GetSelected(out _);
        }

    }
}
