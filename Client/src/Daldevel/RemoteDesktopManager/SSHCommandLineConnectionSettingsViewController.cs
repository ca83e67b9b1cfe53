/*
 * Supplies the settings editor for SSH command-line session connections, pairing a nib-loaded view
 * with a controller built from a connection type descriptor. Before the dialog accepts, the
 * controller runs the base validation. Then, only when a new connection is being added, it rejects
 * an empty command line with an error message.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Foundation;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;

    [Register("SSHCommandLineConnectionSettingsView")]
    public class SSHCommandLineConnectionSettingsView : BaseView
    {
        public SSHCommandLineConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SSHCommandLineConnectionSettingsView(NSCoder coder) : base(coder)
        {

        }
    }

    [EditorForTypeDescriptor(typeof(SSHCommandLineSessionToolConnectionTypeDescriptor))]
    [Register("SSHCommandLineConnectionSettingsViewController")]
    public class SSHCommandLineConnectionSettingsViewController : BaseSettingsViewController
    {
        public SSHCommandLineConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SSHCommandLineConnectionSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Loads the nib whose name matches this class and passes the descriptor on to the base
        /// settings controller.
        /// </summary>
        public SSHCommandLineConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(SSHCommandLineConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }

        public new SSHCommandLineConnectionSettingsView View => (SSHCommandLineConnectionSettingsView)base.View;

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;
            
            // Editing an existing connection skips this check, so an empty command line is
            // accepted there.
            if (this.ConnectionEditMode == ConnectionEditMode.Add)
            {
                // IsNullOrEmpty treats whitespace as a value, so a command line made only of
                // spaces passes.
                if (string.IsNullOrEmpty(ConnectionModel.CommandLine))
                {
                    var result = Kernel.UIService.ShowErrorMessage(
                        MsgResources.TheCommandLineValueIsEmpty, false);
                        
                    return false;
                }
            }

            return true;
        }
    }
}
