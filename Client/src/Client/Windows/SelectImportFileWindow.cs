/*
 * Modal dialog that builds a list of files to import and chooses whether they go into the root or
 * into the current folder. Files are added through a multi-select open panel and removed one
 * selected row at a time. FilesList reads them back from the store in row order. The folder option
 * can only be chosen when a non-empty folder name was given, and SelectedFolder is empty unless
 * that option is active.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class SelectImportFileWindow : BaseModalDialog
    {
        [Builder.Object] readonly RadioButton radImportInRoot;
        [Builder.Object] readonly RadioButton radImportInFolder;
        [Builder.Object] readonly Label lblFolderName;
        [Builder.Object] readonly Button butRemove;
        [Builder.Object] readonly TreeView treeImports;
        [Builder.Object] readonly ListStore storeImports;

        public SelectImportFileWindow(string currentFolder) : this(BuilderHelper.CreateBuilder())
        {
            // Set after the builder constructor has cleared the label, which also enables or
            // disables the folder option.
            CurrentFolder = currentFolder;

            if (!string.IsNullOrEmpty(CurrentFolder))
            {
                radImportInFolder.Active = true;
            }
        }

        SelectImportFileWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectImportFileWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Starts empty so CurrentFolder reads as empty until the public constructor sets it.
            lblFolderName.Text = string.Empty;
        }

        public string[] FilesList
        {
            get
            {
                var files = new System.Collections.Generic.List<string>();

                // Collects column 0 of every row; returning false keeps Foreach going to the end.
                storeImports.Foreach((model, path, iter) =>
                {
                    files.Add((string) model.GetValue(iter, 0));
                    return false;
                });

                return files.ToArray();
            }
        }

        public string SelectedFolder
        {
            get
            {
                if (!radImportInFolder.Active)
                {
                    return string.Empty;
                }

                return CurrentFolder;
            }
        }

        public string[] ImportFilter { get; set; }
        public string FileChooserStartingDirectory { get; set; }

        string CurrentFolder
        {
            get => lblFolderName.Text;
            set
            {
                lblFolderName.Text = value;
                radImportInFolder.Sensitive = !string.IsNullOrEmpty(value);
            }
        }

        void OnAdd(object sender, System.EventArgs args)
        {
            // Falls back to the application's import filter only when none was set.
            ImportFilter ??= ApplicationManager.Descriptor.ImportFilter;

            UIManager.ShowOpenPanel(ImportFilter, true, filenames =>
            {
                if (filenames.IsNullOrEmpty())
                {
                    return;
                }

                // Each chosen path is appended as a new row, even if it is already listed.
                filenames.ForEach(f => { storeImports.AppendValues(f); });

            }, FileChooserStartingDirectory);
        }

        void OnRemove(object sender, System.EventArgs args)
        {
            if (!treeImports.Selection.GetSelected(out var iter))
            {
                return;
            }

            storeImports.Remove(ref iter);
        }

        void OnSelectionChange(object sender, System.EventArgs args)
        {
            // Remove is enabled only while a row is selected.
            butRemove.Sensitive = treeImports.Selection.GetSelected(out _);
        }
    }
}
