/*
 * Talks to a Jamf Pro server over HTTP. It gets a bearer token on demand through basic
 * authentication, lists advanced computer searches and computer groups, and pages through the
 * computers-inventory endpoint. To select computers by group or search, it fetches each selected
 * item's member ids concurrently and unites or intersects those lists. The result becomes an
 * id=in=(...) RSQL filter, optionally joined with a caller filter, which goes to the inventory
 * pager. The token and its expiry are instance state shared by every call. The list and member-id
 * fetches log errors and return empty lists, while authentication and inventory paging let
 * exceptions reach the caller.
 */
using Daldevel.RemoteDesktopManager;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Daldevel.RemoteDesktopManager.Business.Jamf
{
    /// <summary>
    /// One entry of the advanced computer search list, bound to the snake_case JSON keys id and
    /// name.
    /// </summary>
    public sealed class AdvancedComputerSearchSummary
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }
    }

    /// <summary>
    /// Flattened computer record built by GetComputersAsync. Equality and hashing use only Id, so
    /// two instances with the same Id but different names or addresses count as equal, for example
    /// in a HashSet or in Distinct.
    /// </summary>
    public class JamfComputerInfo : IEquatable<JamfComputerInfo>
    {
        public int Id { get; set; }
        public string IpAddress { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string PrimaryUsername { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public string Udid { get; set; } = string.Empty;

        public bool Equals(JamfComputerInfo? other)
        {
            if (other is null)
            {
                return false;
            }

            // Casting to object makes this a reference comparison, a shortcut before comparing
            // Ids.
            if ((object)this == other)
            {
                return true;
            }

            return Id == other.Id;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }

            if ((object)this == obj)
            {
                return true;
            }

            // This overload requires an exact runtime type match, so an instance of a derived type
            // never equals a base instance here even with the same Id; the typed overload above
            // does not check the type.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((JamfComputerInfo)obj);
        }

        public override int GetHashCode()
        {
            // The Id itself serves as the hash, which stays consistent with Equals comparing only
            // Id.
            return Id;
        }
    }

    /// <summary>
    /// Entry of the computer group list; IsSmart is what the smartOnly argument of
    /// GetAllComputerGroupsAsync filters on.
    /// </summary>
    public sealed class JamfGroupSummary
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("is_smart")]
        public bool IsSmart { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }
    }

    /// <summary>
    /// Each instance holds one bearer token that it refreshes when it is missing or expired. The
    /// HttpClient and the JSON options are static and shared by all instances.
    /// </summary>
    public sealed class JamfApiClient
    {
        private const string MEDIA_TYPE_APPLICATION_JSON = "application/json";

        /// <summary>
        /// One static HttpClient is reused across all instances and calls. Authorization and Accept
        /// are set on each request rather than as default headers, so instances pointing at
        /// different servers or holding different tokens can share it.
        /// </summary>
        private static readonly HttpClient httpClient = new();

        /// <summary>
        /// Property names match regardless of case, and numbers may arrive as JSON strings, so
        /// "id": "42" still deserializes into an int.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        private readonly string baseUrl;
        private readonly IJamfApiClientExecutionContext context;
        private readonly string password;
        private readonly string username;
        /// <summary>
        /// Written together with bearerTokenExpiryUtc by AuthenticateAsync; both stay null until
        /// the first call to EnsureTokenAsync.
        /// </summary>
        private string? bearerToken;
        private DateTimeOffset? bearerTokenExpiryUtc;

        public JamfApiClient(IJamfApiClientExecutionContext context, string baseUrl, string username, string password)
        {
            this.baseUrl = baseUrl.TrimEnd('/');
            this.context = context;
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// EnsureTokenAsync runs outside the try block, so an authentication failure propagates to
        /// the caller. HTTP and parse errors inside the try are only logged, and the caller gets an
        /// empty list.
        /// </summary>
        public async Task<List<AdvancedComputerSearchSummary>> GetAllAdvancedComputerSearchesAsync()
        {
            await EnsureTokenAsync().ConfigureAwait(true);

            List<AdvancedComputerSearchSummary> searches = [];

            try
            {
                string url = $"{baseUrl}/JSSResource/advancedcomputersearches";

                using HttpRequestMessage request = new(HttpMethod.Get, url);
                // The header carries whatever token EnsureTokenAsync left in bearerToken just
                // above.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

                using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(true);

                // A non-success status throws an HttpRequestException, which the first catch below
                // turns into a log line and an empty result.
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                AdvancedComputerSearchIndex? index = JsonSerializer.Deserialize<AdvancedComputerSearchIndex>(json, JsonOptions);

                // A missing or null list in the response leaves the empty default in place.
                if (index?.AdvancedComputerSearches is not null)
                {
                    searches = index.AdvancedComputerSearches;
                }
            }
            catch (HttpRequestException ex)
            {
                this.context.LogDebug("JamfApiClient - HttpRequestException (GetAllAdvancedComputerSearchesAsync): " + ex.Message);
            }
            catch (Exception ex)
            {
                this.context.LogDebug("JamfApiClient - Unexpected error (GetAllAdvancedComputerSearchesAsync): " + ex.Message);
            }

            return searches;
        }

        /// <summary>
        /// When smartOnly is null every group is returned; true keeps only smart groups and false
        /// keeps only non-smart ones. Errors behave as in the advanced-search listing: logged, with
        /// an empty list returned.
        /// </summary>
        public async Task<List<JamfGroupSummary>> GetAllComputerGroupsAsync(bool? smartOnly = null)
        {
            await EnsureTokenAsync().ConfigureAwait(true);

            List<JamfGroupSummary> groups = [];

            try
            {
                string url = $"{baseUrl}/JSSResource/computergroups";

                using HttpRequestMessage request = new(HttpMethod.Get, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

                using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(true);

                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                JamfGroupIndex? index = JsonSerializer.Deserialize<JamfGroupIndex>(json, JsonOptions);

                if (index?.ComputerGroups is not null)
                {
                    foreach (JamfGroupSummary group in index.ComputerGroups)
                    {
                        groups.Add(group);
                    }
                }

                if (smartOnly.HasValue)
                {
                    bool desired = smartOnly.Value;
                    groups = groups.FindAll(g => g.IsSmart == desired);
                }
            }
            catch (HttpRequestException ex)
            {
                this.context.LogDebug("JamfApiClient - HttpRequestException (GetAllComputerGroupsAsync): " + ex.Message);
            }
            catch (Exception ex)
            {
                this.context.LogDebug("JamfApiClient - Unexpected error (GetAllComputerGroupsAsync): " + ex.Message);
            }

            return groups;
        }

        /// <summary>
        /// Pages through the inventory 100 records at a time, requesting only the general, hardware
        /// and user/location sections. Each record is mapped to a JamfComputerInfo, with an empty
        /// string wherever a field is missing. There is no try/catch here, so HTTP and JSON errors
        /// reach the caller.
        /// </summary>
        public async Task<List<JamfComputerInfo>> GetComputersAsync(string rsqlFilter = null)
        {
            await this.EnsureTokenAsync().ConfigureAwait(true);

            List<JamfComputerInfo> all = [];
            int page = 0;
            const int pageSize = 100;
            // The mapping below reads fields from exactly these three sections.
            const string sections = "GENERAL,HARDWARE,USER_AND_LOCATION";

            while (true)
            {
                // Pages are zero-based, so the first request asks for page=0.
                string url = $"{this.baseUrl}/api/v1/computers-inventory?section={sections}&page={page}&page-size={pageSize}";

                if (!string.IsNullOrWhiteSpace(rsqlFilter))
                {
                    // All whitespace, including any inside values, is stripped before
                    // URL-escaping, so "id=in=(1, 2)" is sent as id=in=(1,2) in escaped form.
                    url += "&filter=" + Uri.EscapeDataString(Regex.Replace(rsqlFilter, @"\s+", ""));
                }

                using HttpRequestMessage request = new(HttpMethod.Get, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.bearerToken);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

                using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(true);
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
                ComputersInventoryPage? result = JsonSerializer.Deserialize<ComputersInventoryPage>(json, JsonOptions);

                // An empty or missing page stops paging even if TotalCount claims more records
                // remain, so an overstated count cannot make the loop run forever.
                if (result?.Results is null || result.Results.Count == 0)
                {
                    break;
                }

                foreach (ComputerRecord record in result.Results)
                {
                    JamfComputerInfo info = new()
                    {
                        Id = record.Id,
                        Name = record.General?.Name ?? string.Empty,
                        SerialNumber = record.Hardware?.SerialNumber ?? string.Empty,
                        Udid = record.Udid ?? string.Empty,
                        IpAddress = record.General?.LastIpAddress ?? string.Empty,
                        PrimaryUsername = record.UserAndLocation?.Username ?? string.Empty,
                    };

                    all.Add(info);
                }

                // Paging stops once the collected count reaches the reported total. For a total of
                // 250, pages 0, 1 and 2 bring 100 + 100 + 50 records and no fourth request is
                // made. A missing totalCount reads as 0 and stops after the first page.
                if (result.TotalCount <= all.Count)
                {
                    break;
                }

                page++;
            }

            return all;
        }

        /// <summary>
        /// Resolves the selected searches into one id filter, optionally joins the caller's filter
        /// to it, then fetches full inventory records for those ids. An empty selection, or ids
        /// that combine to nothing, returns an empty list without querying the inventory.
        /// </summary>
        public async Task<List<JamfComputerInfo>> GetComputersBySelectedAdvancedSearchesAsync(
            IEnumerable<int> searchIds,
            SearchItemLogicalOperator operation,
            string rsqlFilter = null)
        {
            string combinedFilter = await this.BuildInventoryFilterForAdvancedSearchesAsync(searchIds, operation).ConfigureAwait(true);

            if (string.IsNullOrWhiteSpace(combinedFilter))
            {
                return [];
            }

            if (!string.IsNullOrWhiteSpace(rsqlFilter))
            {
                // Both parts are parenthesised and joined with ';', the RSQL AND, giving for
                // example (id=in=(3,7));(X). GetComputersAsync strips whitespace again, which
                // changes nothing at that point.
                combinedFilter = "(" + combinedFilter + ");(" + Regex.Replace(rsqlFilter, @"\s+", "") + ")";
            }

            return await this.GetComputersAsync(combinedFilter).ConfigureAwait(true);
        }

        /// <summary>
        /// Follows the same flow as the advanced-search variant, but the selection is given as
        /// group names instead of search ids.
        /// </summary>
        public async Task<List<JamfComputerInfo>> GetComputersBySelectedGroupsAsync(
            IEnumerable<string> groupNames,
            SearchItemLogicalOperator operation,
            string rsqlFilter = null)
        {
            string combinedFilter = await this.BuildInventoryFilterForGroupsAsync(groupNames, operation).ConfigureAwait(true);

            if (string.IsNullOrWhiteSpace(combinedFilter))
            {
                return [];
            }

            if (!string.IsNullOrWhiteSpace(rsqlFilter))
            {
                // Uses the same AND composition as the advanced-search variant.
                combinedFilter = $"({combinedFilter});({Regex.Replace(rsqlFilter, @"\s+", "")})";
            }

            return await this.GetComputersAsync(combinedFilter).ConfigureAwait(true);
        }

        /// <summary>
        /// Sorting makes the same id set always give the same string, so {9,2,5} becomes
        /// id=in=(2,5,9). An empty set would give id=in=(), but both callers return before reaching
        /// that case.
        /// </summary>
        private static string BuildIdInFilter(IEnumerable<int> ids)
        {
            List<int> sorted = ids.OrderBy(x => x).ToList();
            StringBuilder sb = new();
            sb.Append("id=in=(");

            for (int i = 0; i < sorted.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }

                sb.Append(sorted[i]);
            }

            sb.Append(')');
            return sb.ToString();
        }

        private static HashSet<int> CombineIds(
            IReadOnlyList<List<int>> perGroupIds,
            SearchItemLogicalOperator operation)
        {
            // Or unites all lists, and any other operator intersects them. A failed fetch yields
            // an empty list, so under Or that item simply adds nothing, while under an
            // intersection it empties the whole result.
            if (operation == SearchItemLogicalOperator.Or)
            {
                HashSet<int> union = [];

                foreach (List<int> group in perGroupIds)
                {
                    foreach (int id in group)
                    {
                        union.Add(id);
                    }
                }

                return union;
            }

            {
                HashSet<int> intersection = [];

                // perGroupIds[0] must exist. Both callers reach this point only with at least one
                // distinct id or name, and Task.WhenAll returns one list per task.
                foreach (int id in perGroupIds[0])
                {
                    intersection.Add(id);
                }

                // The loop stops early once the intersection is empty, since later lists cannot
                // add ids back. For example, [1,2,3], then [2,3], then [3,4] gives {2,3} and then
                // {3}.
                for (int i = 1; i < perGroupIds.Count; i++)
                {
                    intersection.IntersectWith(perGroupIds[i]);

                    if (intersection.Count == 0)
                    {
                        break;
                    }
                }

                return intersection;
            }
        }

        /// <summary>
        /// Accepts the value as a JSON number or as a numeric string, such as 42 or "42". A missing
        /// key, null, a fraction or an out-of-range value returns false with value set to 0.
        /// </summary>
        private static bool TryGetInt(Dictionary<string, JsonElement> row, string key, out int value)
        {
            value = 0;

            if (!row.TryGetValue(key, out JsonElement el))
            {
                return false;
            }

            return el.ValueKind switch
            {
                JsonValueKind.Number => el.TryGetInt32(out value),
                JsonValueKind.String => int.TryParse(el.GetString(), out value),
                _ => false
            };
        }

        /// <summary>
        /// Exchanges the username and password, sent as HTTP Basic (base64 of the UTF-8 bytes of
        /// user:password), for a bearer token and stores it with its expiry on the instance. A
        /// failed request or an empty token throws; nothing here catches it, so it propagates
        /// through EnsureTokenAsync to the public caller.
        /// </summary>
        private async Task AuthenticateAsync()
        {
            string credentials = username + ":" + password;
            string basic = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
            string url = $"{baseUrl}/api/v1/auth/token";

            using HttpRequestMessage request = new(HttpMethod.Post, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", basic);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

            using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(true);
            response.EnsureSuccessStatusCode();

            string tokenJson = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
            AuthTokenResponse? tokenResponse = JsonSerializer.Deserialize<AuthTokenResponse>(tokenJson, JsonOptions);

            if (tokenResponse is null || string.IsNullOrWhiteSpace(tokenResponse.Token))
            {
                throw new InvalidOperationException("Jamf Pro auth response did not contain a token.");
            }

            this.bearerToken = tokenResponse.Token;

            // The expiry string is parsed with the current culture and converted to UTC. If it is
            // null or unparseable, the token is assumed valid for 15 minutes from now.
            if (DateTimeOffset.TryParse(tokenResponse.Expires, out DateTimeOffset expiresUtc))
            {
                this.bearerTokenExpiryUtc = expiresUtc.ToUniversalTime();
            }
            else
            {
                this.bearerTokenExpiryUtc = DateTimeOffset.UtcNow.AddMinutes(15);
            }
        }

        /// <summary>
        /// Drops non-positive ids and removes duplicates, so [0, 4, 4, 9] becomes [4, 9]. Each
        /// remaining search is fetched concurrently, and the results are combined by CombineIds.
        /// </summary>
        private async Task<string> BuildInventoryFilterForAdvancedSearchesAsync(
            IEnumerable<int> searchIds,
            SearchItemLogicalOperator operation)
        {
            if (searchIds is null)
            {
                throw new ArgumentNullException(nameof(searchIds));
            }

            // The token is ensured once here, before the fan-out, so the concurrent fetches below
            // all read the same bearerToken; those fetch methods never call EnsureTokenAsync
            // themselves.
            await EnsureTokenAsync().ConfigureAwait(false);

            List<int> distinctIds = searchIds.Where(id => id > 0).Distinct().ToList();

            if (distinctIds.Count == 0)
            {
                return string.Empty;
            }

            List<Task<List<int>>> tasks = new(distinctIds.Count);

            foreach (int id in distinctIds)
            {
                tasks.Add(this.GetComputerIdsFromAdvancedSearchAsync(id));
            }

            // WhenAll keeps input order, so index i matches distinctIds[i]. Each fetch catches its
            // own errors, so a failed search contributes an empty list instead of faulting
            // WhenAll.
            List<int>[] perSearchIds = await Task.WhenAll(tasks).ConfigureAwait(false);

            HashSet<int> merged = CombineIds(perSearchIds, operation);

            if (merged.Count == 0)
            {
                return string.Empty;
            }

            return BuildIdInFilter(merged);
        }

        /// <summary>
        /// Trims names, drops blank ones and removes duplicates ignoring case, keeping the first
        /// spelling, so [" A ", "a", ""] becomes ["A"]. The rest mirrors the advanced-search
        /// variant, with one concurrent lookup per name.
        /// </summary>
        private async Task<string> BuildInventoryFilterForGroupsAsync(
            IEnumerable<string> groupNames,
            SearchItemLogicalOperator operation)
        {
            if (groupNames is null)
            {
                throw new ArgumentNullException(nameof(groupNames));
            }

            await EnsureTokenAsync().ConfigureAwait(false);

            List<string> distinctNames = groupNames
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (distinctNames.Count == 0)
            {
                return string.Empty;
            }

            List<Task<List<int>>> tasks = new(distinctNames.Count);

            foreach (string name in distinctNames)
            {
                tasks.Add(this.GetComputerIdsFromGroupAsync(name));
            }

            List<int>[] perGroupIds = await Task.WhenAll(tasks).ConfigureAwait(false);

            HashSet<int> merged = CombineIds(perGroupIds, operation);

            if (merged.Count == 0)
            {
                return string.Empty;
            }

            return BuildIdInFilter(merged);
        }

        /// <summary>
        /// Authenticates when no token is held or the stored expiry has passed; a token whose
        /// expiry was never recorded would be reused indefinitely. There is no margin before
        /// expiry, so a token that is about to expire is still sent.
        /// </summary>
        private async Task EnsureTokenAsync()
        {
            bool needsAuth = string.IsNullOrWhiteSpace(this.bearerToken) ||
                             (this.bearerTokenExpiryUtc.HasValue && this.bearerTokenExpiryUtc.Value <= DateTimeOffset.UtcNow);

            if (needsAuth)
            {
                await AuthenticateAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Fetches one advanced search and collects computer ids from its result rows. Any error is
        /// logged and yields an empty list.
        /// </summary>
        private async Task<List<int>> GetComputerIdsFromAdvancedSearchAsync(int searchId)
        {
            List<int> ids = [];

            try
            {
                string url = $"{this.baseUrl}/JSSResource/advancedcomputersearches/id/{searchId}";

                using HttpRequestMessage request = new(HttpMethod.Get, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.bearerToken);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

                using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(true);
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(true);

                // Accepts either a body wrapped in advanced_computer_search or the detail object
                // at the top level. The wrapped form is tried first, and the bare form is parsed
                // only when the wrapper key is absent or null.
                AdvancedComputerSearchDetail? detail =
                    JsonSerializer.Deserialize<AdvancedComputerSearchEnvelope>(json, JsonOptions)?.AdvancedComputerSearch
                    ?? JsonSerializer.Deserialize<AdvancedComputerSearchDetail>(json, JsonOptions);

                if (detail?.Computers is not null)
                {
                    // Rows are free-form dictionaries whose keys are matched exactly, so the id is
                    // read from "ID" first and then from "id". Rows with neither key, or with a
                    // non-integer value, are skipped.
                    foreach (Dictionary<string, JsonElement> row in detail.Computers)
                    {
                        if (TryGetInt(row, "ID", out int computerId))
                        {
                            ids.Add(computerId);
                            continue;
                        }

                        if (TryGetInt(row, "id", out computerId))
                        {
                            ids.Add(computerId);
                        }
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                this.context.LogDebug("JamfApiClient - HttpRequestException (GetComputerIdsFromAdvancedSearchAsync): " + ex.Message);
            }
            catch (Exception ex)
            {
                this.context.LogDebug("JamfApiClient - Unexpected error (GetComputerIdsFromAdvancedSearchAsync): " + ex.Message);
            }

            return ids;
        }

        /// <summary>
        /// The group is looked up by name, escaped so that a name containing spaces or slashes
        /// stays one path segment; "Lab Macs" becomes Lab%20Macs. Any error is logged and yields an
        /// empty list.
        /// </summary>
        private async Task<List<int>> GetComputerIdsFromGroupAsync(string groupName)
        {
            List<int> ids = [];

            try
            {
                string url = $"{this.baseUrl}/JSSResource/computergroups/name/{Uri.EscapeDataString(groupName)}";

                using HttpRequestMessage request = new(HttpMethod.Get, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.bearerToken);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

                using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(true);
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(true);

                // Uses the same wrapped-then-bare fallback as the advanced-search fetch, here with
                // the computer_group wrapper.
                JamfGroupDetail? detail =
                    JsonSerializer.Deserialize<JamfGroupEnvelope>(json, JsonOptions)?.ComputerGroup
                    ?? JsonSerializer.Deserialize<JamfGroupDetail>(json, JsonOptions);

                if (detail?.Computers is not null)
                {
                    // A member entry without an id deserializes to 0, and that 0 is still added.
                    ids.AddRange(detail.Computers.Select(r => r.Id));
                }
            }
            catch (HttpRequestException ex)
            {
                this.context.LogDebug("JamfApiClient - HttpRequestException (GetComputerIdsFromGroupAsync): " + ex.Message);
            }
            catch (Exception ex)
            {
                this.context.LogDebug("JamfApiClient - Unexpected error (GetComputerIdsFromGroupAsync): " + ex.Message);
            }

            return ids;
        }

        /// <summary>
        /// Computers holds one dictionary per result row, keyed by whatever column names the
        /// response uses; only ID or id is read from them.
        /// </summary>
        internal sealed class AdvancedComputerSearchDetail
        {
            [JsonPropertyName("computers")]
            public List<Dictionary<string, JsonElement>> Computers { get; set; }

            [JsonPropertyName("id")]
            public int Id { get; set; }

            [JsonPropertyName("name")]
            public string? Name { get; set; }
        }

        internal sealed class AdvancedComputerSearchEnvelope
        {
            [JsonPropertyName("advanced_computer_search")]
            public AdvancedComputerSearchDetail AdvancedComputerSearch { get; set; }
        }

        internal sealed class AdvancedComputerSearchIndex
        {
            [JsonPropertyName("advanced_computer_searches")]
            public List<AdvancedComputerSearchSummary> AdvancedComputerSearches { get; set; }
        }

        /// <summary>
        /// Expires stays a string and is parsed in AuthenticateAsync, so an unexpected format falls
        /// back to 15 minutes instead of failing deserialization.
        /// </summary>
        internal sealed class AuthTokenResponse
        {
            [JsonPropertyName("expires")]
            public string? Expires { get; set; }

            [JsonPropertyName("token")]
            public string Token { get; set; } = string.Empty;
        }

        /// <summary>
        /// One inventory result. Id is read from either a JSON number or a numeric string, and the
        /// three section objects are null when the response omits them.
        /// </summary>
        internal sealed class ComputerRecord
        {
            [JsonPropertyName("general")]
            public GeneralInfo? General { get; set; }

            [JsonPropertyName("hardware")]
            public HardwareInfo? Hardware { get; set; }

            [JsonPropertyName("id")]
            [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
            public int Id { get; set; }

            [JsonPropertyName("udid")]
            public string? Udid { get; set; }

            [JsonPropertyName("userAndLocation")]
            public UserAndLocationInfo? UserAndLocation { get; set; }
        }

        /// <summary>
        /// Results defaults to empty, but an explicit JSON null still sets it to null, which is why
        /// GetComputersAsync checks for null as well as zero.
        /// </summary>
        internal sealed class ComputersInventoryPage
        {
            [JsonPropertyName("results")]
            public List<ComputerRecord> Results { get; set; } = [];

            [JsonPropertyName("totalCount")]
            public int TotalCount { get; set; }
        }

        internal sealed class GeneralInfo
        {
            [JsonPropertyName("lastIpAddress")]
            public string? LastIpAddress { get; set; }

            [JsonPropertyName("name")]
            public string? Name { get; set; }
        }

        internal sealed class HardwareInfo
        {
            [JsonPropertyName("serialNumber")]
            public string? SerialNumber { get; set; }
        }

        /// <summary>
        /// Member entry of a group detail response; GetComputerIdsFromGroupAsync reads its Id.
        /// </summary>
        internal sealed class JamfComputerRef
        {
            [JsonPropertyName("id")]
            public int Id { get; set; }

            [JsonPropertyName("name")]
            public string? Name { get; set; }

            [JsonPropertyName("serial_number")]
            public string? SerialNumber { get; set; }

            [JsonPropertyName("udid")]
            public string? Udid { get; set; }
        }

        internal sealed class JamfGroupDetail
        {
            [JsonPropertyName("computers")]
            public List<JamfComputerRef> Computers { get; set; }

            [JsonPropertyName("id")]
            public int Id { get; set; }

            [JsonPropertyName("is_smart")]
            public bool IsSmart { get; set; }

            [JsonPropertyName("name")]
            public string? Name { get; set; }
        }

        internal sealed class JamfGroupEnvelope
        {
            [JsonPropertyName("computer_group")]
            public JamfGroupDetail ComputerGroup { get; set; }
        }

        internal sealed class JamfGroupIndex
        {
            [JsonPropertyName("computer_groups")]
            public List<JamfGroupSummary> ComputerGroups { get; set; }
        }

        /// <summary>
        /// Bound to the camelCase inventory keys; GetComputersAsync copies Username into
        /// JamfComputerInfo.PrimaryUsername.
        /// </summary>
        internal sealed class UserAndLocationInfo
        {
            [JsonPropertyName("buildingId")]
            public long? BuildingId { get; set; }

            [JsonPropertyName("departmentId")]
            public long? DepartmentId { get; set; }

            [JsonPropertyName("email")]
            public string? Email { get; set; }

            [JsonPropertyName("phone")]
            public string? Phone { get; set; }

            [JsonPropertyName("position")]
            public string? Position { get; set; }

            [JsonPropertyName("realname")]
            public string? RealName { get; set; }

            [JsonPropertyName("room")]
            public string? Room { get; set; }

            [JsonPropertyName("username")]
            public string? Username { get; set; }
        }
    }
}
