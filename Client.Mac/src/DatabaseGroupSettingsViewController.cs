/*
 * Builds the settings view of a database group in code by hosting a ConnectionStringViewController
 * inside an empty BaseView. LoadView sizes the host to the embedded view and binds the embedded
 * controller's ServerName, UserName and Db to the Address, Username and Db keys of GroupDetails
 * with continuous updates. It then binds the embedded PasswordGenerator to this controller's own,
 * and adds the embedded view last. OnBeforeOKClick runs the base validation only for Database
 * groups.
 */
using System;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(GroupDatabaseConnectionTypeDescriptor))]
    public class DatabaseGroupSettingsViewController : BaseGroupSettingsViewController
    {
        /// <summary>
        /// Created together with this controller, and reused for its whole lifetime as the single
        /// editor of the connection string.
        /// </summary>
        private readonly ConnectionStringViewController connectionStringController = new ConnectionStringViewController();

        #region Controller lifecycle

        public DatabaseGroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DatabaseGroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public DatabaseGroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DatabaseGroupSettingsViewController", NSBundle.MainBundle)
        {

        }

        #endregion

        public override void LoadView()
        {
            this.View = new BaseView();
            // Reading the embedded controller's View loads that view, so its frame is known before
            // the host view is sized.
            this.View.Frame = this.connectionStringController.View.Frame;
            // PreferredSize is copied from the embedded view's frame size, so the host reports the
            // same size as its content.
            this.View.PreferredSize = new CGSize(this.connectionStringController.View.Frame.Size);

            // The group's Address is shown as the server name, and each edit is written back on
            // every keystroke.
            this.connectionStringController.Bind(nameof(this.connectionStringController.ServerName), this.ConnectionModel.GroupDetails, nameof(this.ConnectionModel.GroupDetails.Address), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.connectionStringController.Bind(nameof(this.connectionStringController.UserName), this.ConnectionModel.GroupDetails, nameof(this.ConnectionModel.GroupDetails.Username), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.connectionStringController.Bind(nameof(this.connectionStringController.Db), this.ConnectionModel.GroupDetails, nameof(this.ConnectionModel.GroupDetails.Db), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Binds the embedded controller's PasswordGenerator key to this controller's
            // PasswordGenerator, with no options.
            this.connectionStringController.Bind(nameof(this.PasswordGenerator), this, nameof(this.PasswordGenerator), ObjectHelper.NSDictionaryEmpty);

            this.View.AddSubview(this.connectionStringController.View);
        }

        public override bool OnBeforeOKClick()
        {
            // Any other group type returns true without base validation.
            if (this.ConnectionModel.GroupDetails.GroupType != GroupConnectionType.Database)
            {
                return true;
            }
            return base.OnBeforeOKClick();
        }
    }
}
