/*
 * Edits which Apple Keychain entry a connection's credentials point to. Browse lists the entries
 * reported by Kernel.CredentialService in a one-column picker sheet and stores the chosen name in
 * ConnectionModel.Credentials.CredentialManagerEntry. Check reports whether that stored name
 * exists. A third action launches Keychain Access. OK runs the base validation only when the
 * credential type is AppleKeychain.
 */
using System;
using System.Diagnostics;

using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AppleKeychainCredentialSettingsViewController")]
	[EditorForTypeDescriptor(typeof(AppleKeychainCredentialResolverConnectionTypeDescriptor))]
	public class AppleKeychainCredentialSettingsViewController : BaseSettingsViewController
	{
		#region Constructors

		public AppleKeychainCredentialSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AppleKeychainCredentialSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public AppleKeychainCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Resources.AppleKeychainCredentialSettingsViewController, NSBundle.MainBundle)
		{
        }

        #endregion

		public new AppleKeychainCredentialSettingsView View => (AppleKeychainCredentialSettingsView)base.View;

		private CredentialResolverConnectionType CredentialType => this.ConnectionModel.Credentials.CredentialType;

		public override bool OnBeforeOKClick()
		{
			// With any other credential type, OK is accepted without running the base checks.
			if (this.CredentialType != CredentialResolverConnectionType.AppleKeychain)
			{
				return true;
			}

			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// Builds a table with one string column, Name, and one row for each available entry. With
		/// no entries the table keeps the column but has no rows, so the picker shows an empty
		/// list.
		/// </summary>
		private Core.DataTable CreateDataTable()
		{
			Core.DataTable table = new Core.DataTable();
			table.Columns.Add("Name", typeof(string));

			foreach (var tmpEntry in Kernel.CredentialService.GetAvailableEntries())
			{
				table.Rows.Add(new object[] { tmpEntry.Name });
			}

			return table;
		}

		#region View Events

		[Action ("butBrowseClick:")]
		void butBrowseClick (Foundation.NSObject sender)
		{
			SelectFromListViewController modalDialog = new SelectFromListViewController(this.CreateDataTable(), new ColumnBinding[] { new ColumnBinding() { DataPropertyName = "Name", HeaderText = Daldevel.RemoteDesktopManager.Properties.UIResources.gbName, Width = 600 } }, false);

			if (DialogHelper.RunSheetForController(modalDialog) == System.Windows.Forms.DialogResult.OK)
			{
				var con = modalDialog.ListModel.CurrentRow;
				// If no row is selected, the stored entry stays as it was. The cast relies on the
				// Name column being declared as string in CreateDataTable.
				if (con == null) return;

				ConnectionModel.Credentials.CredentialManagerEntry = (string)con["Name"];
			}
		}

		[Action ("butCheckClick:")]
		void butCheckClick (Foundation.NSObject sender)
		{
			// Looks up the currently stored entry name and shows an information or a warning
			// message depending on the result.
			if (Kernel.CredentialService.TargetNameExists(this.ConnectionModel.Credentials.CredentialManagerEntry))
			{
				Kernel.UIService.ShowMessage(Properties.MsgResources.ThisCredentialIsValid);
			}
			else
			{
				Kernel.UIService.ShowWarningMessage(Properties.MsgResources.SorryThisCredentialDoesNotExist);
			}
		}

		[Action ("butOpenKeychainClick:")]
		void butOpenKeychainClick (Foundation.NSObject sender)
		{
			// Starts the macOS open command to launch Keychain Access. The returned process is not
			// waited on.
			var process = Process.Start("open", "-a \"Keychain Access\"");
		}
		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
