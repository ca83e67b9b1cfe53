/*
 * Wraps one SplunkConnection so Cocoa key-value coding, key-value observing and bindings can read
 * and write its settings by the key strings in each Export attribute, while .NET code listens
 * through the PropertyChanged event. Each getter reads straight from the wrapped connection and
 * falls back to false, 0 or null when there is none; string getters also turn a stored null into
 * an empty string. Each setter compares the new value with the stored one and, only on a real
 * change, brackets the write with WillChangeValue and DidChangeValue and then raises
 * PropertyChanged. AutomaticallyNotifiesObserversForKey turns off the runtime's automatic observer
 * notification for every key in _properties, so these manual calls are what observers receive for
 * those keys. The single wrapped connection is assigned only in the constructors.
 */
using System;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Every exported property is a thin view over _splunkConnection and the model keeps no copy of
	/// the values, so a change made directly on the connection shows up on the next read but raises
	/// neither a KVO notification nor PropertyChanged.
	/// </summary>
	public class SplunkConnectionModel : Foundation.NSObject
	{
		/// <summary>
		/// Raised once per successful setter write, after both KVO notifications for that write,
		/// with this model as sender; an assignment that leaves the value unchanged never raises
		/// it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Protected so derived classes can raise the same event for their own members; the name is
		/// forwarded unchanged into the event arguments.
		/// </summary>
		protected void OnPropertyChanged (string name)
		{
			// Reading the delegate into a local first means a subscriber that unsubscribes on
			// another thread between the null check and the call cannot turn the invocation into a
			// call on null.
			var eh = PropertyChanged;
			// With no subscribers the field is null and nothing is raised, and no
			// PropertyChangedEventArgs is allocated.
			if (eh != null)
				eh (this, new PropertyChangedEventArgs (name));
		}

		/// <summary>
		/// Keys whose automatic KVO notification is switched off, resolved once when the static
		/// field is initialised. Each setter passes one of these entries to WillChangeValue and
		/// DidChangeValue; the entry used by AlwaysLaunchOnProtocolRequest, for example, is the
		/// first in the list. A new setter that notifies manually also needs its key added here, or
		/// observers could be told of one change twice, once automatically and once manually.
		/// </summary>
		private static readonly string[] _properties = { A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(254820), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(254973), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(95415), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255054), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255120), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255202), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255330), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255372), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255438), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255516), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255590), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255684), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255754), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255844), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37722), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255938), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256000), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256078), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(16970), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256223), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256281), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256323), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256365), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12807), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256391), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256517), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256611), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256661), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256747), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256797), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256871), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256965), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257051), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257145), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257175), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257301), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257363), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257405), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257463), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257513), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(123622), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257588), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257698), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257744), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3314), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257854), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257924), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257982), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258064), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258186), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258296), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258430), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258540), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258586), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258636), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(35062), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115292), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258752), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258854), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258888), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258942), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259012), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259160), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259202), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259272), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259362), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259408), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259454), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259484), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259626), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259688), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259892), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260006), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260096), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260178), A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260248) };

		/// <summary>
		/// Cocoa calls this class method by its selector to decide, key by key, whether to send
		/// will/did notifications automatically around setter calls. Returning false leaves
		/// notification entirely to the manual calls in the setters.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// Array.IndexOf does a linear scan with ordinary string equality, so a match must be
			// exact and case-sensitive; a key absent from the list yields -1.
			var isProp = Array.IndexOf (_properties, key) >= 0;
			// Example: a key listed in _properties gives an index of 0 or more, isProp is true,
			// and the method returns false, so notification is manual only. Any other key gives
			// -1, isProp is false, and the method returns true, keeping the runtime's automatic
			// notification for that key.
			return !isProp;
		}

		/// <summary>
		/// The one backing object that every property reads and writes. The IntPtr constructor
		/// always creates one; it is null only when the second constructor is passed null. Getters
		/// tolerate null, but setters dereference it without a check.
		/// </summary>
		SplunkConnection _splunkConnection;

		/// <summary>
		/// The Export string is the key Cocoa bindings and KVC use to reach this property, so it
		/// must match whatever key a binding or observer names.
		/// </summary>
		[Export ("alwaysLaunchOnProtocolRequest")]
		public bool AlwaysLaunchOnProtocolRequest
		{
			// With no connection this reads false, the same as a stored false, so a caller cannot
			// tell "no connection" from "off" through this getter.
			get { return _splunkConnection == null ? false : _splunkConnection.AlwaysLaunchOnProtocolRequest; }
			set 
			{ 
				// Setters require a non-null _splunkConnection, because this comparison reads it
				// before anything else. If the value equals the stored one the whole block is
				// skipped, so setting true over true sends no KVO notification and no event.
				if (_splunkConnection.AlwaysLaunchOnProtocolRequest != value) 
				{
					// WillChangeValue has to come before the write so observers that want the old
					// value can capture it; DidChangeValue after the write delivers the new value.
					// The pair must match, and the same key is used in both calls.
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(254820)); 
					_splunkConnection.AlwaysLaunchOnProtocolRequest = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(254820));
					// The name given to PropertyChanged comes from a different lookup than the KVO
					// key above, so renaming one does not rename the other; .NET listeners match
					// on this one.
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(254879));
				}
			}
		}

		[Export ("autoFillDelay")]
		public int AutoFillDelay
		{
			// Returns 0 when there is no connection, which cannot be told apart from a stored 0.
			get { return _splunkConnection == null ? 0 : _splunkConnection.AutoFillDelay; }
			set 
			{ 
				// Example: stored 0, assign 0 and the setter is silent; assign 250 and it runs
				// WillChangeValue, stores 250, runs DidChangeValue and raises the event, after
				// which the getter returns 250. Nothing here checks the range, so negative values
				// or int.MaxValue are stored unchanged.
				if (_splunkConnection.AutoFillDelay != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(254973)); 
					_splunkConnection.AutoFillDelay = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(254973));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255000));
				}
			}
		}

		[Export ("autoFillLogin")]
		public bool AutoFillLogin
		{
			// Falls back to false when no connection is wrapped; otherwise the connection's own
			// value is returned with no caching.
			get { return _splunkConnection == null ? false : _splunkConnection.AutoFillLogin; }
			set 
			{ 
				// Same change guard as the other boolean setters: only a flip from false to true
				// or from true to false notifies.
				if (_splunkConnection.AutoFillLogin != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(95415)); 
					_splunkConnection.AutoFillLogin = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(95415));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255027));
				}
			}
		}

		[Export ("automaticRefresh")]
		public bool AutomaticRefresh
		{
			// Read live from the connection on each call, so a binding that re-reads after a
			// notification sees the current stored value.
			get { return _splunkConnection == null ? false : _splunkConnection.AutomaticRefresh; }
			set 
			{ 
				// A true-to-false flip notifies exactly once: one WillChangeValue/DidChangeValue
				// pair, then one PropertyChanged.
				if (_splunkConnection.AutomaticRefresh != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255054)); 
					_splunkConnection.AutomaticRefresh = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255054));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255087));
				}
			}
		}

		[Export ("automaticRefreshTime")]
		public int AutomaticRefreshTime
		{
			// Integer read with 0 as the fallback; the value is not scaled or converted on the way
			// out.
			get { return _splunkConnection == null ? 0 : _splunkConnection.AutomaticRefreshTime; }
			set 
			{ 
				// Stored exactly as given; there is no arithmetic, so there is no overflow or
				// rounding, and a value such as -1 passes through.
				if (_splunkConnection.AutomaticRefreshTime != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255120)); 
					_splunkConnection.AutomaticRefreshTime = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255120));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255161));
				}
			}
		}

		[Export ("autoSubmit")]
		public bool AutoSubmit
		{
			// False when the model has no connection.
			get { return _splunkConnection == null ? false : _splunkConnection.AutoSubmit; }
			set 
			{ 
				// Assigning the current value does nothing; every other assignment writes and
				// notifies in will, write, did, event order.
				if (_splunkConnection.AutoSubmit != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255202)); 
					_splunkConnection.AutoSubmit = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255202));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255223));
				}
			}
		}

		/// <summary>
		/// Read-only key with no setter, so nothing in this class sends a change notification for
		/// it; its value changes only through the connection itself, and observers only learn of it
		/// when something else makes them re-read it.
		/// </summary>
		[Export ("canAutoFill")]
		public bool CanAutoFill
		{
			// Falls back to false without a connection, like the writable boolean properties.
			get { return _splunkConnection == null ? false : _splunkConnection.CanAutoFill; }
		}

		[Export ("clearCache")]
		public bool ClearCache
		{
			// Boolean with a false fallback, read on every access.
			get { return _splunkConnection == null ? false : _splunkConnection.ClearCache; }
			set 
			{ 
				// Change guard: only an actual flip reaches the notification and event calls.
				if (_splunkConnection.ClearCache != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255330)); 
					_splunkConnection.ClearCache = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255330));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255351));
				}
			}
		}

		[Export ("customJavaScript")]
		public string CustomJavaScript
		{
			// Three outcomes from nested conditionals: no connection gives null, a stored null
			// gives an empty string, and anything else is returned as stored. Null from this
			// getter therefore means only that no connection is wrapped.
			get { return _splunkConnection == null ? null : _splunkConnection.CustomJavaScript == null ? string.Empty : _splunkConnection.CustomJavaScript; }
			set 
			{ 
				// The comparison uses the raw stored value, not the getter's result. Example:
				// stored null, assign "" and null != "" is true, so "" is written and observers
				// are notified even though the getter returned "" both before and after.
				if (_splunkConnection.CustomJavaScript != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255372)); 
					_splunkConnection.CustomJavaScript = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255372));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255405));
				}
			}
		}

		[Export ("defaultDownloadPath")]
		public string DefaultDownloadPath
		{
			// Same null-to-empty mapping as the other string getters; the stored value is not
			// trimmed or normalised.
			get { return _splunkConnection == null ? null : _splunkConnection.DefaultDownloadPath == null ? string.Empty : _splunkConnection.DefaultDownloadPath; }
			set 
			{ 
				// String != is an ordinal value comparison, so a change in letter case alone, such
				// as "a" to "A", counts as a change and notifies.
				if (_splunkConnection.DefaultDownloadPath != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255438)); 
					_splunkConnection.DefaultDownloadPath = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255438));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255477));
				}
			}
		}

		[Export ("delayedRefreshTime")]
		public int DelayedRefreshTime
		{
			// Falls back to 0 without a connection.
			get { return _splunkConnection == null ? 0 : _splunkConnection.DelayedRefreshTime; }
			set 
			{ 
				// No clamping: whatever int arrives is stored once it differs from the current
				// value.
				if (_splunkConnection.DelayedRefreshTime != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255516)); 
					_splunkConnection.DelayedRefreshTime = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255516));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255553));
				}
			}
		}

		[Export ("disableAutoFillOnNewTab")]
		public bool DisableAutoFillOnNewTab
		{
			// False when there is no connection; otherwise returned as stored.
			get { return _splunkConnection == null ? false : _splunkConnection.DisableAutoFillOnNewTab; }
			set 
			{ 
				// Only a real flip notifies; re-assigning the current value is a no-op.
				if (_splunkConnection.DisableAutoFillOnNewTab != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255590)); 
					_splunkConnection.DisableAutoFillOnNewTab = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255590));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255637));
				}
			}
		}

		[Export ("disableAutoSubmit")]
		public bool DisableAutoSubmit
		{
			// Boolean read with the usual false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.DisableAutoSubmit; }
			set 
			{ 
				// Writes and notifies only when the new value differs from the stored one.
				if (_splunkConnection.DisableAutoSubmit != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255684)); 
					_splunkConnection.DisableAutoSubmit = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255684));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255719));
				}
			}
		}

		[Export ("disableLoadingMessages")]
		public bool DisableLoadingMessages
		{
			// False fallback when no connection is wrapped.
			get { return _splunkConnection == null ? false : _splunkConnection.DisableLoadingMessages; }
			set 
			{ 
				// Notification order is fixed: will, write, did, then the .NET event.
				if (_splunkConnection.DisableLoadingMessages != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255754)); 
					_splunkConnection.DisableLoadingMessages = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255754));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255799));
				}
			}
		}

		[Export ("disableSameOriginPolicy")]
		public bool DisableSameOriginPolicy
		{
			// Reads the stored flag directly; false without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.DisableSameOriginPolicy; }
			set 
			{ 
				// Same guard and notification sequence as the other boolean setters.
				if (_splunkConnection.DisableSameOriginPolicy != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255844)); 
					_splunkConnection.DisableSameOriginPolicy = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255844));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255891));
				}
			}
		}

		[Export ("domain")]
		public string Domain
		{
			// Null only without a connection; a stored null is reported as an empty string.
			get { return _splunkConnection == null ? null : _splunkConnection.Domain == null ? string.Empty : _splunkConnection.Domain; }
			set 
			{ 
				// Assigning null over a stored empty string counts as a change: the connection
				// then holds null, yet this getter still reports an empty string afterwards.
				if (_splunkConnection.Domain != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37722)); 
					_splunkConnection.Domain = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37722));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(123239));
				}
			}
		}

		[Export ("domainControlId")]
		public string DomainControlId
		{
			// Null-to-empty mapping identical to the other string getters.
			get { return _splunkConnection == null ? null : _splunkConnection.DomainControlId == null ? string.Empty : _splunkConnection.DomainControlId; }
			set 
			{ 
				// Ordinal comparison decides whether anything happens; an identical string is
				// silent.
				if (_splunkConnection.DomainControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255938)); 
					_splunkConnection.DomainControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255938));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(255969));
				}
			}
		}

		[Export ("enableAutoFillDelay")]
		public bool EnableAutoFillDelay
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.EnableAutoFillDelay; }
			set 
			{ 
				// Only a flip of the flag runs the notification sequence.
				if (_splunkConnection.EnableAutoFillDelay != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256000)); 
					_splunkConnection.EnableAutoFillDelay = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256000));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256039));
				}
			}
		}

		[Export ("enableKeyboardShortcuts")]
		public bool EnableKeyboardShortcuts
		{
			// Boolean with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.EnableKeyboardShortcuts; }
			set 
			{ 
				// Guarded write: equal values are ignored.
				if (_splunkConnection.EnableKeyboardShortcuts != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256078)); 
					_splunkConnection.EnableKeyboardShortcuts = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256078));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256125));
				}
			}
		}

		[Export ("enableWebBrowserExtension")]
		public bool EnableWebBrowserExtension
		{
			// False when no connection is wrapped.
			get { return _splunkConnection == null ? false : _splunkConnection.EnableWebBrowserExtension; }
			set 
			{ 
				// Notifies once per actual change, with no batching across properties.
				if (_splunkConnection.EnableWebBrowserExtension != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(16970)); 
					_splunkConnection.EnableWebBrowserExtension = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(16970));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256172));
				}
			}
		}

		[Export ("equivalentURLs")]
		public string EquivalentURLs
		{
			// Returned as one string, exactly as stored; nothing here splits or validates it.
			get { return _splunkConnection == null ? null : _splunkConnection.EquivalentURLs == null ? string.Empty : _splunkConnection.EquivalentURLs; }
			set 
			{ 
				// Any textual difference, including whitespace, counts as a change and is written
				// verbatim.
				if (_splunkConnection.EquivalentURLs != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256223)); 
					_splunkConnection.EquivalentURLs = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256223));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256252));
				}
			}
		}

		[Export ("force32Bit")]
		public bool Force32Bit
		{
			// False fallback without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.Force32Bit; }
			set 
			{ 
				// Writes and notifies only when the value flips.
				if (_splunkConnection.Force32Bit != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256281)); 
					_splunkConnection.Force32Bit = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256281));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256302));
				}
			}
		}

		[Export ("forceHttps")]
		public bool ForceHttps
		{
			// False when there is no connection.
			get { return _splunkConnection == null ? false : _splunkConnection.ForceHttps; }
			set 
			{ 
				// Equal assignments are ignored; a flip notifies once.
				if (_splunkConnection.ForceHttps != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256323)); 
					_splunkConnection.ForceHttps = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256323));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256344));
				}
			}
		}

		[Export ("formId")]
		public string FormId
		{
			// Empty string for a stored null; null only without a connection.
			get { return _splunkConnection == null ? null : _splunkConnection.FormId == null ? string.Empty : _splunkConnection.FormId; }
			set 
			{ 
				// Example: stored "x", assign "x" and nothing happens; assign "y" and the model
				// stores "y" and notifies.
				if (_splunkConnection.FormId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256365)); 
					_splunkConnection.FormId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256365));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256378));
				}
			}
		}

		[Export ("host")]
		public string Host
		{
			// Null only when no connection exists; otherwise the stored value, or an empty string
			// in place of null.
			get { return _splunkConnection == null ? null : _splunkConnection.Host == null ? string.Empty : _splunkConnection.Host; }
			set 
			{ 
				// Example: stored "", assign null and "" != null is true, so null is stored and
				// observers are notified; the getter still returns "" afterwards because of the
				// null mapping.
				if (_splunkConnection.Host != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12807)); 
					_splunkConnection.Host = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12807));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(175201));
				}
			}
		}

		[Export ("ignoreCertificateAuthentication")]
		public bool IgnoreCertificateAuthentication
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.IgnoreCertificateAuthentication; }
			set 
			{ 
				// Standard guarded write with the will, write, did, event sequence.
				if (_splunkConnection.IgnoreCertificateAuthentication != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256391)); 
					_splunkConnection.IgnoreCertificateAuthentication = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256391));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256454));
				}
			}
		}

		[Export ("ignoreCertificateErrors")]
		public bool IgnoreCertificateErrors
		{
			// Boolean read with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.IgnoreCertificateErrors; }
			set 
			{ 
				// Only a change of value notifies.
				if (_splunkConnection.IgnoreCertificateErrors != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256517)); 
					_splunkConnection.IgnoreCertificateErrors = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256517));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256564));
				}
			}
		}

		[Export ("languageCode")]
		public string LanguageCode
		{
			// Same three-way string fallback as the other string getters.
			get { return _splunkConnection == null ? null : _splunkConnection.LanguageCode == null ? string.Empty : _splunkConnection.LanguageCode; }
			set 
			{ 
				// The stored value is compared and written as given; no format check is applied
				// here.
				if (_splunkConnection.LanguageCode != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256611)); 
					_splunkConnection.LanguageCode = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256611));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256636));
				}
			}
		}

		[Export ("mobileDomainControlId")]
		public string MobileDomainControlId
		{
			// Null without a connection, an empty string for a stored null.
			get { return _splunkConnection == null ? null : _splunkConnection.MobileDomainControlId == null ? string.Empty : _splunkConnection.MobileDomainControlId; }
			set 
			{ 
				// Ordinal comparison guards the write and notifications.
				if (_splunkConnection.MobileDomainControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256661)); 
					_splunkConnection.MobileDomainControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256661));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256704));
				}
			}
		}

		[Export ("mobileFormId")]
		public string MobileFormId
		{
			// Follows the same string fallback rules.
			get { return _splunkConnection == null ? null : _splunkConnection.MobileFormId == null ? string.Empty : _splunkConnection.MobileFormId; }
			set 
			{ 
				// Unchanged values are ignored; anything different is stored and announced.
				if (_splunkConnection.MobileFormId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256747)); 
					_splunkConnection.MobileFormId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256747));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256772));
				}
			}
		}

		[Export ("mobileOTPControlId")]
		public string MobileOTPControlId
		{
			// Null only when no connection is wrapped.
			get { return _splunkConnection == null ? null : _splunkConnection.MobileOTPControlId == null ? string.Empty : _splunkConnection.MobileOTPControlId; }
			set 
			{ 
				// Written verbatim after a successful inequality check.
				if (_splunkConnection.MobileOTPControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256797)); 
					_splunkConnection.MobileOTPControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256797));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256834));
				}
			}
		}

		[Export ("mobilePasswordControlId")]
		public string MobilePasswordControlId
		{
			// String getter with null-to-empty mapping.
			get { return _splunkConnection == null ? null : _splunkConnection.MobilePasswordControlId == null ? string.Empty : _splunkConnection.MobilePasswordControlId; }
			set 
			{ 
				// A null assigned over a stored empty string, or the reverse, counts as a change.
				if (_splunkConnection.MobilePasswordControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256871)); 
					_splunkConnection.MobilePasswordControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256871));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256918));
				}
			}
		}

		[Export ("mobileSubmitControlId")]
		public string MobileSubmitControlId
		{
			// Same fallback behaviour as the other string properties.
			get { return _splunkConnection == null ? null : _splunkConnection.MobileSubmitControlId == null ? string.Empty : _splunkConnection.MobileSubmitControlId; }
			set 
			{ 
				// Notifies only on a textual difference.
				if (_splunkConnection.MobileSubmitControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256965)); 
					_splunkConnection.MobileSubmitControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(256965));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257008));
				}
			}
		}

		[Export ("mobileUserNameControlId")]
		public string MobileUserNameControlId
		{
			// Null without a connection; otherwise the stored value or an empty string.
			get { return _splunkConnection == null ? null : _splunkConnection.MobileUserNameControlId == null ? string.Empty : _splunkConnection.MobileUserNameControlId; }
			set 
			{ 
				// Guarded write: the same string assigned twice notifies only the first time.
				if (_splunkConnection.MobileUserNameControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257051)); 
					_splunkConnection.MobileUserNameControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257051));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257098));
				}
			}
		}

		[Export ("noMerge")]
		public bool NoMerge
		{
			// False when there is no connection.
			get { return _splunkConnection == null ? false : _splunkConnection.NoMerge; }
			set 
			{ 
				// Flips notify; repeats are ignored.
				if (_splunkConnection.NoMerge != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257145)); 
					_splunkConnection.NoMerge = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257145));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257160));
				}
			}
		}

		[Export ("onlySendPasswordInPasswordField")]
		public bool OnlySendPasswordInPasswordField
		{
			// Boolean with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.OnlySendPasswordInPasswordField; }
			set 
			{ 
				// Standard guarded write.
				if (_splunkConnection.OnlySendPasswordInPasswordField != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257175)); 
					_splunkConnection.OnlySendPasswordInPasswordField = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257175));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257238));
				}
			}
		}

		[Export ("openInNewWindow")]
		public bool OpenInNewWindow
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.OpenInNewWindow; }
			set 
			{ 
				// Only an actual change runs the notification sequence.
				if (_splunkConnection.OpenInNewWindow != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257301)); 
					_splunkConnection.OpenInNewWindow = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257301));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257332));
				}
			}
		}

		/// <summary>
		/// The KVC key keeps the property's capitals after its first letter, so bindings must use
		/// this exact spelling, since key lookup is case-sensitive.
		/// </summary>
		[Export ("oTPAccount")]
		public string OTPAccount
		{
			// String read with the usual fallbacks.
			get { return _splunkConnection == null ? null : _splunkConnection.OTPAccount == null ? string.Empty : _splunkConnection.OTPAccount; }
			set 
			{ 
				// Written and announced only when the text differs.
				if (_splunkConnection.OTPAccount != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257363)); 
					_splunkConnection.OTPAccount = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257363));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257384));
				}
			}
		}

		[Export ("oTPApplication")]
		public string OTPApplication
		{
			// Null only without a connection.
			get { return _splunkConnection == null ? null : _splunkConnection.OTPApplication == null ? string.Empty : _splunkConnection.OTPApplication; }
			set 
			{ 
				// An ordinal inequality check guards the write.
				if (_splunkConnection.OTPApplication != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257405)); 
					_splunkConnection.OTPApplication = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257405));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257434));
				}
			}
		}

		[Export ("oTPControlId")]
		public string OTPControlId
		{
			// Empty string in place of a stored null.
			get { return _splunkConnection == null ? null : _splunkConnection.OTPControlId == null ? string.Empty : _splunkConnection.OTPControlId; }
			set 
			{ 
				// Same will, write, did, event order as every other setter.
				if (_splunkConnection.OTPControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257463)); 
					_splunkConnection.OTPControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257463));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257488));
				}
			}
		}

		[Export ("oTPCredentialId")]
		public string OTPCredentialId
		{
			// String getter with the standard fallbacks.
			get { return _splunkConnection == null ? null : _splunkConnection.OTPCredentialId == null ? string.Empty : _splunkConnection.OTPCredentialId; }
			set 
			{ 
				// Unchanged assignments are silent.
				if (_splunkConnection.OTPCredentialId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257513)); 
					_splunkConnection.OTPCredentialId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257513));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257544));
				}
			}
		}

		[Export ("oTPKey")]
		public string OTPKey
		{
			// Returned as stored, or empty if null; nothing here transforms it.
			get { return _splunkConnection == null ? null : _splunkConnection.OTPKey == null ? string.Empty : _splunkConnection.OTPKey; }
			set 
			{ 
				// The value is stored verbatim after the inequality check.
				if (_splunkConnection.OTPKey != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(123622)); 
					_splunkConnection.OTPKey = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(123622));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257575));
				}
			}
		}

		[Export ("oTPPrivateVaultSearchString")]
		public string OTPPrivateVaultSearchString
		{
			// Null only when there is no wrapped connection.
			get { return _splunkConnection == null ? null : _splunkConnection.OTPPrivateVaultSearchString == null ? string.Empty : _splunkConnection.OTPPrivateVaultSearchString; }
			set 
			{ 
				// A whitespace-only difference still counts as a change.
				if (_splunkConnection.OTPPrivateVaultSearchString != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257588)); 
					_splunkConnection.OTPPrivateVaultSearchString = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257588));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257643));
				}
			}
		}

		[Export ("oTPTimeStep")]
		public int OTPTimeStep
		{
			// Integer with a 0 fallback, which is indistinguishable from a stored 0.
			get { return _splunkConnection == null ? 0 : _splunkConnection.OTPTimeStep; }
			set 
			{ 
				// Example: stored 30, assign 30 and nothing happens; assign 60 and 60 is stored
				// and notified. There is no range check.
				if (_splunkConnection.OTPTimeStep != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257698)); 
					_splunkConnection.OTPTimeStep = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257698));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257721));
				}
			}
		}

		[Export ("overrideDefaultDownloadPath")]
		public bool OverrideDefaultDownloadPath
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.OverrideDefaultDownloadPath; }
			set 
			{ 
				// Flips notify once; repeats do nothing.
				if (_splunkConnection.OverrideDefaultDownloadPath != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257744)); 
					_splunkConnection.OverrideDefaultDownloadPath = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257744));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257799));
				}
			}
		}

		[Export ("password")]
		public string Password
		{
			// Returned as stored, with an empty string for null and null only when no connection
			// exists.
			get { return _splunkConnection == null ? null : _splunkConnection.Password == null ? string.Empty : _splunkConnection.Password; }
			set 
			{ 
				// Compared and written as plain text; the model does no transformation of its own.
				if (_splunkConnection.Password != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3314)); 
					_splunkConnection.Password = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3314));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(207897));
				}
			}
		}

		[Export ("passwordControlId")]
		public string PasswordControlId
		{
			// Usual string fallbacks.
			get { return _splunkConnection == null ? null : _splunkConnection.PasswordControlId == null ? string.Empty : _splunkConnection.PasswordControlId; }
			set 
			{ 
				// Guarded write and notification.
				if (_splunkConnection.PasswordControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257854)); 
					_splunkConnection.PasswordControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257854));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257889));
				}
			}
		}

		[Export ("privateSession")]
		public bool PrivateSession
		{
			// False when no connection is wrapped.
			get { return _splunkConnection == null ? false : _splunkConnection.PrivateSession; }
			set 
			{ 
				// Only a change of value triggers notifications.
				if (_splunkConnection.PrivateSession != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257924)); 
					_splunkConnection.PrivateSession = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257924));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257953));
				}
			}
		}

		[Export ("promptForCredentials")]
		public bool PromptForCredentials
		{
			// Boolean with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.PromptForCredentials; }
			set 
			{ 
				// Repeated assignments of the same value are ignored.
				if (_splunkConnection.PromptForCredentials != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257982)); 
					_splunkConnection.PromptForCredentials = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(257982));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258023));
				}
			}
		}

		[Export ("proxyCredentialConnectionGroup")]
		public string ProxyCredentialConnectionGroup
		{
			// Null without a connection; empty for a stored null.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyCredentialConnectionGroup == null ? string.Empty : _splunkConnection.ProxyCredentialConnectionGroup; }
			set 
			{ 
				// Ordinal comparison decides whether to notify.
				if (_splunkConnection.ProxyCredentialConnectionGroup != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258064)); 
					_splunkConnection.ProxyCredentialConnectionGroup = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258064));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258125));
				}
			}
		}

		[Export ("proxyCredentialConnectionID")]
		public string ProxyCredentialConnectionID
		{
			// Same string fallback rules.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyCredentialConnectionID == null ? string.Empty : _splunkConnection.ProxyCredentialConnectionID; }
			set 
			{ 
				// Written verbatim when different.
				if (_splunkConnection.ProxyCredentialConnectionID != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258186)); 
					_splunkConnection.ProxyCredentialConnectionID = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258186));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258241));
				}
			}
		}

		[Export ("proxyCredentialDynamicDescription")]
		public string ProxyCredentialDynamicDescription
		{
			// String getter with null-to-empty mapping.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyCredentialDynamicDescription == null ? string.Empty : _splunkConnection.ProxyCredentialDynamicDescription; }
			set 
			{ 
				// Notifies once per actual change.
				if (_splunkConnection.ProxyCredentialDynamicDescription != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258296)); 
					_splunkConnection.ProxyCredentialDynamicDescription = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258296));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258363));
				}
			}
		}

		[Export ("proxyCredentialDynamicValue")]
		public string ProxyCredentialDynamicValue
		{
			// Null only without a connection.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyCredentialDynamicValue == null ? string.Empty : _splunkConnection.ProxyCredentialDynamicValue; }
			set 
			{ 
				// Guarded write with the standard order.
				if (_splunkConnection.ProxyCredentialDynamicValue != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258430)); 
					_splunkConnection.ProxyCredentialDynamicValue = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258430));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258485));
				}
			}
		}

		[Export ("proxyDomain")]
		public string ProxyDomain
		{
			// Standard string fallbacks.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyDomain == null ? string.Empty : _splunkConnection.ProxyDomain; }
			set 
			{ 
				// Unchanged text is ignored.
				if (_splunkConnection.ProxyDomain != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258540)); 
					_splunkConnection.ProxyDomain = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258540));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258563));
				}
			}
		}

		[Export ("proxyEnabled")]
		public bool ProxyEnabled
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.ProxyEnabled; }
			set 
			{ 
				// Only a flip runs will, write, did and the event.
				if (_splunkConnection.ProxyEnabled != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258586)); 
					_splunkConnection.ProxyEnabled = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258586));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258611));
				}
			}
		}

		[Export ("proxyExcludedList")]
		public string ProxyExcludedList
		{
			// Returned as a single string; no list parsing happens here.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyExcludedList == null ? string.Empty : _splunkConnection.ProxyExcludedList; }
			set 
			{ 
				// Any textual difference is stored and announced.
				if (_splunkConnection.ProxyExcludedList != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258636)); 
					_splunkConnection.ProxyExcludedList = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258636));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258671));
				}
			}
		}

		[Export ("proxyPassword")]
		public string ProxyPassword
		{
			// Empty for a stored null; null only when there is no connection.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyPassword == null ? string.Empty : _splunkConnection.ProxyPassword; }
			set 
			{ 
				// Stored as given after the inequality check.
				if (_splunkConnection.ProxyPassword != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(35062)); 
					_splunkConnection.ProxyPassword = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(35062));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258706));
				}
			}
		}

		[Export ("proxyPort")]
		public int ProxyPort
		{
			// 0 without a connection.
			get { return _splunkConnection == null ? 0 : _splunkConnection.ProxyPort; }
			set 
			{ 
				// No range validation: 0, 65535 or 70000 are all stored if they differ from the
				// current value.
				if (_splunkConnection.ProxyPort != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115292)); 
					_splunkConnection.ProxyPort = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115292));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258733));
				}
			}
		}

		[Export ("proxyPromptForCredentials")]
		public bool ProxyPromptForCredentials
		{
			// Boolean with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.ProxyPromptForCredentials; }
			set 
			{ 
				// Repeats are silent; flips notify.
				if (_splunkConnection.ProxyPromptForCredentials != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258752)); 
					_splunkConnection.ProxyPromptForCredentials = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258752));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258803));
				}
			}
		}

		[Export ("proxyUrl")]
		public string ProxyUrl
		{
			// Standard string fallback rules.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyUrl == null ? string.Empty : _splunkConnection.ProxyUrl; }
			set 
			{ 
				// An ordinal comparison guards the write.
				if (_splunkConnection.ProxyUrl != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258854)); 
					_splunkConnection.ProxyUrl = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258854));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258871));
				}
			}
		}

		[Export ("proxyUsername")]
		public string ProxyUsername
		{
			// Null only without a connection.
			get { return _splunkConnection == null ? null : _splunkConnection.ProxyUsername == null ? string.Empty : _splunkConnection.ProxyUsername; }
			set 
			{ 
				// Written and announced only on a change.
				if (_splunkConnection.ProxyUsername != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258888)); 
					_splunkConnection.ProxyUsername = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258888));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258915));
				}
			}
		}

		[Export ("regularExpression")]
		public string RegularExpression
		{
			// Returned as stored text; the pattern is not compiled or checked here.
			get { return _splunkConnection == null ? null : _splunkConnection.RegularExpression == null ? string.Empty : _splunkConnection.RegularExpression; }
			set 
			{ 
				// Even an invalid pattern is accepted and stored, since the setter only compares
				// strings.
				if (_splunkConnection.RegularExpression != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258942)); 
					_splunkConnection.RegularExpression = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258942));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(258977));
				}
			}
		}

		[Export ("resubmitTimeout")]
		public int ResubmitTimeout
		{
			// 0 fallback when there is no connection.
			get { return _splunkConnection == null ? 0 : _splunkConnection.ResubmitTimeout; }
			set 
			{ 
				// Stored unchanged, with no clamping or conversion.
				if (_splunkConnection.ResubmitTimeout != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259012)); 
					_splunkConnection.ResubmitTimeout = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259012));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259043));
				}
			}
		}

		[Export ("safeOTPKey")]
		public string SafeOTPKey
		{
			// Usual string fallbacks.
			get { return _splunkConnection == null ? null : _splunkConnection.SafeOTPKey == null ? string.Empty : _splunkConnection.SafeOTPKey; }
			set 
			{ 
				// Stored verbatim when different.
				if (_splunkConnection.SafeOTPKey != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259160)); 
					_splunkConnection.SafeOTPKey = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259160));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259181));
				}
			}
		}

		[Export ("safePassword")]
		public string SafePassword
		{
			// Empty string for null; null only without a connection.
			get { return _splunkConnection == null ? null : _splunkConnection.SafePassword == null ? string.Empty : _splunkConnection.SafePassword; }
			set 
			{ 
				// Notifies once per actual change.
				if (_splunkConnection.SafePassword != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115)); 
					_splunkConnection.SafePassword = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242140));
				}
			}
		}

		[Export ("safeProxyPassword")]
		public string SafeProxyPassword
		{
			// Same string fallback rules.
			get { return _splunkConnection == null ? null : _splunkConnection.SafeProxyPassword == null ? string.Empty : _splunkConnection.SafeProxyPassword; }
			set 
			{ 
				// Guarded write with the standard order.
				if (_splunkConnection.SafeProxyPassword != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259202)); 
					_splunkConnection.SafeProxyPassword = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259202));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259237));
				}
			}
		}

		[Export ("scriptErrorsSuppressed")]
		public bool ScriptErrorsSuppressed
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.ScriptErrorsSuppressed; }
			set 
			{ 
				// Only a flip notifies.
				if (_splunkConnection.ScriptErrorsSuppressed != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259272)); 
					_splunkConnection.ScriptErrorsSuppressed = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259272));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259317));
				}
			}
		}

		[Export ("showFavicon")]
		public bool ShowFavicon
		{
			// Boolean with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.ShowFavicon; }
			set 
			{ 
				// Equal assignments are ignored.
				if (_splunkConnection.ShowFavicon != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259362)); 
					_splunkConnection.ShowFavicon = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259362));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259385));
				}
			}
		}

		[Export ("showToolbar")]
		public bool ShowToolbar
		{
			// False when no connection is wrapped.
			get { return _splunkConnection == null ? false : _splunkConnection.ShowToolbar; }
			set 
			{ 
				// Standard guarded write.
				if (_splunkConnection.ShowToolbar != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259408)); 
					_splunkConnection.ShowToolbar = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259408));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259431));
				}
			}
		}

		[Export ("showUrl")]
		public bool ShowUrl
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.ShowUrl; }
			set 
			{ 
				// Flips notify; repeats do nothing.
				if (_splunkConnection.ShowUrl != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259454)); 
					_splunkConnection.ShowUrl = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259454));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259469));
				}
			}
		}

		[Export ("skipCredentialConfirmationBasicAuth")]
		public bool SkipCredentialConfirmationBasicAuth
		{
			// Boolean with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.SkipCredentialConfirmationBasicAuth; }
			set 
			{ 
				// Only an actual change runs the notification sequence.
				if (_splunkConnection.SkipCredentialConfirmationBasicAuth != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259484)); 
					_splunkConnection.SkipCredentialConfirmationBasicAuth = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259484));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259555));
				}
			}
		}

		[Export ("submitControlId")]
		public string SubmitControlId
		{
			// Usual string fallbacks.
			get { return _splunkConnection == null ? null : _splunkConnection.SubmitControlId == null ? string.Empty : _splunkConnection.SubmitControlId; }
			set 
			{ 
				// Written verbatim when the text differs.
				if (_splunkConnection.SubmitControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259626)); 
					_splunkConnection.SubmitControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259626));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259657));
				}
			}
		}

		[Export ("submitWithoutUserName")]
		public bool SubmitWithoutUserName
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.SubmitWithoutUserName; }
			set 
			{ 
				// Guarded write; repeats are silent.
				if (_splunkConnection.SubmitWithoutUserName != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259688)); 
					_splunkConnection.SubmitWithoutUserName = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259688));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259731));
				}
			}
		}

		[Export ("urlEncodeBasicAuthentication")]
		public bool UrlEncodeBasicAuthentication
		{
			// Boolean with a false fallback.
			get { return _splunkConnection == null ? false : _splunkConnection.UrlEncodeBasicAuthentication; }
			set 
			{ 
				// Only a change of value notifies.
				if (_splunkConnection.UrlEncodeBasicAuthentication != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259892)); 
					_splunkConnection.UrlEncodeBasicAuthentication = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259892));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(259949));
				}
			}
		}

		[Export ("useBasicAuthentication")]
		public bool UseBasicAuthentication
		{
			// False when no connection is wrapped.
			get { return _splunkConnection == null ? false : _splunkConnection.UseBasicAuthentication; }
			set 
			{ 
				// Standard flip-only notification.
				if (_splunkConnection.UseBasicAuthentication != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260006)); 
					_splunkConnection.UseBasicAuthentication = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260006));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260051));
				}
			}
		}

		[Export ("useRegularExpression")]
		public bool UseRegularExpression
		{
			// False without a connection.
			get { return _splunkConnection == null ? false : _splunkConnection.UseRegularExpression; }
			set 
			{ 
				// Notifies only when the flag actually changes.
				if (_splunkConnection.UseRegularExpression != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260096)); 
					_splunkConnection.UseRegularExpression = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260096));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260137));
				}
			}
		}

		[Export ("userName")]
		public string UserName
		{
			// Null only when there is no connection; a stored null reads as an empty string.
			get { return _splunkConnection == null ? null : _splunkConnection.UserName == null ? string.Empty : _splunkConnection.UserName; }
			set 
			{ 
				// Example: stored "a", assign "A" and the ordinal comparison sees a change, so "A"
				// is stored and notified.
				if (_splunkConnection.UserName != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674)); 
					_splunkConnection.UserName = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(81669));
				}
			}
		}

		[Export ("userNameControlId")]
		public string UserNameControlId
		{
			// Same string fallback rules.
			get { return _splunkConnection == null ? null : _splunkConnection.UserNameControlId == null ? string.Empty : _splunkConnection.UserNameControlId; }
			set 
			{ 
				// Guarded write with the will, write, did, event order.
				if (_splunkConnection.UserNameControlId != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260178)); 
					_splunkConnection.UserNameControlId = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260178));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260213));
				}
			}
		}

		[Export ("zoomFactor")]
		public int ZoomFactor
		{
			// 0 fallback, the same as a stored 0.
			get { return _splunkConnection == null ? 0 : _splunkConnection.ZoomFactor; }
			set 
			{ 
				// Stored as-is with no clamping; notifies only when the value differs.
				if (_splunkConnection.ZoomFactor != value) 
				{
					WillChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260248)); 
					_splunkConnection.ZoomFactor = value;
					DidChangeValue (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260248));
					OnPropertyChanged (A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(260269));
				}
			}
		}

		/// <summary>
		/// The Xamarin runtime uses this constructor to create a managed peer for an existing
		/// native object. Since no connection is passed in, it builds a default SplunkConnection so
		/// that setters have an object to write to.
		/// </summary>
		public SplunkConnectionModel (IntPtr handle) : base (handle)
		{
			// Without this assignment every setter on a runtime-created instance would throw on
			// the null field.
			_splunkConnection = new SplunkConnection ();
		}

		/// <summary>
		/// Used by code that already holds a connection, so that reads and writes go to that
		/// instance. Passing null leaves getters returning their fallbacks while every setter
		/// throws NullReferenceException.
		/// </summary>
		public SplunkConnectionModel (SplunkConnection splunkConnection)
		{
			// No base constructor is named here, so NSObject's parameterless constructor runs
			// implicitly before this assignment.
			_splunkConnection = splunkConnection;
		}
	}
}
