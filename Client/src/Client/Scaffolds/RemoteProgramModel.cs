/*
 * Adapts one RemoteProgram business record so that Cocoa key-value coding and key-value observing
 * can use it, and also raises the .NET PropertyChanged event. Each exported property reads through
 * to the wrapped record. A missing record reads as null for strings and 0 for numbers, and a
 * missing string reads as an empty string. Each setter writes only when the value differs, wraps
 * the write in WillChangeValue and DidChangeValue, then raises PropertyChanged. The static
 * AutomaticallyNotifiesObserversForKey turns off automatic observer notification for every
 * exported key, so those manual calls are the only change notices for them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using NMenu = AppKit.NSMenu;
using NMenuItem = AppKit.NSMenuItem;
namespace Client.Scaffolds
{
    /// <summary>
    /// Derives from NSObject so that instances can be handed to Cocoa and observed by key. The
    /// native side sees the exported key strings, not the C# property names.
    /// </summary>
    public class RemoteProgramModel : NSObject
    {
        /// <summary>
        /// The wrapped record. Every property reads and writes it directly, so a change made here
        /// shows in any other holder of the same instance. Changes made to the record outside this
        /// class raise no notification from this model.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.RemoteProgram _remoteProgram;

        /// <summary>
        /// Keys whose automatic KVO notifications are switched off in
        /// AutomaticallyNotifiesObserversForKey. It holds the same 28 keys that the properties
        /// below export, including installDate, which has no setter. A new exported property that
        /// sends manual WillChangeValue and DidChangeValue calls needs its key added here too, so
        /// that those calls stay its only notifications.
        /// </summary>
        private static readonly string[] _excludedKeys = new string[] { "assignmentType", "caption", "description", "helpLink",
                "helpTelephone", "identifyingNumber", "installDate", "installDate2",
                "installLocation", "installSource", "installState", "language", "localPackage",
                "name", "packageCache", "packageCode", "packageName", "productID", "regCompany",
                "regOwner", "sKUNumber", "transforms", "uRLInfoAbout", "uRLUpdateInfo", "vendor", 
                "wordCount", "size", "version" };

        /// <summary>
        /// Constructor taking a native handle, the form the Xamarin runtime uses when it builds a
        /// managed peer for an existing Objective-C object. It gives the peer a fresh, empty
        /// RemoteProgram, so the getters read from a real record instead of returning null or 0.
        /// </summary>
        public RemoteProgramModel(IntPtr handle)
            : base(handle)
        {
            _remoteProgram = new RemoteProgram();
        }

        /// <summary>
        /// Wraps the given record by reference and keeps no separate copy, so setters here change
        /// the caller's object. A null argument is accepted, and the getters then return null for
        /// strings and 0 for numbers.
        /// </summary>
        public RemoteProgramModel(RemoteProgram remoteProgram)
        {
            _remoteProgram = remoteProgram;
        }

        /// <summary>
        /// Raised after each real change with the C# property name, for example
        /// RemoteProgramDescription, not the KVO key such as description.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate into a local before the null check. A subscriber removed on another
        /// thread between the check and the call therefore cannot cause a call on null.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                // The sender is this model, so a listener attached to several models can tell them
                // apart.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// ushort key that reads 0 when nothing is wrapped. Setting the current value, for example
        /// 1 when it is already 1, skips both the KVO calls and PropertyChanged.
        /// </summary>
        [Export("assignmentType")]
        public ushort AssignmentType
        {
            get
            {
                if (_remoteProgram == null) { return 0; }

                return _remoteProgram.AssignmentType;
            }
            set
            {
                // This comparison gates every notification in the setter, so only a real change
                // reaches observers.
                if (_remoteProgram.AssignmentType != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it. KVO
                    // observers that ask for the old value get it from the state at the
                    // WillChangeValue call.
                    WillChangeValue("assignmentType");
                    _remoteProgram.AssignmentType = value;
                    DidChangeValue("assignmentType");
                    // PropertyChanged fires last, after Cocoa observers have seen the finished
                    // change.
                    OnPropertyChanged("AssignmentType");
                }
            }
        }
        /// <summary>
        /// String keys follow a three-way rule. No wrapped record gives null, a record with a null
        /// Caption gives an empty string, and otherwise the stored text is returned.
        /// </summary>
        [Export("caption")]
        public string Caption
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.Caption == null) { return string.Empty; }
                
                return _remoteProgram.Caption;
            }
            set
            {
                // The getter shows null as an empty string, so setting "" on a record whose
                // Caption is null still counts as a change. null != "" is true, so the field
                // becomes "" and notifications fire although the displayed text stays blank.
                if (_remoteProgram.Caption != value)
                {
                    WillChangeValue("caption");
                    _remoteProgram.Caption = value;
                    DidChangeValue("caption");
                    OnPropertyChanged("Caption");
                }
            }
        }
        /// <summary>
        /// Exported under the key description, but the C# name and the PropertyChanged name are
        /// both RemoteProgramDescription. .NET listeners must use that name, and Cocoa bindings
        /// must use the key.
        /// </summary>
        [Export("description")]
        public string RemoteProgramDescription
        {
            get
            {
                if(_remoteProgram == null) { return null;   }
                if(_remoteProgram.Description == null) { return string.Empty; }
                
                return _remoteProgram.Description;
            }
            set
            {
                if(_remoteProgram.Description != value)
                {
                    WillChangeValue("description");
                    _remoteProgram.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged("RemoteProgramDescription");

                }
            }
        }
        /// <summary>
        /// The text is passed through as stored, and no check is made on its form.
        /// </summary>
        [Export("helpLink")]
        public string HelpLink
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.HelpLink == null) { return string.Empty; }
                
                return _remoteProgram.HelpLink;
            }
            set
            {
                if (_remoteProgram.HelpLink != value)
                {
                    WillChangeValue("helpLink");
                    _remoteProgram.HelpLink = value;
                    DidChangeValue("helpLink");
                    OnPropertyChanged("HelpLink");
                }
            }
        }
        /// <summary>
        /// Same read and write pattern as the other string keys, with the key helpTelephone and the
        /// notice name HelpTelephone.
        /// </summary>
        [Export("helpTelephone")]
        public string HelpTelephone
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.HelpTelephone == null) { return string.Empty; }
                
                return _remoteProgram.HelpTelephone;
            }
            set
            {
                if (_remoteProgram.HelpTelephone != value)
                {
                    WillChangeValue("helpTelephone");
                    _remoteProgram.HelpTelephone = value;
                    DidChangeValue("helpTelephone");
                    OnPropertyChanged("HelpTelephone");

                }
            }
        }
        /// <summary>
        /// The value is held and compared as a string, so "01" and "1" count as different values
        /// and switching between them notifies.
        /// </summary>
        [Export("identifyingNumber")]
        public string IdentifyingNumber
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.IdentifyingNumber == null) { return string.Empty; }
                
                return _remoteProgram.IdentifyingNumber;
            }
            set
            {
                if (_remoteProgram.IdentifyingNumber != value)
                {
                    WillChangeValue("identifyingNumber");
                    _remoteProgram.IdentifyingNumber = value;
                    DidChangeValue("identifyingNumber");
                    OnPropertyChanged("IdentifyingNumber");
                }
            }
        }

        /// <summary>
        /// This property is read-only and never raises a notification. The text is rebuilt on each
        /// read from the wrapped InstallDate, using FormatManager.GetDateFormat(false). When
        /// nothing is wrapped, it returns null.
        /// </summary>
        [Export("installDate")]
        public string InstallDate
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                var date = _remoteProgram.InstallDate;
                return date.ToString(FormatManager.GetDateFormat(false));
            }
        }
        /// <summary>
        /// Unlike installDate, this key is a plain string from the record. It can be set and is
        /// notified like the other strings, and no date formatting is applied.
        /// </summary>
        [Export("installDate2")]
        public string InstallDate2
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.InstallDate2 == null) { return string.Empty; }
                
                return _remoteProgram.InstallDate2;
            }
            set
            {
                if (_remoteProgram.InstallDate2 != value)
                {
                    WillChangeValue("installDate2");
                    _remoteProgram.InstallDate2 = value;
                    DidChangeValue("installDate2");
                    OnPropertyChanged("InstallDate2");

                }
            }
        }
        /// <summary>
        /// The path is shown exactly as stored. An unset value reads as empty, which cannot be told
        /// apart from a path stored as "".
        /// </summary>
        [Export("installLocation")]
        public string InstallLocation
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.InstallLocation == null) { return string.Empty; }
                
                return _remoteProgram.InstallLocation;
            }
            set
            {
                if (_remoteProgram.InstallLocation != value)
                {
                    WillChangeValue("installLocation");
                    _remoteProgram.InstallLocation = value;
                    DidChangeValue("installLocation");
                    OnPropertyChanged("InstallLocation");
                }
            }
        }
        [Export("installSource")]
        public string InstallSource
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.InstallSource == null) { return string.Empty; }
                
                return _remoteProgram.InstallSource;
            }
            set
            {
                if (_remoteProgram.InstallSource != value)
                {
                    WillChangeValue("installSource");
                    _remoteProgram.InstallSource = value;
                    DidChangeValue("installSource");
                    OnPropertyChanged("InstallSource");

                }
            }
        }
        /// <summary>
        /// Held as a string rather than a number. Whatever text the record holds is shown
        /// unchanged.
        /// </summary>
        [Export("installState")]
        public string InstallState
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.InstallState == null) { return string.Empty; }
                
                return _remoteProgram.InstallState;
            }
            set
            {
                if (_remoteProgram.InstallState != value)
                {
                    WillChangeValue("installState");
                    _remoteProgram.InstallState = value;
                    DidChangeValue("installState");
                    OnPropertyChanged("InstallState");

                }
            }
        }
        /// <summary>
        /// Key language, notice name Language. Like every string setter here, it compares with !=,
        /// which for strings is ordinal value equality, not reference identity.
        /// </summary>
        [Export("language")]
        public string Language
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.Language == null) { return string.Empty; }
                
                return _remoteProgram.Language;
            }
            set
            {
                if (_remoteProgram.Language != value)
                {
                    WillChangeValue("language");
                    _remoteProgram.Language = value;
                    DidChangeValue("language");
                    OnPropertyChanged("Language");

                }
            }
        }
        [Export("localPackage")]
        public string LocalPackage
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.LocalPackage == null) { return string.Empty; }
                
                return _remoteProgram.LocalPackage;
            }
            set
            {
                if (_remoteProgram.LocalPackage != value)
                {
                    WillChangeValue("localPackage");
                    _remoteProgram.LocalPackage = value;
                    DidChangeValue("localPackage");
                    OnPropertyChanged("LocalPackage");

                }
            }
        }
        /// <summary>
        /// Because the comparison is ordinal and case-sensitive, a change of case alone, such as
        /// "app" to "App", counts as a change and notifies.
        /// </summary>
        [Export("name")]
        public string Name
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.Name == null) { return string.Empty; }
                
                return _remoteProgram.Name;
            }
            set
            {
                if (_remoteProgram.Name != value)
                {
                    WillChangeValue("name");
                    _remoteProgram.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("Name");

                }
            }
        }
        /// <summary>
        /// Key packageCache. Its getter and setter match the other string keys, so an edit made
        /// through a binding reaches the wrapped record at once.
        /// </summary>
        [Export("packageCache")]
        public string PackageCache
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.PackageCache == null) { return string.Empty; }
                
                return _remoteProgram.PackageCache;
            }
            set
            {
                if (_remoteProgram.PackageCache != value)
                {
                    WillChangeValue("packageCache");
                    _remoteProgram.PackageCache = value;
                    DidChangeValue("packageCache");
                    OnPropertyChanged("PackageCache");

                }
            }
        }
        [Export("packageCode")]
        public string PackageCode
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.PackageCode == null) { return string.Empty; }
                
                return _remoteProgram.PackageCode;
            }
            set
            {
                if (_remoteProgram.PackageCode != value)
                {
                    WillChangeValue("packageCode");
                    _remoteProgram.PackageCode = value;
                    DidChangeValue("packageCode");
                    OnPropertyChanged("PackageCode");

                }
            }
        }
        [Export("packageName")]
        public string PackageName
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.PackageName == null) { return string.Empty; }
                
                return _remoteProgram.PackageName;
            }
            set
            {
                if (_remoteProgram.PackageName != value)
                {
                    WillChangeValue("packageName");
                    _remoteProgram.PackageName = value;
                    DidChangeValue("packageName");
                    OnPropertyChanged("PackageName");

                }
            }
        }
        /// <summary>
        /// Each KVO key here is the C# name with only its first letter lowered. That is why the key
        /// is productID, and why odd keys such as sKUNumber and uRLInfoAbout appear.
        /// </summary>
        [Export("productID")]
        public string ProductID
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.ProductID == null) { return string.Empty; }
                
                return _remoteProgram.ProductID;
            }
            set
            {
                if (_remoteProgram.ProductID != value)
                {
                    WillChangeValue("productID");
                    _remoteProgram.ProductID = value;
                    DidChangeValue("productID");
                    OnPropertyChanged("ProductID");

                }
            }
        }
        /// <summary>
        /// Key regCompany. The record's RegCompany field is the only storage, and this model keeps
        /// no value of its own.
        /// </summary>
        [Export("regCompany")]
        public string RegCompany
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.RegCompany == null) { return string.Empty; }
                
                return _remoteProgram.RegCompany;
            }
            set
            {
                if (_remoteProgram.RegCompany != value)
                {
                    WillChangeValue("regCompany");
                    _remoteProgram.RegCompany = value;
                    DidChangeValue("regCompany");
                    OnPropertyChanged("RegCompany");

                }
            }
        }
        /// <summary>
        /// Key regOwner. A null field reads as empty text, while null is returned only when no
        /// record is wrapped.
        /// </summary>
        [Export("regOwner")]
        public string RegOwner
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.RegOwner == null) { return string.Empty; }
                
                return _remoteProgram.RegOwner;
            }
            set
            {
                if (_remoteProgram.RegOwner != value)
                {
                    WillChangeValue("regOwner");
                    _remoteProgram.RegOwner = value;
                    DidChangeValue("regOwner");
                    OnPropertyChanged("RegOwner");

                }
            }
        }
        /// <summary>
        /// long key. A missing record reads as 0, which cannot be told apart from a record whose
        /// Size is 0.
        /// </summary>
        [Export("size")]
        public long Size
        {
            get
            {
                if (_remoteProgram == null) { return 0; }

                return _remoteProgram.Size;
            }
            set
            {
                if (_remoteProgram.Size != value)
                {
                    WillChangeValue("size");
                    _remoteProgram.Size = value;
                    DidChangeValue("size");
                    OnPropertyChanged("Size");
                }
            }
        }
        /// <summary>
        /// Key sKUNumber, following the first-letter rule noted at ProductID. Bindings must spell
        /// it exactly, since KVO keys are case-sensitive.
        /// </summary>
        [Export("sKUNumber")]
        public string SKUNumber
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.SKUNumber == null) { return string.Empty; }
                
                return _remoteProgram.SKUNumber;
            }
            set
            {
                if (_remoteProgram.SKUNumber != value)
                {
                    WillChangeValue("sKUNumber");
                    _remoteProgram.SKUNumber = value;
                    DidChangeValue("sKUNumber");
                    OnPropertyChanged("SKUNumber");

                }
            }
        }
        /// <summary>
        /// Key transforms, stored and compared as one string. Its content is not split or checked
        /// here.
        /// </summary>
        [Export("transforms")]
        public string Transforms
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.Transforms == null) { return string.Empty; }
                
                return _remoteProgram.Transforms;
            }
            set
            {
                if (_remoteProgram.Transforms != value)
                {
                    WillChangeValue("transforms");
                    _remoteProgram.Transforms = value;
                    DidChangeValue("transforms");
                    OnPropertyChanged("Transforms");

                }
            }
        }
        /// <summary>
        /// Key uRLInfoAbout. A binding written as urlInfoAbout or URLInfoAbout would not match this
        /// key.
        /// </summary>
        [Export("uRLInfoAbout")]
        public string URLInfoAbout
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.URLInfoAbout == null) { return string.Empty; }
                
                return _remoteProgram.URLInfoAbout;
            }
            set
            {
                if (_remoteProgram.URLInfoAbout != value)
                {
                    WillChangeValue("uRLInfoAbout");
                    _remoteProgram.URLInfoAbout = value;
                    DidChangeValue("uRLInfoAbout");
                    OnPropertyChanged("URLInfoAbout");

                }
            }
        }
        /// <summary>
        /// Key uRLUpdateInfo, notice name URLUpdateInfo. Both names must change together if the
        /// property is renamed.
        /// </summary>
        [Export("uRLUpdateInfo")]
        public string URLUpdateInfo
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.URLUpdateInfo == null) { return string.Empty; }
                
                return _remoteProgram.URLUpdateInfo;
            }
            set
            {
                if (_remoteProgram.URLUpdateInfo != value)
                {
                    WillChangeValue("uRLUpdateInfo");
                    _remoteProgram.URLUpdateInfo = value;
                    DidChangeValue("uRLUpdateInfo");
                    OnPropertyChanged("URLUpdateInfo");

                }
            }
        }
        /// <summary>
        /// Key vendor. An unchanged value written back by a binding raises no notification because
        /// of the equality gate in the setter.
        /// </summary>
        [Export("vendor")]
        public string Vendor
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.Vendor == null) { return string.Empty; }
                
                return _remoteProgram.Vendor;
            }
            set
            {
                if (_remoteProgram.Vendor != value)
                {
                    WillChangeValue("vendor");
                    _remoteProgram.Vendor = value;
                    DidChangeValue("vendor");
                    OnPropertyChanged("Vendor");

                }
            }
        }
        /// <summary>
        /// Held as a string, so no version ordering is applied. The setter only checks for
        /// inequality, for example "1.10" versus "1.9".
        /// </summary>
        [Export("version")]
        public string Version
        {
            get
            {
                if (_remoteProgram == null) { return null; }
                if (_remoteProgram.Version == null) { return string.Empty; }
                
                return _remoteProgram.Version;
            }
            set
            {
                if (_remoteProgram.Version != value)
                {
                    WillChangeValue("version");
                    _remoteProgram.Version = value;
                    DidChangeValue("version");
                    OnPropertyChanged("Version");
                }
            }
        }
        /// <summary>
        /// uint key. Like Size and AssignmentType, it reads 0 when nothing is wrapped.
        /// </summary>
        [Export("wordCount")]
        public uint WordCount
        {
            get
            {
                if (_remoteProgram == null) { return 0; }

                return _remoteProgram.WordCount;
            }
            set
            {
                if (_remoteProgram.WordCount != value)
                {
                    WillChangeValue("wordCount");
                    _remoteProgram.WordCount = value;
                    DidChangeValue("wordCount");
                    OnPropertyChanged("WordCount");
                }
            }
        }



        /// <summary>
        /// Exported so the Objective-C runtime can ask which keys notify observers automatically.
        /// It returns false for each key in _excludedKeys, leaving those to the manual calls in the
        /// setters, and true for any other key. For example, "caption" gives false and an unlisted
        /// key gives true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if(_excludedKeys != null)
            {
                // Contains on a string array uses default string equality, which is ordinal and
                // case-sensitive. So "Caption" with a capital C is not found, and the method
                // returns true for it.
                bool exist = _excludedKeys.Contains(key);
                if (exist)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Returns the wrapped instance itself, the same object the setters modify. It has no
        /// Export attribute, so C# can reach it but it is not a KVO key.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.RemoteProgram RemoteProgram
        {
            get
            {
                return _remoteProgram;
            }

        }
    }

}
