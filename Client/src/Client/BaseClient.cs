using Daldevel.RemoteDesktopManager;

namespace Client
{
	/// <summary>
	/// What every front end's client holds: its identifier and the descriptor of the application it
	/// runs. The platform's base (BaseMacClient, BaseLinuxClient) starts it.
	/// </summary>
	public abstract class BaseClient
	{
		public abstract string ClientID { get; }

		public virtual ApplicationDescriptor ApplicationDescriptor => null;

		/// <summary>
		/// Ends the application the platform's way.
		/// </summary>
		public abstract void Shutdown();
	}
}
