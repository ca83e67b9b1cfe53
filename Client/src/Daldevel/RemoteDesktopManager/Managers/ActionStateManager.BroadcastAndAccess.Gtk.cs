// ActionStateManager.BroadcastAndAccess.cs's states whose command opens the Linux program's embedded entry security analyzer, moved whole from it: the Linux program builds them
// (Client.Gtk.props); the macOS program's menus use none of these states and it holds none of those forms.
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Avalonia.Controls;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
	internal static partial class ActionStateManager
	{
		private static ActionState? entrySecurityAnalyzerState;
		internal static ActionState EntrySecurityAnalyzerState
		{
			get
			{
				return entrySecurityAnalyzerState ?? (entrySecurityAnalyzerState = new ActionState()
				{
					Visible = (source, states) => AllowEnabled(states) && states.Engine.Security.SupportEntrySecurityAnalyzer() && IsNotReadOnlyMode(states),
					Enabled = ((IConnectionSource source, ConnectionControlStates states) => states.Engine.Security.SupportEntrySecurityAnalyzer()),
					Command = (engine, source) =>
					{
						ActionManager.ShowEntrySecurityAnalyzer(engine);
					}
				});
			}
		}
	}
}
