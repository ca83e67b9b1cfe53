/*
 * Hosts a TemplatesView for one data source as an embedded tab, and keeps it editable only while
 * the current data source matches the one the tab was opened for. Setting CurrentDataSourceID
 * re-evaluates that match. RefreshData reloads templates only under the same condition. Close
 * removes the tab, clears the manager's reference and disposes the view.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded
{
    public class EmbeddedTemplateOptionsView : BaseEmbeddedView
    {
        private readonly TemplatesView templatesView;
        private readonly string originalDataSourceID;

        private string currentDataSourceID;

        public EmbeddedTemplateOptionsView(string dataSourceID) : base(null)
        {
            Visible = Sensitive = true;

            Add(templatesView = new TemplatesView(DataSourceManager.FindDataSource(dataSourceID)));

            originalDataSourceID = dataSourceID;
            // Must come after the originalDataSourceID assignment. The setter compares the two, so
            // assigning it first would compare against null and leave the templates insensitive.
            CurrentDataSourceID  = dataSourceID;

            templatesView.SetControlStates();
        }

        public string CurrentDataSourceID
        {
            get => currentDataSourceID;
            set
            {
                currentDataSourceID = value;
                SetControlStates();
            }
        }

        public override void Close()
        {
            base.Close();

            EmbeddedViewManager.MainTabContainer?.Remove(this);

            EmbeddedViewManager.TemplateOptionsView = null;

            Dispose();
        }

        public void RefreshData(bool filterOutGlobals = false)
        {
            if (originalDataSourceID != CurrentDataSourceID)
            {
                return;
            }

            templatesView.RefreshTemplates();
        }

        private void SetControlStates()
        {
            templatesView.Sensitive = originalDataSourceID == CurrentDataSourceID;
        }
    }
}
