/*
 * Edits the default template path of a data source. The constructor copies the stored path into a
 * text entry, OnBrowse can replace it with a chosen folder, and Save writes the entry's text back.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class PathsSystemSettingsView : BaseSystemSettingsView
    {
#pragma warning disable 649
        [Builder.Object] private readonly Entry txtDefaultTemplates;
#pragma warning restore 649

        public PathsSystemSettingsView(BaseConnectionDataSource dataSource, ConnectionEngine engine) : this(dataSource, BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect runs before LoadSettings so that txtDefaultTemplates is bound when it is
        /// written.
        /// </summary>
        private PathsSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("PathsSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.LoadSettings(dataSource);
        }

        /// <summary>
        /// Always succeeds and stores the text as typed, including an empty string.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.DefaultTemplatePath = this.txtDefaultTemplates.Text;
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();
            this.txtDefaultTemplates.Text = settings.DefaultTemplatePath;
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // A null or whitespace folder result, such as from a dismissed dialog, keeps the
            // current path.
            UIManager.ShowSelectFolder(filename =>
            {
                if (String.IsNullOrWhiteSpace(filename))
                {
                    return;
                }
                
                this.txtDefaultTemplates.Text = filename;
            });
        }
    }
}
