using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// macOS forms of ActionManager members whose GTK forms (021's ActionManager.Embed.GtkForms.cs,
    /// ActionManager.Security.GtkForms.cs) open GTK windows or the GTK main notebook's tool views.
    /// </summary>
    public static partial class ActionManager
    {
        /// <summary>
        /// The GTK form refreshes the template view kept open in the main notebook. On macOS the template list
        /// (TemplateOptionsViewController, opened by EditTemplates) is a sheet that loads the templates each time
        /// it is shown and reloads them after its own changes; no template view stays open to refresh.
        /// </summary>
        public static void RefreshTemplates()
        {
        }

        /// <summary>
        /// The pending checkouts of a PAM entry: the AppKit PamConnectionPendingCheckoutsViewController shown as a
        /// sheet, where the GTK form runs the GTK PamConnectionPendingCheckoutsWindow.
        /// </summary>
        public static void ViewPamConnectionPendingCheckouts(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            var controller = new PamConnectionPendingCheckoutsViewController(EngineCurrencyManager.EngineOrDefault(connection), connection);
            controller.RunSheetForController();
        }

        /// <summary>
        /// The GTK form composes a secure message carrying the entries (GTK SendSecureMessageWindow). The macOS
        /// front end has no such composer, so the action reports that it can't be run.
        /// </summary>
        public static void SendViaMessage(Connection[] connections)
        {
            ShowUnableToExecute(connections);
        }
    }
}
