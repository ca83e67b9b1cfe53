/*
 * Edits the default password template of a data source: whether the default is forced, and which
 * template it is. The combo box model holds the display name in column 0 and the
 * PasswordConfiguration object in column 1. Loading first adds a "no template" row, then the
 * templates sorted by name, and then selects the saved template by ID. Save turns the selected row
 * back into an ID, with an empty string meaning none.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using System.Linq;
using Rdm = Daldevel.RemoteDesktopManager;
using Builder = Gtk.Builder;

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
    public class PasswordTemplatesDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        /// <summary>
        /// Column of the combo box model that holds the PasswordConfiguration object.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Gtk.CheckButton chkForceDefaultTemplate;
        [Builder.Object] private readonly Gtk.ComboBox cbDefaultPasswordTemplate;

        public PasswordTemplatesDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/DataSourceSettings/PasswordManagementDataSourceSettings/PasswordTemplatesDataSourceSettingsView.cs"))
        {

        }

        private PasswordTemplatesDataSourceSettingsView(BaseConnectionDataSource dataSource, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadSettings(dataSource);
        }

        private PasswordConfiguration CurrentDefaultPasswordTemplate
        {
            get
            {
                // The "no template" row stores null, so both that row and no selection give null
                // here.
                if (cbDefaultPasswordTemplate.GetActiveIter(out var iter))
                    return cbDefaultPasswordTemplate.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;

                return null;
            }
        }

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForceDefaultPasswordTemplate = chkForceDefaultTemplate.Active;
            // No template chosen is saved as an empty string, not as null.
            dataSourceSettings.DefaultPasswordTemplate = CurrentDefaultPasswordTemplate?.ID ?? string.Empty;
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var dataSourceSettings = dataSource.GetEditDataSourceSettings();
            // The rows must exist before the selection step below can find the saved template in
            // them.
            LoadPasswordTemplates(dataSourceSettings);

            chkForceDefaultTemplate.Active = dataSourceSettings.ForceDefaultPasswordTemplate;
            // If no template has the saved ID, no row is made active by this method.
            var selectedTemplate = dataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dataSourceSettings.DefaultPasswordTemplate);
            if (selectedTemplate != null)
            {
                cbDefaultPasswordTemplate.Model.Foreach((model, path, iter) =>
                {
                    var value = cbDefaultPasswordTemplate.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;
                    // Comparing with value?.ID lets the loop pass over the null "no template" row
                    // without error.
                    if (selectedTemplate.ID == value?.ID)
                    {
                        cbDefaultPasswordTemplate.SetActiveIter(iter);
                        // Returning true stops the Foreach once the matching row is active.
                        // Returning false moves on to the next row.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
            }
        }

        private void LoadPasswordTemplates(DataSourceSettings dataSourceSettings)
        {
            // If the model is not a ListStore, nothing is added and the combo box stays empty.
            if (!(cbDefaultPasswordTemplate.Model is Gtk.ListStore store))
                return;

            // The "no template" row is added first so it sits above the sorted templates.
            store.AppendValues(UIResources.lblNoTemplate, null);
            var templates = new List<PasswordConfiguration>();
            templates.AddRange(dataSourceSettings.PasswordConfigurationTemplates);

            // Templates are ordered by Name. For example, templates "Web", "Admin" and "Db" appear
            // as Admin, Db, Web.
            foreach (PasswordConfiguration template in templates.OrderBy(o => o.Name))
            {
                store.AppendValues(template.Name, template);
            }
        }
    }
}
