/*
 * Exposes a block of boolean option flags to Cocoa key-value coding and observing, each one a
 * pass-through to a property of the same name on the field c243c40e8506061110f9ed0179cedfe3e that
 * the partial OptionModel class holds. Every getter falls back to false while that field is null,
 * so bound controls can read before it is assigned. Every setter compares first and, only on a
 * real change, brackets the write with WillChangeValue and DidChangeValue, then calls
 * OnPropertyChanged with the same camelCase key the Export attribute publishes. Setters read the
 * field without a null test, so the field must be assigned before any write reaches them.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// The Export name is the key Objective-C sees, and the three notification calls in the
        /// setter repeat it verbatim, so renaming one copy without the others leaves observers of
        /// that key without updates.
        /// </summary>
        [Export("disableExecuteTypingMacroBalloon")]
        public bool DisableExecuteTypingMacroBalloon
        {
            get
            {
                // Reading before c243c40e8506061110f9ed0179cedfe3e is set yields false rather than
                // throwing, so a binding that asks for this key early gets a plain unchecked
                // value.
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableExecuteTypingMacroBalloon;
            }
            set
            {
                // Comparing first makes assigning the current value a no-op: no KVO callbacks and
                // no OnPropertyChanged call, so a binding that writes back the value it just read
                // triggers nothing further.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableExecuteTypingMacroBalloon != value)
                {
                    // WillChangeValue has to come before the assignment so observers that ask for
                    // the old value still get it; DidChangeValue after it delivers the new one,
                    // and the two calls must stay paired.
                    WillChangeValue("disableExecuteTypingMacroBalloon");
                    c243c40e8506061110f9ed0179cedfe3e.DisableExecuteTypingMacroBalloon = value;
                    DidChangeValue("disableExecuteTypingMacroBalloon");
                    // OnPropertyChanged receives the exported key, not the C# name
                    // DisableExecuteTypingMacroBalloon, so any handler matching on names has to
                    // use the camelCase form.
                    OnPropertyChanged("disableExecuteTypingMacroBalloon");
                }
            }
        }

        /// <summary>
        /// With the stored DisableFooterMac false, setting true passes the inequality test, so
        /// observers see will-change, the stored value becomes true, then did-change and
        /// OnPropertyChanged run; setting true a second time stops at the test and nothing fires.
        /// </summary>
        [Export("disableFooterMac")]
        public bool DisableFooterMac
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableFooterMac;
            }
            set
            {
                // This read of c243c40e8506061110f9ed0179cedfe3e has no null guard, unlike the
                // getter above, so a write while the field is null ends in a
                // NullReferenceException before any notification goes out.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableFooterMac != value)
                {
                    WillChangeValue("disableFooterMac");
                    c243c40e8506061110f9ed0179cedfe3e.DisableFooterMac = value;
                    DidChangeValue("disableFooterMac");
                    OnPropertyChanged("disableFooterMac");
                }
            }
        }

        /// <summary>
        /// The key keeps the acronym in capitals, and key-value coding matches keys
        /// case-sensitively, so a binding spelled disableHdpiScaling would not resolve to this
        /// property.
        /// </summary>
        [Export("disableHDPIScaling")]
        public bool DisableHDPIScaling
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableHDPIScaling;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableHDPIScaling != value)
                {
                    // All four calls use the identical string disableHDPIScaling; if one differed
                    // in case, that call would announce a change on a key with no matching
                    // property.
                    WillChangeValue("disableHDPIScaling");
                    c243c40e8506061110f9ed0179cedfe3e.DisableHDPIScaling = value;
                    DidChangeValue("disableHDPIScaling");
                    OnPropertyChanged("disableHDPIScaling");
                }
            }
        }

        /// <summary>
        /// This property and DisableHttpLinkerPrivateVault below are separate members of the same
        /// backing field; changing one sends no notification for the other's key.
        /// </summary>
        [Export("disableHttpLinker")]
        public bool DisableHttpLinker
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableHttpLinker;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableHttpLinker != value)
                {
                    // Only disableHttpLinker is announced here; observers of
                    // disableHttpLinkerPrivateVault are not told, even though both values live on
                    // c243c40e8506061110f9ed0179cedfe3e.
                    WillChangeValue("disableHttpLinker");
                    c243c40e8506061110f9ed0179cedfe3e.DisableHttpLinker = value;
                    DidChangeValue("disableHttpLinker");
                    OnPropertyChanged("disableHttpLinker");
                }
            }
        }

        [Export("disableHttpLinkerPrivateVault")]
        public bool DisableHttpLinkerPrivateVault
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableHttpLinkerPrivateVault;
            }
            set
            {
                // The comparison reads through to c243c40e8506061110f9ed0179cedfe3e each time
                // instead of a cached copy, so a value written to that field directly, bypassing
                // this setter, is what the next comparison sees, and no notification went out for
                // that direct write.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableHttpLinkerPrivateVault != value)
                {
                    WillChangeValue("disableHttpLinkerPrivateVault");
                    c243c40e8506061110f9ed0179cedfe3e.DisableHttpLinkerPrivateVault = value;
                    DidChangeValue("disableHttpLinkerPrivateVault");
                    OnPropertyChanged("disableHttpLinkerPrivateVault");
                }
            }
        }

        [Export("disableInternetCheck")]
        public bool DisableInternetCheck
        {
            get
            {
                // The null fallback is false for every flag in this file, so until the field is
                // assigned, any control bound to disableInternetCheck shows false.
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableInternetCheck;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableInternetCheck != value)
                {
                    // The key passed to the KVO calls matches the Export on DisableInternetCheck,
                    // which is what lets Cocoa observers registered on that key receive the
                    // change.
                    WillChangeValue("disableInternetCheck");
                    c243c40e8506061110f9ed0179cedfe3e.DisableInternetCheck = value;
                    DidChangeValue("disableInternetCheck");
                    OnPropertyChanged("disableInternetCheck");
                }
            }
        }

        [Export("disableLicensesWarnings")]
        public bool DisableLicensesWarnings
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableLicensesWarnings;
            }
            set
            {
                // Because bool has only two values, the guard lets through exactly one kind of
                // write: the one that flips the stored flag from true to false or from false to
                // true.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableLicensesWarnings != value)
                {
                    WillChangeValue("disableLicensesWarnings");
                    c243c40e8506061110f9ed0179cedfe3e.DisableLicensesWarnings = value;
                    DidChangeValue("disableLicensesWarnings");
                    OnPropertyChanged("disableLicensesWarnings");
                }
            }
        }

        /// <summary>
        /// Getter and setter both go straight to the backing field, so this property holds no state
        /// of its own; its value is whatever c243c40e8506061110f9ed0179cedfe3e currently stores.
        /// </summary>
        [Export("disableLockFileMenu")]
        public bool DisableLockFileMenu
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableLockFileMenu;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableLockFileMenu != value)
                {
                    // The stored value changes between the two KVO calls and nowhere else, so an
                    // observer that reads the property inside its will-change callback still sees
                    // the old flag.
                    WillChangeValue("disableLockFileMenu");
                    c243c40e8506061110f9ed0179cedfe3e.DisableLockFileMenu = value;
                    DidChangeValue("disableLockFileMenu");
                    // OnPropertyChanged runs after DidChangeValue, so by the time it is called,
                    // KVO observers have already been handed the new value.
                    OnPropertyChanged("disableLockFileMenu");
                }
            }
        }

        /// <summary>
        /// Distinct from disableRibbonQuickToolBar further down: a different key and a different
        /// member on the backing field, with no notifications shared between them.
        /// </summary>
        [Export("disableLockRibbonQuickToolBar")]
        public bool DisableLockRibbonQuickToolBar
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableLockRibbonQuickToolBar;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableLockRibbonQuickToolBar != value)
                {
                    WillChangeValue("disableLockRibbonQuickToolBar");
                    c243c40e8506061110f9ed0179cedfe3e.DisableLockRibbonQuickToolBar = value;
                    DidChangeValue("disableLockRibbonQuickToolBar");
                    OnPropertyChanged("disableLockRibbonQuickToolBar");
                }
            }
        }

        [Export("disableLogoffConfirmationMessage")]
        public bool DisableLogoffConfirmationMessage
        {
            get
            {
                // The null test is on the backing field itself, not on the flag; the flag is a
                // non-nullable bool and is always either true or false.
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableLogoffConfirmationMessage;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableLogoffConfirmationMessage != value)
                {
                    // The will and did calls name the key rather than a selector or property
                    // reference, so the string is the only link between this notification and the
                    // exported property.
                    WillChangeValue("disableLogoffConfirmationMessage");
                    c243c40e8506061110f9ed0179cedfe3e.DisableLogoffConfirmationMessage = value;
                    DidChangeValue("disableLogoffConfirmationMessage");
                    OnPropertyChanged("disableLogoffConfirmationMessage");
                }
            }
        }

        /// <summary>
        /// Separate from disableOfflineMultiThread below; setting one leaves the other's stored
        /// value and its observers untouched.
        /// </summary>
        [Export("disableMultiThreadLoading")]
        public bool DisableMultiThreadLoading
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableMultiThreadLoading;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableMultiThreadLoading != value)
                {
                    // The notifications are raised on whichever thread runs the setter; nothing
                    // here dispatches them to another thread.
                    WillChangeValue("disableMultiThreadLoading");
                    c243c40e8506061110f9ed0179cedfe3e.DisableMultiThreadLoading = value;
                    DidChangeValue("disableMultiThreadLoading");
                    OnPropertyChanged("disableMultiThreadLoading");
                }
            }
        }

        [Export("disableOfflineMultiThread")]
        public bool DisableOfflineMultiThread
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableOfflineMultiThread;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableOfflineMultiThread != value)
                {
                    // The same compare, will, assign, did, notify order as every other setter
                    // here; reordering the assignment ahead of WillChangeValue would hand
                    // observers the new value where they expect the old one.
                    WillChangeValue("disableOfflineMultiThread");
                    c243c40e8506061110f9ed0179cedfe3e.DisableOfflineMultiThread = value;
                    DidChangeValue("disableOfflineMultiThread");
                    OnPropertyChanged("disableOfflineMultiThread");
                }
            }
        }

        /// <summary>
        /// With the stored flag true, writing false makes the test true != false hold, so the four
        /// calls run in order and the getter returns false afterwards.
        /// </summary>
        [Export("disableOpenOnEnterKey")]
        public bool DisableOpenOnEnterKey
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableOpenOnEnterKey;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableOpenOnEnterKey != value)
                {
                    WillChangeValue("disableOpenOnEnterKey");
                    c243c40e8506061110f9ed0179cedfe3e.DisableOpenOnEnterKey = value;
                    DidChangeValue("disableOpenOnEnterKey");
                    OnPropertyChanged("disableOpenOnEnterKey");
                }
            }
        }

        [Export("disablePwnedCheck")]
        public bool DisablePwnedCheck
        {
            get
            {
                // Returning false here is a fallback of this wrapper only; it does not write
                // anything back to c243c40e8506061110f9ed0179cedfe3e.
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisablePwnedCheck;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisablePwnedCheck != value)
                {
                    // Inside the bracketed block the backing field is written exactly once, so
                    // observers get exactly one will and one did notification per effective
                    // change.
                    WillChangeValue("disablePwnedCheck");
                    c243c40e8506061110f9ed0179cedfe3e.DisablePwnedCheck = value;
                    DidChangeValue("disablePwnedCheck");
                    OnPropertyChanged("disablePwnedCheck");
                }
            }
        }

        /// <summary>
        /// This and the two RDP flags after it are independent keys; each setter announces only its
        /// own key, never the others.
        /// </summary>
        [Export("disableRDPLocalDevices")]
        public bool DisableRDPLocalDevices
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableRDPLocalDevices;
            }
            set
            {
                // The guard compares against the live stored value, so two quick writes of true
                // and true produce one notification set, not two.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableRDPLocalDevices != value)
                {
                    WillChangeValue("disableRDPLocalDevices");
                    c243c40e8506061110f9ed0179cedfe3e.DisableRDPLocalDevices = value;
                    DidChangeValue("disableRDPLocalDevices");
                    OnPropertyChanged("disableRDPLocalDevices");
                }
            }
        }

        [Export("disableRDPVirtualChannel")]
        public bool DisableRDPVirtualChannel
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableRDPVirtualChannel;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableRDPVirtualChannel != value)
                {
                    WillChangeValue("disableRDPVirtualChannel");
                    c243c40e8506061110f9ed0179cedfe3e.DisableRDPVirtualChannel = value;
                    DidChangeValue("disableRDPVirtualChannel");
                    OnPropertyChanged("disableRDPVirtualChannel");
                }
            }
        }

        /// <summary>
        /// The Export key keeps the mixed case Winposstr exactly as the C# name does, and binding
        /// paths must match it character for character.
        /// </summary>
        [Export("disableRDPWinposstr")]
        public bool DisableRDPWinposstr
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableRDPWinposstr;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableRDPWinposstr != value)
                {
                    WillChangeValue("disableRDPWinposstr");
                    c243c40e8506061110f9ed0179cedfe3e.DisableRDPWinposstr = value;
                    DidChangeValue("disableRDPWinposstr");
                    OnPropertyChanged("disableRDPWinposstr");
                }
            }
        }

        /// <summary>
        /// The longest key in this file; the string appears once in Export and three times in the
        /// setter, so a typo in any one copy leaves that notification on a key nobody observes.
        /// </summary>
        [Export("disableResilientDatabaseConnectionHandling")]
        public bool DisableResilientDatabaseConnectionHandling
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableResilientDatabaseConnectionHandling;
            }
            set
            {
                // A write that does not change the value skips the whole block, so this option's
                // listeners are not woken by redundant assignments.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableResilientDatabaseConnectionHandling != value)
                {
                    WillChangeValue("disableResilientDatabaseConnectionHandling");
                    c243c40e8506061110f9ed0179cedfe3e.DisableResilientDatabaseConnectionHandling = value;
                    DidChangeValue("disableResilientDatabaseConnectionHandling");
                    OnPropertyChanged("disableResilientDatabaseConnectionHandling");
                }
            }
        }

        /// <summary>
        /// Like every getter here it performs no caching, so a read always reflects the backing
        /// field at that moment, or false while it is null.
        /// </summary>
        [Export("disableRibbonMac")]
        public bool DisableRibbonMac
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableRibbonMac;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableRibbonMac != value)
                {
                    // WillChangeValue and DidChangeValue come from NSObject, which this class
                    // derives from; they are what make this property observable by Cocoa bindings.
                    WillChangeValue("disableRibbonMac");
                    c243c40e8506061110f9ed0179cedfe3e.DisableRibbonMac = value;
                    DidChangeValue("disableRibbonMac");
                    OnPropertyChanged("disableRibbonMac");
                }
            }
        }

        /// <summary>
        /// Not to be confused with disableLockRibbonQuickToolBar above; the two differ only by the
        /// Lock part of the key and are stored and notified separately.
        /// </summary>
        [Export("disableRibbonQuickToolBar")]
        public bool DisableRibbonQuickToolBar
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableRibbonQuickToolBar;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableRibbonQuickToolBar != value)
                {
                    WillChangeValue("disableRibbonQuickToolBar");
                    c243c40e8506061110f9ed0179cedfe3e.DisableRibbonQuickToolBar = value;
                    DidChangeValue("disableRibbonQuickToolBar");
                    OnPropertyChanged("disableRibbonQuickToolBar");
                }
            }
        }

        /// <summary>
        /// Reads never notify; only an effective write through the setter produces the three calls
        /// below.
        /// </summary>
        [Export("disableSendingAnalytics")]
        public bool DisableSendingAnalytics
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableSendingAnalytics;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DisableSendingAnalytics != value)
                {
                    // The exported key and the stored member share the same name apart from the
                    // first letter's case, which is the pattern every property in this file keeps.
                    WillChangeValue("disableSendingAnalytics");
                    c243c40e8506061110f9ed0179cedfe3e.DisableSendingAnalytics = value;
                    DidChangeValue("disableSendingAnalytics");
                    OnPropertyChanged("disableSendingAnalytics");
                }
            }
        }

        [Export("disableSmartAutoExpandFilter")]
        public bool DisableSmartAutoExpandFilter
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableSmartAutoExpandFilter;
            }
            set
            {
                // Setting this to its existing value is silent, so code that pushes a whole set of
                // options back in bulk only notifies for the flags that actually differ.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableSmartAutoExpandFilter != value)
                {
                    WillChangeValue("disableSmartAutoExpandFilter");
                    c243c40e8506061110f9ed0179cedfe3e.DisableSmartAutoExpandFilter = value;
                    DidChangeValue("disableSmartAutoExpandFilter");
                    OnPropertyChanged("disableSmartAutoExpandFilter");
                }
            }
        }

        [Export("disableSmartTrayIconPosition")]
        public bool DisableSmartTrayIconPosition
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableSmartTrayIconPosition;
            }
            set
            {
                // Reaching here requires c243c40e8506061110f9ed0179cedfe3e to be non-null, since
                // the comparison dereferences it before anything else happens.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableSmartTrayIconPosition != value)
                {
                    WillChangeValue("disableSmartTrayIconPosition");
                    c243c40e8506061110f9ed0179cedfe3e.DisableSmartTrayIconPosition = value;
                    DidChangeValue("disableSmartTrayIconPosition");
                    OnPropertyChanged("disableSmartTrayIconPosition");
                }
            }
        }

        [Export("disableStackTrace")]
        public bool DisableStackTrace
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableStackTrace;
            }
            set
            {
                // The test guards all three notifications and the assignment together, so either
                // everything below runs or nothing does.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableStackTrace != value)
                {
                    WillChangeValue("disableStackTrace");
                    c243c40e8506061110f9ed0179cedfe3e.DisableStackTrace = value;
                    DidChangeValue("disableStackTrace");
                    OnPropertyChanged("disableStackTrace");
                }
            }
        }

        [Export("disableTreeListHorizontalScrollBar")]
        public bool DisableTreeListHorizontalScrollBar
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableTreeListHorizontalScrollBar;
            }
            set
            {
                // With the stored flag false and a write of false, the comparison fails and the
                // method returns without touching the field or raising anything.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableTreeListHorizontalScrollBar != value)
                {
                    WillChangeValue("disableTreeListHorizontalScrollBar");
                    c243c40e8506061110f9ed0179cedfe3e.DisableTreeListHorizontalScrollBar = value;
                    DidChangeValue("disableTreeListHorizontalScrollBar");
                    OnPropertyChanged("disableTreeListHorizontalScrollBar");
                }
            }
        }

        [Export("disableTypingMacroOptimization")]
        public bool DisableTypingMacroOptimization
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableTypingMacroOptimization;
            }
            set
            {
                // Changing this flag affects only the disableTypingMacroOptimization key;
                // disableExecuteTypingMacroBalloon at the top of the file is stored and announced
                // separately.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableTypingMacroOptimization != value)
                {
                    WillChangeValue("disableTypingMacroOptimization");
                    c243c40e8506061110f9ed0179cedfe3e.DisableTypingMacroOptimization = value;
                    DidChangeValue("disableTypingMacroOptimization");
                    OnPropertyChanged("disableTypingMacroOptimization");
                }
            }
        }

        [Export("disableUserGravatar")]
        public bool DisableUserGravatar
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DisableUserGravatar;
            }
            set
            {
                // Because OnPropertyChanged is called last, any exception from it is raised after
                // the stored value and KVO observers have already been updated.
                if (c243c40e8506061110f9ed0179cedfe3e.DisableUserGravatar != value)
                {
                    WillChangeValue("disableUserGravatar");
                    c243c40e8506061110f9ed0179cedfe3e.DisableUserGravatar = value;
                    DidChangeValue("disableUserGravatar");
                    OnPropertyChanged("disableUserGravatar");
                }
            }
        }

        /// <summary>
        /// The prefix is Dont rather than Disable, but the mechanics are identical: null fallback
        /// to false on read, guarded and bracketed notification on write.
        /// </summary>
        [Export("dontExpandFoldersInPromptForCredentials")]
        public bool DontExpandFoldersInPromptForCredentials
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DontExpandFoldersInPromptForCredentials;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DontExpandFoldersInPromptForCredentials != value)
                {
                    WillChangeValue("dontExpandFoldersInPromptForCredentials");
                    c243c40e8506061110f9ed0179cedfe3e.DontExpandFoldersInPromptForCredentials = value;
                    DidChangeValue("dontExpandFoldersInPromptForCredentials");
                    OnPropertyChanged("dontExpandFoldersInPromptForCredentials");
                }
            }
        }

        /// <summary>
        /// The getter gives false when the backing field is absent, the same answer as an explicit
        /// false stored on it, so a reader cannot tell the two cases apart.
        /// </summary>
        [Export("dontShowFreeUpgradePeriodOver")]
        public bool DontShowFreeUpgradePeriodOver
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DontShowFreeUpgradePeriodOver;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.DontShowFreeUpgradePeriodOver != value)
                {
                    WillChangeValue("dontShowFreeUpgradePeriodOver");
                    c243c40e8506061110f9ed0179cedfe3e.DontShowFreeUpgradePeriodOver = value;
                    DidChangeValue("dontShowFreeUpgradePeriodOver");
                    OnPropertyChanged("dontShowFreeUpgradePeriodOver");
                }
            }
        }

        /// <summary>
        /// The last flag follows the same key discipline: dontShowSubscriptionExpired in Export and
        /// in all three calls of the setter below.
        /// </summary>
        [Export("dontShowSubscriptionExpired")]
        public bool DontShowSubscriptionExpired
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                    return false;

                return c243c40e8506061110f9ed0179cedfe3e.DontShowSubscriptionExpired;
            }
            set
            {
                // Only an actual change to DontShowSubscriptionExpired on the backing field
                // reaches the notification block; repeated writes of the same value are dropped
                // here.
                if (c243c40e8506061110f9ed0179cedfe3e.DontShowSubscriptionExpired != value)
                {
                    WillChangeValue("dontShowSubscriptionExpired");
                    c243c40e8506061110f9ed0179cedfe3e.DontShowSubscriptionExpired = value;
                    DidChangeValue("dontShowSubscriptionExpired");
                    OnPropertyChanged("dontShowSubscriptionExpired");
                }
            }
        }
    }
}
