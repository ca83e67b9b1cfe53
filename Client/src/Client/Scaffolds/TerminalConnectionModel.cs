/*
 * Wraps a TerminalConnection business object in an NSObject so that Cocoa key-value coding and
 * bindings can read and edit its settings by exported key. Each getter reads straight through to
 * the wrapped object and returns a default when no object is held. Each setter writes through only
 * when the new value differs. A write that changes the value is wrapped in WillChangeValue and
 * DidChangeValue for the Objective-C key, then raises the .NET PropertyChanged event with the C#
 * property name. Key-value observers and PropertyChanged subscribers therefore both hear of each
 * change made through these setters. The wrapped object is the only state: no setting is stored
 * separately here.
 */
using System;
using System.ComponentModel;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionModel : NSObject
    {
        /// <summary>
        /// The single backing object every property delegates to. The getters allow it to be null
        /// and then return false, 0 or null instead of reading from it.
        /// </summary>
        private TerminalConnection terminalConnection;

        #region Constructors

        /// <summary>
        /// The Xamarin.Mac runtime calls this native-handle constructor when it creates the managed
        /// peer for an existing Objective-C object, such as one loaded from a nib. The peer gets a
        /// newly constructed TerminalConnection, so every property starts from that type's own
        /// defaults.
        /// </summary>
        public TerminalConnectionModel(IntPtr handle) : base (handle)
        {
            terminalConnection = new TerminalConnection();
        }

        /// <summary>
        /// Wraps a connection supplied by the caller, so reads and writes go to that object. If
        /// null is passed, the getters return their default values (false, 0 or null).
        /// </summary>
        public TerminalConnectionModel(TerminalConnection terminalConnection)
        {
            this.terminalConnection = terminalConnection;
        }

        #endregion

        /// <summary>
        /// Raised after each write that changes a value, carrying the C# property name such as
        /// "AfterConnectMacroDelay". The key-value notifications are separate and use the
        /// camel-cased exported key, such as "afterConnectMacroDelay".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Propriétes

        /// <summary>
        /// Helper that raises PropertyChanged. Invoking a null delegate would throw, so the check
        /// skips the raise when nothing has subscribed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Exposed to Objective-C under the key acceptResizeRequestsFromServer. This string must
        /// match the one passed to WillChangeValue and DidChangeValue in the setter, or observers
        /// bound to this key are not told of the change.
        /// </summary>
        [Export("acceptResizeRequestsFromServer")]
        public bool AcceptResizeRequestsFromServer
        {
            get
            {
                // With no wrapped connection the property reads as false, so a checkbox bound to
                // it shows unchecked and no exception is thrown.
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.AcceptResizeRequestsFromServer;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Equal values skip the whole block. For example, writing true when the setting is
                // already true raises neither the key-value pair nor PropertyChanged.
                if (this.terminalConnection.AcceptResizeRequestsFromServer != value)
                {
                    // WillChangeValue comes before the assignment so key-value observing can
                    // record the old value. DidChangeValue comes after it so observers read the
                    // new one. Reordering or dropping either call leaves observers with stale
                    // values or unbalanced change notifications.
                    WillChangeValue("acceptResizeRequestsFromServer");
                    this.terminalConnection.AcceptResizeRequestsFromServer = value;
                    DidChangeValue("acceptResizeRequestsFromServer");
                    // PropertyChanged fires last, after the stored value and the key-value state
                    // are both updated, so a handler that reads the property sees the new value.
                    OnPropertyChanged("AcceptResizeRequestsFromServer");
                }
            }
        }

        /// <summary>
        /// An integer setting passed through unchanged. The wrapper applies no range check, so any
        /// int, including zero or a negative value, reaches the wrapped connection as given.
        /// </summary>
        [Export("afterConnectMacroDelay")]
        public int AfterConnectMacroDelay
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.AfterConnectMacroDelay;
                }
                else
                {
                    // With no wrapped connection the delay reads as 0.
                    return 0;
                }
            }
            set
            {
                // Integers compare by value. Writing 5 over a stored 5 is ignored, while writing 5
                // over a stored 6 produces one key-value pair and one
                // PropertyChanged("AfterConnectMacroDelay").
                if (this.terminalConnection.AfterConnectMacroDelay != value)
                {
                    WillChangeValue("afterConnectMacroDelay");
                    this.terminalConnection.AfterConnectMacroDelay = value;
                    DidChangeValue("afterConnectMacroDelay");
                    OnPropertyChanged("AfterConnectMacroDelay");
                }
            }
        }

        [Export("afterConnectMacroEnterAfterCommand")]
        public bool AfterConnectMacroEnterAfterCommand
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.AfterConnectMacroEnterAfterCommand;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Same write-through pattern as the other flags. Only the key string and the event
                // name differ, and both must be edited together if the property is renamed.
                if (this.terminalConnection.AfterConnectMacroEnterAfterCommand != value)
                {
                    WillChangeValue("afterConnectMacroEnterAfterCommand");
                    this.terminalConnection.AfterConnectMacroEnterAfterCommand = value;
                    DidChangeValue("afterConnectMacroEnterAfterCommand");
                    OnPropertyChanged("AfterConnectMacroEnterAfterCommand");
                }
            }
        }

        [Export("allowAgentForwarding")]
        public bool AllowAgentForwarding
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.AllowAgentForwarding;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // The key-value key "allowAgentForwarding" and the event name
                // "AllowAgentForwarding" differ only in the case of the first letter. Each kind of
                // observer matches its own spelling exactly.
                if (this.terminalConnection.AllowAgentForwarding != value)
                {
                    WillChangeValue("allowAgentForwarding");
                    this.terminalConnection.AllowAgentForwarding = value;
                    DidChangeValue("allowAgentForwarding");
                    OnPropertyChanged("AllowAgentForwarding");
                }
            }
        }

        [Export("alwaysAcceptFingerprint")]
        public bool AlwaysAcceptFingerprint
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.AlwaysAcceptFingerprint;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // When the value does not change, the wrapped connection's setter is not called
                // either, so no side effect it may have runs on a repeated assignment.
                if (this.terminalConnection.AlwaysAcceptFingerprint != value)
                {
                    WillChangeValue("alwaysAcceptFingerprint");
                    this.terminalConnection.AlwaysAcceptFingerprint = value;
                    DidChangeValue("alwaysAcceptFingerprint");
                    OnPropertyChanged("AlwaysAcceptFingerprint");
                }
            }
        }

        [Export("alwaysAskForPassword")]
        public bool AlwaysAskForPassword
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.AlwaysAskForPassword;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Flag written straight into the wrapped connection. The wrapper keeps no earlier
                // value, so the change cannot be undone from here.
                if (this.terminalConnection.AlwaysAskForPassword != value)
                {
                    WillChangeValue("alwaysAskForPassword");
                    this.terminalConnection.AlwaysAskForPassword = value;
                    DidChangeValue("alwaysAskForPassword");
                    OnPropertyChanged("AlwaysAskForPassword");
                }
            }
        }

        /// <summary>
        /// The getter turns a stored null into String.Empty while a connection is held, but returns
        /// null itself when no connection is held. Callers can therefore tell "no connection"
        /// (null) apart from "connection without an answerback" (empty).
        /// </summary>
        [Export("answerback")]
        public string Answerback
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.Answerback) ? this.terminalConnection.Answerback : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // String != compares contents, so assigning an equal string built elsewhere is
                // ignored. The test uses the raw stored value, not the getter's result. With null
                // stored, assigning "" passes the test, stores "", and raises the notifications,
                // even though the getter returned "" both before and after.
                if (this.terminalConnection.Answerback != value)
                {
                    WillChangeValue("answerback");
                    this.terminalConnection.Answerback = value;
                    DidChangeValue("answerback");
                    OnPropertyChanged("Answerback");
                }
            }
        }

        [Export("beforeDisconnectMacroDelay")]
        public int BeforeDisconnectMacroDelay
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    // Reads the disconnect delay directly. This value is independent of
                    // AfterConnectMacroDelay, and the two share no state here.
                    return this.terminalConnection.BeforeDisconnectMacroDelay;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Same equality test as the connect delay: a repeated value raises no
                // notification, and any int is accepted.
                if (this.terminalConnection.BeforeDisconnectMacroDelay != value)
                {
                    WillChangeValue("beforeDisconnectMacroDelay");
                    this.terminalConnection.BeforeDisconnectMacroDelay = value;
                    DidChangeValue("beforeDisconnectMacroDelay");
                    OnPropertyChanged("BeforeDisconnectMacroDelay");
                }
            }
        }

        [Export("beforeDisconnectMacroEnterAfterCommand")]
        public bool BeforeDisconnectMacroEnterAfterCommand
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.BeforeDisconnectMacroEnterAfterCommand;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // The enter-after-command flag for the disconnect macro has its own key. Changing
                // the connect macro's flag does not notify observers of this one.
                if (this.terminalConnection.BeforeDisconnectMacroEnterAfterCommand != value)
                {
                    WillChangeValue("beforeDisconnectMacroEnterAfterCommand");
                    this.terminalConnection.BeforeDisconnectMacroEnterAfterCommand = value;
                    DidChangeValue("beforeDisconnectMacroEnterAfterCommand");
                    OnPropertyChanged("BeforeDisconnectMacroEnterAfterCommand");
                }
            }
        }

        [Export("closeOnDisconnect")]
        public bool CloseOnDisconnect
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return this.terminalConnection.CloseOnDisconnect;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Written only on a real change. Observers of closeOnDisconnect are notified once
                // per change, before PropertyChanged.
                if (this.terminalConnection.CloseOnDisconnect != value)
                {
                    WillChangeValue("closeOnDisconnect");
                    this.terminalConnection.CloseOnDisconnect = value;
                    DidChangeValue("closeOnDisconnect");
                    OnPropertyChanged("CloseOnDisconnect");
                }
            }
        }

        /// <summary>
        /// Colour settings from here on are strings. The wrapper only moves them between the
        /// binding and the connection and does not parse or check their format, so whatever text a
        /// bound field supplies is stored as given.
        /// </summary>
        [Export("colorANSIBlack")]
        public string ColorANSIBlack
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    // A missing colour reads as an empty string while a connection is held, so a
                    // bound text field shows blank instead of receiving null.
                    return (null != this.terminalConnection.ColorANSIBlack) ? this.terminalConnection.ColorANSIBlack : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (this.terminalConnection.ColorANSIBlack != value)
                {
                    WillChangeValue("colorANSIBlack");
                    this.terminalConnection.ColorANSIBlack = value;
                    DidChangeValue("colorANSIBlack");
                    OnPropertyChanged("ColorANSIBlack");
                }
            }
        }

        /// <summary>
        /// Each bold variant is its own key. Changing ColorANSIBlack notifies observers of
        /// colorANSIBlack only, not of colorANSIBlackBold, and the reverse also holds.
        /// </summary>
        [Export("colorANSIBlackBold")]
        public string ColorANSIBlackBold
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIBlackBold) ? this.terminalConnection.ColorANSIBlackBold : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Same null-versus-empty rule as Answerback: with null stored, writing "" counts
                // as a change and notifies, while writing null leaves everything untouched.
                if (this.terminalConnection.ColorANSIBlackBold != value)
                {
                    WillChangeValue("colorANSIBlackBold");
                    this.terminalConnection.ColorANSIBlackBold = value;
                    DidChangeValue("colorANSIBlackBold");
                    OnPropertyChanged("ColorANSIBlackBold");
                }
            }
        }

        [Export("colorANSIBlue")]
        public string ColorANSIBlue
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    // Reads the stored string directly, falling back to empty when unset. No value
                    // is cached, so a change made to the connection outside this wrapper is seen
                    // on the next read but raises no notification.
                    return (null != this.terminalConnection.ColorANSIBlue) ? this.terminalConnection.ColorANSIBlue : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (this.terminalConnection.ColorANSIBlue != value)
                {
                    WillChangeValue("colorANSIBlue");
                    this.terminalConnection.ColorANSIBlue = value;
                    DidChangeValue("colorANSIBlue");
                    OnPropertyChanged("ColorANSIBlue");
                }
            }
        }

        [Export("colorANSIBlueBold")]
        public string ColorANSIBlueBold
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIBlueBold) ? this.terminalConnection.ColorANSIBlueBold : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // The key string here, "colorANSIBlueBold", is the same one used in the Export
                // attribute, which lets bindings on that key refresh after the write.
                if (this.terminalConnection.ColorANSIBlueBold != value)
                {
                    WillChangeValue("colorANSIBlueBold");
                    this.terminalConnection.ColorANSIBlueBold = value;
                    DidChangeValue("colorANSIBlueBold");
                    OnPropertyChanged("ColorANSIBlueBold");
                }
            }
        }

        [Export("colorANSICyan")]
        public string ColorANSICyan
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSICyan) ? this.terminalConnection.ColorANSICyan : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Cyan follows the same order: the change is announced, the value is stored, the
                // change is completed, then PropertyChanged is raised with the C# name.
                if (this.terminalConnection.ColorANSICyan != value)
                {
                    WillChangeValue("colorANSICyan");
                    this.terminalConnection.ColorANSICyan = value;
                    DidChangeValue("colorANSICyan");
                    OnPropertyChanged("ColorANSICyan");
                }
            }
        }

        [Export("colorANSICyanBold")]
        public string ColorANSICyanBold
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSICyanBold) ? this.terminalConnection.ColorANSICyanBold : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // For example, with "X" stored, writing "X" does nothing, while writing "Y" stores
                // "Y" and raises one pair of key-value notifications and one
                // PropertyChanged("ColorANSICyanBold").
                if (this.terminalConnection.ColorANSICyanBold != value)
                {
                    WillChangeValue("colorANSICyanBold");
                    this.terminalConnection.ColorANSICyanBold = value;
                    DidChangeValue("colorANSICyanBold");
                    OnPropertyChanged("ColorANSICyanBold");
                }
            }
        }

        [Export("colorANSIGreen")]
        public string ColorANSIGreen
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIGreen) ? this.terminalConnection.ColorANSIGreen : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Equality check against the raw stored value, not the empty-string fallback the
                // getter reports.
                if (this.terminalConnection.ColorANSIGreen != value)
                {
                    WillChangeValue("colorANSIGreen");
                    this.terminalConnection.ColorANSIGreen = value;
                    DidChangeValue("colorANSIGreen");
                    OnPropertyChanged("ColorANSIGreen");
                }
            }
        }

        [Export("colorANSIGreenBold")]
        public string ColorANSIGreenBold
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIGreenBold) ? this.terminalConnection.ColorANSIGreenBold : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // After this block the stored bold-green value always equals the value passed in,
                // whether or not notifications were raised.
                if (this.terminalConnection.ColorANSIGreenBold != value)
                {
                    WillChangeValue("colorANSIGreenBold");
                    this.terminalConnection.ColorANSIGreenBold = value;
                    DidChangeValue("colorANSIGreenBold");
                    OnPropertyChanged("ColorANSIGreenBold");
                }
            }
        }

        [Export("colorANSIMagenta")]
        public string ColorANSIMagenta
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIMagenta) ? this.terminalConnection.ColorANSIMagenta : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Writing null over a non-null colour counts as a change and stores null.
                // Afterwards the getter reports String.Empty for this key.
                if (this.terminalConnection.ColorANSIMagenta != value)
                {
                    WillChangeValue("colorANSIMagenta");
                    this.terminalConnection.ColorANSIMagenta = value;
                    DidChangeValue("colorANSIMagenta");
                    OnPropertyChanged("ColorANSIMagenta");
                }
            }
        }

        [Export("colorANSIMagentaBold")]
        public string ColorANSIMagentaBold
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIMagentaBold) ? this.terminalConnection.ColorANSIMagentaBold : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Updates only the bold-magenta setting. The normal magenta key has no link to it
                // here.
                if (this.terminalConnection.ColorANSIMagentaBold != value)
                {
                    WillChangeValue("colorANSIMagentaBold");
                    this.terminalConnection.ColorANSIMagentaBold = value;
                    DidChangeValue("colorANSIMagentaBold");
                    OnPropertyChanged("ColorANSIMagentaBold");
                }
            }
        }

        [Export("colorANSIRed")]
        public string ColorANSIRed
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    // Traced example: with a connection held and nothing stored, this returns "".
                    // After the property is set to "X", the test null != "X" passes, the key-value
                    // pair for colorANSIRed and PropertyChanged("ColorANSIRed") are raised, and
                    // this then returns "X".
                    return (null != this.terminalConnection.ColorANSIRed) ? this.terminalConnection.ColorANSIRed : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (this.terminalConnection.ColorANSIRed != value)
                {
                    WillChangeValue("colorANSIRed");
                    this.terminalConnection.ColorANSIRed = value;
                    DidChangeValue("colorANSIRed");
                    OnPropertyChanged("ColorANSIRed");
                }
            }
        }

        [Export("colorANSIRedBold")]
        public string ColorANSIRedBold
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIRedBold) ? this.terminalConnection.ColorANSIRedBold : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Same guarded write as the other colours. A repeated value never reaches the
                // wrapped connection's setter.
                if (this.terminalConnection.ColorANSIRedBold != value)
                {
                    WillChangeValue("colorANSIRedBold");
                    this.terminalConnection.ColorANSIRedBold = value;
                    DidChangeValue("colorANSIRedBold");
                    OnPropertyChanged("ColorANSIRedBold");
                }
            }
        }

        /// <summary>
        /// A new setting added to this class should follow the same form: an Export key, a
        /// null-guarded getter with a default, and a setter with an equality test, a matching
        /// WillChangeValue/DidChangeValue pair and a final OnPropertyChanged with the C# name.
        /// </summary>
        [Export("colorANSIWhite")]
        public string ColorANSIWhite
        {
            get
            {
                if (this.terminalConnection != null)
                {
                    return (null != this.terminalConnection.ColorANSIWhite) ? this.terminalConnection.ColorANSIWhite : String.Empty;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // The last colour setter, with the same rules: comparison by content, the
                // key-value calls around the assignment, then the .NET event.
                if (this.terminalConnection.ColorANSIWhite != value)
                {
                    WillChangeValue("colorANSIWhite");
                    this.terminalConnection.ColorANSIWhite = value;
                    DidChangeValue("colorANSIWhite");
                    OnPropertyChanged("ColorANSIWhite");
                }
            }
        }

        #endregion
    }
}
