/*
 * Controls the host tab of a command-line connection. A browse button asks the UI service for a
 * host and stores the choice in the model. After the nib loads, the password view is bound to the
 * model through Cocoa bindings. ReleaseDesignerOutlets disposes the outlet and clears it.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Daldevel.RemoteDesktopManager.Business;
    using Foundation;
    using AppKit;
    using Client;
    using Client.Controls;
    using System;

    [Register("CmdHostTabViewController")]
    public class CmdHostTabViewController : BaseSettingsViewController
    {
        public CmdHostTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CmdHostTabViewController(NSCoder coder) : base(coder)
        {
        }
        
        public CmdHostTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(CmdHostTabViewController), NSBundle.MainBundle)
        {
        }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        public new CmdHostTabView View
        {
            get { return (CmdHostTabView)base.View; }
        }

        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {
            // A null result means no host was chosen, so the current Host is kept.
            string res = Kernel.UIService.SelectHost();
            if (res != null)
                ConnectionModel.Cmd.Host = res;
        }

        private void ReleaseDesignerOutlets()
        {
            // Disposing and then nulling the outlet makes a repeated call a no-op.
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // The inner text field is bound to Cmd.Password with continuous updates, so the model
            // changes on every keystroke rather than when editing ends. This requires the
            // pvPassword outlet to be connected in the nib.
            this.pvPassword
                .TextField
                .Bind(AppkitConstants.ValueKey, ConnectionModel.Cmd, nameof(ConnectionModel.Cmd.Password), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            
            // The password view itself is bound separately, to ConnectionModel.Password, with no
            // binding options.
            this.pvPassword
                .Bind(AppkitConstants.ValueKey, ConnectionModel, nameof(ConnectionModel.Password), ObjectHelper.NSDictionaryEmpty);
            
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;
        }


        
    }
}
