using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
	/// <summary>
	/// The views that a data source's engine creates keep it.
	/// </summary>
	public partial class BaseView
	{
		public BaseView(ConnectionEngine engine)
		{
			Engine = engine;
			Initialize();
		}

		public ConnectionEngine Engine { get; set; }
	}
}
