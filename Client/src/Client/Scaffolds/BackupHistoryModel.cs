/*
 * Wraps one backup history record as a key-value coding compliant NSObject for Cocoa bindings, and
 * also raises the .NET PropertyChanged event. Exported properties read through to the record. Each
 * setter brackets its write with WillChangeValue/DidChangeValue and then raises PropertyChanged,
 * because AutomaticallyNotifiesObserversForKey turns off automatic KVO for every settable key. The
 * Displayed* and Mode properties format record values as strings.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Scaffolds
{
    public class BackupHistoryModel : NSObject
    {
        /// <summary>
        /// Raised after the KVO notification, with the C# property name such as "EntryCount" rather
        /// than the exported camelCase key.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The local copy makes the null check and the call use the same delegate even if a
            // handler is removed in between.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Used when the Objective-C runtime creates the wrapper from a native handle, so an empty
        /// record is supplied and the setters never see a null record. BackupHistory is abstract in
        /// this version: the empty record is a FileBackupHistory.
        /// </summary>
        public BackupHistoryModel(NativeHandle handle) : base(handle)
        {
            backupHistory = new FileBackupHistory();
        }

        /// <summary>
        /// The wrapped record. It is null only after the protected parameterless constructor, and
        /// in that case the getters return defaults instead of throwing.
        /// </summary>
        protected BackupHistory backupHistory { get; set; }

        private readonly ConnectionEngine engine;

        /// <summary>
        /// Chains to NSObject's parameterless constructor, which creates a new native object for
        /// this wrapper; the engine is stored only here.
        /// </summary>
        public BackupHistoryModel(ConnectionEngine engine, BackupHistory backupHistory) {
            this.backupHistory = backupHistory;
            this.engine = engine;
        }

        /// <summary>
        /// Leaves the record null for a subclass to assign; the setters need a record to write to.
        /// </summary>
        protected BackupHistoryModel() {
        }

        [Export("entryCount")]
        public int EntryCount
        {
            get
            {
 				if (backupHistory == null) return default(int); 
				return backupHistory.EntryCount;
            }
            set
            {
                // Writing the same value returns before any notification. Automatic KVO is off for
                // this key, so the Will/Did pair below is the only thing KVO observers see.
                if (backupHistory.EntryCount == value)
                    return;

				WillChangeValue("entryCount");
                backupHistory.EntryCount = value;
                DidChangeValue("entryCount");
				
				OnPropertyChanged("EntryCount");
			}
        }

        [Export("iDString")]
        public string IDString
        {
            get
            {
 				// A missing record gives null, but a record whose ID is null gives an empty
 				// string.
 				if (backupHistory == null) return null; 
				if (backupHistory.IDString == null) return string.Empty; 
				return backupHistory.IDString;
            }
        }

        [Export("itemCount")]
        public int ItemCount
        {
            get
            {
 				if (backupHistory == null) return default(int); 
				return backupHistory.ItemCount;
            }
            set
            {
                if (backupHistory.ItemCount == value)
                    return;

				WillChangeValue("itemCount");
                backupHistory.ItemCount = value;
                DidChangeValue("itemCount");
				
				OnPropertyChanged("ItemCount");
			}
        }

        [Export("machineName")]
        public string MachineName
        {
            get
            {
 				if (backupHistory == null) return null; 
				if (backupHistory.MachineName == null) return string.Empty; 
				return backupHistory.MachineName;
            }
            set
            {
                // String == compares contents, so setting an equal string does nothing. Assigning
                // null stores null, which the getter then reports as an empty string.
                if (backupHistory.MachineName == value)
                    return;

				WillChangeValue("machineName");
                backupHistory.MachineName = value;
                DidChangeValue("machineName");
				
				OnPropertyChanged("MachineName");
			}
        }

        [Export("manualBackup")]
        public bool ManualBackup
        {
            get
            {
 				if (backupHistory == null) return default(bool); 
				return backupHistory.ManualBackup;
            }
            set
            {
                if (backupHistory.ManualBackup == value)
                    return;

				WillChangeValue("manualBackup");
                backupHistory.ManualBackup = value;
                DidChangeValue("manualBackup");
				
				OnPropertyChanged("ManualBackup");
			}
        }

        [Export("note")]
        public string Note
        {
            get
            {
 				if (backupHistory == null) return null; 
				if (backupHistory.Note == null) return string.Empty; 
				return backupHistory.Note;
            }
            set
            {
                if (backupHistory.Note == value)
                    return;

				WillChangeValue("note");
                backupHistory.Note = value;
                DidChangeValue("note");
				
				OnPropertyChanged("Note");
			}
        }

        [Export("star")]
        public bool Star
        {
            get
            {
 				if (backupHistory == null) return default(bool); 
				return backupHistory.Star;
            }
            set
            {
                if (backupHistory.Star == value)
                    return;

				WillChangeValue("star");
                backupHistory.Star = value;
                DidChangeValue("star");
				
				OnPropertyChanged("Star");
			}
        }

        [Export("userName")]
        public string UserName
        {
            get
            {
 				if (backupHistory == null) return null; 
				if (backupHistory.UserName == null) return string.Empty; 
				return backupHistory.UserName;
            }
            set
            {
                if (backupHistory.UserName == value)
                    return;

				WillChangeValue("userName");
                backupHistory.UserName = value;
                DidChangeValue("userName");
				
				OnPropertyChanged("UserName");
			}
        }

        // NOTE: auto disable notifications for some properties to prevent extra calls to NotifyProperty changes,
		// it is a problem that happens with large databases with many objects as the process can become very slow
        // Warning, if the property in not in the list, it means it will notify changes,
        // you should add and investigate the performance afterwards.
        static readonly string[] KeysIgnoringAutoNotification = {
            nameof(EntryCount),
            nameof(ItemCount),
            nameof(MachineName),
            nameof(ManualBackup),
            nameof(Note),
            nameof(Star),
            nameof(UserName),
		};

		/// <summary>
		/// Class-level KVO hook: returns false for the settable keys, whose setters notify by hand,
		/// and true for every other key.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// The list holds nameof names matched case-sensitively, so it catches "EntryCount" but
			// not the exported key "entryCount", which the switch below handles. Example:
			// "displayedDate" matches neither and returns true.
			if (KeysIgnoringAutoNotification != null &&
				Array.Exists(KeysIgnoringAutoNotification, (obj) => string.Equals(obj, key)))
			{
				return false;
			}

			switch (key)
			{
				case "entryCount":
				case "itemCount":
				case "machineName":
				case "manualBackup":
				case "note":
				case "star":
				case "userName":
					return false;
				default:
					return true;
			}
		}

        [Export("displayedDate")]
        public string DisplayedDate
        {
            get
            {
                // Converts the stored time to local time and formats it with the current culture's
                // short date pattern. This getter has no null check, so it needs a record.
                return backupHistory.UtcDate.ToLocalTime().ToShortDateString();
            }
        }

        [Export("displayedEntryCount")]
        public string DisplayedEntryCount
        {
            get
            {
                // Reads through the EntryCount getter, so a missing record shows "0". Invariant
                // culture keeps the digits independent of the locale; for example, 1500 gives
                // "1500".
                return EntryCount.ToString(CultureInfo.InvariantCulture);
            }
        }

        [Export("displayedItemCount")]
        public string DisplayedItemCount
        {
            get
            {
                return ItemCount.ToString(CultureInfo.InvariantCulture);
            }
        }

        [Export("mode")]
        public string Mode
        {
            get
            {
                // A missing record reads as false, so it shows the automatic label.
                return ManualBackup ? UIResources.lblManual : UIResources.lblAutomatic;
            }
        }
    }
}
