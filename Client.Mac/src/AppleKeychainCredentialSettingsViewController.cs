/*
 * Edits a connection's keychain credential entry. The browse sheet lists the entry names from the
 * credential service and writes the chosen one into
 * ConnectionModel.Credentials.CredentialManagerEntry. The check button asks the same service
 * whether that name exists and reports the result. A third button opens the Keychain Access app.
 * On OK, validation defers to the base controller only when the NativeKeychain type is selected.
 */
using System;
using System.Diagnostics;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Core;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AppleKeychainCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof (AppleKeychainCredentialResolverConnectionTypeDescriptor))]
    public class AppleKeychainCredentialSettingsViewController : BaseSettingsViewController 
	{
		#region Constructors
        
		public AppleKeychainCredentialSettingsViewController (IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
	    public AppleKeychainCredentialSettingsViewController(NSCoder coder) : base(coder)
	    {
	    }
		
	    public AppleKeychainCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ViewControllerConstants.CredentialSettings, NSBundle.MainBundle)
	    {
	    }
		#endregion

		public AppleKeychainCredentialSettingsView View
		{
			get { return (AppleKeychainCredentialSettingsView)base.View; }
		}

		private CredentialResolverConnectionType CredentialType => ConnectionModel.Credentials.CredentialType;

		public override bool OnBeforeOKClick()
		{
		    // With any other credential type selected, OK is accepted without running the base
		    // checks, so this editor cannot block saving an entry that does not use the keychain.
		    if (this.CredentialType != CredentialResolverConnectionType.NativeKeychain)
			    return true;

			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// Builds a one-column table with one row per available entry name; no entries give an
		/// empty table. The column name "id" must match both the DataPropertyName used in
		/// butBrowseClick and the key read from the selected row.
		/// </summary>
		private DataTable GetDataSourceForComboCredentialManager()
		{
			var ds = new DataTable();

			ds.Columns.Add("id", typeof(string));

			var entries = Kernel.CredentialService.GetAvailableEntries();
			foreach (var entry in entries)
			{
				ds.Rows.Add(entry.Name);
			}

			return ds;
		}

		[Action("butBrowseClick:")]
		void butBrowseClick(NSObject sender)
		{
		    var controller = new SelectFromListViewController(GetDataSourceForComboCredentialManager(),
		        new ColumnBinding[] {new ColumnBinding() {DataPropertyName = "id", HeaderText = UIResources.gbName, Width = 600}}, false);

		    // Only an OK result with a current row changes the entry; cancelling or leaving
		    // nothing selected keeps the previous value.
		    if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
		    {
			    var credential = controller.ListModel.CurrentRow;
				if (credential == null)
					return;
			    ConnectionModel.Credentials.CredentialManagerEntry = (string)credential["id"];
			}
        }

		[Action("butCheckClick:")]
		void butCheckClick(NSObject sender)
		{
			// Checks the name currently stored on the model, so a name typed or picked earlier is
			// tested as it stands.
			if (Kernel.CredentialService.TargetNameExists(ConnectionModel.Credentials.CredentialManagerEntry))
			{
				Kernel.UIService.ShowMessage(MsgResources.ThisCredentialIsValid);
			}
			else
			{
				Kernel.UIService.ShowWarningMessage(MsgResources.SorryThisCredentialDoesNotExist, false);
			}
		}

		[Action("butOpenKeychainClick:")]
		void butOpenKeychainClick(NSObject sender)
		{
			// Launches Keychain Access through the macOS open command with its -a application
			// option.
			Process process = Process.Start("open", "-a Keychain Access");
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
