/*
 * Exposes one ScpConnection's settings to Cocoa key-value coding and observing, and to .NET
 * PropertyChanged listeners, by forwarding each exported property straight to the wrapped object.
 * Getters fall back to false, 0 or null when no connection is held, and turn a stored null string
 * into an empty one. Setters change the value only when it differs, then notify in a fixed order:
 * WillChangeValue, assign, DidChangeValue, and last OnPropertyChanged.
 * AutomaticallyNotifiesObserversForKey tells the Objective-C runtime which keys are announced by
 * hand, so observers are not notified twice. The AvailableProxyTypes and AvailableServerTypes
 * lists are built on first read and cached, and the ProxyType and ServerType setters map a chosen
 * EnumValueModel back onto the connection's enum fields.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Wraps a single ScpConnection for Cocoa bindings. Each Export attribute publishes a property
	/// to Objective-C under the lower-camel key in quotes, which is the key a binding or observer
	/// must use.
	/// </summary>
	public class ScpConnectionModel : NSObject
	{
		/// <summary>
		/// The wrapped connection. ScpConnection is a reference type (the code compares it with
		/// null and uses ?. on it), so every setter changes the caller's object directly. The
		/// setters assume this is not null; only the getters guard against null.
		/// </summary>
		ScpConnection _scpConnection;

		/// <summary>
		/// AutomaticallyNotifiesObserversForKey checks these keys first, comparing
		/// case-sensitively. A match returns false at once, before the larger manual list is built.
		/// </summary>
		static readonly string[] _autoKeys = { "a", "AvailableServerTypes", "AvailableProxyTypes" };     // Define ones we do NOT want the base to use.

		/// <summary>
		/// Null until AvailableProxyTypes is first read. After that the same NSArray is returned
		/// for the life of this object.
		/// </summary>
		NSArray _availableProxyTypes;

		/// <summary>
		/// Null until AvailableServerTypes is first read. After that the same NSArray is returned.
		/// </summary>
		NSArray _availableServerTypes;

		/// <summary>
		/// The runtime calls this when it wraps an existing native object by its handle. A fresh
		/// ScpConnection is created so that setters have a target from the start, and getters
		/// return its values instead of the null fallbacks.
		/// </summary>
		public ScpConnectionModel(IntPtr handle) : base(handle)
		{
			_scpConnection = new ScpConnection();
		}

		/// <summary>
		/// Shares the caller's connection rather than copying it, so edits made through this model
		/// appear at once in the caller's ScpConnection. The argument is not checked: with null,
		/// getters return defaults and every setter throws NullReferenceException on its first read
		/// of _scpConnection.
		/// </summary>
		public ScpConnectionModel(ScpConnection scpConnection)
		{
			_scpConnection = scpConnection;
		}

		/// <summary>
		/// The .NET-side change channel, separate from the KVO notifications that Cocoa bindings
		/// listen to. Every change-guarded setter raises it after DidChangeValue. The ProxyType and
		/// ServerType setters do not raise it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The ?. takes one read of the delegate, so a handler removed on another thread cannot
		/// leave a null to invoke. With no subscribers, nothing happens.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		[Export("allowCopy")]
		public bool AllowCopy
		{
			get
			{
				// With no connection the check box shows unchecked (false) instead of throwing.
				// The same ?. plus ?? fallback is used by every bool getter below.
				return _scpConnection?.AllowCopy ?? false;
			}
			set
			{
				// Guards against redundant writes. Setting true when AllowCopy is already true
				// sends no KVO or PropertyChanged notification, so a binding that pushes back the
				// value it just read does not start a notification loop.
				if (_scpConnection.AllowCopy != value)
				{
					// Must run before the assignment so KVO can capture the old value. The call
					// passes the same number (350629) as DidChangeValue below, and that matching
					// is what pairs the two. If one of them is left out, observers are left
					// waiting for a change that is never closed.
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350629));
					_scpConnection.AllowCopy = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350629));
					// Uses a different number (350648) from the KVO pair, so the name
					// PropertyChanged listeners receive is a separate value from the KVO key. It
					// is raised after the store, so handlers that read AllowCopy see the new
					// value.
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350648));
				}
			}
		}

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get
			{
				// Returns false when no connection is held, the same as a stored false. A caller
				// cannot tell the two apart from this getter.
				return _scpConnection?.AlwaysAskForPassword ?? false;
			}
			set
			{
				// The same guard and notification order as AllowCopy. Only the numbers passed to
				// the helper calls differ: 20222 for KVO and 245102 for PropertyChanged.
				if (_scpConnection.AlwaysAskForPassword != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(20222));
					_scpConnection.AlwaysAskForPassword = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(20222));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245102));
				}
			}
		}

		[Export("anonymous")]
		public bool Anonymous
		{
			get
			{
				// Anonymous is forwarded unchanged. The code does not tie it to UserName or
				// Password, so setting it leaves those values as stored.
				return _scpConnection?.Anonymous ?? false;
			}
			set
			{
				if (_scpConnection.Anonymous != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(76454));
					_scpConnection.Anonymous = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(76454));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350667));
				}
			}
		}

		[Export("certificatePath")]
		public string CertificatePath
		{
			get
			{
				// Three outcomes: with no connection the result is null; with a stored null it is
				// an empty string; otherwise it is the stored path. For example, with
				// CertificatePath null the getter returns an empty string, never null, while a
				// connection is present.
				return _scpConnection == null ? null : _scpConnection.CertificatePath ?? string.Empty;
			}
			set
			{
				// String != compares by value, so assigning an equal but separate string does
				// nothing. Assigning an empty string over a stored null still counts as a change:
				// notifications fire even though the getter returns an empty string both before
				// and after.
				if (_scpConnection.CertificatePath != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350686));
					_scpConnection.CertificatePath = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350686));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350717));
				}
			}
		}

		[Export("clearCommandChannel")]
		public bool ClearCommandChannel
		{
			get
			{
				// Like the other bool getters, it reports false when no connection is held.
				return _scpConnection?.ClearCommandChannel ?? false;
			}
			set
			{
				// Follows the AllowCopy pattern. The KVO pair uses 350748 and PropertyChanged uses
				// 350787.
				if (_scpConnection.ClearCommandChannel != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350748));
					_scpConnection.ClearCommandChannel = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350748));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350787));
				}
			}
		}

		[Export("directory")]
		public string Directory
		{
			get
			{
				// A stored null is shown as an empty string, so a text field bound here never
				// receives null while a connection is present.
				return _scpConnection == null ? null : _scpConnection.Directory ?? string.Empty;
			}
			set
			{
				// No path checks are done here. Any string, including an empty string or null, is
				// stored as given.
				if (_scpConnection.Directory != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(125028));
					_scpConnection.Directory = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(125028));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(121262));
				}
			}
		}

		[Export("homeDirectory")]
		public string HomeDirectory
		{
			get
			{
				// Kept apart from Directory. Each has its own field on the connection and its own
				// notification numbers.
				return _scpConnection == null ? null : _scpConnection.HomeDirectory ?? string.Empty;
			}
			set
			{
				if (_scpConnection.HomeDirectory != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(353027));
					_scpConnection.HomeDirectory = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(353027));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(353054));
				}
			}
		}

		[Export("host")]
		public string Host
		{
			get
			{
				// Returns an empty string for an unset host once a connection exists. Callers that
				// test for a missing host should check for an empty string rather than null.
				return _scpConnection == null ? null : _scpConnection.Host ?? string.Empty;
			}
			set
			{
				// The host text is stored as typed. The setter does not trim or validate it, so
				// trailing spaces are part of the stored value.
				if (_scpConnection.Host != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12807));
					_scpConnection.Host = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12807));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(175201));
				}
			}
		}

		[Export("localPath")]
		public string LocalPath
		{
			get
			{
				// A stored null maps to an empty string, as with the other string getters.
				return _scpConnection == null ? null : _scpConnection.LocalPath ?? string.Empty;
			}
			set
			{
				// The path is not checked to exist. The stored string is whatever the binding
				// supplies.
				if (_scpConnection.LocalPath != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115157));
					_scpConnection.LocalPath = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115157));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244543));
				}
			}
		}

		[Export("logPath")]
		public string LogPath
		{
			get
			{
				// Returns the stored log path, or an empty string when none is set. The value is
				// independent of LogToFile below.
				return _scpConnection == null ? null : _scpConnection.LogPath ?? string.Empty;
			}
			set
			{
				// The guard and notification order match AllowCopy. The KVO pair uses 351172 and
				// PropertyChanged uses 351187.
				if (_scpConnection.LogPath != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351172));
					_scpConnection.LogPath = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351172));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351187));
				}
			}
		}

		[Export("logToFile")]
		public bool LogToFile
		{
			get
			{
				// The code does not link this to LogPath. Turning it on leaves LogPath unchanged,
				// even when LogPath is empty.
				return _scpConnection?.LogToFile ?? false;
			}
			set
			{
				if (_scpConnection.LogToFile != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(145429));
					_scpConnection.LogToFile = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(145429));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351202));
				}
			}
		}

		[Export("otherParams")]
		public string OtherParams
		{
			get
			{
				// Free-form text, returned as an empty string when unset.
				return _scpConnection == null ? null : _scpConnection.OtherParams ?? string.Empty;
			}
			set
			{
				// Stored as a whole string. Nothing here splits it into separate parameters or
				// checks their syntax.
				if (_scpConnection.OtherParams != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351367));
					_scpConnection.OtherParams = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351367));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351390));
				}
			}
		}

		[Export("passiveMode")]
		public bool PassiveMode
		{
			get
			{
				// Reports false when no connection is held.
				return _scpConnection?.PassiveMode ?? false;
			}
			set
			{
				if (_scpConnection.PassiveMode != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351413));
					_scpConnection.PassiveMode = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351413));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351436));
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				// Hands the stored password back as plain text in a string. An unset password
				// comes back as an empty string.
				return _scpConnection == null ? null : _scpConnection.Password ?? string.Empty;
			}
			set
			{
				// Setting null over a stored empty string counts as a change and fires
				// notifications, although the getter returns an empty string before and after.
				if (_scpConnection.Password != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3314));
					_scpConnection.Password = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3314));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(207897));
				}
			}
		}

		[Export("port")]
		public int Port
		{
			get
			{
				// 0 is both the no-connection fallback and a possible stored value, so the two
				// cannot be told apart from this getter.
				return _scpConnection?.Port ?? 0;
			}
			set
			{
				// No range check. For example, -1 or 70000 from a bound field would be stored as
				// given, since only inequality with the current value is tested.
				if (_scpConnection.Port != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(8700));
					_scpConnection.Port = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(8700));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(206704));
				}
			}
		}

		[Export("privateKeyData")]
		public string PrivateKeyData
		{
			get
			{
				// Returns the stored key data, or an empty string when unset. The data is held as
				// a string on the connection.
				return _scpConnection == null ? null : _scpConnection.PrivateKeyData ?? string.Empty;
			}
			set
			{
				// The whole key string is compared by value. Pasting identical key text again
				// sends no notifications.
				if (_scpConnection.PrivateKeyData != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129248));
					_scpConnection.PrivateKeyData = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129248));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252225));
				}
			}
		}

		[Export("privateKeyFileName")]
		public string PrivateKeyFileName
		{
			get
			{
				// A stored null maps to an empty string.
				return _scpConnection == null ? null : _scpConnection.PrivateKeyFileName ?? string.Empty;
			}
			set
			{
				if (_scpConnection.PrivateKeyFileName != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129277));
					_scpConnection.PrivateKeyFileName = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129277));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(207968));
				}
			}
		}

		[Export("privateKeyOverridePassword")]
		public string PrivateKeyOverridePassword
		{
			get
			{
				// Returns a value separate from Password. Each property reads its own field on the
				// connection.
				return _scpConnection == null ? null : _scpConnection.PrivateKeyOverridePassword ?? string.Empty;
			}
			set
			{
				if (_scpConnection.PrivateKeyOverridePassword != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(293722));
					_scpConnection.PrivateKeyOverridePassword = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(293722));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(293775));
				}
			}
		}

		[Export("privateKeyOverrideUsername")]
		public string PrivateKeyOverrideUsername
		{
			get
			{
				// PrivateKeyOverrideUsername and PrivateKeyUsernameOverride (below) are two
				// separate properties backed by two separate connection fields. Setting one does
				// not change the other.
				return _scpConnection == null ? null : _scpConnection.PrivateKeyOverrideUsername ?? string.Empty;
			}
			set
			{
				if (_scpConnection.PrivateKeyOverrideUsername != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223308));
					_scpConnection.PrivateKeyOverrideUsername = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223308));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252254));
				}
			}
		}

		[Export("privateKeyPassPhrase")]
		public string PrivateKeyPassPhrase
		{
			get
			{
				// The pass phrase comes back as stored, or as an empty string when unset.
				return _scpConnection == null ? null : _scpConnection.PrivateKeyPassPhrase ?? string.Empty;
			}
			set
			{
				// The guard and notification order match AllowCopy. The KVO pair uses 50063 and
				// PropertyChanged uses 252307.
				if (_scpConnection.PrivateKeyPassPhrase != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(50063));
					_scpConnection.PrivateKeyPassPhrase = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(50063));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252307));
				}
			}
		}

		[Export("privateKeyPromptForPassPhrase")]
		public bool PrivateKeyPromptForPassPhrase
		{
			get
			{
				// The code does not link this flag to PrivateKeyPassPhrase. Setting it leaves any
				// stored pass phrase in place.
				return _scpConnection?.PrivateKeyPromptForPassPhrase ?? false;
			}
			set
			{
				if (_scpConnection.PrivateKeyPromptForPassPhrase != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(50104));
					_scpConnection.PrivateKeyPromptForPassPhrase = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(50104));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252348));
				}
			}
		}

		[Export("privateKeyUsernameOverride")]
		public string PrivateKeyUsernameOverride
		{
			get
			{
				// Distinct from PrivateKeyOverrideUsername above, with its own notification
				// numbers: 452237 for the KVO pair and 452290 for PropertyChanged.
				return _scpConnection == null ? null : _scpConnection.PrivateKeyUsernameOverride ?? string.Empty;
			}
			set
			{
				if (_scpConnection.PrivateKeyUsernameOverride != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452237));
					_scpConnection.PrivateKeyUsernameOverride = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452237));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452290));
				}
			}
		}

		[Export("proxyBypassOnLocal")]
		public bool ProxyBypassOnLocal
		{
			get
			{
				// Reports false when no connection is held, whatever UseProxy holds.
				return _scpConnection?.ProxyBypassOnLocal ?? false;
			}
			set
			{
				if (_scpConnection.ProxyBypassOnLocal != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351561));
					_scpConnection.ProxyBypassOnLocal = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351561));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351598));
				}
			}
		}

		[Export("proxyDomain")]
		public string ProxyDomain
		{
			get
			{
				// Returns the stored proxy domain, or an empty string when unset.
				return _scpConnection == null ? null : _scpConnection.ProxyDomain ?? string.Empty;
			}
			set
			{
				if (_scpConnection.ProxyDomain != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258540));
					_scpConnection.ProxyDomain = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258540));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258563));
				}
			}
		}

		[Export("proxyPassword")]
		public string ProxyPassword
		{
			get
			{
				// Separate from SafeProxyPassword further down. Each reads its own connection
				// field.
				return _scpConnection == null ? null : _scpConnection.ProxyPassword ?? string.Empty;
			}
			set
			{
				if (_scpConnection.ProxyPassword != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(35062));
					_scpConnection.ProxyPassword = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(35062));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258706));
				}
			}
		}

		[Export("proxyPort")]
		public int ProxyPort
		{
			get
			{
				// Falls back to 0 when no connection is held.
				return _scpConnection?.ProxyPort ?? 0;
			}
			set
			{
				// Like Port, any int is accepted. Negative or out-of-range values are not rejected
				// here.
				if (_scpConnection.ProxyPort != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115292));
					_scpConnection.ProxyPort = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115292));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258733));
				}
			}
		}

		[Export("proxyUrl")]
		public string ProxyUrl
		{
			get
			{
				// An unset proxy URL shows as an empty string.
				return _scpConnection == null ? null : _scpConnection.ProxyUrl ?? string.Empty;
			}
			set
			{
				if (_scpConnection.ProxyUrl != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258854));
					_scpConnection.ProxyUrl = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258854));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258871));
				}
			}
		}

		[Export("proxyUserName")]
		public string ProxyUserName
		{
			get
			{
				// A stored null maps to an empty string.
				return _scpConnection == null ? null : _scpConnection.ProxyUserName ?? string.Empty;
			}
			set
			{
				if (_scpConnection.ProxyUserName != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351635));
					_scpConnection.ProxyUserName = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351635));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351662));
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				// A separate field from Password. This model does not convert between the two;
				// each setter writes only its own field.
				return _scpConnection == null ? null : _scpConnection.SafePassword ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SafePassword != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115));
					_scpConnection.SafePassword = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242140));
				}
			}
		}

		[Export("safePrivateKeyData")]
		public string SafePrivateKeyData
		{
			get
			{
				// Paired by name with PrivateKeyData but stored independently. Setting one leaves
				// the other unchanged.
				return _scpConnection == null ? null : _scpConnection.SafePrivateKeyData ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SafePrivateKeyData != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(316883));
					_scpConnection.SafePrivateKeyData = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(316883));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(316920));
				}
			}
		}

		[Export("safePrivateKeyOverridePassword")]
		public string SafePrivateKeyOverridePassword
		{
			get
			{
				// Returns the stored value, or an empty string when it is null.
				return _scpConnection == null ? null : _scpConnection.SafePrivateKeyOverridePassword ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SafePrivateKeyOverridePassword != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252679));
					_scpConnection.SafePrivateKeyOverridePassword = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252679));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252740));
				}
			}
		}

		[Export("safePrivateKeyPassPhrase")]
		public string SafePrivateKeyPassPhrase
		{
			get
			{
				// Independent of PrivateKeyPassPhrase. Each has its own field and its own
				// notification numbers.
				return _scpConnection == null ? null : _scpConnection.SafePrivateKeyPassPhrase ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SafePrivateKeyPassPhrase != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(316957));
					_scpConnection.SafePrivateKeyPassPhrase = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(316957));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(317006));
				}
			}
		}

		[Export("safeProxyPassword")]
		public string SafeProxyPassword
		{
			get
			{
				// Returns the stored value, or an empty string when unset.
				return _scpConnection == null ? null : _scpConnection.SafeProxyPassword ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SafeProxyPassword != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259202));
					_scpConnection.SafeProxyPassword = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259202));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259237));
				}
			}
		}

		[Export("secureTransfers")]
		public bool SecureTransfers
		{
			get
			{
				// Reports false when no connection is held.
				return _scpConnection?.SecureTransfers ?? false;
			}
			set
			{
				if (_scpConnection.SecureTransfers != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351793));
					_scpConnection.SecureTransfers = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351793));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351824));
				}
			}
		}

		[Export("shell")]
		public string Shell
		{
			get
			{
				// The shell string is returned as stored, or as an empty string when unset.
				return _scpConnection == null ? null : _scpConnection.Shell ?? string.Empty;
			}
			set
			{
				// No validation of the shell value. Any string, including null, is stored.
				if (_scpConnection.Shell != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452343));
					_scpConnection.Shell = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452343));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452354));
				}
			}
		}

		[Export("showFilesInTreeView")]
		public bool ShowFilesInTreeView
		{
			get
			{
				// The next three flags (this one, ShowHiddenFiles and ShowLocalFiles) are
				// independent booleans. Changing one sends notifications only for its own key.
				return _scpConnection?.ShowFilesInTreeView ?? false;
			}
			set
			{
				if (_scpConnection.ShowFilesInTreeView != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244644));
					_scpConnection.ShowFilesInTreeView = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244644));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244683));
				}
			}
		}

		[Export("showHiddenFiles")]
		public bool ShowHiddenFiles
		{
			get
			{
				// Reports false when no connection is held.
				return _scpConnection?.ShowHiddenFiles ?? false;
			}
			set
			{
				if (_scpConnection.ShowHiddenFiles != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350500));
					_scpConnection.ShowHiddenFiles = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350500));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350531));
				}
			}
		}

		[Export("showLocalFiles")]
		public bool ShowLocalFiles
		{
			get
			{
				// Reports false when no connection is held.
				return _scpConnection?.ShowLocalFiles ?? false;
			}
			set
			{
				if (_scpConnection.ShowLocalFiles != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244722));
					_scpConnection.ShowLocalFiles = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244722));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244751));
				}
			}
		}

		[Export("showLogs")]
		public bool ShowLogs
		{
			get
			{
				// Independent of LogToFile and LogPath; it stores only its own flag.
				return _scpConnection?.ShowLogs ?? false;
			}
			set
			{
				if (_scpConnection.ShowLogs != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452365));
					_scpConnection.ShowLogs = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452365));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452382));
				}
			}
		}

		[Export("sshAlgorithmCipherList")]
		public string SshAlgorithmCipherList
		{
			get
			{
				// The algorithm list is kept as one string. Its format is not parsed or checked
				// here.
				return _scpConnection == null ? null : _scpConnection.SshAlgorithmCipherList ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SshAlgorithmCipherList != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351932));
					_scpConnection.SshAlgorithmCipherList = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351932));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351977));
				}
			}
		}

		[Export("sshAlgorithmHostKeyList")]
		public string SshAlgorithmHostKeyList
		{
			get
			{
				// Like the cipher list, it is returned as stored, or as an empty string when
				// unset.
				return _scpConnection == null ? null : _scpConnection.SshAlgorithmHostKeyList ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SshAlgorithmHostKeyList != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352022));
					_scpConnection.SshAlgorithmHostKeyList = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352022));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352069));
				}
			}
		}

		[Export("sshAlgorithmKexList")]
		public string SshAlgorithmKexList
		{
			get
			{
				// Returns the stored key-exchange list text, or an empty string.
				return _scpConnection == null ? null : _scpConnection.SshAlgorithmKexList ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SshAlgorithmKexList != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352116));
					_scpConnection.SshAlgorithmKexList = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352116));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352155));
				}
			}
		}

		[Export("sshAlgorithmMacList")]
		public string SshAlgorithmMacList
		{
			get
			{
				// Returns the stored MAC list text, or an empty string.
				return _scpConnection == null ? null : _scpConnection.SshAlgorithmMacList ?? string.Empty;
			}
			set
			{
				if (_scpConnection.SshAlgorithmMacList != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352194));
					_scpConnection.SshAlgorithmMacList = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352194));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352233));
				}
			}
		}

		[Export("timeout")]
		public int Timeout
		{
			get
			{
				// Returns 0 both when no connection is held and when 0 is stored.
				return _scpConnection?.Timeout ?? 0;
			}
			set
			{
				// The setter places no bounds on the timeout. For example, 0 or a negative number
				// is stored unchanged.
				if (_scpConnection.Timeout != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129710));
					_scpConnection.Timeout = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129710));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352286));
				}
			}
		}

		[Export("useProxy")]
		public bool UseProxy
		{
			get
			{
				// UseProxy and EnableProxy below both read the same connection field, so they
				// always return the same value.
				return _scpConnection?.UseProxy ?? false;
			}
			set
			{
				// If EnableProxy has already set the flag to the same value, this guard finds no
				// difference and sends nothing.
				if (_scpConnection.UseProxy != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(97561));
					_scpConnection.UseProxy = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(97561));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352404));
				}
			}
		}

		[Export("EnableProxy")]
		public bool EnableProxy
		{
			get
			{
				// An alias for UseProxy under a second exported key. Both getters read
				// _scpConnection.UseProxy.
				return _scpConnection?.UseProxy ?? false;
			}
			set
			{
				// Shares UseProxy's stored flag. For example, after UseProxy = true, setting
				// EnableProxy = true is a no-op, and setting it to false clears UseProxy too.
				if (_scpConnection.UseProxy != value)
				{
					// Announces the change under the literal key EnableProxy, not under the key
					// UseProxy's setter uses. Observers of one key get notified only by its own
					// setter.
					WillChangeValue("EnableProxy");
					_scpConnection.UseProxy = value;
					DidChangeValue("EnableProxy");
					// Raises the name of the UseProxy property (nameof gives "UseProxy"), so .NET
					// listeners see one name for a change made through either property.
					OnPropertyChanged(nameof(UseProxy));
				}
			}
		}

		[Export("userName")]
		public string UserName
		{
			get
			{
				// A stored null user name maps to an empty string.
				return _scpConnection == null ? null : _scpConnection.UserName ?? string.Empty;
			}
			set
			{
				// The guard and notification order match AllowCopy. The KVO pair uses 37674 and
				// PropertyChanged uses 81669.
				if (_scpConnection.UserName != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674));
					_scpConnection.UserName = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(81669));
				}
			}
		}

		[Export("useSshAuthenticationAgent")]
		public bool UseSshAuthenticationAgent
		{
			get
			{
				// Reports false when no connection is held.
				return _scpConnection?.UseSshAuthenticationAgent ?? false;
			}
			set
			{
				if (_scpConnection.UseSshAuthenticationAgent != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352421));
					_scpConnection.UseSshAuthenticationAgent = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352421));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352472));
				}
			}
		}

		[Export("useSSHGateway")]
		public bool UseSSHGateway
		{
			get
			{
				// Reports false when no connection is held. The flag is forwarded unchanged.
				return _scpConnection?.UseSSHGateway ?? false;
			}
			set
			{
				if (_scpConnection.UseSSHGateway != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(39665));
					_scpConnection.UseSSHGateway = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(39665));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352523));
				}
			}
		}

		[Export("verboseLevel")]
		public int VerboseLevel
		{
			get
			{
				// Returns 0 both when no connection is held and when 0 is stored.
				return _scpConnection?.VerboseLevel ?? 0;
			}
			set
			{
				// No range is enforced on the verbosity level. Any int is stored as given.
				if (_scpConnection.VerboseLevel != value)
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352550));
					_scpConnection.VerboseLevel = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352550));
					OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352575));
				}
			}
		}

		/// <summary>
		/// The Objective-C runtime calls this static method once for each observed key. Returning
		/// false turns off automatic KVO for that key, so the hand-written WillChangeValue and
		/// DidChangeValue calls are the only notifications. Without it, each guarded setter would
		/// notify observers twice.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Keys that match neither list keep automatic notification.
			var retVal = true;          // Assume we will use automatic key/value notifications
			// Contains uses the default string equality, which is ordinal and case-sensitive. For
			// example, the key AvailableServerTypes matches here and returns false without
			// building manualKeys.
			if (_autoKeys != null && _autoKeys.Contains(key))
			{
				retVal = false;         // If this is one we have defined, do the update manually.
			}
			else
			{
				// Properties that raise their own change notifications
				string[] manualKeys =
				{
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350629),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(20222),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(76454),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350686),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350748),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(125028),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(353027),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12807),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115157),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351172),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(145429),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351367),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351413),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3314),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(8700),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129248),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129277),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(293722),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223308),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(50063),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(50104),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452237),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351561),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258540),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(35062),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115292),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258854),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351635),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(316883),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(252679),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(316957),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259202),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351793),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452343),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244644),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(350500),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244722),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(452365),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(351932),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352022),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352116),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352194),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129710),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(97561),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352421),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(39665),
					A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352550)
				};
				// The list holds the same numbers as the change-guarded setters' WillChangeValue
				// calls, in property order, so each such setter's key is matched here. The
				// ProxyType and ServerType setters use numbers (97578 and 352861) that are not in
				// this list. A new property announced by hand needs its number added here too. The
				// array is rebuilt on every call.
				if (manualKeys.Contains(key))
				{
					retVal = false;
				}
			}
			// True unless one of the two lists above matched the key.
			return retVal;
		}

		[Export("availableProxyTypes")]
		public NSArray AvailableProxyTypes
		{
			get
			{
				// Built on first read, then cached. Later reads return the same NSArray instance
				// even if the enum list would be built differently.
				return _availableProxyTypes ?? (_availableProxyTypes = UIHelper.GetEnumValues<ProxyTunnelType>());
			}
		}

		[Export("availableServerTypes")]
		public NSArray AvailableServerTypes
		{
			get
			{
				// Passes a one-element ProtocolsServerType array to the helper on the first read.
				// The cached result, built with that argument, is reused from then on.
				return _availableServerTypes ?? (_availableServerTypes = UIHelper.GetEnumValues<ProtocolsServerType>(new[] { ProtocolsServerType.ProtocolServerMicrosoft}));
			}
		}

		/// <summary>
		/// Write-only: the exported proxyType key has a setter and no getter. It is set from a
		/// selection among the EnumValueModel items, such as those from AvailableProxyTypes.
		/// </summary>
		[Export("proxyType")]
		public EnumValueModel ProxyType
		{
			set
			{
				// The KVO pair wraps the whole branch, so observers see one change whichever
				// branch runs. This setter does not compare with the current value, so every
				// assignment notifies, even an unchanged one.
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(97578));
				// Enum.IsDefined checks that the int is a declared member of ProxyTunnelType. A
				// null model, or a number matching no member, falls through to the else branch.
				if (value != null && Enum.IsDefined(typeof(ProxyTunnelType), value.Value))
				{
					_scpConnection.ProxyType = (ProxyTunnelType)value.Value;
				}
				else
				{
					// The fallback for a null or unknown selection, so the connection never holds
					// an undeclared proxy type from this path.
					_scpConnection.ProxyType = ProxyTunnelType.ProxyTunnelTypeNone;
				}
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(97578));
			}
		}

		/// <summary>
		/// Matches a model against the connection's current proxy type by comparing the enum's int
		/// value. Both enumValueModel and _scpConnection must be non-null, or this throws.
		/// </summary>
		private bool IsSelectedProxyType(EnumValueModel enumValueModel)
		{
			return enumValueModel.Value == (int)_scpConnection.ProxyType;
		}

		/// <summary>
		/// Write-only, like ProxyType. It maps a chosen EnumValueModel onto
		/// _scpConnection.ServerType.
		/// </summary>
		[Export("serverType")]
		public EnumValueModel ServerTypeValue
		{
			set
			{
				// Notifies on every assignment, since there is no equality guard. The else branch
				// is covered by the same Will/Did pair.
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352861));
				// A null model, or an int that is not a declared ProtocolsServerType member, fails
				// this test and takes the else branch.
				if (value != null && Enum.IsDefined(typeof(ProtocolsServerType), value.Value))
				{
					_scpConnection.ServerType = (ProtocolsServerType)value.Value;
				}
				else
				{
					// The fixed fallback server type for a null or undefined selection.
					_scpConnection.ServerType = ProtocolsServerType.ProtocolServerWayk;
				}
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352861));
			}
		}

		/// <summary>
		/// True when the model's Value equals the int value of the connection's current server
		/// type. It needs a non-null model and connection.
		/// </summary>
		private bool IsSelectedServerType(EnumValueModel enumValueModel)
		{
			return enumValueModel.Value == (int)_scpConnection.ServerType;
		}
	}
}
