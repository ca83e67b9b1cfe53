/*
 * Edits the default template folder of a data source. The constructor fills a text entry from the
 * source's edit settings, a browse handler can replace that text with a folder the user picks, and
 * Save copies the entry text into the settings object it receives.
 */
using System;
using Client.Helpers;
using Client.Windows.Options.ExcludedTypes;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources.SqlServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Window = Gtk.Window;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings
{
    public class PathsDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        #region Widgets
#pragma warning disable 649
        [Builder.Object] private readonly Entry txtDefaultTemplates;
#pragma warning restore 649
        #endregion

        #region Constructor
        public PathsDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect has to run before LoadSettings, because the widget fields stay null until it
        /// binds them.
        /// </summary>
        private PathsDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            LoadSettings(dataSource);
        }
        #endregion

        #region Methods
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            // The entry text is stored exactly as it is, even when empty; Save rejects nothing and
            // always returns true.
            dataSourceSettings.DefaultTemplatePath = this.txtDefaultTemplates.Text;
            
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            this.txtDefaultTemplates.Text = settings.DefaultTemplatePath;
        }
        #endregion

        #region Event
        /// <summary>
        /// Reached through the signal names bound by Autoconnect, not from code. It opens a folder
        /// picker parented to the current modal window and starting in the user's profile folder.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            var dlg = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.SelectFolder, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Ok);
            dlg.SetCurrentFolder(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));

            // Cancel, closing the dialog or a blank path all leave the entry unchanged.
            if (dlg.Run() == (int)ResponseType.Ok && !string.IsNullOrWhiteSpace(dlg.Filename))
            {
                this.txtDefaultTemplates.Text = dlg.Filename;
            }

            // Run does not destroy the dialog, so it is destroyed here whatever the response.
            dlg.Destroy();
        }
        #endregion
    }
}
