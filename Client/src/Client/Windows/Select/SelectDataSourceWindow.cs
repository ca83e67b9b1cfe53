/*
 * Shows a modal dialog for choosing a data source, each shown as a DataSourceBox in a flow box
 * that can be filtered by name. Pressing the online/OK button or activating a child stores the
 * selection with offline set to false and responds Ok. The offline button does the same with
 * offline set to true. Cancel responds Cancel. Constructor flags can hide the offline and cancel
 * buttons and turn the online button into a plain OK button. The caller reads DataSource and
 * DataSourceConnectionOffline after the dialog returns.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectDataSourceWindow : BaseModalDialog
    {
        #pragma warning disable CS0649, CS0169
        [Builder.Object] private readonly Button butOnline;
        [Builder.Object] private readonly Button butOffline;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly FlowBox fbDataSources;
        [Builder.Object] private readonly HeaderBar headerBar;
        #pragma warning restore CS0649, CS0169

        private readonly ConnectionEngine engine;

        /// <summary>
        /// chooseOnlineOffline shows the offline button and labels the other button Online instead
        /// of OK; noCancelButton hides Cancel.
        /// </summary>
        public SelectDataSourceWindow(ConnectionEngine engine, bool noCancelButton, bool chooseOnlineOffline)
            : this(engine, noCancelButton, chooseOnlineOffline, BuilderHelper.CreateBuilder())
        {
        }

        private SelectDataSourceWindow(ConnectionEngine engine, bool noCancelButton, bool chooseOnlineOffline, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SelectDataSourceWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.engine = engine;
            this.butOffline.Visible = chooseOnlineOffline;
            this.butOnline.Label = chooseOnlineOffline ? UIResources.lblOnline : UIResources.butOk;
            this.butCancel.Visible = !noCancelButton;
            this.headerBar.Title = UIResources.gbDataSourceSelection;
            this.RefreshDataSources();

            this.SetControlStates();
        }
        
        /// <summary>
        /// Set only by SaveDataSourceSelection, just before the dialog responds Ok.
        /// </summary>
        public BaseConnectionDataSource DataSource { get; set; }
        /// <summary>
        /// Takes the first selected child; null when nothing is selected or the child is not a
        /// DataSourceBox.
        /// </summary>
        public BaseConnectionDataSource CurrentDataSource => this.fbDataSources.SelectedChildren.Length > 0 && this.fbDataSources.SelectedChildren[0] is DataSourceBox box ? box.DataSource : null;
        public bool DataSourceConnectionOffline { get; set; }

        private void RefreshDataSources()
        {
            // The flow box is rebuilt from scratch on each call, so any previous selection is
            // discarded with its widgets.
            this.fbDataSources.ClearWidgets();
            foreach (var dataSource in DataSourceManager.DataSources)
            {
                // Case-insensitive substring match; for example, the search "Prod" keeps a source
                // named "production db".
                if (this.txtSearch.Text != "")
                {
                    if (dataSource.Name.ToLowerInvariant().Contains(this.txtSearch.Text.ToLowerInvariant()))
                    {
                        this.AddDataSource(dataSource);
                    }
                }
                else
                {
                    this.AddDataSource(dataSource);
                }
            }
        }

        private void SaveDataSourceSelection(bool offline = false)
        {
            // Copies the current selection before responding, so the result stays available after
            // the dialog's widgets go away.
            DataSource = CurrentDataSource;
            DataSourceConnectionOffline = offline;
            Respond(ResponseType.Ok);
        }

        private void AddDataSource(BaseConnectionDataSource source)
        {
            var dsBox = new DataSourceBox(source);
            this.fbDataSources.Add(dsBox);
        }

        private void SetControlStates()
        {
            var current = this.CurrentDataSource;
            
            this.butOnline.Sensitive = current != null;
            // Offline is offered only when a source is selected and the engine reports that
            // offline mode is available.
            this.butOffline.Sensitive = current != null && engine.OfflineModeAvailable(false, null);
        }

        private void OnCancelClicked(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
        }

        private void OnChildActivated(object sender, ChildActivatedArgs args)
        {
            // Activating a child counts as an online choice.
            this.SaveDataSourceSelection();
        }

        private void OnSelectedChildrenChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnOnlineClicked(object sender, EventArgs args)
        {
            this.SaveDataSourceSelection();
        }

        private void OnOfflineClicked(object sender, EventArgs args)
        {
            this.SaveDataSourceSelection(true);
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            // The list is rebuilt only when the change comes from an Entry.
            if (sender is Entry)
            {
                this.RefreshDataSources();
            }
        }
    }
}
