/*
 * Exposes a set of option values to Cocoa key-value coding and bindings by forwarding each
 * exported property to the options object held in c243c40e8506061110f9ed0179cedfe3e, which every
 * getter and setter here reads and writes. Each getter falls back to a default when that field is
 * null: null for text, false for flags, 0 for numbers. A present object's null text is read back
 * as String.Empty. Each setter does nothing when the value is unchanged. Otherwise it wraps the
 * assignment in WillChangeValue and DidChangeValue under the exported key, then calls
 * OnPropertyChanged with the C# property name.
 */
using AppKit;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// The Export string is the key that bindings and key-value coding use, and the setter
        /// passes the same string to WillChangeValue and DidChangeValue; if the two ever differ,
        /// observers of copyOptionResolveVariables stop hearing about changes.
        /// </summary>
        [Export("copyOptionResolveVariables")]
        public bool CopyOptionResolveVariables
        {
            // With no options object held this reads as false, so an unset field and a stored
            // false look the same to a bound checkbox.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.CopyOptionResolveVariables; }
            set
            {
                // The equality check makes writing the current value a no-op: setting true over a
                // stored true raises neither KVO notifications nor OnPropertyChanged.
                if (c243c40e8506061110f9ed0179cedfe3e.CopyOptionResolveVariables != value)
                {
                    // WillChangeValue has to come before the assignment so observers that ask for
                    // the prior value still get it; DidChangeValue after it delivers the new one.
                    this.WillChangeValue("copyOptionResolveVariables");
                    c243c40e8506061110f9ed0179cedfe3e.CopyOptionResolveVariables = value;
                    this.DidChangeValue("copyOptionResolveVariables");

                    // Called last, and with the C# name CopyOptionResolveVariables rather than the
                    // lower-camel exported key, so its listeners match on the .NET property name.
                    this.OnPropertyChanged("CopyOptionResolveVariables");
                }
            }
        }

        [Export("currentLanguage")]
        public string CurrentLanguage
        {
            // The ?? binds tighter than the conditional, so it applies only to the property read:
            // a null options object yields null, while a present object whose CurrentLanguage is
            // null yields String.Empty.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.CurrentLanguage ?? String.Empty; }
            set
            {
                // Because the getter turns a stored null into "", a binding that writes back ""
                // finds null != "" true, stores "" and fires all three notifications once; later
                // writes of "" are no-ops.
                if (c243c40e8506061110f9ed0179cedfe3e.CurrentLanguage != value)
                {
                    this.WillChangeValue("currentLanguage");
                    c243c40e8506061110f9ed0179cedfe3e.CurrentLanguage = value;
                    this.DidChangeValue("currentLanguage");

                    this.OnPropertyChanged("CurrentLanguage");
                }
            }
        }

        [Export("customSettings")]
        public string CustomSettings
        {
            // Apart from the null-to-empty substitution, the stored text comes back exactly as it
            // was written.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.CustomSettings ?? String.Empty; }
            set
            {
                // String != compares characters, not references, so assigning a new string
                // instance with the same content counts as unchanged and notifies nobody.
                if (c243c40e8506061110f9ed0179cedfe3e.CustomSettings != value)
                {
                    this.WillChangeValue("customSettings");
                    c243c40e8506061110f9ed0179cedfe3e.CustomSettings = value;
                    this.DidChangeValue("customSettings");

                    this.OnPropertyChanged("CustomSettings");
                }
            }
        }

        [Export("damewareInstallationPath")]
        public string DamewareInstallationPath
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DamewareInstallationPath ?? String.Empty; }
            set
            {
                // Assigning null is accepted and stored as null; the getter then reports it as an
                // empty string, not as null.
                if (c243c40e8506061110f9ed0179cedfe3e.DamewareInstallationPath != value)
                {
                    this.WillChangeValue("damewareInstallationPath");
                    c243c40e8506061110f9ed0179cedfe3e.DamewareInstallationPath = value;
                    this.DidChangeValue("damewareInstallationPath");

                    this.OnPropertyChanged("DamewareInstallationPath");
                }
            }
        }

        [Export("debugLevel")]
        public int DebugLevel
        {
            // A null options object yields 0, the same as a stored 0, so this getter cannot tell
            // the two apart.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? 0 : c243c40e8506061110f9ed0179cedfe3e.DebugLevel; }
            set
            {
                // No range is enforced: any int, such as -1 or int.MaxValue, is stored as given
                // once it differs from the current value.
                if (c243c40e8506061110f9ed0179cedfe3e.DebugLevel != value)
                {
                    this.WillChangeValue("debugLevel");
                    c243c40e8506061110f9ed0179cedfe3e.DebugLevel = value;
                    this.DidChangeValue("debugLevel");

                    this.OnPropertyChanged("DebugLevel");
                }
            }
        }

        [Export("defaultCertificateCommonName")]
        public string DefaultCertificateCommonName
        {
            // No trimming or format check happens here, so leading or trailing spaces in the name
            // are stored and read back unchanged.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultCertificateCommonName ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultCertificateCommonName != value)
                {
                    this.WillChangeValue("defaultCertificateCommonName");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultCertificateCommonName = value;
                    this.DidChangeValue("defaultCertificateCommonName");

                    this.OnPropertyChanged("DefaultCertificateCommonName");
                }
            }
        }

        [Export("defaultImagePath")]
        public string DefaultImagePath
        {
            // An empty result can mean a stored empty path or a stored null; only a missing
            // options object yields null.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultImagePath ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultImagePath != value)
                {
                    this.WillChangeValue("defaultImagePath");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultImagePath = value;
                    this.DidChangeValue("defaultImagePath");

                    this.OnPropertyChanged("DefaultImagePath");
                }
            }
        }

        [Export("defaultMailToBody")]
        public string DefaultMailToBody
        {
            // Multi-line text passes through as one string; line breaks are neither added nor
            // removed here.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultMailToBody ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultMailToBody != value)
                {
                    this.WillChangeValue("defaultMailToBody");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultMailToBody = value;
                    this.DidChangeValue("defaultMailToBody");

                    this.OnPropertyChanged("DefaultMailToBody");
                }
            }
        }

        [Export("defaultMailToSubject")]
        public string DefaultMailToSubject
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultMailToSubject ?? String.Empty; }
            set
            {
                // The comparison is ordinal and case-sensitive: changing "Report" to "report"
                // counts as a change and notifies observers.
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultMailToSubject != value)
                {
                    this.WillChangeValue("defaultMailToSubject");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultMailToSubject = value;
                    this.DidChangeValue("defaultMailToSubject");

                    this.OnPropertyChanged("DefaultMailToSubject");
                }
            }
        }

        [Export("defaultMD5Hash")]
        public string DefaultMD5Hash
        {
            // Kept as plain text; nothing here hashes the value or checks its length, so any
            // string can be stored.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultMD5Hash ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultMD5Hash != value)
                {
                    this.WillChangeValue("defaultMD5Hash");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultMD5Hash = value;
                    this.DidChangeValue("defaultMD5Hash");

                    this.OnPropertyChanged("DefaultMD5Hash");
                }
            }
        }

        [Export("defaultOpenEmbedded")]
        public bool DefaultOpenEmbedded
        {
            // Reads false both for a stored false and for a missing options object.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DefaultOpenEmbedded; }
            set
            {
                // Turning false to true passes this check once; writing true again leaves
                // observers untouched.
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultOpenEmbedded != value)
                {
                    this.WillChangeValue("defaultOpenEmbedded");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultOpenEmbedded = value;
                    this.DidChangeValue("defaultOpenEmbedded");

                    this.OnPropertyChanged("DefaultOpenEmbedded");
                }
            }
        }

        [Export("defaultPlayList")]
        public string DefaultPlayList
        {
            // Like the other text options, this is null only when the options object is absent;
            // otherwise the ?? guarantees a non-null string.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultPlayList ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultPlayList != value)
                {
                    this.WillChangeValue("defaultPlayList");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultPlayList = value;
                    this.DidChangeValue("defaultPlayList");

                    this.OnPropertyChanged("DefaultPlayList");
                }
            }
        }

        [Export("defaultSaveAsDocumentPath")]
        public string DefaultSaveAsDocumentPath
        {
            // The path is stored as written; nothing here checks that it exists or normalises
            // separators.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultSaveAsDocumentPath ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultSaveAsDocumentPath != value)
                {
                    this.WillChangeValue("defaultSaveAsDocumentPath");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultSaveAsDocumentPath = value;
                    this.DidChangeValue("defaultSaveAsDocumentPath");

                    this.OnPropertyChanged("DefaultSaveAsDocumentPath");
                }
            }
        }

        [Export("defaultScreenShotFolder")]
        public string DefaultScreenShotFolder
        {
            // A value naming a folder that does not exist is still stored; nothing here creates or
            // verifies the folder.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultScreenShotFolder ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultScreenShotFolder != value)
                {
                    this.WillChangeValue("defaultScreenShotFolder");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultScreenShotFolder = value;
                    this.DidChangeValue("defaultScreenShotFolder");

                    this.OnPropertyChanged("DefaultScreenShotFolder");
                }
            }
        }

        [Export("defaultTemplatePath")]
        public string DefaultTemplatePath
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DefaultTemplatePath ?? String.Empty; }
            set
            {
                // Bindings observing defaultTemplatePath learn of a change only through this
                // branch, so a value written straight to the options object bypasses every
                // notification.
                if (c243c40e8506061110f9ed0179cedfe3e.DefaultTemplatePath != value)
                {
                    this.WillChangeValue("defaultTemplatePath");
                    c243c40e8506061110f9ed0179cedfe3e.DefaultTemplatePath = value;
                    this.DidChangeValue("defaultTemplatePath");

                    this.OnPropertyChanged("DefaultTemplatePath");
                }
            }
        }

        [Export("detailsRefreshDelay")]
        public int DetailsRefreshDelay
        {
            // The number comes back untouched, with no unit conversion; 0 is also returned when no
            // options object is held.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? 0 : c243c40e8506061110f9ed0179cedfe3e.DetailsRefreshDelay; }
            set
            {
                // Setting 500 over a stored 250 notifies once; a repeat write of 500 does nothing.
                if (c243c40e8506061110f9ed0179cedfe3e.DetailsRefreshDelay != value)
                {
                    this.WillChangeValue("detailsRefreshDelay");
                    c243c40e8506061110f9ed0179cedfe3e.DetailsRefreshDelay = value;
                    this.DidChangeValue("detailsRefreshDelay");

                    this.OnPropertyChanged("DetailsRefreshDelay");
                }
            }
        }

        [Export("daldevelAccountApplicationPassword")]
        public string DaldevelAccountApplicationPassword
        {
            // Returned exactly as stored; a null value on a present options object reads as an
            // empty string, the same as a stored empty one.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountApplicationPassword ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountApplicationPassword != value)
                {
                    this.WillChangeValue("daldevelAccountApplicationPassword");
                    c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountApplicationPassword = value;
                    this.DidChangeValue("daldevelAccountApplicationPassword");

                    this.OnPropertyChanged("DaldevelAccountApplicationPassword");
                }
            }
        }

        [Export("daldevelAccountConnectionTimeout")]
        public int DaldevelAccountConnectionTimeout
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? 0 : c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountConnectionTimeout; }
            set
            {
                // Zero or negative timeouts are stored without adjustment; interpreting them is
                // left to whatever reads the options object.
                if (c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountConnectionTimeout != value)
                {
                    this.WillChangeValue("daldevelAccountConnectionTimeout");
                    c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountConnectionTimeout = value;
                    this.DidChangeValue("daldevelAccountConnectionTimeout");

                    this.OnPropertyChanged("DaldevelAccountConnectionTimeout");
                }
            }
        }

        [Export("daldevelAccountUsername")]
        public string DaldevelAccountUsername
        {
            // A user name of "" and an unset user name read the same through this getter.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountUsername ?? String.Empty; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountUsername != value)
                {
                    this.WillChangeValue("daldevelAccountUsername");
                    c243c40e8506061110f9ed0179cedfe3e.DaldevelAccountUsername = value;
                    this.DidChangeValue("daldevelAccountUsername");

                    this.OnPropertyChanged("DaldevelAccountUsername");
                }
            }
        }     

        [Export("disableAllEvents")] 
        public bool DisableAllEvents
        {
            // Key-value coding boxes this bool as an NSNumber, which lets a checkbox value binding
            // point straight at disableAllEvents.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableAllEvents; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableAllEvents != value)
                {
                    this.WillChangeValue("disableAllEvents");
                    c243c40e8506061110f9ed0179cedfe3e.DisableAllEvents = value;
                    this.DidChangeValue("disableAllEvents");

                    this.OnPropertyChanged("DisableAllEvents");
                }
            }
        }

        [Export("disableAnalytics")] 
        public bool DisableAnalytics 
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableAnalytics; }
            set
            {
                // Only a real flip of the flag, false to true or true to false, reaches the
                // notification calls below.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableAnalytics != value)
                {
                    this.WillChangeValue("disableAnalytics");
                    c243c40e8506061110f9ed0179cedfe3e.DisableAnalytics = value;
                    this.DidChangeValue("disableAnalytics");

                    this.OnPropertyChanged("DisableAnalytics");
                }
            }
        }

        [Export("disableAppleScript")] 
        public bool DisableAppleScript
        {
            // The exported key disableAppleScript and the C# name DisableAppleScript differ only
            // in the first letter; KVO calls use the former and OnPropertyChanged the latter.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableAppleScript; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableAppleScript != value)
                {
                    this.WillChangeValue("disableAppleScript");
                    c243c40e8506061110f9ed0179cedfe3e.DisableAppleScript = value;
                    this.DidChangeValue("disableAppleScript");

                    this.OnPropertyChanged("DisableAppleScript");
                }
            }
        }

        [Export("disableAutoUpdate")] 
        public bool DisableAutoUpdate
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableAutoUpdate; }
            set
            {
                // The three notifications run in a fixed order on each change: will-change, store,
                // did-change, then OnPropertyChanged.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableAutoUpdate != value)
                {
                    this.WillChangeValue("disableAutoUpdate");
                    c243c40e8506061110f9ed0179cedfe3e.DisableAutoUpdate = value;
                    this.DidChangeValue("disableAutoUpdate");

                    this.OnPropertyChanged("DisableAutoUpdate");
                }
            }
        }

        [Export("disableBackgroundRefresh")] 
        public bool DisableBackgroundRefresh
        {
            // Default false when no options object is held, matching an explicitly stored false.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableBackgroundRefresh; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableBackgroundRefresh != value)
                {
                    this.WillChangeValue("disableBackgroundRefresh");
                    c243c40e8506061110f9ed0179cedfe3e.DisableBackgroundRefresh = value;
                    this.DidChangeValue("disableBackgroundRefresh");

                    this.OnPropertyChanged("DisableBackgroundRefresh");
                }
            }
        }

        [Export("disableCustomImages")] 
        public bool DisableCustomImages
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableCustomImages; }
            set
            {
                // Observers registered for disableCustomImages see the old value during
                // WillChangeValue and the new one after DidChangeValue.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableCustomImages != value)
                {
                    this.WillChangeValue("disableCustomImages");
                    c243c40e8506061110f9ed0179cedfe3e.DisableCustomImages = value;
                    this.DidChangeValue("disableCustomImages");

                    this.OnPropertyChanged("DisableCustomImages");
                }
            }
        }

        [Export("disableDragAndDrop")] 
        public bool DisableDragAndDrop
        {
            // As with every flag here, a missing options object reads as false rather than raising
            // an error.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableDragAndDrop; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableDragAndDrop != value)
                {
                    this.WillChangeValue("disableDragAndDrop");
                    c243c40e8506061110f9ed0179cedfe3e.DisableDragAndDrop = value;
                    this.DidChangeValue("disableDragAndDrop");

                    this.OnPropertyChanged("DisableDragAndDrop");
                }
            }
        }

        [Export("disableEmbedded32ShellExecute")] 
        public bool DisableEmbedded32ShellExecute
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableEmbedded32ShellExecute; }
            set
            {
                // Writing the same value twice in a row produces at most one set of notifications,
                // for the first write only.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableEmbedded32ShellExecute != value)
                {
                    this.WillChangeValue("disableEmbedded32ShellExecute");
                    c243c40e8506061110f9ed0179cedfe3e.DisableEmbedded32ShellExecute = value;
                    this.DidChangeValue("disableEmbedded32ShellExecute");

                    this.OnPropertyChanged("DisableEmbedded32ShellExecute");
                }
            }
        }

        [Export("disableEmbeddedRDPErrorMessage")] 
        public bool DisableEmbeddedRDPErrorMessage
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableEmbeddedRDPErrorMessage; }
            set
            {
                // If the assignment threw, DidChangeValue and OnPropertyChanged would be skipped
                // after WillChangeValue had already run, leaving observers mid-change.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableEmbeddedRDPErrorMessage != value)
                {
                    this.WillChangeValue("disableEmbeddedRDPErrorMessage");
                    c243c40e8506061110f9ed0179cedfe3e.DisableEmbeddedRDPErrorMessage = value;
                    this.DidChangeValue("disableEmbeddedRDPErrorMessage");

                    this.OnPropertyChanged("DisableEmbeddedRDPErrorMessage");
                }
            }
        }

        [Export("disableEscapeCloseHotKey")] 
        public bool DisableEscapeCloseHotKey
        {
            // A null options object reads as false; a real change raises will-change, did-change
            // and OnPropertyChanged under disableEscapeCloseHotKey and DisableEscapeCloseHotKey.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.DisableEscapeCloseHotKey; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableEscapeCloseHotKey != value)
                {
                    this.WillChangeValue("disableEscapeCloseHotKey");
                    c243c40e8506061110f9ed0179cedfe3e.DisableEscapeCloseHotKey = value;
                    this.DidChangeValue("disableEscapeCloseHotKey");

                    this.OnPropertyChanged("DisableEscapeCloseHotKey");
                }
            }
        }
    }
}
