/*
 * Lets the user pick a data source type in a modal dialog. A category tree narrows a flow box of
 * type tiles, and the chosen type is read back through SelectedDataSource. The constructor fills
 * the tree with an All row plus one child row for each category that is present, adds one
 * DataSourceEntry for each type, and installs the filter and sort callbacks. Category changes and
 * the deprecated checkbox re-run the filter, and selection changes decide whether the OK button is
 * enabled.
 */
using System;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows {

    public class AddDataSourceWindow : BaseModalDialog {
        [UI] private readonly Button   butOk           = null;
        [UI] private readonly TreeView tvSources       = null;
        [UI] private readonly TreeStore storeSource    = null;
        [UI] private readonly FlowBox  fbDataSources   = null;
        [UI] private readonly CheckButton chkShowDeprecated = null;

        /// <summary>
        /// Types offered by this dialog, fixed once the constructor has run.
        /// </summary>
        private readonly BaseConnectionDataSource[] dataSources;

        /// <summary>
        /// Passes an empty array, which the main constructor replaces with every registered type.
        /// </summary>
        public AddDataSourceWindow() : this(new BaseConnectionDataSource[0], BuilderHelper.CreateBuilder())
        {
        }

        public AddDataSourceWindow(BaseConnectionDataSource[] supportedDataSources) : this(supportedDataSources, BuilderHelper.CreateBuilder())
        {
        }

        private AddDataSourceWindow(BaseConnectionDataSource[] supportedDataSources, Builder builder) : base(builder.GetRawOwnedObject("AddDataSourceWindow")) {
            builder.Autoconnect((object)this);
            BuilderHelper.Translate(this);

            // An empty array means no restriction, so all registered types are used; a non-empty
            // array is used as given.
            dataSources = supportedDataSources.IsEmpty() ? DataSourceTypeManager.DataSourceTypes : supportedDataSources;
            // Each flag decides whether its category gets a tree row, so a category with no types
            // never appears as a filter choice.
            var hasTeam = dataSources.FirstOrDefault(ds => ds.DataSourceCategory == DataSourceCategory.SmallTeam) != null;
            var hasLocal = dataSources.FirstOrDefault(ds => ds.DataSourceCategory == DataSourceCategory.Individual) != null;
            var hasEnterprise = dataSources.FirstOrDefault(ds => ds.DataSourceCategory == DataSourceCategory.Enterprise) != null;

            // The All row is given only two values and leaves column 2 empty, so selecting it
            // makes CurrentCategory null and the filter shows every category.
            TreeIter iterAll = storeSource.AppendValues(ImageResources.NavAllSmall.ToPixbuf(), UIResources.lblAll);
            if (hasLocal)
                storeSource.AppendValues(iterAll, ImageResources.NavDocumentSmall.ToPixbuf(), UIResources.lblIndividual, DataSourceCategory.Individual);
            if (hasTeam)
                storeSource.AppendValues(iterAll, ImageResources.NavDataSourcesSmall.ToPixbuf(), UIResources.lblSmallTeam, DataSourceCategory.SmallTeam);
            if (hasEnterprise)
                storeSource.AppendValues(iterAll, ImageResources.GetNavImage("Company").ToPixbuf(), UIResources.lblEnterprise, DataSourceCategory.Enterprise);
            tvSources.ExpandRow(storeSource.GetPath(iterAll), false);

            // The flow box calls these for its children, and they read the checkbox and the tree
            // selection each time, so later changes only need InvalidateFilter or InvalidateSort.
            fbDataSources.FilterFunc = FilterDataSources;
            fbDataSources.SortFunc = SortDataSources;
            foreach (var ds in dataSources)
            {
                var child = new DataSourceEntry(ds);
                fbDataSources.Add(child);
            }

            // Restores the saved choice about showing deprecated types; the filter reads this
            // checkbox each time it runs.
            chkShowDeprecated.Active = OptionManager.Options.ShowDeprecatedDataSource;

            fbDataSources.InvalidateSort();
        }

        /// <summary>
        /// Type of the first selected tile, or null when nothing is selected or the selected child
        /// is not a DataSourceEntry.
        /// </summary>
        public BaseConnectionDataSource SelectedDataSource
        {
            get {
                var children = fbDataSources.SelectedChildren;
                return children.Length > 0 && children[0] is DataSourceEntry entry ? entry.DataSource : null;
            }
        }

        /// <summary>
        /// Category in column 2 of the selected tree row; null when no row is selected or when the
        /// All row is selected.
        /// </summary>
        private DataSourceCategory? CurrentCategory
        {
            get
            {
                if (!tvSources.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                    return null;
                return (DataSourceCategory?) model.GetValue(iter, 2);
            }
        }

        private bool FilterDataSources(FlowBoxChild child)
        {
            if (!(child is DataSourceEntry entry))
                return false;

            var ds = entry.DataSource;

            // filter out internal and removed datasource
            if (ds.IsInternal || ds.IsRemoved)
                return false;

            // Deprecated types show only while the checkbox is ticked.
            if (ds.IsDeprecated && !chkShowDeprecated.Active)
                return false;

            if (CurrentCategory is DataSourceCategory category)
                return ds.DataSourceCategory == category;

            return true;
        }

        private void OnCategoryChanged(object sender, EventArgs args)
        {
            fbDataSources.InvalidateFilter();
        }

        private void OnChildActivated(object sender, ChildActivatedArgs args)
        {
            // Activating a tile acts like pressing OK, so the type is confirmed without a separate
            // click.
            butOk.Click();
        }

        private void OnDataSourceChanged(object sender, EventArgs args)
        {
            var children = fbDataSources.SelectedChildren;
            // OK is enabled only while a DataSourceEntry tile is selected.
            butOk.Sensitive = children.Length > 0 && children[0] is DataSourceEntry;
        }

        void OnShowDeprecatedToggled(object sender, System.EventArgs args)
        {
            // Saves the choice at once so the dialog opens in the same state next time, then
            // re-filters the tiles.
            OptionManager.Options.ShowDeprecatedDataSource = chkShowDeprecated.Active;
            OptionManager.SaveOptions();

            fbDataSources.InvalidateFilter();
        }

        /// <summary>
        /// Non-entry children sort after every entry, and entries compare by TypeName in the
        /// current culture, so the tiles appear alphabetically for the user's locale.
        /// </summary>
        private int SortDataSources(FlowBoxChild child1, FlowBoxChild child2)
        {
            if (!(child1 is DataSourceEntry entry1))
                return 1;

            if (!(child2 is DataSourceEntry entry2))
                return -1;

            return string.Compare(entry1.DataSource.TypeName, entry2.DataSource.TypeName, StringComparison.CurrentCulture);
        }
    }

}
