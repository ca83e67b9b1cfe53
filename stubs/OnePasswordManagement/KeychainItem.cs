// Stand-in for the 1Password keychain library (OnePasswordManagement, not served by NuGet): one item
// of a keychain, whose secrets are decrypted on demand.
using System.Text.Json;

namespace OnePasswordManagement
{
    /// <summary>
    /// An item of a keychain: its UUID, title, kind, state, and its encrypted content. FindUsername
    /// and FindPassword decrypt the content and read the field so designated (a password item keeps
    /// its password at the top level).
    /// </summary>
    public class KeychainItem
    {
        private readonly Keychain keychain;
        private readonly JsonElement data;

        internal KeychainItem(Keychain keychain, JsonElement data)
        {
            this.keychain = keychain;
            this.data = data;
        }

        public string EncryptedData => Read("encrypted");

        public string Id => Read("uuid");

        public bool IsDeleted => data.TryGetProperty("trashed", out var trashed) && trashed.ValueKind == JsonValueKind.True;

        public bool IsFolder => TypeName?.StartsWith("system.folder", System.StringComparison.Ordinal) == true;

        public string Title => Read("title");

        public string Name => Title;

        public string TypeName => Read("typeName");

        public string FindPassword() => FindField("password");

        public string FindUsername() => FindField("username");

        private string FindField(string designation)
        {
            if (string.IsNullOrEmpty(EncryptedData))
            {
                return null;
            }

            using var content = JsonDocument.Parse(keychain.DecryptItem(EncryptedData, Read("keyID"), Read("securityLevel")));
            if (content.RootElement.TryGetProperty("fields", out var fields) && fields.ValueKind == JsonValueKind.Array)
            {
                foreach (var field in fields.EnumerateArray())
                {
                    if (field.TryGetProperty("designation", out var d) && d.GetString() == designation && field.TryGetProperty("value", out var value))
                    {
                        return value.GetString();
                    }
                }
            }

            return content.RootElement.TryGetProperty(designation, out var top) && top.ValueKind == JsonValueKind.String ? top.GetString() : null;
        }

        private string Read(string name) => data.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
    }
}
