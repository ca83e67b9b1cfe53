/*
 * Hosts an Avalonia permissions editor inside a data source settings pane. `LoadView` builds a
 * `PermissionsViewModel`, fills it from the `DataSourceSettings` given to the constructor, and
 * adds an `AvaloniaView` pinned to all four edges. `OnBeforeOKClick` writes the edits back into
 * that same settings object, so the view must have been loaded first, because that is where
 * `permissionModel` is created.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    public class DataSourceSettingsVaultSettingsViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// Created in `LoadView`; it stays null until then.
        /// </summary>
        private PermissionsViewModel permissionModel;
        /// <summary>
        /// The caller's settings object: it is both read in `LoadView` and written in
        /// `OnBeforeOKClick`.
        /// </summary>
        private DataSourceSettings dataSourceSettings;
        
        public DataSourceSettingsVaultSettingsViewController(ConnectionEngine engine, DataSourceSettings dataSourceSettings) : base(engine)
        {
            this.dataSourceSettings = dataSourceSettings;
        }

        public override void LoadView()
        {
            base.LoadView();
            
            permissionModel = new PermissionsViewModel(Engine, true);
            permissionModel.LoadConnectionInControls(Engine, dataSourceSettings);
            var permissionView = new AvaloniaView<PermissionsViewModel>(permissionModel, Engine);
            // Autoresizing masks are turned off so that only the explicit constraints below size
            // and place the hosted view.
            permissionView.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddSubview(permissionView);
            
            // All four edges are set equal with multiplier 1 and constant 0, so the hosted view
            // exactly fills the pane.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(permissionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    View,
                    NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(permissionView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    View,
                    NSLayoutAttribute.Right, 1f, 0),
                NSLayoutConstraint.Create(permissionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    View,
                    NSLayoutAttribute.Bottom, 1f, 0),
                NSLayoutConstraint.Create(permissionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    View,
                    NSLayoutAttribute.Left, 1f, 0)
            });
        }
        
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;
            
            // Runs only when the base validation passed, and copies the control values into the
            // settings object received at construction.
            permissionModel.SaveConnectionFromControls(dataSourceSettings);
            
            return true;
        }
    }
}
