/*
 * Holds the configured connection data sources as a sorted, selectable array model and keeps the
 * application's active data source in step with its selection. Load rebuilds the list and picks
 * the entry to select, and the LoadingData flag stops SelectionIndexDidChange from switching
 * sources until the list is complete. SelectionIndexDidChange hands the selected source to
 * ConnectionManager, and the ChangingSelectionFromViewModel flag stops it from writing the index
 * back when SelectionIndex is set in code.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceModel")]
    public class DataSourceModel : SimpleArrayModel
    {
        bool LoadingData = false;
        int selectionIndex = -1;
        bool ChangingSelectionFromViewModel = false;

        [Export("selectionIndex")]
        public int SelectionIndex
        {
            get
            {
                return this.selectionIndex;
            }

            // Wraps the update in key-value change notices and raises
            // ChangingSelectionFromViewModel while pushing the index into SelectionIndexes, so the
            // resulting SelectionIndexDidChange does not assign SelectionIndex again and recurse.
            set
            {
                this.WillChangeValue("selectionIndex");
                this.selectionIndex = value;
                ChangingSelectionFromViewModel = true;
                this.SelectionIndexes = NSIndexSet.FromIndex(value);
                ChangingSelectionFromViewModel = false;

                this.DidChangeValue("selectionIndex");
            }
        }


        public BaseConnectionDataSourceModel SelectedObject
        {
            get
            {
                return (BaseConnectionDataSourceModel)base.SelectedObject;
            }
        }

        public event EventHandler DataLoaded;

        public void Load()
        {
            // Remembers the current selection by ID, because indices shift after the list is
            // cleared and re-sorted.
            Guid? IDToSelect = null;
            if (SelectedObject != null)
                IDToSelect = SelectedObject.DataSource.ID;

            this.RemoveAllObjects();

            LoadingData = true;
            var myArray = OptionManager.Options.DataSourceList.ToArray();

            // Case-insensitive ordinal order puts "beta", "Alpha", "gamma" as Alpha, beta, gamma,
            // so a remembered beta ends up at index 1.
            Array.Sort(myArray, (x, y) => String.Compare(x.DisplayText, y.DisplayText, StringComparison.OrdinalIgnoreCase));

            if (IDToSelect != null && !Array.Exists(myArray, s => s.ID == IDToSelect))
                IDToSelect = null;
            selectionIndex = -1;

            for (int i = 0; i < myArray.Length; i++)
            {
                BaseConnectionDataSource source = myArray[i];
                // The remembered source wins. If nothing is chosen yet, the default source is
                // picked when no auto-open ID is set, otherwise the auto-open source. Once a
                // fallback sets IDToSelect, no later source qualifies.
                if (IDToSelect == source.ID)
                {
                    selectionIndex = i;
                }
                else if (IDToSelect == null && source.IsDefault && UIManager.AutoOpenDataSourceID == Guid.Empty)
                {
                    IDToSelect = source.ID;
                    selectionIndex = i;
                }
                else if (IDToSelect == null && source.ID == UIManager.AutoOpenDataSourceID)
                {
                    IDToSelect = source.ID;
                    selectionIndex = i;
                }

                var result = InsertObject(new BaseConnectionDataSourceModel(source));
            }

            DataLoaded?.Invoke(this, EventArgs.Empty);
            LoadingData = false;
            // Applied after LoadingData is cleared so SelectionIndexDidChange switches the active
            // data source; with no match selectionIndex is -1.
            SelectionIndexes = NSIndexSet.FromIndex(selectionIndex);
        }


        protected override void SelectionIndexDidChange()
        {
            try
            {
                if (!LoadingData)
                {
                    if(SelectedObject != null)
                    {
                        if (!Kernel.DataSourceService.DisableDataSourceChanged)
                        {
                            // When the change came from the view, the first selected index is
                            // copied into selectionIndex through the property.
                            if (!ChangingSelectionFromViewModel)
                                SelectionIndex = (int)SelectionIndexes.FirstIndex;

                            ConnectionManager.ClearLoadedDataSource();
                            ConnectionManager.DataSource = SelectedObject.DataSource;
                            if (UIManager.FrmMain != null)
                            {
                                if (UIManager.AllPhasesInitialized)
                                    UIManager.FrmMain.SetControlStates();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at debug level only, and the base handler still runs.
                LogManager.LogDebug(ex);
            }
            base.SelectionIndexDidChange();
        }
    }
}
