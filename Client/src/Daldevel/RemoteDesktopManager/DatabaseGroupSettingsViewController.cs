/*
 * Edits database group settings by embedding a connection-string editor. Its server instance,
 * authentication and database name are bound to the group details. LoadView builds the container
 * view in code, and OK runs the base checks only for database groups.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(GroupDatabaseConnectionTypeDescriptor))]
    public partial class DatabaseGroupSettingsViewController : BaseGroupSettingsViewController
    {
        /// <summary>
        /// Created with the controller, so its view can size the container when LoadView runs.
        /// </summary>
        readonly ConnectionStringViewController _cntDatabaseConnection = new ConnectionStringViewController();

        public DatabaseGroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public DatabaseGroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public DatabaseGroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DatabaseGroupConnectionView", NSBundle.MainBundle)
        {
        }

        public override void LoadView()
        {
            // The container takes the embedded view's frame and uses its size as its preferred
            // size.
            View = new BaseView();
            View.Frame = _cntDatabaseConnection.View.Frame;
            View.PreferredSize = new CGSize(_cntDatabaseConnection.View.Frame.Size);

            _cntDatabaseConnection.Bind("serverInstance".ToNSString(), this.ConnectionModel.GroupDetails, "ServerInstance",
                NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // The editor's authenticaion key is stored in GroupDetails.ConnectionString.
            _cntDatabaseConnection.Bind("authenticaion".ToNSString(), this.ConnectionModel.GroupDetails, "ConnectionString",
                NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            _cntDatabaseConnection.Bind("DatabaseName".ToNSString(), this.ConnectionModel.GroupDetails, "DatabaseName",
                NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Ties the editor's ParsedConnectionString to this controller's own property of that
            // name.
            _cntDatabaseConnection.Bind("ParsedConnectionString".ToNSString(), this, "ParsedConnectionString", null);


            // The embedded view is added last, after all bindings are in place.
            View.AddSubview(_cntDatabaseConnection.View);
        }

        public override bool OnBeforeOKClick()
        {
            // Group types other than Database are accepted without the base checks.
            if (this.ConnectionModel.GroupDetails.GroupType != GroupConnectionType.Database)
                return true;
            return base.OnBeforeOKClick();
        }
    }
}
