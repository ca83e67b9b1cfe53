/*
 * Edits the one-time-password credential of a connection by loading the OTPCredentialSettingsView
 * layout. Once the view loads, it shows the password field with a reveal toggle and no option
 * button, and binds the field's text to the Credentials object of the connection model.
 */
using System;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Action = System.Action;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(OTPCredentialResolverConnectionTypeDescriptor))]
	public partial class OTPCredentialSettingsViewController : BaseSettingsViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public OTPCredentialSettingsViewController (IntPtr handle) : base(handle)
		{
		}
        
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public OTPCredentialSettingsViewController (NSCoder coder) : base(coder)
		{
		}

		public OTPCredentialSettingsViewController (IConnectionTypeDescriptor descriptor) : base(descriptor, "OTPCredentialSettingsView", NSBundle.MainBundle)
		{
		}

		#endregion

		//strongly typed view accessor
		public new OTPCredentialSettingsView View
		{
			get
			{
				return (OTPCredentialSettingsView)base.View;
			}
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			this.pvKey.ShowToggleButton = true;
            this.pvKey.ShowOptionButton = false;

            // Binds the text field's value to the ObjectValue key of ConnectionModel.Credentials
            // with continuous updates set to 1, so each keystroke is pushed into the model rather
            // than only when editing ends.
            this.pvKey.TextField.Bind(NSTextFieldBindingNameKeyForConstant.ValueProperty.ToNSString(), this.ConnectionModel.Credentials, NSBindingNameKeyForConstant.ObjectValue, NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1),AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
        }
	}
}
