/*
 * Persists a token cache to a per-user file. The constructor builds the path and loads the file,
 * and every cache change writes the whole entry dictionary back. Entries are serialized to JSON
 * with a resolver that can also fill properties with private setters, encrypted with ProtectedData
 * for the current user, and stored as Base64; loading reverses that chain. Reads and writes run
 * inside ExecuteLocked. I/O, Base64, decryption and JSON errors are swallowed unless
 * ThrowExceptions is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Daldevel.ADAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.AzureAD;

public class FileToken : TokenCache
{
    private readonly string file;

    private static readonly JsonSerializerSettings SerializerSettings = new()
    {
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ContractResolver = new PrivateResolver()
    };

    public FileToken(string filePath)
    {
        // The file is always named TokenCache.dat directly inside filePath, so "/home/u/cfg" gives
        // "/home/u/cfg/TokenCache.dat".
        file = $"{filePath}{Path.DirectorySeparatorChar}TokenCache.dat";
        // Load runs before any caller can set ThrowExceptions, so a missing or unreadable file at
        // construction is always ignored and Entries is left unchanged.
        Load();
    }

    public bool ThrowExceptions { get; set; }

    protected override void HandleCacheChanged()
    {
        base.HandleCacheChanged();
        // Base handling runs first, then the full dictionary is rewritten, so each change costs
        // one serialize, encrypt and write of every entry.
        Save();
    }

    public void Save()
    {
        ExecuteLocked(() =>
        {
            try
            {
                File.WriteAllText(file, Serialize(Entries));
            }
            catch (Exception ex)
            {
                if (ThrowExceptions)
                    throw ex;
            }
        });
    }

    private void Load()
    {
        ExecuteLocked(() =>
        {
            try
            {
                Entries = Deserialize(File.ReadAllText(file));
            }
            catch (Exception ex)
            {
                if (ThrowExceptions)
                    throw ex;
            }
        });
    }

    protected virtual string Serialize(Dictionary<string, AuthenticationResult> entries)
    {
        var json = JsonConvert.SerializeObject(entries, SerializerSettings);
        // CurrentUser scope means only the same user account can decrypt the file. The null
        // entropy means no extra secret is mixed in.
        return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(json), null, DataProtectionScope.CurrentUser));
    }

    protected virtual Dictionary<string, AuthenticationResult> Deserialize(string secureString)
    {
        var unprotected = ProtectedData.Unprotect(Convert.FromBase64String(secureString), null, DataProtectionScope.CurrentUser);

        return JsonConvert.DeserializeObject<Dictionary<string, AuthenticationResult>>(Encoding.UTF8.GetString(unprotected), SerializerSettings);
    }

    private class PrivateResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);

            // Only members that are not already writable are changed. A property with a non-public
            // setter becomes writable so deserialization can restore it, while fields and
            // getter-only properties stay as the base resolver made them.
            if (!prop.Writable)
            {
                var property = member as System.Reflection.PropertyInfo;
                var hasPrivateSetter = property?.GetSetMethod(true) != null;

                prop.Writable = hasPrivateSetter;
            }

            return prop;
        }
    }
}
