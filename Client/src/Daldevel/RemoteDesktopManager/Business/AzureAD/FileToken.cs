using System;
using System.Collections.Generic;
using Daldevel.ADAL;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace Daldevel.RemoteDesktopManager.Business.AzureAD
{
	/// <summary>
	/// Token cache kept in TokenCache.dat inside the given folder. It is loaded once on
	/// construction and rewritten in full on every cache change.
	/// </summary>
	public class FileToken : TokenCache
    {
		private readonly string file;

		private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
		{
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			ContractResolver = new PrivateResolver()
		};
		/// <summary>
		/// This lets Json.NET set properties whose setters are non-public, so deserialized tokens
		/// keep those values. Only properties are affected, not fields.
		/// </summary>
		private class PrivateResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
		{
			protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var prop = base.CreateProperty(member, memberSerialization);
				if (!prop.Writable)
				{
					var isWritable = (member as PropertyInfo)?.GetSetMethod(true) != null;
					prop.Writable = isWritable;
				}
				return prop;
			}
		}

		/// <summary>
		/// Set to true if you would like Exceptions to be thrown when read or save operation fails. The default value is false and the TokenCache will silently ignore read or save failures.
		/// </summary>
		public bool ThrowExceptions { get; set; }

		public FileToken(string filePath)
		{
			this.file = $"{filePath}{Path.DirectorySeparatorChar}TokenCache.dat";
            
            // Load runs inside the constructor, before ThrowExceptions can be set. A missing or
            // unreadable file, as on first use, therefore always leaves the cache empty without an
            // error.
            Load();
		}

        protected override void HandleCacheChanged()
		{
			base.HandleCacheChanged();
			this.Save();
		}

		public void Save()
		{
			this.ExecuteLocked(() =>
			{
				try
				{
					// The file is overwritten with the whole cache each time, under the cache's
					// lock.
					File.WriteAllText(this.file, this.Serialize(this.Entries));
				}
				catch (Exception e)
				{
                    if (this.ThrowExceptions) throw e;
					// ignored
				}
			});
		}

		private void Load()
		{
			this.ExecuteLocked(() =>
			{
				try
				{
					this.Entries = this.Deserialize(File.ReadAllText(this.file));
				}
				catch (Exception e)
				{
                    if (this.ThrowExceptions) throw e;
					// ignored
				}
			});
		}


		/// <summary>
		/// This function returns serialized TokenCache, override to use your own serialization. One use of subclassing FileToken is for data protection API when storing cached tokens on the disk
		/// </summary>
		/// <param name="entries">Dictionary<string, AuthenticationResult> of tokens that will be serialized.</param>
		/// <returns>Returns base64 encoded string of the serialized tokens.</returns>
		protected virtual string Serialize(Dictionary<string, AuthenticationResult> entries)
		{
			string ser = JsonConvert.SerializeObject(entries, SerializerSettings);
			// DPAPI with CurrentUser scope: only the same user account can decrypt the file. On
			// .NET, ProtectedData throws PlatformNotSupportedException outside Windows.
			string encrypted = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(ser), null, DataProtectionScope.CurrentUser));
			return encrypted;
		}

		/// <summary>
		/// This function deserializes tokens that were serialized by Serialize(). Override to use your own serialization that you have also overriden.
		/// </summary>
		/// <param name="secureString">This is the base64 encoded string that was returned by the Serialize function.</param>
		/// <returns>Should return the dictionary of tokens that were serialized by Serialize()</returns>
		protected virtual Dictionary<string, AuthenticationResult> Deserialize(string secureString)
		{
			// Unprotect throws on data written by another user or on corrupted data. Load swallows
			// that unless ThrowExceptions is set.
			var decrypted = ProtectedData.Unprotect(Convert.FromBase64String(secureString), null, DataProtectionScope.CurrentUser);
			return JsonConvert.DeserializeObject<Dictionary<string, AuthenticationResult>>(Encoding.UTF8.GetString(decrypted), SerializerSettings);
		}
	}
}
