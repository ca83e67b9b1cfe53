/*
 * Tells the Foundation key-value observing runtime which property keys of this model it should not
 * announce by itself. The static method is exported under the Objective-C selector
 * automaticallyNotifiesObserversForKey:, so the runtime calls it with a key name. It answers false
 * when the key is in either of two key collections and true otherwise. For every key that gets
 * false, observers hear of changes only when the class raises the will-change and did-change
 * notifications itself.
 */
using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
namespace Client.Scaffolds
{
	public partial class DataSourceSettingsModel : NSObject
	{
		/// <summary>
		/// Keys that always opt out of automatic notification, each resolved once through
		/// EncodedStrings.Get when the type is initialized. Removing an entry turns automatic
		/// notification back on for that key. That can make observers receive duplicate
		/// notifications if the setter also raises them by hand.
		/// </summary>
		private static readonly string[] manuallyNotifiedKeys =
		{
			EncodedStrings.Get(154413), EncodedStrings.Get(337758), EncodedStrings.Get(337828), EncodedStrings.Get(154530),
			EncodedStrings.Get(337921), EncodedStrings.Get(154456), EncodedStrings.Get(154495), EncodedStrings.Get(338073),
			EncodedStrings.Get(154370), EncodedStrings.Get(338186), EncodedStrings.Get(61961), EncodedStrings.Get(338297),
			EncodedStrings.Get(338375), EncodedStrings.Get(149745), EncodedStrings.Get(338540), EncodedStrings.Get(62069),
			EncodedStrings.Get(62128), EncodedStrings.Get(62006), EncodedStrings.Get(338807), EncodedStrings.Get(154813),
			EncodedStrings.Get(154565), EncodedStrings.Get(154657), EncodedStrings.Get(338994), EncodedStrings.Get(149871),
			EncodedStrings.Get(244892), EncodedStrings.Get(244970), EncodedStrings.Get(245036), EncodedStrings.Get(61922),
			EncodedStrings.Get(339210), EncodedStrings.Get(61834), EncodedStrings.Get(339365), EncodedStrings.Get(339479),
			EncodedStrings.Get(339561), EncodedStrings.Get(339619), EncodedStrings.Get(292792), EncodedStrings.Get(339721),
			EncodedStrings.Get(155407), EncodedStrings.Get(156729), EncodedStrings.Get(339879), EncodedStrings.Get(339957),
			EncodedStrings.Get(340055), EncodedStrings.Get(340145), EncodedStrings.Get(340223), EncodedStrings.Get(340321),
			EncodedStrings.Get(340411), EncodedStrings.Get(246104), EncodedStrings.Get(340493), EncodedStrings.Get(340591),
			EncodedStrings.Get(340717), EncodedStrings.Get(340855), EncodedStrings.Get(340985), EncodedStrings.Get(341115),
			EncodedStrings.Get(341253), EncodedStrings.Get(246174), EncodedStrings.Get(155015), EncodedStrings.Get(341412),
			EncodedStrings.Get(341506), EncodedStrings.Get(156160), EncodedStrings.Get(341591), EncodedStrings.Get(341661),
			EncodedStrings.Get(341751), EncodedStrings.Get(154868), EncodedStrings.Get(341884), EncodedStrings.Get(154741),
			EncodedStrings.Get(342043), EncodedStrings.Get(342137), EncodedStrings.Get(154919), EncodedStrings.Get(61875),
			EncodedStrings.Get(149706), EncodedStrings.Get(154618), EncodedStrings.Get(154696), EncodedStrings.Get(342434),
			EncodedStrings.Get(61681), EncodedStrings.Get(154778), EncodedStrings.Get(61724), EncodedStrings.Get(61763),
			EncodedStrings.Get(342712), EncodedStrings.Get(156507), EncodedStrings.Get(342945), EncodedStrings.Get(156790),
			EncodedStrings.Get(343116), EncodedStrings.Get(343166), EncodedStrings.Get(343268), EncodedStrings.Get(343386),
			EncodedStrings.Get(343512), EncodedStrings.Get(155123), EncodedStrings.Get(155060), EncodedStrings.Get(343790),
			EncodedStrings.Get(154960), EncodedStrings.Get(343943), EncodedStrings.Get(344057), EncodedStrings.Get(344111),
			EncodedStrings.Get(149824), EncodedStrings.Get(344224), EncodedStrings.Get(344298), EncodedStrings.Get(156672),
			EncodedStrings.Get(292968), EncodedStrings.Get(344409), EncodedStrings.Get(156570), EncodedStrings.Get(156621),
			EncodedStrings.Get(344553), EncodedStrings.Get(344615), EncodedStrings.Get(344681), EncodedStrings.Get(344747),
			EncodedStrings.Get(344853), EncodedStrings.Get(344951), EncodedStrings.Get(345037), EncodedStrings.Get(345143),
			EncodedStrings.Get(345241), EncodedStrings.Get(155621), EncodedStrings.Get(345370), EncodedStrings.Get(61449),
			EncodedStrings.Get(155904), EncodedStrings.Get(155664), EncodedStrings.Get(345671), EncodedStrings.Get(345737),
			EncodedStrings.Get(345823), EncodedStrings.Get(345901), EncodedStrings.Get(345971), EncodedStrings.Get(346061),
			EncodedStrings.Get(346143), EncodedStrings.Get(346213), EncodedStrings.Get(346303), EncodedStrings.Get(346385),
			EncodedStrings.Get(146664), EncodedStrings.Get(146729), EncodedStrings.Get(346633), EncodedStrings.Get(346711),
			EncodedStrings.Get(346793), EncodedStrings.Get(346907), EncodedStrings.Get(346957), EncodedStrings.Get(347039),
			EncodedStrings.Get(323819), EncodedStrings.Get(347137), EncodedStrings.Get(80041), EncodedStrings.Get(347211),
			EncodedStrings.Get(323943), EncodedStrings.Get(324029), EncodedStrings.Get(153310), EncodedStrings.Get(347265)
		};

		/// <summary>
		/// Exported as a class method, so the runtime may ask once per key and reuse the answer.
		/// The result should stay stable for a given key.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// The null check comes first because calling Contains on a null collection would
			// throw. A null collection is then skipped and only the static array decides. Lookup
			// is an equality match on the whole key, so a key that differs only in letter case is
			// not matched.
			if (manualNotificationKeys != null && manualNotificationKeys.Contains(key))
			{
				return false;
			}
			
			// Enumerable.Contains scans the array from the start, so each lookup costs time in
			// proportion to the number of keys.
			if (manuallyNotifiedKeys.Contains(key))
			{
				return false;
			}
	
			// Any key in neither collection, such as a key the class never declared, keeps the
			// runtime's default automatic notification.
			return true;
		}
	}
}
