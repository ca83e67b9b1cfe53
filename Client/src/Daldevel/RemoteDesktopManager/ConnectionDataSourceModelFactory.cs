using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Creates the scaffold model a settings view binds to for a data source: the model class of the data
	/// source's own kind (an NSObject implementing IConnectionDataSourceModel with a constructor taking that
	/// data source), or null when there is none.
	/// </summary>
	public static class ConnectionDataSourceModelFactory
	{
		public static NSObject CreateModel(ConnectionEngine engine, BaseConnectionDataSource dataSource)
		{
			if (dataSource == null)
			{
				return null;
			}

			var type = dataSource.GetType();
			var modelType = typeof(IConnectionDataSourceModel).Assembly.GetTypes().FirstOrDefault(t =>
				typeof(IConnectionDataSourceModel).IsAssignableFrom(t) && typeof(NSObject).IsAssignableFrom(t) && !t.IsAbstract &&
				t.GetConstructor(new[] { type }) != null);

			return modelType == null ? null : (NSObject)modelType.GetConstructor(new[] { type }).Invoke(new object[] { dataSource });
		}
	}
}
