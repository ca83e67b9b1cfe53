using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A temporary access request on an entry: what the user asked for (an action or a permission set, for a
    /// duration or a time frame) and, once decided, what was authorized and until when.
    /// </summary>
    public class AccessRequestEntity
    {
        /// <summary>A member-by-member copy (one request per linked entry).</summary>
        public AccessRequestEntity Clone() => (AccessRequestEntity)this.MemberwiseClone();

        /// <summary>
        /// Whether the text appears, ignoring case, in the request's entry, users, messages or permission sets; an
        /// empty text matches every request.
        /// </summary>
        public bool SearchPropertyValue(string search)
        {
            if (string.IsNullOrEmpty(search))
            {
                return true;
            }

            return new[]
            {
                ConnectionNameResolved ?? ConnectionName, ConnectionGroupResolved, RequestMessage, RequestedUserName, RequestedLoggedUserName,
                AuthorizedUserName, AuthorizedLoggedUserName, AuthorizationMessage, RequestedPermissionSetName, AuthorizedPermissionSetName,
            }.Any(value => value != null && value.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public string ID { get; set; }

        public string RepositoryID { get; set; }

        public string ConnectionID { get; set; }

        public string ParentID { get; set; }

        public string ConnectionName { get; set; }

        public string ConnectionNameResolved { get; set; }

        public string ConnectionGroupResolved { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public string ConnectionSubType { get; set; }

        public DateTime CreationDate { get; set; }

        public AccessRequestStatus Status { get; set; }

        public AccessRequestAction RequestedAction { get; set; }

        public string RequestMessage { get; set; }

        public DateTime? RequestedDate { get; set; }

        public DateTime? RequestedExpirationDate { get; set; }

        /// <summary>Minutes asked for when no time frame is given.</summary>
        public int RequestedDuration { get; set; }

        public string RequestedUserID { get; set; }

        public string RequestedUserName { get; set; }

        public string RequestedLoggedUserName { get; set; }

        public string RequestedToID { get; set; }

        public string RequestedPermissionSetID { get; set; }

        public string RequestedPermissionSetName { get; set; }

        public string Signature { get; set; }

        public AccessRequestAction? AuthorizedAction { get; set; }

        public string AuthorizationMessage { get; set; }

        public DateTime? AuthorizationDate { get; set; }

        public DateTime? AuthorizationExpirationDate { get; set; }

        public string AuthorizedUserID { get; set; }

        public string AuthorizedUserName { get; set; }

        public string AuthorizedLoggedUserName { get; set; }

        public string AuthorizedPermissionSetID { get; set; }

        public string AuthorizedPermissionSetName { get; set; }

        public bool Locked { get; set; }

        public string LockedByID { get; set; }

        /// <summary>The Hub's entry rights asked for or granted.</summary>
        public HubEntryPermission HubEntryPermission { get; set; }

        public PermissionSet PermissionSet { get; set; }

        /// <summary>The authorized window's length, or zero while it is not decided.</summary>
        public TimeSpan AuthorizedDuration => AuthorizationDate.HasValue && AuthorizationExpirationDate.HasValue
            ? AuthorizationExpirationDate.Value - AuthorizationDate.Value
            : TimeSpan.Zero;

        public string AuthorizedDurationDisplay => FormatWindow(AuthorizationDate, AuthorizationExpirationDate, (int)AuthorizedDuration.TotalMinutes);

        /// <summary>The date the access was requested, in local time.</summary>
        public DateTime? LocalRequestedDate => RequestedDate?.ToLocalTime();

        public DateTime? LocalRequestedExpirationDate => RequestedExpirationDate?.ToLocalTime();

        /// <summary>CreationDate (UTC) in local time, for display.</summary>
        public DateTime LocalCreationDate => CreationDate.ToLocalTime();

        /// <summary>Whether the request still waits for a decision.</summary>
        public bool IsPending() => Status == AccessRequestStatus.Pending;

        public string AuthorizedPermissionDisplayName => ActionDisplayName(ResolvedAction, AuthorizedPermissionSetName);

        public string RequestedDurationDisplay => FormatWindow(RequestedDate, RequestedExpirationDate, RequestedDuration);

        public string RequestedPermissionDisplayName => ActionDisplayName(RequestedAction, RequestedPermissionSetName);

        /// <summary>The status in the user's language, as the request lists show it.</summary>
        public string StatusText => Managers.LocalizationManager.GetEnumText(Status);

        /// <summary>The action that applies: the authorized one once decided, else the requested one.</summary>
        public AccessRequestAction ResolvedAction => AuthorizedAction ?? RequestedAction;

        /// <summary>True when the request was granted and the given time is inside the authorized window.</summary>
        public bool IsActive(DateTime now)
        {
            return (Status == AccessRequestStatus.Completed || Status == AccessRequestStatus.Approved || Status == AccessRequestStatus.Granted)
                   && AuthorizationDate.HasValue && AuthorizationExpirationDate.HasValue
                   && AuthorizationDate.Value <= now && now < AuthorizationExpirationDate.Value;
        }

        private static string ActionDisplayName(AccessRequestAction action, string permissionSetName)
        {
            return action == AccessRequestAction.Other || action == AccessRequestAction.PermissionSet ? permissionSetName : action.ToString();
        }

        /// <summary>A time frame when both ends are known, else the duration in minutes.</summary>
        internal static string FormatWindow(DateTime? start, DateTime? end, int minutes)
        {
            if (start.HasValue && end.HasValue)
                return start.Value.ToLocalTime() + " - " + end.Value.ToLocalTime();

            return TimeSpan.FromMinutes(minutes).ToString();
        }
    }
}
