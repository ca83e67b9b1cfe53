/*
 * Edits the host settings of a command-line connection, binding the password view to the command
 * settings and letting the user pick a host from the application's host picker. Bindings are set
 * up in AwakeFromNib, after the base class has run its own setup.
 */
using System;


using AppKit;
using CoreGraphics;

using Client;
using Client.Controls;


using Foundation;


using Daldevel.RemoteDesktopManager.Properties;
using Core;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager {
    [Register("CmdHostTabViewController")]
	public partial class CmdHostTabViewController : BaseSettingsViewController
    {
        public CmdHostTabViewController (IntPtr handle) : base (handle)
        {
        }


		[Export ("initWithCoder:")]
		public CmdHostTabViewController (NSCoder coder) : base (coder)
		{
		}

        public CmdHostTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "CmdHostTabViewController", NSBundle.MainBundle)
        {
        }

        

        public new CmdHostTabView View
        {
            get
            {
                return (CmdHostTabView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The password view's text field and its data are both bound to the command line's
            // password; continuous updates push each keystroke into the model.
            this.pvPassword.TextField.Bind("value", this.ConnectionModel.Cmd, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvPassword.Bind("data", this.ConnectionModel.Cmd, "password", ObjectHelper.NSDictionaryEmpty);
            // Both extra buttons of the password view are turned on for this field.
            this.pvPassword.ShowOptionButton = true;

            this.pvPassword.ShowToggleButton = true;
        }

        [Action("butBrowseClick:")]
        void butBrowseClick(NSObject sender)
        {

            // A null result from the host picker leaves the current host unchanged.
            string hostSelected = Kernel.UIService.SelectHost(null);

            if (hostSelected != null)
            {
                this.ConnectionModel.Cmd.Host = hostSelected;
            }
        }

    }
}
