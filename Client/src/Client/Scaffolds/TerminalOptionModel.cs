/*
 * Adapts a TerminalOption object to Cocoa key-value coding, so bindings can read and edit terminal
 * settings by string key. Each [Export] property forwards to one field of the wrapped option. A
 * missing option reads as null, 0 or false, and a null string reads as an empty one. Setters raise
 * the Cocoa change notifications by hand around each assignment, and the string, int and bool
 * setters also raise the .NET PropertyChanged event. AutomaticallyNotifiesObserversForKey turns
 * automatic notification off for every setter key, so only the manual calls reach observers. Enum
 * settings are write-only EnumValueModel setters with fixed fallbacks, paired with lazily cached
 * choice lists and IsXSelected comparers.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    /// <summary>
    /// Derives from NSObject so the runtime can register the exported keys as Objective-C
    /// properties. Every exported property reads or writes the single wrapped TerminalOption rather
    /// than keeping its own copy.
    /// </summary>
    public class TerminalOptionModel : NSObject
    {
        /// <summary>
        /// The option that every exported property reads and writes. It is assigned only by the two
        /// constructors, so all bindings on one instance share it for the instance's lifetime.
        /// </summary>
        private TerminalOption terminalOption;
        /// <summary>
        /// Static and readonly, so whatever it holds applies to all instances.
        /// AutomaticallyNotifiesObserversForKey checks it for null before using it.
        /// </summary>
        private static readonly string[] excludedKeys;
        /// <summary>
        /// These fields cache the choice lists. Each stays null until its Available getter first
        /// runs and is then reused. Each model instance builds its own set.
        /// </summary>
        private NSArray availableBackspaceKeyModes;
        private NSArray availableCursorBlinks;
        private NSArray availableCursorTypes;
        private NSArray availableDefaultBooleanValues;
        private NSArray availableDisableKeypadModes;
        private NSArray availableKeypadModes;
        private NSArray availableLogOverwriteModes;

        /// <summary>
        /// The native-handle constructor, which the Objective-C runtime calls when it needs a
        /// managed peer for an existing native object. A fresh TerminalOption is created so the
        /// accessors have a target.
        /// </summary>
        public TerminalOptionModel(IntPtr handle) : base(handle)
        {
            this.terminalOption = new TerminalOption();
        }
        /// <summary>
        /// Wraps the supplied option, and every setter writes into it. If null is passed, the
        /// getters still answer with null, 0 or false instead of throwing.
        /// </summary>
        public TerminalOptionModel(TerminalOption terminalOption)
        {
            this.terminalOption = terminalOption;
        }

        /// <summary>
        /// The .NET counterpart of the Cocoa notifications. Only the string, int and bool setters
        /// raise it, always with the PascalCase C# property name rather than the camelCase key.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The sender is this model, and no old or new value is carried; listeners must
                // read the property again.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Exposed under the key colorANSIBlack. Its getter and setter show the pattern every
        /// string property here repeats: a missing option reads as null, a missing value reads as
        /// empty, and a write notifies only on a real change.
        /// </summary>
        [Export("colorANSIBlack")]
        public string ColorANSIBlack
        {
            get
            {
                // With no wrapped option the result is null, not an empty string, so "no option"
                // and "no value" read differently.
                if (terminalOption == null) { return null; }
                // A stored null is shown as string.Empty, but the stored field itself stays null
                // until something is written.
                if (this.terminalOption.ColorANSIBlack == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIBlack;
                }
            }
            set
            {
                // String != compares contents, so writing the same text again sends no
                // notifications. Example: the stored value is null and the getter shows "". A
                // binding that writes "" back counts as a change, because "" != null, so the field
                // becomes "" and all three notifications fire.
                if (this.terminalOption.ColorANSIBlack != value)
                {
                    // WillChangeValue must run before the assignment and DidChangeValue after it.
                    // KVO captures old values at the first call and new values at the second.
                    // Swapping them or moving the assignment would report wrong values.
                    WillChangeValue("colorANSIBlack");
                    this.terminalOption.ColorANSIBlack = value;
                    DidChangeValue("colorANSIBlack");
                    // This comes last, after the Cocoa side already holds the new value, so a .NET
                    // listener that reads the property sees the updated text.
                    OnPropertyChanged("ColorANSIBlack");
                }
            }
        }

        /// <summary>
        /// Key colorANSIBlackBold, which must match its entry in
        /// AutomaticallyNotifiesObserversForKey letter for letter. Otherwise observers could get
        /// automatic notifications on top of these manual ones.
        /// </summary>
        [Export("colorANSIBlackBold")]
        public string ColorANSIBlackBold
        {
            get
            {
                // Example: with an option present whose ColorANSIBlackBold is null, this returns
                // ""; with no option at all it returns null.
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIBlackBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIBlackBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIBlackBold != value)
                {
                    WillChangeValue("colorANSIBlackBold");
                    this.terminalOption.ColorANSIBlackBold = value;
                    DidChangeValue("colorANSIBlackBold");
                    OnPropertyChanged("ColorANSIBlackBold");
                }
            }
        }

        /// <summary>
        /// Key colorANSIBlue. The string passed to WillChangeValue and DidChangeValue must equal
        /// this Export name, or observers of colorANSIBlue hear nothing.
        /// </summary>
        [Export("colorANSIBlue")]
        public string ColorANSIBlue
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIBlue == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIBlue;
                }
            }
            set
            {
                // A different color string triggers the full notification sequence once; repeating
                // the current string triggers none.
                if (this.terminalOption.ColorANSIBlue != value)
                {
                    WillChangeValue("colorANSIBlue");
                    this.terminalOption.ColorANSIBlue = value;
                    DidChangeValue("colorANSIBlue");
                    OnPropertyChanged("ColorANSIBlue");
                }
            }
        }

        /// <summary>
        /// Key colorANSIBlueBold. It follows the same getter fallbacks and change check as
        /// colorANSIBlue.
        /// </summary>
        [Export("colorANSIBlueBold")]
        public string ColorANSIBlueBold
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIBlueBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIBlueBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIBlueBold != value)
                {
                    WillChangeValue("colorANSIBlueBold");
                    this.terminalOption.ColorANSIBlueBold = value;
                    DidChangeValue("colorANSIBlueBold");
                    OnPropertyChanged("ColorANSIBlueBold");
                }
            }
        }

        /// <summary>
        /// Key colorANSICyan. Because the change check sits inside the setter, a no-op write is
        /// silent only while automatic notification stays off for this key.
        /// </summary>
        [Export("colorANSICyan")]
        public string ColorANSICyan
        {
            get
            {
                // This null check guards only the getter; the setter reads terminalOption
                // directly.
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSICyan == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSICyan;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSICyan != value)
                {
                    WillChangeValue("colorANSICyan");
                    this.terminalOption.ColorANSICyan = value;
                    DidChangeValue("colorANSICyan");
                    OnPropertyChanged("ColorANSICyan");
                }
            }
        }

        /// <summary>
        /// Key colorANSICyanBold. Its PropertyChanged name is ColorANSICyanBold, which differs from
        /// the KVO key only in the first letter.
        /// </summary>
        [Export("colorANSICyanBold")]
        public string ColorANSICyanBold
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSICyanBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSICyanBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSICyanBold != value)
                {
                    WillChangeValue("colorANSICyanBold");
                    this.terminalOption.ColorANSICyanBold = value;
                    DidChangeValue("colorANSICyanBold");
                    OnPropertyChanged("ColorANSICyanBold");
                }
            }
        }

        /// <summary>
        /// Key colorANSIGreen. Reads never write, so reading a null value as "" leaves the stored
        /// null in place.
        /// </summary>
        [Export("colorANSIGreen")]
        public string ColorANSIGreen
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIGreen == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIGreen;
                }
            }
            set
            {
                // Example: the stored value is "a" and "b" is written. The values differ, so the
                // will, assign, did and PropertyChanged steps run in that order.
                if (this.terminalOption.ColorANSIGreen != value)
                {
                    WillChangeValue("colorANSIGreen");
                    this.terminalOption.ColorANSIGreen = value;
                    DidChangeValue("colorANSIGreen");
                    OnPropertyChanged("ColorANSIGreen");
                }
            }
        }

        /// <summary>
        /// Key colorANSIGreenBold. It has the same three-way read result as the other strings: null
        /// without an option, "" for a stored null, otherwise the stored text.
        /// </summary>
        [Export("colorANSIGreenBold")]
        public string ColorANSIGreenBold
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIGreenBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIGreenBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIGreenBold != value)
                {
                    WillChangeValue("colorANSIGreenBold");
                    this.terminalOption.ColorANSIGreenBold = value;
                    DidChangeValue("colorANSIGreenBold");
                    OnPropertyChanged("ColorANSIGreenBold");
                }
            }
        }

        /// <summary>
        /// Key colorANSIMagenta. A null written from a binding is stored as null and then reads
        /// back as "".
        /// </summary>
        [Export("colorANSIMagenta")]
        public string ColorANSIMagenta
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIMagenta == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIMagenta;
                }
            }
            set
            {
                // Writing null over a stored "" counts as a change under !=, so this also notifies
                // even though both read as "".
                if (this.terminalOption.ColorANSIMagenta != value)
                {
                    WillChangeValue("colorANSIMagenta");
                    this.terminalOption.ColorANSIMagenta = value;
                    DidChangeValue("colorANSIMagenta");
                    OnPropertyChanged("ColorANSIMagenta");
                }
            }
        }

        /// <summary>
        /// Key colorANSIMagentaBold. Renaming this key means updating the Export, both notification
        /// strings and the switch case together.
        /// </summary>
        [Export("colorANSIMagentaBold")]
        public string ColorANSIMagentaBold
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIMagentaBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIMagentaBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIMagentaBold != value)
                {
                    WillChangeValue("colorANSIMagentaBold");
                    this.terminalOption.ColorANSIMagentaBold = value;
                    DidChangeValue("colorANSIMagentaBold");
                    OnPropertyChanged("ColorANSIMagentaBold");
                }
            }
        }

        /// <summary>
        /// Key colorANSIRed. It follows the same pattern, and its notification strings must stay in
        /// step with the Export name.
        /// </summary>
        [Export("colorANSIRed")]
        public string ColorANSIRed
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIRed == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIRed;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIRed != value)
                {
                    WillChangeValue("colorANSIRed");
                    this.terminalOption.ColorANSIRed = value;
                    DidChangeValue("colorANSIRed");
                    OnPropertyChanged("ColorANSIRed");
                }
            }
        }

        /// <summary>
        /// Key colorANSIRedBold. Reads pass the stored text through untouched apart from the
        /// null-to-empty step.
        /// </summary>
        [Export("colorANSIRedBold")]
        public string ColorANSIRedBold
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIRedBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIRedBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIRedBold != value)
                {
                    WillChangeValue("colorANSIRedBold");
                    this.terminalOption.ColorANSIRedBold = value;
                    DidChangeValue("colorANSIRedBold");
                    OnPropertyChanged("ColorANSIRedBold");
                }
            }
        }

        /// <summary>
        /// Key colorANSIWhite. Observers of this key are told of a write only when the stored text
        /// actually changes.
        /// </summary>
        [Export("colorANSIWhite")]
        public string ColorANSIWhite
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIWhite == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIWhite;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIWhite != value)
                {
                    WillChangeValue("colorANSIWhite");
                    this.terminalOption.ColorANSIWhite = value;
                    DidChangeValue("colorANSIWhite");
                    OnPropertyChanged("ColorANSIWhite");
                }
            }
        }

        /// <summary>
        /// Key colorANSIWhiteBold. A missing option reads as null, while a missing color reads as
        /// an empty string.
        /// </summary>
        [Export("colorANSIWhiteBold")]
        public string ColorANSIWhiteBold
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIWhiteBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIWhiteBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIWhiteBold != value)
                {
                    WillChangeValue("colorANSIWhiteBold");
                    this.terminalOption.ColorANSIWhiteBold = value;
                    DidChangeValue("colorANSIWhiteBold");
                    OnPropertyChanged("ColorANSIWhiteBold");
                }
            }
        }

        /// <summary>
        /// Key colorANSIYellow. The setter's manual notifications are the only ones observers get,
        /// because the key is listed in the opt-out switch.
        /// </summary>
        [Export("colorANSIYellow")]
        public string ColorANSIYellow
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIYellow == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIYellow;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIYellow != value)
                {
                    WillChangeValue("colorANSIYellow");
                    this.terminalOption.ColorANSIYellow = value;
                    DidChangeValue("colorANSIYellow");
                    OnPropertyChanged("ColorANSIYellow");
                }
            }
        }

        /// <summary>
        /// Key colorANSIYellowBold. The getter never returns null while an option is wrapped.
        /// </summary>
        [Export("colorANSIYellowBold")]
        public string ColorANSIYellowBold
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorANSIYellowBold == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorANSIYellowBold;
                }
            }
            set
            {
                if (this.terminalOption.ColorANSIYellowBold != value)
                {
                    WillChangeValue("colorANSIYellowBold");
                    this.terminalOption.ColorANSIYellowBold = value;
                    DidChangeValue("colorANSIYellowBold");
                    OnPropertyChanged("ColorANSIYellowBold");
                }
            }
        }

        /// <summary>
        /// Key colorCursorColor. It uses the same change check and three-step notification as the
        /// ANSI colors.
        /// </summary>
        [Export("colorCursorColor")]
        public string ColorCursorColor
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorCursorColor == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorCursorColor;
                }
            }
            set
            {
                if (this.terminalOption.ColorCursorColor != value)
                {
                    WillChangeValue("colorCursorColor");
                    this.terminalOption.ColorCursorColor = value;
                    DidChangeValue("colorCursorColor");
                    OnPropertyChanged("ColorCursorColor");
                }
            }
        }

        /// <summary>
        /// Key colorCursorText. The getter maps null to "", and the setter stores whatever arrives,
        /// null included.
        /// </summary>
        [Export("colorCursorText")]
        public string ColorCursorText
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorCursorText == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorCursorText;
                }
            }
            set
            {
                if (this.terminalOption.ColorCursorText != value)
                {
                    WillChangeValue("colorCursorText");
                    this.terminalOption.ColorCursorText = value;
                    DidChangeValue("colorCursorText");
                    OnPropertyChanged("ColorCursorText");
                }
            }
        }

        /// <summary>
        /// Key colorDefaultBackground. Observers are not notified when the same text is written
        /// twice.
        /// </summary>
        [Export("colorDefaultBackground")]
        public string ColorDefaultBackground
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorDefaultBackground == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorDefaultBackground;
                }
            }
            set
            {
                if (this.terminalOption.ColorDefaultBackground != value)
                {
                    WillChangeValue("colorDefaultBackground");
                    this.terminalOption.ColorDefaultBackground = value;
                    DidChangeValue("colorDefaultBackground");
                    OnPropertyChanged("ColorDefaultBackground");
                }
            }
        }

        /// <summary>
        /// Key colorDefaultBoldBackground. Its manual notification strings use the camelCase key,
        /// and PropertyChanged uses the C# name.
        /// </summary>
        [Export("colorDefaultBoldBackground")]
        public string ColorDefaultBoldBackground
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorDefaultBoldBackground == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorDefaultBoldBackground;
                }
            }
            set
            {
                if (this.terminalOption.ColorDefaultBoldBackground != value)
                {
                    WillChangeValue("colorDefaultBoldBackground");
                    this.terminalOption.ColorDefaultBoldBackground = value;
                    DidChangeValue("colorDefaultBoldBackground");
                    OnPropertyChanged("ColorDefaultBoldBackground");
                }
            }
        }

        /// <summary>
        /// Key colorDefaultBoldForeground. It follows the same null handling as the other color
        /// properties.
        /// </summary>
        [Export("colorDefaultBoldForeground")]
        public string ColorDefaultBoldForeground
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorDefaultBoldForeground == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorDefaultBoldForeground;
                }
            }
            set
            {
                if (this.terminalOption.ColorDefaultBoldForeground != value)
                {
                    WillChangeValue("colorDefaultBoldForeground");
                    this.terminalOption.ColorDefaultBoldForeground = value;
                    DidChangeValue("colorDefaultBoldForeground");
                    OnPropertyChanged("ColorDefaultBoldForeground");
                }
            }
        }

        /// <summary>
        /// Key colorDefaultForeground. Example: with no option this reads null; with an option
        /// holding null it reads "".
        /// </summary>
        [Export("colorDefaultForeground")]
        public string ColorDefaultForeground
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.ColorDefaultForeground == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.ColorDefaultForeground;
                }
            }
            set
            {
                if (this.terminalOption.ColorDefaultForeground != value)
                {
                    WillChangeValue("colorDefaultForeground");
                    this.terminalOption.ColorDefaultForeground = value;
                    DidChangeValue("colorDefaultForeground");
                    OnPropertyChanged("ColorDefaultForeground");
                }
            }
        }

        /// <summary>
        /// Key doubleClickDelimiters. The string is forwarded as is; no characters are checked or
        /// trimmed here.
        /// </summary>
        [Export("doubleClickDelimiters")]
        public string DoubleClickDelimiters
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.DoubleClickDelimiters == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.DoubleClickDelimiters;
                }
            }
            set
            {
                if (this.terminalOption.DoubleClickDelimiters != value)
                {
                    WillChangeValue("doubleClickDelimiters");
                    this.terminalOption.DoubleClickDelimiters = value;
                    DidChangeValue("doubleClickDelimiters");
                    OnPropertyChanged("DoubleClickDelimiters");
                }
            }
        }

        /// <summary>
        /// Key font. It is a plain string like the colors, and separate from the int FontHeight and
        /// bool FontIsBold keys that follow.
        /// </summary>
        [Export("font")]
        public string Font
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.Font == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.Font;
                }
            }
            set
            {
                if (this.terminalOption.Font != value)
                {
                    WillChangeValue("font");
                    this.terminalOption.Font = value;
                    DidChangeValue("font");
                    OnPropertyChanged("Font");
                }
            }
        }

        /// <summary>
        /// Key fontHeight. There is no null-to-empty step for ints: the stored value is returned
        /// directly.
        /// </summary>
        [Export("fontHeight")]
        public int FontHeight
        {
            get
            {
                // 0 stands in when no option is wrapped, which reads the same as a stored height
                // of 0.
                if (terminalOption == null) { return 0; }
                return this.terminalOption.FontHeight;
            }
            set
            {
                // The int comparison means writing the current height again sends no
                // notifications.
                if (this.terminalOption.FontHeight != value)
                {
                    WillChangeValue("fontHeight");
                    this.terminalOption.FontHeight = value;
                    DidChangeValue("fontHeight");
                    OnPropertyChanged("FontHeight");
                }
            }
        }

        /// <summary>
        /// Key fontIsBold. A missing option reads as false, exactly like a stored false.
        /// </summary>
        [Export("fontIsBold")]
        public bool FontIsBold
        {
            get
            {
                if (terminalOption == null) { return false; }
                return this.terminalOption.FontIsBold;
            }
            set
            {
                // Only a true-to-false or false-to-true write passes this check and notifies.
                if (this.terminalOption.FontIsBold != value)
                {
                    WillChangeValue("fontIsBold");
                    this.terminalOption.FontIsBold = value;
                    DidChangeValue("fontIsBold");
                    OnPropertyChanged("FontIsBold");
                }
            }
        }

        /// <summary>
        /// Key fontMac. It is a separate string field from font, with the same null-to-empty
        /// reading.
        /// </summary>
        [Export("fontMac")]
        public string FontMac
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.FontMac == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.FontMac;
                }
            }
            set
            {
                if (this.terminalOption.FontMac != value)
                {
                    WillChangeValue("fontMac");
                    this.terminalOption.FontMac = value;
                    DidChangeValue("fontMac");
                    OnPropertyChanged("FontMac");
                }
            }
        }

        /// <summary>
        /// Key fontSizeMac. As with fontHeight, a missing option reads as 0.
        /// </summary>
        [Export("fontSizeMac")]
        public int FontSizeMac
        {
            get
            {
                if (terminalOption == null) { return 0; }
                return this.terminalOption.FontSizeMac;
            }
            set
            {
                if (this.terminalOption.FontSizeMac != value)
                {
                    WillChangeValue("fontSizeMac");
                    this.terminalOption.FontSizeMac = value;
                    DidChangeValue("fontSizeMac");
                    OnPropertyChanged("FontSizeMac");
                }
            }
        }

        /// <summary>
        /// Key overrideColors. It is a bool read as false without an option; a write notifies only
        /// when the flag flips.
        /// </summary>
        [Export("overrideColors")]
        public bool OverrideColors
        {
            get
            {
                if (terminalOption == null) { return false; }
                return this.terminalOption.OverrideColors;
            }
            set
            {
                if (this.terminalOption.OverrideColors != value)
                {
                    WillChangeValue("overrideColors");
                    this.terminalOption.OverrideColors = value;
                    DidChangeValue("overrideColors");
                    OnPropertyChanged("OverrideColors");
                }
            }
        }

        /// <summary>
        /// Key overrideFont. It is handled exactly like overrideColors, against its own field.
        /// </summary>
        [Export("overrideFont")]
        public bool OverrideFont
        {
            get
            {
                if (terminalOption == null) { return false; }
                return this.terminalOption.OverrideFont;
            }
            set
            {
                if (this.terminalOption.OverrideFont != value)
                {
                    WillChangeValue("overrideFont");
                    this.terminalOption.OverrideFont = value;
                    DidChangeValue("overrideFont");
                    OnPropertyChanged("OverrideFont");
                }
            }
        }

        /// <summary>
        /// Key showToolbar. Its change check and notification order match the other bool
        /// properties.
        /// </summary>
        [Export("showToolbar")]
        public bool ShowToolbar
        {
            get
            {
                if (terminalOption == null) { return false; }
                return this.terminalOption.ShowToolbar;
            }
            set
            {
                if (this.terminalOption.ShowToolbar != value)
                {
                    WillChangeValue("showToolbar");
                    this.terminalOption.ShowToolbar = value;
                    DidChangeValue("showToolbar");
                    OnPropertyChanged("ShowToolbar");
                }
            }
        }

        /// <summary>
        /// Key smartCardPKCSProviderPathMac. The path text is stored as given, and no file check
        /// happens here.
        /// </summary>
        [Export("smartCardPKCSProviderPathMac")]
        public string SmartCardPKCSProviderPathMac
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.SmartCardPKCSProviderPathMac == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.SmartCardPKCSProviderPathMac;
                }
            }
            set
            {
                if (this.terminalOption.SmartCardPKCSProviderPathMac != value)
                {
                    WillChangeValue("smartCardPKCSProviderPathMac");
                    this.terminalOption.SmartCardPKCSProviderPathMac = value;
                    DidChangeValue("smartCardPKCSProviderPathMac");
                    OnPropertyChanged("SmartCardPKCSProviderPathMac");
                }
            }
        }

        /// <summary>
        /// The syntax highlighting profile the terminals use when an entry names none (empty for none).
        /// </summary>
        [Export("syntaxhighlightingDefaultProfileID")]
        public string SyntaxhighlightingDefaultProfileID
        {
            // The same null option check as the other string getters; only the fallback form below
            // differs.
            get
            {
                if (terminalOption == null) { return null; }
                // The ?? operator gives the same result as the if/else used by the other string
                // getters: stored text, or "" when it is null.
                return this.terminalOption.SyntaxhighlightingDefaultProfileID ?? string.Empty;
            }
            set
            {
                // Example: the stored value is null and "" is written. The values differ, so the
                // field becomes "" and notifications fire, although the getter's result does not
                // change.
                if (this.terminalOption.SyntaxhighlightingDefaultProfileID != value)
                {
                    WillChangeValue("syntaxhighlightingDefaultProfileID");
                    this.terminalOption.SyntaxhighlightingDefaultProfileID = value;
                    DidChangeValue("syntaxhighlightingDefaultProfileID");
                    OnPropertyChanged("SyntaxhighlightingDefaultProfileID");
                }
            }
        }

        /// <summary>
        /// Key textSearchIsCaseSensitive. It is a bool with the same false fallback and flip-only
        /// notification.
        /// </summary>
        [Export("textSearchIsCaseSensitive")]
        public bool TextSearchIsCaseSensitive
        {
            get
            {
                if (terminalOption == null) { return false; }
                return this.terminalOption.TextSearchIsCaseSensitive;
            }
            set
            {
                if (this.terminalOption.TextSearchIsCaseSensitive != value)
                {
                    WillChangeValue("textSearchIsCaseSensitive");
                    this.terminalOption.TextSearchIsCaseSensitive = value;
                    DidChangeValue("textSearchIsCaseSensitive");
                    OnPropertyChanged("TextSearchIsCaseSensitive");
                }
            }
        }

        /// <summary>
        /// Key x11AuthorityFilePath. It is a string path with the usual null-to-empty reading.
        /// </summary>
        [Export("x11AuthorityFilePath")]
        public string X11AuthorityFilePath
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.X11AuthorityFilePath == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.X11AuthorityFilePath;
                }
            }
            set
            {
                if (this.terminalOption.X11AuthorityFilePath != value)
                {
                    WillChangeValue("x11AuthorityFilePath");
                    this.terminalOption.X11AuthorityFilePath = value;
                    DidChangeValue("x11AuthorityFilePath");
                    OnPropertyChanged("X11AuthorityFilePath");
                }
            }
        }

        /// <summary>
        /// Key x11DisplayLocation. It is forwarded as is, with the same change check before
        /// notifying.
        /// </summary>
        [Export("x11DisplayLocation")]
        public string X11DisplayLocation
        {
            get
            {
                if (terminalOption == null) { return null; }
                if (this.terminalOption.X11DisplayLocation == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.terminalOption.X11DisplayLocation;
                }
            }
            set
            {
                if (this.terminalOption.X11DisplayLocation != value)
                {
                    WillChangeValue("x11DisplayLocation");
                    this.terminalOption.X11DisplayLocation = value;
                    DidChangeValue("x11DisplayLocation");
                    OnPropertyChanged("X11DisplayLocation");
                }
            }
        }

        /// <summary>
        /// A class-level KVO hook, exported as the Objective-C class method
        /// automaticallyNotifiesObserversForKey:. It is declared new to hide the inherited static.
        /// KVO asks it once per key. Returning false means observers hear only the setters' own
        /// WillChangeValue/DidChangeValue calls. That lets the string, int and bool setters stay
        /// silent on unchanged values and avoids duplicate notifications.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Any key found in excludedKeys returns false before the switch is reached. The null
            // check lets this work whether or not the array has been filled.
            if (excludedKeys != null && excludedKeys.Contains(key)) return false;

            // Each case must equal an Export name exactly, including letter case. A key spelled
            // differently falls through to default and gets automatic notification as well.
            switch (key)
            {
                // These 36 cases are all the string, int and bool keys declared above, each of
                // which notifies manually.
                case "colorANSIBlack":
                case "colorANSIBlackBold":
                case "colorANSIBlue":
                case "colorANSIBlueBold":
                case "colorANSICyan":
                case "colorANSICyanBold":
                case "colorANSIGreen":
                case "colorANSIGreenBold":
                case "colorANSIMagenta":
                case "colorANSIMagentaBold":
                case "colorANSIRed":
                case "colorANSIRedBold":
                case "colorANSIWhite":
                case "colorANSIWhiteBold":
                case "colorANSIYellow":
                case "colorANSIYellowBold":
                case "colorCursorColor":
                case "colorCursorText":
                case "colorDefaultBackground":
                case "colorDefaultBoldBackground":
                case "colorDefaultBoldForeground":
                case "colorDefaultForeground":
                case "doubleClickDelimiters":
                case "font":
                case "fontHeight":
                case "fontIsBold":
                case "fontMac":
                case "fontSizeMac":
                case "overrideColors":
                case "overrideFont":
                case "showToolbar":
                case "smartCardPKCSProviderPathMac":
                case "syntaxhighlightingDefaultProfileID":
                case "textSearchIsCaseSensitive":
                case "x11AuthorityFilePath":
                case "x11DisplayLocation":
                // These 9 enum keys have no getters, yet they are opted out too, because their
                // setters call WillChangeValue and DidChangeValue themselves.
                case "antialiasText":
                case "interactiveAuthOnTerminal":
                case "logOverwriteMode":
                case "resetScrollOnDisplay":
                case "backspaceKeyMode":
                case "cursorBlink":
                case "cursorType":
                case "disableKeypadMode":
                case "keypadMode":
                    // False for all 45 listed keys.
                    return false;

                // This covers every unlisted key, including the available... lists.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Exported as antialiasText although the C# name is AntialiasTextValue. It has no getter,
        /// so the stored choice cannot be read through this key; IsAntialiasTextSelected compares
        /// against it.
        /// </summary>
        [Export("antialiasText")]
        public EnumValueModel AntialiasTextValue {
            set
            {
                // Unlike the scalar setters, there is no equality check: every write sends both
                // notifications, and no PropertyChanged event follows.
                this.WillChangeValue("antialiasText");
                // A null model, or a Value that names no DefaultBoolean member, stores
                // DefaultBoolean.True. A defined Value is cast and stored unchanged.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.DefaultBoolean), value.Value))
                    this.terminalOption.AntialiasText = Daldevel.RemoteDesktopManager.DefaultBoolean.True;
                else
                    this.terminalOption.AntialiasText = (Daldevel.RemoteDesktopManager.DefaultBoolean)value.Value;
                this.DidChangeValue("antialiasText");
            }
        }

        /// <summary>
        /// Built on first read and cached in the field. Later reads return the same NSArray
        /// instance without calling UIHelper again.
        /// </summary>
        [Export("availableDefaultBooleanValues")]
        public NSArray AvailableDefaultBooleanValues {
            get
            {
                if (this.availableDefaultBooleanValues == null) {
                    // Passes an array holding only DefaultBoolean.Default as the second argument
                    // to GetEnumValues; how that argument shapes the list is decided inside
                    // UIHelper.
                    this.availableDefaultBooleanValues = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.DefaultBoolean>(new Daldevel.RemoteDesktopManager.DefaultBoolean[] { Daldevel.RemoteDesktopManager.DefaultBoolean.Default } );
                }
                return this.availableDefaultBooleanValues;
            }
        }

        /// <summary>
        /// Cached like the other lists. TerminalLogOverwriteMode.Default is passed as the extra
        /// argument.
        /// </summary>
        [Export("availableLogOverwriteModes")]
        public NSArray AvailableLogOverwriteModes {
            get
            {
                // The null check runs on each read, but the list is built only once per instance.
                if (this.availableLogOverwriteModes == null) {
                    this.availableLogOverwriteModes = UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode>(new Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode[] { Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode.Default });
                }
                return this.availableLogOverwriteModes;
            }
        }

        /// <summary>
        /// Write-only key interactiveAuthOnTerminal. It uses the same DefaultBoolean validation as
        /// antialiasText but a different fallback.
        /// </summary>
        [Export("interactiveAuthOnTerminal")]
        public EnumValueModel InteractiveAuthOnTerminal {
            set
            {
                this.WillChangeValue("interactiveAuthOnTerminal");
                // A null or undefined value stores DefaultBoolean.False here, whereas
                // antialiasText and resetScrollOnDisplay fall back to True.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.DefaultBoolean), value.Value))
                    this.terminalOption.InteractiveAuthOnTerminal = Daldevel.RemoteDesktopManager.DefaultBoolean.False;
                else
                    this.terminalOption.InteractiveAuthOnTerminal = (Daldevel.RemoteDesktopManager.DefaultBoolean)value.Value;
                this.DidChangeValue("interactiveAuthOnTerminal");
            }
        }

        /// <summary>
        /// A null or undefined value stores TerminalLogOverwriteMode.Overwrite.
        /// </summary>
        [Export("logOverwriteMode")]
        public EnumValueModel LogOverwriteMode {
            set
            {
                // Notifications bracket the write even when the validated value equals the stored
                // one.
                this.WillChangeValue("logOverwriteMode");
                // This is validated against TerminalLogOverwriteMode, not DefaultBoolean, so the
                // defined values come from that enum.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode), value.Value))
                    this.terminalOption.LogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode.Overwrite;
                else
                    this.terminalOption.LogOverwriteMode = (Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode)value.Value;
                this.DidChangeValue("logOverwriteMode");
            }
        }

        /// <summary>
        /// Write-only key resetScrollOnDisplay, stored as a DefaultBoolean.
        /// </summary>
        [Export("resetScrollOnDisplay")]
        public EnumValueModel ResetScrollOnDisplay {
            set
            {
                this.WillChangeValue("resetScrollOnDisplay");
                // A null or undefined value stores DefaultBoolean.True, the same fallback
                // antialiasText uses.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.DefaultBoolean), value.Value))
                    this.terminalOption.ResetScrollOnDisplay = Daldevel.RemoteDesktopManager.DefaultBoolean.True;
                else
                    this.terminalOption.ResetScrollOnDisplay = (Daldevel.RemoteDesktopManager.DefaultBoolean)value.Value;
                this.DidChangeValue("resetScrollOnDisplay");
            }
        }

        /// <summary>
        /// Private in C#, but the Export attribute still registers the key, so Objective-C bindings
        /// can read it.
        /// </summary>
        [Export("availableBackspaceKeyModes")]
        NSArray AvailableBackspaceKeyModes
        {
            get
            {
                // Built with the single-argument GetEnumValues over TerminalBackspaceKeyMode and
                // then cached.
                if (this.availableBackspaceKeyModes == null) {
                    this.availableBackspaceKeyModes = UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.TerminalBackspaceKeyMode>();
                }
                return this.availableBackspaceKeyModes;
            }
        }

        [Export("availableCursorBlinks")]
        NSArray AvailableCursorBlinks
        {
            get
            {
                // The TerminalCursorBlink choices are built once per instance and reused.
                if (this.availableCursorBlinks == null) {
                    this.availableCursorBlinks = UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.TerminalCursorBlink>();
                }
                return this.availableCursorBlinks;
            }
        }

        [Export("availableCursorTypes")]
        NSArray AvailableCursorTypes
        {
            get
            {
                // The TerminalCursorType choices are built once per instance and reused.
                if (this.availableCursorTypes == null) {
                    this.availableCursorTypes = UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.TerminalCursorType>();
                }
                return this.availableCursorTypes;
            }
        }

        /// <summary>
        /// Built from DefaultBoolean like availableDefaultBooleanValues, but through the call
        /// without the extra array, so the two lists come from the same enum by different calls.
        /// </summary>
        [Export("availableDisableKeypadModes")]
        NSArray AvailableDisableKeypadModes
        {
            get
            {
                if (this.availableDisableKeypadModes == null) {
                    this.availableDisableKeypadModes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.DefaultBoolean>();
                }
                return this.availableDisableKeypadModes;
            }
        }

        [Export("availableKeypadModes")]
        NSArray AvailableKeypadModes
        {
            get
            {
                // The TerminalKeypadMode choices are built once and reused.
                if (this.availableKeypadModes == null) {
                    this.availableKeypadModes = UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.TerminalKeypadMode>();
                }
                return this.availableKeypadModes;
            }
        }

        /// <summary>
        /// Write-only and announced on every assignment. A null or undefined value stores
        /// TerminalBackspaceKeyMode.Default.
        /// </summary>
        [Export("backspaceKeyMode")]
        EnumValueModel BackspaceKeyMode
        {
            set
            {
                // WillChangeValue runs before validation, so a write of an undefined value still
                // produces a notification pair, after the fallback has been stored.
                this.WillChangeValue("backspaceKeyMode");
                if (value == null || !Enum.IsDefined(typeof(Daldevel.Hub.Interoperability.Common.TerminalBackspaceKeyMode), value.Value))
                    this.terminalOption.BackspaceKeyMode = Daldevel.Hub.Interoperability.Common.TerminalBackspaceKeyMode.Default;
                else
                    this.terminalOption.BackspaceKeyMode = (Daldevel.Hub.Interoperability.Common.TerminalBackspaceKeyMode)value.Value;
                this.DidChangeValue("backspaceKeyMode");
            }
        }

        /// <summary>
        /// A null or undefined value stores TerminalCursorBlink.Default.
        /// </summary>
        [Export("cursorBlink")]
        EnumValueModel CursorBlink
        {
            set
            {
                // This follows the same will, validate, store, did sequence as the other enum
                // setters.
                this.WillChangeValue("cursorBlink");
                if (value == null || !Enum.IsDefined(typeof(Daldevel.Hub.Interoperability.Common.TerminalCursorBlink), value.Value))
                    this.terminalOption.CursorBlink = Daldevel.Hub.Interoperability.Common.TerminalCursorBlink.Default;
                else
                    this.terminalOption.CursorBlink = (Daldevel.Hub.Interoperability.Common.TerminalCursorBlink)value.Value;
                this.DidChangeValue("cursorBlink");
            }
        }

        /// <summary>
        /// A null or undefined value stores TerminalCursorType.VerticalLine.
        /// </summary>
        [Export("cursorType")]
        EnumValueModel CursorType
        {
            set
            {
                // VerticalLine is the fallback here, not a Default member as used by cursorBlink
                // and keypadMode.
                this.WillChangeValue("cursorType");
                if (value == null || !Enum.IsDefined(typeof(Daldevel.Hub.Interoperability.Common.TerminalCursorType), value.Value))
                    this.terminalOption.CursorType = Daldevel.Hub.Interoperability.Common.TerminalCursorType.VerticalLine;
                else
                    this.terminalOption.CursorType = (Daldevel.Hub.Interoperability.Common.TerminalCursorType)value.Value;
                this.DidChangeValue("cursorType");
            }
        }

        /// <summary>
        /// Write-only key disableKeypadMode, stored as a DefaultBoolean even though its list comes
        /// from availableDisableKeypadModes.
        /// </summary>
        [Export("disableKeypadMode")]
        EnumValueModel DisableKeypadMode
        {
            set
            {
                this.WillChangeValue("disableKeypadMode");
                // A null or undefined value stores DefaultBoolean.False.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.DefaultBoolean), value.Value))
                    this.terminalOption.DisableKeypadMode = Daldevel.RemoteDesktopManager.DefaultBoolean.False;
                else
                    this.terminalOption.DisableKeypadMode = (Daldevel.RemoteDesktopManager.DefaultBoolean)value.Value;
                this.DidChangeValue("disableKeypadMode");
            }
        }

        /// <summary>
        /// A null or undefined value stores TerminalKeypadMode.Default.
        /// </summary>
        [Export("keypadMode")]
        EnumValueModel KeypadMode
        {
            set
            {
                // Like the other enum setters, this raises no PropertyChanged event, so .NET
                // listeners see no change for keypadMode.
                this.WillChangeValue("keypadMode");
                if (value == null || !Enum.IsDefined(typeof(Daldevel.Hub.Interoperability.Common.TerminalKeypadMode), value.Value))
                    this.terminalOption.KeypadMode = Daldevel.Hub.Interoperability.Common.TerminalKeypadMode.Default;
                else
                    this.terminalOption.KeypadMode = (Daldevel.Hub.Interoperability.Common.TerminalKeypadMode)value.Value;
                this.DidChangeValue("keypadMode");
            }
        }

        /// <summary>
        /// Compares the candidate's Value with the stored enum converted to int. Example: if
        /// AntialiasText holds True, only the model whose Value equals (int)DefaultBoolean.True
        /// yields true. Both the model and terminalOption are dereferenced, so neither may be null.
        /// </summary>
        bool IsAntialiasTextSelected(EnumValueModel antialiasText)
        {
            return antialiasText.Value == (int)this.terminalOption.AntialiasText;
        }

        /// <summary>
        /// The same int comparison against InteractiveAuthOnTerminal. After a null was written,
        /// this matches the model for DefaultBoolean.False.
        /// </summary>
        bool IsInteractiveAuthOnTerminalSelected(EnumValueModel interactiveAuthOnTerminal)
        {
            return interactiveAuthOnTerminal.Value == (int)this.terminalOption.InteractiveAuthOnTerminal;
        }

        /// <summary>
        /// Matches against LogOverwriteMode. After a null or undefined write, only the Overwrite
        /// model matches.
        /// </summary>
        bool IsLogOverwriteModeSelected(EnumValueModel logOverwriteMode)
        {
            return logOverwriteMode.Value == (int)this.terminalOption.LogOverwriteMode;
        }

        /// <summary>
        /// Matches against ResetScrollOnDisplay. After a fallback write, the model for
        /// DefaultBoolean.True matches.
        /// </summary>
        bool IsResetScrollOnDisplaySelected(EnumValueModel resetScrollOnDisplay)
        {
            return resetScrollOnDisplay.Value == (int)this.terminalOption.ResetScrollOnDisplay;
        }

        /// <summary>
        /// Matches against BackspaceKeyMode. After a fallback write, the model for
        /// TerminalBackspaceKeyMode.Default matches.
        /// </summary>
        bool IsBackspaceKeyModeSelected(EnumValueModel backspaceKeyMode)
        {
            return backspaceKeyMode.Value == (int)this.terminalOption.BackspaceKeyMode;
        }

        /// <summary>
        /// Matches against CursorBlink by its int value.
        /// </summary>
        bool IsCursorBlinkSelected(EnumValueModel cursorBlink)
        {
            return cursorBlink.Value == (int)this.terminalOption.CursorBlink;
        }

        /// <summary>
        /// Matches against CursorType. After a fallback write, only the VerticalLine model matches.
        /// </summary>
        bool IsCursorTypeSelected(EnumValueModel cursorType)
        {
            return cursorType.Value == (int)this.terminalOption.CursorType;
        }

        /// <summary>
        /// Matches against DisableKeypadMode, a DefaultBoolean compared by its int value.
        /// </summary>
        bool IsDisableKeypadModeSelected(EnumValueModel disableKeypadMode)
        {
            return disableKeypadMode.Value == (int)this.terminalOption.DisableKeypadMode;
        }

        /// <summary>
        /// Matches against KeypadMode. At most one model per distinct Value matches, since the
        /// stored value is a single enum.
        /// </summary>
        bool IsKeypadModeSelected(EnumValueModel keypadMode)
        {
            return keypadMode.Value == (int)this.terminalOption.KeypadMode;
        }
    }
}
