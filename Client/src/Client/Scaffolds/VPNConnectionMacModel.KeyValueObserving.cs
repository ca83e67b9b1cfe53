/*
 * Tells the Objective-C key-value observing runtime which keys of this model get no automatic
 * change notifications, so observers of those keys hear of changes only when the class raises the
 * change calls itself. A key opts out if it is in the static collection
 * c1d497cd77c2d240a42dbb1cc2805da05 or matches a name in the switch, and other keys keep automatic
 * notifications.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.Utils.Mac;

namespace Client.Scaffolds
{
    public partial class VPNConnectionMacModel: NSObject
    {
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The null check lets that collection be unset, in which case only the switch decides.
            if (c1d497cd77c2d240a42dbb1cc2805da05 != null)
            {
                if (c1d497cd77c2d240a42dbb1cc2805da05.Contains(key))
                {
                    return false;
                }
            }

            // Matching is ordinal and case-sensitive, so "Domain" and "domain" need separate
            // cases, while "DOMAIN" would fall to the default and return true.
            switch (key)
            {
                case "Domain":
                    return false;
                case "VpnType":
                    return false;
                case "IsValid":
                    return false;
                case "Session":
                    return false;
                case "HostProtection":
                    return false;
                case "IsInAutoReconnect":
                    return false;
                case "WaitForFinalDisconnect":
                    return false;
                case "InitDate":
                    return false;
                case "SessionName":
                    return false;
                case "VpnEntryMVC":
                    return false;
                case "Entry":
                    return false;
                case "DisplayName":
                    return false;
                case "DisplayHost":
                    return false;
                case "DisplayPort":
                    return false;
                case "DisplayPrivateKey":
                    return false;
                case "DisplayPreKey":
                    return false;
                case "DisplayPresharedKey":
                    return false;
                case "DisplaySecretKey":
                    return false;
                case "DisplayDomain":
                    return false;
                case "DisplayUsername":
                    return false;
                case "DisplayPassword":
                    return false;
                case "DisplayDescription":
                    return false;
                case "Host":
                    return false;
                case "Port":
                    return false;
                case "domain":
                    return false;
                // Unlisted keys keep automatic notifications, for example "Name" when it is absent
                // from the collection.
                default:
                    return true;
            }
        }
    }
}
