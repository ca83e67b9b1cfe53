/*
 * Shows iTerm port-forwarding settings by hosting an SSHPortForwardingConfigurationViewController
 * inside a view built in code. LoadView wraps the child's view, then UpdateUI fills the child's
 * table model from the strings in ConnectionModel.ITerm.PortForwardings. OnBeforeOKClick runs
 * UpdatePortForwardings first and reaches the base check only when it succeeds.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ITermConnectionPortForwardingSettingsViewController : BaseSettingsViewController
    {
        SSHPortForwardingConfigurationViewController sshPortForwardingConfigurationViewController;
        /// <summary>
        /// No nib name or bundle is passed; the view is made in LoadView.
        /// </summary>
        public ITermConnectionPortForwardingSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, null, null)
        {

        }

        public override void LoadView()
        {
            this.sshPortForwardingConfigurationViewController = new SSHPortForwardingConfigurationViewController();

            var nsView = new BaseView(this.sshPortForwardingConfigurationViewController.View.Bounds);
            // The wrapper takes the child's bounds size as its preferred size.
            nsView.PreferredSize = nsView.Frame.Size;
            nsView.AddSubview(this.sshPortForwardingConfigurationViewController.View);
            this.View = nsView;
            this.UpdateUI();
        }

        public override bool OnBeforeOKClick()
        {
            if (this.UpdatePortForwardings())
            {
                return base.OnBeforeOKClick();
            }

            return false;            
        }

        void UpdateUI()
        {
            if (this.ConnectionModel.ITerm.PortForwardings != null)
            {
                this.ConnectionModel.ITerm.PortForwardings.ForEach((pf) =>
                {
                    // Each stored string is parsed by FromString and appended as one row; a null
                    // list leaves the table empty.
                    var model = this.sshPortForwardingConfigurationViewController.PortForwardingsModel.InsertObject(Client.Scaffolds.SSHPortForwardingConfigurationModel.FromString(pf));                    
                });
            }
        }
    }
}
