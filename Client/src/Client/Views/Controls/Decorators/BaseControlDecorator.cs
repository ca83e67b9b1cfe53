/*
 * Abstract base that exposes a widget and applies connection control states to it.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Controls.Decorators {
	
	public  abstract class BaseControlDecorator {
		public abstract Widget Widget { get; }

		public abstract void SetControlStates(ConnectionControlStates states);
	}
}
