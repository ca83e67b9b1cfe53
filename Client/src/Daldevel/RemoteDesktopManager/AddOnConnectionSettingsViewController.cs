/*
 * Hosts an add-on connection's settings editor inside a box. After the nib loads, a second
 * settings controller is built by the AddOnSettingsView factory for the same type descriptor,
 * given this controller's edit mode and new flag, and bound to its Model, ConnectionEditMode and
 * Carrier. The OK check runs this controller's own validation first and then the inner
 * controller's.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;




namespace Daldevel.RemoteDesktopManager
{
	[Register("AddOnConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(AddOnConnectionTypeDescriptor))]
	public class AddOnConnectionSettingsViewController : BaseSettingsViewController
	{
		private BaseSettingsViewController _innerController;

		#region Constructors

		public AddOnConnectionSettingsViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public AddOnConnectionSettingsViewController(NSCoder coder) : base(coder) { }

		public AddOnConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AddOnSettingsView", NSBundle.MainBundle) { }

		#endregion Constructors

		public AddOnConnectionSettingsView View
		{
			get
			{
				return (AddOnConnectionSettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Everything below depends on the factory returning a BaseSettingsViewController for
			// this descriptor; any other type makes this cast throw.
			_innerController = (BaseSettingsViewController)ViewControllerFactories.AddOnSettingsView.CreateController(this.ConnectionTypeDescriptor);
			_innerController.ConnectionEditMode = this.ConnectionEditMode;
			_innerController.IsNew = this.IsNew;
			// These bindings keep the inner controller's Model, ConnectionEditMode and Carrier in
			// step with this controller's values later on, not just at setup.
			_innerController.Bind(Extensions.ToNSString("Model"), this, "Model", ObjectHelper.NSDictionaryEmpty);
			_innerController.Bind(Extensions.ToNSString("ConnectionEditMode"), this, "ConnectionEditMode", ObjectHelper.NSDictionaryEmpty);
			_innerController.Bind(Extensions.ToNSString("Carrier"), this, "Carrier", ObjectHelper.NSDictionaryEmpty);

			this.boxAddOnSettingsView.ContentView = _innerController.View;
		}

		public override bool OnBeforeOKClick()
		{
			// Returns true only if both checks pass; when the base check fails, the inner
			// controller is never asked.
			if(!base.OnBeforeOKClick())
			{
				return false;
			}

			return _innerController.OnBeforeOKClick();
		}

		[Outlet]
		private NSBox boxAddOnSettingsView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (boxAddOnSettingsView != null)
			{
				boxAddOnSettingsView.Dispose();
				boxAddOnSettingsView = null;
			}
		}
    }
}
