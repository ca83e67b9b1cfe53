using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// One row of a vault checklist (a user's or role's allowed vaults, a user's default vaults): the vault and
	/// whether it is checked.
	/// </summary>
	public class RepositoryWrapper : NSObject
	{
		private bool isAllowed;

		public RepositoryWrapper(RepositoryEntity repository)
		{
			this.Repository = new RepositoryEntityModel(repository);
		}

		public RepositoryWrapper(ConnectionEngine engine, RepositoryEntity repository)
		{
			this.Repository = new RepositoryEntityModel(engine, repository);
		}

		[Export("repository")]
		public RepositoryEntityModel Repository { get; }

		[Export("name")]
		public string Name => this.Repository.Name;

		[Export("IsAllowed")]
		public bool IsAllowed
		{
			get => this.isAllowed;
			set
			{
				this.WillChangeValue(nameof(this.IsAllowed));
				this.isAllowed = value;
				this.DidChangeValue(nameof(this.IsAllowed));
			}
		}
	}
}
