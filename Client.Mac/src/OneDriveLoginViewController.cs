/*
 * Controller for a OneDrive login view loaded from the OneDriveLoginView nib; it exposes LiveID
 * and Password as key-value-observable properties for bindings and sets the header title and image
 * once the nib awakes.
 */
using System;
using Foundation;
using AppKit;
using System.CodeDom.Compiler;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OneDriveLoginViewController")]
	public class OneDriveLoginViewController : BaseViewController
	{		
		#region Constructors
		
		public OneDriveLoginViewController (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public OneDriveLoginViewController(NSCoder coder) : base (coder)
		{
		}

		public OneDriveLoginViewController() : base ("OneDriveLoginView", NSBundle.MainBundle)
		{
		}

		#endregion

        #region Variables

        private string _liveID;
        private string _password;
        private HeaderView _hvHeaderView;

        #endregion

        #region Properties (Outlets/ Binding)

        [Outlet]
        private HeaderView hvHeaderView
        {
            get { return _hvHeaderView; }
            set { _hvHeaderView = value; }
        }


        /// <summary>
        /// The setter wraps the assignment in change notifications so bound fields and observers
        /// see updates; the key string must match the Export name, as for password.
        /// </summary>
        [Export("liveID")]
        public string LiveID
        {
            get
            {
                return this._liveID;
            }
            set
            {
                this.WillChangeValue("liveID");
                this._liveID = value;
                this.DidChangeValue("liveID");
            }
        }

        [Export("password")]
        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                this.WillChangeValue("password");
                this._password = value;
                this.DidChangeValue("password");
            }
        }  
        
        public new OneDriveLoginView View
        {
            get
            {
                return (OneDriveLoginView)base.View;
            }
        }

        #endregion


        #region Methods

        public override void AwakeFromNib()
		{			
			base.AwakeFromNib();
           
            // The header title comes from the SkyDrive connection type resource, while the image
            // is the large OneDrive session icon.
            this.hvHeaderView.Title = BusinessResources.ConnectionType_SkyDrive;
            this.hvHeaderView.Image = ImageResources.SessionOneDriveLarge;
        }		

		/// <summary>
		/// Disposes the header outlet and sets it to null; the null check makes a second call do
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
            if (this.hvHeaderView != null)
            {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }
        }

		#endregion
	}
}
