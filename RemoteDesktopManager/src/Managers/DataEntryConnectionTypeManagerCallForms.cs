using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// DataEntryConnectionTypeManager's touch logs in the engine-first form the front end writes;
    /// each hands on to the service, with the engine where the service takes one.
    /// </summary>
    internal static class DataEntryConnectionTypeManagerCallForms
    {
        extension(DataEntryConnectionTypeManager)
        {
            internal static void TouchViewPassword(ConnectionEngine engine, Connection connection, OpenSessionComment prompt, string description = "")
                => Kernel.DataEntryConnectionTypeService.TouchViewPassword(connection, prompt, description);

            /// <summary>
            /// A revealed sensitive field is logged as a viewed password, under the field's description.
            /// </summary>
            internal static void TouchViewSensitiveData(ConnectionEngine engine, Connection connection, OpenSessionComment prompt, string description = "")
                => Kernel.DataEntryConnectionTypeService.TouchViewPassword(connection, prompt, description);

            internal static void TouchCopyUserName(ConnectionEngine engine, Connection connection, OpenSessionComment prompt, string description = null)
                => Kernel.DataEntryConnectionTypeService.TouchCopyUserName(connection, prompt, description, engine);

            /// <summary>
            /// The one-time code is logged as the copied datum labelled One-time password.
            /// </summary>
            internal static void TouchCopyOneTimePassword(ConnectionEngine engine, Connection connection, OpenSessionComment prompt)
                => DataEntryConnectionTypeManager.TouchCopyCustomData(connection, Properties.UIResources.lblOneTimePassword, prompt);

            internal static void TouchCopyOneTimePassword(Connection connection, OpenSessionComment prompt)
                => DataEntryConnectionTypeManager.TouchCopyCustomData(connection, Properties.UIResources.lblOneTimePassword, prompt);

            /// <summary>
            /// A new web data entry made from a login template: its name, first URL, mapping and the
            /// HTML names of the login form's fields; the caller fills and saves it.
            /// </summary>
            internal static Connection CreateConnection(DataEntryTemplate template)
            {
                var connection = DataEntryConnectionTypeManager.CreateConnection(DataEntryConnectionType.Web);
                connection.Name = template.Name;
                connection.DataEntry.Url = template.Urls?.FirstOrDefault() ?? string.Empty;
                connection.DataEntry.Mapping = template.Mapping;
                connection.DataEntry.WebUsernameHtmlElementName = template.HtmlUserNameOrID;
                connection.DataEntry.WebPasswordHtmlElementName = template.HtmlPasswordNameOrID;
                connection.DataEntry.WebSubmitHtmlElementName = template.HtmlSubmitNameOrID;
                return connection;
            }
        }
    }
}
