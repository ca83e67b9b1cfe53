/*
 * Edits the repository connection settings. The browse button asks the repository manager to
 * select a source, preselecting the currently stored repository, and copies the chosen
 * repository's id and name into the view model.
 */
namespace SessionLogs
{
	using System;
	using System.Linq;
	using Foundation;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	[Register("RepositoryConnectionSettingsViewController")]
	[DesignerType(typeof(RepositoryConnectionSettingsDesigner))]
	public sealed class RepositoryConnectionSettingsViewController : SettingsControllerBase
	{
		public RepositoryConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RepositoryConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public RepositoryConnectionSettingsViewController(ControllerContext context) : base(context, "RepositoryConnectionSettingsViewController", NSBundle.MainBundle)
		{
		}

		public new RepositoryConnectionSettingsView TypedView
		{
			get
			{
				return (RepositoryConnectionSettingsView)base.TypedView;
			}
		}

		[Action("butBrowseClick:")]
		private void butBrowseClick (NSObject sender)
		{
			RepositoryEntity result = ApplicationServices.RepositoryManager.SelectRepositorySource(
				RepositoryStore.Repositories.FirstOrDefault(repository => repository.IDString == ViewModel.DataSourceIDString.ToLower()));

            // A null result leaves DataSourceIDString and DataSourceName unchanged.
            if (result != null)
            {
                ViewModel.DataSourceIDString = result.IDString;
                ViewModel.DataSourceName = result.Name;
            }
		}
	}
}
