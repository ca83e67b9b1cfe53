/*
 * Provides the settings editor for connection-string credentials by hosting a separate
 * ConnectionStringViewController inside a plain BaseView and keeping its fields in step with the
 * edited credentials through Cocoa bindings. LoadView builds the container and sets up every
 * binding. OnBeforeOKClick runs on confirmation and discards connection-string values when another
 * credential type is being edited.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Foundation;

    [EditorForTypeDescriptor(typeof(ConnectionStringCredentialResolverConnectionTypeDescriptor))]
    public partial class ConnectionStringSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Child editor created along with this controller; LoadView places its view inside this
        /// controller's container and wires its properties through bindings.
        /// </summary>
        private readonly ConnectionStringViewController _connectionStringViewController = new ConnectionStringViewController();

        public ConnectionStringSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionStringSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public ConnectionStringSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, RegistrationName, NSBundle.MainBundle)
        {
        }

        private CredentialResolverConnectionType EditingResolverType => this.ConnectionModel.Credentials.CredentialType;

        public override void LoadView()
        {
            this.View = new BaseView();

            // Copying the container's frame and making width and height flexible lets the child
            // view fill the container and follow its resizing.
            this._connectionStringViewController.View.Frame = this.View.Frame;
            this._connectionStringViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // The continuously-updates option pushes each keystroke into the credentials instead
            // of waiting for the field to end editing.
            this._connectionStringViewController.Bind(nameof(this._connectionStringViewController.ConnectionString), this.ConnectionModel.Credentials, nameof(PrivateKeyConnectionStringCredentialResolver.ConnectionString), Foundation.NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this._connectionStringViewController.Bind(nameof(this._connectionStringViewController.DataProviderType), this.ConnectionModel.Credentials, nameof(PrivateKeyConnectionStringCredentialResolver.DataProviderType), Foundation.NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this._connectionStringViewController.Bind(nameof(this._connectionStringViewController.DataSourceType), this.ConnectionModel.Credentials, nameof(PrivateKeyConnectionStringCredentialResolver.DataSourceType), Foundation.NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Remote port and host are bound to this controller's own properties, with no options.
            this._connectionStringViewController.Bind(nameof(this._connectionStringViewController.RemotePort), this, nameof(this.RemotePort), ObjectHelper.NSDictionaryEmpty);
            this._connectionStringViewController.Bind(nameof(this._connectionStringViewController.RemoteHost), this, nameof(this.RemoteHost), ObjectHelper.NSDictionaryEmpty);

            this.View.AddSubview(this._connectionStringViewController.View);
            // The container reports the child's preferred size, so its host sizes to the embedded
            // editor.
            this.View.PreferredSize = this._connectionStringViewController.View.PreferredSize;
        }

        public override bool OnBeforeOKClick()
        {
            // With another credential type selected, the connection string is emptied, data source
            // and provider go back to Inherit, and true is returned at once, skipping the base
            // check.
            if (this.EditingResolverType != CredentialResolverConnectionType.ConnectionString)
            {
                this.ConnectionModel.Credentials.ConnectionString = string.Empty;
                this.ConnectionModel.Connection.Credentials.DataSourceType = ConnectionStringDataSourceType.Inherit;
                this.ConnectionModel.Connection.Credentials.DataProviderType = ConnectionStringDataProviderType.Inherit;
                return true;
            }

            return base.OnBeforeOKClick();
        }
    }
}
