/*
 * Edits the password safe credential settings held in ViewModel.PasswordSafeEntity. One button
 * picks a kdbx database file. Another picks a group inside that database and stores the group's
 * name, id and path. A third opens the help page.
 */
namespace SessionLogs
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;
	using Foundation;


	[Register("PasswordSafeCredentialSettingsViewController")]
	[DesignerType(typeof(PasswordSafeCredentialSettingsDesigner))]
	public sealed class PasswordSafeCredentialSettingsViewController : SettingsControllerBase
	{
		public PasswordSafeCredentialSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordSafeCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public PasswordSafeCredentialSettingsViewController(ControllerContext context) : base(context, "PasswordSafeCredentialSettingsViewController", NSBundle.MainBundle)
		{
		}

		public new PasswordSafeCredentialSettingsView TypedView
		{
			get
			{
				return (PasswordSafeCredentialSettingsView)base.TypedView;
			}
		}

		[Action("butBrowseDatabaseClick:")]
		private void butBrowseDatabaseClick (NSObject sender)
		{
			// Only the first chosen file is stored; an empty selection leaves DatabaseFilePath
			// unchanged.
			DialogPresenter.GetFileName(new string[] {"kdbx"}, false, false, false, true, ViewModel.PasswordSafeEntity.DatabaseFilePath, files => {

				if (files.Any())
				{
					ViewModel.PasswordSafeEntity.DatabaseFilePath = files[0];
				}
			}, false);
		}

		[Action("butBrowseGroupClick:")]
		private void butBrowseGroupClick (NSObject sender)
		{
			// Choosing a group needs an existing database file; when the path does not exist, the
			// button does nothing and shows no message.
			if (File.Exists (ViewModel.PasswordSafeEntity.DatabaseFilePath))
			{
				GroupFileDialog window = new GroupFileDialog (ViewModel.PasswordSafeEntity.DatabaseFilePath);

				if (DialogPresenter.ShowModal (window) == DialogResult.OK)
				{
					// The id and path are looked up by the chosen group name in the dialog's
					// Database, after the name is stored.
					string groupName = ViewModel.PasswordSafeEntity.GroupName = window.GroupName;
					ViewModel.PasswordSafeEntity.GroupId = window.Database.GetGroupId(groupName);
					ViewModel.PasswordSafeEntity.GroupPath = window.Database.GetGroupPath(groupName);
				}
			}
		}

		[Action("butHelpClick:")]
		private void butHelp(NSObject sender)
		{
			ApplicationServices.HelpService.OpenURL("documentation/favorites?id=databasepassword");
		}
	}
}
