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

            internal static void TouchCopyUserName(ConnectionEngine engine, Connection connection, OpenSessionComment prompt, string description = null)
                => Kernel.DataEntryConnectionTypeService.TouchCopyUserName(connection, prompt, description, engine);

            /// <summary>
            /// The one-time code is logged as the copied datum labelled One-time password.
            /// </summary>
            internal static void TouchCopyOneTimePassword(ConnectionEngine engine, Connection connection, OpenSessionComment prompt)
                => DataEntryConnectionTypeManager.TouchCopyCustomData(connection, Properties.UIResources.lblOneTimePassword, prompt);

            internal static void TouchCopyOneTimePassword(Connection connection, OpenSessionComment prompt)
                => DataEntryConnectionTypeManager.TouchCopyCustomData(connection, Properties.UIResources.lblOneTimePassword, prompt);
        }
    }
}
