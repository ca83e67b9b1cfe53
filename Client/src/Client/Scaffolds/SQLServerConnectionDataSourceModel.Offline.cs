using Foundation;

namespace Client.Scaffolds
{
	public partial class SQLServerConnectionDataSourceModel
	{
		/// <summary>Whether the data source asks, on startup, to go offline: its PromptForOfflineMode setting.</summary>
		[Export("PromptForOfflineModeOnStartup")]
		public bool PromptForOfflineModeOnStartup
		{
			get => _sqlServerConnectionDataSource?.PromptForOfflineMode ?? false;
			set
			{
				if (_sqlServerConnectionDataSource.PromptForOfflineMode != value)
				{
					WillChangeValue("PromptForOfflineModeOnStartup");
					_sqlServerConnectionDataSource.PromptForOfflineMode = value;
					DidChangeValue("PromptForOfflineModeOnStartup");
					OnPropertyChanged("PromptForOfflineModeOnStartup");
				}
			}
		}
	}
}
