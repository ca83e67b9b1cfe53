/*
 * Lets Cocoa key-value coding and observing read and edit the settings and state of one
 * XmlConnectionDataSource held in a single field. Most getters pass straight through to that
 * store, answering null, false or 0 when it is missing, and string getters also turn a stored null
 * into an empty string. Writable keys use one of two setter shapes. Most compare against the
 * stored value, bracket the assignment with WillChangeValue and DidChangeValue, then raise
 * PropertyChanged. Two write unconditionally and raise only the KVO pair. The static key list and
 * AutomaticallyNotifiesObserversForKey work together to switch off Cocoa's automatic notification
 * for every key whose setter announces its own changes.
 */
namespace Client.Scaffolds
{
	using System;

	using Client;
	using Foundation;
	using Daldevel.RemoteDesktopManager.DotNet;
	using Daldevel.RemoteDesktopManager.Business.DataSources;
	using System.Linq;
	using Daldevel.RemoteDesktopManager.AddOn;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.DotNet.Mac;
	using Daldevel.RemoteDesktopManager.Business.Effects;
	using Daldevel.RemoteDesktopManager.Business.Web;
	using System.ComponentModel;

	/// <summary>
	/// Key-value-coding wrapper around one XmlConnectionDataSource, so Cocoa bindings can read and
	/// edit its settings. Each Export name is the KVC key a binding uses. Renaming an Export breaks
	/// every binding that refers to it; renaming the C# property does not. Two notification
	/// channels run side by side: KVO through WillChangeValue/DidChangeValue, and the .NET
	/// PropertyChanged event.
	/// </summary>
	public class XmlConnectionDataSourceModel : Foundation.NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// The one store that every property reads and writes. Only the constructors assign it, so
		/// after construction it stays the same instance for the life of the model.
		/// </summary>
		private XmlConnectionDataSource dataSource;
        /// <summary>
        /// Hands out the same instance the model edits, typed as the base class. Changes made
        /// through this reference bypass both notification channels, so bound views are not told
        /// about them.
        /// </summary>
        public BaseConnectionDataSource DataSource => dataSource;

        /// <summary>
        /// Used when the Objective-C side creates or resurfaces the managed object from a native
        /// handle. It builds a fresh data source, so the field is never null on this path.
        /// </summary>
        public XmlConnectionDataSourceModel(IntPtr handle) : base(handle)
        {
			// The new store starts with whatever defaults the parameterless
			// XmlConnectionDataSource constructor gives it. Nothing else holds a reference at this
			// point, so edits made through bindings reach the rest of the program only through the
			// DataSource property.
			dataSource = new XmlConnectionDataSource();
        }

		/// <summary>
		/// Wraps an existing store, and the model then edits that same object rather than a copy.
		/// The getters tolerate a null argument and answer false, 0 or null. Every setter reads
		/// dataSource without a null check, though, so a non-null store is required before any
		/// value is set.
		/// </summary>
		public XmlConnectionDataSourceModel(XmlConnectionDataSource xmlConnectionDataSource)
		{
			// The argument is stored as given, with no copy and no null check. A caller that keeps
			// its own reference shares the same settings object. Changes it makes directly reach
			// neither KVO observers nor PropertyChanged handlers, because only the setters in this
			// class send notices.
			dataSource = xmlConnectionDataSource;
		}

		#region INotifyPropertyChanger Implementation
		/// <summary>
		/// Separate from KVO. Only the equality-guarded setters raise it, each time after
		/// DidChangeValue, so .NET listeners hear of a change once the new value is stored and KVO
		/// observers have already run.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing when there are no subscribers. The name comes from the caller. The guarded
		/// setters pass a different string here than the one they use as the KVO key, so listeners
		/// must match on the name passed to this method.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// With no handler attached, the method returns before it builds any
			// PropertyChangedEventArgs, so a guarded setter then does only the store write and the
			// KVO pair.
			if (PropertyChanged != null)
			{
				// The sender is this model, not the wrapped data source, so a handler that casts
				// sender must expect XmlConnectionDataSourceModel. Handlers run synchronously on
				// the thread that called the setter, and by then the store already holds the new
				// value.
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion
		
		/// <summary>
		/// Private, yet bindings can reach it because Export registers it with the Objective-C
		/// runtime. It is exposed as int because the enum has no Objective-C counterpart, so
		/// bindings see and store the raw number.
		/// </summary>
		[Export ("backupConnectionType")]
		private int BackupConnectionTypeValue
		{
			// Unlike most getters in this class, this one has no null fallback: it reads
			// dataSource directly, so it needs the store to be present whenever a binding asks for
			// the key.
			get
			{
				// The enum's underlying number is returned. For example, a member defined as 2
				// reads as 2, so a binding stores and compares raw numbers rather than member
				// names.
				return (int)dataSource.BackupConnectionType;
			}
			// This setter has no equality check and raises no PropertyChanged. Every write, even
			// of the same value, produces a KVO change, and .NET listeners hear nothing.
			set
			{
				// The key passed here must be the same string passed to DidChangeValue below. KVO
				// records the old value at this call and the new value at the matching one.
				this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17884));
				
				// A C# enum cast accepts any int, so a number with no named member reaches the
				// data source unchecked.
				dataSource.BackupConnectionType = (BackupConnectionType)value;
				
				// Observers notified here read the key back through the getter above, so they see
				// the int form of the value just stored, not the enum.
				this.DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17884));
			}
		}
		/// <summary>
		/// Like the other getters, it answers null for a missing store. ToUpper uses the
		/// current culture. The result is upper case whatever form ID.ToString() produces.
		/// </summary>
		[Export("id")]
		public string ID { get { return dataSource == null ? null : dataSource.ID.ToString().ToUpper(); } }
		

		/// <summary>
		/// Read-only properties like this one have no setter here. KVO observers learn of changes
		/// in the underlying value only if something else announces them. Until then a bound
		/// control keeps showing the value it read when the binding was made.
		/// </summary>
		[Export ("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue { get { return dataSource?.AllowCustomImageDefaultValue ?? false; } }

		/// <summary>
		/// Maps a tri-state value onto a checkbox. When reading, only True gives true; False and
		/// Default both give false. When writing, true stores True and false stores Default. A
		/// stored False therefore becomes Default the first time the box is cleared.
		/// </summary>
		[Export ("allowCustomImages")]
		public bool AllowCustomImages {
			// dataSource?.AllowCustomImage yields a nullable value, so a missing store gives null,
			// and null == DefaultBoolean.True is false. Traced: store holds True gives true; False
			// gives false; Default gives false; no store gives false.
			get { return dataSource?.AllowCustomImage == DefaultBoolean.True; }
			// No equality check and no PropertyChanged here. Every write notifies KVO observers,
			// even when the checkbox value has not changed.
			set {
				// The argument used here is one of the two entries at the end of
				// manuallyNotifiedKeys, so Cocoa adds no automatic notification around this setter
				// even though it has no guard.
				this.WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348805));
				dataSource.AllowCustomImage = value ? DefaultBoolean.True : DefaultBoolean.Default;
				// An observer that reads the key back at this point gets true only when the store
				// now holds True, which happens exactly when value was true. Clearing the box
				// therefore always reads back as false.
				this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348805));
				}
		}

		/// <summary>
		/// With no store the null-conditional read gives null and ?? turns it into false. Otherwise
		/// the key mirrors the store each time KVC asks. No setter is exported, so a bound control
		/// can display this value but has no property here to write into.
		/// </summary>
		[Export ("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory { get { return dataSource?.AllowDataSourceSettingsHistory ?? false; } }

		/// <summary>
		/// All guarded setters below follow this pattern. Returning early on an unchanged value
		/// means a binding that writes back the value it just read produces no notification.
		/// WillChangeValue must come before the assignment and DidChangeValue after it, with the
		/// same key. An unbalanced pair leaves KVO observers in an inconsistent state. The key must
		/// also be listed in manuallyNotifiedKeys, or Cocoa's automatic notification can report the
		/// same change a second time.
		/// </summary>
		[Export ("allowOfflineCaching")]
		public bool AllowOfflineCaching {
			// Bool getters answer false when there is no data source, so a missing store reads as
			// every option switched off. Through this key alone, false cannot be told apart from
			// "no store".
			get { return dataSource?.AllowOfflineCaching ?? false; }
			// A C# caller that assigns this property runs the same code as a binding, so code-side
			// writes also notify KVO observers and raise PropertyChanged. This setter is not
			// limited to writes that come from the user interface.
			set {
				// The test reads the store directly rather than going through the getter. For
				// bools the two agree whenever a store exists, so only a real flip from false to
				// true, or back, gets past this line.
				if(dataSource.AllowOfflineCaching != value)
				{
					// This argument is the first entry in manuallyNotifiedKeys. That entry is what
					// keeps Cocoa from wrapping this setter with a second, automatic notification.
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244892));
					dataSource.AllowOfflineCaching = value;
					// Observers registered for old and new values get both here. For example,
					// after a flip from false to true they receive false as the old value and true
					// as the new one, read through the getter.
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244892));
					// Reached only when the value really changed, and always after the KVO pair
					// has completed.
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244931));
				}
			}
		}

		/// <summary>
		/// Same guarded shape as AllowOfflineCaching. Traced: the store holds false and a binding
		/// writes true, so the test passes, observers get false then true, and PropertyChanged
		/// fires. An immediate second write of true stops at the test and notifies nobody.
		/// </summary>
		[Export ("allowOfflineEdit")]
		public bool AllowOfflineEdit {
			get { return dataSource?.AllowOfflineEdit ?? false; }
			set {
				if(dataSource.AllowOfflineEdit != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244970));
					dataSource.AllowOfflineEdit = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244970));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245003));
				}
			}
		}

		/// <summary>
		/// This setter assigns only AllowOfflineMode on the store. If the store's own setter
		/// changes other values as a result, those keys are not announced here, and views bound to
		/// them keep their old display until something else notifies them.
		/// </summary>
		[Export ("allowOfflineMode")]
		public bool AllowOfflineMode {
			get { return dataSource?.AllowOfflineMode ?? false; }
			set {
				if(dataSource.AllowOfflineMode != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245036));
					dataSource.AllowOfflineMode = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245036));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245069));
				}
			}
		}

		/// <summary>
		/// KVO observers are called synchronously inside DidChangeValue, on the calling thread. Any
		/// work an observer does there, including reading other keys, runs before OnPropertyChanged
		/// is reached.
		/// </summary>
		[Export ("alwaysAskForPassword")]
		public bool AlwaysAskForPassword {
			get { return dataSource?.AlwaysAskForPassword ?? false; }
			set {
				if(dataSource.AlwaysAskForPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(20222));
					dataSource.AlwaysAskForPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(20222));
					// Suppose a KVO observer writes a different value back into this key during
					// DidChangeValue. That nested write runs its own full pair and raises its own
					// PropertyChanged first, and this outer PropertyChanged is raised afterwards,
					// so .NET listeners see the events in reverse order of the writes.
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245102));
				}
			}
		}

		/// <summary>
		/// dataSource?.AttachmentHistorySupported is a bool? that is null without a store, and ??
		/// false turns that into false. A bool key therefore never hands nil to Objective-C, only
		/// NO or YES.
		/// </summary>
		[Export ("attachmentHistorySupported")]
		public bool AttachmentHistorySupported { get { return dataSource?.AttachmentHistorySupported ?? false; } }

		[Export ("authAnvilHost")]
		public string AuthAnvilHost {
			// String getters have three outcomes. They return null when there is no data source,
			// "" when the store holds null, and the stored text otherwise. A binding therefore
			// sees "" for an unset host, and null only when the model has no store at all.
			get { return dataSource == null ? null : dataSource.AuthAnvilHost ?? string.Empty; }
			set {
				// String != compares contents ordinally. The getter turns a stored null into "",
				// so writing "" over a stored null still counts as a change. The store goes from
				// null to "" and observers are notified, although the displayed value stays "".
				// Writing null over "" behaves the same way in reverse.
				if(dataSource.AuthAnvilHost != value)
				{
					// Observers that ask for the new value get it through the getter. After null
					// is stored they receive an empty string, never nil, even though the store
					// itself now holds null.
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245143));
					// The store receives value unchanged, null included. The empty-string
					// substitution happens only on the way out, in the getter.
					dataSource.AuthAnvilHost = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245143));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245170));
				}
			}
		}

		/// <summary>
		/// Traced: the store holds null and a binding writes "42", so null != "42" holds, the store
		/// takes "42", and both channels fire. Reading back gives "42". Writing "42" again compares
		/// equal and stops at the test.
		/// </summary>
		[Export ("authAnvilSiteId")]
		public string AuthAnvilSiteId {
			get { return dataSource == null ? null : dataSource.AuthAnvilSiteId ?? string.Empty; }
			set {
				if(dataSource.AuthAnvilSiteId != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245197));
					dataSource.AuthAnvilSiteId = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245197));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245228));
				}
			}
		}

		/// <summary>
		/// Like the other read-only bools here, this key reads the store on every KVC get. A
		/// control that re-reads it after the store changes shows the current value, even though no
		/// notification was sent.
		/// </summary>
		[Export ("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory { get { return dataSource?.AuthenticationWithActiveDirectory ?? false; } }

		[Export ("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD { get { return dataSource?.AuthenticationWithAzureAD ?? false; } }

		/// <summary>
		/// The test compares against the stored value, not the value a view last showed. Traced:
		/// code sets the store to true through DataSource, and the bound view still shows false.
		/// Code then assigns true here, the test sees no change, nothing is sent, and the view
		/// keeps showing false.
		/// </summary>
		[Export ("autoDetectServerReachability")]
		public bool AutoDetectServerReachability {
			get { return dataSource?.AutoDetectServerReachability ?? false; }
			set {
				if(dataSource.AutoDetectServerReachability != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245259));
					dataSource.AutoDetectServerReachability = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245259));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245316));
				}
			}
		}

		[Export ("autoGoOffline")]
		public bool AutoGoOffline {
			get { return dataSource?.AutoGoOffline ?? false; }
			set {
				if(dataSource.AutoGoOffline != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245373));
					dataSource.AutoGoOffline = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245373));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245400));
				}
			}
		}

		/// <summary>
		/// AutoRefresh and AutoRefreshInterval are independent keys here. Setting one does not
		/// read, check or announce the other, so a view may show an interval while the flag is off.
		/// </summary>
		[Export ("autoRefresh")]
		public bool AutoRefresh {
			get { return dataSource?.AutoRefresh ?? false; }
			set {
				if(dataSource.AutoRefresh != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12765));
					dataSource.AutoRefresh = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12765));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(486337));
				}
			}
		}

		/// <summary>
		/// Int getters fall back to 0 when there is no data source. The setter has no range check,
		/// so any int, including zero or a negative number, is forwarded as given.
		/// </summary>
		[Export ("autoRefreshInterval")]
		public int AutoRefreshInterval {
			// Traced: no store reads 0, and a store holding 300 reads 300.
			get { return dataSource?.AutoRefreshInterval ?? 0; }
			set {
				// Ints compare by value. Traced: with 300 stored, writing 300 stops here; writing
				// 60 stores 60 and notifies both channels once.
				if(dataSource.AutoRefreshInterval != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245427));
					dataSource.AutoRefreshInterval = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245427));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245466));
				}
			}
		}

		/// <summary>
		/// Each guarded setter raises exactly one PropertyChanged per real change, so a .NET
		/// listener that counts events counts changes, not writes.
		/// </summary>
		[Export ("backupConfirmed")]
		public bool BackupConfirmed {
			get { return dataSource?.BackupConfirmed ?? false; }
			set {
				if(dataSource.BackupConfirmed != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17925));
					dataSource.BackupConfirmed = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17925));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245505));
				}
			}
		}

		/// <summary>
		/// The path text is stored exactly as given, with no trimming or normalisation. "a/b" and
		/// "a/b/" therefore count as different values, and switching between them notifies.
		/// </summary>
		[Export ("backupDirectory")]
		public string BackupDirectory {
			get { return dataSource == null ? null : dataSource.BackupDirectory ?? string.Empty; }
			set {
				if(dataSource.BackupDirectory != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17956));
					dataSource.BackupDirectory = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17956));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245536));
				}
			}
		}

		/// <summary>
		/// No setter exists, so bound controls should only display this key. A two-way binding has
		/// no exported setter here to write through.
		/// </summary>
		[Export ("backupEnabled")]
		public bool BackupEnabled { get { return dataSource?.BackupEnabled ?? false; } }

		/// <summary>
		/// Stored as plain text. The setter does not check that the name is well formed or that it
		/// agrees with BackupDirectory, since it touches only this one store property.
		/// </summary>
		[Export ("backupFileName")]
		public string BackupFileName {
			get { return dataSource == null ? null : dataSource.BackupFileName ?? string.Empty; }
			set {
				if(dataSource.BackupFileName != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17987));
					dataSource.BackupFileName = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17987));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245567));
				}
			}
		}

		/// <summary>
		/// The KVC key has a lower-case k in Masterkey, while masterKeyPassword further down has a
		/// capital K. Bindings must copy each spelling exactly.
		/// </summary>
		[Export ("backupMasterkey")]
		public string BackupMasterkey {
			// The text is handed back as stored. Apart from the null-to-empty substitution,
			// nothing in this class transforms it on the way out.
			get { return dataSource == null ? null : dataSource.BackupMasterkey ?? string.Empty; }
			set {
				if(dataSource.BackupMasterkey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18016));
					dataSource.BackupMasterkey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18016));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245596));
				}
			}
		}

		/// <summary>
		/// This key and the domain, file name, username, password and override-credentials keys
		/// that follow each wrap one store property. Nothing here keeps them consistent with one
		/// another, so a view can show a domain while the override flag is off.
		/// </summary>
		[Export ("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain {
			get { return dataSource == null ? null : dataSource.BeforeConnectVPNDomain ?? string.Empty; }
			set {
				if(dataSource.BeforeConnectVPNDomain != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245627));
					dataSource.BeforeConnectVPNDomain = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245627));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245672));
				}
			}
		}

		[Export ("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName {
			get { return dataSource == null ? null : dataSource.BeforeConnectVPNFileName ?? string.Empty; }
			set {
				if(dataSource.BeforeConnectVPNFileName != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(31746));
					dataSource.BeforeConnectVPNFileName = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(31746));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245717));
				}
			}
		}

		/// <summary>
		/// Traced: the store holds false and the box is ticked, so true is stored and announced for
		/// this key only. The username, domain and password keys are not re-announced, and views
		/// bound to them keep their current text.
		/// </summary>
		[Export ("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials {
			get { return dataSource?.BeforeConnectVPNOverrideCredentials ?? false; }
			set {
				if(dataSource.BeforeConnectVPNOverrideCredentials != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245766));
					dataSource.BeforeConnectVPNOverrideCredentials = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245766));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245837));
				}
			}
		}

		/// <summary>
		/// A binding that updates on every keystroke calls this setter once per edit. Each edit
		/// that differs from the stored text produces one KVO pair and one PropertyChanged.
		/// </summary>
		[Export ("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword {
			get { return dataSource == null ? null : dataSource.BeforeConnectVPNPassword ?? string.Empty; }
			set {
				if(dataSource.BeforeConnectVPNPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245908));
					dataSource.BeforeConnectVPNPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245908));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245957));
				}
			}
		}

		[Export ("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername {
			get { return dataSource == null ? null : dataSource.BeforeConnectVPNUsername ?? string.Empty; }
			set {
				if(dataSource.BeforeConnectVPNUsername != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246006));
					dataSource.BeforeConnectVPNUsername = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246006));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246055));
				}
			}
		}

		/// <summary>
		/// Read-only. Nothing in this class relates its value to the writable allowOfflineCaching
		/// key, so setting that key sends no notice for this one.
		/// </summary>
		[Export ("cachingEnabled")]
		public bool CachingEnabled { get { return dataSource?.CachingEnabled ?? false; } }

		[Export ("compressContent")]
		public bool CompressContent {
			get { return dataSource?.CompressContent ?? false; }
			set {
				if(dataSource.CompressContent != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348220));
					dataSource.CompressContent = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348220));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348251));
				}
			}
		}

		/// <summary>
		/// Any string is accepted. Because the comparison is ordinal and case-sensitive, writing
		/// "ab" over a stored "AB" counts as a change, and the store takes "ab" with both channels
		/// notified.
		/// </summary>
		[Export ("connectionCacheID")]
		public string ConnectionCacheID {
			get { return dataSource == null ? null : dataSource.ConnectionCacheID ?? string.Empty; }
			set {
				if(dataSource.ConnectionCacheID != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246104));
					dataSource.ConnectionCacheID = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246104));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246139));
				}
			}
		}

		/// <summary>
		/// A 0 from this key can mean either no data source or a stored 0. The two cannot be
		/// distinguished here.
		/// </summary>
		[Export ("databaseVersion")]
		public int DatabaseVersion { get { return dataSource?.DatabaseVersion ?? 0; } }

		/// <summary>
		/// The KVC key is "dBID", not "DBID". KVC keys are case-sensitive, so bindings must use
		/// exactly this spelling.
		/// </summary>
		[Export ("dBID")]
		public string DBID {
			get { return dataSource == null ? null : dataSource.DBID ?? string.Empty; }
			set {
				if(dataSource.DBID != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246174));
					dataSource.DBID = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246174));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246183));
				}
			}
		}

		/// <summary>
		/// A getter-only string key. When a store is present it never yields nil, so a bound text
		/// field shows an empty string rather than whatever the binding displays for nil.
		/// </summary>
		[Export ("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider { get { return dataSource == null ? null : dataSource.DefaultPrivateVaultSecurityProvider ?? string.Empty; } }

		[Export ("defaultSettingsRequired")]
		public bool DefaultSettingsRequired { get { return dataSource?.DefaultSettingsRequired ?? false; } }

		/// <summary>
		/// Exporting "description" overrides NSObject's description selector, so Objective-C
		/// logging and debugging print the data source's description for this object. The C#
		/// property has a different name, so NSObject.Description stays visible on the managed
		/// side. With no data source this answers null.
		/// </summary>
		[Export ("description")]
		public string XmlConnectionDataSourceDescription { get { return dataSource == null ? null : dataSource.Description ?? string.Empty; } }

		[Export ("disableLock")]
		public bool DisableLock {
			get { return dataSource?.DisableLock ?? false; }
			set {
				if(dataSource.DisableLock != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246192));
					dataSource.DisableLock = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246192));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246215));
				}
			}
		}

		/// <summary>
		/// The setter only stores and announces the flag. The getters of the password keys in this
		/// class keep returning the stored text whatever this flag holds, because none of them
		/// reads it.
		/// </summary>
		[Export ("disableRevealPassword")]
		public bool DisableRevealPassword {
			get { return dataSource?.DisableRevealPassword ?? false; }
			set {
				if(dataSource.DisableRevealPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246238));
					dataSource.DisableRevealPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246238));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246281));
				}
			}
		}

		/// <summary>
		/// Nothing in this class links this key to Name or any other writable key. Setting those
		/// keys therefore sends no change notice for this one, and its observers are told nothing
		/// by this class.
		/// </summary>
		[Export ("displayName")]
		public string DisplayName { get { return dataSource == null ? null : dataSource.DisplayName ?? string.Empty; } }

		[Export ("displayText")]
		public string DisplayText { get { return dataSource == null ? null : dataSource.DisplayText ?? string.Empty; } }

		/// <summary>
		/// A free-text key. The setter accepts any string, the empty string included, without
		/// checking its format, and stores it in the single store property it wraps.
		/// </summary>
		[Export ("duo")]
		public string Duo {
			get { return dataSource == null ? null : dataSource.Duo ?? string.Empty; }
			set {
				if(dataSource.Duo != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246324));
					dataSource.Duo = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246324));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246331));
				}
			}
		}

		[Export ("duoApiHostname")]
		public string DuoApiHostname {
			get { return dataSource == null ? null : dataSource.DuoApiHostname ?? string.Empty; }
			set {
				if(dataSource.DuoApiHostname != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246338));
					dataSource.DuoApiHostname = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246338));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246367));
				}
			}
		}

		[Export ("duoIntegrationKey")]
		public string DuoIntegrationKey {
			get { return dataSource == null ? null : dataSource.DuoIntegrationKey ?? string.Empty; }
			set {
				if(dataSource.DuoIntegrationKey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246396));
					dataSource.DuoIntegrationKey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246396));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246431));
				}
			}
		}

		[Export ("duoSecretKey")]
		public string DuoSecretKey {
			get { return dataSource == null ? null : dataSource.DuoSecretKey ?? string.Empty; }
			set {
				if(dataSource.DuoSecretKey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246466));
					dataSource.DuoSecretKey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246466));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246491));
				}
			}
		}

		[Export ("duoUsername")]
		public string DuoUsername {
			get { return dataSource == null ? null : dataSource.DuoUsername ?? string.Empty; }
			set {
				if(dataSource.DuoUsername != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(27806));
					dataSource.DuoUsername = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(27806));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246516));
				}
			}
		}

		/// <summary>
		/// FileName is writable while fullFileName below is read-only. Setting FileName announces
		/// only this key, so observers of fullFileName hear nothing from this setter even if the
		/// store derives one from the other.
		/// </summary>
		[Export ("fileName")]
		public string FileName {
			get { return dataSource == null ? null : dataSource.FileName ?? string.Empty; }
			set {
				if(dataSource.FileName != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18724));
					dataSource.FileName = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18724));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(263151));
				}
			}
		}

		[Export ("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable { get { return dataSource?.ForceSecureFieldsWhenAvailable ?? false; } }

		[Export ("fullFileName")]
		public string FullFileName { get { return dataSource == null ? null : dataSource.FullFileName ?? string.Empty; } }

		[Export ("googleAuthenticator")]
		public string GoogleAuthenticator {
			get { return dataSource == null ? null : dataSource.GoogleAuthenticator ?? string.Empty; }
			set {
				if(dataSource.GoogleAuthenticator != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246539));
					dataSource.GoogleAuthenticator = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246539));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246578));
				}
			}
		}

		/// <summary>
		/// Guarded bool. A flag that code sets to true once and then only reads notifies only on
		/// that first set; later writes of true are filtered out by the test.
		/// </summary>
		[Export ("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey {
			get { return dataSource?.HasPromptedForMasterKey ?? false; }
			set {
				if(dataSource.HasPromptedForMasterKey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246617));
					dataSource.HasPromptedForMasterKey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246617));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246664));
				}
			}
		}

		[Export ("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured { get { return dataSource?.HasTwoFactorConfigured ?? false; } }

		[Export ("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode {
			get { return dataSource?.HasVerifiedPromptForOfflineMode ?? false; }
			set {
				if(dataSource.HasVerifiedPromptForOfflineMode != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246711));
					dataSource.HasVerifiedPromptForOfflineMode = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246711));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246774));
				}
			}
		}

		/// <summary>
		/// This run of read-only Is keys reports states and capabilities straight from the store.
		/// Each read is a live call, so two reads can differ if the store changes in between, with
		/// no notice sent by this class.
		/// </summary>
		[Export ("isAccessRequestReady")]
		public bool IsAccessRequestReady { get { return dataSource?.IsAccessRequestReady ?? false; } }

		[Export ("isAccessRequestSupported")]
		public bool IsAccessRequestSupported { get { return dataSource?.IsAccessRequestSupported ?? false; } }

		[Export ("isAdvancedDataSource")]
		public bool IsAdvancedDataSource { get { return dataSource?.IsAdvancedDataSource ?? false; } }

		[Export ("isAuthenticated")]
		public bool IsAuthenticated { get { return dataSource?.IsAuthenticated ?? false; } }

		[Export ("isAuthenticateSupported")]
		public bool IsAuthenticateSupported { get { return dataSource?.IsAuthenticateSupported ?? false; } }

		[Export ("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported { get { return dataSource?.IsAutoRefreshSupported ?? false; } }

		[Export ("isConnectionDataSource")]
		public bool IsConnectionDataSource { get { return dataSource?.IsConnectionDataSource ?? false; } }

		[Export ("isCustomOffline")]
		public bool IsCustomOffline { get { return dataSource?.IsCustomOffline ?? false; } }

		[Export ("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable { get { return dataSource?.IsCustomOfflineModeAvailable ?? false; } }

		[Export ("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported { get { return dataSource?.IsDataSourceSettingsSupported ?? false; } }

		[Export ("isDefault")]
		public bool IsDefault {
			get { return dataSource?.IsDefault ?? false; }
			set {
				if(dataSource.IsDefault != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(117703));
					// This setter changes the flag only on the store this model wraps. It does not
					// clear IsDefault on any other data source or model, so more than one being
					// marked default is not prevented here.
					dataSource.IsDefault = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(117703));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246837));
				}
			}
		}

		[Export ("isDeprecated")]
		public bool IsDeprecated { get { return dataSource?.IsDeprecated ?? false; } }

		[Export ("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported { get { return dataSource?.IsDisableSqlUserManagementSupported ?? false; } }

		/// <summary>
		/// Read like any other flag. The model keeps serving every key from the same store object
		/// whatever this returns, and no setter checks it before writing.
		/// </summary>
		[Export ("isDisposed")]
		public bool IsDisposed { get { return dataSource?.IsDisposed ?? false; } }

		[Export ("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported { get { return dataSource?.IsDuplicateFolderRemovalSupported ?? false; } }

		[Export ("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource { get { return dataSource?.IsEnterpriseDataSource ?? false; } }

		[Export ("isExpired")]
		public bool IsExpired { get { return dataSource?.IsExpired ?? false; } }

		/// <summary>
		/// IsGoingOnline and IsOffline are separate keys. This setter leaves IsOffline untouched,
		/// and observers of that key are not notified by this write.
		/// </summary>
		[Export ("isGoingOnline")]
		public bool IsGoingOnline {
			get { return dataSource?.IsGoingOnline ?? false; }
			set {
				if(dataSource.IsGoingOnline != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246856));
					dataSource.IsGoingOnline = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246856));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246883));
				}
			}
		}

		[Export ("isInBatch")]
		public bool IsInBatch { get { return dataSource?.IsInBatch ?? false; } }

		[Export ("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported { get { return dataSource?.IsIndexRebuildSupported ?? false; } }

		[Export ("isInternal")]
		public bool IsInternal { get { return dataSource?.IsInternal ?? false; } }

		[Export ("isLimitedMode")]
		public bool IsLimitedMode { get { return dataSource?.IsLimitedMode ?? false; } }

		[Export ("isLive")]
		public bool IsLive { get { return dataSource?.IsLive ?? false; } }

		[Export ("isLogged")]
		public bool IsLogged {
			get { return dataSource?.IsLogged ?? false; }
			set {
				if(dataSource.IsLogged != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(81532));
					dataSource.IsLogged = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(81532));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246910));
				}
			}
		}

		/// <summary>
		/// Setting the flag here only stores it and notifies. The model starts no mode change of
		/// its own, so any follow-up work depends on the store or on listeners reacting to the
		/// notices.
		/// </summary>
		[Export ("isOffline")]
		public bool IsOffline {
			get { return dataSource?.IsOffline ?? false; }
			set {
				if(dataSource.IsOffline != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246927));
					dataSource.IsOffline = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246927));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246946));
				}
			}
		}

		[Export ("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty {
			get { return dataSource?.IsOfflineCacheDirty ?? false; }
			set {
				if(dataSource.IsOfflineCacheDirty != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246965));
					dataSource.IsOfflineCacheDirty = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246965));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247004));
				}
			}
		}

		[Export ("isOfflineInitialized")]
		public bool IsOfflineInitialized {
			get { return dataSource?.IsOfflineInitialized ?? false; }
			set {
				if(dataSource.IsOfflineInitialized != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247043));
					dataSource.IsOfflineInitialized = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247043));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247084));
				}
			}
		}

		[Export ("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported { get { return dataSource?.IsPrivateVaultFavoritesSupported ?? false; } }

		[Export ("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported { get { return dataSource?.IsPrivateVaultMigrationSupported ?? false; } }

		/// <summary>
		/// An ordinary guarded flag here. No other setter in this class consults it, so writes to
		/// the other keys still reach the store while it is true.
		/// </summary>
		[Export ("isReadOnly")]
		public bool IsReadOnly {
			get { return dataSource?.IsReadOnly ?? false; }
			set {
				if(dataSource.IsReadOnly != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(84727));
					dataSource.IsReadOnly = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(84727));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247125));
				}
			}
		}

		[Export ("isReady")]
		public bool IsReady {
			get { return dataSource?.IsReady ?? false; }
			set {
				if(dataSource.IsReady != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247146));
					dataSource.IsReady = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247146));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247161));
				}
			}
		}

		[Export ("isSecuritySupported")]
		public bool IsSecuritySupported { get { return dataSource?.IsSecuritySupported ?? false; } }

		[Export ("isServerBackupSupported")]
		public bool IsServerBackupSupported { get { return dataSource?.IsServerBackupSupported ?? false; } }

		[Export ("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable { get { return dataSource?.IsTwoFactorAvailable ?? false; } }

		[Export ("isTwoFactorLocked")]
		public bool IsTwoFactorLocked { get { return dataSource?.IsTwoFactorLocked ?? false; } }

		/// <summary>
		/// Traced: when the same message text is written twice in a row, the second write is
		/// silent. A listener that waits for each message therefore sees only the first of two
		/// identical ones.
		/// </summary>
		[Export ("lastSystemMessage")]
		public string LastSystemMessage {
			get { return dataSource == null ? null : dataSource.LastSystemMessage ?? string.Empty; }
			set {
				if(dataSource.LastSystemMessage != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247176));
					dataSource.LastSystemMessage = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247176));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247211));
				}
			}
		}

		[Export ("lockUICode")]
		public string LockUICode {
			get { return dataSource == null ? null : dataSource.LockUICode ?? string.Empty; }
			set {
				if(dataSource.LockUICode != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247246));
					dataSource.LockUICode = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247246));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247267));
				}
			}
		}

		[Export ("masterKeyPassword")]
		public string MasterKeyPassword {
			get { return dataSource == null ? null : dataSource.MasterKeyPassword ?? string.Empty; }
			set {
				if(dataSource.MasterKeyPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348282));
					dataSource.MasterKeyPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348282));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348317));
				}
			}
		}

		[Export ("masterPasswordEnabled")]
		public bool MasterPasswordEnabled { get { return dataSource?.MasterPasswordEnabled ?? false; } }

		[Export ("mustFetchBadges")]
		public bool MustFetchBadges { get { return dataSource?.MustFetchBadges ?? false; } }

		[Export ("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties { get { return dataSource?.MustResolveSensitiveProperties ?? false; } }

		/// <summary>
		/// Traced: the store holds "A" and the user types "AB", so the test passes, observers get
		/// "A" then "AB", and PropertyChanged follows. Going back to "A" is another real change and
		/// notifies again.
		/// </summary>
		[Export ("name")]
		public string Name {
			get { return dataSource == null ? null : dataSource.Name ?? string.Empty; }
			set {
				if(dataSource.Name != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(7563));
					dataSource.Name = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(7563));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(2347));
				}
			}
		}

		[Export ("nameID")]
		public string NameID { get { return dataSource == null ? null : dataSource.NameID ?? string.Empty; } }

		/// <summary>
		/// Any int is accepted. A value lower than the stored one is stored and announced just like
		/// a higher one, since the setter only tests for equality.
		/// </summary>
		[Export ("offlineVersion")]
		public int OfflineVersion {
			get { return dataSource?.OfflineVersion ?? 0; }
			set {
				if(dataSource.OfflineVersion != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247288));
					dataSource.OfflineVersion = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247288));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247317));
				}
			}
		}

		[Export ("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName {
			get { return dataSource == null ? null : dataSource.OnlineBackupDataSourceName ?? string.Empty; }
			set {
				if(dataSource.OnlineBackupDataSourceName != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18047));
					dataSource.OnlineBackupDataSourceName = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18047));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247346));
				}
			}
		}

		[Export ("privateVaultFileName")]
		public string PrivateVaultFileName {
			get { return dataSource == null ? null : dataSource.PrivateVaultFileName ?? string.Empty; }
			set {
				if(dataSource.PrivateVaultFileName != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247399));
					dataSource.PrivateVaultFileName = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247399));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247440));
				}
			}
		}

		[Export ("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword {
			get { return dataSource == null ? null : dataSource.PrivateVaultMasterKeyPassword ?? string.Empty; }
			set {
				if(dataSource.PrivateVaultMasterKeyPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247481));
					dataSource.PrivateVaultMasterKeyPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247481));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247540));
				}
			}
		}

		/// <summary>
		/// PrivateVaultMode is read-only, while the private vault file name and password keys
		/// around it are writable. This class does not tie their values together or announce one
		/// when another changes.
		/// </summary>
		[Export ("privateVaultMode")]
		public bool PrivateVaultMode { get { return dataSource?.PrivateVaultMode ?? false; } }

		[Export ("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword {
			get { return dataSource?.PrivateVaultPromptForMasterKeyPassword ?? false; }
			set {
				if(dataSource.PrivateVaultPromptForMasterKeyPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247599));
					dataSource.PrivateVaultPromptForMasterKeyPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247599));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247676));
				}
			}
		}

		/// <summary>
		/// Separate from privateVaultPromptForMasterKeyPassword above. Each flag has its own key
		/// and its own guard, so toggling one leaves the other, and its observers, untouched.
		/// </summary>
		[Export ("promptForMasterKeyPassword")]
		public bool PromptForMasterKeyPassword {
			get { return dataSource?.PromptForMasterKeyPassword ?? false; }
			set {
				if(dataSource.PromptForMasterKeyPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348352));
					dataSource.PromptForMasterKeyPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348352));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348405));
				}
			}
		}

		[Export ("promptForOfflineMode")]
		public bool PromptForOfflineMode {
			get { return dataSource?.PromptForOfflineMode ?? false; }
			set {
				if(dataSource.PromptForOfflineMode != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247753));
					dataSource.PromptForOfflineMode = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247753));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247794));
				}
			}
		}

		[Export ("protectWithFingerprint")]
		public bool ProtectWithFingerprint {
			get { return dataSource?.ProtectWithFingerprint ?? false; }
			set {
				if(dataSource.ProtectWithFingerprint != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247835));
					dataSource.ProtectWithFingerprint = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247835));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247880));
				}
			}
		}

		[Export ("repositoryID")]
		public string RepositoryID {
			get { return dataSource == null ? null : dataSource.RepositoryID ?? string.Empty; }
			set {
				if(dataSource.RepositoryID != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247925));
					dataSource.RepositoryID = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247925));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(157218));
				}
			}
		}

		/// <summary>
		/// This key and its similarly prefixed neighbours below each have their own guarded setter.
		/// Writing one never writes the matching plain key above, such as backupMasterkey, so the
		/// class keeps no link between the two.
		/// </summary>
		[Export ("safeBackupMasterkey")]
		public string SafeBackupMasterkey {
			get { return dataSource == null ? null : dataSource.SafeBackupMasterkey ?? string.Empty; }
			set {
				if(dataSource.SafeBackupMasterkey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247950));
					dataSource.SafeBackupMasterkey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247950));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247989));
				}
			}
		}

		[Export ("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword {
			get { return dataSource == null ? null : dataSource.SafeBeforeConnectVPNPassword ?? string.Empty; }
			set {
				if(dataSource.SafeBeforeConnectVPNPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248028));
					dataSource.SafeBeforeConnectVPNPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248028));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248085));
				}
			}
		}

		[Export ("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey {
			get { return dataSource == null ? null : dataSource.SafeDuoIntegrationKey ?? string.Empty; }
			set {
				if(dataSource.SafeDuoIntegrationKey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248142));
					dataSource.SafeDuoIntegrationKey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248142));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248185));
				}
			}
		}

		[Export ("safeDuoSecretKey")]
		public string SafeDuoSecretKey {
			get { return dataSource == null ? null : dataSource.SafeDuoSecretKey ?? string.Empty; }
			set {
				if(dataSource.SafeDuoSecretKey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248228));
					dataSource.SafeDuoSecretKey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248228));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248261));
				}
			}
		}

		[Export ("safeMasterKeyPassword")]
		public string SafeMasterKeyPassword {
			get { return dataSource == null ? null : dataSource.SafeMasterKeyPassword ?? string.Empty; }
			set {
				if(dataSource.SafeMasterKeyPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348552));
					dataSource.SafeMasterKeyPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348552));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348595));
				}
			}
		}

		[Export ("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword {
			get { return dataSource == null ? null : dataSource.SafePrivateVaultMasterKeyPassword ?? string.Empty; }
			set {
				if(dataSource.SafePrivateVaultMasterKeyPassword != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248294));
					dataSource.SafePrivateVaultMasterKeyPassword = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248294));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248361));
				}
			}
		}

		/// <summary>
		/// A read-only string key. A null from the store reads as "", so a binding sees empty text
		/// when no sub type value is held.
		/// </summary>
		[Export ("subTypeValue")]
		public string SubTypeValue { get { return dataSource == null ? null : dataSource.SubTypeValue ?? string.Empty; } }

		/// <summary>
		/// The capability flags from here through supportVirtualFolders are all read-only and all
		/// read false without a store. A view bound to them shows every capability off until a
		/// store is present.
		/// </summary>
		[Export ("supportBackup")]
		public bool SupportBackup { get { return dataSource?.SupportBackup ?? false; } }

		[Export ("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic { get { return dataSource?.SupportDatabaseDiagnostic ?? false; } }

		[Export ("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml { get { return dataSource?.SupportDataSourceInfoHtml ?? false; } }

		[Export ("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing { get { return dataSource?.SupportDisablingDefaultTemplateEditing ?? false; } }

		[Export ("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility { get { return dataSource?.SupportDocumentationTabVisibility ?? false; } }

		[Export ("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation { get { return dataSource?.SupportDynamicRootCreation ?? false; } }

		[Export ("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification { get { return dataSource?.SupportEntryExpiringNotification ?? false; } }

		[Export ("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries { get { return dataSource?.SupportHandbookPageSummaries ?? false; } }

		[Export ("supportIntelligentCaching")]
		public bool SupportIntelligentCaching { get { return dataSource?.SupportIntelligentCaching ?? false; } }

		[Export ("supportLastUsageLogs")]
		public bool SupportLastUsageLogs { get { return dataSource?.SupportLastUsageLogs ?? false; } }

		[Export ("supportLogOff")]
		public bool SupportLogOff { get { return dataSource?.SupportLogOff ?? false; } }

		[Export ("supportMasterKey")]
		public bool SupportMasterKey { get { return dataSource?.SupportMasterKey ?? false; } }

		[Export ("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch { get { return dataSource?.SupportMultiVaultSearch ?? false; } }

		[Export ("supportOfflineMode")]
		public bool SupportOfflineMode { get { return dataSource?.SupportOfflineMode ?? false; } }

		[Export ("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM { get { return dataSource?.SupportOverrideConnectionCredentialsWithPAM ?? false; } }

		[Export ("supportPackDataSource")]
		public bool SupportPackDataSource { get { return dataSource?.SupportPackDataSource ?? false; } }

		[Export ("supportPAM")]
		public bool SupportPAM { get { return dataSource?.SupportPAM ?? false; } }

		[Export ("supportPAMApproval")]
		public bool SupportPAMApproval { get { return dataSource?.SupportPAMApproval ?? false; } }

		[Export ("supportPingOnline")]
		public bool SupportPingOnline { get { return dataSource?.SupportPingOnline ?? false; } }

		[Export ("supportRecordingServer")]
		public bool SupportRecordingServer { get { return dataSource?.SupportRecordingServer ?? false; } }

		[Export ("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource { get { return dataSource?.SupportRemoteCommandsThroughDataSource ?? false; } }

		[Export ("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording { get { return dataSource?.SupportRemoteTRPRecording ?? false; } }

		[Export ("supportReports")]
		public bool SupportReports { get { return dataSource?.SupportReports ?? false; } }

		/// <summary>
		/// The store value is an enum, turned into a bool by comparing it with None. Traced: no
		/// store makes the null-conditional yield null, ?? supplies None, and None != None gives
		/// false; any member other than None gives true, so the specific member is lost.
		/// </summary>
		[Export ("supportRoamingSettings")]
		public bool SupportRoamingSettings { get { return (dataSource?.SupportRoamingSettings ?? Daldevel.RemoteDesktopManager.SupportRoamingSetting.None) != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None; } }

		[Export ("supportsChildGroupRename")]
		public bool SupportsChildGroupRename { get { return dataSource?.SupportsChildGroupRename ?? false; } }

		[Export ("supportServerCacheReset")]
		public bool SupportServerCacheReset { get { return dataSource?.SupportServerCacheReset ?? false; } }

		[Export ("supportTemplatePermissions")]
		public bool SupportTemplatePermissions { get { return dataSource?.SupportTemplatePermissions ?? false; } }

		[Export ("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess { get { return dataSource?.SupportTimeBasedAccess ?? false; } }

		[Export ("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess { get { return dataSource?.SupportUserTimeBasedAccess ?? false; } }

		[Export ("supportValidateToken")]
		public bool SupportValidateToken { get { return dataSource?.SupportValidateToken ?? false; } }

		[Export ("supportVirtualFolders")]
		public bool SupportVirtualFolders { get { return dataSource?.SupportVirtualFolders ?? false; } }

		[Export ("svgName")]
		public string SvgName { get { return dataSource == null ? null : dataSource.SvgName ?? string.Empty; } }

		[Export ("typeName")]
		public string TypeName { get { return dataSource == null ? null : dataSource.TypeName ?? string.Empty; } }

		/// <summary>
		/// Guarded flag. Once it is true, writing true again is silent, so it must be set back to
		/// false before a later cancellation can be announced.
		/// </summary>
		[Export ("userCancelled")]
		public bool UserCancelled {
			get { return dataSource?.UserCancelled ?? false; }
			set {
				if(dataSource.UserCancelled != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248428));
					dataSource.UserCancelled = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248428));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248455));
				}
			}
		}

		/// <summary>
		/// Compared as text, so two stamps that differ only in case or in trailing spaces still
		/// count as a change and are announced.
		/// </summary>
		[Export ("versionStamp")]
		public string VersionStamp {
			get { return dataSource == null ? null : dataSource.VersionStamp ?? string.Empty; }
			set {
				if(dataSource.VersionStamp != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248482));
					dataSource.VersionStamp = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248482));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248507));
				}
			}
		}

		[Export ("yubikey")]
		public string Yubikey {
			get { return dataSource == null ? null : dataSource.Yubikey ?? string.Empty; }
			set {
				if(dataSource.Yubikey != value)
				{
					this.WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(55995));
					dataSource.Yubikey = value;
					this.DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(55995));
					this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248532));
				}
			}
		}

        /// <summary>
        /// Keys whose automatic KVO notification is turned off, because their setters announce
        /// changes themselves. The list holds the
        /// WillChangeValue/DidChangeValue key of every equality-guarded setter, in declaration
        /// order. The second string each of those setters passes to OnPropertyChanged is not
        /// listed. A new guarded setter needs its key added here. The keys used by the
        /// backupConnectionType and allowCustomImages setters are listed last, since those two
        /// setters also announce their changes themselves.
        /// </summary>
        private static readonly string[] manuallyNotifiedKeys = new string[]
        {
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244892),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(244970),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245036),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(20222),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245143),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245197),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245259),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245373),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12765),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245427),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17925),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17956),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17987),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18016),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245627),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(31746),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245766),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(245908),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246006),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348220),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246104),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246174),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246192),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246238),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246324),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246338),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246396),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246466),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(27806),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18724),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246539),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246617),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246711),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(117703),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246856),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(81532),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246927),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(246965),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247043),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(84727),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247146),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247176),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247246),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348282),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(7563),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247288),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18047),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247399),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247481),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247599),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348352),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247753),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247835),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247925),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(247950),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248028),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248142),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248228),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348552),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248294),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248428),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248482),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(55995),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17884),
			A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348805)
		};

		/// <summary>
		/// Cocoa asks the class this question before wrapping a key's setter with automatic
		/// notification. Answering false for a listed key means only the explicit
		/// WillChangeValue/DidChangeValue calls notify. Every other key, including all the
		/// read-only ones, keeps the default answer of true.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
			// Contains uses default string equality, which is ordinal and case-sensitive. A key
			// that differs only in case is not matched and stays automatic. Each query searches
			// the array linearly.
			if (manuallyNotifiedKeys != null && System.Linq.Enumerable.Contains (manuallyNotifiedKeys, key)) {
				// Traced for a listed key: Cocoa leaves the setter unwrapped, so a guarded write
				// that changes the value sends exactly the explicit pair, and a write of an
				// unchanged value sends nothing at all.
				return false;
			}
			
			// For a key with no setter, automatic notification has nothing to wrap, so answering
			// true changes nothing for the read-only keys. Observers of those keys are notified
			// only by explicit calls made elsewhere.
			return true;
        }
	}
}
