// Stand-in for the maker's LDAP client library (not in the first commit): the connection the front end's
// Active Directory views and the core's Active Directory synchronizers call (connect, read the root DSE, bind,
// search, search all pages, add, modify, rename, delete, close), over
// System.DirectoryServices.Protocols. Each call answers an LDAPResult whose ResultCode is 0 on success.
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Net.Security;

namespace Daldevel.NetworkManagement.LDAP
{
    public class LDAPConnection : IDisposable
    {
        private LdapConnection connection;

        /// <summary>The paged results cookie of the last search's response (empty on the last page).</summary>
        private byte[] lastPageCookie;

        public string Host { get; set; }
        public int Port { get; set; }
        public bool UseSSL { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }

        /// <summary>How Bind authenticates; a simple bind sends the login and password as they are.</summary>
        public LDAPBindMethod BindMethod { get; set; } = LDAPBindMethod.BIND_SIMPLE;

        /// <summary>A websocket forwarding URL (gateway); kept for the caller, the transport here is the LDAP socket itself.</summary>
        public string WebSocketProxyURL { get; set; }

        public event RemoteCertificateValidationCallback SSLCertificateCallback;

        public string DefaultNamingContext { get; private set; }
        public string ConfigurationNamingContext { get; private set; }
        public string SchemaNamingContext { get; private set; }

        /// <summary>The domain's lockoutDuration (a negative count of 100 ns ticks), set by LoadLockoutTime.</summary>
        public long lockoutDuration;

        public LDAPResult Connect()
        {
            return Run(() =>
            {
                connection?.Dispose();
                var id = new LdapDirectoryIdentifier(Host, Port != 0 ? Port : UseSSL ? 636 : 389);
                connection = new LdapConnection(id) { AuthType = AuthType.Anonymous, AutoBind = false };
                connection.SessionOptions.ProtocolVersion = 3;
                connection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
                if (UseSSL)
                {
                    connection.SessionOptions.SecureSocketLayer = true;
                    connection.SessionOptions.VerifyServerCertificate = (c, cert) =>
                        SSLCertificateCallback == null || SSLCertificateCallback(this, cert, null, SslPolicyErrors.None);
                }
                return new LDAPResult();
            });
        }

        public LDAPResult LoadRootDSE()
        {
            return Run(() =>
            {
                var response = (SearchResponse)connection.SendRequest(new SearchRequest(string.Empty, "(objectClass=*)", SearchScope.Base,
                    "defaultNamingContext", "configurationNamingContext", "schemaNamingContext"));
                var root = response.Entries.Cast<SearchResultEntry>().FirstOrDefault();
                DefaultNamingContext = First(root, "defaultNamingContext");
                ConfigurationNamingContext = First(root, "configurationNamingContext");
                SchemaNamingContext = First(root, "schemaNamingContext");
                return new LDAPResult();
            });
        }

        public LDAPResult Bind()
        {
            return Run(() =>
            {
                string user = string.IsNullOrEmpty(Domain) ? Login : $"{Domain}\\{Login}";
                connection.AuthType = AuthType.Basic;
                connection.Bind(new NetworkCredential(user, Password));
                return new LDAPResult();
            });
        }

        public void LoadLockoutTime()
        {
            var domain = GetEntry(DefaultNamingContext, "lockoutDuration");
            if (domain != null && domain.Properties["lockoutDuration"].Count > 0)
            {
                long.TryParse(domain.Properties["lockoutDuration"][0].StringValue, out lockoutDuration);
            }
        }

        /// <summary>Searches under baseDN. attributesOnly: ask for the listed attributes only (with none listed,
        /// no attribute at all); otherwise the listed ones, or all when none are listed.</summary>
        public LDAPSearchResults Search(string baseDN, LDAPScope scope, LDAPFilter filter, LDAPControl[] controls = null, uint limit = 0,
            string[] attributesToReturn = null, bool attributesOnly = false)
        {
            lastPageCookie = null;
            string[] attributes = attributesToReturn ?? (attributesOnly ? new[] { "1.1" } : null);
            var request = new SearchRequest(baseDN, filter?.ToString() ?? "(objectClass=*)", (SearchScope)(int)scope, attributes)
            {
                SizeLimit = (int)limit
            };
            foreach (var control in controls ?? Array.Empty<LDAPControl>())
            {
                request.Controls.Add(control.Control);
            }

            var results = new LDAPSearchResults();
            SearchResponse response;
            try
            {
                response = (SearchResponse)connection.SendRequest(request);
            }
            catch (DirectoryOperationException ex) when (ex.Response is SearchResponse partial)
            {
                // A size limit still hands back the entries read so far.
                response = partial;
                results.ResultCode = (uint)ex.Response.ResultCode;
                results.ErrorMessage = ex.Message;
            }
            catch (Exception ex) when (ex is DirectoryException || ex is InvalidOperationException)
            {
                var failed = Fail(ex);
                return new LDAPSearchResults { ResultCode = failed.ResultCode, ErrorMessage = failed.ErrorMessage };
            }

            results.Entries = response.Entries.Cast<SearchResultEntry>().Select(ToEntry).ToArray();
            lastPageCookie = response.Controls.OfType<PageResultResponseControl>().FirstOrDefault()?.Cookie;
            return results;
        }

        /// <summary>Searches like Search, asking the server for its results page by page (paged results control)
        /// until the last page, so a server's size limit per page doesn't cut the results short.</summary>
        public LDAPSearchResults SearchLoadAll(string baseDN, LDAPScope scope, LDAPFilter filter, LDAPControl[] controls, string[] attributesToReturn)
        {
            var paging = new PageResultRequestControl(1000);
            var all = new List<LDAPEntry>();
            while (true)
            {
                var page = Search(baseDN, scope, filter, (controls ?? Array.Empty<LDAPControl>()).Append(new LDAPControl(paging)).ToArray(), 0, attributesToReturn);
                all.AddRange(page.Entries);
                if (page.ResultCode != 0)
                {
                    page.Entries = all.ToArray();
                    return page;
                }
                if (lastPageCookie == null || lastPageCookie.Length == 0)
                {
                    return new LDAPSearchResults { Entries = all.ToArray() };
                }
                paging.Cookie = lastPageCookie;
            }
        }

        public LDAPEntry GetEntry(string distinguishedName) => GetEntry(distinguishedName, null);

        private LDAPEntry GetEntry(string distinguishedName, params string[] attributes)
        {
            var filter = new LDAPFilter { FilterType = LDAPFilterType.Present, AttributeName = "objectClass" };
            var results = Search(distinguishedName, LDAPScope.Base, filter, null, 1, attributes);
            return results.Entries.FirstOrDefault();
        }

        /// <summary>The attributeSchema entries of the attributes the entry may hold (its allowedAttributes), by name.</summary>
        public LDAPEntry[] GetSchemaProperties(string distinguishedName)
        {
            var entry = GetEntry(distinguishedName, "allowedAttributes");
            var names = entry == null ? new List<string>() : entry.Properties["allowedAttributes"].Select(v => v.StringValue).ToList();
            if (names.Count == 0 || SchemaNamingContext == null) return Array.Empty<LDAPEntry>();

            var filter = new LDAPFilter
            {
                FilterType = LDAPFilterType.And,
                FilterComponents = new[]
                {
                    new LDAPFilter { FilterType = LDAPFilterType.Equals, AttributeName = "objectClass", AttributeValue = "attributeSchema" },
                    new LDAPFilter
                    {
                        FilterType = LDAPFilterType.Or,
                        FilterComponents = names.Select(n => new LDAPFilter { FilterType = LDAPFilterType.Equals, AttributeName = "lDAPDisplayName", AttributeValue = n }).ToArray()
                    }
                }
            };
            return Search(SchemaNamingContext, LDAPScope.OneLevel, filter, null, 0,
                    new[] { "lDAPDisplayName", "attributeSyntax", "isSingleValued", "systemOnly", "oMSyntax" })
                .Entries.OrderBy(e => e.Properties["lDAPDisplayName"].FirstOrDefault()?.StringValue, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public LDAPResult AddEntry(LDAPEntry entry)
        {
            return Send(new AddRequest(entry.DistinguishedName,
                entry.Properties.Where(p => p.Value.Count > 0)
                    .Select(p => new DirectoryAttribute(p.Key, p.Value.Select(v => (object)v.ArrayValue).ToArray())).ToArray()));
        }

        /// <summary>permissive: adding a value already there or removing one that isn't is not an error.</summary>
        public LDAPResult ModifyEntry(string distinguishedName, LDAPModification[] modifications, bool permissive = false)
        {
            var request = new ModifyRequest(distinguishedName, modifications.Select(m =>
            {
                var change = new DirectoryAttributeModification
                {
                    Name = m.AttributeName,
                    Operation = m.ModificationType == LDAPModificationType.Add ? DirectoryAttributeOperation.Add
                        : m.ModificationType == LDAPModificationType.Delete ? DirectoryAttributeOperation.Delete
                        : DirectoryAttributeOperation.Replace
                };
                if (m.ValueBytes != null) change.Add(m.ValueBytes);
                foreach (string value in m.Values ?? Array.Empty<string>()) change.Add(value);
                return change;
            }).ToArray());
            if (permissive) request.Controls.Add(new PermissiveModifyControl());
            return Send(request);
        }

        /// <summary>newName is a new RDN ("CN=x") or a whole new DN, whose parent then moves the entry.</summary>
        public LDAPResult RenameDN(string distinguishedName, string newName, bool deleteOldRdn = true)
        {
            string rdn = newName, parent = ParentOf(distinguishedName);
            int comma = IndexOfSeparator(newName);
            if (comma > 0)
            {
                rdn = newName.Substring(0, comma);
                parent = newName.Substring(comma + 1);
            }
            return Send(new ModifyDNRequest(distinguishedName, parent, rdn) { DeleteOldRdn = deleteOldRdn });
        }

        /// <summary>deleteSubtree: the entry goes with everything under it (tree delete control).</summary>
        public LDAPResult DeleteEntry(string distinguishedName, bool deleteSubtree = false)
        {
            var request = new DeleteRequest(distinguishedName);
            if (deleteSubtree) request.Controls.Add(new TreeDeleteControl());
            return Send(request);
        }

        public void Close() => Dispose();

        public void Dispose()
        {
            connection?.Dispose();
            connection = null;
        }

        private LDAPResult Send(DirectoryRequest request) => Run(() =>
        {
            var response = connection.SendRequest(request);
            return new LDAPResult { ResultCode = (uint)response.ResultCode, ErrorMessage = response.ErrorMessage, MatchedDN = response.MatchedDN };
        });

        private static LDAPResult Run(Func<LDAPResult> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex) when (ex is DirectoryException || ex is InvalidOperationException || ex is NullReferenceException)
            {
                return Fail(ex);
            }
        }

        private static LDAPResult Fail(Exception ex)
        {
            switch (ex)
            {
                case DirectoryOperationException op when op.Response != null:
                    return new LDAPResult { ResultCode = (uint)op.Response.ResultCode, ErrorMessage = op.Response.ErrorMessage ?? op.Message, MatchedDN = op.Response.MatchedDN };
                case LdapException ldap:
                    return new LDAPResult { ResultCode = ldap.ErrorCode == 0 ? 1u : (uint)ldap.ErrorCode, ErrorMessage = ldap.ServerErrorMessage ?? ldap.Message };
                default:
                    // 52 = unavailable: no connection to send on (Connect was not called or failed).
                    return new LDAPResult { ResultCode = 52, ErrorMessage = ex.Message };
            }
        }

        private static LDAPEntry ToEntry(SearchResultEntry entry)
        {
            var result = new LDAPEntry { DistinguishedName = entry.DistinguishedName };
            foreach (DirectoryAttribute attribute in entry.Attributes.Values)
            {
                result.Properties[attribute.Name].AddRange(attribute.GetValues(typeof(byte[])).Cast<byte[]>().Select(v => new Asn1OctetString(v)));
            }
            return result;
        }

        private static string First(SearchResultEntry entry, string attribute)
        {
            if (entry == null || !entry.Attributes.Contains(attribute)) return null;
            return entry.Attributes[attribute].GetValues(typeof(string)).Cast<string>().FirstOrDefault();
        }

        private static string ParentOf(string dn)
        {
            int comma = IndexOfSeparator(dn);
            return comma < 0 ? string.Empty : dn.Substring(comma + 1);
        }

        /// <summary>The first comma that isn't escaped with a backslash.</summary>
        private static int IndexOfSeparator(string dn)
        {
            for (int i = 0; i < dn.Length; i++)
            {
                if (dn[i] == '\\') i++;
                else if (dn[i] == ',') return i;
            }
            return -1;
        }
    }
}
