/*
 * Embeds an add-on's own settings controller inside a box on this settings page. In AwakeFromNib
 * the child controller is built by a factory from this page's connection type descriptor, given
 * the same edit mode and new-connection flag, bound to this controller's settings,
 * default-settings and metadata keys, and placed as the box's content. OK validation runs through
 * this controller first and then through the child.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AddOnConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(AddOnConnectionTypeDescriptor))]
	public class AddOnConnectionSettingsViewController : BaseSettingsViewController
	{
		public AddOnConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}
        
		[Export("initWithCoder:")]
		public AddOnConnectionSettingsViewController (NSCoder coder) : base(coder)
		{

		}
		
		public AddOnConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AddOnConnectionSettingsView", NSBundle.MainBundle)
		{
			
		}
		
		[Outlet]
		NSBox boxAddOnSettingsView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (boxAddOnSettingsView != null)
			{
				boxAddOnSettingsView.Dispose();
				boxAddOnSettingsView = null;
			}
		}

		public AddOnConnectionSettingsView View { get { return (AddOnConnectionSettingsView)base.View; } }

		BaseSettingsViewController _settingsView;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The child is created only after the base controller has finished waking, and it is
			// created from the same descriptor this page was opened with.
			_settingsView = ViewControllerFactories.AddOnSettingsView.CreateController(ConnectionTypeDescriptor);
			// Edit mode and the new flag are copied before the child's View is read below, so the
			// child has them when its view is shown.
			_settingsView.ConnectionEditMode = ConnectionEditMode;
			_settingsView.IsNew = IsNew;

			// Each binding ties a key on the child to the same-named key on this controller (or
			// "addOnConnectionSetting" for "settings"), so the child reads and writes the values
			// through this page.
			_settingsView.Bind("settings", this, "addOnConnectionSetting", ObjectHelper.NSDictionaryEmpty);
			_settingsView.Bind("addonDefaultSettings", this, "addonDefaultSettings", ObjectHelper.NSDictionaryEmpty);
			_settingsView.Bind("settingsMetaData", this, "settingsMetaData", ObjectHelper.NSDictionaryEmpty);
			
			boxAddOnSettingsView.ContentView = _settingsView.View;
		}
		
		/// <summary>
		/// OK goes through only if both accept; when the base check fails, the child is never
		/// asked.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			return _settingsView.OnBeforeOKClick();
		}
	}
	
}
