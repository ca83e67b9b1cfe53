/*
 * Converts privileged-access records between two parallel sets of model types, for example
 * PamCheckout and BrarovanPamCheckout, in both directions. Outbound converters build query
 * parameters, checkouts, permissions, tickets and credential settings; inbound converters rebuild
 * logs, paged accounts and team folders, checkouts, next actions and OTP settings. Larger
 * converters call the smaller ones for nested members, for example an account calls the checkout
 * converter, which calls the permission, ticket and settings converters, so a change to one small
 * converter reaches every object that contains it. The class keeps no state, so calls can come in
 * any order. The shared conventions are Guid.Empty and NotSet on PamCheckout standing in for null
 * on BrarovanPamCheckout, and JSON round trips for credential settings.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Server.ApiWrapper.Models.Pam.Dto;
using Daldevel.Server.ApiWrapper.Models.Pam.Dto.Permission;
using Daldevel.Server.ApiWrapper.Paging;
using Daldevel.Server.EntryNextAction;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory;
using Daldevel.Server.Models.Shared.Pam.Dto;
using Daldevel.Server.Pam.Dto.Log;
using Daldevel.Server.Pam.Dto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Ticketing;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Static mapping helpers between the client's own privileged-access models and the server API
    /// models. Every converter returns null for a null input, so callers can chain them inside
    /// object initializers and LINQ projections without guards.
    /// </summary>
    public static class RDMSPamHelper
    {
        /// <summary>
        /// Each known protocol maps to the member with the same name. Null, or any value not
        /// listed, gives ApplicationProtocols.None rather than throwing.
        /// </summary>
        public static ApplicationProtocols Convert(BRAROVANApplicationProtocol? applicationProtocol)
        {
            // A null value skips the switch and goes straight to the None fallback at the end.
            if (applicationProtocol != null)
            {
                // Example: BRAROVANApplicationProtocol.Kubectl returns
                // ApplicationProtocols.Kubectl. A value outside these twelve cases falls out of
                // the switch without a match.
                switch (applicationProtocol)
                {
                    case BRAROVANApplicationProtocol.AppiumServer:
                        return ApplicationProtocols.AppiumServer;
                    case BRAROVANApplicationProtocol.ApplescriptTerminal:
                        return ApplicationProtocols.ApplescriptTerminal;
                    case BRAROVANApplicationProtocol.Kubectl:
                        return ApplicationProtocols.Kubectl;
                    case BRAROVANApplicationProtocol.Mstsc:
                        return ApplicationProtocols.Mstsc;
                    case BRAROVANApplicationProtocol.PowerShellRemoting:
                        return ApplicationProtocols.PowerShellRemoting;
                    case BRAROVANApplicationProtocol.PowerShellSsh:
                        return ApplicationProtocols.PowerShellSsh;
                    case BRAROVANApplicationProtocol.MySql:
                        return ApplicationProtocols.MySql;
                    case BRAROVANApplicationProtocol.PowerShellRemotingWsManSslPort:
                        return ApplicationProtocols.PowerShellRemotingWsManSslPort;
                    case BRAROVANApplicationProtocol.PuttySsh:
                        return ApplicationProtocols.PuttySsh;
                    case BRAROVANApplicationProtocol.ScriptSql:
                        return ApplicationProtocols.ScriptSql;
                    case BRAROVANApplicationProtocol.WebBrowser:
                        return ApplicationProtocols.WebBrowser;
                    case BRAROVANApplicationProtocol.WinSCP:
                        return ApplicationProtocols.WinSCP;
                }
            }

            // BRAROVANApplicationProtocol.None has no case of its own, so it also arrives here and
            // still maps to ApplicationProtocols.None.
            return ApplicationProtocols.None;
        }

        /// <summary>
        /// This is the inverse of the mapping above. Unlisted values and null fall back to
        /// BRAROVANApplicationProtocol.None, so a protocol added to only one enum is lost without
        /// error.
        /// </summary>
        public static BRAROVANApplicationProtocol Convert(ApplicationProtocols? applicationProtocol)
        {
            // As in the other direction, null bypasses the switch and ends at the None fallback.
            if (applicationProtocol != null)
            {
                // The twelve cases mirror the other Convert one for one, so a listed value
                // survives a round trip through both methods unchanged, e.g. WinSCP to WinSCP and
                // back.
                switch (applicationProtocol)
                {
                    case ApplicationProtocols.AppiumServer:
                        return BRAROVANApplicationProtocol.AppiumServer;
                    case ApplicationProtocols.ApplescriptTerminal:
                        return BRAROVANApplicationProtocol.ApplescriptTerminal;
                    case ApplicationProtocols.Kubectl:
                        return BRAROVANApplicationProtocol.Kubectl;
                    case ApplicationProtocols.Mstsc:
                        return BRAROVANApplicationProtocol.Mstsc;
                    case ApplicationProtocols.PowerShellRemoting:
                        return BRAROVANApplicationProtocol.PowerShellRemoting;
                    case ApplicationProtocols.PowerShellSsh:
                        return BRAROVANApplicationProtocol.PowerShellSsh;
                    case ApplicationProtocols.MySql:
                        return BRAROVANApplicationProtocol.MySql;
                    case ApplicationProtocols.PowerShellRemotingWsManSslPort:
                        return BRAROVANApplicationProtocol.PowerShellRemotingWsManSslPort;
                    case ApplicationProtocols.PuttySsh:
                        return BRAROVANApplicationProtocol.PuttySsh;
                    case ApplicationProtocols.ScriptSql:
                        return BRAROVANApplicationProtocol.ScriptSql;
                    case ApplicationProtocols.WebBrowser:
                        return BRAROVANApplicationProtocol.WebBrowser;
                    case ApplicationProtocols.WinSCP:
                        return BRAROVANApplicationProtocol.WinSCP;
                }
            }

            // ApplicationProtocols.None has no case either, so it reaches this line and maps to
            // BRAROVANApplicationProtocol.None.
            return BRAROVANApplicationProtocol.None;
        }

        /// <summary>
        /// This converts recursively, so the whole subtree is copied. A null Children list stays
        /// null instead of becoming empty, and any null child stays as a null element.
        /// </summary>
        public static BrokeringTreeItem? ConvertToBrokeringTreeItem(BrarovanBrokeringTreeItem? brarovanBrokeringTreeItem)
        {
            // The null check also ends the recursion for null children, which come back as null
            // elements in the parent's new list.
            if (brarovanBrokeringTreeItem != null)
            {
                // Example: a root with two children, each holding one grandchild, produces five
                // new BrokeringTreeItem objects in the same shape. ItemType is assigned without a
                // cast, so both classes must declare compatible types for it.
                return new BrokeringTreeItem()
                {
                    Children = brarovanBrokeringTreeItem.Children?.Select(ConvertToBrokeringTreeItem).ToList(),
                    DisplayName = brarovanBrokeringTreeItem.DisplayName,
                    ItemId = brarovanBrokeringTreeItem.ItemId,
                    ItemType = brarovanBrokeringTreeItem.ItemType,
                    Username = brarovanBrokeringTreeItem.Username,
                };
            }

            return null;
        }

        /// <summary>
        /// Only the ID is carried into the new CheckoutLogEntry; ConvertToLogDto calls this for the
        /// Checkout member of each log item.
        /// </summary>
        public static CheckoutLogEntry? ConvertToCheckoutLogEntry(BrarovanCheckoutLogEntry? log)
        {
            if (log != null)
            {
                // Any other property of CheckoutLogEntry keeps its default value, because only ID
                // is set.
                return new CheckoutLogEntry()
                {
                    ID = log?.ID,
                };
            }

            return null;
        }

        /// <summary>
        /// Copies ID and Name only; ConvertToLogDto uses this for the CheckoutPolicy member of a
        /// log item.
        /// </summary>
        public static CheckoutPolicyLogEntry? ConvertToCheckoutPolicyLogEntry(BrarovanCheckoutPolicyLogEntry? log)
        {
            if (log != null)
            {
                return new CheckoutPolicyLogEntry()
                {
                    ID = log.ID,
                    Name = log.Name,
                };
            }

            return null;
        }

        /// <summary>
        /// Copies ID and Name only; ConvertToLogDto uses this for the Credential member of a log
        /// item.
        /// </summary>
        public static CredentialLogEntry? ConvertToCredentialLogEntry(BrarovanCredentialLogEntry? log)
        {
            if (log != null)
            {
                return new CredentialLogEntry()
                {
                    ID = log?.ID,
                    Name = log?.Name
                };
            }

            return null;
        }
        /// <summary>
        /// This is the recursive inverse of ConvertToBrokeringTreeItem, with the same rule: null
        /// children are kept as they are.
        /// </summary>
        public static BrarovanBrokeringTreeItem? ConvertToBrarovanBrokeringTreeItem(BrokeringTreeItem? brokeringTreeItem)
        {
            // The null check also ends the recursion for null children, which stay as null
            // elements in the parent's new list.
            if (brokeringTreeItem != null)
            {
                // Each level builds a new list from its children, so the result shares no list
                // with the source tree. Item values are copied as they are.
                return new BrarovanBrokeringTreeItem()
                {
                    Children = brokeringTreeItem.Children?.Select(ConvertToBrarovanBrokeringTreeItem).ToList(),
                    DisplayName = brokeringTreeItem.DisplayName,
                    ItemId = brokeringTreeItem.ItemId,
                    ItemType = brokeringTreeItem.ItemType,
                    Username = brokeringTreeItem.Username,
                };
            }

            return null;
        }

        /// <summary>
        /// includeConnectionLogs is given by the caller, not read from LogQueryParams, so the same
        /// query can be sent with or without connection logs.
        /// </summary>
        public static PamLogQueryParams? ConvertToBrarovanLogQueryParams(LogQueryParams? logQueryParams, bool includeConnectionLogs)
        {
            // A null query returns null instead of a PamLogQueryParams with only
            // IncludeConnectionLogs set.
            if (logQueryParams != null)
            {
                // The single UserID is wrapped in a one-element array for UserIDs. Whatever value
                // UserID holds, including its default, becomes that one element, so the result
                // never has an empty UserIDs array.
                return new PamLogQueryParams()
                {
                    Asc = logQueryParams.Asc,
                    CredentialID = logQueryParams.CredentialID,
                    CredentialName = logQueryParams.CredentialName,
                    FilterPamSystem = logQueryParams.FilterPamSystem,
                    FirstRow = logQueryParams.FirstRow,
                    From = logQueryParams.From,
                    IncludeTotalCount = logQueryParams.IncludeTotalCount,
                    MessageType = logQueryParams.MessageType,
                    OrderField = logQueryParams.OrderField,
                    PamVaultId = logQueryParams.PamVaultId,
                    RowCount = logQueryParams.RowCount,
                    To = logQueryParams.To,
                    UserIDs = new[] { logQueryParams.UserID },
                    Username = logQueryParams.Username,
                    IncludeConnectionLogs = includeConnectionLogs
                };
            }

            return null;
        }

        /// <summary>
        /// A null query returns null; otherwise the paging, sorting, filter and vault fields are
        /// copied as they are.
        /// </summary>
        public static BrarovanPamAccountQueryParameters? ConvertToBrarovanPamAccountQueryParameters(PamAccountQueryParameters? queryParameters)
        {
            if (queryParameters != null)
            {
                // CredentialTypes is cast element by element to the server enum, so each value
                // passes by its underlying number, not by name. A null array stays null instead of
                // becoming empty.
                return new BrarovanPamAccountQueryParameters()
                {
                    CredentialTypes = queryParameters.CredentialTypes?.Select(c => (Server.Managers.Pam.Enums.PamCredentialType)c).ToArray(),
                    Filter = queryParameters.Filter,
                    PageNumber = queryParameters.PageNumber,
                    PageSize = queryParameters.PageSize,
                    SortField = queryParameters.SortField,
                    SortOrder = queryParameters.SortOrder,
                    VaultId = queryParameters.VaultId
                };
            }

            return null;
        }

        /// <summary>
        /// This is the inverse of ConvertToPamCheckout. Values that the Pam side uses as
        /// placeholders for "not set" become null here.
        /// </summary>
        public static BrarovanPamCheckout? ConvertToBrarovanPamCheckout(PamCheckout? checkout)
        {
            if (checkout != null)
            {
                // ApproverID, CredentialID, ID and UserID map Guid.Empty to null, so
                // ConvertToPamCheckout turns them back into Guid.Empty and a round trip keeps the
                // value. Status maps NotSet to null and casts every other member by its number.
                // ReviewerID is copied without this conversion.
                return new BrarovanPamCheckout()
                {
                    ApproverID = checkout.ApproverID == Guid.Empty ? null : checkout.ApproverID,
                    ApproverMessage = checkout.ApproverMessage,
                    ApproverName = checkout.ApproverName,
                    CheckInDateTime = checkout.CheckInDateTime,
                    CheckoutDateTime = checkout.CheckoutDateTime,
                    CredentialID = checkout.CredentialID == Guid.Empty ? null : checkout.CredentialID,
                    CredentialName = checkout.CredentialName,
                    Duration = checkout.Duration,
                    DurationMode = checkout.DurationMode,
                    ID = checkout.ID == Guid.Empty ? null : checkout.ID,
                    Reason = checkout.Reason,
                    RequestDateTime = checkout.RequestDateTime,
                    RequestEndTime = checkout.RequestEndTime,
                    ResolvedPermissions = ConvertToBrarovanPermissions(checkout.ResolvedPermissions),
                    Status = checkout.Status == PamCheckoutStatus.NotSet ? null : (CheckoutStatus?)checkout.Status,
                    TicketNumber = checkout.TicketNumber,
                    TicketsSelection = checkout.TicketsSelection?.Select(ConvertToBrarovanTicket).ToList(),
                    UserID = checkout.UserID == Guid.Empty ? null : checkout.UserID,
                    UserName = checkout.UserName,
                    JitElevationSettings = ConvertToBrarovanPamCredentialSettingsDto(checkout.JitElevationSettings),
                    ReviewerID = checkout.ReviewerID
                };
            }

            return null;
        }

        /// <summary>
        /// Dispatches on the runtime type of the settings object. The converter used for each case
        /// copies by matching property names, not by a list of fields.
        /// </summary>
        public static BrarovanPamCredentialSettingsDto? ConvertToBrarovanPamCredentialSettingsDto(PamCredentialSettingsDto? dto)
        {
            // The derived checkout types are tested before the base fallback below. Without these
            // checks a derived instance would become a plain base DTO and lose its type-specific
            // fields.
            if (dto is PamAdCheckoutJitElevationSettings)
            {
                // Converting through a JSON round trip copies every property whose name matches in
                // both types, without listing each one. A property renamed on only one side is
                // dropped without error and stays at its default.
                return JsonConvert.DeserializeObject<BrarovanPamAdCheckoutJitElevationSettings>(JsonConvert.SerializeObject(dto));
            }
            else if (dto is PamAzureCheckoutJitElevationSettings)
            {
                // The target type is fixed by the generic argument, so which derived class is
                // built depends only on the is tests above, not on the serialized data.
                return JsonConvert.DeserializeObject<BrarovanPamAzureAdCheckoutJitElevationSettings>(JsonConvert.SerializeObject(dto));
            }

            // This fallback handles any other settings type, including the base type itself. Null
            // input returns null and never reaches the serializer.
            return dto != null ? JsonConvert.DeserializeObject<BrarovanPamCredentialSettingsDto>(JsonConvert.SerializeObject(dto)) : null;
        }

        /// <summary>
        /// A null input returns null; otherwise the filter, page number, page size and sort fields
        /// are copied one for one.
        /// </summary>
        public static BrarovanPamTeamFolderQueryParameters? ConvertToBrarovanPamTeamFolderQueryParameters(PamTeamFolderQueryParameters? parameters)
        {
            if (parameters != null) 
            {
                return new BrarovanPamTeamFolderQueryParameters() 
                {
                    Filter = parameters.Filter,
                    PageNumber = parameters.PageNumber,
                    SortField = parameters.SortField,
                    SortOrder = parameters.SortOrder,
                    PageSize = parameters.PageSize
                };
            }

            return null;
        }

        /// <summary>
        /// Copies each permission flag one for one. PamPermissions.CanApproveOwnCheckout has no
        /// counterpart in PamResolvedPermissionViewModel, so it is not carried across in this
        /// direction.
        /// </summary>
        public static PamResolvedPermissionViewModel? ConvertToBrarovanPermissions(PamPermissions? permissions)
        {
            if (permissions != null)
            {
                // A flag added to both classes must be added here and in ConvertToPamPermissions,
                // or it keeps its default on the converted side.
                return new PamResolvedPermissionViewModel()
                {
                    CanApproveCheckoutRequest = permissions.CanApproveCheckoutRequest,
                    CanArchiveLog = permissions.CanArchiveLog,
                    CanCreateAccount = permissions.CanCreateAccount,
                    CanCreatePermission = permissions.CanCreatePermission,
                    CanCreateTeamFolder = permissions.CanCreateTeamFolder,
                    CanDeleteAccount = permissions.CanDeleteAccount,
                    CanDeletePendingCheckout = permissions.CanDeletePendingCheckout,
                    CanDeletePermission = permissions.CanDeletePermission,
                    CanDeleteTeamFolder = permissions.CanDeleteTeamFolder,
                    CanExecuteSensitiveData = permissions.CanExecuteSensitiveData,
                    CanExportAccount = permissions.CanExportAccount,
                    CanExportFolder = permissions.CanExportFolder,
                    CanForceCheckin = permissions.CanForceCheckin,
                    CanListAccount = permissions.CanListAccount,
                    CanListTeamFolder = permissions.CanListTeamFolder,
                    CanPurgeLog = permissions.CanPurgeLog,
                    CanReadAccount = permissions.CanReadAccount,
                    CanReadLog = permissions.CanReadLog,
                    CanReadPermission = permissions.CanReadPermission,
                    CanReadSensitiveData = permissions.CanReadSensitiveData,
                    CanReadTeamFolder = permissions.CanReadTeamFolder,
                    CanRotateSensitiveData = permissions.CanRotateSensitiveData,
                    CanUpdateAccount = permissions.CanUpdateAccount,
                    CanUpdatePermission = permissions.CanUpdatePermission,
                    CanUpdateSensitiveData = permissions.CanUpdateSensitiveData,
                    CanUpdateTeamFolder = permissions.CanUpdateTeamFolder,
                    CanMove = permissions.CanMove,
                    CanManageAttachment = permissions.CanManageAttachment,
                    CanViewPasswordHistory = permissions.CanViewPasswordHistory,
                    CanViewAttachment = permissions.CanViewAttachment,
                    CanViewHandbook = permissions.CanViewHandbook,
                    CanEditHandbook = permissions.CanEditHandbook,
                    CanDeleteHandbook = permissions.CanDeleteHandbook
                };
            }

            return null;
        }

        /// <summary>
        /// Copies Code, Description, Project and Summary into a Ticket; ConvertToPamTicket does the
        /// reverse with the same four fields.
        /// </summary>
        public static Ticket? ConvertToBrarovanTicket(PamTicket? ticket)
        {
            if (ticket != null)
            {
                return new Ticket()
                {
                    Code = ticket.Code,
                    Description = ticket.Description,
                    Project = ticket.Project,
                    Summary = ticket.Summary
                };
            }

            return null;
        }

        /// <summary>
        /// Copies ID and Name only. ConvertToLogDto uses this for both Folder and ParentFolder.
        /// </summary>
        public static FolderLogEntry? ConvertToFolderLogEntry(BrarovanFolderLogEntry? log)
        {
            if (log != null)
            {
                return new FolderLogEntry()
                {
                    ID = log.ID,
                    Name = log.Name
                };
            }

            return null;
        }

        /// <summary>
        /// Each nested entry goes through its own null-safe converter, so a log item without a
        /// checkout, policy, credential, folder or OTP template gives null in that member instead
        /// of failing.
        /// </summary>
        public static LogDto? ConvertToLogDto(Server.Pam.Dto.Log.PamLogItem? log)
        {
            if (log != null)
            {
                // MessageContent is an explicit cast to Dictionary<string, object>. A null passes
                // through as null, but an object of any other runtime type throws
                // InvalidCastException and aborts the conversion of the log item.
                return new LogDto()
                {
                    Checkout = ConvertToCheckoutLogEntry(log.Checkout),
                    CheckoutPolicy = ConvertToCheckoutPolicyLogEntry(log.CheckoutPolicy),
                    Credential = ConvertToCredentialLogEntry(log.Credential),
                    DateTime = log.DateTime,
                    Folder = ConvertToFolderLogEntry(log.Folder),
                    ID = log.ID,
                    Message = log.Message,
                    MessageContent = (Dictionary<string, object>)log.MessageContent,
                    MessageLanguage = log.MessageLanguage,
                    MessageType = log.MessageType,
                    OtpTemplate = ConvertToOtpTemplateLogEntry(log.OtpTemplate),
                    ParentFolder = ConvertToFolderLogEntry(log.ParentFolder),
                    ResetPasswordScheduleID = log.ResetPasswordScheduleID,
                    SubMessageType = log.SubMessageType,
                    TagID = log.TagID,
                    UserID = log.UserID,
                    Username = log.Username
                };
            }

            return null;
        }

        /// <summary>
        /// A null result returns null. Count is copied as it is and is not recomputed from the
        /// entries.
        /// </summary>
        public static LogsWithCount? ConvertToLogsWithCount(PamLogsWithCount? logs)
        {
            if (logs != null)
            {
                // Select is lazy and is not materialized here, so ConvertToLogDto runs again on
                // each enumeration of LogEntries and creates new LogDto objects each time. A null
                // source LogEntries makes Select throw ArgumentNullException.
                return new LogsWithCount()
                {
                    Count = logs.Count,
                    LogEntries = logs.LogEntries.Select(ConvertToLogDto)
                };
            }

            return null;
        }

        public static OtpTemplateLogEntry? ConvertToOtpTemplateLogEntry(BrarovanOtpTemplateLogEntry? log)
        {
            if (log != null)
            {
                return new OtpTemplateLogEntry()
                {
                    ID = log.ID,
                    Name = log.Name
                };
            }

            return null;
        }

        /// <summary>
        /// T cannot be inferred from the argument, so callers name it; the overload is picked by
        /// the element type of the PagedResult argument.
        /// </summary>
        public static PamPagedResult<T>? ConvertToPageResult<T>(PagedResult<BrarovanPamAccountViewModel>? result)
        {
            if (result != null) 
            {
                // The "as" cast works through IEnumerable<T> covariance.
                // ConvertToPageResult<PamAccountViewModel> gets the converted sequence, while a T
                // the view model cannot be converted to, such as PamTeamFolderViewModel, gives
                // null Data without an error. Data is lazy, so it is converted again on each
                // enumeration.
                return new PamPagedResult<T>()
                {
                    AdditionalData = result.AdditionalData,
                    CurrentPage = result.CurrentPage,
                    Data = result.Data.Select(ConvertToPamAccountViewModel) as IEnumerable<T>,
                    PageSize = result.PageSize,
                    TotalCount = result.TotalCount,
                    TotalPage = result.TotalPage
                };
            }

            return null;
        }

        /// <summary>
        /// This overload follows the same pattern for team folders. T must be
        /// PamTeamFolderViewModel or a type it converts to through covariance, or Data ends up
        /// null.
        /// </summary>
        public static PamPagedResult<T>? ConvertToPageResult<T>(PagedResult<BrarovanPamTeamFolderViewModel>? result)
        {
            if (result != null)
            {
                // Paging values are copied as they are; only the items are converted, lazily,
                // through ConvertToPamTeamFolderViewModel.
                return new PamPagedResult<T>()
                {
                    AdditionalData = result.AdditionalData,
                    CurrentPage = result.CurrentPage,
                    Data = result.Data.Select(ConvertToPamTeamFolderViewModel) as IEnumerable<T>,
                    PageSize = result.PageSize,
                    TotalCount = result.TotalCount,
                    TotalPage = result.TotalPage
                };
            }

            return null;
        }

        /// <summary>
        /// Called for every item of an account page. It converts nested checkouts, command types
        /// and folder path items through the helpers in this class.
        /// </summary>
        public static PamAccountViewModel? ConvertToPamAccountViewModel(BrarovanPamAccountViewModel? account)
        {
            if (account != null) 
            {
                // Checkouts and FolderPathItems are used without a null check, so a null list
                // throws ArgumentNullException. A null EnabledTemplateCommandType becomes an empty
                // array instead. ScheduleFrequencyUnit maps the five listed units by name, e.g.
                // Weeks to Weeks, and any other value gives null. A checkout with a null Status,
                // or an unlisted command type, throws from its helper and aborts the whole
                // account.
                return new PamAccountViewModel()
                {
                    Checkouts = account.Checkouts.Select(ConvertToPamCheckout).ToArray(),
                    CreatedDateTime = account.CreatedDateTime,
                    CredentialType = account.CredentialType,
                    Description = account.Description,
                    EnabledTemplateCommandType = account.EnabledTemplateCommandType?.Select(ConvertScriptCommandType).ToArray() ?? Array.Empty<PamScriptCommandType>(),
                    FolderId = account.FolderId,
                    FolderName = account.FolderName,
                    FolderPathItems = account.FolderPathItems.Select(ConvertToPamFolderPathItem).ToArray(),
                    HasChildren = account.HasChildren,
                    Id = account.Id,
                    ImageBytes = account.ImageBytes,
                    ImageName = account.ImageName,
                    IsFolder = account.IsFolder,
                    IsOtpConfigured = account.IsOtpConfigured,
                    IsUnmanaged = account.IsUnmanaged,
                    Label = account.Label,
                    LastHeartbeatDateTime = account.LastHeartbeatDateTime,
                    LastHeartbeatSuccessful = account.LastHeartbeatSuccessful,
                    LastPasswordUpdate = account.LastPasswordUpdate,
                    PamVaultId = account.PamVaultId,
                    Permissions = account.Permissions,
                    ProviderId = account.ProviderId,
                    ProviderName = account.ProviderName,
                    ProviderTemplateId = account.ProviderTemplateId,
                    ProviderTemplateName = account.ProviderTemplateName,
                    ScheduleFrequency = account.ScheduleFrequency,
                    ScheduleFrequencyUnit = account.ScheduleFrequencyUnit switch 
                    {
                        ResetPasswordFrequencyUnit.Days => PamResetPasswordFrequencyUnit.Days,
                        ResetPasswordFrequencyUnit.Hours => PamResetPasswordFrequencyUnit.Hours,
                        ResetPasswordFrequencyUnit.Minutes => PamResetPasswordFrequencyUnit.Minutes,
                        ResetPasswordFrequencyUnit.Months => PamResetPasswordFrequencyUnit.Months,
                        ResetPasswordFrequencyUnit.Weeks => PamResetPasswordFrequencyUnit.Weeks,
                        _ => null
                    },
                    Tags = account.Tags,
                    UpdatedBy = account.UpdatedBy,
                    UpdatedDateTime = account.UpdatedDateTime,
                    Username = account.Username
                };
            }

            return null;
        }

        /// <summary>
        /// Only the three listed command types are accepted. Any other value throws
        /// ArgumentOutOfRangeException, and that aborts the whole account conversion in
        /// ConvertToPamAccountViewModel.
        /// </summary>
        public static PamScriptCommandType ConvertScriptCommandType(ScriptCommandType commandType) => commandType switch
        {
            ScriptCommandType.ReacquireConnection => PamScriptCommandType.Reacquire,
            ScriptCommandType.SessionLogoff => PamScriptCommandType.Logoff,
            ScriptCommandType.SessionLogon => PamScriptCommandType.Logon,
            _ => throw new ArgumentOutOfRangeException(nameof(commandType)),
        };

        /// <summary>
        /// This returns a new instance of the same type, so callers get a copy they can change
        /// without affecting the source group.
        /// </summary>
        public static Server.Models.Shared.Pam.Dto.Active_Directory.PamAdDomainGroup? ConvertToPamAdDomainGroup(Server.Models.Shared.Pam.Dto.Active_Directory.PamAdDomainGroup? adGroup)
        {
            // A null group gives null, which lets ConvertToPamAdJitElevationSettings keep null
            // elements in its AuthorizedGroups array.
            if (adGroup != null) 
            {
                // Only Name, DistinguishedName, DomainName and Sid are set on the new group.
                return new Server.Models.Shared.Pam.Dto.Active_Directory.PamAdDomainGroup()
                {
                    Name = adGroup.Name,
                    DistinguishedName = adGroup.DistinguishedName,
                    DomainName = adGroup.DomainName,
                    Sid = adGroup.Sid
                };
            }

            return null;
        }

        /// <summary>
        /// This handles only the AD and Azure AD JIT elevation types. Any other settings type, or
        /// null, gives null rather than a base DTO, unlike ConvertToPamCredentialSettingsDto.
        /// </summary>
        public static PamCredentialSettingsDto? ConvertToPamAdJitElevationSettings(BrarovanPamCredentialSettingsDto? jitSettings)
        {
            // CredentialType is read through .Value, so a settings object whose credential type is
            // null throws InvalidOperationException here instead of returning null.
            if (jitSettings is BrarovanPamAdJitElevationSettings adJitElevationSettings) 
            {
                // Each authorized group is copied through ConvertToPamAdDomainGroup into a new
                // array. A null AuthorizedGroups stays null.
                return new PamAdJitElevationSettings()
                {
                    CredentialType = adJitElevationSettings.CredentialType.Value,
                    DynamicGroupName = adJitElevationSettings.DynamicGroupName,
                    DynamicGroupLocation = adJitElevationSettings.DynamicGroupLocation,
                    AuthorizedGroups = adJitElevationSettings.AuthorizedGroups?.Select(ConvertToPamAdDomainGroup).ToArray()
                };
            }
            else if (jitSettings is BrarovanPamAzureAdJitElevationSettings azureAdJitSettings)
            {
                // Azure AD groups are put into a new array, but the elements go through no
                // converter. CredentialType is read through .Value and throws the same way when it
                // is null.
                return new PamAzureAdJitElevationSettings() 
                {
                    CredentialType = azureAdJitSettings.CredentialType.Value,
                    AuthorizedGroups = azureAdJitSettings.AuthorizedGroups?.ToArray(),
                };
            }

            // Reached for null and for every other settings type, including a plain
            // BrarovanPamCredentialSettingsDto.
            return null;
        }

        /// <summary>
        /// Copies the certificate and its passphrase into a new PamCertificateInfo; a null input
        /// returns null.
        /// </summary>
        public static PamCertificateInfo? ConvertToPamCertificateInfo(CertificateInfo? certificate)
        {
            if (certificate != null) 
            {
                return new PamCertificateInfo() 
                {
                    Certificate = certificate.Certificate,
                    Passphrase = certificate.Passphrase
                };
            }

            return null;
        }

        /// <summary>
        /// This is the inverse of ConvertToBrarovanPamCheckout, and ConvertToPamAccountViewModel
        /// uses it for each account checkout.
        /// </summary>
        public static PamCheckout? ConvertToPamCheckout(BrarovanPamCheckout? brarovanCheckout)
        {
            if (brarovanCheckout != null)
            {
                // Null IDs become Guid.Empty and a null Duration becomes 0. Status is read through
                // .Value, so a null status is not turned back into NotSet and throws
                // InvalidOperationException instead. A non-null status is cast by its number to
                // PamCheckoutStatus. A null TicketsSelection stays null.
                return new PamCheckout()
                {
                    ApproverID = brarovanCheckout.ApproverID ?? Guid.Empty,
                    ApproverMessage = brarovanCheckout.ApproverMessage,
                    ApproverName = brarovanCheckout.ApproverName,
                    CheckInDateTime = brarovanCheckout.CheckInDateTime,
                    CheckoutDateTime = brarovanCheckout.CheckoutDateTime,
                    CredentialID = brarovanCheckout.CredentialID ?? Guid.Empty,
                    CredentialName = brarovanCheckout.CredentialName,
                    Duration = brarovanCheckout.Duration ?? 0,
                    DurationMode = brarovanCheckout.DurationMode,
                    ID = brarovanCheckout.ID ?? Guid.Empty,
                    Reason = brarovanCheckout.Reason,
                    RequestDateTime = brarovanCheckout.RequestDateTime,
                    RequestEndTime = brarovanCheckout.RequestEndTime,
                    ResolvedPermissions = ConvertToPamPermissions(brarovanCheckout.ResolvedPermissions),
                    Status = (PamCheckoutStatus)brarovanCheckout.Status.Value,
                    TicketNumber = brarovanCheckout.TicketNumber,
                    TicketsSelection = brarovanCheckout.TicketsSelection?.Select(ConvertToPamTicket).ToArray(),
                    UserID = brarovanCheckout.UserID ?? Guid.Empty,
                    UserName = brarovanCheckout.UserName,
                    JitElevationSettings = ConvertToPamCredentialSettingsDto(brarovanCheckout.JitElevationSettings),
                    ReviewerID = brarovanCheckout.ReviewerID
                };
            }

            return null;
        }

        /// <summary>
        /// Copies the five brokering fields: CanReadSensitiveData, Domain, ID, Username and
        /// FolderID. A null credential returns null.
        /// </summary>
        public static PamCredentialForBrokering? ConvertToPamCredentialForBrokering(BrarovanPamCredentialForBrokering? credential)
        {
            if (credential != null)
            {
                return new PamCredentialForBrokering() 
                {
                    CanReadSensitiveData = credential.CanReadSensitiveData,
                    Domain = credential.Domain,
                    ID = credential.ID,
                    Username = credential.Username,
                    FolderID = credential.FolderID
                };
            }

            return null;
        }

        /// <summary>
        /// All eight OTP fields are assigned directly; KeyItem and RecoveryCodeItems go through no
        /// converter. ConvertToPamEntryNextAction uses this for its OtpSettings member.
        /// </summary>
        public static PamCredentialOtpSettings? ConvertToPamCredentialOtpSettings(BrarovanPamCredentialOtpSettings? otpSettings)
        {
            if (otpSettings != null) 
            {
                return new PamCredentialOtpSettings()
                {
                    CodeSize = otpSettings.CodeSize,
                    CombineMode = otpSettings.CombineMode,
                    CombineString = otpSettings.CombineString,
                    HashAlgorithm = otpSettings.HashAlgorithm,
                    KeyItem = otpSettings.KeyItem,
                    RecoveryCodeItems = otpSettings.RecoveryCodeItems,
                    TimeStep = otpSettings.TimeStep,
                    VaultConnectionId = otpSettings.VaultConnectionId
                };
            }

            return null;
        }

        /// <summary>
        /// This is the inbound twin of ConvertToBrarovanPamCredentialSettingsDto. Each case builds
        /// the Pam-side type that the outbound method tests for.
        /// </summary>
        public static PamCredentialSettingsDto? ConvertToPamCredentialSettingsDto(BrarovanPamCredentialSettingsDto? dto)
        {
            // This mirrors the outbound converter in the reverse direction. The derived types must
            // be matched first for the same reason, or they collapse to the base DTO.
            if (dto is BrarovanPamAdCheckoutJitElevationSettings)
            {
                // AD checkout settings become PamAdCheckoutJitElevationSettings, which the
                // outbound converter maps back to BrarovanPamAdCheckoutJitElevationSettings.
                return JsonConvert.DeserializeObject<PamAdCheckoutJitElevationSettings>(JsonConvert.SerializeObject(dto));
            }
            else if (dto is BrarovanPamAzureAdCheckoutJitElevationSettings)
            {
                // Azure checkout settings become PamAzureCheckoutJitElevationSettings. Only the
                // class names differ between the two sides, and the JSON copy matches property
                // names only.
                return JsonConvert.DeserializeObject<PamAzureCheckoutJitElevationSettings>(JsonConvert.SerializeObject(dto));
            }

            // Only properties declared on PamCredentialSettingsDto survive this round trip. Any
            // extra data on an unmatched subtype is lost.
            return dto != null ? JsonConvert.DeserializeObject<PamCredentialSettingsDto>(JsonConvert.SerializeObject(dto)) : null;
        }

        /// <summary>
        /// Null approver and reader lists stay null and become List instances otherwise; the ticket
        /// list becomes an array. JitElevationSettings goes through
        /// ConvertToPamAdJitElevationSettings, not ConvertToPamCredentialSettingsDto, so only the
        /// AD and Azure AD elevation types survive and any other settings type becomes null.
        /// </summary>
        public static PamEntryNextAction? ConvertToPamEntryNextAction(Server.EntryNextAction.EntryNextAction? action)
        {
            if (action != null)
            {
                // EncryptedOtpSettings is passed through as it is, next to the OtpSettings that
                // are converted, so both forms can be set on the result.
                return new PamEntryNextAction()
                {
                    ApproverList = action.ApproverList?.Select(ConvertToPamUserSummary).ToList(),
                    ReaderList = action.ReaderList?.Select(ConvertToPamUserSummary).ToList(),
                    CheckoutDefaultTime = action.CheckoutDefaultTime,
                    CheckoutMaxDefaultTime = action.CheckoutMaxDefaultTime,
                    CheckoutApprovalMode = action.CheckoutApprovalMode,
                    CheckoutReasonMode = action.CheckoutReasonMode,
                    CheckoutTicketList = action.CheckoutTicketList?.Select(ConvertToPamTicket).ToArray(),
                    CheckoutTicketNumberMode = action.CheckoutTicketNumberMode,
                    CredentialID = action.CredentialID,
                    CredentialLabel = action.CredentialLabel,
                    CredentialType = action.CredentialType,
                    EncryptedOtpSettings = action.EncryptedOtpSettings,
                    IsSelfApproveCheckoutRequestAllowed = action.IsSelfApproveCheckoutRequestAllowed,
                    Message = action.Message,
                    NextAction = action.NextAction,
                    OtpSettings = ConvertToPamCredentialOtpSettings(action.OtpSettings),
                    JitElevationSettings = ConvertToPamAdJitElevationSettings(action.JitElevationSettings)
                };
            }

            return null;
        }

        /// <summary>
        /// Copies Id and Name. ConvertToPamAccountViewModel maps each folder path item of an
        /// account through this method.
        /// </summary>
        public static PamFolderPathItem? ConvertToPamFolderPathItem(BrarovanPamFolderPathItem? folderPathItem)
        {
            if (folderPathItem != null)
            {
                return new PamFolderPathItem()
                {
                    Id = folderPathItem.Id,
                    Name = folderPathItem.Name
                };
            }

            return null;
        }

        /// <summary>
        /// This is the inverse of ConvertToBrarovanPermissions, with every shared flag copied one
        /// for one.
        /// </summary>
        public static PamPermissions? ConvertToPamPermissions(PamResolvedPermissionViewModel? permissions)
        {
            if (permissions != null)
            {
                // CanApproveOwnCheckout is set to false whatever the source holds, because the
                // source type has no such flag. Example: a source with every flag true gives every
                // flag true except CanApproveOwnCheckout.
                return new PamPermissions()
                {
                    CanApproveCheckoutRequest = permissions.CanApproveCheckoutRequest,
                    CanApproveOwnCheckout = false,
                    CanArchiveLog = permissions.CanArchiveLog,
                    CanCreateAccount = permissions.CanCreateAccount,
                    CanCreatePermission = permissions.CanCreatePermission,
                    CanCreateTeamFolder = permissions.CanCreateTeamFolder,
                    CanDeleteAccount = permissions.CanDeleteAccount,
                    CanDeletePendingCheckout = permissions.CanDeletePendingCheckout,
                    CanDeletePermission = permissions.CanDeletePermission,
                    CanDeleteTeamFolder = permissions.CanDeleteTeamFolder,
                    CanExecuteSensitiveData = permissions.CanExecuteSensitiveData,
                    CanExportAccount = permissions.CanExportAccount,
                    CanExportFolder = permissions.CanExportFolder,
                    CanForceCheckin = permissions.CanForceCheckin,
                    CanListAccount = permissions.CanListAccount,
                    CanListTeamFolder = permissions.CanListTeamFolder,
                    CanPurgeLog = permissions.CanPurgeLog,
                    CanReadAccount = permissions.CanReadAccount,
                    CanReadLog = permissions.CanReadLog,
                    CanReadPermission = permissions.CanReadPermission,
                    CanReadSensitiveData = permissions.CanReadSensitiveData,
                    CanReadTeamFolder = permissions.CanReadTeamFolder,
                    CanRotateSensitiveData = permissions.CanRotateSensitiveData,
                    CanUpdateAccount = permissions.CanUpdateAccount,
                    CanUpdatePermission = permissions.CanUpdatePermission,
                    CanUpdateSensitiveData = permissions.CanUpdateSensitiveData,
                    CanUpdateTeamFolder = permissions.CanUpdateTeamFolder,
                    CanMove = permissions.CanMove,
                    CanManageAttachment = permissions.CanManageAttachment,
                    CanViewPasswordHistory = permissions.CanViewPasswordHistory,
                    CanViewAttachment = permissions.CanViewAttachment,
                    CanViewHandbook = permissions.CanViewHandbook,
                    CanEditHandbook = permissions.CanEditHandbook,
                    CanDeleteHandbook = permissions.CanDeleteHandbook,
                };
            }

            return null;
        }

        /// <summary>
        /// Copies CredentialsCount, Id and Name; the team folder overload of ConvertToPageResult
        /// uses it for each item.
        /// </summary>
        public static PamTeamFolderViewModel? ConvertToPamTeamFolderViewModel(BrarovanPamTeamFolderViewModel? teamFolderViewModel)
        {
            if (teamFolderViewModel != null) 
            {
                return new PamTeamFolderViewModel()
                {
                    CredentialsCount = teamFolderViewModel.CredentialsCount,
                    Id = teamFolderViewModel.Id,
                    Name = teamFolderViewModel.Name
                };
            }

            return null;
        }

        /// <summary>
        /// This is the inverse of ConvertToBrarovanTicket, with the same four fields, so a round
        /// trip keeps Code, Description, Project and Summary.
        /// </summary>
        public static PamTicket? ConvertToPamTicket(Ticket? ticket)
        {
            if (ticket != null)
            {
                return new PamTicket()
                {
                    Code = ticket.Code,
                    Description = ticket.Description,
                    Project = ticket.Project,
                    Summary = ticket.Summary
                };
            }

            return null;
        }

        /// <summary>
        /// Copies FullName, ID and Username. ConvertToPamEntryNextAction uses this for every
        /// element of the approver and reader lists, and null elements stay null.
        /// </summary>
        public static PamUserSummary? ConvertToPamUserSummary(BrarovanPamUserSummary? userSummary)
        {
            if (userSummary != null)
            {
                return new PamUserSummary()
                {
                    FullName = userSummary.FullName,
                    ID = userSummary.ID,
                    Username = userSummary.Username
                };
            }

            return null;
        }
    }
}
