using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The default open mode of the entry kinds whose default action is an application option (contacts,
    /// documents, macro and script tools, VPNs, synchronizers, sessions), in the form the Linux front end's
    /// ActionManager asks each kind's manager for it. The option's action is matched to the open mode of the
    /// same name, as DataEntryConnectionTypeManager.GetDefaultAction does; Inherit and the actions no open mode
    /// is named after give the default open. One class per manager, each holding its manager's forms.
    /// </summary>
    internal static class EntryDefaultActionForms
    {
        extension(ContactTypeManager)
        {
            public static OpenConnectionMode GetDefaultAction(Connection connection) => ToOpenConnectionMode(OptionManager.Options.DefaultContactAction);
        }

        internal static OpenConnectionMode ToOpenConnectionMode(DefaultEntryAction action)
        {
            return System.Enum.TryParse(action.ToString(), out OpenConnectionMode mode) ? mode : OpenConnectionMode.Default;
        }
    }

    internal static class DocumentTypeManagerDefaultActionForms
    {
        extension(DocumentTypeManager)
        {
            public static OpenConnectionMode GetDefaultAction(Connection connection) => EntryDefaultActionForms.ToOpenConnectionMode(OptionManager.Options.DefaultDocumentAction);
        }
    }

    internal static class SessionToolTypeManagerDefaultActionForms
    {
        extension(SessionToolTypeManager)
        {
            public static OpenConnectionMode GetDefaultAction(Connection connection) => EntryDefaultActionForms.ToOpenConnectionMode(OptionManager.Options.DefaultMacroAction);
        }
    }

    internal static class SyncTypeManagerDefaultActionForms
    {
        extension(SyncTypeManager)
        {
            public static OpenConnectionMode GetDefaultAction(Connection connection) => EntryDefaultActionForms.ToOpenConnectionMode(OptionManager.Options.DefaultSynchronizerAction);
        }
    }

    internal static class ConnectionTypeManagerDefaultActionForms
    {
        extension(ConnectionTypeManager)
        {
            public static OpenConnectionMode GetDefaultVPNAction(Connection connection) => EntryDefaultActionForms.ToOpenConnectionMode(OptionManager.Options.DefaultVPNAction);

            public static OpenConnectionMode GetDefaultAction(Connection connection) => EntryDefaultActionForms.ToOpenConnectionMode(OptionManager.Options.DefaultSessionAction);
        }
    }
}
