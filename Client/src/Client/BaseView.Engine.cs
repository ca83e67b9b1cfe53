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

		/// <summary>
		/// Gives the view the engine it works on, then runs OnEngineChanged.
		/// </summary>
		public void LoadEngine(ConnectionEngine engine)
		{
			Engine = engine;
			OnEngineChanged();
		}

		/// <summary>
		/// Called each time LoadEngine gives the view an engine.
		/// </summary>
		public virtual void OnEngineChanged()
		{
		}
	}
}
