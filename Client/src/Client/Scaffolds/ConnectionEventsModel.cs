/*
 * Sits between Cocoa bindings and one ConnectionEvents settings object, turning each exported KVC
 * key into a read or write on that object. A read goes through a getter that falls back to null, 0
 * or false when no object is wrapped. A write goes through a setter that returns early on an equal
 * value, wraps the store in WillChangeValue and DidChangeValue, then raises PropertyChanged.
 * AutomaticallyNotifiesObserversForKey turns off the runtime's own notices for the keys whose
 * setters send them by hand. Pick lists are built once per instance and cached, while selections
 * arrive as EnumValueModel objects that are checked with Enum.IsDefined before being cast and
 * stored. The wrapped object must exist before any setter, derived key or matching helper runs,
 * and EngineCurrencyManager.CurrentUIEngine must be set before the first read of the macro script
 * list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.MacKeyServices.Enums;
using Daldevel.MacKeyServices;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Implementation;
using Foundation;
using static Daldevel.RemoteDesktopManager.Extensions;

namespace Client.Scaffolds
{
    /// <summary>
    /// A key-value coding wrapper around one ConnectionEvents object, used by Cocoa bindings. Each
    /// exported key reads and writes the wrapped object directly, so edits reach the caller's
    /// instance at once, with nothing to commit or roll back. Every change is reported on two
    /// channels: KVO notices for AppKit observers and PropertyChanged for .NET listeners.
    /// </summary>
    public class ConnectionEventsModel: NSObject
    {
        /// <summary>
        /// Fully qualified because the field has the same name as its type. It can be null only
        /// through the second constructor. The getters handle that case; the setters and the
        /// derived members at the end of the class do not.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.ConnectionEvents ConnectionEvents;
        /// <summary>
        /// AutomaticallyNotifiesObserversForKey answers false for any key listed here. The array is
        /// empty, so it changes no answer.
        /// </summary>
        static readonly string [] AutomaticallyNotifiedKeys = { };
        /// <summary>
        /// Lazily filled caches for the pick lists; null means the list has not been built yet.
        /// </summary>
        NSArray AvailableBeforeConnectionPowerOnModesValue;
        /// <summary>
        /// Filled only by the AvailableEventTypes getter. The eventType getter reads it through
        /// that property each time it looks up the current selection.
        /// </summary>
        NSArray EventTypeAvailableValues;
        /// <summary>
        /// Holds ConnectionModel wrappers, not the session tool objects themselves, which is the
        /// element type UIHelperQueryValueMatching3 is written against.
        /// </summary>
        NSArray availableMacroScripts;
        /// <summary>
        /// Filled by the AvailableMessagePromptModes getter. UIHelperQueryValueMatching6 compares
        /// EnumValueModel entries of this kind with the stored prompt mode.
        /// </summary>
        NSArray availableMessagePromptModes;

        /// <summary>
        /// Used by the Objective-C runtime when it creates the managed peer of a native object. A
        /// fresh ConnectionEvents is made so that every setter has an object to write to.
        /// </summary>
        public ConnectionEventsModel(IntPtr handle)
            : base(handle)
        {
            // Without this line the field would be null, and the first write through a binding
            // would throw NullReferenceException.
            ConnectionEvents = new Daldevel.RemoteDesktopManager.Business.ConnectionEvents();
        }

        /// <summary>
        /// Wraps the caller's object without copying it, so both sides see every edit. A null
        /// argument is accepted. Reads then return null, 0 or false, while writes throw
        /// NullReferenceException.
        /// </summary>
        public ConnectionEventsModel(Daldevel.RemoteDesktopManager.Business.ConnectionEvents connectionEvents)
        {
            // With no base(handle) call, the parameterless NSObject constructor runs first. The
            // four pick-list caches start null here, just as they do in the handle constructor.
            ConnectionEvents = connectionEvents;
        }

        /// <summary>
        /// The .NET change channel, separate from KVO. It is raised with the C# property name,
        /// while KVO uses the camel-case Export key.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected, so a subclass can raise PropertyChanged for its own members by passing their
        /// C# names. Nothing checks that the name belongs to a real property.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            // The event args carry only the name, so a listener must read the property back to get
            // the new value. For a string key, that read turns a stored null into string.Empty.
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The Export name is the KVO key. It must match the strings passed to WillChangeValue and
        /// DidChangeValue and the case label in AutomaticallyNotifiesObserversForKey, or observers
        /// miss the change. Every string key below follows the same pattern.
        /// </summary>
        [Export("afterConnectionCommandLine")]
        public string AfterConnectionCommandLine
        {
            get
            {
                // With no ConnectionEvents, string keys read as null. A wrapped object whose value
                // is null reads as string.Empty, so a binding can tell the two cases apart.
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    // A stored null is turned into string.Empty, so an existing object never hands
                    // nil to bound text.
                    return ConnectionEvents.AfterConnectionCommandLine ?? string.Empty;
                }
            }
            set
            {
                // Compares against the raw stored value, not the getter's result. Writing "" over
                // a stored null therefore counts as a change and stores "". An equal value returns
                // early, so writing back an unchanged value sends no notices.
                if (ConnectionEvents.AfterConnectionCommandLine != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it.
                    // Observers that ask for the old value get it from the first call and the new
                    // value from the second.
                    WillChangeValue ("afterConnectionCommandLine");
                    // The string is stored exactly as given, with no trimming or checking; null
                    // included.
                    ConnectionEvents.AfterConnectionCommandLine = value;
                    DidChangeValue ("afterConnectionCommandLine");
                    // Raised after the KVO pair, so .NET listeners run after Cocoa observers have
                    // already been told of the new value.
                    OnPropertyChanged ("AfterConnectionCommandLine");
                }
            }
        }

        /// <summary>
        /// The text is kept and returned as given. Nothing in this class reads it or touches the
        /// system clipboard, and the clipboard text of each of the other three steps is a separate
        /// stored string.
        /// </summary>
        [Export("afterConnectionCopyToClipboard")]
        public string AfterConnectionCopyToClipboard
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionCopyToClipboard ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionCopyToClipboard != value)
                {
                    WillChangeValue ("afterConnectionCopyToClipboard");
                    ConnectionEvents.AfterConnectionCopyToClipboard = value;
                    DidChangeValue ("afterConnectionCopyToClipboard");
                    OnPropertyChanged ("AfterConnectionCopyToClipboard");
                }
            }
        }

        /// <summary>
        /// The script body travels as a single string, so each write compares the whole old and new
        /// text before anything is sent. A one-character change still yields one Will/Did pair and
        /// one PropertyChanged.
        /// </summary>
        [Export("afterConnectionEmbeddedPowerShellScript")]
        public string AfterConnectionEmbeddedPowerShellScript
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionEmbeddedPowerShellScript ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionEmbeddedPowerShellScript != value)
                {
                    WillChangeValue ("afterConnectionEmbeddedPowerShellScript");
                    ConnectionEvents.AfterConnectionEmbeddedPowerShellScript = value;
                    DidChangeValue ("afterConnectionEmbeddedPowerShellScript");
                    OnPropertyChanged ("AfterConnectionEmbeddedPowerShellScript");
                }
            }
        }

        /// <summary>
        /// Stored as free text. Nothing here checks that it names an entry of
        /// AvailableMacroScripts, so an ID that matches no tool is kept and read back unchanged.
        /// </summary>
        [Export("afterConnectionMacroScriptID")]
        public string AfterConnectionMacroScriptID
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionMacroScriptID ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionMacroScriptID != value)
                {
                    WillChangeValue ("afterConnectionMacroScriptID");
                    ConnectionEvents.AfterConnectionMacroScriptID = value;
                    DidChangeValue ("afterConnectionMacroScriptID");
                    OnPropertyChanged ("AfterConnectionMacroScriptID");
                }
            }
        }

        /// <summary>
        /// AfterConnectionPause, ConnectionPause, BeforeDisconnectionPause and DisconnectionPause
        /// are four separate stored ints, and each setter touches and notifies only its own key.
        /// For example, writing 5 over a stored 5 sends nothing, while 5 over 3 sends one KVO pair
        /// and one PropertyChanged.
        /// </summary>
        [Export("afterConnectionPause")]
        public int AfterConnectionPause
        {
            get
            {
                // Numeric keys read 0 when there is no ConnectionEvents, the same as a stored 0,
                // so a binding cannot tell the two apart.
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionPause;
                }
            }
            set
            {
                // Any int is accepted here, negatives included; this layer enforces no range. The
                // same holds for every numeric key below.
                if (ConnectionEvents.AfterConnectionPause != value)
                {
                    WillChangeValue ("afterConnectionPause");
                    ConnectionEvents.AfterConnectionPause = value;
                    DidChangeValue ("afterConnectionPause");
                    OnPropertyChanged ("AfterConnectionPause");
                }
            }
        }

        /// <summary>
        /// A write of the state the flag already holds is absorbed by the early return. Turning the
        /// flag on and then off again therefore sends two full rounds of notices, while writing
        /// true twice in a row sends only one.
        /// </summary>
        [Export("afterConnectionPowerShellNoExit")]
        public bool AfterConnectionPowerShellNoExit
        {
            get
            {
                // Boolean keys read false when there is no ConnectionEvents, the same as a stored
                // false.
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionPowerShellNoExit;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionPowerShellNoExit != value)
                {
                    WillChangeValue ("afterConnectionPowerShellNoExit");
                    ConnectionEvents.AfterConnectionPowerShellNoExit = value;
                    DidChangeValue ("afterConnectionPowerShellNoExit");
                    OnPropertyChanged ("AfterConnectionPowerShellNoExit");
                }
            }
        }

        /// <summary>
        /// Kept apart from the ResizeWindow flags of the before-connection, after-disconnection and
        /// before-disconnection steps. No setter here keeps them in step.
        /// </summary>
        [Export("afterConnectionPowerShellResizeWindow")]
        public bool AfterConnectionPowerShellResizeWindow
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionPowerShellResizeWindow;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionPowerShellResizeWindow != value)
                {
                    WillChangeValue ("afterConnectionPowerShellResizeWindow");
                    ConnectionEvents.AfterConnectionPowerShellResizeWindow = value;
                    DidChangeValue ("afterConnectionPowerShellResizeWindow");
                    OnPropertyChanged ("AfterConnectionPowerShellResizeWindow");
                }
            }
        }

        /// <summary>
        /// AfterConnectionPowerShellRunIn64Bits and AfterConnectionRunIn64Bits are different keys
        /// over different stored flags. Setting one leaves the other's value and its observers
        /// untouched.
        /// </summary>
        [Export("afterConnectionPowerShellRunIn64Bits")]
        public bool AfterConnectionPowerShellRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionPowerShellRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionPowerShellRunIn64Bits != value)
                {
                    WillChangeValue ("afterConnectionPowerShellRunIn64Bits");
                    ConnectionEvents.AfterConnectionPowerShellRunIn64Bits = value;
                    DidChangeValue ("afterConnectionPowerShellRunIn64Bits");
                    OnPropertyChanged ("AfterConnectionPowerShellRunIn64Bits");
                }
            }
        }

        /// <summary>
        /// Only the text is stored here. The only prompt mode this class writes is
        /// BeforeConnectionMessagePromptMode, through selectedMessagePromptMode, and it has no
        /// after-connection mode key.
        /// </summary>
        [Export("afterConnectionPromptMessage")]
        public string AfterConnectionPromptMessage
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionPromptMessage ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionPromptMessage != value)
                {
                    WillChangeValue ("afterConnectionPromptMessage");
                    ConnectionEvents.AfterConnectionPromptMessage = value;
                    DidChangeValue ("afterConnectionPromptMessage");
                    OnPropertyChanged ("AfterConnectionPromptMessage");
                }
            }
        }

        /// <summary>
        /// This class exposes four RunAsAdmin keys: afterConnection, beforeDisconnection,
        /// connection and disconnection. Each is stored separately and notified only by its own
        /// setter.
        /// </summary>
        [Export("afterConnectionRunAsAdmin")]
        public bool AfterConnectionRunAsAdmin
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionRunAsAdmin;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionRunAsAdmin != value)
                {
                    WillChangeValue ("afterConnectionRunAsAdmin");
                    ConnectionEvents.AfterConnectionRunAsAdmin = value;
                    DidChangeValue ("afterConnectionRunAsAdmin");
                    OnPropertyChanged ("AfterConnectionRunAsAdmin");
                }
            }
        }

        /// <summary>
        /// The plain RunIn64Bits keys exist for after connection, before disconnection, connection
        /// and disconnection, apart from the PowerShell variants. A write to any of them stays
        /// within its own stored flag.
        /// </summary>
        [Export("afterConnectionRunIn64Bits")]
        public bool AfterConnectionRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionRunIn64Bits != value)
                {
                    WillChangeValue ("afterConnectionRunIn64Bits");
                    ConnectionEvents.AfterConnectionRunIn64Bits = value;
                    DidChangeValue ("afterConnectionRunIn64Bits");
                    OnPropertyChanged ("AfterConnectionRunIn64Bits");
                }
            }
        }

        /// <summary>
        /// The file name is stored as received, with no check that the file exists and no change to
        /// the path. An empty string read back may stand for either a stored empty name or a stored
        /// null.
        /// </summary>
        [Export("afterConnectionScriptFileName")]
        public string AfterConnectionScriptFileName
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionScriptFileName ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionScriptFileName != value)
                {
                    WillChangeValue ("afterConnectionScriptFileName");
                    ConnectionEvents.AfterConnectionScriptFileName = value;
                    DidChangeValue ("afterConnectionScriptFileName");
                    OnPropertyChanged ("AfterConnectionScriptFileName");
                }
            }
        }

        /// <summary>
        /// No unit conversion happens in this layer. The bound int goes straight into the stored
        /// value and comes straight back out.
        /// </summary>
        [Export("afterConnectionTimeout")]
        public int AfterConnectionTimeout
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTimeout;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTimeout != value)
                {
                    WillChangeValue ("afterConnectionTimeout");
                    ConnectionEvents.AfterConnectionTimeout = value;
                    DidChangeValue ("afterConnectionTimeout");
                    OnPropertyChanged ("AfterConnectionTimeout");
                }
            }
        }

        /// <summary>
        /// The macro text itself, separate from AfterConnectionTypingMacroID. Writing one neither
        /// clears nor notifies the other, and afterConnectionLinkedTypingMacroID is derived only
        /// from the ID.
        /// </summary>
        [Export("afterConnectionTypingMacro")]
        public string AfterConnectionTypingMacro
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTypingMacro ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacro != value)
                {
                    WillChangeValue ("afterConnectionTypingMacro");
                    ConnectionEvents.AfterConnectionTypingMacro = value;
                    DidChangeValue ("afterConnectionTypingMacro");
                    OnPropertyChanged ("AfterConnectionTypingMacro");
                }
            }
        }

        /// <summary>
        /// AfterConnectionTypingMacroCommandDelayValue and AfterConnectionTypingMacroDelayValue are
        /// separate stored ints with separate KVO keys. A binding on one never sees writes to the
        /// other.
        /// </summary>
        [Export("afterConnectionTypingMacroCommandDelayValue")]
        public int AfterConnectionTypingMacroCommandDelayValue
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTypingMacroCommandDelayValue;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacroCommandDelayValue != value)
                {
                    WillChangeValue ("afterConnectionTypingMacroCommandDelayValue");
                    ConnectionEvents.AfterConnectionTypingMacroCommandDelayValue = value;
                    DidChangeValue ("afterConnectionTypingMacroCommandDelayValue");
                    OnPropertyChanged ("AfterConnectionTypingMacroCommandDelayValue");
                }
            }
        }

        /// <summary>
        /// Together with AfterConnectionTypingMacroInitialDelay, this gives the typing macro three
        /// independent delay values, none of which this class derives from another.
        /// </summary>
        [Export("afterConnectionTypingMacroDelayValue")]
        public int AfterConnectionTypingMacroDelayValue
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTypingMacroDelayValue;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacroDelayValue != value)
                {
                    WillChangeValue ("afterConnectionTypingMacroDelayValue");
                    ConnectionEvents.AfterConnectionTypingMacroDelayValue = value;
                    DidChangeValue ("afterConnectionTypingMacroDelayValue");
                    OnPropertyChanged ("AfterConnectionTypingMacroDelayValue");
                }
            }
        }

        /// <summary>
        /// Storing true or false here changes neither AfterConnectionMode nor
        /// AfterConnectionTypingMacroID. Only the afterConnectionLinkedTypingMacroID setter writes
        /// the mode.
        /// </summary>
        [Export("afterConnectionTypingMacroEnabled")]
        public bool AfterConnectionTypingMacroEnabled
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTypingMacroEnabled;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacroEnabled != value)
                {
                    WillChangeValue ("afterConnectionTypingMacroEnabled");
                    ConnectionEvents.AfterConnectionTypingMacroEnabled = value;
                    DidChangeValue ("afterConnectionTypingMacroEnabled");
                    OnPropertyChanged ("AfterConnectionTypingMacroEnabled");
                }
            }
        }

        /// <summary>
        /// Also written by the AfterConnectionLinkedTypingMacroID setter. A change made here
        /// directly leaves AfterConnectionMode as it was. It also sends no notice for
        /// afterConnectionLinkedTypingMacroID, whose value is derived from this one.
        /// </summary>
        [Export("afterConnectionTypingMacroID")]
        public string AfterConnectionTypingMacroID
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    // afterConnectionLinkedTypingMacroID reads this getter. A stored null
                    // therefore reaches it as string.Empty and is then shown as the Guid.Empty
                    // text.
                    return ConnectionEvents.AfterConnectionTypingMacroID ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacroID != value)
                {
                    WillChangeValue ("afterConnectionTypingMacroID");
                    ConnectionEvents.AfterConnectionTypingMacroID = value;
                    DidChangeValue ("afterConnectionTypingMacroID");
                    OnPropertyChanged ("AfterConnectionTypingMacroID");
                }
            }
        }

        /// <summary>
        /// Nothing else in this class reads it. Unlike the typing macro ID, it has no derived key
        /// and no effect on AfterConnectionMode.
        /// </summary>
        [Export("afterConnectionTypingMacroInitialDelay")]
        public int AfterConnectionTypingMacroInitialDelay
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTypingMacroInitialDelay;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacroInitialDelay != value)
                {
                    WillChangeValue ("afterConnectionTypingMacroInitialDelay");
                    ConnectionEvents.AfterConnectionTypingMacroInitialDelay = value;
                    DidChangeValue ("afterConnectionTypingMacroInitialDelay");
                    OnPropertyChanged ("AfterConnectionTypingMacroInitialDelay");
                }
            }
        }

        /// <summary>
        /// AfterConnectionTypingMacroPassword and AfterConnectionTypingMacroSafePassword are
        /// separate stored values; setting one neither changes nor notifies the other.
        /// </summary>
        [Export("afterConnectionTypingMacroPassword")]
        public string AfterConnectionTypingMacroPassword
        {
            // The stored text is handed to the binding as it is. This getter applies no masking or
            // other transformation.
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTypingMacroPassword ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacroPassword != value)
                {
                    WillChangeValue ("afterConnectionTypingMacroPassword");
                    ConnectionEvents.AfterConnectionTypingMacroPassword = value;
                    DidChangeValue ("afterConnectionTypingMacroPassword");
                    OnPropertyChanged ("AfterConnectionTypingMacroPassword");
                }
            }
        }

        /// <summary>
        /// Has its own case in AutomaticallyNotifiesObserversForKey, so the setter's manual pair is
        /// the only KVO notice observers get for it.
        /// </summary>
        [Export("afterConnectionTypingMacroSafePassword")]
        public string AfterConnectionTypingMacroSafePassword
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionTypingMacroSafePassword ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionTypingMacroSafePassword != value)
                {
                    WillChangeValue ("afterConnectionTypingMacroSafePassword");
                    ConnectionEvents.AfterConnectionTypingMacroSafePassword = value;
                    DidChangeValue ("afterConnectionTypingMacroSafePassword");
                    OnPropertyChanged ("AfterConnectionTypingMacroSafePassword");
                }
            }
        }

        /// <summary>
        /// This class has four UseDefaultWorkingDirectory keys, for afterConnection,
        /// beforeDisconnection, connection and disconnection, and no key for a directory path
        /// itself.
        /// </summary>
        [Export("afterConnectionUseDefaultWorkingDirectory")]
        public bool AfterConnectionUseDefaultWorkingDirectory
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionUseDefaultWorkingDirectory;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionUseDefaultWorkingDirectory != value)
                {
                    WillChangeValue ("afterConnectionUseDefaultWorkingDirectory");
                    ConnectionEvents.AfterConnectionUseDefaultWorkingDirectory = value;
                    DidChangeValue ("afterConnectionUseDefaultWorkingDirectory");
                    OnPropertyChanged ("AfterConnectionUseDefaultWorkingDirectory");
                }
            }
        }

        /// <summary>
        /// One of four WaitBeforeStart ints, for before and after connection and before and after
        /// disconnection. Each is stored and notified on its own.
        /// </summary>
        [Export("afterConnectionWaitBeforeStart")]
        public int AfterConnectionWaitBeforeStart
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionWaitBeforeStart;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionWaitBeforeStart != value)
                {
                    WillChangeValue ("afterConnectionWaitBeforeStart");
                    ConnectionEvents.AfterConnectionWaitBeforeStart = value;
                    DidChangeValue ("afterConnectionWaitBeforeStart");
                    OnPropertyChanged ("AfterConnectionWaitBeforeStart");
                }
            }
        }

        /// <summary>
        /// Like the WaitBeforeStart ints, WaitForExit exists once per step. Writing this flag has
        /// no effect on the timeout or pause values beside it.
        /// </summary>
        [Export("afterConnectionWaitForExit")]
        public bool AfterConnectionWaitForExit
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterConnectionWaitForExit;
                }
            }
            set
            {
                if (ConnectionEvents.AfterConnectionWaitForExit != value)
                {
                    WillChangeValue ("afterConnectionWaitForExit");
                    ConnectionEvents.AfterConnectionWaitForExit = value;
                    DidChangeValue ("afterConnectionWaitForExit");
                    OnPropertyChanged ("AfterConnectionWaitForExit");
                }
            }
        }

        /// <summary>
        /// Has its own stored string, apart from afterConnectionCommandLine. A value copied between
        /// the two keys is a plain string copy, so later edits to one do not carry over to the
        /// other.
        /// </summary>
        [Export("afterDisconnectionCommandLine")]
        public string AfterDisconnectionCommandLine
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionCommandLine ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionCommandLine != value)
                {
                    WillChangeValue ("afterDisconnectionCommandLine");
                    ConnectionEvents.AfterDisconnectionCommandLine = value;
                    DidChangeValue ("afterDisconnectionCommandLine");
                    OnPropertyChanged ("AfterDisconnectionCommandLine");
                }
            }
        }

        /// <summary>
        /// Kept separate from the after-connection clipboard text. Both getters turn a stored null
        /// into an empty string, so an unset value and an empty one look the same to the binding.
        /// </summary>
        [Export("afterDisconnectionCopyToClipboard")]
        public string AfterDisconnectionCopyToClipboard
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionCopyToClipboard ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionCopyToClipboard != value)
                {
                    WillChangeValue ("afterDisconnectionCopyToClipboard");
                    ConnectionEvents.AfterDisconnectionCopyToClipboard = value;
                    DidChangeValue ("afterDisconnectionCopyToClipboard");
                    OnPropertyChanged ("AfterDisconnectionCopyToClipboard");
                }
            }
        }

        /// <summary>
        /// No PowerShell options are bundled with the script text. NoExit, ResizeWindow and
        /// RunIn64Bits for this step are three further keys that must be written separately.
        /// </summary>
        [Export("afterDisconnectionEmbeddedPowerShellScript")]
        public string AfterDisconnectionEmbeddedPowerShellScript
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionEmbeddedPowerShellScript ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionEmbeddedPowerShellScript != value)
                {
                    WillChangeValue ("afterDisconnectionEmbeddedPowerShellScript");
                    ConnectionEvents.AfterDisconnectionEmbeddedPowerShellScript = value;
                    DidChangeValue ("afterDisconnectionEmbeddedPowerShellScript");
                    OnPropertyChanged ("AfterDisconnectionEmbeddedPowerShellScript");
                }
            }
        }

        /// <summary>
        /// Written and read as text only. A change here leaves every cached pick list as it was,
        /// because the caches are filled once and never cleared.
        /// </summary>
        [Export("afterDisconnectionMacroScriptID")]
        public string AfterDisconnectionMacroScriptID
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionMacroScriptID ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionMacroScriptID != value)
                {
                    WillChangeValue ("afterDisconnectionMacroScriptID");
                    ConnectionEvents.AfterDisconnectionMacroScriptID = value;
                    DidChangeValue ("afterDisconnectionMacroScriptID");
                    OnPropertyChanged ("AfterDisconnectionMacroScriptID");
                }
            }
        }

        /// <summary>
        /// Port-knock settings exist only for before connection and after disconnection, as an
        /// interval and a verbose level for each. The four ints are stored independently.
        /// </summary>
        [Export("afterDisconnectionPortKnockInterval")]
        public int AfterDisconnectionPortKnockInterval
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionPortKnockInterval;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionPortKnockInterval != value)
                {
                    WillChangeValue ("afterDisconnectionPortKnockInterval");
                    ConnectionEvents.AfterDisconnectionPortKnockInterval = value;
                    DidChangeValue ("afterDisconnectionPortKnockInterval");
                    OnPropertyChanged ("AfterDisconnectionPortKnockInterval");
                }
            }
        }

        /// <summary>
        /// The level is a plain int here, not an enum selection. Unlike the power-on and prompt
        /// modes, it goes through no Enum.IsDefined check.
        /// </summary>
        [Export("afterDisconnectionPortKnockVerboseLevel")]
        public int AfterDisconnectionPortKnockVerboseLevel
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionPortKnockVerboseLevel;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionPortKnockVerboseLevel != value)
                {
                    WillChangeValue ("afterDisconnectionPortKnockVerboseLevel");
                    ConnectionEvents.AfterDisconnectionPortKnockVerboseLevel = value;
                    DidChangeValue ("afterDisconnectionPortKnockVerboseLevel");
                    OnPropertyChanged ("AfterDisconnectionPortKnockVerboseLevel");
                }
            }
        }

        /// <summary>
        /// PowerShell flags are kept per step. Before connection, after connection, before
        /// disconnection and after disconnection each have their own NoExit, ResizeWindow and
        /// RunIn64Bits.
        /// </summary>
        [Export("afterDisconnectionPowerShellNoExit")]
        public bool AfterDisconnectionPowerShellNoExit
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionPowerShellNoExit;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionPowerShellNoExit != value)
                {
                    WillChangeValue ("afterDisconnectionPowerShellNoExit");
                    ConnectionEvents.AfterDisconnectionPowerShellNoExit = value;
                    DidChangeValue ("afterDisconnectionPowerShellNoExit");
                    OnPropertyChanged ("AfterDisconnectionPowerShellNoExit");
                }
            }
        }

        /// <summary>
        /// A write raises PropertyChanged on the same thread that ran the setter, because
        /// OnPropertyChanged invokes its handlers directly rather than posting them.
        /// </summary>
        [Export("afterDisconnectionPowerShellResizeWindow")]
        public bool AfterDisconnectionPowerShellResizeWindow
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionPowerShellResizeWindow;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionPowerShellResizeWindow != value)
                {
                    WillChangeValue ("afterDisconnectionPowerShellResizeWindow");
                    ConnectionEvents.AfterDisconnectionPowerShellResizeWindow = value;
                    DidChangeValue ("afterDisconnectionPowerShellResizeWindow");
                    OnPropertyChanged ("AfterDisconnectionPowerShellResizeWindow");
                }
            }
        }

        /// <summary>
        /// Separate from DisconnectionRunIn64Bits and BeforeDisconnectionRunIn64Bits, so the three
        /// flags can hold different values at once.
        /// </summary>
        [Export("afterDisconnectionPowerShellRunIn64Bits")]
        public bool AfterDisconnectionPowerShellRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionPowerShellRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionPowerShellRunIn64Bits != value)
                {
                    WillChangeValue ("afterDisconnectionPowerShellRunIn64Bits");
                    ConnectionEvents.AfterDisconnectionPowerShellRunIn64Bits = value;
                    DidChangeValue ("afterDisconnectionPowerShellRunIn64Bits");
                    OnPropertyChanged ("AfterDisconnectionPowerShellRunIn64Bits");
                }
            }
        }

        /// <summary>
        /// Message text for the after-disconnection step. This class keeps no flag beside it,
        /// unlike the before-connection message, which has PromptMessageLate and
        /// ProtectMessagePromptVariable.
        /// </summary>
        [Export("afterDisconnectionPromptMessage")]
        public string AfterDisconnectionPromptMessage
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionPromptMessage ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionPromptMessage != value)
                {
                    WillChangeValue ("afterDisconnectionPromptMessage");
                    ConnectionEvents.AfterDisconnectionPromptMessage = value;
                    DidChangeValue ("afterDisconnectionPromptMessage");
                    OnPropertyChanged ("AfterDisconnectionPromptMessage");
                }
            }
        }

        /// <summary>
        /// Sits beside the embedded script and command line keys for the same step. This class does
        /// not make them exclusive, so all three can hold text at once.
        /// </summary>
        [Export("afterDisconnectionScriptFileName")]
        public string AfterDisconnectionScriptFileName
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionScriptFileName ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionScriptFileName != value)
                {
                    WillChangeValue ("afterDisconnectionScriptFileName");
                    ConnectionEvents.AfterDisconnectionScriptFileName = value;
                    DidChangeValue ("afterDisconnectionScriptFileName");
                    OnPropertyChanged ("AfterDisconnectionScriptFileName");
                }
            }
        }

        /// <summary>
        /// A read when no ConnectionEvents is wrapped gives 0 without touching the object. A write
        /// in that state throws before any notice is sent, because the comparison dereferences the
        /// field first.
        /// </summary>
        [Export("afterDisconnectionWaitBeforeStart")]
        public int AfterDisconnectionWaitBeforeStart
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionWaitBeforeStart;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionWaitBeforeStart != value)
                {
                    WillChangeValue ("afterDisconnectionWaitBeforeStart");
                    ConnectionEvents.AfterDisconnectionWaitBeforeStart = value;
                    DidChangeValue ("afterDisconnectionWaitBeforeStart");
                    OnPropertyChanged ("AfterDisconnectionWaitBeforeStart");
                }
            }
        }

        /// <summary>
        /// Writing the stored value again returns before WillChangeValue, so a binding that pushes
        /// the same value back repeatedly causes no KVO traffic for this key.
        /// </summary>
        [Export("afterDisconnectionWaitForExit")]
        public bool AfterDisconnectionWaitForExit
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.AfterDisconnectionWaitForExit;
                }
            }
            set
            {
                if (ConnectionEvents.AfterDisconnectionWaitForExit != value)
                {
                    WillChangeValue ("afterDisconnectionWaitForExit");
                    ConnectionEvents.AfterDisconnectionWaitForExit = value;
                    DidChangeValue ("afterDisconnectionWaitForExit");
                    OnPropertyChanged ("AfterDisconnectionWaitForExit");
                }
            }
        }

        /// <summary>
        /// Built on first read and then reused for the life of this instance. A null field is the
        /// only state that triggers a rebuild.
        /// </summary>
        [Export("availableBeforeConnectionPowerOnModes")]
        public NSArray AvailableBeforeConnectionPowerOnModes
        {
            // The selection comes back through the write-only beforeConnectionPowerOnMode key.
            // UIHelperQueryValueMatching1 compares entries of this kind with the stored mode.
            get
            {
                if (AvailableBeforeConnectionPowerOnModesValue == null)
                {
                    // If GetEnumValues returned null, the field would stay null and the next read
                    // would call it again. Any non-null array, even an empty one, is kept.
                    AvailableBeforeConnectionPowerOnModesValue = UIHelper.GetEnumValues<BeforeConnectionPowerOnMode>(null);
                }

                return AvailableBeforeConnectionPowerOnModesValue;
            }
        }

        [Export("availableEventTypes")]
        public NSArray AvailableEventTypes
        {
            get
            {
                // Created on every read but passed on only the first, because the result is cached
                // after that. Changing this array has no effect on an instance that has already
                // been read.
                var eventTypes = new[] { ConnectionEventType.Global };
                if (EventTypeAvailableValues == null)
                {
                    // EventTypeValue's getter goes through this property, so the first read of
                    // eventType also fills this cache.
                    EventTypeAvailableValues = UIHelper.GetEnumValues<ConnectionEventType>(eventTypes, null);
                }

                return EventTypeAvailableValues;
            }
        }

        /// <summary>
        /// A snapshot of the session tools, read from the current UI engine on first access only.
        /// Tools added or removed later do not show up until a new model is created. An empty tool
        /// list gives an empty array, which is not null, so it is cached like any other result.
        /// </summary>
        [Export("availableMacroScripts")]
        public NSArray AvailableMacroScripts
        {
            get
            {
                if (availableMacroScripts == null)
                {
                    // Needs EngineCurrencyManager.CurrentUIEngine to be set at the time of the
                    // first read. Each tool is wrapped in a ConnectionModel so the array holds
                    // objects the binding layer can use.
                    var values = EngineCurrencyManager.CurrentUIEngine.SessionTools.Select(c => new ConnectionModel(c)).ToArray();
                    // If CurrentUIEngine or SessionTools is missing, the line above throws, the
                    // field stays null and the next read tries again.
                    availableMacroScripts = NSArray.FromObjects(values);
                }

                return availableMacroScripts;
            }
        }

        /// <summary>
        /// Cached like the other pick lists and never rebuilt once filled.
        /// </summary>
        [Export("availableMessagePromptModes")]
        public NSArray AvailableMessagePromptModes
        {
            get
            {
                if (availableMessagePromptModes == null)
                {
                    // The selectedMessagePromptMode setter does not consult this list; it checks
                    // incoming values with Enum.IsDefined. A named member that is absent from this
                    // array can therefore still be stored.
                    availableMessagePromptModes = UIHelper.GetEnumValues<EventMessagePromptMode>(null);
                }

                return availableMessagePromptModes;
            }
        }

        /// <summary>
        /// The command lines of before connection, after connection, before disconnection and after
        /// disconnection are four independent strings, and this class copies none of them to
        /// another.
        /// </summary>
        [Export("beforeConnectionCommandLine")]
        public string BeforeConnectionCommandLine
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionCommandLine ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionCommandLine != value)
                {
                    WillChangeValue ("beforeConnectionCommandLine");
                    ConnectionEvents.BeforeConnectionCommandLine = value;
                    DidChangeValue ("beforeConnectionCommandLine");
                    OnPropertyChanged ("BeforeConnectionCommandLine");
                }
            }
        }

        /// <summary>
        /// String inequality in C# compares by value and letter case. Changing only the case of the
        /// text, for example abc to ABC, counts as a change and sends notices.
        /// </summary>
        [Export("beforeConnectionCopyToClipboard")]
        public string BeforeConnectionCopyToClipboard
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionCopyToClipboard ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionCopyToClipboard != value)
                {
                    WillChangeValue ("beforeConnectionCopyToClipboard");
                    ConnectionEvents.BeforeConnectionCopyToClipboard = value;
                    DidChangeValue ("beforeConnectionCopyToClipboard");
                    OnPropertyChanged ("BeforeConnectionCopyToClipboard");
                }
            }
        }

        /// <summary>
        /// BeforeConnectionPowerShellTimeout is the only PowerShell timeout key in this class. The
        /// other steps' scripts have NoExit, ResizeWindow and RunIn64Bits but no timeout key of
        /// their own.
        /// </summary>
        [Export("beforeConnectionEmbeddedPowerShellScript")]
        public string BeforeConnectionEmbeddedPowerShellScript
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionEmbeddedPowerShellScript ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionEmbeddedPowerShellScript != value)
                {
                    WillChangeValue ("beforeConnectionEmbeddedPowerShellScript");
                    ConnectionEvents.BeforeConnectionEmbeddedPowerShellScript = value;
                    DidChangeValue ("beforeConnectionEmbeddedPowerShellScript");
                    OnPropertyChanged ("BeforeConnectionEmbeddedPowerShellScript");
                }
            }
        }

        /// <summary>
        /// UIHelperQueryValueMatching3 compares this value with ConnectionModel.ID to find the
        /// chosen entry among AvailableMacroScripts.
        /// </summary>
        [Export("beforeConnectionMacroScriptID")]
        public string BeforeConnectionMacroScriptID
        {
            // A stored null reads as string.Empty here. UIHelperQueryValueMatching3 compares with
            // the raw stored value, so it sees null, not the empty string.
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionMacroScriptID ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionMacroScriptID != value)
                {
                    WillChangeValue ("beforeConnectionMacroScriptID");
                    ConnectionEvents.BeforeConnectionMacroScriptID = value;
                    DidChangeValue ("beforeConnectionMacroScriptID");
                    OnPropertyChanged ("BeforeConnectionMacroScriptID");
                }
            }
        }

        /// <summary>
        /// BeforeConnectionPassCode and BeforeConnectionSafePassCode are separate stored values;
        /// setting one neither changes nor notifies the other.
        /// </summary>
        [Export("beforeConnectionPassCode")]
        public string BeforeConnectionPassCode
        {
            // Returned exactly as stored apart from the null-to-empty step. This getter adds no
            // masking.
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPassCode ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPassCode != value)
                {
                    WillChangeValue ("beforeConnectionPassCode");
                    ConnectionEvents.BeforeConnectionPassCode = value;
                    DidChangeValue ("beforeConnectionPassCode");
                    OnPropertyChanged ("BeforeConnectionPassCode");
                }
            }
        }

        /// <summary>
        /// The interval and verbose level are independent ints. Writing the interval sends nothing
        /// for beforeConnectionPortKnockVerboseLevel.
        /// </summary>
        [Export("beforeConnectionPortKnockInterval")]
        public int BeforeConnectionPortKnockInterval
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPortKnockInterval;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPortKnockInterval != value)
                {
                    WillChangeValue ("beforeConnectionPortKnockInterval");
                    ConnectionEvents.BeforeConnectionPortKnockInterval = value;
                    DidChangeValue ("beforeConnectionPortKnockInterval");
                    OnPropertyChanged ("BeforeConnectionPortKnockInterval");
                }
            }
        }

        /// <summary>
        /// Its after-disconnection counterpart, afterDisconnectionPortKnockVerboseLevel, is a
        /// separate stored value with its own case in AutomaticallyNotifiesObserversForKey.
        /// </summary>
        [Export("beforeConnectionPortKnockVerboseLevel")]
        public int BeforeConnectionPortKnockVerboseLevel
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPortKnockVerboseLevel;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPortKnockVerboseLevel != value)
                {
                    WillChangeValue ("beforeConnectionPortKnockVerboseLevel");
                    ConnectionEvents.BeforeConnectionPortKnockVerboseLevel = value;
                    DidChangeValue ("beforeConnectionPortKnockVerboseLevel");
                    OnPropertyChanged ("BeforeConnectionPortKnockVerboseLevel");
                }
            }
        }

        /// <summary>
        /// The before-connection step has three PowerShell flags and one timeout, each stored and
        /// notified on its own. Code that sets all four can cause up to four separate rounds of
        /// notices.
        /// </summary>
        [Export("beforeConnectionPowerShellNoExit")]
        public bool BeforeConnectionPowerShellNoExit
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPowerShellNoExit;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPowerShellNoExit != value)
                {
                    WillChangeValue ("beforeConnectionPowerShellNoExit");
                    ConnectionEvents.BeforeConnectionPowerShellNoExit = value;
                    DidChangeValue ("beforeConnectionPowerShellNoExit");
                    OnPropertyChanged ("BeforeConnectionPowerShellNoExit");
                }
            }
        }

        /// <summary>
        /// PropertyChanged names BeforeConnectionPowerShellResizeWindow, while KVO names
        /// beforeConnectionPowerShellResizeWindow. A .NET listener that compares with the
        /// camel-case key never matches.
        /// </summary>
        [Export("beforeConnectionPowerShellResizeWindow")]
        public bool BeforeConnectionPowerShellResizeWindow
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPowerShellResizeWindow;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPowerShellResizeWindow != value)
                {
                    WillChangeValue ("beforeConnectionPowerShellResizeWindow");
                    ConnectionEvents.BeforeConnectionPowerShellResizeWindow = value;
                    DidChangeValue ("beforeConnectionPowerShellResizeWindow");
                    OnPropertyChanged ("BeforeConnectionPowerShellResizeWindow");
                }
            }
        }
        /// <summary>
        /// This class has no plain beforeConnectionRunIn64Bits key, so this PowerShell flag is the
        /// only 64-bit flag for the before-connection step.
        /// </summary>
        [Export("beforeConnectionPowerShellRunIn64Bits")]
        public bool BeforeConnectionPowerShellRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPowerShellRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPowerShellRunIn64Bits != value)
                {
                    WillChangeValue ("beforeConnectionPowerShellRunIn64Bits");
                    ConnectionEvents.BeforeConnectionPowerShellRunIn64Bits = value;
                    DidChangeValue ("beforeConnectionPowerShellRunIn64Bits");
                    OnPropertyChanged ("BeforeConnectionPowerShellRunIn64Bits");
                }
            }
        }

        /// <summary>
        /// Apart from beforeConnectionWOLPortScanTimeout, this is the only timeout key for the
        /// before-connection step. Both are plain ints with no link between them.
        /// </summary>
        [Export("beforeConnectionPowerShellTimeout")]
        public int BeforeConnectionPowerShellTimeout
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPowerShellTimeout;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPowerShellTimeout != value)
                {
                    WillChangeValue ("beforeConnectionPowerShellTimeout");
                    ConnectionEvents.BeforeConnectionPowerShellTimeout = value;
                    DidChangeValue ("beforeConnectionPowerShellTimeout");
                    OnPropertyChanged ("BeforeConnectionPowerShellTimeout");
                }
            }
        }

        /// <summary>
        /// Setting the text sends nothing for the mode key and does not change
        /// BeforeConnectionMessagePromptMode, which only selectedMessagePromptMode writes.
        /// </summary>
        [Export("beforeConnectionPromptMessage")]
        public string BeforeConnectionPromptMessage
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPromptMessage ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPromptMessage != value)
                {
                    WillChangeValue ("beforeConnectionPromptMessage");
                    ConnectionEvents.BeforeConnectionPromptMessage = value;
                    DidChangeValue ("beforeConnectionPromptMessage");
                    OnPropertyChanged ("BeforeConnectionPromptMessage");
                }
            }
        }

        /// <summary>
        /// Exists only for the before-connection step. No other step in this class has a Late flag
        /// for its message.
        /// </summary>
        [Export("beforeConnectionPromptMessageLate")]
        public bool BeforeConnectionPromptMessageLate
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionPromptMessageLate;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionPromptMessageLate != value)
                {
                    WillChangeValue ("beforeConnectionPromptMessageLate");
                    ConnectionEvents.BeforeConnectionPromptMessageLate = value;
                    DidChangeValue ("beforeConnectionPromptMessageLate");
                    OnPropertyChanged ("BeforeConnectionPromptMessageLate");
                }
            }
        }

        /// <summary>
        /// A plain stored flag. This class changes neither the prompt text nor the prompt mode when
        /// it flips.
        /// </summary>
        [Export("beforeConnectionProtectMessagePromptVariable")]
        public bool BeforeConnectionProtectMessagePromptVariable
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionProtectMessagePromptVariable;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionProtectMessagePromptVariable != value)
                {
                    WillChangeValue ("beforeConnectionProtectMessagePromptVariable");
                    ConnectionEvents.BeforeConnectionProtectMessagePromptVariable = value;
                    DidChangeValue ("beforeConnectionProtectMessagePromptVariable");
                    OnPropertyChanged ("BeforeConnectionProtectMessagePromptVariable");
                }
            }
        }

        /// <summary>
        /// Has its own case in AutomaticallyNotifiesObserversForKey, so the setter's manual pair is
        /// the only KVO notice observers receive for it.
        /// </summary>
        [Export("beforeConnectionSafePassCode")]
        public string BeforeConnectionSafePassCode
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionSafePassCode ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionSafePassCode != value)
                {
                    WillChangeValue ("beforeConnectionSafePassCode");
                    ConnectionEvents.BeforeConnectionSafePassCode = value;
                    DidChangeValue ("beforeConnectionSafePassCode");
                    OnPropertyChanged ("BeforeConnectionSafePassCode");
                }
            }
        }

        /// <summary>
        /// The value is not resolved against any folder here, so relative and absolute names are
        /// stored alike.
        /// </summary>
        [Export("beforeConnectionScriptFileName")]
        public string BeforeConnectionScriptFileName
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionScriptFileName ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionScriptFileName != value)
                {
                    WillChangeValue ("beforeConnectionScriptFileName");
                    ConnectionEvents.BeforeConnectionScriptFileName = value;
                    DidChangeValue ("beforeConnectionScriptFileName");
                    OnPropertyChanged ("BeforeConnectionScriptFileName");
                }
            }
        }

        /// <summary>
        /// Not checked against BeforeConnectionPowerShellTimeout or any other int, so related
        /// values can hold any combination.
        /// </summary>
        [Export("beforeConnectionWaitBeforeStart")]
        public int BeforeConnectionWaitBeforeStart
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionWaitBeforeStart;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionWaitBeforeStart != value)
                {
                    WillChangeValue ("beforeConnectionWaitBeforeStart");
                    ConnectionEvents.BeforeConnectionWaitBeforeStart = value;
                    DidChangeValue ("beforeConnectionWaitBeforeStart");
                    OnPropertyChanged ("BeforeConnectionWaitBeforeStart");
                }
            }
        }

        [Export("beforeConnectionWaitForExit")]
        public bool BeforeConnectionWaitForExit
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionWaitForExit;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionWaitForExit != value)
                {
                    WillChangeValue ("beforeConnectionWaitForExit");
                    ConnectionEvents.BeforeConnectionWaitForExit = value;
                    DidChangeValue ("beforeConnectionWaitForExit");
                    OnPropertyChanged ("BeforeConnectionWaitForExit");
                }
            }
        }

        /// <summary>
        /// WOL settings are two ints for the before-connection step only: this timeout and the
        /// retry count. No other step has WOL keys here.
        /// </summary>
        [Export("beforeConnectionWOLPortScanTimeout")]
        public int BeforeConnectionWOLPortScanTimeout
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionWOLPortScanTimeout;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionWOLPortScanTimeout != value)
                {
                    WillChangeValue ("beforeConnectionWOLPortScanTimeout");
                    ConnectionEvents.BeforeConnectionWOLPortScanTimeout = value;
                    DidChangeValue ("beforeConnectionWOLPortScanTimeout");
                    OnPropertyChanged ("BeforeConnectionWOLPortScanTimeout");
                }
            }
        }

        /// <summary>
        /// Stored as given. The setter neither clamps it nor relates it to the scan timeout.
        /// </summary>
        [Export("beforeConnectionWOLRetryCount")]
        public int BeforeConnectionWOLRetryCount
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeConnectionWOLRetryCount;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeConnectionWOLRetryCount != value)
                {
                    WillChangeValue ("beforeConnectionWOLRetryCount");
                    ConnectionEvents.BeforeConnectionWOLRetryCount = value;
                    DidChangeValue ("beforeConnectionWOLRetryCount");
                    OnPropertyChanged ("BeforeConnectionWOLRetryCount");
                }
            }
        }

        /// <summary>
        /// One of four command-line keys. Writing it notifies only beforeDisconnectionCommandLine
        /// observers and BeforeDisconnectionCommandLine .NET listeners.
        /// </summary>
        [Export("beforeDisconnectionCommandLine")]
        public string BeforeDisconnectionCommandLine
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionCommandLine ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionCommandLine != value)
                {
                    WillChangeValue ("beforeDisconnectionCommandLine");
                    ConnectionEvents.BeforeDisconnectionCommandLine = value;
                    DidChangeValue ("beforeDisconnectionCommandLine");
                    OnPropertyChanged ("BeforeDisconnectionCommandLine");
                }
            }
        }

        /// <summary>
        /// Shares nothing with the other clipboard keys, since each of the four steps holds its own
        /// text.
        /// </summary>
        [Export("beforeDisconnectionCopyToClipboard")]
        public string BeforeDisconnectionCopyToClipboard
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionCopyToClipboard ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionCopyToClipboard != value)
                {
                    WillChangeValue ("beforeDisconnectionCopyToClipboard");
                    ConnectionEvents.BeforeDisconnectionCopyToClipboard = value;
                    DidChangeValue ("beforeDisconnectionCopyToClipboard");
                    OnPropertyChanged ("BeforeDisconnectionCopyToClipboard");
                }
            }
        }

        /// <summary>
        /// A null written here is stored as null, yet the next read returns string.Empty. The value
        /// read back can therefore differ from the value written.
        /// </summary>
        [Export("beforeDisconnectionEmbeddedPowerShellScript")]
        public string BeforeDisconnectionEmbeddedPowerShellScript
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionEmbeddedPowerShellScript ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionEmbeddedPowerShellScript != value)
                {
                    WillChangeValue ("beforeDisconnectionEmbeddedPowerShellScript");
                    ConnectionEvents.BeforeDisconnectionEmbeddedPowerShellScript = value;
                    DidChangeValue ("beforeDisconnectionEmbeddedPowerShellScript");
                    OnPropertyChanged ("BeforeDisconnectionEmbeddedPowerShellScript");
                }
            }
        }

        /// <summary>
        /// A change here leaves the cached AvailableMacroScripts untouched. That list is read once
        /// from the UI engine and then kept.
        /// </summary>
        [Export("beforeDisconnectionMacroScriptID")]
        public string BeforeDisconnectionMacroScriptID
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionMacroScriptID ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionMacroScriptID != value)
                {
                    WillChangeValue ("beforeDisconnectionMacroScriptID");
                    ConnectionEvents.BeforeDisconnectionMacroScriptID = value;
                    DidChangeValue ("beforeDisconnectionMacroScriptID");
                    OnPropertyChanged ("BeforeDisconnectionMacroScriptID");
                }
            }
        }

        /// <summary>
        /// Separate from DisconnectionPause. Both are ints, and neither setter touches the other.
        /// </summary>
        [Export("beforeDisconnectionPause")]
        public int BeforeDisconnectionPause
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionPause;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionPause != value)
                {
                    WillChangeValue ("beforeDisconnectionPause");
                    ConnectionEvents.BeforeDisconnectionPause = value;
                    DidChangeValue ("beforeDisconnectionPause");
                    OnPropertyChanged ("BeforeDisconnectionPause");
                }
            }
        }

        /// <summary>
        /// Separate from the NoExit flags of the other three steps, so turning it on here leaves
        /// them as they were.
        /// </summary>
        [Export("beforeDisconnectionPowerShellNoExit")]
        public bool BeforeDisconnectionPowerShellNoExit
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionPowerShellNoExit;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionPowerShellNoExit != value)
                {
                    WillChangeValue ("beforeDisconnectionPowerShellNoExit");
                    ConnectionEvents.BeforeDisconnectionPowerShellNoExit = value;
                    DidChangeValue ("beforeDisconnectionPowerShellNoExit");
                    OnPropertyChanged ("BeforeDisconnectionPowerShellNoExit");
                }
            }
        }

        [Export("beforeDisconnectionPowerShellResizeWindow")]
        public bool BeforeDisconnectionPowerShellResizeWindow
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionPowerShellResizeWindow;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionPowerShellResizeWindow != value)
                {
                    WillChangeValue ("beforeDisconnectionPowerShellResizeWindow");
                    ConnectionEvents.BeforeDisconnectionPowerShellResizeWindow = value;
                    DidChangeValue ("beforeDisconnectionPowerShellResizeWindow");
                    OnPropertyChanged ("BeforeDisconnectionPowerShellResizeWindow");
                }
            }
        }

        /// <summary>
        /// BeforeDisconnectionPowerShellRunIn64Bits and BeforeDisconnectionRunIn64Bits can hold
        /// different values, and this class does not keep them in step.
        /// </summary>
        [Export("beforeDisconnectionPowerShellRunIn64Bits")]
        public bool BeforeDisconnectionPowerShellRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionPowerShellRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionPowerShellRunIn64Bits != value)
                {
                    WillChangeValue ("beforeDisconnectionPowerShellRunIn64Bits");
                    ConnectionEvents.BeforeDisconnectionPowerShellRunIn64Bits = value;
                    DidChangeValue ("beforeDisconnectionPowerShellRunIn64Bits");
                    OnPropertyChanged ("BeforeDisconnectionPowerShellRunIn64Bits");
                }
            }
        }

        /// <summary>
        /// This class stores no message prompt mode for this step; only the text is bound here.
        /// </summary>
        [Export("beforeDisconnectionPromptMessage")]
        public string BeforeDisconnectionPromptMessage
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionPromptMessage ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionPromptMessage != value)
                {
                    WillChangeValue ("beforeDisconnectionPromptMessage");
                    ConnectionEvents.BeforeDisconnectionPromptMessage = value;
                    DidChangeValue ("beforeDisconnectionPromptMessage");
                    OnPropertyChanged ("BeforeDisconnectionPromptMessage");
                }
            }
        }

        [Export("beforeDisconnectionRunAsAdmin")]
        public bool BeforeDisconnectionRunAsAdmin
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionRunAsAdmin;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionRunAsAdmin != value)
                {
                    WillChangeValue ("beforeDisconnectionRunAsAdmin");
                    ConnectionEvents.BeforeDisconnectionRunAsAdmin = value;
                    DidChangeValue ("beforeDisconnectionRunAsAdmin");
                    OnPropertyChanged ("BeforeDisconnectionRunAsAdmin");
                }
            }
        }

        [Export("beforeDisconnectionRunIn64Bits")]
        public bool BeforeDisconnectionRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionRunIn64Bits != value)
                {
                    WillChangeValue ("beforeDisconnectionRunIn64Bits");
                    ConnectionEvents.BeforeDisconnectionRunIn64Bits = value;
                    DidChangeValue ("beforeDisconnectionRunIn64Bits");
                    OnPropertyChanged ("BeforeDisconnectionRunIn64Bits");
                }
            }
        }

        [Export("beforeDisconnectionScriptFileName")]
        public string BeforeDisconnectionScriptFileName
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return null;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionScriptFileName ?? string.Empty;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionScriptFileName != value)
                {
                    WillChangeValue ("beforeDisconnectionScriptFileName");
                    ConnectionEvents.BeforeDisconnectionScriptFileName = value;
                    DidChangeValue ("beforeDisconnectionScriptFileName");
                    OnPropertyChanged ("BeforeDisconnectionScriptFileName");
                }
            }
        }

        /// <summary>
        /// The before-disconnection timeout and DisconnectionTimeout are separate ints with
        /// separate keys.
        /// </summary>
        [Export("beforeDisconnectionTimeout")]
        public int BeforeDisconnectionTimeout
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionTimeout;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionTimeout != value)
                {
                    WillChangeValue ("beforeDisconnectionTimeout");
                    ConnectionEvents.BeforeDisconnectionTimeout = value;
                    DidChangeValue ("beforeDisconnectionTimeout");
                    OnPropertyChanged ("BeforeDisconnectionTimeout");
                }
            }
        }

        [Export("beforeDisconnectionUseDefaultWorkingDirectory")]
        public bool BeforeDisconnectionUseDefaultWorkingDirectory
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionUseDefaultWorkingDirectory;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionUseDefaultWorkingDirectory != value)
                {
                    WillChangeValue ("beforeDisconnectionUseDefaultWorkingDirectory");
                    ConnectionEvents.BeforeDisconnectionUseDefaultWorkingDirectory = value;
                    DidChangeValue ("beforeDisconnectionUseDefaultWorkingDirectory");
                    OnPropertyChanged ("BeforeDisconnectionUseDefaultWorkingDirectory");
                }
            }
        }

        [Export("beforeDisconnectionWaitBeforeStart")]
        public int BeforeDisconnectionWaitBeforeStart
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionWaitBeforeStart;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionWaitBeforeStart != value)
                {
                    WillChangeValue ("beforeDisconnectionWaitBeforeStart");
                    ConnectionEvents.BeforeDisconnectionWaitBeforeStart = value;
                    DidChangeValue ("beforeDisconnectionWaitBeforeStart");
                    OnPropertyChanged ("BeforeDisconnectionWaitBeforeStart");
                }
            }
        }

        [Export("beforeDisconnectionWaitForExit")]
        public bool BeforeDisconnectionWaitForExit
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.BeforeDisconnectionWaitForExit;
                }
            }
            set
            {
                if (ConnectionEvents.BeforeDisconnectionWaitForExit != value)
                {
                    WillChangeValue ("beforeDisconnectionWaitForExit");
                    ConnectionEvents.BeforeDisconnectionWaitForExit = value;
                    DidChangeValue ("beforeDisconnectionWaitForExit");
                    OnPropertyChanged ("BeforeDisconnectionWaitForExit");
                }
            }
        }

        /// <summary>
        /// CloseCommentIsRequired and CloseCommentPrompt are stored independently. Setting the
        /// required flag does not turn the prompt flag on, so both can be written in any
        /// combination.
        /// </summary>
        [Export("closeCommentIsRequired")]
        public bool CloseCommentIsRequired
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.CloseCommentIsRequired;
                }
            }
            set
            {
                if (ConnectionEvents.CloseCommentIsRequired != value)
                {
                    WillChangeValue ("closeCommentIsRequired");
                    ConnectionEvents.CloseCommentIsRequired = value;
                    DidChangeValue ("closeCommentIsRequired");
                    OnPropertyChanged ("CloseCommentIsRequired");
                }
            }
        }

        /// <summary>
        /// Unlike openCommentPrompt, this key feeds no derived key, because no
        /// keyPathsForValuesAffecting method lists it.
        /// </summary>
        [Export("closeCommentPrompt")]
        public bool CloseCommentPrompt
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.CloseCommentPrompt;
                }
            }
            set
            {
                if (ConnectionEvents.CloseCommentPrompt != value)
                {
                    WillChangeValue ("closeCommentPrompt");
                    ConnectionEvents.CloseCommentPrompt = value;
                    DidChangeValue ("closeCommentPrompt");
                    OnPropertyChanged ("CloseCommentPrompt");
                }
            }
        }

        [Export("connectionPause")]
        public int ConnectionPause
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.ConnectionPause;
                }
            }
            set
            {
                if (ConnectionEvents.ConnectionPause != value)
                {
                    WillChangeValue ("connectionPause");
                    ConnectionEvents.ConnectionPause = value;
                    DidChangeValue ("connectionPause");
                    OnPropertyChanged ("ConnectionPause");
                }
            }
        }

        [Export("connectionRunAsAdmin")]
        public bool ConnectionRunAsAdmin
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.ConnectionRunAsAdmin;
                }
            }
            set
            {
                if (ConnectionEvents.ConnectionRunAsAdmin != value)
                {
                    WillChangeValue ("connectionRunAsAdmin");
                    ConnectionEvents.ConnectionRunAsAdmin = value;
                    DidChangeValue ("connectionRunAsAdmin");
                    OnPropertyChanged ("ConnectionRunAsAdmin");
                }
            }
        }

        [Export("connectionRunIn64Bits")]
        public bool ConnectionRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.ConnectionRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.ConnectionRunIn64Bits != value)
                {
                    WillChangeValue ("connectionRunIn64Bits");
                    ConnectionEvents.ConnectionRunIn64Bits = value;
                    DidChangeValue ("connectionRunIn64Bits");
                    OnPropertyChanged ("ConnectionRunIn64Bits");
                }
            }
        }

        /// <summary>
        /// A plain int with no link to AfterConnectionTimeout, so setting one leaves the other as
        /// it was.
        /// </summary>
        [Export("connectionTimeout")]
        public int ConnectionTimeout
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.ConnectionTimeout;
                }
            }
            set
            {
                if (ConnectionEvents.ConnectionTimeout != value)
                {
                    WillChangeValue ("connectionTimeout");
                    ConnectionEvents.ConnectionTimeout = value;
                    DidChangeValue ("connectionTimeout");
                    OnPropertyChanged ("ConnectionTimeout");
                }
            }
        }

        [Export("connectionUseDefaultWorkingDirectory")]
        public bool ConnectionUseDefaultWorkingDirectory
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.ConnectionUseDefaultWorkingDirectory;
                }
            }
            set
            {
                if (ConnectionEvents.ConnectionUseDefaultWorkingDirectory != value)
                {
                    WillChangeValue ("connectionUseDefaultWorkingDirectory");
                    ConnectionEvents.ConnectionUseDefaultWorkingDirectory = value;
                    DidChangeValue ("connectionUseDefaultWorkingDirectory");
                    OnPropertyChanged ("ConnectionUseDefaultWorkingDirectory");
                }
            }
        }

        /// <summary>
        /// The credential-viewed event has its own required flag, prompt flag and ticket-number
        /// flag, the same three flags that the open and close events have.
        /// </summary>
        [Export("credentialViewedCommentIsRequired")]
        public bool CredentialViewedCommentIsRequired
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.CredentialViewedCommentIsRequired;
                }
            }
            set
            {
                if (ConnectionEvents.CredentialViewedCommentIsRequired != value)
                {
                    WillChangeValue ("credentialViewedCommentIsRequired");
                    ConnectionEvents.CredentialViewedCommentIsRequired = value;
                    DidChangeValue ("credentialViewedCommentIsRequired");
                    OnPropertyChanged ("CredentialViewedCommentIsRequired");
                }
            }
        }

        [Export("credentialViewedPrompt")]
        public bool CredentialViewedPrompt
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.CredentialViewedPrompt;
                }
            }
            set
            {
                if (ConnectionEvents.CredentialViewedPrompt != value)
                {
                    WillChangeValue ("credentialViewedPrompt");
                    ConnectionEvents.CredentialViewedPrompt = value;
                    DidChangeValue ("credentialViewedPrompt");
                    OnPropertyChanged ("CredentialViewedPrompt");
                }
            }
        }

        [Export("disconnectionPause")]
        public int DisconnectionPause
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.DisconnectionPause;
                }
            }
            set
            {
                if (ConnectionEvents.DisconnectionPause != value)
                {
                    WillChangeValue ("disconnectionPause");
                    ConnectionEvents.DisconnectionPause = value;
                    DidChangeValue ("disconnectionPause");
                    OnPropertyChanged ("DisconnectionPause");
                }
            }
        }

        [Export("disconnectionRunAsAdmin")]
        public bool DisconnectionRunAsAdmin
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.DisconnectionRunAsAdmin;
                }
            }
            set
            {
                if (ConnectionEvents.DisconnectionRunAsAdmin != value)
                {
                    WillChangeValue ("disconnectionRunAsAdmin");
                    ConnectionEvents.DisconnectionRunAsAdmin = value;
                    DidChangeValue ("disconnectionRunAsAdmin");
                    OnPropertyChanged ("DisconnectionRunAsAdmin");
                }
            }
        }

        [Export("disconnectionRunIn64Bits")]
        public bool DisconnectionRunIn64Bits
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.DisconnectionRunIn64Bits;
                }
            }
            set
            {
                if (ConnectionEvents.DisconnectionRunIn64Bits != value)
                {
                    WillChangeValue ("disconnectionRunIn64Bits");
                    ConnectionEvents.DisconnectionRunIn64Bits = value;
                    DidChangeValue ("disconnectionRunIn64Bits");
                    OnPropertyChanged ("DisconnectionRunIn64Bits");
                }
            }
        }

        [Export("disconnectionTimeout")]
        public int DisconnectionTimeout
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return 0;
                }
                else
                {
                    return ConnectionEvents.DisconnectionTimeout;
                }
            }
            set
            {
                if (ConnectionEvents.DisconnectionTimeout != value)
                {
                    WillChangeValue ("disconnectionTimeout");
                    ConnectionEvents.DisconnectionTimeout = value;
                    DidChangeValue ("disconnectionTimeout");
                    OnPropertyChanged ("DisconnectionTimeout");
                }
            }
        }

        [Export("disconnectionUseDefaultWorkingDirectory")]
        public bool DisconnectionUseDefaultWorkingDirectory
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.DisconnectionUseDefaultWorkingDirectory;
                }
            }
            set
            {
                if (ConnectionEvents.DisconnectionUseDefaultWorkingDirectory != value)
                {
                    WillChangeValue ("disconnectionUseDefaultWorkingDirectory");
                    ConnectionEvents.DisconnectionUseDefaultWorkingDirectory = value;
                    DidChangeValue ("disconnectionUseDefaultWorkingDirectory");
                    OnPropertyChanged ("DisconnectionUseDefaultWorkingDirectory");
                }
            }
        }

        /// <summary>
        /// Stored independently of WarnIfAlreadyOpened; this class does not link the two warning
        /// flags.
        /// </summary>
        [Export("disconnectWarning")]
        public bool DisconnectWarning
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.DisconnectWarning;
                }
            }
            set
            {
                if (ConnectionEvents.DisconnectWarning != value)
                {
                    WillChangeValue ("disconnectWarning");
                    ConnectionEvents.DisconnectWarning = value;
                    DidChangeValue ("disconnectWarning");
                    OnPropertyChanged ("DisconnectWarning");
                }
            }
        }

        /// <summary>
        /// Read-only. It reads false when ConnectionEvents is null, so a missing object does not
        /// report itself as empty. No setter in this class sends notices for isEmpty when the keys
        /// it may depend on change.
        /// </summary>
        [Export("isEmpty")]
        public bool IsEmpty
        {
            // Nothing is cached here, so each read asks the wrapped object again.
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.IsEmpty;
                }
            }
        }

        /// <summary>
        /// Not part of canPromptForCommentOnOpen, which uses only the two prompt flags. Requiring a
        /// comment with neither prompt flag set leaves that derived key false.
        /// </summary>
        [Export("openCommentIsRequired")]
        public bool OpenCommentIsRequired
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.OpenCommentIsRequired;
                }
            }
            set
            {
                if (ConnectionEvents.OpenCommentIsRequired != value)
                {
                    WillChangeValue ("openCommentIsRequired");
                    ConnectionEvents.OpenCommentIsRequired = value;
                    DidChangeValue ("openCommentIsRequired");
                    OnPropertyChanged ("OpenCommentIsRequired");
                }
            }
        }

        /// <summary>
        /// With this flag true and openCommentPromptOnBrowserExtensionLink false,
        /// canPromptForCommentOnOpen reads true. Clearing this flag then makes it read false.
        /// </summary>
        [Export("openCommentPrompt")]
        public bool OpenCommentPrompt
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.OpenCommentPrompt;
                }
            }
            set
            {
                if (ConnectionEvents.OpenCommentPrompt != value)
                {
                    // This notice also makes KVO re-notify canPromptForCommentOnOpen, because
                    // openCommentPrompt is in that key's affecting set.
                    WillChangeValue ("openCommentPrompt");
                    ConnectionEvents.OpenCommentPrompt = value;
                    DidChangeValue ("openCommentPrompt");
                    OnPropertyChanged ("OpenCommentPrompt");
                }
            }
        }

        /// <summary>
        /// Turning this on alone is enough for canPromptForCommentOnOpen to read true, since the
        /// derived key is an OR of the two prompt flags.
        /// </summary>
        [Export("openCommentPromptOnBrowserExtensionLink")]
        public bool OpenCommentPromptOnBrowserExtensionLink
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.OpenCommentPromptOnBrowserExtensionLink;
                }
            }
            set
            {
                if (ConnectionEvents.OpenCommentPromptOnBrowserExtensionLink != value)
                {
                    // This notice also makes KVO re-notify canPromptForCommentOnOpen, because
                    // openCommentPromptOnBrowserExtensionLink is in that key's affecting set.
                    WillChangeValue ("openCommentPromptOnBrowserExtensionLink");
                    ConnectionEvents.OpenCommentPromptOnBrowserExtensionLink = value;
                    DidChangeValue ("openCommentPromptOnBrowserExtensionLink");
                    OnPropertyChanged ("OpenCommentPromptOnBrowserExtensionLink");
                }
            }
        }

        /// <summary>
        /// The three ticket-number flags, for open, close and credential viewed, are separate keys.
        /// None is derived from or updates the others.
        /// </summary>
        [Export ("ticketNumberIsRequiredOnClose")]
		public bool TicketNumberIsRequiredOnClose {
			get {
				if (ConnectionEvents == null) {
					return false;
				} else {
					return ConnectionEvents.TicketNumberIsRequiredOnClose;
				}
			}
			set {
				if (ConnectionEvents.TicketNumberIsRequiredOnClose != value) {
					WillChangeValue ("ticketNumberIsRequiredOnClose");
					ConnectionEvents.TicketNumberIsRequiredOnClose = value;
					DidChangeValue ("ticketNumberIsRequiredOnClose");
					OnPropertyChanged ("TicketNumberIsRequiredOnClose");
				}
			}
		}

        /// <summary>
        /// A ticket number and a comment can each be required for the credential-viewed event. The
        /// two flags are stored separately, and neither setter writes the other.
        /// </summary>
        [Export("ticketNumberIsRequiredOnCredentialViewed")]
        public bool TicketNumberIsRequiredOnCredentialViewed
        {
            get
            {
                if (ConnectionEvents == null)
                {
                    return false;
                }
                else
                {
                    return ConnectionEvents.TicketNumberIsRequiredOnCredentialViewed;
                }
            }
            set
            {
                if (ConnectionEvents.TicketNumberIsRequiredOnCredentialViewed != value)
                {
                    WillChangeValue("ticketNumberIsRequiredOnCredentialViewed");
                    ConnectionEvents.TicketNumberIsRequiredOnCredentialViewed = value;
                    DidChangeValue("ticketNumberIsRequiredOnCredentialViewed");
                    OnPropertyChanged("TicketNumberIsRequiredOnCredentialViewed");
                }
            }
        }

        [Export("ticketNumberIsRequiredOnOpen")]
		public bool TicketNumberIsRequiredOnOpen {
			get {
				if (ConnectionEvents == null) {
					return false;
				} else {
					return ConnectionEvents.TicketNumberIsRequiredOnOpen;
				}
			}
			set {
				if (ConnectionEvents.TicketNumberIsRequiredOnOpen != value) {
					WillChangeValue ("ticketNumberIsRequiredOnOpen");
					ConnectionEvents.TicketNumberIsRequiredOnOpen = value;
					DidChangeValue ("ticketNumberIsRequiredOnOpen");
					OnPropertyChanged ("TicketNumberIsRequiredOnOpen");
				}
			}
		}

		/// <summary>
		/// The last key with a comparing setter. Its case is also the last such case in
		/// AutomaticallyNotifiesObserversForKey, before the three enum selection keys.
		/// </summary>
		[Export ("warnIfAlreadyOpened")]
		public bool WarnIfAlreadyOpened {
			get {
				if (ConnectionEvents == null) {
					return false;
				} else {
					return ConnectionEvents.WarnIfAlreadyOpened;
				}
			}
			set {
				if (ConnectionEvents.WarnIfAlreadyOpened != value) {
					WillChangeValue ("warnIfAlreadyOpened");
					ConnectionEvents.WarnIfAlreadyOpened = value;
					DidChangeValue ("warnIfAlreadyOpened");
					OnPropertyChanged ("WarnIfAlreadyOpened");
				}
			}
		}

        /// <summary>
        /// Tells the Objective-C runtime which keys get automatic KVO change notices. Every key
        /// listed in the switch returns false because its setter already wraps the write in
        /// WillChangeValue and DidChangeValue. If these keys were set through Key-Value Coding with
        /// automatic notices left on, the runtime would notify as well, and observers would see
        /// each change twice. A key that is not listed, such as isPowerOnModeNone or
        /// canPromptForCommentOnOpen, reaches the default branch and returns true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // A key found in AutomaticallyNotifiedKeys also returns false, the same answer the
            // explicit cases give. The array is empty, so this test never matches, and every
            // answer comes from the switch below.
            if (AutomaticallyNotifiedKeys != null && AutomaticallyNotifiedKeys.Contains(key))
            {
                // Returning here skips the switch, so a key added to the array needs no case label
                // to opt out of automatic notices.
                return false;
            }

            // Each case label must match its Export name exactly, including letter case. A new
            // property whose setter calls WillChangeValue and DidChangeValue itself needs its key
            // added here. Otherwise it falls to the default branch and keeps automatic notices on
            // top of the manual ones.
            switch (key)
            {
                // Each case from here through warnIfAlreadyOpened names a property whose setter
                // compares before notifying. The last three cases are the enum selection keys,
                // whose setters notify on every write.
                case "afterConnectionCommandLine":
                break;
                case "afterConnectionCopyToClipboard":
                break;
                case "afterConnectionEmbeddedPowerShellScript":
                break;
                case "afterConnectionMacroScriptID":
                break;
                case "afterConnectionPause":
                break;
                case "afterConnectionPowerShellNoExit":
                break;
                case "afterConnectionPowerShellResizeWindow":
                break;
                case "afterConnectionPowerShellRunIn64Bits":
                break;
                case "afterConnectionPromptMessage":
                break;
                case "afterConnectionRunAsAdmin":
                break;
                case "afterConnectionRunIn64Bits":
                break;
                case "afterConnectionScriptFileName":
                break;
                case "afterConnectionTimeout":
                break;
                case "afterConnectionTypingMacro":
                break;
                case "afterConnectionTypingMacroCommandDelayValue":
                break;
                case "afterConnectionTypingMacroDelayValue":
                break;
                case "afterConnectionTypingMacroEnabled":
                break;
                // Listed, so when the afterConnectionLinkedTypingMacroID setter writes through
                // AfterConnectionTypingMacroID, that property's manual pair is the only notice for
                // this key.
                case "afterConnectionTypingMacroID":
                break;
                case "afterConnectionTypingMacroInitialDelay":
                break;
                case "afterConnectionTypingMacroPassword":
                break;
                case "afterConnectionTypingMacroSafePassword":
                break;
                case "afterConnectionUseDefaultWorkingDirectory":
                break;
                case "afterConnectionWaitBeforeStart":
                break;
                case "afterConnectionWaitForExit":
                break;
                case "afterDisconnectionCommandLine":
                break;
                case "afterDisconnectionCopyToClipboard":
                break;
                case "afterDisconnectionEmbeddedPowerShellScript":
                break;
                case "afterDisconnectionMacroScriptID":
                break;
                case "afterDisconnectionPortKnockInterval":
                break;
                case "afterDisconnectionPortKnockVerboseLevel":
                break;
                case "afterDisconnectionPowerShellNoExit":
                break;
                case "afterDisconnectionPowerShellResizeWindow":
                break;
                case "afterDisconnectionPowerShellRunIn64Bits":
                break;
                case "afterDisconnectionPromptMessage":
                break;
                case "afterDisconnectionScriptFileName":
                break;
                case "afterDisconnectionWaitBeforeStart":
                break;
                case "afterDisconnectionWaitForExit":
                break;
                case "beforeConnectionCommandLine":
                break;
                case "beforeConnectionCopyToClipboard":
                break;
                case "beforeConnectionEmbeddedPowerShellScript":
                break;
                case "beforeConnectionMacroScriptID":
                break;
                case "beforeConnectionPassCode":
                break;
                case "beforeConnectionPortKnockInterval":
                break;
                case "beforeConnectionPortKnockVerboseLevel":
                break;
                case "beforeConnectionPowerShellNoExit":
                break;
                case "beforeConnectionPowerShellResizeWindow":
                break;
                case "beforeConnectionPowerShellRunIn64Bits":
                break;
                case "beforeConnectionPowerShellTimeout":
                break;
                case "beforeConnectionPromptMessage":
                break;
                case "beforeConnectionPromptMessageLate":
                break;
                case "beforeConnectionProtectMessagePromptVariable":
                break;
                case "beforeConnectionSafePassCode":
                break;
                case "beforeConnectionScriptFileName":
                break;
                case "beforeConnectionWaitBeforeStart":
                break;
                case "beforeConnectionWaitForExit":
                break;
                case "beforeConnectionWOLPortScanTimeout":
                break;
                case "beforeConnectionWOLRetryCount":
                break;
                case "beforeDisconnectionCommandLine":
                break;
                case "beforeDisconnectionCopyToClipboard":
                break;
                case "beforeDisconnectionEmbeddedPowerShellScript":
                break;
                case "beforeDisconnectionMacroScriptID":
                break;
                case "beforeDisconnectionPause":
                break;
                case "beforeDisconnectionPowerShellNoExit":
                break;
                case "beforeDisconnectionPowerShellResizeWindow":
                break;
                case "beforeDisconnectionPowerShellRunIn64Bits":
                break;
                case "beforeDisconnectionPromptMessage":
                break;
                case "beforeDisconnectionRunAsAdmin":
                break;
                case "beforeDisconnectionRunIn64Bits":
                break;
                case "beforeDisconnectionScriptFileName":
                break;
                case "beforeDisconnectionTimeout":
                break;
                case "beforeDisconnectionUseDefaultWorkingDirectory":
                break;
                case "beforeDisconnectionWaitBeforeStart":
                break;
                case "beforeDisconnectionWaitForExit":
                break;
                case "closeCommentIsRequired":
                break;
                case "closeCommentPrompt":
                break;
                case "connectionPause":
                break;
                case "connectionRunAsAdmin":
                break;
                case "connectionRunIn64Bits":
                break;
                case "connectionTimeout":
                break;
                case "connectionUseDefaultWorkingDirectory":
                break;
                case "credentialViewedCommentIsRequired":
                break;
                case "credentialViewedPrompt":
                break;
                case "disconnectionPause":
                break;
                case "disconnectionRunAsAdmin":
                break;
                case "disconnectionRunIn64Bits":
                break;
                case "disconnectionTimeout":
                break;
                case "disconnectionUseDefaultWorkingDirectory":
                break;
                case "disconnectWarning":
                break;
                case "openCommentIsRequired":
                break;
                // Listed even though canPromptForCommentOnOpen depends on it. Turning off
                // automatic notices does not stop the key-path dependency, which the setter's
                // manual pair triggers.
                case "openCommentPrompt":
                break;
                case "openCommentPromptOnBrowserExtensionLink":
                break;
                case "ticketNumberIsRequiredOnClose":
                break;
                case "ticketNumberIsRequiredOnCredentialViewed":
                break;
                case "ticketNumberIsRequiredOnOpen":
                break;
                case "warnIfAlreadyOpened":
                break;
                // Listed although the property has no getter. Its setter sends notices for this
                // key and for isPowerOnModeNone, and isPowerOnModeNone itself is not listed.
                case "beforeConnectionPowerOnMode":
                break;
                // Unlike the comparing setters, the eventType setter notifies even when nothing
                // changes. With this case in place, each write produces exactly one pair.
                case "eventType":
                break;
                // Answered here even though its property is private in C#, because the Objective-C
                // runtime reaches it through the Export key, not through C# access rules.
                case "selectedMessagePromptMode":
                break;

                // Keys that reach this branch keep the runtime's automatic notification.
                default:
                    // A null key also lands here, since no case matches null and the empty array
                    // holds nothing, so it returns true. So do isEmpty, availableEventTypes and
                    // afterConnectionLinkedTypingMacroID.
                    return true;
            }

            // Only a matched case reaches this line, so every listed key opts out of automatic
            // notification.
            return false;
        }

        /// <summary>
        /// Exposes AfterConnectionTypingMacroID as an NSString that always parses as a GUID. A null
        /// or empty ID reads as the string form of Guid.Empty, so a selection bound to this key
        /// always has a value to match against.
        /// </summary>
        [Export("afterConnectionLinkedTypingMacroID")]
        public NSString AfterConnectionLinkedTypingMacroID
        {
            // Builds a new NSString on every read, so two reads return distinct objects with equal
            // text. Observers should compare them by value, not by identity.
            get
            {
                // Also covers a missing ConnectionEvents, because AfterConnectionTypingMacroID
                // returns null in that case.
                if (string.IsNullOrEmpty(AfterConnectionTypingMacroID))
                {
                    return new NSString(Guid.Empty.ToString());
                }
                else
                {
                    // The ID text goes out unchanged. An ID stored with braces or upper-case
                    // letters comes back in that form, not in Guid's own format.
                    return new NSString(AfterConnectionTypingMacroID);
                }
            }
            set
            {
                // A value that does not parse as a GUID is dropped with no error and no notice,
                // and neither the ID nor the mode changes. On success, the ID is stored as the
                // text received, not as x.ToString(). Any braces or letter case that Guid.TryParse
                // accepted are therefore kept.
                if (Guid.TryParse((string) value, out Guid x))
                {
                    // Writing through the property rather than the field sends the
                    // afterConnectionTypingMacroID notices, but only when the text differs. The
                    // mode on the next line is written either way.
                    AfterConnectionTypingMacroID = (string) value;
                    // Guid.Empty maps to Manual and any other GUID maps to Linked. Choosing
                    // Guid.Empty stores its string form as the ID instead of clearing it, so the
                    // getter hands back the same text. AfterConnectionMode has no exported key
                    // here, so nothing notifies observers of the mode change. Both writes need a
                    // non-null ConnectionEvents.
                    ConnectionEvents.AfterConnectionMode = x == Guid.Empty ? AfterConnectionMacroMode.Manual : AfterConnectionMacroMode.Linked;
                }
            }
        }

        /// <summary>
        /// Write-only from the binding side. The chosen EnumValueModel is turned into the stored
        /// BeforeConnectionPowerOnMode. The exported key is beforeConnectionPowerOnMode, not the C#
        /// property name. isPowerOnModeNone is derived from the same stored value, so both keys are
        /// wrapped in change notices here.
        /// </summary>
        [Export("beforeConnectionPowerOnMode")]
        public EnumValueModel BeforeConnectionPowerOnModeValue
        {
            // Needs a non-null ConnectionEvents; unlike the exported getters, nothing here checks
            // for null. Notices are sent on every write, even when the stored mode stays the same.
            set
            {
                // Both Will calls come before the store, so an observer that asks for the old
                // value of isPowerOnModeNone gets it from the still-unchanged mode.
                WillChangeValue("beforeConnectionPowerOnMode");
                // isPowerOnModeNone has no keyPathsForValuesAffecting method. This manual pair is
                // the only thing in this class that tells its observers it may have changed. Any
                // other code that changes the power-on mode must send the same pair.
                WillChangeValue("isPowerOnModeNone");

                // A null selection, or a number that is not a named member of
                // BeforeConnectionPowerOnMode, falls back to None. For example, a Value of 99
                // stores None instead of an unnamed cast value. Enum.IsDefined also rejects a
                // combination of flag members that has no name of its own.
                if (value == null || !Enum.IsDefined(typeof(BeforeConnectionPowerOnMode), value.Value))
                {
                    // A null selection or an unnamed number ends up here, so isPowerOnModeNone
                    // reads true after this write.
                    ConnectionEvents.BeforeConnectionPowerOnMode = BeforeConnectionPowerOnMode.None;
                }
                else
                {
                    // Reached only after Enum.IsDefined has accepted value.Value, so the cast
                    // gives a named member. An explicit choice of None also lands here and makes
                    // isPowerOnModeNone true.
                    ConnectionEvents.BeforeConnectionPowerOnMode = (BeforeConnectionPowerOnMode)value.Value;
                }

                // The Did calls run in the reverse order of the Will calls, so one notification
                // pair nests fully inside the other.
                DidChangeValue("isPowerOnModeNone");
                DidChangeValue("beforeConnectionPowerOnMode");
            }
        }  

        /// <summary>
        /// A derived, read-only key. Observers hear about changes through
        /// KeyPathsForValuesAffectingCanPromptForCommentOnOpen, because nothing sets this key
        /// directly. With no ConnectionEvents, both parts read false, so this reads false.
        /// </summary>
        [Export("canPromptForCommentOnOpen")]
        public bool CanPromptForCommentOnOpen => OpenCommentPrompt || OpenCommentPromptOnBrowserExtensionLink;

        /// <summary>
        /// The key is eventType, but the value is stored in BeforeConnectionEvent; bindings must
        /// use eventType. A null selection, or a number that is not a named member, stores
        /// default(ConnectionEventType), which is the value 0.
        /// </summary>
        [Export("eventType")]
        public EnumValueModel EventTypeValue
        {
            // Builds a managed copy of the cached array on each read and returns the first entry
            // whose Value equals the stored BeforeConnectionEvent, or null when none does. With an
            // empty list the predicate never runs, and ConnectionEvents is not touched.
            get => AvailableEventTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(UIHelperQueryValueMatching2);
            set
            {
                // Notices go out on every write, even when the stored value is unchanged. Like the
                // other write-only keys, this needs a non-null ConnectionEvents.
                WillChangeValue("eventType");

                if (value == null || !Enum.IsDefined(typeof(ConnectionEventType), value.Value))
                {
                    // Stores 0 whether or not 0 is a named member. The getter then returns the
                    // list entry with Value 0 if there is one, and null otherwise.
                    ConnectionEvents.BeforeConnectionEvent = default(ConnectionEventType);
                }
                else
                {
                    ConnectionEvents.BeforeConnectionEvent = (ConnectionEventType)value.Value;
                }

                // Only eventType is notified, because no other key in this class is derived from
                // BeforeConnectionEvent.
                DidChangeValue("eventType");
            }
        }

        /// <summary>
        /// Reads the field without a null check, so it needs ConnectionEvents to be set, unlike the
        /// exported getters above. Its observers are only told of changes by the
        /// beforeConnectionPowerOnMode setter.
        /// </summary>
        [Export("isPowerOnModeNone")]
        public bool IsPowerOnModeNone => ConnectionEvents.BeforeConnectionPowerOnMode == BeforeConnectionPowerOnMode.None;

        /// <summary>
        /// With no access modifier this property is private in C#. The Export attribute still
        /// registers it with Objective-C, so bindings can set selectedMessagePromptMode while C#
        /// code outside the class cannot.
        /// </summary>
        [Export("selectedMessagePromptMode")]
        EnumValueModel MessagePromptModeTitle
        {
            set
            {
                // There is no early return on an unchanged value, so a binding that re-sends the
                // current selection still produces one pair of notices.
                WillChangeValue("selectedMessagePromptMode");

                // Same fallback rule as the power-on mode: a null selection or an unnamed number
                // stores None.
                if (value == null || !Enum.IsDefined(typeof(EventMessagePromptMode), value.Value))
                {
                    // A null selection and an explicit None selection both end in the same stored
                    // value, EventMessagePromptMode.None.
                    ConnectionEvents.BeforeConnectionMessagePromptMode = EventMessagePromptMode.None;
                }
                else
                {
                    ConnectionEvents.BeforeConnectionMessagePromptMode = (EventMessagePromptMode)value.Value;
                }

                // PropertyChanged is not raised for any of the three enum selection keys, so .NET
                // listeners see none of these writes.
                DidChangeValue("selectedMessagePromptMode");
            }
        }

        /// <summary>
        /// KVO finds this method by its name: keyPathsForValuesAffecting followed by the dependent
        /// key with its first letter in upper case. Renaming canPromptForCommentOnOpen without
        /// renaming this method stops its updates. The set must hold the Export names of the
        /// inputs. Their setters send change notices, and those notices make KVO re-notify the
        /// dependent key.
        /// </summary>
        [Export("keyPathsForValuesAffectingCanPromptForCommentOnOpen")]
        public static NSSet KeyPathsForValuesAffectingCanPromptForCommentOnOpen()
        {
            // Each string becomes an NSString member of the set. The names must be the Export
            // keys, not the C# names, so OpenCommentPrompt with a capital O would match nothing.
            return new NSSet("openCommentPrompt", "openCommentPromptOnBrowserExtensionLink");
        }

        /// <summary>
        /// Tells whether a pick-list entry matches the value currently stored. The enum is cast to
        /// int for the comparison, so an entry matches only when its number is exactly equal.
        /// </summary>
        bool UIHelperQueryValueMatching1(EnumValueModel element) => element.Value == (int)ConnectionEvents.BeforeConnectionPowerOnMode;

        /// <summary>
        /// Compares against BeforeConnectionEvent, the field the eventType setter writes.
        /// </summary>
        bool UIHelperQueryValueMatching2(EnumValueModel element) => element.Value == (int)ConnectionEvents.BeforeConnectionEvent;

        /// <summary>
        /// Matches the entry whose ID equals BeforeConnectionMacroScriptID. The after-connection
        /// and disconnection script IDs play no part in it.
        /// </summary>
        bool UIHelperQueryValueMatching3(ConnectionModel model) => model.ID == ConnectionEvents.BeforeConnectionMacroScriptID;

        /// <summary>
        /// Compares against BeforeConnectionMessagePromptMode, the field written through
        /// selectedMessagePromptMode.
        /// </summary>
        bool UIHelperQueryValueMatching6(EnumValueModel element) => element.Value == (int)ConnectionEvents.BeforeConnectionMessagePromptMode;
    }
}
