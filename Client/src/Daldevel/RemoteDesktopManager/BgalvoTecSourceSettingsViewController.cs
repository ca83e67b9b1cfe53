/*
 * Base for the data source settings tab controllers. It holds one settings model and announces
 * each replacement of it to key-value observing, so Cocoa bindings keyed on
 * "dataSourceSettingsModel" receive the new object.
 */
using System;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class BgalvoTecSourceSettingsViewController : BaseViewController
    {
        #region Constructors

        public BgalvoTecSourceSettingsViewController()
        {
        }

        public BgalvoTecSourceSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public BgalvoTecSourceSettingsViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public BgalvoTecSourceSettingsViewController(string nibName, Foundation.NSBundle bundle) : base(nibName, bundle)
        {
        }

        #endregion

        #region Binding Variables

        Client.Scaffolds.DataSourceSettingsModel _dataSourceSettingsModel;
        /// <summary>
        /// This is exported under the key the parent's Bind calls use. The WillChangeValue and
        /// DidChangeValue pair around the assignment is what pushes the parent's model into each
        /// bound child when the parent sets it.
        /// </summary>
        [Foundation.Export("dataSourceSettingsModel")]
        public Client.Scaffolds.DataSourceSettingsModel DataSourceSettingsModel
        {
            get { return _dataSourceSettingsModel; }
            set
            {
                WillChangeValue("dataSourceSettingsModel");
                _dataSourceSettingsModel = value;
                DidChangeValue("dataSourceSettingsModel");
            }
        }

        #endregion
    }
}
