using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using PassMan.Client;
using PassMan.Client.ServiceModels;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Reads a Pleasant Password Server through its PassMan client, signed in with the server address, user
    /// and password of a credential entry. Uri is null when that address isn't a valid one. A failed call
    /// gives null and leaves its message in LastError.
    /// </summary>
    public class PleasantPasswordServerReader : IDisposable
    {
        private readonly PassManClient client;

        public PleasantPasswordServerReader(Connection connection) : this(null, connection)
        {
        }

        public PleasantPasswordServerReader(ConnectionEngine engine, Connection connection) : this(connection.Credentials)
        {
        }

        /// <summary>Reads the server with the Pleasant Password Server settings of these credentials.</summary>
        public PleasantPasswordServerReader(CredentialsConnection credentials)
        {
            Uri = GetUri(credentials.PleasantPasswordServerWebUrl, (int)credentials.PleasantPasswordServerPort);
            if (Uri != null)
            {
                client = new PassManClient(new Uri(Uri, "OAuth2/Token").ToString(), new Uri(Uri, "api/v4/rest").ToString(),
                    credentials.PleasantPasswordServerUserName, (credentials.PleasantPasswordServerPassword ?? string.Empty).ToSecureString());
            }
        }

        public string LastError { get; private set; }

        public Uri Uri { get; }

        public SCredential GetCredential(string id) => Call(() => client.GetCredential(Guid.Parse(id)));

        public string GetCredentialPassword(string id) => Call(() => client.GetCredentialPassword(Guid.Parse(id)));

        public SCredentialGroup GetDatabaseHierarchy() => Call(() => client.GetDatabaseHierarchy());

        /// <summary>True when the server answers with the entry tree for these credentials.</summary>
        public bool Validate() => GetDatabaseHierarchy() != null;

        public void Dispose()
        {
            client?.Dispose();
        }

        private T Call<T>(Func<T> call) where T : class
        {
            LastError = null;
            if (client == null)
            {
                return null;
            }
            try
            {
                return call();
            }
            catch (Exception exception)
            {
                LastError = exception.Message;
                LogManager.LogDebug(exception);
                return null;
            }
        }

        /// <summary>The address with https:// when it names no scheme, and the port when it names none.</summary>
        private static Uri GetUri(string url, int port)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            if (!url.Contains("://"))
            {
                url = "https://" + url;
            }
            if (!System.Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }
            var builder = new UriBuilder(uri);
            if (uri.IsDefaultPort && port > 0)
            {
                builder.Port = port;
            }
            if (!builder.Path.EndsWith("/"))
            {
                builder.Path += "/";
            }
            return builder.Uri;
        }
    }
}
