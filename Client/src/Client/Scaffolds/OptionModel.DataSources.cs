using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Client.Scaffolds
{
	public partial class OptionModel
	{
		/// <summary>
		/// Wraps a data source in an NSObject so it can be bound to AppKit views.
		/// </summary>
		public class DataSourceWrapper : NSObject
		{
			public BaseConnectionDataSource DataSource { get; }

			public DataSourceWrapper(BaseConnectionDataSource dataSource)
			{
				DataSource = dataSource;
			}
		}
	}
}
