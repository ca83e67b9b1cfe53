// ActionStateManager.ExportAndAccount.cs's states whose commands call the Linux program's static SessionMenuManager imports and its GTK
// PreferencesWindow, moved whole from it: the Linux program builds them
// (Client.Gtk.props); the macOS program's menus use none of these states and it holds none of those forms.
using System.Linq;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// Each state is built on first access, stored in its backing field and reused after that.
        /// The delegates are read on every query, so they see the current states.
        /// </summary>
        internal static ActionState ImportFromRDCMState => importFromRDCMState ??= new ()
        {
            Enabled = (_, states) => CanImport(states),
            Command = (engine, _) => SessionMenuManager.ImportFromRDCM(engine),
        };

        internal static ActionState ImportFromCSVState => importFromCSVState ??= new ()
        {
            Enabled = (_, states) => CanImport(states),
            Command = (engine, _) => SessionMenuManager.ImportFromCSV(engine),
        };

        internal static ActionState OptionsState => optionsState ??= new ()
        {
            Command = (engine, _) =>
            {
                // This version's preferences window is modeless: it stays open once shown.
                var preferences = new PreferencesWindow();
                preferences.Show();
            },
        };
    }
}
