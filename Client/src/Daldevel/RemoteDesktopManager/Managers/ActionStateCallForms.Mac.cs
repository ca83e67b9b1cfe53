// ActionStateCallForms' hand-ons to the macOS ActionManager's forms (the entry alone, the parent window), moved whole from
// ActionStateCallForms.cs: the macOS program builds them; the Linux program's ActionManager holds these forms itself (ActionManager.Moved.Gtk.cs).
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateCallForms
    {
        extension(ActionManager)
        {
            public static void ExportDataEntry(ConnectionEngine engine, ConnectionExportType connectionExportType, Connection[] connections) => ActionManager.ExportDataEntry(connectionExportType, connections, parentWindow: null);

            public static void CopyDomain(ConnectionEngine engine, Connection connection) => ActionManager.CopyDomain(connection);

            public static void ViewPassword(ConnectionEngine engine, Connection connection) => ActionManager.ViewPassword(connection);

            public static void ViewOTPPassword(ConnectionEngine engine, Connection connection) => ActionManager.ViewOTPPassword(connection);

            public static void CheckOut(ConnectionEngine engine, IConnectionSource source) => ActionManager.CheckOut(source);

            public static void ShowPasswordAnalyzer(ConnectionEngine engine) => ActionManager.ShowPasswordAnalyzer();

            public static bool CanViewPassword(ConnectionEngine engine, Connection connection) => ActionManager.CanViewPassword(connection);

            public static void ShowDiagnostic(ConnectionEngine engine) => GlobalManager.ShowDiagnostic();

            public static void ViewDeletedSessions(ConnectionEngine engine) => ActionManager.ViewDeletedSessions();

            public static void EditDataSource(ConnectionEngine engine, string dataSourceID) => ActionManager.EditDataSource();

            public static void ApplicationLogs() => ActionManager.ViewApplicationLog();
        }
    }
}
