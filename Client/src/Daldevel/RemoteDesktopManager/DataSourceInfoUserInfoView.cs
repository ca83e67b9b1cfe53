using System;

using AppKit;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The user part of a data source's information page: the user logged in to the data source and
    /// whether that user administers it. The Register name must match the class name in the
    /// interface file.
    /// </summary>
    [Register ("DataSourceInfoUserInfoView")]
    public class DataSourceInfoUserInfoView : Client.BaseView
    {
        private NSTextField lblUserInfo;

        public DataSourceInfoUserInfoView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public DataSourceInfoUserInfoView (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// A null data source clears the text.
        /// </summary>
        public void Setup(BaseConnectionDataSource dataSource)
        {
            if (this.lblUserInfo == null)
            {
                this.lblUserInfo = NSTextField.CreateLabel(string.Empty);
                this.lblUserInfo.Frame = this.Bounds;
                this.lblUserInfo.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                this.AddSubview(this.lblUserInfo);
            }

            this.lblUserInfo.StringValue = dataSource == null
                ? string.Empty
                : $"{UIResources.lblUser}: {dataSource.Security?.CurrentLoggedUserName}\n{UIResources.lblAdministrator}: {(dataSource.Context.IsAdministrator ? UIResources.lblYes : UIResources.lblNo)}";
        }
    }
}
