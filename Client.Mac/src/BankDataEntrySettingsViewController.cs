/*
 * Provides the settings page for bank data entries: a view with no behaviour of its own and a
 * controller whose one outlet is a password view for the PIN. AwakeFromNib binds that view to the
 * bank PIN on the connection model. It also binds the view's text field to this controller's
 * formattedPin and passwordHidden keys. Release removes those three bindings, but only after the
 * base release succeeds.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Mac.Console;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Main;
using Foundation;
using SparkleLib;
using System.Linq;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{    
	[Register("BankDataEntrySettingsView")]
	public class BankDataEntrySettingsView : BaseView
	{
		public BankDataEntrySettingsView (IntPtr handle) : base (handle) {}

		[Export("initWithCoder:")]
		public BankDataEntrySettingsView (NSCoder coder) : base (coder) {}

		void DisposeUIElements () {}
	}

	[Register("BankDataEntrySettingsViewController")]
	[EditorForTypeDescriptor(typeof(DataEntryBankConnectionTypeDescriptor))]
	public class BankDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		public BankDataEntrySettingsViewController (IntPtr handle) : base (handle) {}

		[Export("initWithCoder:")]
		public BankDataEntrySettingsViewController (NSCoder coder) : base (coder) {}

		public BankDataEntrySettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, NibHelper.ControllerName("BankDataEntrySettingsView"), NSBundle.MainBundle)
		{}

		public new BankDataEntrySettingsView View => (BankDataEntrySettingsView)base.View;

		#region UI Elements		
		[Outlet]		
		RDMPasswordView pvPin { get; set; }	

		void DisposeUIElements ()
		{
			if (pvPin != null) {
				pvPin.Dispose ();
				pvPin = null;
			}
		}
		#endregion	
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            // Only the show/hide toggle is offered; the option button is hidden.
            pvPin.ShowOptionButton = false;
            pvPin.ShowToggleButton = true;
            // The "adapter" binding links the control to the PIN through the
            // DataEntry.BankValue.Pin key path.
            pvPin.Bind("adapter", ConnectionModel, "DataEntry.BankValue.Pin", ObjectHelper.NSDictionaryEmpty);
            // NSContinuouslyUpdatesValueBindingOption set to 1 pushes each keystroke to
            // formattedPin rather than waiting for editing to end.
            pvPin.TextField.Bind("value", this, "formattedPin", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPin.TextField.Bind("hidden", this, "passwordHidden", ObjectHelper.NSDictionaryEmpty);

        }


        public override bool OnBeforeOKClick()
		{
			// With no Bank type info, OK is accepted without running the base check.
			var info = this.ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(t => t.DataEntryConnectionType == DataEntryConnectionType.Bank);
			if (info == null)
				return true;
			
			return base.OnBeforeOKClick();
		}

        public override bool Release()
        {
            // If the base refuses to release, the bindings stay in place and false is returned.
            if (!base.Release())
                return false;

            // The bindings are removed in reverse order of AwakeFromNib, text field first, then
            // the adapter.
            pvPin.TextField.Unbind("value");
            pvPin.TextField.Unbind("hidden");
            pvPin.Unbind("adapter");
                        
            return true;
        }

 
    }
}
