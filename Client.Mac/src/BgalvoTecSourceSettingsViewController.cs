/*
 * A base controller for the data-source settings pages. It holds the settings model that their
 * controls bind to and an enabled flag, and exposes both to Cocoa key-value coding under their
 * exported names. Subclasses bind controls to the model instance present when they build their
 * views. Replacing the model afterwards does not rebind those controls to the new instance.
 */
using System;
using Foundation;
using AppKit;
using Client.Scaffolds;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class BgalvoTecSourceSettingsViewController : BaseViewController
    {
        private DataSourceSettingsModel dataSourceSettingsModel;

        public BgalvoTecSourceSettingsViewController() : base()
        {
        }

        public BgalvoTecSourceSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BgalvoTecSourceSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public BgalvoTecSourceSettingsViewController(string nibName, NSBundle bundle) : base(nibName, bundle)
        {
        }

        public BgalvoTecSourceSettingsViewController(Managers.ConnectionEngine engine) : base(engine)
        {
        }
        /// <summary>
        /// The settings model under the short name the tabs build their key paths from.
        /// </summary>
        protected DataSourceSettingsModel Model => DataSourceSettingsModel;

        [Export("dataSourceSettingsModel")]
        public DataSourceSettingsModel DataSourceSettingsModel
        {
            get => dataSourceSettingsModel; set
            {
                // The Will/Did pair uses the exported key, so anything bound to this controller
                // through "dataSourceSettingsModel" re-reads the value when the model is replaced.
                WillChangeValue("dataSourceSettingsModel");
                dataSourceSettingsModel = value;
                DidChangeValue("dataSourceSettingsModel");
            }
        }

        /// <summary>
        /// Starts true, so a page counts as enabled until something sets it false.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Whether the page is enabled: the settings dialog binds each page's "enabled" to its own.
        /// </summary>
        [Export("enabled")]
        public bool Enabled
        {
            get => enabled; set
            {
                WillChangeValue("enabled");
                enabled = value;
                DidChangeValue("enabled");
            }
        }
    }
}
