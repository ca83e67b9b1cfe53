/*
 * Hosts the settings editor for SSH command-line session tool connections, registered with
 * Objective-C and tied to its descriptor type by attribute. Three constructors cover creation from
 * a native handle, from an archive and from a descriptor. Validation on OK defers to the base
 * class first, then adds the command-line check.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Settings editor for SSH command-line session tool connections; the only extra check is on
	/// OK.
	/// </summary>
	[Register("SSHCommandLineConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(SSHCommandLineSessionToolConnectionTypeDescriptor))]
    public class SSHCommandLineConnectionSettingsViewController : BaseSettingsViewController
	{
		public SSHCommandLineConnectionSettingsViewController(System.IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SSHCommandLineConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

        /// <summary>
        /// Loads the view named SSHCommandLineConnectionSettingsView from the main bundle for the
        /// given descriptor.
        /// </summary>
        public SSHCommandLineConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"SSHCommandLineConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides the base View with a hard cast, so an InvalidCastException follows if the loaded
        /// view is another type.
        /// </summary>
        public new SSHCommandLineConnectionSettingsView View => (SSHCommandLineConnectionSettingsView)base.View;

        #region IModalOkButtonData

        public override bool OnBeforeOKClick()
        {
            // A failure in the base checks stops OK before the command line is looked at.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // An empty command line is rejected only in wizard mode; other edit modes accept it.
            if (this.ConnectionEditMode == ConnectionEditMode.Wizard)
            {
                if (string.IsNullOrEmpty(ConnectionModel.CommandLine))
                {
                    // The dialog's result is not used; returning false is what blocks the OK.
                    var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty, false);
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
