/*
 * Lets the user choose a default password template and whether it is forced. The combo box is
 * filled with a "no template" row holding null, followed by the templates sorted by name, and each
 * row stores its PasswordConfiguration in column 1. On load the row whose ID matches the stored
 * default is selected. Save writes the selected template's ID, or an empty string when no template
 * is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
    public class PasswordTemplatesSystemSettingsView : BaseSystemSettingsView
    {
        const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly CheckButton chkForceDefaultTemplate;
        [Builder.Object]
        private readonly ComboBox cbDefaultPasswordTemplate;

        public PasswordTemplatesSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private PasswordTemplatesSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(PasswordTemplatesSystemSettingsView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            LoadSettings(Engine.DataSource);
        }

        /// <summary>
        /// This gives null both when no row is active and when the "no template" row is active,
        /// because that row's value is null.
        /// </summary>
        private PasswordConfiguration CurrentDefaultPasswordTemplate =>
            this.cbDefaultPasswordTemplate.GetActiveIter(out TreeIter selectedIter) ? this.cbDefaultPasswordTemplate.Model.GetValue(selectedIter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration : null;

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForceDefaultPasswordTemplate = this.chkForceDefaultTemplate.Active;
            // An empty ID means there is no default template.
            dataSourceSettings.DefaultPasswordTemplate = this.CurrentDefaultPasswordTemplate?.ID ?? string.Empty;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            this.LoadPasswordTemplates(dataSourceSettings);
            this.chkForceDefaultTemplate.Active = dataSourceSettings.ForceDefaultPasswordTemplate;

            // When the stored ID matches no template, for example because it is empty, no row gets
            // selected.
            PasswordConfiguration selectedTemplate = dataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dataSourceSettings.DefaultPasswordTemplate);

            if (selectedTemplate != null)
            {
                // Foreach stops as soon as the callback returns true. The null "no template" row
                // never matches because of the ?. operator.
                this.cbDefaultPasswordTemplate.Model.Foreach((model, path, iter) =>
                {
                    PasswordConfiguration template = this.cbDefaultPasswordTemplate.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;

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
            // The model must be a ListStore from the builder; otherwise the combo box stays empty.
            ListStore listStore = this.cbDefaultPasswordTemplate.Model as ListStore;

            if (listStore == null)
                return;

            // The first row pairs the "no template" label with a null value.
            listStore.AppendValues(UIResources.lblNoTemplate, (object)null);
            List<PasswordConfiguration> sortedPasswordTemplates = new List<PasswordConfiguration>();
            sortedPasswordTemplates.AddRange(dataSourceSettings.PasswordConfigurationTemplates);

            // OrderBy is a stable sort, so templates with the same Name keep their stored order.
            foreach (PasswordConfiguration passwordTemplate in sortedPasswordTemplates.OrderBy(o => o.Name))
                listStore.AppendValues(passwordTemplate.Name, passwordTemplate);
        }
    }
}
