/*
 * Creates entries inside a folder and reads a folder and its direct children through the hub REST
 * API, under /hub/v1/folders/{id}. CreateEntry chooses between a plain JSON POST and a multipart
 * POST that carries a document file beside the serialized entry. The two read methods append an
 * optional query string and call the shared RestClient.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Api
{
    public class FolderApi
    {
        const string RoutePrefix = "/hub/v1/folders/{0}";

        public FolderApi(RestClient restClient)
        {
            RestClient = restClient;
        }

        private RestClient RestClient { get; set; }


        public InfoDataEntity<AssetEntry> CreateEntry(Guid folderID, AssetEntry entry, CreateEntryQueryArguments args = default)
        {
            if (entry is null)
            {
                throw new ArgumentNullException(nameof(entry));
            }

            var queryString = QueryArguments.ToQueryString(args);

            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/child-entries" + queryString, folderID);

            // This writes the parent folder onto the caller's own entry before cloning, so both
            // the clone sent and the caller's instance carry folderID.
            entry.ParentFolderID = folderID;

            var clonedEntry = entry.CloneForSerialization(false);

            InfoDataEntity<AssetEntry> result;

            // JSON is used unless the document is fully described: DocumentWithContent non-null,
            // Content non-null with at least one byte, MediaType non-empty and Filename non-empty.
            // For example, a document with 0-byte Content or an empty Filename takes this branch,
            // and its bytes are not uploaded.
            if (entry.DocumentWithContent is null || (entry.DocumentWithContent is not null && (!(entry.DocumentWithContent.Content is not null && entry.DocumentWithContent.Content.Length > 0 && !String.IsNullOrEmpty(entry.DocumentWithContent.MediaType)) || String.IsNullOrEmpty(entry.DocumentWithContent.Filename))))
            {
                result = RestClient.PostRequest<AssetEntry, InfoDataEntity<AssetEntry>>(route, clonedEntry);
            }
            else
            {
                // The multipart body has two parts: the entry JSON named entry, and the raw bytes
                // named document-content with the given filename. The bytes are read from the
                // original entry, not the clone.
                var serializedEntry = RestClient.SerializeObject(clonedEntry);

                var fileContent = new ByteArrayContent(entry.DocumentWithContent.Content);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(entry.DocumentWithContent.MediaType);

                var multiContent = new MultipartFormDataContent
                {
                    { new StringContent(serializedEntry, Encoding.UTF8, "application/json"), "entry" },
                    { fileContent, "document-content", entry.DocumentWithContent.Filename }
                };

                result = RestClient.PostRequest<InfoDataEntity<AssetEntry>>(route, multiContent);
            }

            return result;
        }

        public InfoDataEntity<AssetFolder> Get(Guid folderID, GetFolderQueryArguments args = default)
        {
            var queryString = QueryArguments.ToQueryString(args);

            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + queryString, folderID);
            var getFolderResult = RestClient.GetInfoDataRequest<AssetFolder>(route);

            return getFolderResult;
        }

        public InfoMultipleDataEntity<AssetElementSummary> GetChildElements(Guid folderID, GetChildElementsQueryArguments args = default)
        {
            var queryString = QueryArguments.ToQueryString(args);

            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/child-elements" + queryString, folderID);
            var result = RestClient.GetInfoMultipleDataRequest<AssetElementSummary>(route);

            return result;
        }
    }
}
