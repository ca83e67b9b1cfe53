/*
 * Runs a modal editor over the configured data sources. Rows in a tree list hold working copies,
 * and add, duplicate, edit, import and delete change only those rows, while a combo box built from
 * the same rows picks the default source. Selecting a row refreshes the button states and replaces
 * the right-hand pane with a view built for that source. The modified flag decides whether
 * cancelling asks first, and a separate list records which rows were edited and accepted. Only
 * OnOK calls Save, which marks the default, clears dirty offline caches, writes clones of every
 * row and the start-up choice into the options, and saves both option sets.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using Client.Views.DataSources;
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit = Daldevel.RemoteDesktopManager.Properties.UIResources;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;

namespace Client.Windows
{
    public class DataSourceOptionsWindow : BaseModalDialog
    {
        /// <summary>
        /// Combo rows are appended as (name, value), so the display text sits at index 0 and the
        /// object or enum read back by the getters and Save sits at index 1.
        /// </summary>
        private const int COMBO_COLUMN_NAME = 0;
        private const int COMBO_COLUMN_VALUE = 1;

        /// <summary>
        /// Tree rows are appended as (large image, lock icon, name, data source), so the name is
        /// column 2 and the source object is column 3; changing the AppendValues order breaks both
        /// constants.
        /// </summary>
        private const int TREE_COLUMN_NAME = 2;
        private const int TREE_COLUMN_DATASOURCE = 3;

        /// <summary>
        /// Sources accepted in OnEdit. On a cancelled edit the entry is swapped for the restored
        /// copy so it keeps matching the object now stored in the row, and OnOK tests the selected
        /// row against this list.
        /// </summary>
        private readonly List<BaseConnectionDataSource> modifiedDataSources = new List<BaseConnectionDataSource>();

        [Builder.Object] private readonly Image imgLockUnlock;
        [Builder.Object] private readonly TreeView dataSourceList;
        [Builder.Object] private readonly Paned splitView;

        [Builder.Object] private readonly ComboBox cbOnStartup;
        [Builder.Object] private readonly ComboBox cbDefaultDataSource;

        [Builder.Object] private readonly Button butAdd;
        [Builder.Object] private readonly Button butDelete;
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butDuplicate;
        [Builder.Object] private readonly Button butLock;
        [Builder.Object] private readonly Button butImport;
        [Builder.Object] private readonly Button butExport;

        private readonly bool originalReOpenDataSource;
        /// <summary>
        /// Set by every add, duplicate, edit, delete and import. It makes OnCancel ask before
        /// discarding changes, and Save clears it.
        /// </summary>
        private bool modified;

        public DataSourceOptionsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Rows store Clone() of each managed source, so edits in this dialog never touch the
        /// live objects directly. If the model is not a ListStore, no row is added and the iter
        /// falls back to TreeIter.Zero.
        /// </summary>
        private DataSourceOptionsWindow(Builder builder) : base(builder.GetRawOwnedObject("DataSourceOptionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            ListStore list = this.dataSourceList.Model as ListStore;

            foreach (var dataSource in DataSourceManager.DataSources)
            {
                Gdk.Pixbuf icon = string.IsNullOrEmpty(dataSource.LockUICode)
                    ? ImageResources.GetSvgSmallImage(SvgNames.Unlock, ImagePaletteType.Dark)
                    : ImageResources.GetSvgSmallImage(SvgNames.Lock, ImagePaletteType.Dark);

                // A source with an empty LockUICode gets the Unlock icon in column 1 and any other
                // source gets the Lock icon.
                var iter = list?.AppendValues(dataSource.ImageLarge.ToPixbuf(), icon, dataSource.Name, dataSource.Clone()) ?? TreeIter.Zero;

                // Compares against the live managed object, not the clone put in the row, so the
                // currently connected source starts selected.
                if (dataSource == ConnectionManager.DataSource)
                {
                    this.dataSourceList.Selection.SelectIter(iter);
                }
            }

            this.LoadComboBoxDefaultDataSource();

            this.originalReOpenDataSource = OptionManager.Options.ReOpenLastDatasource;

            // The active item mirrors the stored options: ReOpenLast if ReOpenLastDatasource is
            // set, otherwise Prompt if PromptDataSourceOnStartUp is set, otherwise UseSpecific.
            // Example: both flags false selects UseSpecific.
            WidgetUtils.PopulateLocalized<DataSourceStartUpType>(this.cbOnStartup, value => value == (OptionManager.Options.ReOpenLastDatasource
                                                     ? DataSourceStartUpType.ReOpenLast
                                                     : OptionManager.Options.PromptDataSourceOnStartUp
                                                     ? DataSourceStartUpType.Prompt
                                                     : DataSourceStartUpType.UseSpecific));
        }

        /// <summary>
        /// Reads column 3 of the selected row; callers use null checks for the case where nothing
        /// is selected.
        /// </summary>
        public BaseConnectionDataSource CurrentDataSource => WidgetUtils.GetSelectedValue<BaseConnectionDataSource>(this.dataSourceList, TREE_COLUMN_DATASOURCE);

        public string CurrentDataSourceId
        {
            get => this.CurrentDataSource?.IDString;
            // Selects and scrolls to the first row whose ID matches, ignoring case; returning true
            // from the delegate ends the Foreach walk at that row. A null or unmatched ID leaves
            // the selection as it was.
            set
            {
                if (value == null)
                    return;

                dataSourceList.Model.Foreach(delegate (ITreeModel model, TreePath _, TreeIter iter)
                {
                    if (model.GetValue(iter, TREE_COLUMN_DATASOURCE) is not BaseConnectionDataSource dataSource || string.Equals(dataSource.IDString, value, StringComparison.OrdinalIgnoreCase) == false)
                        return false;

                    dataSourceList.Selection.SelectIter(iter);

                    WidgetUtils.ScrollToIter(this.dataSourceList, iter);

                    return true;
                });
            }
        }

        /// <summary>
        /// Set in OnOK: true when the row selected at OK time was edited and accepted during this
        /// session.
        /// </summary>
        public bool IsModifiedDataSourceSelected { get; private set; }

        private DataSourceStartUpType CurrentDataSourceStartUpType
        {
            get
            {
                // Falls back to UseSpecific when the combo has no active item.
                return this.cbOnStartup.GetActiveIter(out TreeIter iter)
                    ? (DataSourceStartUpType)this.cbOnStartup.Model?.GetValue(iter, COMBO_COLUMN_VALUE)
                    : DataSourceStartUpType.UseSpecific;
            }
        }

        private BaseConnectionDataSource CurrentDefaultDataSource
        {
            get
            {
                return this.cbDefaultDataSource.GetActiveIter(out TreeIter iter)
                    ? (BaseConnectionDataSource)this.cbDefaultDataSource.Model?.GetValue(iter, COMBO_COLUMN_VALUE)
                    : null;
            }

            set
            {
                // In the Foreach delegate, false continues the walk and true stops it. A row
                // holding no data source stops the walk without selecting anything, and a null
                // value matches no row.
                this.cbDefaultDataSource.Model.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
                {
                    if (model.GetValue(iter, COMBO_COLUMN_VALUE) is not BaseConnectionDataSource dataSource)
                        return true;

                    if (dataSource != value)
                        return false;

                    this.cbDefaultDataSource.SetActiveIter(iter);
                    return true;
                });
            }
        }

        public BaseConnectionDataSource[] DataSources
        {
            // Collects column 3 of every row in order, returning an empty array when the model is
            // not a ListStore or has no rows. SetDefaultDataSource changes IsDefault through the
            // objects returned here.
            get
            {
                List<BaseConnectionDataSource> result = new List<BaseConnectionDataSource>();

                ListStore list = this.dataSourceList.Model as ListStore;
                TreeIter iter = TreeIter.Zero;

                if (list?.GetIterFirst(out iter) != true)
                    return result.ToArray();

                do
                {
                    result.Add((BaseConnectionDataSource)list.GetValue(iter, TREE_COLUMN_DATASOURCE));
                }
                while (list.IterNext(ref iter));

                return result.ToArray();
            }
        }

        /// <summary>
        /// Unlike the constructor and import, appends the given object itself rather than a clone.
        /// It then selects the new row, rebuilds the default combo so the source can be chosen, and
        /// marks the dialog modified.
        /// </summary>
        private void AddDataSource(BaseConnectionDataSource dataSource)
        {
            ListStore list = this.dataSourceList.Model as ListStore;

            if (list == null)
                return;

            Gdk.Pixbuf icon = string.IsNullOrEmpty(dataSource.LockUICode)
                ? ImageResources.GetSvgSmallImage(SvgNames.Unlock, ImagePaletteType.Dark)
                : ImageResources.GetSvgSmallImage(SvgNames.Lock, ImagePaletteType.Dark);

            var iter = list.AppendValues(dataSource.ImageLarge.ToPixbuf(), icon, dataSource.Name, dataSource);
            this.dataSourceList.Selection.SelectIter(iter);
            this.LoadComboBoxDefaultDataSource();

            this.modified = true;
        }

        /// <summary>
        /// Rebuilds the default combo from the current rows. SetActiveIter runs for each source
        /// flagged IsDefault, so the last flagged one wins. When none is flagged the combo falls
        /// back to the selected row, and stays without an active item when nothing is selected.
        /// </summary>
        private void LoadComboBoxDefaultDataSource()
        {
            ListStore list = this.cbDefaultDataSource.Model as ListStore;

            if (list == null)
                return;

            list.Clear();

            foreach (BaseConnectionDataSource dataSource in this.DataSources)
            {
                TreeIter iter = list.AppendValues(dataSource.Name, dataSource);

                if (dataSource.IsDefault == true)
                    this.cbDefaultDataSource.SetActiveIter(iter);
            }

            if (this.CurrentDefaultDataSource == null)
                this.CurrentDefaultDataSource = this.CurrentDataSource;
        }

        private void SetControlStates()
        {
            BaseConnectionDataSource source = this.CurrentDataSource;
            // isLocked is true only when a row is selected and its LockUICode is empty. Edit and
            // Duplicate also need the source not to be removed, Delete needs only isLocked, and
            // Export needs just a selection.
            var isLocked = source?.LockUICode.IsNullOrEmpty() == true;
            var isRemoved = source?.IsRemoved == true;

            this.butEdit.Sensitive = isLocked && !isRemoved;
            this.butDelete.Sensitive = isLocked;
            this.butExport.Sensitive = source != null;
            this.butDuplicate.Sensitive = isLocked && !isRemoved;
        }

        /// <summary>
        /// Clears IsDefault on every row. Then, only for the UseSpecific start-up type with a
        /// chosen default, it sets IsDefault on the rows whose ID equals the combo's choice.
        /// Example: rows A, B and C with B chosen leaves only B flagged; with Prompt or ReOpenLast
        /// no row is flagged.
        /// </summary>
        private void SetDefaultDataSource()
        {
            foreach (BaseConnectionDataSource dataSource in this.DataSources)
            {
                dataSource.IsDefault = false;
            }

            if (this.CurrentDataSourceStartUpType != DataSourceStartUpType.UseSpecific)
                return;

            BaseConnectionDataSource defaultSource = this.CurrentDefaultDataSource;

            if (defaultSource == null)
                return;

            foreach (BaseConnectionDataSource dataSource in this.DataSources)
            {
                dataSource.IsDefault = (dataSource.ID == defaultSource.ID);
            }
        }

        private void OnAdd(object sender, EventArgs args)
        {
            var activeDataSource = ActionManager.NewDataSource(null);

            // A null result means creation was abandoned, so nothing is added.
            if (activeDataSource == null)
                return;

            this.AddDataSource(activeDataSource);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Asks only when something changed, and a "no" keeps the dialog open. Unlike OnOK,
            // this path disposes the dialog after responding.
            if (this.modified && !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToExitAndLooseYourChanges))
                return;

            this.Respond(ResponseType.Cancel);
            this.Dispose();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            // Keeps at least one source: with one row or none, delete does nothing.
            if (this.dataSourceList.Model.IterNChildren() <= 1)
                return;

            // The prompt names only the current row, while the loop below removes every selected
            // row.
            if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheDataSourceX, this.CurrentDataSource.Name)))
                return;

            ListStore list = this.dataSourceList.Model as ListStore;

            if (list != null)
            {
                foreach (TreePath path2del in this.dataSourceList.Selection.GetSelectedRows())
                {
                    if (path2del != null)
                    {
                        list.GetIter(out var iter, path2del);
                        list.Remove(ref iter);
                    }
                }

                // Rebuilds the combo so removed sources can no longer be picked as default.
                this.LoadComboBoxDefaultDataSource();
                this.modified = true;
            }
        }

        private void OnDuplicate(object sender, EventArgs args)
        {
            var activeDataSource = this.CurrentDataSource;

            if (activeDataSource == null)
                return;

            // A source that uses two-factor authentication must pass validation before it is
            // copied; a failed check cancels the duplicate.
            if (activeDataSource.DataSourceType != DataSourceType.None && activeDataSource.TwoFactorInfo != null && activeDataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                if (!Kernel.TwoFactorService.ValidateDataSourceMode(activeDataSource.Engine, activeDataSource.TwoFactorInfo))
                    return;
            }

            // The copy gets a fresh ID so it is a distinct source, is never the default, has its
            // credential and connection caches reset, and gets the localized copy suffix. Example:
            // "Main" becomes "Main - " followed by lblCopy.
            var copiedDataSource = activeDataSource.Clone();
            copiedDataSource.ID = Guid.NewGuid();
            copiedDataSource.Name += " - " + UIResources.lblCopy;
            copiedDataSource.IsDefault = false;
            copiedDataSource.ResetCredentialCache(true);
            copiedDataSource.ResetConnectionCache(activeDataSource.Engine);

            this.AddDataSource(copiedDataSource);
        }

        private void OnEdit(object sender, EventArgs args)
        {
            BaseConnectionDataSource dataSource = this.CurrentDataSource;

            // Same two-factor gate as OnDuplicate, checked before the editor opens.
            if (dataSource.DataSourceType != DataSourceType.None && dataSource.TwoFactorInfo != null && dataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                if (!Kernel.TwoFactorService.ValidateDataSourceMode(dataSource.Engine, dataSource.TwoFactorInfo))
                    return;
            }

            // The selection's model and iter are needed to write the results back into the row.
            if (!this.dataSourceList.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                return;

            using (var window = new DataSourceWindow(dataSource))
            {
                // Copy taken before Run so that a cancelled edit can put the unedited state back
                // into the row.
                var original = dataSource.Clone();

                if (window.Run() != (int)ResponseType.Ok)
                {
                    // On cancel the row gets the copy, and if this object was tracked as modified,
                    // the copy replaces it in modifiedDataSources.
                    model.SetValue(iter, TREE_COLUMN_DATASOURCE, original);
                    if (this.modifiedDataSources.Remove(dataSource))
                        this.modifiedDataSources.Add(original);
                    return;
                }
            }

            // On OK the object is tracked once. The name column and row value are refreshed, then
            // the selection handler runs again so the buttons and detail view show the edit.
            if (!this.modifiedDataSources.Contains(dataSource))
                this.modifiedDataSources.Add(dataSource);

            dataSource.ResetCredentialCache(true);

            model.SetValue(iter, TREE_COLUMN_NAME, dataSource.Name);
            model.SetValue(iter, TREE_COLUMN_DATASOURCE, dataSource);

            this.OnSelectionChanged(this, EventArgs.Empty);
            this.LoadComboBoxDefaultDataSource();

            this.modified = true;
        }

        private void OnExport(object sender, EventArgs args)
        {
            var dataSource = this.CurrentDataSource;

            // Same two-factor gate as OnDuplicate, checked before the save panel opens.
            if (dataSource.DataSourceType != DataSourceType.None && dataSource.TwoFactorInfo != null && dataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                if (!Kernel.TwoFactorService.ValidateDataSourceMode(dataSource.Engine, dataSource.TwoFactorInfo))
                    return;
            }


            // Suggests a file name built from the source name with the .rdd extension.
            var fileName = StringUtils.ToNotNullOrEmpty(dataSource.Name, "Datasource") + ".rdd";

            UIManager.ShowSavePanel(FilterConsts.RDD_FILTER, fileName, filePath =>
            {
                // An empty path means nothing was chosen; otherwise a clone of the source is
                // exported.
                if (string.IsNullOrEmpty(filePath))
                    return;

                Kernel.ImportExportService.ExportDataSource(filePath, dataSource.Clone());
            });
        }

        /// <summary>
        /// Each selected file may yield several sources. Every imported source gets a new ID and
        /// loses default status so it does not clash with existing rows, and the rows hold clones.
        /// Files yielding nothing are skipped, the last row appended from each file is selected,
        /// and the default combo is rebuilt once after all files.
        /// </summary>
        private void OnImport(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.RDD_FILTER, true, fileNames =>
            {
                if (fileNames.IsNullOrEmpty())
                    return;

                foreach (var fileName in fileNames)
                {
                    if (string.IsNullOrEmpty(fileName))
                        continue;

                    var dataSources = ImportExportManager.ImportDataSource(fileName);

                    if (dataSources.IsNullOrEmpty())
                        continue;

                    ListStore list = this.dataSourceList.Model as ListStore;
                    TreeIter iter = TreeIter.Zero;

                    foreach (var dataSource in dataSources)
                    {
                        dataSource.ID = Guid.NewGuid();
                        dataSource.IsDefault = false;

                        Gdk.Pixbuf icon = string.IsNullOrEmpty(dataSource.LockUICode)
                            ? ImageResources.GetSvgSmallImage(SvgNames.Unlock, ImagePaletteType.Dark)
                            : ImageResources.GetSvgSmallImage(SvgNames.Lock, ImagePaletteType.Dark);

                        iter = list?.AppendValues(
                            dataSource.ImageLarge.ToPixbuf(), icon, dataSource.Name, dataSource.Clone()) ?? TreeIter.Zero;
                    }

                    // iter stays Zero when the model is not a ListStore, and then nothing is
                    // selected.
                    if (!iter.Equals(TreeIter.Zero))
                    {
                        this.dataSourceList.Selection.SelectIter(iter);
                    }

                    this.modified = true;
                }


                this.LoadComboBoxDefaultDataSource();
            });
        }

        private void OnLockUnlock(object sender, EventArgs args)
        {
        }

        private void OnOK(object sender, EventArgs args)
        {
            // Read before Save. Hide is used rather than Dispose, so the dialog's properties stay
            // readable by the caller after Run returns.
            this.IsModifiedDataSourceSelected = this.modifiedDataSources.Contains(this.CurrentDataSource);
            Save();
            Respond(ResponseType.Ok);
            Hide();
        }

        private void Save()
        {
            // Must run before the clones below are made, so the saved copies carry the new
            // IsDefault flags.
            this.SetDefaultDataSource();

            List<BaseConnectionDataSource> dataSources = new List<BaseConnectionDataSource>();

            foreach (var dataSource in this.DataSources)
            {
                ClearOffline(dataSource);

                dataSources.Add(dataSource.Clone());
            }

            // Replaces the stored list entirely, so deleted rows drop out of the options.
            OptionManager.OptionSensitive.DataSourceListClear();
            OptionManager.OptionSensitive.AddRange(dataSources);

            var startupType = WidgetUtils.GetSelectedValue<DataSourceStartUpType>(this.cbOnStartup, COMBO_COLUMN_VALUE);

            OptionManager.Options.ReOpenLastDatasource = startupType == DataSourceStartUpType.ReOpenLast;
            OptionManager.Options.PromptDataSourceOnStartUp = startupType == DataSourceStartUpType.Prompt;

            // Encryption keys are updated only for Local sources, taken from the row objects
            // rather than from the saved clones.
            OptionManager.OptionSensitive.UpdateDataSourceEncryptionkeys(DataSources.Where(d => d.DataSourceType == DataSourceType.Local));

            // Clears the offline cache only when it is dirty. The flag stays set when ClearCache
            // returns false, and because this runs before cloning, the saved clone records whether
            // clearing worked.
            void ClearOffline(BaseConnectionDataSource dataSource)
            {
                if (dataSource.IsOfflineCacheDirty == false)
                    return;
                dataSource.IsOfflineCacheDirty = !OfflineManager.ClearCache(dataSource, null);
            }

            // Both the general and the sensitive option sets are written, then modified is
            // cleared.
            OptionManager.SaveOptions(true);
            OptionManager.SaveOptionsSensitive();

            this.modified = false;
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Button states update even with no selection; the lock image and the right pane
            // change only when a row is selected.
            this.SetControlStates();

            var dataSource = this.CurrentDataSource;

            if (dataSource == null)
                return;

            this.imgLockUnlock.Pixbuf = string.IsNullOrEmpty(dataSource.LockUICode)
                ? ImageResources.GetSvgSmallImage(SvgNames.Lock, ImagePaletteType.Dark)
                : ImageResources.GetSvgSmallImage(SvgNames.Unlock, ImagePaletteType.Dark);

            var view = DataSourceConnectionFactory.CreateView(dataSource, true);

            // A Paned holds a single second child, so the previous view is removed and disposed
            // before the new one is added.
            if (this.splitView.Child2 != null)
            {
                Widget child2 = this.splitView.Child2;
                this.splitView.Remove(child2);
                child2.Dispose();
            }

            // The factory may return null, and then an empty visible Box fills the pane.
            this.splitView.Add2((Widget)view ?? new Box(Orientation.Horizontal, 0) { Visible = true });
        }

        private void OnStartUpChanged(object sender, EventArgs args)
        {
            if (!this.cbOnStartup.GetActiveIter(out TreeIter iter))
                return;

            var value = (DataSourceStartUpType)((ListStore)this.cbOnStartup.Model).GetValue(iter, COMBO_COLUMN_VALUE);
            // The default-source combo shows only for UseSpecific, the only start-up type for
            // which SetDefaultDataSource uses it.
            this.cbDefaultDataSource.Visible = value == DataSourceStartUpType.UseSpecific;
        }
    }
}
