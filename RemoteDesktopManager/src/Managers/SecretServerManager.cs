/*
 * Static helpers for a secret-vault REST client: a process-wide cache of authenticators, a choice
 * of reader type, folder lookup by path, and conversion of raw replies into typed records. A reply
 * flows through TryParseContent, which gives either a JObject or a reason there is none, and then
 * into the To* and Parse* mappers. Those mappers read every field optionally, so a missing key
 * becomes null rather than an error. The cache is keyed identically in AddAuthenticator,
 * AuthenticatorExists and GetAuthenticator, and the last of these reads the dictionary directly,
 * so an entry must be added before it is fetched.
 */
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SecretServerManager
    {
        /// <summary>
        /// Shared by every caller with no locking. The key is the uppercased Host, Domain and
        /// Username joined with no separator, e.g. host "srv", domain "corp", user "bob" gives
        /// "SRVCORPBOB". A null domain or username adds nothing to the key.
        /// </summary>
        public static readonly Dictionary<string, (IAuthenticator authenticator, string host)> Authenticators = new();

        public const string API_APPROVAL_DENIED = "API_SecretAccessApprovalDenied";

        public const string API_COMMENT_REQUIRED = "API_ValidateSecretAccessCommentRequired";
        public const string API_DOUBLE_LOCK = "API_SecretAccessDoubleLock";
        public const int GET_FOLDERS_COUNT = 1000;

        public const int GET_SECRETS_COUNT = 1000;
        /// <summary>
        /// Gathers the three access-restriction codes above into one array so a response code can
        /// be tested against all of them at once.
        /// </summary>
        public static readonly string[] RestrictedSecretCodes = { API_COMMENT_REQUIRED, API_APPROVAL_DENIED, API_DOUBLE_LOCK };

        /// <summary>
        /// Caches the reader's Authenticator together with its VaultUrl. It returns silently when
        /// the reader, its configuration or its host is null or empty.
        /// </summary>
        public static void AddAuthenticator(SecretServerTokenReader reader)
        {
            if (string.IsNullOrEmpty(reader?.Configuration?.Host))
            {
                return;
            }

            // Assigning through the indexer replaces an existing entry with the same key instead
            // of throwing, so a later reader for the same host, domain and user wins.
            Authenticators[reader.Configuration.Host.ToUpper() + (reader.Configuration.Domain?.ToUpper()) + (reader.Configuration.Username?.ToUpper())] = (reader.Authenticator, reader.VaultUrl);
        }

        /// <summary>
        /// Builds the same key as AddAuthenticator. Call this first, because GetAuthenticator does
        /// not check that the key is present.
        /// </summary>
        public static bool AuthenticatorExists(SecretServerTokenReader reader)
        {
            if (string.IsNullOrEmpty(reader?.Configuration?.Host))
            {
                return false;
            }

            return Authenticators.ContainsKey(reader.Configuration.Host.ToUpper() + (reader.Configuration.Domain?.ToUpper()) + (reader.Configuration.Username?.ToUpper()));
        }

        public static (IAuthenticator? authenticator, string vaultUrl) GetAuthenticator(SecretServerTokenReader reader)
        {
            if (string.IsNullOrEmpty(reader?.Configuration?.Host))
            {
                // An empty host yields no authenticator and an empty vault URL instead of a
                // lookup.
                return (null, "");
            }

            // The dictionary indexer throws KeyNotFoundException when nothing was added under this
            // key. If the key format changes here, it must change in the other two methods too, or
            // lookups stop matching.
            return Authenticators[reader.Configuration.Host.ToUpper() + (reader.Configuration.Domain?.ToUpper()) + (reader.Configuration.Username?.ToUpper())];
        }

        /// <summary>
        /// Loads every folder from the reader and returns the ID of the first one whose normalized
        /// path equals folderPath. Returns -1 when there are no folders, no match, or a match
        /// without an ID.
        /// </summary>
        public static int GetFolderID(ISecretServerReader reader, string folderPath)
        {
            var folders = reader.GetFolders();

            if (ArrayUtils.IsNullOrEmpty(folders))
            {
                return -1;
            }

            // Only the folder's path is normalized, not folderPath, so the caller must pass the
            // normalized form. E.g. a folder "\Servers\Prod\" normalizes to "servers/prod", and
            // the input "Servers/Prod" would not match it.
            var folder = folders.FirstOrDefault(x => string.Equals(NormalizePath(x.FolderPath), folderPath));
            if (folder != null && folder.ID != null)
            {
                return folder.ID.Value;
            }

            return -1;
        }

        /// <summary>
        /// Picks the reader type from the configuration: Windows authentication gives
        /// SecretServerWinAuthReader, anything else gives SecretServerTokenReader. A null
        /// configuration gives null.
        /// </summary>
        public static ISecretServerReader? InitializeReader(SecretServerConfiguration configuration)
        {
            if (configuration == null)
            {
                return null;
            }

            if (configuration.UseWindowsAuthentication)
            {
                return new SecretServerWinAuthReader(configuration);
            }

            return new SecretServerTokenReader(configuration);
        }

        /// <summary>
        /// Decides whether a reply body is an HTML page and, if it is, puts the page title in
        /// message. The title is null when the page has no title element.
        /// </summary>
        public static bool IsContentHTML(string content, out string message)
        {
            message = string.Empty;
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);
            // The text counts as HTML when at least one node is an element or a comment. A JSON
            // body such as {"a":1} parses to text nodes only, so it gives false.
            // "<html><title>Login</title></html>" gives true with the message "Login".
            var isHtml = !doc.DocumentNode.Descendants().All(d => d.NodeType != HtmlNodeType.Element && d.NodeType != HtmlNodeType.Comment);
            if(!isHtml)
            {
                return false;
            }

            // Left empty on every false return, and set only once the content is known to be HTML.
            message = doc.DocumentNode?.SelectSingleNode("//title")?.InnerText;
            return true;
        }

        /// <summary>
        /// The reply's JSON object, or null and why not: no content (the transport's error), an HTML page (its
        /// title), or text that isn't a JSON object (logged with the context).
        /// </summary>
        public static (JObject? json, string message) TryParseContent(RestSharp.RestResponse response, string context)
        {
            // A null response also gives null content, so it takes the no-content branch. The
            // message falls back from ErrorMessage to StatusDescription and then to an empty
            // string.
            var content = response?.Content;
            if (string.IsNullOrEmpty(content))
            {
                return (null, response?.ErrorMessage ?? response?.StatusDescription ?? string.Empty);
            }

            // The HTML check runs before JSON parsing, so an HTML error or login page reports its
            // title instead of a parse failure.
            if (IsContentHTML(content, out var title))
            {
                return (null, title ?? string.Empty);
            }

            try
            {
                // JObject.Parse requires a top-level object. A JSON array or plain text throws a
                // JsonReaderException and lands in the catch below.
                return (JObject.Parse(content), string.Empty);
            }
            catch (Newtonsoft.Json.JsonReaderException ex)
            {
                LogManager.LogDebug($"{context}: the reply is not a JSON object ({ex.Message})");
                // The raw body becomes the message. Exception types other than JsonReaderException
                // are not caught here.
                return (null, content);
            }
        }

        /// <summary>
        /// Turns a folder path into a comparable form: forward slashes, no leading or trailing
        /// slash, lowercase. Null or empty gives an empty string.
        /// </summary>
        public static string NormalizePath(string? path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // Each Replace runs once, left to right, over non-overlapping matches. So
            // "\Servers\Prod\" becomes "/Servers/Prod/", while a run of three slashes is left as
            // two.
            path = path.Replace("\\", "/").Replace(@"\\", "/").Replace("//", "/");
            // Trim removes every leading and trailing slash, and the invariant-culture lowercasing
            // makes the comparison in GetFolderID ignore case.
            return path.Trim('/').ToLowerInvariant();
        }

        /// <summary>
        /// Maps the "records" array to FolderSummary objects. A missing "records" key gives null,
        /// not an empty array. An empty array gives an empty array.
        /// </summary>
        public static FolderSummary[]? ParseFolderSummaries(JObject jObject)
        {
            if (jObject == null)
            {
                return null;
            }

            var records = jObject["records"];

            var arr = records?.Value<JArray>();

            return arr?.Select(x => new FolderSummary()
            {
                FolderName = x["folderName"]?.Value<string>(),
                FolderPath = x["folderPath"]?.Value<string>(),
                FolderTypeID = x["folderTypeId"]?.Value<int?>(),
                ID = x["id"]?.Value<int?>(),
                InheritPermissions = x["inheritPermissions"]?.Value<bool?>(),
                InheritSecretPolicy = x["inheritSecretPolicy"]?.Value<bool?>(),
                ParentFolderID = x["parentFolderId"]?.Value<int?>(),
                SecretPolicyID = x["secretPolicyId"]?.Value<int?>()
            }).ToArray();
        }

        /// <summary>
        /// Reads the "items" array rather than "records". ToSecretModel calls it on a whole secret
        /// object to fill that secret's Items.
        /// </summary>
        public static RestSecretItem[]? ParseRestSecretItems(JObject jObject)
        {
            if (jObject == null)
            {
                return null;
            }

            var records = jObject["items"];

            var arr = records?.Value<JArray>();

            return arr?.Select(x => new RestSecretItem()
            {
                FieldDescription = x["fieldDescription"]?.Value<string>(),
                FieldID = x["fieldId"]?.Value<int?>(),
                FieldName = x["fieldName"]?.Value<string>(),
                FileAttachmentID = x["fileAttachmentId"]?.Value<int?>(),
                Filename = x["filename"]?.Value<string>(),
                IsFile = x["isFile"]?.Value<bool?>(),
                IsNotes = x["isNotes"]?.Value<bool?>(),
                IsPassword = x["isPassword"]?.Value<bool?>(),
                ItemID = x["itemId"]?.Value<int?>(),
                ItemValue = x["itemValue"]?.Value<string>(),
                Slug = x["slug"]?.Value<string>()
            }).ToArray();
        }

        /// <summary>
        /// Maps "records" to SecretSummary objects. Each entry's "extendedFields" becomes
        /// name/value tuples, and "responseCodes" is converted as a whole into a string array by
        /// ToObject.
        /// </summary>
        public static SecretSummary[]? ParseSecretSummaries(JObject? jObject)
        {
            if (jObject == null)
            {
                return null;
            }

            var records = jObject["records"];

            var arr = records?.Value<JArray>();

            return arr?.Select(x => new SecretSummary()
            {
                Active = x["active"]?.Value<bool?>(),
                AutoChangeEnabled = x["autoChangeEnabled"]?.Value<bool?>(),
                CheckedOut = x["checkedOut"]?.Value<bool?>(),
                CheckOutEnabled = x["checkOutEnabled"]?.Value<bool?>(),
                CreateDate = x["createDate"]?.Value<DateTime?>(),
                DaysUntilExpiration = x["daysUntilExpiration"]?.Value<int?>(),
                DoubleLockEnabled = x["doubleLockEnabled"]?.Value<bool?>(),
                ExtendedFields = x["extendedFields"]?.Value<JArray>()?.Select(f => (name: f["name"]?.Value<string>(), value: f["value"]?.Value<string>())).ToArray(),
                FolderID = x["folderId"]?.Value<int?>(),
                HidePassword = x["hidePassword"]?.Value<bool?>(),
                ID = x["id"]?.Value<int?>(),
                InheritsPermissions = x["inheritsPermissions"]?.Value<bool?>(),
                IsOutOfSync = x["isOutOfSync"]?.Value<bool?>(),
                IsRestricted = x["isRestricted"]?.Value<bool?>(),
                LastAccessed = x["lastAccessed"]?.Value<DateTime?>(),
                LastHeartBeatStatus = x["lastHeartBeatStatus"]?.Value<string>(),
                LastPasswordChangeAttempt = x["lastPasswordChangeAttempt"]?.Value<DateTime?>(),
                Name = x["name"]?.Value<string>(),
                OutOfSyncReason = x["outOfSyncReason"]?.Value<string>(),
                RequiresApproval = x["requiresApproval"]?.Value<bool?>(),
                RequiresComment = x["requiresComment"]?.Value<bool?>(),
                ResponseCodes = x["responseCodes"]?.ToObject<string[]?>(),
                SecretTemplateID = x["secretTemplateId"]?.Value<int?>(),
                SecretTemplateName = x["secretTemplateName"]?.Value<string>(),
                SiteID = x["siteId"]?.Value<int?>()
            }).ToArray();
        }

        /// <summary>
        /// Copies the paging envelope and parses its records from the same object through
        /// ParseFolderSummaries. Each "sortBy" entry becomes a direction, name and priority tuple,
        /// and any absent field stays null.
        /// </summary>
        public static PagingOfFolderSummary? ToPagingOfFolderSummary(JObject? jobject)
        {
            if (jobject == null)
            {
                return null;
            }
            return new PagingOfFolderSummary()
            {
                BatchCount = jobject["batchCount"]?.Value<int?>(),
                CurrentPage = jobject["currentPage"]?.Value<int?>(),
                HasNext = jobject["hasNext"]?.Value<bool?>(),
                HasPrev = jobject["hasPrev"]?.Value<bool?>(),
                NextSkip = jobject["nextSkip"]?.Value<int?>(),
                PageCount = jobject["pageCount"]?.Value<int?>(),
                PrevSkip = jobject["prevSkip"]?.Value<int?>(),
                Records = ParseFolderSummaries(jobject),
                Severity = jobject["severity"]?.Value<string?>(),
                Skip = jobject["skip"]?.Value<int?>(),
                SortBy = jobject["sortBy"]?.Value<JArray>()?.Select(x => (direction: x["direction"]?.Value<string?>(),
                    name: x["name"]?.Value<string?>(),
                    priority: x["priority"]?.Value<int?>())).ToArray(),
                Success = jobject["success"]?.Value<bool?>(),
                Take = jobject["take"]?.Value<int?>(),
                Total = jobject["total"]?.Value<int?>(),
            };
        }

        /// <summary>
        /// Has the same shape as ToPagingOfFolderSummary, but Records comes from
        /// ParseSecretSummaries, so each record is a SecretSummary.
        /// </summary>
        public static PagingOfSecretSummary? ToPagingOfSecretSummary(JObject? jobject)
        {
            if (jobject == null)
            {
                return null;
            }
            return new PagingOfSecretSummary()
            {
                BatchCount = jobject["batchCount"]?.Value<int?>(),
                CurrentPage = jobject["currentPage"]?.Value<int?>(),
                HasNext = jobject["hasNext"]?.Value<bool?>(),
                HasPrev = jobject["hasPrev"]?.Value<bool?>(),
                NextSkip = jobject["nextSkip"]?.Value<int?>(),
                PageCount = jobject["pageCount"]?.Value<int?>(),
                PrevSkip = jobject["prevSkip"]?.Value<int?>(),
                Records = ParseSecretSummaries(jobject),
                Severity = jobject["severity"]?.Value<string?>(),
                Skip = jobject["skip"]?.Value<int?>(),
                SortBy = jobject["sortBy"]?.Value<JArray>()?.Select(x => (direction: x["direction"]?.Value<string?>(),
                    name: x["name"]?.Value<string?>(),
                    priority: x["priority"]?.Value<int?>())).ToArray(),
                Success = jobject["success"]?.Value<bool?>(),
                Take = jobject["take"]?.Value<int?>(),
                Total = jobject["total"]?.Value<int?>(),
            };
        }

        /// <summary>
        /// Maps a single secret object field by field. The nested "items" array goes through
        /// ParseRestSecretItems, and "responseCodes" goes through ToObject, the same way as in the
        /// secret summaries.
        /// </summary>
        public static SecretModel? ToSecretModel(JObject? jobject)
        {
            if (jobject == null)
            {
                return null;
            }
            return new SecretModel()
            {
                AccessRequestWorkflowMapID = jobject["accessRequestWorkflowMapId"]?.Value<int?>(),
                Active = jobject["active"]?.Value<bool?>(),
                AllowOwnersUnrestrictedSshCommands = jobject["allowOwnersUnrestrictedSshCommands"]?.Value<bool?>(),
                AutoChangeEnabled = jobject["autoChangeEnabled"]?.Value<bool?>(),
                AutoChangeNextPassword = jobject["autoChangeNextPassword"]?.Value<string?>(),
                CheckedOut = jobject["checkedOut"]?.Value<bool?>(),
                CheckOutChangePasswordEnabled = jobject["checkOutChangePasswordEnabled"]?.Value<bool?>(),
                CheckOutEnabled = jobject["checkOutEnabled"]?.Value<bool?>(),
                CheckOutIntervalMinutes = jobject["checkOutIntervalMinutes"]?.Value<int?>(),
                CheckOutMinutesRemaining = jobject["checkOutMinutesRemaining"]?.Value<int?>(),
                CheckOutUserDisplayName = jobject["checkOutUserDisplayName"]?.Value<string?>(),
                CheckOutUserID = jobject["checkOutUserId"]?.Value<int?>(),
                DoubleLockID = jobject["doubleLockId"]?.Value<int?>(),
                EnableInheritPermissions = jobject["enableInheritPermissions"]?.Value<bool?>(),
                EnableInheritSecretPolicy = jobject["enableInheritSecretPolicy"]?.Value<bool?>(),
                FailedPasswordChangeAttempts = jobject["failedPasswordChangeAttempts"]?.Value<int?>(),
                FolderID = jobject["folderId"]?.Value<int?>(),
                ID = jobject["id"]?.Value<int?>(),
                IsDoubleLock = jobject["isDoubleLock"]?.Value<bool?>(),
                IsOutOfSync = jobject["isOutOfSync"]?.Value<bool?>(),
                IsRestricted = jobject["isRestricted"]?.Value<bool?>(),
                Items = ParseRestSecretItems(jobject),
                LastHeartBeatCheck = jobject["lastHeartBeatCheck"]?.Value<DateTime?>(),
                LastHeartBeatStatus = jobject["lastHeartBeatStatus"]?.Value<string?>(),
                LastPasswordChangeAttempt = jobject["lastPasswordChangeAttempt"]?.Value<DateTime?>(),
                LauncherConnectAsSecretID = jobject["launcherConnectAsSecretId"]?.Value<int?>(),
                Name = jobject["name"]?.Value<string>(),
                OutOfSyncReason = jobject["outOfSyncReason"]?.Value<string?>(),
                PasswordTypeWebScriptID = jobject["passwordTypeWebScriptId"]?.Value<int?>(),
                ProxyEnabled = jobject["proxyEnabled"]?.Value<bool?>(),
                RequiresApprovalForAccess = jobject["requiresApprovalForAccess"]?.Value<bool?>(),
                RequiresComment = jobject["requiresComment"]?.Value<bool?>(),
                ResponseCodes = jobject["responseCodes"]?.ToObject<string[]?>(),
                RestrictSshCommands = jobject["restrictSshCommands"]?.Value<bool?>(),
                SecretPolicyID = jobject["secretPolicyId"]?.Value<int?>(),
                SecretTemplateID = jobject["secretTemplateId"]?.Value<int?>(),
                SecretTemplateName = jobject["secretTemplateName"]?.Value<string?>(),
                SessionRecordingEnabled = jobject["sessionRecordingEnabled"]?.Value<bool?>(),
                SiteID = jobject["siteId"]?.Value<int?>()
            };
        }
    }
}
