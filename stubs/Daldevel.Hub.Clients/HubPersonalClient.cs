// Stand-in for the maker's personal Hub client SDK: its REST client and the data it exchanges.
using Daldevel.Hub.Clients;
using static System.Net.Http.HttpMethod;

namespace Daldevel.HubPersonal.Clients
{
    /// <summary>A request the personal Hub refused: its status code and response body.</summary>
    public class HubPersonalApiException : Exception
    {
        public HubPersonalApiException(string message, int statusCode, string response, Exception innerException = null) : base(message, innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }

        public int StatusCode { get; }

        public string Response { get; }
    }

    /// <summary>
    /// The personal Hub's REST API under api/v1 (the signed-in user's own entries, their history, attachments,
    /// handbook pages, favourites, dashboard and settings). Failures throw HubPersonalApiException.
    /// </summary>
    public class HubPersonalClient : ApiClientBase
    {
        public HubPersonalClient(HttpClient httpClient) : base(null, httpClient)
        {
        }

        private T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (ApiException e)
            {
                throw new HubPersonalApiException(e.Message, e.StatusCode, e.Response, e);
            }
        }

        private void Call(Action call) => Call(() => { call(); return 0; });

        private static string E(Guid entryId) => $"api/v1/entries/{entryId}";

        public ServerInformation GetServerInformation() => Call(() => Send<ServerInformation>(Get, "api/v1/server-information"));
        public User GetUser() => Call(() => Send<User>(Get, "api/v1/user"));
        public UserSettings GetUserSettings() => Call(() => Send<UserSettings>(Get, "api/v1/user/settings"));
        public UserDashboard GetUserDashboard() => Call(() => Send<UserDashboard>(Get, "api/v1/user/dashboard"));
        public void PutUserDashboard(UserDashboard body) => Call(() => Send(Put, "api/v1/user/dashboard", body));
        public void DeleteDashboard() => Call(() => Send(Delete, "api/v1/user/dashboard"));
        public FavoriteEntry GetFavorites() => Call(() => Send<FavoriteEntry>(Get, "api/v1/user/favorites"));
        public void SaveFavorites(FavoriteEntry body) => Call(() => Send(Put, "api/v1/user/favorites", body));

        public ICollection<Entry> GetEntries() => Call(() => Send<List<Entry>>(Get, "api/v1/entries"));
        public Entry GetEntry(Guid entryId) => Call(() => Send<Entry>(Get, E(entryId)));
        public void SaveEntry(SaveEntriesRequest body) => Call(() => Send(Put, E(body.EntryId), body));
        public void SaveEntries(IEnumerable<SaveEntriesRequest> body) => Call(() => Send(Put, "api/v1/entries", body));
        public void DeleteEntry(Guid entryId) => Call(() => Send(Delete, E(entryId)));
        public void SafeDeleteEntry(Guid entryId) => Call(() => Send(Delete, E(entryId) + "?safe=true"));
        public ICollection<Entry> GetDeletedEntries() => Call(() => Send<List<Entry>>(Get, "api/v1/deleted-entries"));
        public FileResponse RestoreEntry(SaveEntriesRequest body) => Call(() => SendFile(Post, $"api/v1/deleted-entries/{body.EntryId}/restore", body));
        public void ClearDeletedEntries() => Call(() => Send(Delete, "api/v1/deleted-entries"));
        public void ClearDeletedEntriesBeforeDate(DateTime date) => Call(() => Send(Delete, "api/v1/deleted-entries" + Query(Q("before", date))));

        public ICollection<EntryHistory> GetEntryHistory(Guid entryId) => Call(() => Send<List<EntryHistory>>(Get, E(entryId) + "/history"));
        public EntryHistory GetEntryHistoryItem(Guid entryId, Guid historyId) => Call(() => Send<EntryHistory>(Get, E(entryId) + $"/history/{historyId}"));
        public void DeleteEntryHistory(Guid entryId, Guid historyId) => Call(() => Send(Delete, E(entryId) + $"/history/{historyId}"));
        public void ClearEntryHistoryBefore(DateTime date) => Call(() => Send(Delete, "api/v1/history" + Query(Q("before", date))));

        public ICollection<RecentlyUsedEntry> GetRecentlyUsedEntries() => Call(() => Send<List<RecentlyUsedEntry>>(Get, "api/v1/recently-used"));
        public void AddRecentlyUsed(Guid entryId) => Call(() => Send(Post, $"api/v1/recently-used/{entryId}"));
        public void ClearRecentlyUsedEntries() => Call(() => Send(Delete, "api/v1/recently-used"));

        public ICollection<AttachmentInformation> GetEntryAttachments(Guid entryId, bool includeContent) => Call(() => Send<List<AttachmentInformation>>(Get, E(entryId) + "/attachments" + Query(Q("includeContent", includeContent))));
        public AttachmentContent DownloadAttachment(Guid attachmentId) => Call(() => Send<AttachmentContent>(Get, $"api/v1/attachments/{attachmentId}"));
        public void UploadAttachment(UpdateAttachmentRequest body) => Call(() => Send(Put, $"api/v1/attachments/{body.AttachmentId}", body));
        public void DeleteAttachment(Guid entryId, Guid attachmentId) => Call(() => Send(Delete, E(entryId) + $"/attachments/{attachmentId}"));

        public ICollection<HandbookPage> GetHandbookPages(Guid entryId) => Call(() => Send<List<HandbookPage>>(Get, E(entryId) + "/handbook-pages"));
        public ICollection<HandbookPageHistory> GetHandbookPageHistory(Guid entryId, Guid pageId) => Call(() => Send<List<HandbookPageHistory>>(Get, E(entryId) + $"/handbook-pages/{pageId}/history"));
        public void PutHandbookPage(Guid entryId, Guid pageId, HandbookPage body) => Call(() => Send(Put, E(entryId) + $"/handbook-pages/{pageId}", body));
        public void DeleteHandbookPage(Guid entryId, Guid pageId) => Call(() => Send(Delete, E(entryId) + $"/handbook-pages/{pageId}"));
        public void DeleteHandbookPageHistory(Guid entryId, Guid pageId, Guid historyId) => Call(() => Send(Delete, E(entryId) + $"/handbook-pages/{pageId}/history/{historyId}"));
    }

    public class ServerInformation { public string ServerVersion { get; set; } public string MinRDMVersion { get; set; } }

    /// <summary>The signed-in user; DkPrivateKey is the user's data-key private key, encrypted with the user's key.</summary>
    public class User { public string UserId { get; set; } public string Email { get; set; } public string DkPrivateKey { get; set; } public string PrivateKeyBase64Url { get; set; } }

    public class UserSettings { public string Data { get; set; } }

    public class UserDashboard { public Guid Id { get; set; } public string Data { get; set; } }

    public class FavoriteEntry { public Guid Id { get; set; } public string Data { get; set; } }

    /// <summary>An entry; Data is the entry encrypted with the user's data key.</summary>
    /// <summary>A row as the service's table storage returns it, with the time it was last written.</summary>
    public class FromJsonTableEntity { public DateTime Timestamp { get; set; } }

    public class Entry : FromJsonTableEntity { public Guid Id { get; set; } public string Data { get; set; } public DateTime? ModificationDate { get; set; } }

    public class EntryHistory { public Guid Id { get; set; } public Entry Data { get; set; } public DateTime ModificationDate { get; set; } public string Type { get; set; } }

    public class SaveEntriesRequest { public Guid EntryId { get; set; } public string Data { get; set; } public bool AddToRecentlyUsed { get; set; } }

    public class RecentlyUsedEntry { public Entry Entry { get; set; } public DateTime Timestamp { get; set; } }

    public class AttachmentInformation { public Guid Id { get; set; } public string MetaData { get; set; } public bool IsPrivate { get; set; } public string PrivateSubType { get; set; } }

    public class AttachmentContent { public Guid Id { get; set; } public string Content { get; set; } }

    public class UpdateAttachmentRequest { public Guid AttachmentId { get; set; } public Guid EntryId { get; set; } public string MimeType { get; set; } public string Attachment { get; set; } public string MetaData { get; set; } }

    public class HandbookPage { public Guid Id { get; set; } public string Data { get; set; } }

    public class HandbookPageHistory { public Guid Id { get; set; } public HandbookPage HandbookPage { get; set; } public DateTime ModificationDate { get; set; } public HandbookPageHistoryType Type { get; set; } }

    public enum HandbookPageHistoryType { Created, Updated, Deleted }
}
