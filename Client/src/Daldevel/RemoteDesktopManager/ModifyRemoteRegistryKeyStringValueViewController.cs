/*
 * Backs a nib-loaded view for editing a remote registry string value. It exposes Data and Name
 * through key-value coding so that bound controls track their changes. AwakeFromNib fills the
 * header with an image and a title once outlets are connected.
 */
using System;
using Foundation;
using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ModifyRemoteRegistryKeyStringValueViewController")]
	public class ModifyRemoteRegistryKeyStringValueViewController : BaseViewController
	{
		private string data;
		private string name;

		public ModifyRemoteRegistryKeyStringValueViewController(nint handle) : base(handle)
		{
			
		}
		
		[Export ("initWithCoder:")]
		public ModifyRemoteRegistryKeyStringValueViewController(NSCoder coder) : base(coder)
		{
		}
		
		public ModifyRemoteRegistryKeyStringValueViewController() : base("ModifyRemoteRegistryKeyStringValueView", NSBundle.MainBundle)
		{
		}

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}
		
		/// <summary>
		/// The cast throws if the loaded view is not a ModifyRemoteRegistryKeyStringValueView.
		/// </summary>
		public new ModifyRemoteRegistryKeyStringValueView View
		{
			get
			{
				return (ModifyRemoteRegistryKeyStringValueView) base.View;
			}
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
			
			// The outlet is connected only after the nib loads, so it must not be used from the
			// constructors.
			hvHeaderView.Image = ImageResources.RibbonRemoteRegistryLarge;
			hvHeaderView.Title = UIResources.FrmModifyRemoteRegistryKeyStringValue_WizardTitle;
		}

		[Export ("data")]
		public string Data
		{
			get
			{
				return data;
			}
			set
			{
				// The Will/Did pair notifies key-value observers, and its key must match the
				// exported name "data".
				WillChangeValue ("data");
				data = value;
				DidChangeValue ("data");
			}
		}

		[Export ("name")]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				WillChangeValue ("name");
				name = value;
				DidChangeValue ("name");
			}
		}
	}
}
