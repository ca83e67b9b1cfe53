/*
 * Edits the default templates path of a data source in a Gtk panel. The entry is filled from the
 * edit settings at construction. A folder picker can replace its text. Save copies the entry text
 * back unchanged and always reports success, so an empty or hand-typed path is stored as-is.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class PathsSystemSettingsView : BaseSystemSettingsView
    {
        #region Widgets

        [Builder.Object] private readonly Entry txtDefaultTemplates = null;

        #endregion

        #region Constructors
        
        public PathsSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private PathsSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("PathsSystemSettingsView"))
        {
            // Widgets must be bound by Autoconnect before Translate and LoadSettings touch them.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            
            this.LoadSettings(dataSource);
        }
        
        #endregion
        
        #region Base Overrides
        
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // No validation here, and blank text is stored as a blank path.
            dataSourceSettings.DefaultTemplatePath = this.txtDefaultTemplates.Text;
            return true;
        }
        
        #endregion
        
        #region Privates Methods
        
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            
            this.txtDefaultTemplates.Text = dataSourceSettings.DefaultTemplatePath;
        }
        
        #endregion

        #region Events

         /// <summary>
         /// Opens a folder chooser; the callback receives the selected folder and decides whether
         /// to replace the entry text.
         /// </summary>
         private void OnBrowse(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(folder =>
                {
                    // A null, empty or whitespace-only result leaves the current path in the entry
                    // untouched.
                    if (string.IsNullOrWhiteSpace(folder))
                    {
                        return;
                    }
                    this.txtDefaultTemplates.Text = folder;
                });
        }
        #endregion
    }
}
