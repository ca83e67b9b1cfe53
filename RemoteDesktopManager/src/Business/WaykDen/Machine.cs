/*
 * Holds one machine entry with its id, names, group, connection state and last-seen time, all
 * fixed at construction through private setters. The raw user-agent string is parsed once into a
 * UserAgent, from which OS and Version are read. Equality and hashing depend only on Id, so two
 * instances with the same Id count as the same machine in sets and dictionaries.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.WaykDen
{
    public class Machine
    {
        string _displayName;
        bool _connected;
        string _denId;
        Guid _groupId;
        Guid _id;
        DateTime _lastSeenUtc;
        string _name;
        UserAgent _userAgent;

        public Machine(Guid id, string name, string displayName, string userAgent, string denId, Guid groupId, bool connected, DateTime lastSeenUtc)
        {
            Id = id;
            Name = name;
            DisplayName = displayName;
            // Parsed here so OS and Version can read its groups; if the string doesn't match the
            // expected pattern, both of those properties return null.
            UserAgent = new UserAgent(userAgent);
            DenId = denId;
            GroupId = groupId;
            Connected = connected;
            LastSeenUtc = lastSeenUtc;
        }

        public bool Connected
        {
            get
            {
                return _connected;
            }

            private set
            {
                _connected = value;
            }
        }

        public string DenId
        {
            get
            {
                return _denId;
            }

            private set
            {
                _denId = value;
            }
        }

        public string DisplayName
        {
            get
            {
                // A null display name falls back to Name; an empty string is returned as is and is
                // not replaced.
                return _displayName ?? Name;
            }

            private set
            {
                _displayName = value;
            }
        }

        public Guid GroupId
        {
            get
            {
                return _groupId;
            }

            private set
            {
                _groupId = value;
            }
        }

        public Guid Id
        {
            get
            {
                return _id;
            }

            private set
            {
                _id = value;
            }
        }

        public DateTime LastSeen
        {
            get
            {
                // Derived on every read from LastSeenUtc through ToLocalTime; no local time is
                // stored.
                return LastSeenUtc.ToLocalTime();
            }
        }

        public DateTime LastSeenUtc
        {
            get
            {
                return _lastSeenUtc;
            }

            private set
            {
                _lastSeenUtc = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            private set
            {
                _name = value;
            }
        }

        public string OS
        {
            get
            {
                return UserAgent?.OSVersion;
            }
        }

        public UserAgent UserAgent
        {
            get
            {
                return _userAgent;
            }

            private set
            {
                _userAgent = value;
            }
        }

        public string Version
        {
            get
            {
                return UserAgent?.WaykVersion;
            }
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a Machine becomes null through the as cast and compares
            // unequal.
            return Equals(obj as Machine);
        }

        public bool Equals(Machine machine)
        {
            if (machine == null)
            {
                return false;
            }

            return (machine.Id == Id);
        }

        public override int GetHashCode()
        {
            // Hashes only Id, which keeps it consistent with Equals.
            return Id.GetHashCode();
        }
    }
}
