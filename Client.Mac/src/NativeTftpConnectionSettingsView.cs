/*
 * Provides the macOS settings editor for a native TFTP connection: a nib-backed view class and a
 * controller that loads the "NativeTftpConnectionSettingsView" nib from the main bundle. When the
 * nib wakes, the controller binds the port selector to the FTP section of the connection model.
 * The browse actions write the chosen host, local folder and log file path into that same FTP
 * section. An OK click is accepted only when the base checks pass and a host is present.
 */
using System;
using RemoteDesktopManager.Business;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using DialogHelper = Daldevel.RemoteDesktopManager.DialogHelper;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name so the nib can instantiate
	/// it.
	/// </summary>
	[Register("NativeTftpConnectionSettingsView")]
	public class NativeTftpConnectionSettingsView : BaseView
	{
		#region Constructors
		public NativeTftpConnectionSettingsView (nint handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public NativeTftpConnectionSettingsView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}

    [EditorForTypeDescriptor(typeof(RemoteDesktopManager.Business.NativeTftpConnectionTypeDescriptor))]
    [Register("NativeTftpConnectionSettingsViewController")]
    public class NativeTftpConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        public NativeTftpConnectionSettingsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NativeTftpConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

		/// <summary>
		/// The descriptor goes to the base controller, which loads the named nib from the main
		/// bundle.
		/// </summary>
		public NativeTftpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "NativeTftpConnectionSettingsView", NSBundle.MainBundle)
        {
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with a cast to the typed view, so the cast throws if the nib's root
        /// view is of another class.
        /// </summary>
        public new NativeTftpConnectionSettingsView View
        {
            get { return (NativeTftpConnectionSettingsView) base.View; }
        }

        [Outlet]
        PortSelectorView psPort { get; set; }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			// The default is set before the bindings are made; 69 is the standard TFTP port.
			psPort.DefaultPort = 69;

            // Binds the selector's Port to the "port" key of ConnectionModel.FTP, so the value
            // shown and the model value stay in sync.
            psPort.Bind("Port",
                ConnectionModel.FTP, "port");

            // The selector's enabled state follows the controller's "StandardPort" key.
            psPort.Bind("enabled",
                this, "StandardPort");
        }

        #region IConnectionSettings implementation

        public override bool OnBeforeOKClick()
        {
            // The base validation runs first, and a failure there stops before the host check.
            if (!base.OnBeforeOKClick())
                return false;

            // A host made only of whitespace counts as missing.
            if (string.IsNullOrWhiteSpace(ConnectionModel.FTP.Host))
            {
                Kernel.UIService.ShowValidationMessage(Properties.MsgResources.TheHostIsRequired);
                return false;
            }

            return true;
        }

		#endregion

        [Action("butBrowseHostClick:")]
        void butBrowseHostClick(NSObject sender)
        {
            // A null result leaves the current host unchanged.
            string host = Kernel.UIService.SelectHost(null);
            if (host != null)
                ConnectionModel.FTP.Host = host;
        }

		[Action("butBrowseLocalPathClick:")]
		void butBrowseLocalPathClick(NSObject sender)
		{
            // The selection arrives in OpenPanel_Delegate.
            DialogHelper.ShowOpenPanel(
                new string[0],
                false,
                false,
                true,
                false,
                string.Empty,
                OpenPanel_Delegate,
                false,
                true);
		}

		private void OpenPanel_Delegate(string[] arrayOfPath)
		{
			// A null or empty selection leaves LocalPath unchanged, and only the first selected
			// path is used.
			if (arrayOfPath != null && arrayOfPath.Length > 0)
				ConnectionModel.FTP.LocalPath = arrayOfPath[0];
		}

		[Action("butBrowseLogFileClick:")]
		void butBrowseLogFileClick(NSObject sender)
		{
            // The save panel is filtered with the log filter, and its result is handed to
            // SavePanel_Delegate.
            DialogHelper.ShowSavePanel(
                FilterConsts.LOG_FILTER,
                string.Empty,
                true,
                true,
                SavePanel_Delegate,
                false,
                null
            );
		}

		private void SavePanel_Delegate(string filename)
		{
			// The filename is stored as given, with no check for null or empty.
			ConnectionModel.FTP.LogPath = filename;
		}
        #endregion

        #region Dispose

        /// <summary>
        /// Each outlet is set to null after disposal, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }

        #endregion
    }
}
