using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// The entry's script dashboard settings, as the script dashboard page binds them ("scriptDashboard").
	/// </summary>
	public partial class ConnectionModel
	{
		private ScriptDashboardConnectionModel _scriptDashboardModel;

		[Export("scriptDashboard")]
		public ScriptDashboardConnectionModel ScriptDashboard => _scriptDashboardModel ??= new ScriptDashboardConnectionModel(_engine, _connection.ScriptDashboard);
	}
}
