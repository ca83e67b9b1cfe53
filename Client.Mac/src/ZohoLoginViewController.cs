/*
 * Defines the Zoho login view and its controller, which loads from the ZohoLoginViewController nib
 * in the main bundle. Once the nib has loaded, the header outlet gets the large credentials image
 * and the wizard title. The Password property holds a string that is exported to key-value coding
 * as password.
 */
using AppKit;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Properties;

using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	#region Views
	[Register ("ZohoLoginView")]
	public class ZohoLoginView : BaseView
	{
		#region Constructors
		public ZohoLoginView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ZohoLoginView(NSCoder coder) : base(coder)
		{			
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
	#endregion

	#region Controllers
	[Register ("ZohoLoginViewController")]
	public class ZohoLoginViewController : BaseViewController
	{
		#region Constructors
		public ZohoLoginViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ZohoLoginViewController(NSCoder coder) : base(coder)
		{			
		}

		public ZohoLoginViewController() : base("ZohoLoginViewController", NSBundle.MainBundle)
		{
		}
		#endregion

		#region Outlets
		[Outlet]
		HeaderView hvHeader { get; set; }

		/// <summary>
		/// Disposes the header outlet and sets it to null.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}
		}

		string __password;

		[Export("password")]
		public string Password
		{
			get
			{
				return __password;
			}

			set
			{
				// Sends key-value change notifications around the assignment.
				WillChangeValue("Password");
				__password = value;
				DidChangeValue("Password");
			}
		}


		#endregion

		#region Properties
		public new ZohoLoginView View
		{
			get
			{
				return (ZohoLoginView)base.View;
			}
		}
		#endregion

		#region Methods
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Outlets are connected only after the nib loads, so hvHeader is set here and not in a
			// constructor.
			hvHeader.Image = Managers.ImageResources.RibbonCredentialsLarge;
			hvHeader.Title = UIResources.FrmZohoLogin_WizardTitle;
		}
		#endregion
	}
	#endregion
}
