using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A request to be given access to a vault, and its decision.</summary>
    public class RepositoryAccessRequestEntity
    {
        public string ID { get; set; }

        public string RepositoryID { get; set; }

        public string VaultName { get; set; }

        public RepositoryAccessRequestType AccessRequestType { get; set; }

        public RepositoryAccessRequestVaultType AccessRequestVaultType { get; set; }

        public DateTime CreationDate { get; set; }

        public AccessRequestStatus Status { get; set; }

        public string RequestMessage { get; set; }

        public DateTime? RequestedDate { get; set; }

        public DateTime? RequestedExpirationDate { get; set; }

        public int RequestedDuration { get; set; }

        public string RequestedUserID { get; set; }

        public string RequestedUserName { get; set; }

        public string RequestedLoggedUserName { get; set; }

        public string AuthorizationMessage { get; set; }

        public DateTime? AuthorizationDate { get; set; }

        public DateTime? AuthorizationExpirationDate { get; set; }

        public string AuthorizedUserID { get; set; }

        public string AuthorizedUserName { get; set; }

        public string AuthorizedLoggedUserName { get; set; }

        public bool Locked { get; set; }

        public string LockedByID { get; set; }

        /// <summary>The authorized window's length, or zero while it is not decided.</summary>
        public TimeSpan AuthorizedDuration => AuthorizationDate.HasValue && AuthorizationExpirationDate.HasValue
            ? AuthorizationExpirationDate.Value - AuthorizationDate.Value
            : TimeSpan.Zero;

        public string AuthorizedDurationDisplay => AccessRequestEntity.FormatWindow(AuthorizationDate, AuthorizationExpirationDate, (int)AuthorizedDuration.TotalMinutes);

        public string RequestedDurationDisplay => AccessRequestEntity.FormatWindow(RequestedDate, RequestedExpirationDate, RequestedDuration);

        /// <summary>CreationDate (UTC) in local time, for display.</summary>
        public DateTime LocalCreationDate => CreationDate.ToLocalTime();

        public bool IsPending() => Status == AccessRequestStatus.Pending;

        /// <summary>The Hub's vault rights asked for or granted.</summary>
        public HubVaultPermission HubVaultPermission { get; set; }

        /// <summary>
        /// Whether the text appears, ignoring case, in the request's vault, users or messages; an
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
                VaultName, RequestMessage, RequestedUserName, RequestedLoggedUserName, AuthorizedUserName, AuthorizedLoggedUserName, AuthorizationMessage,
            }.Any(value => value != null && value.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
