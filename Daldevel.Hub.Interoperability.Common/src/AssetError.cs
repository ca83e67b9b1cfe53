/*
 * Int error codes for asset operations, grouped by hundreds: 1xx invalid input, 3xx not found or
 * denied, 4xx duplicates and 5xx reference and consistency problems. Every member has an explicit
 * number, so values stay fixed when members are added or reordered.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetError : int
    {
        /// <summary>
        /// The 1xx codes run without gaps from 101 to 115, one per kind of object.
        /// </summary>
        InvalidDefinition = 101,
        InvalidElement = 102,
        InvalidElementSecurity = 103,
        InvalidAttachment = 104,
        InvalidElementSearch = 105,
        InvalidHandbook = 106,
        InvalidHandbookFile = 107,
        InvalidHandbookPage = 108,
        InvalidRepository = 109,
        InvalidRepositorySecurity = 110,
        InvalidDataSourceSecurity = 111,
        InvalidPasswordTemplate = 112,
        InvalidDataSource = 113,
        InvalidRole = 114,
        InvalidUser = 115,
        /// <summary>
        /// Most 3xx codes join not found with denied permission, so one code covers both cases; 310
        /// has no member.
        /// </summary>
        DefinitionNotFoundOrDeniedPermission = 301,
        PropertyNotFound = 302,
        PropertyTypeNotFound = 303,
        SecurityRightNotFoundOrWrongArea = 304,
        ElementNotFoundOrDeniedPermission = 305,
        UserOrRoleNotFound = 306,
        AttachmentNotFoundOrDeniedPermission = 307,
        ConnectionNotFound = 308,
        RepositoryNotFoundOrDeniedPermission = 309,
        HandbookNotFoundOrDeniedPermission = 311,
        HandbookFileNotFoundOrDeniedPermission = 312,
        HandbookPageNotFoundOrDeniedPermission = 313,
        DataSourceDeniedPermission = 314,
        DocumentNotFound = 315,
        PasswordTemplateNotFoundOrDeniedPermission = 316,
        RoleNotFoundOrDeniedPermission = 317,
        UserNotFoundOrDeniedPermission = 318,

        /// <summary>
        /// 319 and 320 extend the 3xx run but have no permission half.
        /// </summary>
        TokenNotFound = 319,
        AccountNotFound = 320,

        DuplicateDefinitionKey = 401,
        DuplicatePropertyKey = 402,
        DuplicateElementID = 403,
        DuplicateElementName = 404,
        DuplicateHandbookFileName = 405,
        DuplicateHandbookPageID = 406,
        DuplicateHandbookPageTitle = 407,
        DuplicateRepositoryName = 408,
        DuplicateAttachmentName = 409,
        DuplicateAttachmentID = 410,
        DuplicateHandbookID = 411,
        DuplicateHandbookFileID = 412,
        DuplicateRepositoryID = 413,
        DuplicatePasswordTemplateID = 414,
        DuplicatePasswordTemplateName = 415,
        DuplicateUserOrRoleID = 416,
        /// <summary>
        /// 417 has no member, so the run jumps from 416 to 418.
        /// </summary>
        DuplicateUserEmail = 418,
        DuplicateRoleDisplayName = 419,

        /// <summary>
        /// The 5xx codes cover folder cycles, over-broad searches, objects still referred to or
        /// depended on, and an incompatible database.
        /// </summary>
        CircularFolderReference = 501,
        ElementSearchCriteriaTooBroad = 502,

        DependantRepositories = 503,
        ReferredDefinition = 504,
        ReferredElement = 505,
        ReferredPasswordTemplate = 506,
        IncompatibleDatabase = 507
    }
}
