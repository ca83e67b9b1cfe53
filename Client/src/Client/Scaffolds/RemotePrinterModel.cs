/*
 * Wraps one RemotePrinter business record so that Cocoa key-value coding, observing and bindings,
 * and .NET PropertyChanged subscribers, can read and edit its fields through one object. Reads
 * turn a missing record into 0, false or null, and a missing string field into an empty string.
 * Writes compare with the stored value, bracket the store with WillChangeValue and DidChangeValue
 * under the exported key, and then raise PropertyChanged under the C# name.
 * AutomaticallyNotifiesObserversForKey lists each exported key so that Cocoa adds no notifications
 * of its own. Every member works on the record reference, which may be shared with whoever
 * supplied it and must be set before any setter runs.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Client.Scaffolds
{
    /// <summary>
    /// Exposes one RemotePrinter record to Cocoa bindings. Each Export key is a KVC property whose
    /// setter sends manual KVO notifications and then PropertyChanged. Numeric and boolean values
    /// reach Objective-C callers of valueForKey: boxed as NSNumber.
    /// </summary>
    public class RemotePrinterModel : NSObject, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// The runtime uses this constructor when it needs a managed peer for an existing native
        /// instance. A fresh RemotePrinter is created so the setters have a record to write into on
        /// such an instance.
        /// </summary>
        public RemotePrinterModel(IntPtr handle) : base(handle) {
            // Only this model holds the new record. Values written on such an instance are visible
            // elsewhere only through the RemotePrinter property. Every getter on it finds a record
            // and never takes its null branch.
            _remotePrinter = new RemotePrinter();
        }


        /// <summary>
        /// The record is kept by reference. Setters write straight into the caller's RemotePrinter,
        /// so anyone else holding it sees the edits. Changes made directly on that record raise no
        /// notification here. Getters accept a null record and return defaults, but setters require
        /// a non-null one.
        /// </summary>
        public RemotePrinterModel(RemotePrinter remotePrinter) {
            // No copy is made and null is not rejected. With null, every getter takes its default
            // branch. The first setter call throws NullReferenceException while it reads the old
            // value, which happens before WillChangeValue runs, so no KVO change is left open.
            _remotePrinter = remotePrinter;
        }

        #endregion

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// This fires after the KVO notifications for the same change and uses the C# member name,
        /// not the exported key.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The method is protected so subclasses can raise the event too. The name is passed on
        /// unchecked and nothing ties it to a real property, so a misspelt name reaches subscribers
        /// as written and matches no handler that expects the right one.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // The delegate is copied into a local first, so a subscriber removed on another thread
            // after the null check cannot turn the call into a null invocation.
            var handler = PropertyChanged;

            // Handlers run synchronously on the setter's thread, in subscription order, with this
            // model as sender. If one handler throws, the setter exits after the record and KVO
            // observers already hold the new value, and the handlers after it are not called.
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        #endregion


        /// <summary>
        /// Cocoa asks the class this before it wraps a key's setter with its own change
        /// notifications. Every setter below already brackets its write with WillChangeValue and
        /// DidChangeValue, so any exported key answered with true here would reach observers twice
        /// per change. The Export attribute registers the method under the Objective-C selector
        /// Cocoa looks up, and new hides the inherited NSObject version on the C# side.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public new static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Keys held in _affectedKeys opt out before the switch is consulted. When the field
            // holds no array the check is skipped and the switch alone decides.
            var affectedValue = _affectedKeys;

            // Contains is the LINQ extension from System.Linq and uses default string equality, so
            // an entry must match the exact spelling Cocoa passes in, the same rule the switch
            // below keeps.
            if (affectedValue != null)
                if (affectedValue.Contains(key))
                    return false;

            // This list must name every key exported by a property of this class, spelled exactly
            // as in its Export attribute, because the string comparison is case-sensitive:
            // "pNPDeviceID" and "remotePrinterDefault" match only in that exact form. A new
            // property needs its key added here as well as the manual notification calls in its
            // setter.
            switch (key)
            {
                // The cases follow the same order as the properties below, which makes it
                // practical to check the two lists against each other when a key is added, renamed
                // or removed. A null key matches no case and falls through to the final return
                // true.
                case "attributes":
                case "availability":
                case "averagePagesPerMinute":
                case "caption":
                case "comment":
                case "configManagerErrorCode":
                case "configManagerUserConfig":
                case "creationClassName":
                case "currentCharSet":
                case "currentLanguage":
                case "currentMimeType":
                case "currentNaturalLanguage":
                case "currentPaperType":
                // Listing "default" here instead would switch off automatic notification for a key
                // that no property exports. It would also leave remotePrinterDefault with Cocoa's
                // automatic notification on top of the setter's manual one, so observers would be
                // told twice.
                case "remotePrinterDefault":
                case "defaultCopies":
                case "defaultLanguage":
                case "defaultMimeType":
                case "defaultNumberUp":
                case "defaultPaperType":
                case "defaultPriority":
                // NSObject also answers the description selector. Listing it here means the manual
                // calls in the RemotePrinterDescription setter are the only notifications
                // observers of this key receive.
                case "description":
                case "detectedErrorState":
                case "deviceID":
                case "direct":
                case "doCompleteFirst":
                case "driverName":
                case "enableBIDI":
                case "enableDevQueryPrint":
                case "errorCleared":
                case "errorDescription":
                case "extendedDetectedErrorState":
                case "extendedPrinterStatus":
                case "hidden":
                case "horizontalResolution":
                case "jobCountSinceLastReset":
                case "keepPrintedJobs":
                case "lastErrorCode":
                case "local":
                case "location":
                case "markingTechnology":
                case "maxCopies":
                case "maxNumberUp":
                case "name":
                case "network":
                case "parameters":
                case "pNPDeviceID":
                case "portName":
                case "powerManagementSupported":
                case "printerState":
                case "printerStatus":
                case "printJobDataType":
                case "printProcessor":
                case "priority":
                case "published":
                case "queued":
                case "rawOnly":
                case "separatorFile":
                case "serverName":
                case "shared":
                case "shareName":
                case "spoolEnabled":
                case "status":
                case "statusInfo":
                case "systemCreationClassName":
                case "systemName":
                case "verticalResolution":
                // The stacked labels share the single return below. C# allows this only because no
                // statements sit between the labels.
                case "workOffline":
                    // Returning false leaves notification for these keys entirely to the setters.
                    // A value that changes without passing through a setter produces no KVO event,
                    // so bound views keep showing the old value.
                    return false;
            }

            // Keys not listed, including any that NSObject itself defines, keep Cocoa's automatic
            // notification.
            return true;
        }

        #region Private members

        private static readonly string[] _affectedKeys;

        /// <summary>
        /// This is the wrapped record that every property reads and writes through. It is null only
        /// when the second constructor received null.
        /// </summary>
        private RemotePrinter _remotePrinter;

        #endregion

        #region Public properties

        /// <summary>
        /// A uint holds 0 to 4294967295. A caller converting a signed value does so before the
        /// setter runs: in an unchecked context (uint)-1 becomes 4294967295, and that number is
        /// what gets stored and reported.
        /// </summary>
        [Export("attributes")]
        public uint Attributes
        {
            get
            {
                // With no record, numeric getters report 0 and boolean getters report false, so a
                // view bound before a record exists shows those defaults.
                if (_remotePrinter == null)
                    return 0;

                // The value is read from the record on every call. A change made directly on the
                // record therefore shows on the next read even though no notification announced
                // it.
                return _remotePrinter.Attributes;
            }
            set
            {
                // The equality guard keeps a write of an unchanged value silent, so a binding that
                // pushes the same value back does not start another round of notifications.
                // Setters dereference the record without a null check, so they require a non-null
                // RemotePrinter from one of the constructors.
                if (_remotePrinter.Attributes != value)
                {
                    // WillChangeValue must run before the field is written and DidChangeValue
                    // after it, both with the same key as the Export attribute. Observers that ask
                    // for the old value read it between the two calls, and KVO expects every
                    // WillChangeValue to be balanced by a DidChangeValue for the same key.
                    WillChangeValue("attributes");
                    _remotePrinter.Attributes = value;
                    // KVO calls observers from inside DidChangeValue. An observer that reads
                    // attributes in its callback already sees the new value, while PropertyChanged
                    // subscribers have not yet been told.
                    DidChangeValue("attributes");
                    // Each change goes out on two channels. KVO observers and Cocoa bindings get
                    // the exported lower-camel key, while PropertyChanged subscribers get the C#
                    // property name. The two differ in case here, and for Default and
                    // RemotePrinterDescription in wording as well.
                    OnPropertyChanged("Attributes");
                }
            }
        }

        /// <summary>
        /// A ushort holds 0 to 65535. An int needs a cast to reach this setter, and in an unchecked
        /// context (ushort)70000 stores 4464, because the value wraps modulo 65536.
        /// </summary>
        [Export("availability")]
        public ushort Availability
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.Availability;
            }
            set
            {
                // Traced: with 2 stored, assigning 2 does nothing at all. Assigning 3 runs the
                // will-change, store, did-change and PropertyChanged steps once each.
                if (_remotePrinter.Availability != value)
                {
                    WillChangeValue("availability");
                    // KVO observers, and bindings with them, are called on whichever thread runs
                    // this setter. Code that changes a value shown in a bound AppKit view should
                    // make the change on the main thread.
                    _remotePrinter.Availability = value;
                    DidChangeValue("availability");
                    // The name here is a string literal. Renaming the property without updating
                    // the literal leaves PropertyChanged subscribers waiting for a name that no
                    // longer fires.
                    OnPropertyChanged("Availability");
                }
            }
        }

        /// <summary>
        /// Nothing here computes a rate from jobs or time. The model reports whatever number the
        /// record holds and stores whatever number is assigned.
        /// </summary>
        [Export("averagePagesPerMinute")]
        public uint AveragePagesPerMinute
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.AveragePagesPerMinute;
            }
            set
            {
                // No range check is made. Any uint, however large, is stored exactly as given.
                if (_remotePrinter.AveragePagesPerMinute != value)
                {
                    WillChangeValue("averagePagesPerMinute");
                    _remotePrinter.AveragePagesPerMinute = value;
                    DidChangeValue("averagePagesPerMinute");
                    OnPropertyChanged("AveragePagesPerMinute");
                }
            }
        }

        [Export("caption")]
        public string Caption
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                // A null field in the record reads as an empty string, while a missing record
                // reads as null. That difference is the only way a bound view can tell "no
                // printer" from "printer without this value".
                if (_remotePrinter.Caption == null)
                    return string.Empty;

                // The mapping to string.Empty happens only on the way out. The record keeps its
                // null until a setter stores a string.
                return _remotePrinter.Caption;
            }
            set
            {
                // The comparison is on string value and ignores the getter's null-to-empty
                // mapping. With the stored Caption null, the getter returns "", yet assigning ""
                // still passes this test, stores "" and sends notifications, although the
                // displayed text is the same.
                if (_remotePrinter.Caption != value)
                {
                    WillChangeValue("caption");
                    // The value is stored as given, null included. Traced: with "A" stored,
                    // assigning null passes the guard, stores null and notifies, and the getter
                    // afterwards reports "".
                    _remotePrinter.Caption = value;
                    DidChangeValue("caption");
                    OnPropertyChanged("Caption");
                }
            }
        }

        [Export("comment")]
        public string Comment
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.Comment == null)
                    return string.Empty;

                return _remotePrinter.Comment;
            }
            set
            {
                // The != test compares strings ordinally and is case-sensitive. Changing "Lobby"
                // to "lobby" counts as a change and sends a full round of notifications.
                if (_remotePrinter.Comment != value)
                {
                    WillChangeValue("comment");
                    _remotePrinter.Comment = value;
                    DidChangeValue("comment");
                    OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// An error code of 0 is stored and notified like any other value. This class attaches no
        /// meaning to particular codes.
        /// </summary>
        [Export("configManagerErrorCode")]
        public uint ConfigManagerErrorCode
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.ConfigManagerErrorCode;
            }
            set
            {
                if (_remotePrinter.ConfigManagerErrorCode != value)
                {
                    WillChangeValue("configManagerErrorCode");
                    _remotePrinter.ConfigManagerErrorCode = value;
                    DidChangeValue("configManagerErrorCode");
                    OnPropertyChanged("ConfigManagerErrorCode");
                }
            }
        }

        [Export("configManagerUserConfig")]
        public string ConfigManagerUserConfig
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.ConfigManagerUserConfig == null)
                    return string.Empty;

                // The getter returns the instance the record holds. .NET strings are immutable, so
                // a caller cannot alter the record through the returned value.
                return _remotePrinter.ConfigManagerUserConfig;
            }
            set
            {
                if (_remotePrinter.ConfigManagerUserConfig != value)
                {
                    WillChangeValue("configManagerUserConfig");
                    _remotePrinter.ConfigManagerUserConfig = value;
                    DidChangeValue("configManagerUserConfig");
                    OnPropertyChanged("ConfigManagerUserConfig");
                }
            }
        }

        [Export("creationClassName")]
        public string CreationClassName
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.CreationClassName == null)
                    return string.Empty;

                return _remotePrinter.CreationClassName;
            }
            set
            {
                // Trailing spaces count. "Printer" and "Printer " differ, so replacing one with
                // the other stores the new text and notifies.
                if (_remotePrinter.CreationClassName != value)
                {
                    WillChangeValue("creationClassName");
                    _remotePrinter.CreationClassName = value;
                    DidChangeValue("creationClassName");
                    OnPropertyChanged("CreationClassName");
                }
            }
        }

        [Export("currentCharSet")]
        public string CurrentCharSet
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.CurrentCharSet == null)
                    return string.Empty;

                return _remotePrinter.CurrentCharSet;
            }
            set
            {
                if (_remotePrinter.CurrentCharSet != value)
                {
                    // The key string must match the Export attribute exactly. With a typo here,
                    // observers of a key no property serves would be told of the change, while
                    // observers of currentCharSet would hear nothing.
                    WillChangeValue("currentCharSet");
                    _remotePrinter.CurrentCharSet = value;
                    DidChangeValue("currentCharSet");
                    OnPropertyChanged("CurrentCharSet");
                }
            }
        }

        /// <summary>
        /// CurrentLanguage and DefaultLanguage are separate fields with separate keys. Setting one
        /// leaves the other, and the observers of the other, untouched.
        /// </summary>
        [Export("currentLanguage")]
        public ushort CurrentLanguage
        {
            get
            {
                // With no record a language of 0 is reported, which a bound view cannot tell apart
                // from a record whose language is 0.
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.CurrentLanguage;
            }
            set
            {
                if (_remotePrinter.CurrentLanguage != value)
                {
                    WillChangeValue("currentLanguage");
                    _remotePrinter.CurrentLanguage = value;
                    DidChangeValue("currentLanguage");
                    OnPropertyChanged("CurrentLanguage");
                }
            }
        }

        [Export("currentMimeType")]
        public string CurrentMimeType
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.CurrentMimeType == null)
                    return string.Empty;

                return _remotePrinter.CurrentMimeType;
            }
            set
            {
                // Changing CurrentMimeType leaves DefaultMimeType as it was. The two keys notify
                // independently, so a view that compares them must observe both.
                if (_remotePrinter.CurrentMimeType != value)
                {
                    WillChangeValue("currentMimeType");
                    _remotePrinter.CurrentMimeType = value;
                    DidChangeValue("currentMimeType");
                    OnPropertyChanged("CurrentMimeType");
                }
            }
        }

        /// <summary>
        /// This key carries text, while currentLanguage carries a number. A binding or formatter
        /// written for one does not fit the other.
        /// </summary>
        [Export("currentNaturalLanguage")]
        public string CurrentNaturalLanguage
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.CurrentNaturalLanguage == null)
                    return string.Empty;

                return _remotePrinter.CurrentNaturalLanguage;
            }
            set
            {
                if (_remotePrinter.CurrentNaturalLanguage != value)
                {
                    WillChangeValue("currentNaturalLanguage");
                    _remotePrinter.CurrentNaturalLanguage = value;
                    DidChangeValue("currentNaturalLanguage");
                    OnPropertyChanged("CurrentNaturalLanguage");
                }
            }
        }

        /// <summary>
        /// CurrentPaperType and DefaultPaperType are independent, and neither setter copies its
        /// value into the other.
        /// </summary>
        [Export("currentPaperType")]
        public string CurrentPaperType
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.CurrentPaperType == null)
                    return string.Empty;

                return _remotePrinter.CurrentPaperType;
            }
            set
            {
                if (_remotePrinter.CurrentPaperType != value)
                {
                    WillChangeValue("currentPaperType");
                    _remotePrinter.CurrentPaperType = value;
                    DidChangeValue("currentPaperType");
                    OnPropertyChanged("CurrentPaperType");
                }
            }
        }

        /// <summary>
        /// The key is "remotePrinterDefault" rather than the property name. Bindings and KVO
        /// observers must use that key, while PropertyChanged reports "Default".
        /// </summary>
        [Export("remotePrinterDefault")]
        public bool Default
        {
            get
            {
                // With no record, Default reads false, the same as a record that is not marked
                // default. A bound view shows no difference between the two cases.
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Default;
            }
            set
            {
                if (_remotePrinter.Default != value)
                {
                    // The notification pair uses remotePrinterDefault, the same spelling as the
                    // Export attribute and the switch case. If these three drift apart, observers
                    // get either no notification or two.
                    WillChangeValue("remotePrinterDefault");
                    _remotePrinter.Default = value;
                    DidChangeValue("remotePrinterDefault");
                    OnPropertyChanged("Default");
                }
            }
        }

        /// <summary>
        /// DefaultCopies and MaxCopies are stored independently, and neither setter checks the
        /// other. A default of 5 is accepted alongside a maximum of 1.
        /// </summary>
        [Export("defaultCopies")]
        public uint DefaultCopies
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.DefaultCopies;
            }
            set
            {
                // Traced: with 5 stored, setting 5 is silent. Setting 6 notifies once through KVO
                // under defaultCopies and once through PropertyChanged under DefaultCopies.
                if (_remotePrinter.DefaultCopies != value)
                {
                    WillChangeValue("defaultCopies");
                    _remotePrinter.DefaultCopies = value;
                    DidChangeValue("defaultCopies");
                    OnPropertyChanged("DefaultCopies");
                }
            }
        }

        /// <summary>
        /// A value of 0 passes straight through. No setter here maps numbers to names, so any
        /// reading of the number is left to the code that observes the key.
        /// </summary>
        [Export("defaultLanguage")]
        public ushort DefaultLanguage
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.DefaultLanguage;
            }
            set
            {
                if (_remotePrinter.DefaultLanguage != value)
                {
                    WillChangeValue("defaultLanguage");
                    _remotePrinter.DefaultLanguage = value;
                    DidChangeValue("defaultLanguage");
                    OnPropertyChanged("DefaultLanguage");
                }
            }
        }

        [Export("defaultMimeType")]
        public string DefaultMimeType
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.DefaultMimeType == null)
                    return string.Empty;

                return _remotePrinter.DefaultMimeType;
            }
            set
            {
                // Writing null over a stored type notifies. While a record exists, the getter then
                // shows an empty string rather than null.
                if (_remotePrinter.DefaultMimeType != value)
                {
                    WillChangeValue("defaultMimeType");
                    _remotePrinter.DefaultMimeType = value;
                    DidChangeValue("defaultMimeType");
                    OnPropertyChanged("DefaultMimeType");
                }
            }
        }

        /// <summary>
        /// DefaultNumberUp is not checked against MaxNumberUp, so a default of 4 is stored
        /// alongside a maximum of 2.
        /// </summary>
        [Export("defaultNumberUp")]
        public uint DefaultNumberUp
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.DefaultNumberUp;
            }
            set
            {
                if (_remotePrinter.DefaultNumberUp != value)
                {
                    WillChangeValue("defaultNumberUp");
                    _remotePrinter.DefaultNumberUp = value;
                    DidChangeValue("defaultNumberUp");
                    OnPropertyChanged("DefaultNumberUp");
                }
            }
        }

        [Export("defaultPaperType")]
        public string DefaultPaperType
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.DefaultPaperType == null)
                    return string.Empty;

                return _remotePrinter.DefaultPaperType;
            }
            set
            {
                if (_remotePrinter.DefaultPaperType != value)
                {
                    WillChangeValue("defaultPaperType");
                    _remotePrinter.DefaultPaperType = value;
                    DidChangeValue("defaultPaperType");
                    OnPropertyChanged("DefaultPaperType");
                }
            }
        }

        /// <summary>
        /// DefaultPriority and Priority are separate fields. This setter writes only
        /// DefaultPriority and sends notifications only for its own key.
        /// </summary>
        [Export("defaultPriority")]
        public uint DefaultPriority
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.DefaultPriority;
            }
            set
            {
                if (_remotePrinter.DefaultPriority != value)
                {
                    WillChangeValue("defaultPriority");
                    _remotePrinter.DefaultPriority = value;
                    DidChangeValue("defaultPriority");
                    OnPropertyChanged("DefaultPriority");
                }
            }
        }

        /// <summary>
        /// "description" is the selector NSObject uses for an object's textual description. On the
        /// Objective-C side this model therefore describes itself with the printer's description
        /// text: an empty string when the record has none, and nil when there is no record. The C#
        /// name differs so that it does not hide NSObject.Description.
        /// </summary>
        [Export("description")]
        public string RemotePrinterDescription
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.Description == null)
                    return string.Empty;

                return _remotePrinter.Description;
            }
            set
            {
                if (_remotePrinter.Description != value)
                {
                    WillChangeValue("description");
                    _remotePrinter.Description = value;
                    DidChangeValue("description");
                    // PropertyChanged carries the C# name here rather than "description", so each
                    // kind of handler must match on its own spelling.
                    OnPropertyChanged("RemotePrinterDescription");
                }
            }
        }

        /// <summary>
        /// DetectedErrorState and ExtendedDetectedErrorState are stored and reported independently.
        /// A view that shows both has to observe both keys.
        /// </summary>
        [Export("detectedErrorState")]
        public ushort DetectedErrorState
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.DetectedErrorState;
            }
            set
            {
                if (_remotePrinter.DetectedErrorState != value)
                {
                    WillChangeValue("detectedErrorState");
                    _remotePrinter.DetectedErrorState = value;
                    DidChangeValue("detectedErrorState");
                    OnPropertyChanged("DetectedErrorState");
                }
            }
        }

        /// <summary>
        /// deviceID and pNPDeviceID are different keys backed by different fields. Assigning one
        /// does not affect the other or notify its observers.
        /// </summary>
        [Export("deviceID")]
        public string DeviceID
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.DeviceID == null)
                    return string.Empty;

                return _remotePrinter.DeviceID;
            }
            set
            {
                if (_remotePrinter.DeviceID != value)
                {
                    WillChangeValue("deviceID");
                    _remotePrinter.DeviceID = value;
                    DidChangeValue("deviceID");
                    OnPropertyChanged("DeviceID");
                }
            }
        }

        /// <summary>
        /// Boolean keys such as direct cross to Objective-C as BOOL values. When there is no record
        /// they read as false, which a bound checkbox shows as unchecked rather than mixed.
        /// </summary>
        [Export("direct")]
        public bool Direct
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Direct;
            }
            set
            {
                // For a bool the guard reduces to a toggle test. Writing true over true is silent,
                // and writing false over true notifies once on each channel.
                if (_remotePrinter.Direct != value)
                {
                    WillChangeValue("direct");
                    _remotePrinter.Direct = value;
                    DidChangeValue("direct");
                    OnPropertyChanged("Direct");
                }
            }
        }

        /// <summary>
        /// Flipping the flag and flipping it back produces two complete notification rounds. The
        /// guard drops only writes that match the value stored at that moment.
        /// </summary>
        [Export("doCompleteFirst")]
        public bool DoCompleteFirst
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.DoCompleteFirst;
            }
            set
            {
                if (_remotePrinter.DoCompleteFirst != value)
                {
                    WillChangeValue("doCompleteFirst");
                    _remotePrinter.DoCompleteFirst = value;
                    DidChangeValue("doCompleteFirst");
                    OnPropertyChanged("DoCompleteFirst");
                }
            }
        }

        [Export("driverName")]
        public string DriverName
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.DriverName == null)
                    return string.Empty;

                return _remotePrinter.DriverName;
            }
            set
            {
                // The driver name is not validated or trimmed. Any string that arrives, even one
                // made only of spaces, is kept and shown.
                if (_remotePrinter.DriverName != value)
                {
                    WillChangeValue("driverName");
                    _remotePrinter.DriverName = value;
                    DidChangeValue("driverName");
                    OnPropertyChanged("DriverName");
                }
            }
        }

        /// <summary>
        /// The key keeps the capital letters of BIDI, so a binding spelled enableBidi does not
        /// reach this property.
        /// </summary>
        [Export("enableBIDI")]
        public bool EnableBIDI
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.EnableBIDI;
            }
            set
            {
                if (_remotePrinter.EnableBIDI != value)
                {
                    WillChangeValue("enableBIDI");
                    _remotePrinter.EnableBIDI = value;
                    DidChangeValue("enableBIDI");
                    OnPropertyChanged("EnableBIDI");
                }
            }
        }

        [Export("enableDevQueryPrint")]
        public bool EnableDevQueryPrint
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.EnableDevQueryPrint;
            }
            set
            {
                if (_remotePrinter.EnableDevQueryPrint != value)
                {
                    WillChangeValue("enableDevQueryPrint");
                    _remotePrinter.EnableDevQueryPrint = value;
                    DidChangeValue("enableDevQueryPrint");
                    OnPropertyChanged("EnableDevQueryPrint");
                }
            }
        }

        /// <summary>
        /// Although the name reads like a flag, ErrorCleared is a string and follows the string
        /// rules: null for no record, an empty string for a missing value.
        /// </summary>
        [Export("errorCleared")]
        public string ErrorCleared
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.ErrorCleared == null)
                    return string.Empty;

                return _remotePrinter.ErrorCleared;
            }
            set
            {
                if (_remotePrinter.ErrorCleared != value)
                {
                    WillChangeValue("errorCleared");
                    _remotePrinter.ErrorCleared = value;
                    DidChangeValue("errorCleared");
                    OnPropertyChanged("ErrorCleared");
                }
            }
        }

        /// <summary>
        /// ErrorDescription and LastErrorCode are set independently. Storing a new code leaves this
        /// text as it was, so the text shown does not change when only the code does.
        /// </summary>
        [Export("errorDescription")]
        public string ErrorDescription
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.ErrorDescription == null)
                    return string.Empty;

                return _remotePrinter.ErrorDescription;
            }
            set
            {
                if (_remotePrinter.ErrorDescription != value)
                {
                    WillChangeValue("errorDescription");
                    _remotePrinter.ErrorDescription = value;
                    DidChangeValue("errorDescription");
                    OnPropertyChanged("ErrorDescription");
                }
            }
        }

        [Export("extendedDetectedErrorState")]
        public ushort ExtendedDetectedErrorState
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.ExtendedDetectedErrorState;
            }
            set
            {
                if (_remotePrinter.ExtendedDetectedErrorState != value)
                {
                    WillChangeValue("extendedDetectedErrorState");
                    _remotePrinter.ExtendedDetectedErrorState = value;
                    DidChangeValue("extendedDetectedErrorState");
                    OnPropertyChanged("ExtendedDetectedErrorState");
                }
            }
        }

        [Export("extendedPrinterStatus")]
        public ushort ExtendedPrinterStatus
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.ExtendedPrinterStatus;
            }
            set
            {
                if (_remotePrinter.ExtendedPrinterStatus != value)
                {
                    WillChangeValue("extendedPrinterStatus");
                    _remotePrinter.ExtendedPrinterStatus = value;
                    DidChangeValue("extendedPrinterStatus");
                    OnPropertyChanged("ExtendedPrinterStatus");
                }
            }
        }

        [Export("hidden")]
        public bool Hidden
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Hidden;
            }
            set
            {
                // This setter changes nothing but its own field. No other property in this class
                // reads Hidden or changes with it.
                if (_remotePrinter.Hidden != value)
                {
                    WillChangeValue("hidden");
                    _remotePrinter.Hidden = value;
                    DidChangeValue("hidden");
                    OnPropertyChanged("Hidden");
                }
            }
        }

        /// <summary>
        /// Horizontal and vertical resolution notify separately. A label showing both, such as "600
        /// x 1200", has to observe horizontalResolution and verticalResolution, or it updates only
        /// when one of the two changes.
        /// </summary>
        [Export("horizontalResolution")]
        public uint HorizontalResolution
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.HorizontalResolution;
            }
            set
            {
                if (_remotePrinter.HorizontalResolution != value)
                {
                    WillChangeValue("horizontalResolution");
                    _remotePrinter.HorizontalResolution = value;
                    DidChangeValue("horizontalResolution");
                    OnPropertyChanged("HorizontalResolution");
                }
            }
        }

        /// <summary>
        /// The model never increments or resets this count by itself. It changes only when a caller
        /// assigns a value, and a reset is simply an assignment of 0.
        /// </summary>
        [Export("jobCountSinceLastReset")]
        public uint JobCountSinceLastReset
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.JobCountSinceLastReset;
            }
            set
            {
                if (_remotePrinter.JobCountSinceLastReset != value)
                {
                    WillChangeValue("jobCountSinceLastReset");
                    _remotePrinter.JobCountSinceLastReset = value;
                    DidChangeValue("jobCountSinceLastReset");
                    OnPropertyChanged("JobCountSinceLastReset");
                }
            }
        }

        [Export("keepPrintedJobs")]
        public bool KeepPrintedJobs
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.KeepPrintedJobs;
            }
            set
            {
                if (_remotePrinter.KeepPrintedJobs != value)
                {
                    WillChangeValue("keepPrintedJobs");
                    _remotePrinter.KeepPrintedJobs = value;
                    DidChangeValue("keepPrintedJobs");
                    OnPropertyChanged("KeepPrintedJobs");
                }
            }
        }

        /// <summary>
        /// The full uint range is accepted. A code such as 4294967295 is stored and reported
        /// unchanged.
        /// </summary>
        [Export("lastErrorCode")]
        public uint LastErrorCode
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.LastErrorCode;
            }
            set
            {
                if (_remotePrinter.LastErrorCode != value)
                {
                    WillChangeValue("lastErrorCode");
                    _remotePrinter.LastErrorCode = value;
                    DidChangeValue("lastErrorCode");
                    OnPropertyChanged("LastErrorCode");
                }
            }
        }

        [Export("local")]
        public bool Local
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Local;
            }
            set
            {
                // Local and Network are independent flags. This setter does not clear Network, so
                // both can read true, or both false.
                if (_remotePrinter.Local != value)
                {
                    WillChangeValue("local");
                    _remotePrinter.Local = value;
                    DidChangeValue("local");
                    OnPropertyChanged("Local");
                }
            }
        }

        [Export("location")]
        public string Location
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.Location == null)
                    return string.Empty;

                return _remotePrinter.Location;
            }
            set
            {
                if (_remotePrinter.Location != value)
                {
                    WillChangeValue("location");
                    _remotePrinter.Location = value;
                    DidChangeValue("location");
                    OnPropertyChanged("Location");
                }
            }
        }

        [Export("markingTechnology")]
        public ushort MarkingTechnology
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.MarkingTechnology;
            }
            set
            {
                if (_remotePrinter.MarkingTechnology != value)
                {
                    WillChangeValue("markingTechnology");
                    _remotePrinter.MarkingTechnology = value;
                    DidChangeValue("markingTechnology");
                    OnPropertyChanged("MarkingTechnology");
                }
            }
        }

        /// <summary>
        /// No lower bound applies here: 0 is stored like any other count, and DefaultCopies is left
        /// as it was.
        /// </summary>
        [Export("maxCopies")]
        public uint MaxCopies
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.MaxCopies;
            }
            set
            {
                if (_remotePrinter.MaxCopies != value)
                {
                    WillChangeValue("maxCopies");
                    _remotePrinter.MaxCopies = value;
                    DidChangeValue("maxCopies");
                    OnPropertyChanged("MaxCopies");
                }
            }
        }

        [Export("maxNumberUp")]
        public uint MaxNumberUp
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.MaxNumberUp;
            }
            set
            {
                if (_remotePrinter.MaxNumberUp != value)
                {
                    WillChangeValue("maxNumberUp");
                    _remotePrinter.MaxNumberUp = value;
                    DidChangeValue("maxNumberUp");
                    OnPropertyChanged("MaxNumberUp");
                }
            }
        }

        /// <summary>
        /// A name of "" and a null name both read back as "", so a view cannot tell them apart. The
        /// setter still treats them as different values and notifies when one replaces the other.
        /// </summary>
        [Export("name")]
        public string Name
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.Name == null)
                    return string.Empty;

                return _remotePrinter.Name;
            }
            set
            {
                if (_remotePrinter.Name != value)
                {
                    WillChangeValue("name");
                    _remotePrinter.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("Name");
                }
            }
        }

        [Export("network")]
        public bool Network
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Network;
            }
            set
            {
                if (_remotePrinter.Network != value)
                {
                    WillChangeValue("network");
                    _remotePrinter.Network = value;
                    DidChangeValue("network");
                    OnPropertyChanged("Network");
                }
            }
        }

        /// <summary>
        /// Parameters is passed through as one opaque string. The model neither splits nor parses
        /// it.
        /// </summary>
        [Export("parameters")]
        public string Parameters
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.Parameters == null)
                    return string.Empty;

                return _remotePrinter.Parameters;
            }
            set
            {
                if (_remotePrinter.Parameters != value)
                {
                    WillChangeValue("parameters");
                    _remotePrinter.Parameters = value;
                    DidChangeValue("parameters");
                    OnPropertyChanged("Parameters");
                }
            }
        }

        /// <summary>
        /// The exported key keeps the leading lowercase "p" of "pNPDeviceID". A binding written as
        /// "pnpDeviceID" or "PNPDeviceID" does not match this property.
        /// </summary>
        [Export("pNPDeviceID")]
        public string PNPDeviceID
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.PNPDeviceID == null)
                    return string.Empty;

                return _remotePrinter.PNPDeviceID;
            }
            set
            {
                if (_remotePrinter.PNPDeviceID != value)
                {
                    // The notification key keeps the same lowercase p as the Export attribute and
                    // the switch case.
                    WillChangeValue("pNPDeviceID");
                    _remotePrinter.PNPDeviceID = value;
                    DidChangeValue("pNPDeviceID");
                    OnPropertyChanged("PNPDeviceID");
                }
            }
        }

        [Export("portName")]
        public string PortName
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.PortName == null)
                    return string.Empty;

                return _remotePrinter.PortName;
            }
            set
            {
                if (_remotePrinter.PortName != value)
                {
                    WillChangeValue("portName");
                    _remotePrinter.PortName = value;
                    DidChangeValue("portName");
                    OnPropertyChanged("PortName");
                }
            }
        }

        /// <summary>
        /// PowerManagementSupported is a string as well, so a checkbox cannot bind to it directly
        /// the way it can to the boolean keys.
        /// </summary>
        [Export("powerManagementSupported")]
        public string PowerManagementSupported
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.PowerManagementSupported == null)
                    return string.Empty;

                return _remotePrinter.PowerManagementSupported;
            }
            set
            {
                if (_remotePrinter.PowerManagementSupported != value)
                {
                    WillChangeValue("powerManagementSupported");
                    _remotePrinter.PowerManagementSupported = value;
                    DidChangeValue("powerManagementSupported");
                    OnPropertyChanged("PowerManagementSupported");
                }
            }
        }

        /// <summary>
        /// PrinterState is a uint while PrinterStatus is a ushort. A value such as 70000 fits here,
        /// but it would wrap to 4464 if it were cast to ushort for printerStatus.
        /// </summary>
        [Export("printerState")]
        public uint PrinterState
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.PrinterState;
            }
            set
            {
                if (_remotePrinter.PrinterState != value)
                {
                    WillChangeValue("printerState");
                    _remotePrinter.PrinterState = value;
                    DidChangeValue("printerState");
                    OnPropertyChanged("PrinterState");
                }
            }
        }

        [Export("printerStatus")]
        public ushort PrinterStatus
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.PrinterStatus;
            }
            set
            {
                if (_remotePrinter.PrinterStatus != value)
                {
                    WillChangeValue("printerStatus");
                    _remotePrinter.PrinterStatus = value;
                    DidChangeValue("printerStatus");
                    OnPropertyChanged("PrinterStatus");
                }
            }
        }

        [Export("printJobDataType")]
        public string PrintJobDataType
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.PrintJobDataType == null)
                    return string.Empty;

                return _remotePrinter.PrintJobDataType;
            }
            set
            {
                if (_remotePrinter.PrintJobDataType != value)
                {
                    WillChangeValue("printJobDataType");
                    _remotePrinter.PrintJobDataType = value;
                    DidChangeValue("printJobDataType");
                    OnPropertyChanged("PrintJobDataType");
                }
            }
        }

        [Export("printProcessor")]
        public string PrintProcessor
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.PrintProcessor == null)
                    return string.Empty;

                return _remotePrinter.PrintProcessor;
            }
            set
            {
                if (_remotePrinter.PrintProcessor != value)
                {
                    WillChangeValue("printProcessor");
                    _remotePrinter.PrintProcessor = value;
                    DidChangeValue("printProcessor");
                    OnPropertyChanged("PrintProcessor");
                }
            }
        }

        /// <summary>
        /// Like DefaultPriority, this setter does not clamp. 0 and 4294967295 are both stored as
        /// given.
        /// </summary>
        [Export("priority")]
        public uint Priority
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.Priority;
            }
            set
            {
                if (_remotePrinter.Priority != value)
                {
                    WillChangeValue("priority");
                    _remotePrinter.Priority = value;
                    DidChangeValue("priority");
                    OnPropertyChanged("Priority");
                }
            }
        }

        [Export("published")]
        public bool Published
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Published;
            }
            set
            {
                if (_remotePrinter.Published != value)
                {
                    WillChangeValue("published");
                    _remotePrinter.Published = value;
                    DidChangeValue("published");
                    OnPropertyChanged("Published");
                }
            }
        }

        [Export("queued")]
        public bool Queued
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Queued;
            }
            set
            {
                if (_remotePrinter.Queued != value)
                {
                    WillChangeValue("queued");
                    _remotePrinter.Queued = value;
                    DidChangeValue("queued");
                    OnPropertyChanged("Queued");
                }
            }
        }

        [Export("rawOnly")]
        public bool RawOnly
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.RawOnly;
            }
            set
            {
                if (_remotePrinter.RawOnly != value)
                {
                    WillChangeValue("rawOnly");
                    _remotePrinter.RawOnly = value;
                    DidChangeValue("rawOnly");
                    OnPropertyChanged("RawOnly");
                }
            }
        }

        /// <summary>
        /// Only the text of the path is stored. The model does not check that a file of that name
        /// exists.
        /// </summary>
        [Export("separatorFile")]
        public string SeparatorFile
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.SeparatorFile == null)
                    return string.Empty;

                return _remotePrinter.SeparatorFile;
            }
            set
            {
                if (_remotePrinter.SeparatorFile != value)
                {
                    WillChangeValue("separatorFile");
                    _remotePrinter.SeparatorFile = value;
                    DidChangeValue("separatorFile");
                    OnPropertyChanged("SeparatorFile");
                }
            }
        }

        /// <summary>
        /// ServerName and SystemName are separate fields, so a view that shows one does not refresh
        /// when the other changes.
        /// </summary>
        [Export("serverName")]
        public string ServerName
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.ServerName == null)
                    return string.Empty;

                return _remotePrinter.ServerName;
            }
            set
            {
                if (_remotePrinter.ServerName != value)
                {
                    WillChangeValue("serverName");
                    _remotePrinter.ServerName = value;
                    DidChangeValue("serverName");
                    OnPropertyChanged("ServerName");
                }
            }
        }

        /// <summary>
        /// Shared and ShareName are set independently. Clearing Shared leaves ShareName as it was,
        /// and changing ShareName leaves Shared as it was.
        /// </summary>
        [Export("shared")]
        public bool Shared
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.Shared;
            }
            set
            {
                if (_remotePrinter.Shared != value)
                {
                    WillChangeValue("shared");
                    _remotePrinter.Shared = value;
                    DidChangeValue("shared");
                    OnPropertyChanged("Shared");
                }
            }
        }

        [Export("shareName")]
        public string ShareName
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.ShareName == null)
                    return string.Empty;

                return _remotePrinter.ShareName;
            }
            set
            {
                if (_remotePrinter.ShareName != value)
                {
                    WillChangeValue("shareName");
                    _remotePrinter.ShareName = value;
                    DidChangeValue("shareName");
                    OnPropertyChanged("ShareName");
                }
            }
        }

        [Export("spoolEnabled")]
        public bool SpoolEnabled
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.SpoolEnabled;
            }
            set
            {
                if (_remotePrinter.SpoolEnabled != value)
                {
                    WillChangeValue("spoolEnabled");
                    _remotePrinter.SpoolEnabled = value;
                    DidChangeValue("spoolEnabled");
                    OnPropertyChanged("SpoolEnabled");
                }
            }
        }

        /// <summary>
        /// Status is text, while printerStatus, printerState and extendedPrinterStatus hold numeric
        /// codes. Each key notifies on its own, so a change to one does not refresh views bound to
        /// the others.
        /// </summary>
        [Export("status")]
        public string Status
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.Status == null)
                    return string.Empty;

                return _remotePrinter.Status;
            }
            set
            {
                if (_remotePrinter.Status != value)
                {
                    WillChangeValue("status");
                    _remotePrinter.Status = value;
                    DidChangeValue("status");
                    OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// statusInfo is a different key from status, and a change to one sends no notification for
        /// the other.
        /// </summary>
        [Export("statusInfo")]
        public string StatusInfo
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.StatusInfo == null)
                    return string.Empty;

                return _remotePrinter.StatusInfo;
            }
            set
            {
                if (_remotePrinter.StatusInfo != value)
                {
                    WillChangeValue("statusInfo");
                    _remotePrinter.StatusInfo = value;
                    DidChangeValue("statusInfo");
                    OnPropertyChanged("StatusInfo");
                }
            }
        }

        /// <summary>
        /// SystemCreationClassName and CreationClassName are separate fields with separate keys,
        /// and neither setter touches the other.
        /// </summary>
        [Export("systemCreationClassName")]
        public string SystemCreationClassName
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.SystemCreationClassName == null)
                    return string.Empty;

                return _remotePrinter.SystemCreationClassName;
            }
            set
            {
                if (_remotePrinter.SystemCreationClassName != value)
                {
                    WillChangeValue("systemCreationClassName");
                    _remotePrinter.SystemCreationClassName = value;
                    DidChangeValue("systemCreationClassName");
                    OnPropertyChanged("SystemCreationClassName");
                }
            }
        }

        [Export("systemName")]
        public string SystemName
        {
            get
            {
                if (_remotePrinter == null)
                    return null;

                if (_remotePrinter.SystemName == null)
                    return string.Empty;

                return _remotePrinter.SystemName;
            }
            set
            {
                if (_remotePrinter.SystemName != value)
                {
                    WillChangeValue("systemName");
                    _remotePrinter.SystemName = value;
                    DidChangeValue("systemName");
                    OnPropertyChanged("SystemName");
                }
            }
        }

        [Export("verticalResolution")]
        public uint VerticalResolution
        {
            get
            {
                if (_remotePrinter == null)
                    return 0;

                return _remotePrinter.VerticalResolution;
            }
            set
            {
                // Traced: changing 600 to 1200 sends one verticalResolution notification and one
                // VerticalResolution PropertyChanged. Observers of horizontalResolution hear
                // nothing.
                if (_remotePrinter.VerticalResolution != value)
                {
                    WillChangeValue("verticalResolution");
                    _remotePrinter.VerticalResolution = value;
                    DidChangeValue("verticalResolution");
                    OnPropertyChanged("VerticalResolution");
                }
            }
        }

        [Export("workOffline")]
        public bool WorkOffline
        {
            get
            {
                if (_remotePrinter == null)
                    return false;

                return _remotePrinter.WorkOffline;
            }
            set
            {
                if (_remotePrinter.WorkOffline != value)
                {
                    // Setting WorkOffline changes only this field. Status, PrinterStatus and the
                    // other state values are not recalculated from it.
                    WillChangeValue("workOffline");
                    _remotePrinter.WorkOffline = value;
                    DidChangeValue("workOffline");
                    OnPropertyChanged("WorkOffline");
                }
            }
        }

        /// <summary>
        /// This property is not exported, so KVC and bindings cannot reach it. It returns the same
        /// instance the properties wrap. Writing through it bypasses both notification channels, so
        /// bound views keep the old values until something reads them again.
        /// </summary>
        public RemotePrinter RemotePrinter
        {
            // There is no setter, and only the constructors assign the field, so the wrapped
            // record cannot be swapped after construction. Showing another printer takes a new
            // model.
            get
            {
                // The field is returned even when it is null. Callers of this property must handle
                // a missing record themselves, unlike callers of the exported getters.
                return _remotePrinter;
            }
        }

        #endregion
    }
}
