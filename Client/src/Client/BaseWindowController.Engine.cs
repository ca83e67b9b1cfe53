using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
	/// <summary>
	/// The window controllers that work on one data source keep its engine; the ones that host
	/// connection tabs name the tab forms they hold (none by default).
	/// </summary>
	public partial class BaseWindowController
	{
		public BaseWindowController(ConnectionEngine engine, string windowNibName) : this(windowNibName)
		{
			Engine = engine;
		}

		public ConnectionEngine Engine { get; private set; }

		public virtual IForm ActiveMdiChild => null;

		public virtual NSButton ActiveMdiChildButton => null;

		public virtual IEnumerable<IForm> MdiChildren => Enumerable.Empty<IForm>();

		public virtual void ActivateMdiChild(IForm form)
		{
		}

		public void LoadEngine(ConnectionEngine engine)
		{
			Engine = engine;
		}
	}
}
