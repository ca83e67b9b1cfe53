/*
 * Backs a form for editing a single string registry value, exposing the value name and data as
 * Key-Value Coding properties for bindings. Each setter wraps the store in WillChangeValue and
 * DidChangeValue, so bound controls refresh when code assigns Name or Data.
 */
using System;
using System.Linq;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using ObjCRuntime;
using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.PropertiesForms;


namespace Daldevel.RemoteDesktopManager
{
	[Register("ModifyRemoteRegistryKeyStringValueView")]
	public class ModifyRemoteRegistryKeyStringValueView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ModifyRemoteRegistryKeyStringValueView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ModifyRemoteRegistryKeyStringValueView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}

	public partial class ModifyRemoteRegistryKeyStringValueViewController : BaseViewController
	{
		private string _data = null;
		private string _name = null;
		
		[Export("name")]
		public string Name
		{
			get
			{
				return (_name);
			}
			set
			{
				WillChangeValue("name");
				_name = value;
				DidChangeValue("name");
			}
		}
		
		/// <summary>
		/// Stored as given with no conversion; null until assigned.
		/// </summary>
		[Export("data")]
		public string Data
		{
			get
			{
				return (_data);
			}
			set
			{
				WillChangeValue("data");
				_data = value;
				DidChangeValue("data");
			}
		}
		
		public new ModifyRemoteRegistryKeyStringValueView View
		{
			get { return (ModifyRemoteRegistryKeyStringValueView)base.View; }
		}

		#region Constructors
		
		// Called when created from unmanaged code
		public ModifyRemoteRegistryKeyStringValueViewController(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ModifyRemoteRegistryKeyStringValueViewController(NSCoder coder) : base(coder)
		{
		}
		
		/// <summary>
		/// Loads the nib named ModifyRemoteRegistryKeyStringValueView from the main bundle.
		/// </summary>
		public ModifyRemoteRegistryKeyStringValueViewController() : base("ModifyRemoteRegistryKeyStringValueView", NSBundle.MainBundle)
		{
		}
		
		#endregion

		#region Instance Methods
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			// Sets the shared remote registry icon and this form's title on the header outlet,
			// which is connected once the nib has loaded.
			this.hvHeaderView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonRemoteRegistryLarge;
			this.hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmModifyRemoteRegistryKeyStringValue_WizardTitle;
		}
		
		#endregion
	}
}
