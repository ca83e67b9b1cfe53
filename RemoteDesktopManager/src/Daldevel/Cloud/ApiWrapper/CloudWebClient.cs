// Stand-in for the maker's online-account client SDK (Daldevel.Cloud.ApiWrapper), which is not to be had: the web API
// client of the online account (backups, online drive, support messages). Each call is one JSON POST to the api route
// named after the call, with the arguments as the body; a failed request raises OnWebException, then throws.
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Daldevel.Cloud.ApiWrapper
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;

    public class CloudWebClient
    {
        private readonly string baseAddress;

        public CloudWebClient(string baseAddress)
        {
            this.baseAddress = baseAddress.TrimEnd('/') + "/";
        }

        public string BearerToken { get; set; }

        /// <summary>Raised when a request fails, before the error is thrown, so the caller can renew its token.</summary>
        public event Action<WebException> OnWebException;

        protected virtual void SetRequestHeaders(HttpWebRequest webRequest)
        {
            webRequest.Accept = "application/json";
            if (!string.IsNullOrEmpty(BearerToken))
                webRequest.Headers[HttpRequestHeader.Authorization] = "Bearer " + BearerToken;
        }

        private T Call<T>(string action, object arguments)
        {
            var request = WebRequest.CreateHttp(baseAddress + action);
            request.Method = "POST";
            request.ContentType = "application/json";
            SetRequestHeaders(request);
            try
            {
                using (var stream = request.GetRequestStream())
                    stream.Write(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(arguments)));
                using var response = request.GetResponse();
                using var reader = new StreamReader(response.GetResponseStream());
                var text = reader.ReadToEnd();
                return string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<T>(text);
            }
            catch (WebException e)
            {
                OnWebException?.Invoke(e);
                throw;
            }
        }

        public InfoDataEntity<RDMOLoginEntity> Login(RDMOLoginParameters parameters) => Call<InfoDataEntity<RDMOLoginEntity>>(nameof(Login), new { parameters });
        public SaveInfoEntity DeleteBackup(string dataSourceName) => Call<SaveInfoEntity>(nameof(DeleteBackup), new { dataSourceName });
        public SaveInfoEntity DeleteBackupHistory(string dataSourceName, int historyId) => Call<SaveInfoEntity>(nameof(DeleteBackupHistory), new { dataSourceName, historyId });
        public InfoDataEntity<AccountInfoEntity> GetAccountInfo() => Call<InfoDataEntity<AccountInfoEntity>>(nameof(GetAccountInfo), null);
        public InfoMultipleDataEntity<Models.UserService> GetHubs() => Call<InfoMultipleDataEntity<Models.UserService>>(nameof(GetHubs), null);
        public InfoMultipleDataEntity<string> GetBackupDataSources() => Call<InfoMultipleDataEntity<string>>(nameof(GetBackupDataSources), null);
        public InfoMultipleDataEntity<RDMOBackupHistory> GetBackupHistory(string dataSourceName) => Call<InfoMultipleDataEntity<RDMOBackupHistory>>(nameof(GetBackupHistory), new { dataSourceName });
        public InfoDataEntity<string> GetDriveConnectionsFileUrl(string fileName) => Call<InfoDataEntity<string>>(nameof(GetDriveConnectionsFileUrl), new { fileName });
        public InfoMultipleDataEntity<RDMODriveDataSourceInfo> GetDriveDataSources() => Call<InfoMultipleDataEntity<RDMODriveDataSourceInfo>>(nameof(GetDriveDataSources), null);
        public InfoDataEntity<OnlineDriveEntity> GetOnlineDrive(string fileName) => Call<InfoDataEntity<OnlineDriveEntity>>(nameof(GetOnlineDrive), new { fileName });
        public InfoDataEntity<DateTime> GetOnlineDriveModifiedDate(string fileName) => Call<InfoDataEntity<DateTime>>(nameof(GetOnlineDriveModifiedDate), new { fileName });
        public InfoDataEntity<byte[]> RestoreBackupHistory(string dataSourceName, int id) => Call<InfoDataEntity<byte[]>>(nameof(RestoreBackupHistory), new { dataSourceName, id });
        public InfoDataEntity<RDMOSaveBackupResult> SaveBackupHistory(RDMOSaveBackupInfo parameter, byte[] data) => Call<InfoDataEntity<RDMOSaveBackupResult>>(nameof(SaveBackupHistory), new { parameter, data });
        public InfoDataEntity<RDMOSaveBackupResult> SaveBackupHistoryNote(string dataSourceName, int historyId, string note) => Call<InfoDataEntity<RDMOSaveBackupResult>>(nameof(SaveBackupHistoryNote), new { dataSourceName, historyId, note });
        public InfoDataEntity<RDMOSaveBackupResult> StarBackupHistory(string dataSourceName, int historyId, bool star) => Call<InfoDataEntity<RDMOSaveBackupResult>>(nameof(StarBackupHistory), new { dataSourceName, historyId, star });
        public InfoDataEntity<RDMOSaveBackupResult> UpdateBackupHistory(RDMOUpdateBackupInfo parameter, byte[] data) => Call<InfoDataEntity<RDMOSaveBackupResult>>(nameof(UpdateBackupHistory), new { parameter, data });
        public InfoDataEntity<RDMOSaveResult> UploadToOnlineDrive(string fileName, byte[] data) => Call<InfoDataEntity<RDMOSaveResult>>(nameof(UploadToOnlineDrive), new { fileName, data });

        public void SendErrorMessage(string companyName, string email, string message, string errorMessage, string productInfo, RDMOEmailAttachment[] attachments) =>
            Call<SaveInfoEntity>(nameof(SendErrorMessage), new { companyName, email, message, errorMessage, productInfo, attachments });

        public void SendSupportMessageWithAttachement(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo, RDMOEmailAttachment[] attachments) =>
            Call<SaveInfoEntity>(nameof(SendSupportMessageWithAttachement), new { key, companyName, email, subject, message, messageDetail, productInfo, attachments });
    }
}

namespace Daldevel.Cloud.ApiWrapper.Models
{
    /// <summary>A service of the online account, such as a Hub, and its address.</summary>
    public class UserService
    {
        public string Email { get; set; }

        public string Name { get; set; }

        /// <summary>The kind of service, as the account reports it.</summary>
        public string Type { get; set; }

        public string Url { get; set; }

        /// <summary>The version of the service's API; the Hub data sources need 3 or more.</summary>
        public int Version { get; set; }
    }
}
