using System;
using Foundation;

namespace Client.Scaffolds
{
    
    public partial class TerminalConnectionMacModel : NSObject
    {
		#region Properties
		
		/// <summary>
		/// Cocoa asks this per key before sending automatic KVO notifications.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {			//if you need a property to not have to be included in automaticallyNotifiesObserversForKey, add it here
			// Listed keys return false, so their setters must call WillChangeValue and
			// DidChangeValue themselves.
			string[] nogenkeys = { "NeedReconnection", "Connections", "TerminalConnectionLineItems" };
			if (nogenkeys != null && Array.Exists(nogenkeys, element => element == key))
				return false;
			switch(key)
			{
			default:
                return true;
			}
		}
		#endregion	
	}
}
