using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The macOS forms of ShowQuickSearch and ViewCustomFields, written from their GTK forms (021's
    /// ActionManager.QuickSearch.GtkForms.cs, which run the GTK QuickSearchWindow and ViewCustomFieldsWindow): the quick
    /// search is the main window's search (IMainForm.ShowSearch), and an entry's custom fields are shown read-only in the
    /// UI service's message, after the same refresh and copy-right check.
    /// </summary>
    public static partial class ActionManager
    {
        public static void ShowQuickSearch()
        {
            if (Kernel.LockService.IsLocked)
            {
                return;
            }

            UIManager.FrmMain.ShowSearch(true);
        }

        public static void ViewCustomFields(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
            {
                return;
            }

            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);

            if (!ActionManager.CanCopyCustom(connection))
            {
                return;
            }

            // Each field with a value, under its title (or its default label); a hidden field's value stays hidden.
            var meta = connection.MetaInformation;
            var fields = new StringBuilder();
            AppendCustomField(fields, meta.CustomField1Title, UIResources.gbCustomField1, meta.GetCustomField1ValueOrSensitive(), meta.CustomField1Hidden);
            AppendCustomField(fields, meta.CustomField2Title, UIResources.gbCustomField2, meta.GetCustomField2ValueOrSensitive(), meta.CustomField2Hidden);
            AppendCustomField(fields, meta.CustomField3Title, UIResources.gbCustomField3, meta.GetCustomField3ValueOrSensitive(), meta.CustomField3Hidden);
            AppendCustomField(fields, meta.CustomField4Title, UIResources.gbCustomField4, meta.GetCustomField4ValueOrSensitive(), meta.CustomField4Hidden);
            AppendCustomField(fields, meta.CustomField5Title, UIResources.gbCustomField5, meta.GetCustomField5ValueOrSensitive(), meta.CustomField5Hidden);

            Kernel.UIService.ShowMessage(connection.GetNameExpanded(), fields.ToString());
        }

        private static void AppendCustomField(StringBuilder fields, string title, string defaultTitle, string value, bool hidden)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            fields.Append(string.IsNullOrEmpty(title) ? defaultTitle : title);
            if (!hidden)
            {
                fields.Append(": ").Append(value);
            }

            fields.AppendLine();
        }
    }
}
