/*
 * Log message codes: the bits above the low byte name an object group, and the low byte numbers
 * the event within it, staying below 0x20. For groups from 0x400 up, value >> 5 gives the matching
 * AssetLogItemReferenceType, for example 0x402 >> 5 = 32, User; data source codes 0x01 to 0x03
 * give 0.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetLogMessageType : int
    {
        DataSourceSecurityChanged = 0x01,

        DataSourceChanged = 0x02,

        PasswordTemplateSettingsChanged = 0x03,

        UserAdded = 0x401,

        UserEdited = 0x402,

        UserDeleted = 0x403,

        UserInvited = 0x404,

        UserReinvited = 0x405,

        UserDisinvited = 0x406,

        UserJoined = 0x407,

        UserLogin = 0x408,

        UserLogout = 0x409,

        UserLockedOut = 0x40A,

        RoleAdded = 0x601,

        RoleEdited = 0x602,

        RoleDeleted = 0x603,

        DefinitionAdded = 0x801,

        DefinitionEdited = 0x802,

        DefinitionDeleted = 0x803,

        PasswordTemplateAdded = 0xA01,

        PasswordTemplateEdited = 0xA02,

        PasswordTemplateDeleted = 0xA03,

        RepositoryAdded = 0xC01,

        RepositoryEdited = 0xC02,

        RepositoryDeleted = 0xC03,

        RepositorySecurityChanged = 0xC04,

        /// <summary>
        /// Element events 0xE01 to 0xE0D cover both entries and folders, so the group alone does
        /// not tell them apart.
        /// </summary>
        EntryAdded = 0xE01,

        FolderAdded = 0xE02,

        EntryEdited = 0xE03,

        FolderEdited = 0xE04,

        EntryDeleted = 0xE05,

        FolderDeleted = 0xE06,

        ElementSecurityChanged = 0xE07,

        EntryMoved = 0xE08,

        FolderMoved = 0xE09,

        DocumentUploaded = 0xE0A,

        DocumentOpened = 0xE0B,

        EntryCopied = 0xE0C,

        EntryRestored = 0xE0D,

        /// <summary>
        /// The group here passes 0xFFF: 0x1005 &gt;&gt; 5 = 128, the Password reference type.
        /// </summary>
        PasswordChanged = 0x1001,

        PasswordRevealed = 0x1002,

        CredentialsResolved = 0x1003,

        PasswordHistoryCleared = 0x1004,

        PasswordUsed = 0x1005,

        AttachmentAdded = 0x1201,

        AttachmentEdited = 0x1202,

        AttachmentDeleted = 0x1203,

        AttachmentUploaded = 0x1204,

        AttachmentOpened = 0x1205,

        HandbookPageAdded = 0x1601,

        HandbookPageEdited = 0x1602,

        HandbookPageDeleted = 0x1603,

        HandbookFileAdded = 0x1801,

        HandbookFileEdited = 0x1802,

        HandbookFileDeleted = 0x1803

    }
}
