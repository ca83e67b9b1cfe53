using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
	/// <summary>
	/// The pieces of this model name its store under other names than <c>dataSource</c>; both
	/// names read the same store.
	/// </summary>
	public partial class MySQLConnectionDataSourceModel
	{
		private MySQLConnectionDataSource c6d9326312e8a5e9e7858000a041ed4e0 => this.dataSource;

		private MySQLConnectionDataSource _mySQLConnectionDataSource => this.dataSource;
	}
}
