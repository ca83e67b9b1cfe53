/*
 * Settings panel for the FTP application sub-mode. It binds a password control to the FTP part of
 * the connection model, offers a host picker, and exposes a session-name list for a combo box. The
 * list holds names from other FTP entries only while the selected application value is 1, and is
 * emptied otherwise. It is computed in AwakeFromNib and again on every selectedApplication change
 * through key-value observing. The observer added there is removed in Release only after the base
 * release succeeds.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Linq;
	using Client;
	using Foundation;
	using Managers;
	using Client.Controls;
	using Core;
	using Properties;
	using Business;
	using Services;

	[Register("FtpApplicationConnectionSettingsViewController")]

	public partial class FtpApplicationConnectionSettingsViewController : BaseSettingsViewController
	{
		RDMPasswordView pvPasswordOutlet;

		NSArray sessionsList;

		public FtpApplicationConnectionSettingsViewController (IntPtr handle) : base (handle) { }

		[Export ("initWithCoder:")]	
		public FtpApplicationConnectionSettingsViewController(NSCoder coder) : base (coder)
		{
		}

		public FtpApplicationConnectionSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "FtpApplicationConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		[Outlet]
		RDMPasswordView pvPassword
		{
			get
			{
				return pvPasswordOutlet;
			}
			set
			{
				pvPasswordOutlet = value;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			// The text field edits the FTP model's password through this binding, so no explicit
			// copy back to the model is needed on OK.
			pvPassword.TextField.Bind(new NSString("Value"), ConnectionModel.FTP, "password", ObjectHelper.NSDictionaryEmpty);
			// Value1 and Value2 pass through the negate transformer, so the control receives true
			// when DbHasPassword or DbHasStoredPassword is false. Value3 and Value4 both follow
			// SharedPasswordEnabled.
			pvPassword.Bind(new NSString("Value1"), ConnectionModel.FTP, "DbHasPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.Bind(new NSString("Value2"), ConnectionModel.FTP, "DbHasStoredPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.Bind(new NSString("Value3"), this, "sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("Value4"), this, "sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
			// Run once here so the list matches the application already selected before any change
			// notification arrives.
			ChangeSessionViewBasedOnType();
			// Observes the selected application so the session list follows it; removed again in
			// Release.
			this.ConnectionModel.FTP.AddObserver(this, "selectedApplication", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		[Action("butBrowseClick:")]
		void butBrowseClick (Foundation.NSObject sender)
		{
			var result = Kernel.UIService.SelectHost(null);

			// A null result from the host picker leaves the current Host unchanged.
			if (result != null)
			{
				ConnectionModel.FTP.Host = result;
			}

		}

		[Export("sessionsList")]
		public NSArray SessionsList 
		{ 
			get 
			{
				return sessionsList;
			} 
			set 
			{ 
				// The field is set directly, so the will/did pair is what tells bound controls to
				// reload the list.
				WillChangeValue("SessionsList");
				sessionsList = value;
				DidChangeValue("SessionsList");
			} 
		}

        [Export("sharedPasswordEnabled")]
	    public bool SharedPasswordEnabled => !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;

		public new FtpApplicationConnectionSettingsView View
		{
			get
			{
				return (FtpApplicationConnectionSettingsView)base.View;
			}
		}

		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			// Only the FTP model's selectedApplication notification is handled here. Any other
			// object or key goes to the base class.
			if (control == ConnectionModel.FTP)
			{
				if (keyPath == "selectedApplication")
				{
					ChangeSessionViewBasedOnType();
					return;
				}
			}

			base.ObserveValue (keyPath, control, change, context);
		}

		public override bool Release()
		{
			// If the base release refuses, the observer stays registered and false is returned.
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.FTP.RemoveObserver(this, "selectedApplication", IntPtr.Zero);

			return true;
		}

		void ChangeSessionViewBasedOnType()
		{
			// Only value 1 offers session names. Any other value sets an empty array rather than
			// null.
			if (ConnectionModel.FTP.SelectedApplication.Value == 1)
			{
				FillComboBox();
			}

			else
			{
				SessionsList = new NSArray();
			}
		}

		/// <summary>
		/// The session names the current vault's other FTP entries already use, each once, sorted.
		/// </summary>
		void FillComboBox()
		{
			// Example: other FTP entries named "b", "a", "b" and one with an empty name give ["a",
			// "b"]. The entry being edited is excluded by reference comparison.
			var sessionNames = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections
				.Where(c => c.ConnectionType == ConnectionType.FTP && c != ConnectionModel.Connection && !string.IsNullOrEmpty(c.Ftp.SessionName))
				.Select(c => c.Ftp.SessionName)
				.Distinct()
				.OrderBy(n => n)
				.ToArray();

			SessionsList = NSArray.FromStrings(sessionNames);
		}
	}
}
