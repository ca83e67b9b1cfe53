using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Credential fields the user types once and that are kept only in memory for the session
    /// (never saved): each credential kind says which fields it needs, and the user is asked for
    /// them while the required ones are missing.
    /// </summary>
    public static class InMemoryFieldManager
    {
        private static readonly Dictionary<Guid, InMemoryCredentialField> fields = new Dictionary<Guid, InMemoryCredentialField>();

        public static void ClearInMemoryField(string id)
        {
            lock (fields)
            {
                fields.Remove(Guid.Parse(id));
            }
        }

        public static string GetInMemoryFieldValue(string id)
        {
            lock (fields)
            {
                return fields.TryGetValue(Guid.Parse(id), out var field) ? field.Value?.ToString() ?? string.Empty : string.Empty;
            }
        }

        public static bool InMemoryFieldExists(string id)
        {
            lock (fields)
            {
                return fields.ContainsKey(Guid.Parse(id));
            }
        }

        /// <summary>
        /// Makes sure the fields the connection's kind keeps in memory are there, asking the user
        /// for them when they aren't; false when the user cancels.
        /// </summary>
        public static bool SetupInMemoryFields(Connection connection, CredentialResolver resolver = null)
        {
            var descriptor = ConnectionTypeManager.GetDescriptor(connection) as CredentialResolverConnectionTypeDescriptor;
            var credentials = descriptor?.CreateInMemoryCredentials(resolver, connection);
            if (credentials == null || IsSatisfied(credentials))
            {
                return true;
            }

            var result = Kernel.UIService.PromptInMemoryFields(credentials);
            if (result == null || result.Result != DialogResult.OK)
            {
                return false;
            }

            lock (fields)
            {
                foreach (var field in result.Fields)
                {
                    fields[field.Key] = field.Value;
                }
            }

            return IsSatisfied(credentials);
        }

        private static bool HasValue(Guid id)
        {
            return fields.TryGetValue(id, out var field) && field.Value != null && field.Value.Length > 0;
        }

        private static bool IsSatisfied(BaseInMemoryCredentials credentials)
        {
            lock (fields)
            {
                var all = credentials.Fields?.Keys.ToArray() ?? Array.Empty<Guid>();
                var required = credentials.RequiredFields.Length > 0 ? credentials.RequiredFields : all;
                switch (credentials.RequiredFieldsMode)
                {
                    case BaseInMemoryCredentials.RequiredMode.AtLeastOne:
                        return required.Any(HasValue);
                    case BaseInMemoryCredentials.RequiredMode.Any:
                        return all.All(fields.ContainsKey);
                    default:
                        return required.All(HasValue);
                }
            }
        }
    }
}
