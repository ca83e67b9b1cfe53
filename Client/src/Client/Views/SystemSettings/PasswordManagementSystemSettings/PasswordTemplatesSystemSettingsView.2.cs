/*
 * Lets the user pick the default password template from the data source's templates and choose
 * whether that default is forced. The combo is filled with a no-template row and then the
 * templates sorted by name, each row holding the template object. The stored default ID then
 * selects its row. Save writes the forced flag and the selected template's ID, or an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;
using Client.Helpers;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class PasswordTemplatesSystemSettingsView : BaseSystemSettingsView
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;

        // View

        // Password Configuration Templates Frame

        // Password Configuration Templates Frame - Password Configuration Templates
        [Builder.Object]
        private readonly CheckButton chkForceDefaultTemplate;

        [Builder.Object]
        private readonly ComboBox cbDefaultPasswordTemplate;

        public PasswordTemplatesSystemSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordTemplatesSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("PasswordTemplatesSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadSettings(dataSource);
        }

        /// <summary>
        /// Returns the template object of the active row. Both the no-template row and having no
        /// active row give null.
        /// </summary>
        private PasswordConfiguration CurrentDefaultPasswordTemplate
        {
            get
            {
                if (this.cbDefaultPasswordTemplate.GetActiveIter(out TreeIter treeIter))
                {
                    return this.cbDefaultPasswordTemplate.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;
                }

                return null;
            }
        }

        // Interface

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // Password Settings
            dataSourceSettings.ForceDefaultPasswordTemplate = this.chkForceDefaultTemplate.Active;
            var defaultTemplate = this.CurrentDefaultPasswordTemplate;
            // Either null case is stored as an empty string, so a default ID that matched no
            // template on load is cleared by a save.
            dataSourceSettings.DefaultPasswordTemplate = defaultTemplate != null ? defaultTemplate.ID : string.Empty;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var myDataSourceSettings = dataSource.GetEditDataSourceSettings();

            // Password Settings
            LoadPasswordTemplates(myDataSourceSettings);
            this.chkForceDefaultTemplate.Active = myDataSourceSettings.ForceDefaultPasswordTemplate;

            // Matches by ID. An empty or stale ID finds nothing, and this code then selects no
            // row.
            var selectedTemplate = myDataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == myDataSourceSettings.DefaultPasswordTemplate);
            if (selectedTemplate != null)
            {
                // Walks the rows added by LoadPasswordTemplates, so that call must come first.
                // Returning true stops the walk at the first match, and template?.ID guards the
                // no-template row's null value.
                this.cbDefaultPasswordTemplate.Model.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
                {
                    var template = this.cbDefaultPasswordTemplate.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;
                    if (selectedTemplate.ID == template?.ID)
                    {
                        this.cbDefaultPasswordTemplate.SetActiveIter(iter);
                        return true;
                    }
                    return false;
                });
            }
        }

        private void LoadPasswordTemplates(DataSourceSettings dataSourceSettings)
        {
            // Rows are appended to the existing ListStore model. With any other model type the
            // combo stays empty and only null can be saved.
            if (!(this.cbDefaultPasswordTemplate.Model is ListStore listStore))
            {
                return;
            }

            // First row: the localized no-template label with a null template, which Save turns
            // into an empty ID.
            listStore.AppendValues(Daldevel.RemoteDesktopManager.Properties.UIResources.lblNoTemplate, null);

            var templates = new List<PasswordConfiguration>();
            templates.AddRange(dataSourceSettings.PasswordConfigurationTemplates);

            // Templates are copied into a new list and ordered by Name for display only. The order
            // does not affect which ID is saved.
            foreach (PasswordConfiguration template in templates.OrderBy(o => o.Name))
            {
                listStore.AppendValues(template.Name, template);
            }
        }
    }
}
