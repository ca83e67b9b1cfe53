/*
 * Edits the settings of a XenServer console connection through a nib-defined view. AwakeFromNib
 * wires three outlets to the controller: a port selector bound to DefaultPort with 80 as its
 * default, a password field bound continuously to Password, and a quality indicator bound to the
 * same Password key so that it follows what is typed. SelectHost lets the user pick a host and
 * writes it to ConnectionModel.XenServer.Host.
 */
using System;
using AppKit;
using Foundation;

using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(XenServerConsoleConnectionTypeDescriptor))]
	[Register("XenServerConnectionSettingsViewController")]
	public class XenServerConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Constructors

	    public XenServerConnectionSettingsViewController(IntPtr handle) : base(handle)
	    {
	    }

	    [Export("initWithCoder:")]
        public XenServerConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named XenServerConnectionSettings for this descriptor.
        /// </summary>
        public XenServerConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "XenServerConnectionSettings", NSBundle.MainBundle)
		{
			
		}

		#endregion


		#region Outlets

	    [Outlet]
	    private PasswordQualityView passwordQualityView { get; set; }

	    [Outlet]
	    private RDMPasswordView passwordView { get; set; }

	    [Outlet]
	    private PortSelectorView portSelector { get; set; }

		#endregion


		#region Properties

	    /// <summary>
	    /// Declared new so callers get the registered view type; the cast throws if the nib's view
	    /// is of another class.
	    /// </summary>
	    public new XenServerConnectionSettingsView View
	    {
	        get { return (XenServerConnectionSettingsView)base.View; }
	    }

		#endregion


		#region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The binding is set up before the default is assigned; the default port and its label
            // are both 80.
            portSelector.Bind("defaultPort", this, "DefaultPort", null);
            portSelector.DefaultPort = 80;
            portSelector.DefaultPortLabel = 80;

            passwordView.ShowToggleButton = true;
            passwordView.ShowOptionButton = true;
            // Continuous updates mean each keystroke reaches Password, and through it the quality
            // view bound to the same key.
            passwordView.TextField.Bind("value", this, "Password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });

            passwordQualityView.Bind("password", this, "Password", null);
        }
		#endregion


		
		#region Action Methods

	    [Action("SelectHost:")]
	    private void SelectHost(NSObject sender)
	    {
	        // A null result leaves the current host unchanged.
	        var result = Kernel.UIService.SelectHost(null);
	        if (result != null)
	        {
	            this.ConnectionModel.XenServer.Host = result;
	        }
	    }

	    #endregion


		#region Private Methods

	    /// <summary>
	    /// Disposes the three outlet views and nulls them, so a repeated call does nothing.
	    /// </summary>
	    private void CleanUp()
	    {
	        if (this.portSelector != null)
	        {
	            this.portSelector.Dispose();
	            this.portSelector = null;
	        }

	        if (this.passwordView != null)
	        {
	            this.passwordView.Dispose();
	            this.passwordView = null;
	        }

	        if (this.passwordQualityView != null)
	        {
	            this.passwordQualityView.Dispose();
	            this.passwordQualityView = null;
	        }
	    }
		#endregion

        		
	}
}
