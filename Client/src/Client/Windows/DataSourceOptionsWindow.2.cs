/*
 * Shows the data sources in an editable list and lets the user add, duplicate, edit, delete,
 * import and export them, and choose what happens at startup. The list rows hold working objects:
 * clones at load and import, new objects from add and duplicate. Every list change ends by
 * rebuilding the default-data-source combo from those rows. Startup choices are written to
 * OptionManager.Options as soon as they change and are restored on cancel. On OK the chosen
 * default is stamped onto the row objects, and the dialog is hidden so a caller can read
 * DataSources, CurrentDataSource and IsModifiedDataSourceSelected.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.DataSources;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using View = Client.Views.DataSources;

namespace Client.Windows
{
    public class DataSourceOptionsWindow : BaseModalDialog
    {
        #region Constants

        /// <summary>
        /// Both combos store a display string in column 0 and the underlying value (enum or data
        /// source) in column 1.
        /// </summary>
        private const int COMBO_COLUMN_NAME = 0;
        private const int COMBO_COLUMN_VALUE = 1;
        /// <summary>
        /// Columns 0 and 1 of the list hold the data source image and the lock icon, so name and
        /// object sit at 2 and 3.
        /// </summary>
        private const int TREE_COLUMN_NAME = 2;
        private const int TREE_COLUMN_DATASOURCE = 3;

        #endregion

        #region Private Fields

        [Builder.Object] private readonly Image imgLockUnlock;
        [Builder.Object] private readonly TreeView dataSourceList;
        [Builder.Object] private readonly Paned splitView;
        [Builder.Object] private readonly ComboBox cbOnStartup, cbDefaultDataSource;
        [Builder.Object] private readonly Button butAdd, butDelete, butEdit, butDuplicate, butLock, butImport, butExport;

        /// <summary>
        /// Snapshots taken before OnStartUpChanged starts writing the live options, so OnCancel can
        /// restore them.
        /// </summary>
        private readonly bool originalReOpenDataSource;
        private readonly bool originalPromptDataSourceOnStartUp;
        /// <summary>
        /// Set by every add, delete, edit, duplicate or import; it decides whether OnCancel asks
        /// for confirmation.
        /// </summary>
        private bool modified;
        /// <summary>
        /// Holds the row objects that OnEdit closed with OK; OnOK checks the final selection
        /// against it.
        /// </summary>
        private readonly List<BaseConnectionDataSource> modifiedDataSources = new List<BaseConnectionDataSource>();
        #endregion

        #region Constructors

        public DataSourceOptionsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DataSourceOptionsWindow(Builder builder) : base(builder.GetRawOwnedObject("DataSourceOptionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // If the model is not a ListStore, no rows are added and every iter stays
            // TreeIter.Zero.
            var model = this.dataSourceList.Model as ListStore;

            foreach (var dataSource in DataSourceManager.DataSources)
            {
                var dataSourcePixbuf = string.IsNullOrEmpty(dataSource.LockUICode) ? ImageResources.RibbonUnlockSmall : ImageResources.RibbonLockSmall;

                // Rows hold clones, so edits in this dialog do not touch the manager's instances
                // until a caller reads DataSources.
                var iter = model?.AppendValues(dataSource.ImageLarge.ToPixbuf(), dataSourcePixbuf, dataSource.Name, dataSource.Clone()) ?? TreeIter.Zero;

                // The comparison uses the manager's original object rather than the clone, and it
                // selects the row that holds the active connection's data source.
                if (dataSource == ConnectionManager.DataSource)
                {
                    dataSourceList.Selection.SelectIter(iter);
                }
            }

            // Must run after the list is filled, because the combo is built from the DataSources
            // property.
            LoadComboBoxDefaultDataSource();

            originalReOpenDataSource = OptionManager.Options.ReOpenLastDatasource;
            originalPromptDataSourceOnStartUp = OptionManager.Options.PromptDataSourceOnStartUp;

            // The predicate picks the entry whose integer value is 1 when ReOpenLastDatasource is
            // set, 2 when only PromptDataSourceOnStartUp is set, and 0 otherwise.
            WidgetUtils.PopulateLocalized<DataSourceStartUpType>(this.cbOnStartup, value => (int)value == (OptionManager.Options.ReOpenLastDatasource ? 1 : (OptionManager.Options.PromptDataSourceOnStartUp ? 2 : 0)));
        }

        #endregion

        #region Properties

        public BaseConnectionDataSource CurrentDataSource => this.dataSourceList.GetSelectedValue<BaseConnectionDataSource>(TREE_COLUMN_DATASOURCE);
        public bool IsModifiedDataSourceSelected { get; private set; }

        /// <summary>
        /// With no active entry this yields 0, which SetDefaultDataSource treats like the entry
        /// that allows a default.
        /// </summary>
        private DataSourceStartUpType CurrentDataSourceStartUpType => this.cbOnStartup.GetActiveIter(out var iter) ? (DataSourceStartUpType)this.cbOnStartup.Model?.GetValue(iter, COMBO_COLUMN_VALUE) : 0;

        private BaseConnectionDataSource CurrentDefaultDataSource
        {
            get => this.cbDefaultDataSource.GetActiveIter(out var iter) ? (BaseConnectionDataSource)this.cbDefaultDataSource.Model?.GetValue(iter, COMBO_COLUMN_VALUE) : null;
            // Foreach stops when the callback returns true. A row without a data source value
            // stops the walk unmatched, a non-matching row continues, and the matching row is
            // activated and stops it. A null value activates nothing.
            set => this.cbDefaultDataSource.Model.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COMBO_COLUMN_VALUE) is BaseConnectionDataSource dataSource))
                {
                    return true;
                }

                if (dataSource != value)
                {
                    return false;
                }

                this.cbDefaultDataSource.SetActiveIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Walks the ListStore rows in order and returns the column-3 objects, or an empty array
        /// when the model is missing or empty.
        /// </summary>
        public BaseConnectionDataSource[] DataSources
        {
            get
            {
                var dataSources = new List<BaseConnectionDataSource>();

                var model = this.dataSourceList.Model as ListStore;
                var iter = TreeIter.Zero;

                if (model?.GetIterFirst(out iter) == true)
                {
                    do
                    {
                        dataSources.Add((BaseConnectionDataSource)model.GetValue(iter, TREE_COLUMN_DATASOURCE));
                    }
                    while (model.IterNext(ref iter));
                }

                return dataSources.ToArray();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Unlike the constructor and import, this appends the object itself rather than a clone,
        /// selects it, rebuilds the combo and marks the dialog modified.
        /// </summary>
        private void AddDataSource(BaseConnectionDataSource dataSource)
        {
            var model = this.dataSourceList.Model as ListStore;

            if (model == null)
            {
                return;
            }

            var dataSourcePixbuf = string.IsNullOrEmpty(dataSource.LockUICode) ? ImageResources.RibbonUnlockSmall : ImageResources.RibbonLockSmall;
            var iter = model.AppendValues(dataSource.ImageLarge.ToPixbuf(), dataSourcePixbuf, dataSource.Name, dataSource);

            this.dataSourceList.Selection.SelectIter(iter);

            LoadComboBoxDefaultDataSource();

            modified = true;
        }

        private void LoadComboBoxDefaultDataSource()
        {
            var model = this.cbDefaultDataSource.Model as ListStore;

            if (model == null)
            {
                return;
            }

            // Clearing drops the active entry, so the selection is rebuilt from the IsDefault
            // flags rather than from the user's previous combo choice.
            model.Clear();

            foreach (var dataSource in this.DataSources)
            {
                var iter = model.AppendValues(dataSource.Name, dataSource);
                // If several rows are flagged default, the last one appended stays active.
                if (dataSource.IsDefault)
                    cbDefaultDataSource.SetActiveIter(iter);
            }

            // Falls back to the list's selected row, and leaves the combo empty when nothing is
            // selected.
            if (CurrentDefaultDataSource == null)
            {
                CurrentDefaultDataSource = CurrentDataSource;
            }
        }

        /// <summary>
        /// Locked sources (non-empty LockUICode) can only be exported. Removed ones can still be
        /// deleted but not edited or duplicated.
        /// </summary>
        private void SetControlStates()
        {
            var dataSource = CurrentDataSource;
            var canEdit = dataSource != null && string.IsNullOrEmpty(dataSource.LockUICode);
            var isRemoved = dataSource != null && dataSource.IsRemoved;

            this.butEdit.Sensitive = canEdit && !isRemoved;
            this.butDelete.Sensitive = canEdit;
            this.butExport.Sensitive = dataSource != null;
            this.butDuplicate.Sensitive = canEdit && !isRemoved;
        }

        /// <summary>
        /// Every row is cleared first, so at most one row ends up flagged, and none unless the
        /// startup type is 0 and the combo has an entry.
        /// </summary>
        private void SetDefaultDataSource()
        {
            foreach (var dataSource in this.DataSources)
            {
                dataSource.IsDefault = false;
            }

            if (CurrentDataSourceStartUpType != 0)
            {
                return;
            }

            var defaultDataSource = CurrentDefaultDataSource;

            if (defaultDataSource == null)
            {
                return;
            }

            foreach (var dataSource in this.DataSources)
            {
                // Matches by ID rather than reference, so the flag lands on the row whose ID
                // equals the combo's choice.
                dataSource.IsDefault = dataSource.ID == defaultDataSource.ID;
            }
        }

        #endregion

        #region Event Handlers

        private void OnAdd(object sender, EventArgs args)
        {
            // A null result means nothing was created, and the list is left untouched.
            var newDataSource = ActionManager.NewDataSource(null);

            if (newDataSource == null)
            {
                return;
            }

            this.AddDataSource(newDataSource);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            if (this.modified)
            {
                if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToExitAndLooseYourChanges))
                {
                    return;
                }
            }

            // Revert both flags set in OnStartUpChanged.
            OptionManager.Options.ReOpenLastDatasource = this.originalReOpenDataSource;
            OptionManager.Options.PromptDataSourceOnStartUp = this.originalPromptDataSourceOnStartUp;

            this.Respond(ResponseType.Cancel);
            // Cancel disposes the dialog, whereas OK only hides it.
            this.Dispose();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            // Don't allow removing all data sources.
            if (dataSourceList.Model.IterNChildren() <= 1)
            {
                return;
            }

            if (!UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.DoYouReallyWantToDeleteTheDataSourceX, CurrentDataSource.Name)))
            {
                return;
            }

            // Selected paths are read before any removal. The combo is rebuilt afterwards so it no
            // longer offers deleted rows.
            if (this.dataSourceList.Model is ListStore model)
            {
                foreach (TreePath path in dataSourceList.Selection.GetSelectedRows())
                {
                    if (path != null)
                    {
                        model.GetIter(out TreeIter treeIter, path);
                        model.Remove(ref treeIter);
                    }
                }

                LoadComboBoxDefaultDataSource();

                modified = true;
            }
        }

        private void OnDuplicate(object sender, EventArgs args)
        {
            var selectedDataSource = CurrentDataSource;

            if (selectedDataSource == null)
            {
                return;
            }

            // Non-Lab sources with two-factor authentication enabled must pass validation before
            // being copied; edit and export use the same gate.
            if (selectedDataSource.DataSourceType != DataSourceType.Lab && selectedDataSource.TwoFactorInfo != null && selectedDataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                if (!TwoFactorService.ValidateDataSourceMode(selectedDataSource.TwoFactorInfo, selectedDataSource))
                {
                    return;
                }
            }

            // The copy gets a fresh ID so it never collides with its source in
            // SetDefaultDataSource's ID match. It cannot inherit the default flag.
            var control = selectedDataSource.Clone();

            control.ID = Guid.NewGuid();
            // For example "Main" becomes "Main - " followed by the localized copy label.
            control.Name += " - " + UIResources.lblCopy;
            control.IsDefault = false;

            // Cached credentials and connection state are reset so the copy does not reuse the
            // source's session data.
            control.ResetCredentialCache(true);
            control.ResetConnectionCache(null);

            this.AddDataSource(control);
        }

        private void OnEdit(object sender, EventArgs args)
        {
            var selectedDataSource = CurrentDataSource;

            if (selectedDataSource.DataSourceType != DataSourceType.Lab && selectedDataSource.TwoFactorInfo != null && selectedDataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                if (!TwoFactorService.ValidateDataSourceMode(selectedDataSource.TwoFactorInfo, selectedDataSource))
                {
                    return;
                }
            }

            if (!dataSourceList.Selection.GetSelected(out var model, out var iter))
            {
                return;
            }

            var control = new DataSourceWindow(selectedDataSource);
            // The snapshot is taken before Run, so it holds the state from before the dialog.
            // Putting it back in the row on a non-OK result reverts any change the dialog made to
            // the selected object.
            var data = selectedDataSource.Clone();


            using (control)
            {
                if (control.Run() != (int)ResponseType.Ok)
                {
                    model.SetValue(iter, TREE_COLUMN_DATASOURCE, data);
                    // Tracking follows whichever object now sits in the row, so a previously
                    // edited source stays marked after a cancelled second edit.
                    if (modifiedDataSources.Remove(selectedDataSource))
                    {
                        modifiedDataSources.Add(data);
                    }
                    return;
                }
            }

            // Track data sources that were actually edited.
            if (!modifiedDataSources.Contains(selectedDataSource))
            {
                modifiedDataSources.Add(selectedDataSource);
            }

            // Credentials are re-fetched after an edit, since connection settings may have
            // changed.
            selectedDataSource.ResetCredentialCache(true);

            model.SetValue(iter, TREE_COLUMN_NAME, selectedDataSource.Name);
            model.SetValue(iter, TREE_COLUMN_DATASOURCE, selectedDataSource);

            // Re-running the selection handler refreshes button states, the lock image and the
            // detail pane for the edited object.
            OnSelectionChanged(this, EventArgs.Empty);
            LoadComboBoxDefaultDataSource();

            modified = true;
        }

        private void OnExport(object sender, EventArgs args)
        {
            var dataSource = CurrentDataSource;

            if (dataSource.DataSourceType != DataSourceType.Lab && dataSource.TwoFactorInfo != null && dataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
            {
                if (!TwoFactorService.ValidateDataSourceMode(dataSource.TwoFactorInfo, dataSource))
                {
                    return;
                }
            }

			// For example a source named "Lab" suggests "Lab.rdd".
			var fileName = StringUtils.ToNotNullOrEmpty(dataSource.Name, "Datasource") + ".rdd";

			UIManager.ShowSavePanel(FilterConsts.RDD_FILTER, fileName, (filePath) =>
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // The save panel reports its result through the callback; an empty path means no
                // file was chosen.
                ImportExportService.ExportDataSource(filePath, dataSource.Clone());
            });
        }

        private void OnImport(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.RDD_FILTER, true, (fileNames) =>
            {
                if (ArrayUtils.IsNullOrEmpty(fileNames))
                {
                    return;
                }

                foreach (string filePath in fileNames)
                {
                    if (string.IsNullOrEmpty(filePath))
                    {
                        // An empty path returns from the whole callback, skipping remaining
                        // files and the combo reload.
                        return;
                    }

                    // A file that yields no data sources is skipped, and the remaining files are
                    // still processed.
                    BaseConnectionDataSource[] dataSources = ImportExportManager.ImportDataSource(filePath);

                    if (ArrayUtils.IsNullOrEmpty(dataSources))
                    {
                        continue;
                    }

                    var model = this.dataSourceList.Model as ListStore;
                    var iter = TreeIter.Zero;

                    foreach (var dataSource in dataSources)
                    {
                        // Each import gets a fresh ID before its row is appended, and it cannot
                        // arrive as the default.
                        dataSource.ID = Guid.NewGuid();
                        dataSource.IsDefault = false;

                        var dataSourcePixbuf = string.IsNullOrEmpty(dataSource.LockUICode) ? ImageResources.RibbonUnlockSmall : ImageResources.RibbonLockSmall;

                        iter = model?.AppendValues(dataSource.ImageLarge.ToPixbuf(), dataSourcePixbuf, dataSource.Name, dataSource.Clone()) ?? TreeIter.Zero;
                    }

                    // Only the last row appended from this file is selected.
                    if (!iter.Equals(TreeIter.Zero))
                    {
                        this.dataSourceList.Selection.SelectIter(iter);
                    }

                    this.modified = true;
                }


                // Runs once after all files, so the combo offers every imported source.
                this.LoadComboBoxDefaultDataSource();
            });
        }

        private void OnLockUnlock(object sender, EventArgs args)
        {
        }

        private void OnOK(object sender, EventArgs args)
        {
            // Must be read before the dialog closes; it is true only when the selected row's
            // object went through a confirmed edit.
            IsModifiedDataSourceSelected = modifiedDataSources.Contains(CurrentDataSource);
            SetDefaultDataSource();
            this.Respond(ResponseType.Accept);
            // Hiding keeps the widgets alive, so the list-backed properties stay readable after
            // Run returns.
            this.Hide();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();

            var dataSource = CurrentDataSource;

            if (dataSource == null)
            {
                return;
            }

            // This image shows the lock icon for an unlocked source and the unlock icon for a
            // locked one, the reverse of the list column.
            imgLockUnlock.Pixbuf = string.IsNullOrEmpty(dataSource.LockUICode) ? ImageResources.RibbonLockSmall : ImageResources.RibbonUnlockSmall;

            var newView = DataSourceConnectionFactory.CreateView(dataSource, true);

            // The previous detail view is removed and disposed before the new one is added, so the
            // pane never holds two second children.
            if (splitView.Child2 != null)
            {
                var view = splitView.Child2;
                splitView.Remove(view);
                view.Dispose();
            }

            // An empty visible box stands in when the factory returns no view, so the right pane
            // keeps a second child.
            splitView.Add2(newView ?? new Box(Orientation.Horizontal, 0) { Visible = true });
        }

        private void OnStartUpChanged(object sender, EventArgs args)
        {
            if (!this.cbOnStartup.GetActiveIter(out var iter))
            {
                return;
            }

            var enumValue = (DataSourceStartUpType)((ListStore)this.cbOnStartup.Model).GetValue(iter, COMBO_COLUMN_VALUE);

            // Options are changed immediately rather than on OK, which is why the constructor
            // snapshots them for OnCancel.
            OptionManager.Options.ReOpenLastDatasource = enumValue == DataSourceStartUpType.ReOpenLastConnection;
            OptionManager.Options.PromptDataSourceOnStartUp = enumValue == DataSourceStartUpType.PromptDataSource;

            // The default-data-source combo is visible only for UseDefaultDataSource.
            this.cbDefaultDataSource.Visible = enumValue == DataSourceStartUpType.UseDefaultDataSource;
        }

        #endregion
    }
}
