/*
 * Shows per-application access switches for a data source as rows of a table bound to an
 * `NSArrayController`. During `AwakeFromNib` the rows are built from `DataSourceSettingsModel`
 * flags: five platform applications always, and six more only when the current data source
 * supports other applications access. The rows are then handed to the controller as its content.
 * Each row is an `ApplicationAccess` `NSObject` whose exported properties serve as the binding
 * keys, and the same row objects are exposed through `ApplicationAccessesList`.
 */
using System;
using AppKit;
using Foundation;

using System.Linq;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using ObjCRuntime;

namespace Client
{
    [Register("TableViewApplicationsTabViewController")]
    public class TableViewApplicationsTabViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// Rows in display order; the list is cleared and refilled by
        /// `LoadApplicationAccessSettings` and exposed through `ApplicationAccessesList`.
        /// </summary>
        private readonly SortableBindingList<ApplicationAccess> applicationsAccesses = new SortableBindingList<ApplicationAccess>();

        public TableViewApplicationsTabViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TableViewApplicationsTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// `DataSourceSettingsModel` must be assigned before `AwakeFromNib` runs, because loading
        /// the rows reads its flags.
        /// </summary>
        public TableViewApplicationsTabViewController(DataSourceSettingsModel dataSourceSettingsModel)
            : base("TableViewApplicationsTabView", NSBundle.MainBundle)
        {
            DataSourceSettingsModel = dataSourceSettingsModel;
        }

        public SortableBindingList<ApplicationAccess> ApplicationAccessesList => applicationsAccesses;

        public new TableViewApplicationsTabView View => (TableViewApplicationsTabView)base.View;

        [Outlet] private NSArrayController applicationsTabArrayController { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            LoadApplicationAccessSettings();

            // The content is a new `NSArray` of the same row objects, so edits made through
            // bindings reach the listed rows, but later `Add` or `Clear` calls on the list do not
            // appear until `Content` is set again.
            applicationsTabArrayController.Content = NSArray.FromNSObjects<ApplicationAccess>(applicationsAccesses.ToArray());
        }

        /// <summary>
        /// `allowedEnabled` defaults to true; only the Mac row passes another value.
        /// </summary>
        private void AddApplicationAccessType(ApplicationAccessType type, bool allowed, bool defaultAccess, bool allowedEnabled = true)
        {
            var applicationAccess = new ApplicationAccess()
            {
                Type = type,
                Allowed = allowed,
                DefaultAccess = defaultAccess,
                AllowedEnabled = allowedEnabled
            };

            applicationsAccesses.Add(applicationAccess);
        }

        private void LoadApplicationAccessSettings()
        {
            applicationsAccesses.Clear();
            AddApplicationAccessType(ApplicationAccessType.Windows, DataSourceSettingsModel.AllowAccessWindowsRDM, DataSourceSettingsModel.AllowAccessWindowsRDMDefault);
            // The Mac row's Allowed switch is disabled when
            // `ApplicationManager.IsRemoteDesktopManager` is true.
            AddApplicationAccessType(ApplicationAccessType.Mac, DataSourceSettingsModel.AllowAccessMacRDM, DataSourceSettingsModel.AllowAccessMacRDMDefault, !ApplicationManager.IsRemoteDesktopManager);
            AddApplicationAccessType(ApplicationAccessType.Linux, DataSourceSettingsModel.AllowAccessLinuxRDM, DataSourceSettingsModel.AllowAccessLinuxRDMDefault);
            AddApplicationAccessType(ApplicationAccessType.IOS, DataSourceSettingsModel.AllowAccessIOSRDM, DataSourceSettingsModel.AllowAccessIOSRDMDefault);
            AddApplicationAccessType(ApplicationAccessType.Android, DataSourceSettingsModel.AllowAccessAndroidRDM, DataSourceSettingsModel.AllowAccessAndroidRDMDefault);

            // `== true` treats a null data source like an unsupported one, which gives 5 rows; a
            // supporting data source gives 11.
            if (ConnectionManager.DataSource?.SupportOtherApplicationsAccess == true)
            {
                AddApplicationAccessType(ApplicationAccessType.CLI, DataSourceSettingsModel.AllowAccessCliDPS, DataSourceSettingsModel.AllowAccessCliDPSDefault);
                AddApplicationAccessType(ApplicationAccessType.Launcher, DataSourceSettingsModel.AllowAccessLauncher, DataSourceSettingsModel.AllowAccessLauncherDefault);
                AddApplicationAccessType(ApplicationAccessType.Scripting, DataSourceSettingsModel.AllowAccessScripting, DataSourceSettingsModel.AllowAccessScriptingDefault);
                AddApplicationAccessType(ApplicationAccessType.Web, DataSourceSettingsModel.AllowAccessWebDPS, DataSourceSettingsModel.AllowAccessWebDPSDefault);
                AddApplicationAccessType(ApplicationAccessType.WebDriver, DataSourceSettingsModel.AllowAccessDWL, DataSourceSettingsModel.AllowAccessDWLDefault);
                AddApplicationAccessType(ApplicationAccessType.Workspace, DataSourceSettingsModel.AllowAccessWorkspace, DataSourceSettingsModel.AllowAccessWorkspaceDefault);
            }
        }

        /// <summary>
        /// Disposes the array controller outlet, if it is connected, and clears the reference.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (applicationsTabArrayController != null)
            {
                applicationsTabArrayController.Dispose();
                applicationsTabArrayController = null;
            }
        }

        /// <summary>
        /// Row model for the table; each `[Export]` name is a KVC key that the nib bindings can
        /// use.
        /// </summary>
        public class ApplicationAccess : NSObject
        {
            private string name;

            [Export("allowed")]
            public bool Allowed { get; set; }

            [Export("allowedEnabled")]
            public bool AllowedEnabled { get; set; }

            [Export("defaultAccess")]
            public bool DefaultAccess { get; set; }

            /// <summary>
            /// Computed on every read, using the same data source condition that decides whether
            /// the six extra rows are added.
            /// </summary>
            [Export("defaultAccessEnabled")]
            public bool DefaultAccessEnabled => ConnectionManager.DataSource?.SupportOtherApplicationsAccess == true;

            [Export("name")]
            public string Name
            {
                get
                {
                    // The localized enum text is cached after the first read, so changing `Type`
                    // later does not change `Name`; an empty result is not cached and is looked up
                    // again on the next read.
                    if (!string.IsNullOrEmpty(name))
                        return name;

                    name = LocalizationManager.GetEnumText(Type);
                    return name;
                }
            }

            public ApplicationAccessType Type { get; set; }
        }
    }
}
