/*
 * Edits the connection settings of an SFTP data source through Cocoa bindings. AwakeFromNib ties
 * the password and port controls to the model, so edits flow straight into it. OnBeforeOKClick
 * runs the base check and then the required-field checks, and it allows OK only when all of them
 * pass.
 */
using System;

using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SFTPConnectionTabViewController")]
	public class SFTPConnectionTabViewController : BgalvoTecSourceViewController
	{
		#region Constructors

		public SFTPConnectionTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SFTPConnectionTabViewController (NSCoder coder) : base (coder)
		{
		}

        public SFTPConnectionTabViewController(Daldevel.RemoteDesktopManager.Business.DataSources.SFTPConnectionDataSource model) 
            : base(SFTPConnectionTabView.DefaultNibName, NSBundle.MainBundle, model)
        {

        }

		#endregion

		#region Outlets

		[Outlet]
		private Client.Controls.PortSelectorView psPort { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword { get; set; }

		/// <summary>
		/// Disposes each non-null outlet and sets it to null, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (psPort != null) {
				psPort.Dispose ();
				psPort = null;
			}
		}

		#endregion

		#region Properties

		public new Client.Scaffolds.SFTPConnectionDataSourceModel ConnectionDataSource {
			get {
				return base.ConnectionDataSource as Client.Scaffolds.SFTPConnectionDataSourceModel;
			}
		}

		public new SFTPConnectionTabView View {
			get {
				return (SFTPConnectionTabView)base.View;
			}
		}

		#endregion

        /// <summary>
        /// The base must run first so the nib outlets are connected before they are configured.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();


            //Password View
            pvPassword.ShowOptionButton = false;
            pvPassword.ShowToggleButton = true;

            // Continuous updates push every keystroke into the model's Password rather than
            // waiting for editing to end.
            this.pvPassword.TextField.Bind("value", this.ConnectionDataSource, "Password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            // The negate transformer masks the characters whenever showPassword is false.
            this.pvPassword.Bind("usePasswordChar", this, "showPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });


            // Port View
            this.psPort.Bind("Port", this.ConnectionDataSource, "Port", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            this.psPort.Bind("usePasswordChar", this, "showPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });

            // 22 is the standard SSH port, which SFTP runs over.
            this.psPort.DefaultPort = 22;
        }

        /// <summary>
        /// The fields are checked in a fixed order: Name, Host, Filename, UserName, Password. The
        /// first empty one shows its message and returns false. For example, with Name set and Host
        /// empty, only the host message appears, and the later fields are not checked.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.Host))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.Filename))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceFilenameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.UserName))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.Password))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

			// Runs only after all checks pass, so a rejected dialog keeps the master key password.
			if (this.ConnectionDataSource.PromptForMasterKeyPassword)
			{
                ConnectionDataSource.MasterKeyPassword = string.Empty;
			}

			return true;
        }
    }
}
