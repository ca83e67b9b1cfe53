/*
 * Keeps one editable set of SSH algorithm names for each of four categories: key exchange, host
 * key, cipher and MAC. Each entry has an enabled flag. The constructor copies the four static
 * default tables into instance arrays. Set* and Force* then change the flags, and MakeSsh* join
 * the enabled names with commas, in table order. The static MakeComplete* methods ignore instance
 * state and join every name in a default table. Get* return new arrays that hold the instance's
 * own Item objects, so the caller sees their current flags.
 */
using System;
using System.Linq;

namespace Daldevel.Protocols
{
	public class SshAlgorithms
	{
		#region Private Fields

		/// <summary>
		/// Per-instance Item arrays, each in the order of its static table; that order is the order
		/// names appear in the built lists.
		/// </summary>
		private readonly Item[] kexAlgos;
		private readonly Item[] hostKeyAlgos;
		private readonly Item[] cipherAlgos;
		private readonly Item[] macAlgos;

		#endregion

		#region Constructors

		/// <summary>
		/// Builds a fresh Item for every static entry instead of sharing the static objects. Flag
		/// changes on this instance therefore leave the defaults and other instances untouched.
		/// </summary>
		public SshAlgorithms()
		{
			int index;

			kexAlgos = new Item[supportedKexes.Length];
			for ( index = 0; index < supportedKexes.Length; index++ )
			{
				Item item = supportedKexes[index];
				kexAlgos[index] = new Item( item.SshName, item.DisplayName, item.IsEnabled );
			}

			hostKeyAlgos = new Item[supportedHostKeys.Length];
			for ( index = 0; index < supportedHostKeys.Length; index++ )
			{
				Item item = supportedHostKeys[index];
				hostKeyAlgos[index] = new Item( item.SshName, item.DisplayName, item.IsEnabled );
			}

			cipherAlgos = new Item[supportedCiphers.Length];
			for ( index = 0; index < supportedCiphers.Length; index++ )
			{
				Item item = supportedCiphers[index];
				cipherAlgos[index] = new Item( item.SshName, item.DisplayName, item.IsEnabled );
			}

			macAlgos = new Item[supportedMacs.Length];
			for ( index = 0; index < supportedMacs.Length; index++ )
			{
				Item item = supportedMacs[index];
				macAlgos[index] = new Item( item.SshName, item.DisplayName, item.IsEnabled );
			}
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Joins every cipher name from the default table, disabled ones included, and ignores any
		/// instance flags. An empty table would give an empty string, unlike MakeSshCipherList,
		/// which substitutes "none".
		/// </summary>
		public static string MakeCompleteCipherList()
		{
			string result = string.Empty;
			foreach ( Item item in supportedCiphers )
			{
				// A comma goes in only before the second and later names, so the list has no
				// leading or trailing comma.
				if ( result.Length > 0 )
				{
					result += ",";
				}
				result += item.SshName;
			}
			return result;
		}

		/// <summary>
		/// Same join as MakeCompleteCipherList over the default host key table, disabled entries
		/// included.
		/// </summary>
		public static string MakeCompleteHostKeyList()
		{
			string result = string.Empty;
			foreach ( Item item in supportedHostKeys )
			{
				if ( result.Length > 0 )
				{
					result += ",";
				}
				result += item.SshName;
			}
			return result;
		}

		/// <summary>
		/// Same join over the default key exchange table, disabled entries included.
		/// </summary>
		public static string MakeCompleteKexList()
		{
			string result = string.Empty;
			foreach ( Item item in supportedKexes )
			{
				if ( result.Length > 0 )
				{
					result += ",";
				}
				result += item.SshName;
			}
			return result;
		}

		/// <summary>
		/// Same join over the default MAC table, disabled entries included.
		/// </summary>
		public static string MakeCompleteMacList()
		{
			string result = string.Empty;
			foreach ( Item item in supportedMacs )
			{
				if ( result.Length > 0 )
				{
					result += ",";
				}
				result += item.SshName;
			}
			return result;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Leaves exactly the entries whose name matches ordinally (case-sensitive) enabled and
		/// disables every other one. With an unknown or null name all entries end up disabled, and
		/// MakeSshCipherList then returns "none".
		/// </summary>
		public void ForceCipherAlgo( string name )
		{
			for ( int i = 0; i < cipherAlgos.Length; i++ )
			{
				Item item = cipherAlgos[i];
				// The flag is assigned on every pass, not only on a match, so earlier settings are
				// overwritten rather than merged.
				item.IsEnabled = ( String.CompareOrdinal( name, item.SshName ) == 0 );
			}
		}

		/// <summary>
		/// Same exclusive selection as ForceCipherAlgo, over the host key entries.
		/// </summary>
		public void ForceHostKeyAlgo( string name )
		{
			for ( int i = 0; i < hostKeyAlgos.Length; i++ )
			{
				Item item = hostKeyAlgos[i];
				item.IsEnabled = ( String.CompareOrdinal( name, item.SshName ) == 0 );
			}
		}

		/// <summary>
		/// Same exclusive selection as ForceCipherAlgo, over the key exchange entries.
		/// </summary>
		public void ForceKexAlgo( string name )
		{
			for ( int i = 0; i < kexAlgos.Length; i++ )
			{
				Item item = kexAlgos[i];
				item.IsEnabled = ( String.CompareOrdinal( name, item.SshName ) == 0 );
			}
		}

		/// <summary>
		/// Same exclusive selection as ForceCipherAlgo, over the MAC entries.
		/// </summary>
		public void ForceMacAlgo( string name )
		{
			for ( int i = 0; i < macAlgos.Length; i++ )
			{
				Item item = macAlgos[i];
				item.IsEnabled = ( String.CompareOrdinal( name, item.SshName ) == 0 );
			}
		}

		/// <summary>
		/// ToArray makes a new array, so reordering or replacing its slots does not touch
		/// cipherAlgos. The Item objects inside are the same ones this instance uses.
		/// </summary>
		public Item[] GetCipherList()
		{
			return cipherAlgos.ToArray();
		}

		public Item[] GetHostKeyList()
		{
			return hostKeyAlgos.ToArray();
		}

		public Item[] GetKexList()
		{
			return kexAlgos.ToArray();
		}

		public Item[] GetMacList()
		{
			return macAlgos.ToArray();
		}

		public string MakeSshCipherList()
		{
			string result = string.Empty;
			foreach ( Item item in cipherAlgos )
			{
				if ( item.IsEnabled )
				{
					if ( result.Length > 0 )
					{
						result += ",";
					}
					result += item.SshName;
				}
			}

			// When no entry is enabled the result is the literal "none", never an empty string.
			if ( String.IsNullOrEmpty( result ) )
			{
				result = "none";
			}

			return result;
		}

		/// <summary>
		/// Same enabled-only join as MakeSshCipherList over the host key entries, with the "none"
		/// fallback.
		/// </summary>
		public string MakeSshHostKeyList()
		{
			string result = string.Empty;
			foreach ( Item item in hostKeyAlgos )
			{
				if ( item.IsEnabled )
				{
					if ( result.Length > 0 )
					{
						result += ",";
					}
					result += item.SshName;
				}
			}

			if ( String.IsNullOrEmpty( result ) )
			{
				result = "none";
			}

			return result;
		}

		/// <summary>
		/// Same enabled-only join over the key exchange entries, with the "none" fallback.
		/// </summary>
		public string MakeSshKexList()
		{
			string result = string.Empty;
			foreach ( Item item in kexAlgos )
			{
				if ( item.IsEnabled )
				{
					if ( result.Length > 0 )
					{
						result += ",";
					}
					result += item.SshName;
				}
			}

			if ( String.IsNullOrEmpty( result ) )
			{
				result = "none";
			}

			return result;
		}

		/// <summary>
		/// Same enabled-only join over the MAC entries, with the "none" fallback.
		/// </summary>
		public string MakeSshMacList()
		{
			string result = string.Empty;
			foreach ( Item item in macAlgos )
			{
				if ( item.IsEnabled )
				{
					if ( result.Length > 0 )
					{
						result += ",";
					}
					result += item.SshName;
				}
			}

			if ( String.IsNullOrEmpty( result ) )
			{
				result = "none";
			}

			return result;
		}

		/// <summary>
		/// Sets the flag of the first entry whose name equals sshName exactly and then stops.
		/// Unlike ForceCipherAlgo, the other entries keep their flags. A name not in the table is
		/// ignored without error, and a null name throws ArgumentNullException.
		/// </summary>
		public void SetCipherEnable( string sshName, bool isEnabled )
		{
			ArgumentNullException.ThrowIfNull( sshName, nameof(sshName) );

			for ( int i = 0; i < cipherAlgos.Length; i++ )
			{
				if ( sshName == cipherAlgos[i].SshName )
				{
					cipherAlgos[i].IsEnabled = isEnabled;
					return;
				}
			}
		}

		/// <summary>
		/// Same single-entry update as SetCipherEnable, over the host key entries.
		/// </summary>
		public void SetHostKeyEnable( string sshName, bool isEnabled )
		{
			ArgumentNullException.ThrowIfNull( sshName, nameof(sshName) );

			for ( int i = 0; i < hostKeyAlgos.Length; i++ )
			{
				if ( sshName == hostKeyAlgos[i].SshName )
				{
					hostKeyAlgos[i].IsEnabled = isEnabled;
					return;
				}
			}
		}

		/// <summary>
		/// Same single-entry update as SetCipherEnable, over the key exchange entries.
		/// </summary>
		public void SetKexEnable( string sshName, bool isEnabled )
		{
			ArgumentNullException.ThrowIfNull( sshName, nameof(sshName) );

			for ( int i = 0; i < kexAlgos.Length; i++ )
			{
				if ( sshName == kexAlgos[i].SshName )
				{
					kexAlgos[i].IsEnabled = isEnabled;
					return;
				}
			}
		}

		/// <summary>
		/// Same single-entry update as SetCipherEnable, over the MAC entries.
		/// </summary>
		public void SetMacEnable( string sshName, bool isEnabled )
		{
			ArgumentNullException.ThrowIfNull( sshName, nameof(sshName) );

			for ( int i = 0; i < macAlgos.Length; i++ )
			{
				if ( sshName == macAlgos[i].SshName )
				{
					macAlgos[i].IsEnabled = isEnabled;
					return;
				}
			}
		}

		#endregion

		#region Private Static Fields

		/// <summary>
		/// Default cipher table with its default flags. It is only read, by the constructor and by
		/// MakeCompleteCipherList. Its Items can still be changed through the internal setters by
		/// code in this assembly.
		/// </summary>
		private static readonly Item[] supportedCiphers =
		{
			new Item("chacha20-poly1305@openssh.com", "ChaCha20 Poly1305 (openssh.com)", true),
			new Item("aes256-ctr", "AES 256 CTR", true),
			new Item("aes192-ctr", "AES 192 CTR", true),
			new Item("aes128-ctr", "AES 128 CTR", true),
			new Item("aes256-gcm@openssh.com", "AES 256 GCM (openssh.com)", false),
			new Item("aes128-gcm@openssh.com", "AES 128 GCM (openssh.com)", false),
			new Item("aes256-cbc", "AES 256 CBC", false),
			new Item("aes192-cbc", "AES 192 CBC", false),
			new Item("aes128-cbc", "AES 128 CBC", false),
			new Item("rijndael-cbc@lysator.liu.se", "Rijndael Cbc (lysator.liu.se)", false),
			new Item("3des-cbc", "3DES CBC", false),
		};

		/// <summary>
		/// Default host key table. Only "ssh-dss" starts disabled.
		/// </summary>
		private static readonly Item[] supportedHostKeys =
		{
			new Item("ssh-ed25519-cert-v01@openssh.com", "Ed25519 Cert V01 (openssh.com)", true),
			new Item("ecdsa-sha2-nistp256-cert-v01@openssh.com", "ECDSA SHA2 nistp 256 Cert V01 (openssh.com)", true),
			new Item("ecdsa-sha2-nistp384-cert-v01@openssh.com", "ECDSA SHA2 nistp 384 Cert V01 (openssh.com)", true),
			new Item("ecdsa-sha2-nistp521-cert-v01@openssh.com", "ECDSA SHA2 nistp 521 Cert V01 (openssh.com)", true),
			new Item("rsa-sha2-512-cert-v01@openssh.com", "RSA SHA2 512 Cert V01 (openssh.com)", true),
			new Item("rsa-sha2-256-cert-v01@openssh.com", "RSA SHA2 256 Cert V01 (openssh.com)", true),
			new Item("ssh-rsa-cert-v01@openssh.com", "RSA Cert V01 (openssh.com)", true),
			new Item("ssh-ed25519", "Ed25519", true),
			new Item("x509v3-sign-rsa", "X509v3 sign RSA", true),
			new Item("x509v3-sign-rsa-sha256@ssh.com", "X509v3 sign RSA SHA256", true),
			new Item("rsa-sha2-256", "RSA SHA2 256", true),
			new Item("rsa-sha2-512", "RSA SHA2 512", true),
			new Item("ecdsa-sha2-nistp521", "ECDSA SHA2 nistp 521", true),
			new Item("ecdsa-sha2-nistp384", "ECDSA SHA2 nistp 384", true),
			new Item("ecdsa-sha2-nistp256", "ECDSA SHA2 nistp 256", true),
			new Item("ssh-rsa", "RSA", true),
			new Item("ssh-dss", "DSA", false),
		};

		/// <summary>
		/// Default key exchange table. The three SHA-1 based Diffie-Hellman entries at the end
		/// start disabled.
		/// </summary>
		private static readonly Item[] supportedKexes =
		{
			new Item("sntrup761x25519-sha512", "SNTRUP761 X25519 SHA512", true ),
			new Item("sntrup761x25519-sha512@openssh.com", "SNTRUP761 X25519 SHA512 (openssh.com)", true ),
			new Item("curve25519-sha256", "Curve 25519 SHA 256", true ),
			new Item("curve25519-sha256@libssh.org", "Curve 25519 SHA 256 (libssh.org)", true ),
			new Item("ecdh-sha2-nistp256", "ECDH SHA2 nistp 256", true ),
			new Item("ecdh-sha2-nistp384", "ECDH SHA2 nistp 384", true ),
			new Item("ecdh-sha2-nistp521", "ECDH SHA2 nistp 521", true ),
			new Item("diffie-hellman-group-exchange-sha256", "Diffie-Hellman group exchange SHA 256", true ),
			new Item("diffie-hellman-group16-sha512", "Diffie-Hellman group 16 SHA 512", true ),
			new Item("diffie-hellman-group18-sha512", "Diffie-Hellman group 18 SHA 512", true ),
			new Item("diffie-hellman-group14-sha256", "Diffie-Hellman group 14 SHA 256", true ),
			new Item("diffie-hellman-group14-sha1", "Diffie-Hellman group 14 SHA 1", false ),
			new Item("diffie-hellman-group-exchange-sha1", "Diffie-Hellman group exchange SHA 1", false ),
			new Item("diffie-hellman-group1-sha1", "Diffie-Hellman group 1 SHA 1", false ),
		};

		/// <summary>
		/// Default MAC table. The four SHA-2 entries at the top start enabled; all others start
		/// disabled.
		/// </summary>
		private static readonly Item[] supportedMacs =
		{
			new Item("hmac-sha2-256-etm@openssh.com", "HMAC SHA2 256 ETM (openssh.com)", true),
			new Item("hmac-sha2-512-etm@openssh.com", "HMAC SHA2 512 ETM (openssh.com)", true),
			new Item("hmac-sha2-256", "HMAC SHA2 256", true),
			new Item("hmac-sha2-512", "HMAC SHA2 512", true),
			new Item("hmac-sha1", "HMAC SHA1", false),
			new Item("hmac-sha1-96-etm@openssh.com", "HMAC SHA1 96 ETM (openssh.com)", false),
			new Item("hmac-sha1-etm@openssh.com", "HMAC SHA1 ETM (openssh.com)", false),
			new Item("hmac-md5-96-etm@openssh.com", "HMAC MD5 96 ETM (openssh.com)", false),
			new Item("hmac-md5-etm@openssh.com", "HMAC MD5 ETM (openssh.com)", false),
			new Item("hmac-sha1-96", "HMAC SHA1 96", false),
			new Item("hmac-md5-96", "HMAC MD5 96", false),
			new Item("hmac-md5", "HMAC MD5", false),
		};

		#endregion

		/// <summary>
		/// Pairs the name used in the built lists with a display label and an enable flag. The
		/// setters are internal, so code outside this assembly can read an Item but not change it.
		/// </summary>
		public class Item
		{
			#region Constructors

			public Item( string sshName, string displayName, bool isEnabled )
			{
				SshName = sshName;
				DisplayName = displayName;
				IsEnabled = isEnabled;
			}

			#endregion

			#region Public Properties

			public string DisplayName { get; internal set; }
			public bool IsEnabled { get; internal set; }
			public string SshName { get; internal set; }

			#endregion
		}
	}
}
