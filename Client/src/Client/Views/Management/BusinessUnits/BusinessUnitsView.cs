/*
 * Manages the list of business units for a data source: it shows them, filters them by text, and
 * adds, edits and deletes them through a modal editor. Rows sit in a list store that is wrapped
 * first by a filter model and then by a sort model, which the tree view shows; column 3 holds the
 * entity itself. Every add, edit or delete ends with RefreshBusinessUnits, which reloads
 * connections and the business unit cache, rebuilds the store and selects again the row that was
 * selected before. Saving goes through the data source's security layer. The repository
 * assignments are saved only after ProcessSaveBusinessUnit accepts the save result, and add,
 * update and delete actions are logged.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Windows.Management.BusinessUnits;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Management.BusinessUnits
{
    public class BusinessUnitsView : SecurityManagementView
    {
        /// <summary>
        /// Store columns: 0 the name, 1 the localized type, 2 the description and 3 the entity, in
        /// the same order as BusinessUnitAsValues.
        /// </summary>
        private const int BUSINESS_UNIT_VALUE_COLUMN_ID = 3;

#pragma warning disable 0649, 0169
        [Builder.Object]
        private readonly Gtk.Button butAddBU;
        [Builder.Object]
        private readonly Gtk.Button butDeleteBU;
        [Builder.Object]
        private readonly Gtk.Button butEditBU;
        [Builder.Object]
        private readonly Menu menuBU;
        [Builder.Object]
        private readonly ListStore storeBusinessUnits;
        [Builder.Object]
        private readonly TreeModelFilter storeBusinessUnitsFilter;
        [Builder.Object]
        private readonly TreeModelSort storeBusinessUnitsSort;
        [Builder.Object]
        private readonly TreeView tvBusinessUnits;
        [Builder.Object]
        private readonly Entry txtFilter;
#pragma warning restore 0649, 0169

        public BusinessUnitsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private BusinessUnitsView(BaseConnectionDataSource dataSource, Builder builder) : base(dataSource, builder.GetRawOwnedObject(nameof(BusinessUnitsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            TreeViewExportHelper.AddTreeViewExportMenus(this.menuBU, this.tvBusinessUnits);
            WidgetUtils.Translate(this.menuBU);

            // Rows are sorted by column 0, the name, in ascending order.
            this.storeBusinessUnitsSort.SetSortColumnId(0, SortType.Ascending);

            this.storeBusinessUnitsFilter.VisibleFunc = this.FilterVisibleFunc;

            this.RefreshBusinessUnits();
        }

        /// <summary>
        /// FAIL shows an error and returns false. ADD and UPDATE are logged and return true, and
        /// any other result returns true without a log entry.
        /// </summary>
        public bool ProcessSaveBusinessUnit(BusinessUnitEntity businessUnit, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.FAIL:
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveBusinessUnit);
                    return false;
                }
                case SaveDataRowResult.ADD:
                {
                    LogManager.LogBusinessUnitAdded(businessUnit);
                    break;
                }
                case SaveDataRowResult.UPDATE:
                {
                    LogManager.LogBusinessUnitEdited(businessUnit);
                    break;
                }
            }

            return true;
        }

        private void EditBusinessUnit(BusinessUnitEntity businessUnit)
        {
            // The editor window is disposed when the method returns. Nothing is saved unless the
            // window answers Ok.
            using var businessUnitsWindow = new BusinessUnitsWindow(this.DataSource, businessUnit);

            if (businessUnitsWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var saveDataRowResult = this.DataSource.Security.SaveBusinessUnit(businessUnit);
            if (this.ProcessSaveBusinessUnit(businessUnit, saveDataRowResult))
            {
                // Repository assignments are written only after the business unit itself saved
                // successfully.
                businessUnitsWindow.SaveBusinessUnitRepositories();
            }
        }

        private bool FilterVisibleFunc(ITreeModel model, TreeIter iter)
        {
            if (model.GetValue(iter, BUSINESS_UNIT_VALUE_COLUMN_ID) is not BusinessUnitEntity businessUnit)
            {
                return false;
            }

            // Matching is case-insensitive because both sides are lowercased. An empty filter
            // matches every row, since any string contains the empty string.
            var filter = this.txtFilter?.Text.ToLower() ?? string.Empty;

            // A row is shown when the filter occurs in its name, its description or its localized
            // type text.
            return businessUnit.Name.ToLower().Contains(filter, StringComparison.Ordinal)
                || businessUnit.Description.ToLower().Contains(filter, StringComparison.Ordinal)
                || LocalizationManager.GetEnumText(businessUnit.Type).ToLower().Contains(filter, StringComparison.Ordinal);
        }

        private void OnActivatedBU(object sender, RowActivatedArgs args)
        {
            this.OnEditBusinessUnit(sender, args);
        }

        private void OnAddBusinessUnit(object sender, EventArgs args)
        {
            // An expired data source blocks both adding and editing; the edit path checks for a
            // selection first.
            if (this.DataSource.IsExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            // A new entity gets a fresh ID before editing, so the refresh can find it by ID.
            var businessUnit = new BusinessUnitEntity
            {
                ID = Guid.NewGuid()
            };

            this.EditBusinessUnit(businessUnit);

            // The list is refreshed even if the editor was canceled or the save failed.
            this.RefreshBusinessUnits();
        }

        private void OnBUButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only button 3, usually the right mouse button, opens the context menu, and only when
            // a row is selected.
            if (args.Event.Button != 3)
            {
                return;
            }

            var businessUnit = this.tvBusinessUnits.GetSelectedValue<BusinessUnitEntity>();
            if (businessUnit == null)
            {
                return;
            }

            this.menuBU.Popup();
        }

        private void OnBUSelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnChangedBU(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnChangedFilter(object sender, EventArgs args)
        {
            this.storeBusinessUnitsFilter.Refilter();
        }

        private void OnDeleteBusinessUnit(object sender, EventArgs args)
        {
            var businessUnit = this.tvBusinessUnits.GetSelectedValue<BusinessUnitEntity>();
            if (businessUnit == null)
            {
                return;
            }

            if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheBusinessUnitX, businessUnit.Name)))
            {
                return;
            }

            // The deletion is logged only if the data source reports success; the list is
            // refreshed either way.
            if (this.DataSource.Security.DeleteBusinessUnit(businessUnit.ID))
            {
                LogManager.LogBusinessUnitDeleted(businessUnit);
            }
            
            this.RefreshBusinessUnits();
        }

        private void OnEditBusinessUnit(object sender, EventArgs args)
        {
            var businessUnit = this.tvBusinessUnits.GetSelectedValue<BusinessUnitEntity>();
            if (businessUnit == null)
            {
                return;
            }

            if (this.DataSource.IsExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            this.EditBusinessUnit(businessUnit);

            this.RefreshBusinessUnits();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshBusinessUnits();
        }

        private void RefreshBusinessUnits(bool forceRefresh = true)
        {
            // When the source doesn't support business units, the store keeps its current rows.
            if (!this.DataSource.Security.IsBusinessUnitSupported)
            {
                return;
            }

            // The selected unit's ID is saved before the store is cleared, because clearing drops
            // the selection. Guid.Empty stays when nothing was selected.
            var guid = Guid.Empty;
            if (this.tvBusinessUnits.GetSelectedValue<BusinessUnitEntity>() is { ID: var id })
            {
                guid = id;
            }

            // Every caller uses the default value, so each refresh reloads connections and clears
            // the business unit cache before reading.
            if (forceRefresh)
            {
                ActionManager.RefreshConnections(true, true, true);
                RepositoryManager.ResetBusinessUnitCache();
            }

            this.storeBusinessUnits.Clear();

            var (businessUnits, _) = DataSource.Security.GetBusinessUnits();

            foreach (var businessUnit in businessUnits.ToList())
            {
                var iter = this.storeBusinessUnits.AppendValues(this.BusinessUnitAsValues(businessUnit));

                if (businessUnit.ID.Equals(guid))
                {
                    // An iterator from the base store must be converted through the filter model
                    // and then the sort model before the tree view can select it, because the view
                    // shows the sort model.
                    var storeBusinessUnitsFilterIter = this.storeBusinessUnitsFilter.ConvertChildIterToIter(iter);
                    var storeBusinessUnitsSortIter = this.storeBusinessUnitsSort.ConvertChildIterToIter(storeBusinessUnitsFilterIter);
                    this.tvBusinessUnits.Selection.SelectIter(storeBusinessUnitsSortIter);
                }
            }
        }

        private object[] BusinessUnitAsValues(BusinessUnitEntity businessUnit)
        {
            return new object[]
            {
                businessUnit.Name,
                LocalizationManager.GetEnumText(businessUnit.Type),
                businessUnit.Description,
                businessUnit
            };
        }

        /// <summary>
        /// Edit and delete are enabled only while a row is selected.
        /// </summary>
        private void SetControlStates()
        {
            var businessUnit = this.tvBusinessUnits.GetSelectedValue<BusinessUnitEntity>();
            this.butDeleteBU.Sensitive = businessUnit != null;
            this.butEditBU.Sensitive = businessUnit != null;
        }
    }
}
