using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client
{
	/// <summary>
	/// The controllers that work on one data source keep its engine.
	/// </summary>
	public partial class BaseViewController
	{
		private ConnectionEngine engine;

		public BaseViewController(ConnectionEngine engine) : this()
		{
			Engine = engine;
		}

		public BaseViewController(ConnectionEngine engine, string nibName, NSBundle bundle) : this(nibName, bundle)
		{
			Engine = engine;
		}

		public ConnectionEngine Engine
		{
			get { return engine; }
			set
			{
				engine = value;
				OnEngineChanged();
			}
		}

		/// <summary>
		/// Gives the controller the engine it works on (as setting Engine does).
		/// </summary>
		public void LoadEngine(ConnectionEngine engine)
		{
			Engine = engine;
		}

		/// <summary>
		/// Called each time the controller is given an engine.
		/// </summary>
		public virtual void OnEngineChanged()
		{
		}
	}
}
