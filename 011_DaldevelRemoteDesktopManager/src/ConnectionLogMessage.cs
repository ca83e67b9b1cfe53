namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define messages possible for a connection messages
    /// </summary>
    [SharedModel]
    public enum ConnectionLogMessage
    {
        /// <summary>
        /// Values are persisted in logs; never renumber or reuse one.
        /// </summary>
        Unknown = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        OpenConnection = 4,
        AddConnection = 5,
        EditConnection = 6,
        DeleteConnection = 7,
        OpenVPN = 8,
        CloseVPN = 9,
        CredentialsSentToPlugin = 10,
        Comment = 11,
        ExportedConnection = 12,
        UserAdded = 13,
        UserDeleted = 14,
        UserEdited = 15,
        SecurityGroupAdded = 16,
        SecurityGroupDeleted = 17,
        SecurityGroupEdited = 18,
        RoleAdded = 19,
        RoleDeleted = 20,
        RoleEdited = 21,
        MacroScriptTool = 22,
        ExportedDocuments = 23,
        KeyAgentKeyUsed = 24,
        ReportOpened = 25,
        RepositoryAdded = 26,
        RepositoryDeleted = 27,
        RepositoryEdited = 28,
        AttachmentAdded = 29,
        AttachmentDeleted = 30,
        AttachmentEdited = 31,
        AttachmentDocumentUpdated = 32,
        AttachmentOpened = 33,
        ActivityLogCleared = 34,
        DeletedEntryCleared = 35,
        EntryHistoryCleared = 36,
        DataSourcePermissionChanged = 37,
        ServerPropertiesViewed = 38,
        ServerPropertiesEdited = 39,
        ServerUpdated = 40,
        DocumentUpdated = 41,
        //creds
        PasswordViewed = 43,
        PasswordChanged = 44,
        ConnectionStringViewed = 45,
        PasswordHistoryCleared = 46,
        ConnectionViewed = 47,
        ShortcutAdded = 48,
        ShortcutDeleted = 49,
        PasswordTemplateAdded = 50,
        PasswordTemplateEdited = 51,
        PasswordTemplateDeleted = 52,
        ResetPassword = 53,
        Checkout = 54,
        Checkin = 55,
        PermissionChanged = 56,
        Validation = 57,
        PamPasswordViewed = 58,
        PamCredentialAdded = 59,
        PamCredentialEdited = 60,
        PamCredentialDeleted = 61,
        TypingMacroExecuted = 62,
        TerminalScriptExecuted = 63,
        ConnectionCopied = 64,
        ConnectionHistoryVersionReset = 65,
        /// <summary>
        /// New messages take the next unused number.
        /// </summary>
        AccessDenied = 66,
    }
}
