/*
 * Presents the configured data sources as a bindable list sorted by display text, and makes the
 * selected one the active source on ConnectionManager. Load rebuilds the list with selection
 * handling suspended, picks the entry to select, raises DataLoaded, and then sets
 * SelectionIndexes. When handling is not suspended, SelectionIndexDidChange clears the loaded data
 * source and switches to the selected one. The nativeChange flag lets SelectionIndex and
 * SelectionIndexes update each other without the index being written back.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceModel")]
    public class DataSourceModel : SimpleArrayModel
    {
        #region Members

        /// <summary>
        /// True from just after RemoveAllObjects until DataLoaded has been raised; while it is set,
        /// SelectionIndexDidChange skips the switch, so selection changes during the rebuild leave
        /// the active data source alone.
        /// </summary>
        private bool suspendUpdate;
        private int selectionIndex;
        /// <summary>
        /// Set only while the SelectionIndex setter assigns SelectionIndexes, so
        /// SelectionIndexDidChange does not write SelectionIndex back from FirstIndex.
        /// </summary>
        private bool nativeChange;


        #endregion

        /// <summary>
        /// Occurs when Control is completely loaded
        /// </summary>
        public event System.EventHandler DataLoaded;

        public new BaseConnectionDataSourceModel SelectedObject { get { return (BaseConnectionDataSourceModel)base.SelectedObject; } }


        #region Bindings

        [Export("selectionIndex")]
        public int SelectionIndex
        {
            get { return selectionIndex; }
            set
            {
                WillChangeValue(StringHelper.ObjcSelector("selectionIndex"));

                this.selectionIndex = value;
                nativeChange = true;
                SelectionIndexes = NSIndexSet.FromIndex(value);
                nativeChange = false;


                DidChangeValue(StringHelper.ObjcSelector("selectionIndex"));
            }
        }

        #endregion

        #region Functions

        public void Load()
        {
            // The previous selection is remembered by data source ID rather than by index, because
            // the list is cleared and re-sorted below.
            Guid? dataSourceId = null;
            if (SelectedObject != null)
            {
                dataSourceId = SelectedObject.DataSource.ID;
            }

            RemoveAllObjects();
            suspendUpdate = true;

            var dataSource = OptionManager.Options.DataSourceList.ToArray();

            Array.Sort(dataSource, (x, y) => string.Compare(x.DisplayText, y.DisplayText, StringComparison.OrdinalIgnoreCase));
            // If the remembered source is no longer in the list, its ID is dropped so the default
            // or auto-open rule below can choose instead.
            if (dataSourceId != null && !Array.Exists(dataSource, s => s.ID == dataSourceId))
            {
                dataSourceId = null;
            }
            // Example: sorted sources A, B (default) and C, with AutoOpenDataSourceID equal to C's
            // ID and nothing remembered. B is passed over because an auto-open ID is set, C
            // matches the last branch, and selectionIndex ends at 2. With an empty list it stays
            // 0.
            this.selectionIndex = 0;

            for (int i = 0; i < dataSource.Length; i++)
            {
                var item = dataSource[i];

                // Precedence: the previously selected source wins; otherwise the default source,
                // but only when no auto-open ID is set; otherwise the auto-open source. Once
                // dataSourceId is set by one branch, later matches of the others are ignored. If
                // nothing matches, the first source is selected.
                if (dataSourceId == item.ID)
                {
                    this.selectionIndex = i;
                }
                else if (dataSourceId == null && item.IsDefault)
                {
                    if (Program.Properties.AutoOpenDataSourceID == Guid.Empty)
                    {
                        dataSourceId = item.ID;
                        this.selectionIndex = i;    
                    }      
                }
                else if (dataSourceId == null && item.ID == Program.Properties.AutoOpenDataSourceID)
                {
                    dataSourceId = item.ID;
                    this.selectionIndex = i;
                }

                InsertObject(new BaseConnectionDataSourceModel(item));
            }

            // DataLoaded is raised while suspendUpdate is still true, so handlers see the full
            // list before the selection is applied.
            this.DataLoaded?.Invoke(this, EventArgs.Empty);

            suspendUpdate = false;
            // The selection is applied only after suspendUpdate is cleared, so
            // SelectionIndexDidChange can act on the chosen source; because the field was written
            // directly, no selectionIndex change notification is raised for it.
            SelectionIndexes = NSIndexSet.FromIndex(this.selectionIndex);
        }

        #endregion

        #region Events

        protected override void SelectionIndexDidChange()
        {
            try
            {
                if (!this.suspendUpdate)
                {
                    if (this.SelectedObject != null)
                    {
                        if (!Kernel.DataSourceService.DisableDataSourceChanged)
                        {
                            if (!nativeChange)
                            {
                                // Going through the setter raises the selectionIndex notifications
                                // and assigns SelectionIndexes again, this time with nativeChange
                                // true.
                                this.SelectionIndex = (int)this.SelectionIndexes.FirstIndex;
                                                                
                            }

                            ConnectionManager.ClearLoadedDataSource();
                            ConnectionManager.DataSource = this.SelectedObject.DataSource;

                            if (Program.MainForm != null)
                            {
                                if (Program.Properties.AllPhasesInitialized)
                                {
                                    Program.MainForm.SetControlStates();
                                }

                            }

                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are logged at debug level and swallowed, so
                // base.SelectionIndexDidChange below still runs.
                LogManager.LogDebug(ex);
            }

            base.SelectionIndexDidChange();
        }

        #endregion

    }


}
