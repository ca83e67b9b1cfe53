/*
 * Controller for the message page of the data-source settings. The parameterless constructor loads
 * the DataSourceSettingsMessageTabView nib from the main bundle, and the clear button empties the
 * model's system message.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsMessageTabViewController")]
    public partial class DataSourceSettingsMessageTabViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        public DataSourceSettingsMessageTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsMessageTabViewController(NSCoder coder) : base(coder)
        {
        }

        public DataSourceSettingsMessageTabViewController() : base("DataSourceSettingsMessageTabView", NSBundle.MainBundle)
        {
        }

        
        #endregion
    
        #region Getters/Setters

        new public DataSourceSettingsMessageTabView View
        {
            // The cast throws InvalidCastException if the loaded root view is of another type.
            get { return (DataSourceSettingsMessageTabView)base.View; }
        }

        #endregion

        #region Methods
        [Action("butClearClick:")]
        private void ButtonClearClick(NSObject sender)
        {
            // Sets an empty string rather than null, and goes through the model's own setter.
            DataSourceSettingsModel.SystemMessage = string.Empty;
        }

        #endregion
    }
}
