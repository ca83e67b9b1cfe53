/*
 * Exposes the settings held by the object in field cd086811d5d8f7c62d7377123c5ff2e40 as exported
 * properties that Cocoa key-value coding and bindings reach through the camel-case key in each
 * Export attribute. Each getter checks that backing object first: when it is null, strings yield
 * null, booleans false and integers 0, and a stored null string is returned as empty. Each setter
 * stores only a differing value, wrapping the store in WillChangeValue and DidChangeValue for its
 * own key and then calling OnPropertyChanged with a C# property name. Five properties are second
 * keys over a value another property already exposes.
 */
namespace Client.Scaffolds
{
    using System;
    using Foundation;
    using Daldevel.RemoteDesktopManager.Business;

    public partial class TerminalConnectionModel : NSObject
    {
#region ColorANSIWhiteBold
        /// <summary>
        /// The Export string is the key that Objective-C observers and bindings use, and the same
        /// string is passed to WillChangeValue and DidChangeValue below; renaming one without the
        /// other would leave observers of this key without notices.
        /// </summary>
        [Export("colorANSIWhiteBold")]
        public string ColorANSIWhiteBold
        {
            // The getter has three outcomes: null with no backing object, an empty string when the
            // backing object holds null, and otherwise the stored text, e.g. stored "abc" comes
            // back as "abc".
            get
            {
                // Returning null here rather than the empty string lets a caller tell a model with
                // no backing object apart from one whose value is simply unset.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIWhiteBold == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIWhiteBold;
            }
            // The setter reads the backing object without a null check, so values may only be
            // assigned once the backing object exists; reads have no such requirement because of
            // the getter's guard.
            set
            {
                // The comparison runs on the raw stored value, not the getter's result: with null
                // stored, assigning "" counts as a change, raises every notification and stores
                // "", although the getter returned "" before and after.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIWhiteBold != value)
                {
                    // WillChangeValue must come before the store and DidChangeValue after it, so
                    // key-value observers can capture the old value and then read the new one;
                    // swapping them or storing outside the pair would give observers a wrong old
                    // value.
                    WillChangeValue("colorANSIWhiteBold");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIWhiteBold = value;
                    DidChangeValue("colorANSIWhiteBold");
                    // OnPropertyChanged receives the Pascal-case C# name while the Foundation
                    // calls use the camel-case exported key, so both spellings must be kept in
                    // step if the property is renamed.
                    OnPropertyChanged("ColorANSIWhiteBold");
                }
            }
        }
        #endregion

        #region ColorANSIYellow
        [Export("colorANSIYellow")]
        public string ColorANSIYellow
        {
            // The getter only reads: turning a stored null into an empty string writes nothing
            // back, so the stored null stays in place and no notification is raised.
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellow == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellow;
            }
            set
            {
                // String != in C# compares contents, so assigning a new string instance with the
                // same characters as the stored one raises nothing.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellow != value)
                {
                    WillChangeValue("colorANSIYellow");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellow = value;
                    DidChangeValue("colorANSIYellow");
                    OnPropertyChanged("ColorANSIYellow");
                }
            }
        }
        #endregion

        #region ColorANSIYellowBold
        [Export("colorANSIYellowBold")]
        public string ColorANSIYellowBold
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellowBold == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellowBold;
            }
            set
            {
                // With "red" stored, assigning "red" does nothing, while assigning "blue" runs
                // four steps in fixed order: WillChangeValue, the store, DidChangeValue, then
                // OnPropertyChanged.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellowBold != value)
                {
                    WillChangeValue("colorANSIYellowBold");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorANSIYellowBold = value;
                    DidChangeValue("colorANSIYellowBold");
                    OnPropertyChanged("ColorANSIYellowBold");
                }
            }
        }
        #endregion

        #region ColorCursorColor
        [Export("colorCursorColor")]
        public string ColorCursorColor
        {
            get
            {
                // The check on the backing object must come before the check on its value; testing
                // the stored value first would throw when no backing object is set.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorColor == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorColor;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorColor != value)
                {
                    // This key must match the Export attribute exactly, since observers registered
                    // for colorCursorColor receive only the notices sent under that same key.
                    WillChangeValue("colorCursorColor");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorColor = value;
                    DidChangeValue("colorCursorColor");
                    OnPropertyChanged("ColorCursorColor");
                }
            }
        }
        #endregion

        #region ColorCursorText
        [Export("colorCursorText")]
        public string ColorCursorText
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                // Mapping a stored null to String.Empty means that, once a backing object exists,
                // code reading through this key gets an empty string for an unset value instead of
                // null.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorText == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorText;
            }
            set
            {
                // Assignment does no validation or trimming; any string that differs from the
                // current one, null included, is stored as it arrives.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorText != value)
                {
                    WillChangeValue("colorCursorText");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorCursorText = value;
                    DidChangeValue("colorCursorText");
                    OnPropertyChanged("ColorCursorText");
                }
            }
        }
        #endregion

        #region ColorDefaultBackground
        [Export("colorDefaultBackground")]
        public string ColorDefaultBackground
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBackground == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBackground;
            }
            set
            {
                // Assigning null over a stored "abc" stores null, and the getter then reports it
                // as an empty string, so the null cannot be seen through this property.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBackground != value)
                {
                    WillChangeValue("colorDefaultBackground");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBackground = value;
                    DidChangeValue("colorDefaultBackground");
                    OnPropertyChanged("ColorDefaultBackground");
                }
            }
        }
        #endregion

        #region ColorDefaultBoldBackground
        [Export("colorDefaultBoldBackground")]
        public string ColorDefaultBoldBackground
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldBackground == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldBackground;
            }
            set
            {
                // Setting the same value twice in a row notifies only on the first assignment,
                // because the second comparison finds the values equal.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldBackground != value)
                {
                    WillChangeValue("colorDefaultBoldBackground");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldBackground = value;
                    DidChangeValue("colorDefaultBoldBackground");
                    OnPropertyChanged("ColorDefaultBoldBackground");
                }
            }
        }
        #endregion

        #region ColorDefaultBoldForeground
        [Export("colorDefaultBoldForeground")]
        public string ColorDefaultBoldForeground
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldForeground == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldForeground;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldForeground != value)
                {
                    WillChangeValue("colorDefaultBoldForeground");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultBoldForeground = value;
                    DidChangeValue("colorDefaultBoldForeground");
                    OnPropertyChanged("ColorDefaultBoldForeground");
                }
            }
        }
        #endregion

        #region ColorDefaultForeground
        [Export("colorDefaultForeground")]
        public string ColorDefaultForeground
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultForeground == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultForeground;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultForeground != value)
                {
                    WillChangeValue("colorDefaultForeground");
                    cd086811d5d8f7c62d7377123c5ff2e40.ColorDefaultForeground = value;
                    DidChangeValue("colorDefaultForeground");
                    OnPropertyChanged("ColorDefaultForeground");
                }
            }
        }
        #endregion

        #region Domain
        [Export("domain")]
        public string Domain
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.Domain == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.Domain;
            }
            set
            {
                // The setter changes and announces only this one value; no other property of this
                // class is notified when it changes.
                if (cd086811d5d8f7c62d7377123c5ff2e40.Domain != value)
                {
                    WillChangeValue("domain");
                    cd086811d5d8f7c62d7377123c5ff2e40.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged("Domain");
                }
            }
        }
        #endregion

        #region DoubleClickDelimiters
        [Export("doubleClickDelimiters")]
        public string DoubleClickDelimiters
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                // A stored null is returned as an empty string, so a consumer that scans this
                // value sees zero characters instead of having to handle null.
                if (cd086811d5d8f7c62d7377123c5ff2e40.DoubleClickDelimiters == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.DoubleClickDelimiters;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.DoubleClickDelimiters != value)
                {
                    WillChangeValue("doubleClickDelimiters");
                    cd086811d5d8f7c62d7377123c5ff2e40.DoubleClickDelimiters = value;
                    DidChangeValue("doubleClickDelimiters");
                    OnPropertyChanged("DoubleClickDelimiters");
                }
            }
        }
        #endregion

        #region EnableLogging
        [Export("enableLogging")]
        public bool EnableLogging
        {
            get
            {
                // Booleans have no empty case: with no backing object the getter returns false,
                // which a caller cannot tell apart from a stored false.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.EnableLogging;
            }
            set
            {
                // A bool comparison means any switch from true to false or back notifies, while
                // assigning the current value again is silent.
                if (cd086811d5d8f7c62d7377123c5ff2e40.EnableLogging != value)
                {
                    WillChangeValue("enableLogging");
                    cd086811d5d8f7c62d7377123c5ff2e40.EnableLogging = value;
                    DidChangeValue("enableLogging");
                    OnPropertyChanged("EnableLogging");
                }
            }
        }

        /// <summary>
        /// IsLogEnabled is a second key over the same stored EnableLogging value, so both keys read
        /// alike; e.g. after EnableLogging is set to true, both return true.
        /// </summary>
        [Export("isLogEnabled")]
        public bool IsLogEnabled
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.EnableLogging;
            }
            set
            {
                // Because the comparison uses the shared stored value, setting EnableLogging to
                // true and then IsLogEnabled to true makes the second assignment silent.
                if (cd086811d5d8f7c62d7377123c5ff2e40.EnableLogging != value)
                {
                    // Only the isLogEnabled key is announced here, so Objective-C observers of
                    // enableLogging get no key-value notice when the value changes through this
                    // property; the EnableLogging setter likewise announces only enableLogging.
                    WillChangeValue("isLogEnabled");
                    cd086811d5d8f7c62d7377123c5ff2e40.EnableLogging = value;
                    DidChangeValue("isLogEnabled");
                    // OnPropertyChanged is given EnableLogging rather than IsLogEnabled, so
                    // listeners on that side see one name for changes made through either key.
                    OnPropertyChanged("EnableLogging");
                }
            }
        }
        #endregion

        #region EnableTCPKeepalives
        [Export("enableTCPKeepalives")]
        public bool EnableTCPKeepalives
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.EnableTCPKeepalives;
            }
            set
            {
                // This flag has a single exported key, so its key-value notice goes out as
                // enableTCPKeepalives and its OnPropertyChanged notice as EnableTCPKeepalives,
                // with no second key to keep in step.
                if (cd086811d5d8f7c62d7377123c5ff2e40.EnableTCPKeepalives != value)
                {
                    WillChangeValue("enableTCPKeepalives");
                    cd086811d5d8f7c62d7377123c5ff2e40.EnableTCPKeepalives = value;
                    DidChangeValue("enableTCPKeepalives");
                    OnPropertyChanged("EnableTCPKeepalives");
                }
            }
        }
        #endregion

        #region ExpectedPasswordPrompt
        [Export("expectedPasswordPrompt")]
        public string ExpectedPasswordPrompt
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                // An unset prompt reads back as an empty string, so code that needs to know
                // whether a prompt was set must test for empty; null appears only when the backing
                // object itself is absent.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ExpectedPasswordPrompt == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ExpectedPasswordPrompt;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ExpectedPasswordPrompt != value)
                {
                    WillChangeValue("expectedPasswordPrompt");
                    cd086811d5d8f7c62d7377123c5ff2e40.ExpectedPasswordPrompt = value;
                    DidChangeValue("expectedPasswordPrompt");
                    OnPropertyChanged("ExpectedPasswordPrompt");
                }
            }
        }
        #endregion

        #region ExpectedUserPrompt
        [Export("expectedUserPrompt")]
        public string ExpectedUserPrompt
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.ExpectedUserPrompt == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.ExpectedUserPrompt;
            }
            set
            {
                // The comparison and the store use the same stored member the getter reads, so a
                // value set here is what the next read returns, except that a stored null reads
                // back as empty.
                if (cd086811d5d8f7c62d7377123c5ff2e40.ExpectedUserPrompt != value)
                {
                    WillChangeValue("expectedUserPrompt");
                    cd086811d5d8f7c62d7377123c5ff2e40.ExpectedUserPrompt = value;
                    DidChangeValue("expectedUserPrompt");
                    OnPropertyChanged("ExpectedUserPrompt");
                }
            }
        }
        #endregion

        #region Font
        [Export("font")]
        public string Font
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                // With a backing object present, a null Font reads as "", so a caller can treat
                // the result as text without a further null check.
                if (cd086811d5d8f7c62d7377123c5ff2e40.Font == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.Font;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.Font != value)
                {
                    WillChangeValue("font");
                    cd086811d5d8f7c62d7377123c5ff2e40.Font = value;
                    DidChangeValue("font");
                    OnPropertyChanged("Font");
                }
            }
        }
        #endregion

        #region FontIsBold
        [Export("fontIsBold")]
        public bool FontIsBold
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.FontIsBold;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.FontIsBold != value)
                {
                    WillChangeValue("fontIsBold");
                    cd086811d5d8f7c62d7377123c5ff2e40.FontIsBold = value;
                    DidChangeValue("fontIsBold");
                    OnPropertyChanged("FontIsBold");
                }
            }
        }
        #endregion

        #region FontMac
        /// <summary>
        /// Font and FontMac are separate stored values with separate keys; changing one leaves the
        /// other and its observers untouched.
        /// </summary>
        [Export("fontMac")]
        public string FontMac
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                if (cd086811d5d8f7c62d7377123c5ff2e40.FontMac == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.FontMac;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.FontMac != value)
                {
                    WillChangeValue("fontMac");
                    cd086811d5d8f7c62d7377123c5ff2e40.FontMac = value;
                    DidChangeValue("fontMac");
                    OnPropertyChanged("FontMac");
                }
            }
        }
        #endregion

        #region FontSize
        [Export("fontSize")]
        public int FontSize
        {
            get
            {
                // Integers fall back to 0 when there is no backing object, so a read of 0 may mean
                // either no backing object or a stored 0.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return 0;
                return cd086811d5d8f7c62d7377123c5ff2e40.FontSize;
            }
            set
            {
                // Any int is accepted, including 0 and negative numbers; with 12 stored, assigning
                // 14 notifies and stores 14, and assigning 14 again does nothing.
                if (cd086811d5d8f7c62d7377123c5ff2e40.FontSize != value)
                {
                    WillChangeValue("fontSize");
                    cd086811d5d8f7c62d7377123c5ff2e40.FontSize = value;
                    DidChangeValue("fontSize");
                    OnPropertyChanged("FontSize");
                }
            }
        }
        #endregion

        #region FontSizeMac
        [Export("fontSizeMac")]
        public int FontSizeMac
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return 0;
                return cd086811d5d8f7c62d7377123c5ff2e40.FontSizeMac;
            }
            set
            {
                // FontSizeMac is stored apart from FontSize: assigning 14 here leaves FontSize as
                // it was and sends no notice for it.
                if (cd086811d5d8f7c62d7377123c5ff2e40.FontSizeMac != value)
                {
                    WillChangeValue("fontSizeMac");
                    cd086811d5d8f7c62d7377123c5ff2e40.FontSizeMac = value;
                    DidChangeValue("fontSizeMac");
                    OnPropertyChanged("FontSizeMac");
                }
            }
        }
        #endregion

        #region ForceNonDestructiveBackspace
        [Export("forceNonDestructiveBackspace")]
        public bool ForceNonDestructiveBackspace
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.ForceNonDestructiveBackspace;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ForceNonDestructiveBackspace != value)
                {
                    WillChangeValue("forceNonDestructiveBackspace");
                    cd086811d5d8f7c62d7377123c5ff2e40.ForceNonDestructiveBackspace = value;
                    DidChangeValue("forceNonDestructiveBackspace");
                    OnPropertyChanged("ForceNonDestructiveBackspace");
                }
            }
        }

        /// <summary>
        /// IsForceNonDestructiveBackspace reads and writes the same stored flag as
        /// ForceNonDestructiveBackspace, adding a second, is-prefixed exported key for it.
        /// </summary>
        [Export("isForceNonDestructiveBackspace")]
        public bool IsForceNonDestructiveBackspace
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.ForceNonDestructiveBackspace;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ForceNonDestructiveBackspace != value)
                {
                    // As with the logging pair, only isForceNonDestructiveBackspace is announced
                    // to key-value observers, while OnPropertyChanged gets the shared name
                    // ForceNonDestructiveBackspace.
                    WillChangeValue("isForceNonDestructiveBackspace");
                    cd086811d5d8f7c62d7377123c5ff2e40.ForceNonDestructiveBackspace = value;
                    DidChangeValue("isForceNonDestructiveBackspace");
                    OnPropertyChanged("ForceNonDestructiveBackspace");
                }
            }
        }
        #endregion

        #region GssApiAuthentication
        [Export("gssApiAuthentication")]
        public bool GssApiAuthentication
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.GssApiAuthentication;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.GssApiAuthentication != value)
                {
                    WillChangeValue("gssApiAuthentication");
                    cd086811d5d8f7c62d7377123c5ff2e40.GssApiAuthentication = value;
                    DidChangeValue("gssApiAuthentication");
                    OnPropertyChanged("GssApiAuthentication");
                }
            }
        }
        #endregion

        #region GssApiCredentialDelegation
        /// <summary>
        /// The two GssApi flags are stored and announced independently; neither setter reads or
        /// changes the other.
        /// </summary>
        [Export("gssApiCredentialDelegation")]
        public bool GssApiCredentialDelegation
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.GssApiCredentialDelegation;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.GssApiCredentialDelegation != value)
                {
                    WillChangeValue("gssApiCredentialDelegation");
                    cd086811d5d8f7c62d7377123c5ff2e40.GssApiCredentialDelegation = value;
                    DidChangeValue("gssApiCredentialDelegation");
                    OnPropertyChanged("GssApiCredentialDelegation");
                }
            }
        }
        #endregion

        #region HideOnConnect
        /// <summary>
        /// As with every boolean here, a model without a backing object reports false, and this
        /// flag cannot be switched on until a backing object exists, since the setter needs it.
        /// </summary>
        [Export("hideOnConnect")]
        public bool HideOnConnect
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.HideOnConnect;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.HideOnConnect != value)
                {
                    WillChangeValue("hideOnConnect");
                    cd086811d5d8f7c62d7377123c5ff2e40.HideOnConnect = value;
                    DidChangeValue("hideOnConnect");
                    OnPropertyChanged("HideOnConnect");
                }
            }
        }
        #endregion

        #region Host
        [Export("host")]
        public string Host
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                // A host that was never set reads as an empty string: a backing object whose Host
                // is null makes this getter return "" rather than null.
                if (cd086811d5d8f7c62d7377123c5ff2e40.Host == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.Host;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.Host != value)
                {
                    WillChangeValue("host");
                    cd086811d5d8f7c62d7377123c5ff2e40.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("Host");
                }
            }
        }
        #endregion

        #region HostPort
        [Export("hostPort")]
        public int HostPort
        {
            get
            {
                // With no backing object, both HostPort and TelnetPort read 0.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return 0;
                return cd086811d5d8f7c62d7377123c5ff2e40.HostPort;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.HostPort != value)
                {
                    WillChangeValue("hostPort");
                    cd086811d5d8f7c62d7377123c5ff2e40.HostPort = value;
                    DidChangeValue("hostPort");
                    OnPropertyChanged("HostPort");
                }
            }
        }

        /// <summary>
        /// TelnetPort is exported under the key port and reads and writes the stored HostPort
        /// value, so hostPort and port are two keys for one number.
        /// </summary>
        [Export("port")]
        public int TelnetPort
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return 0;
                return cd086811d5d8f7c62d7377123c5ff2e40.HostPort;
            }
            set
            {
                // With 22 stored, assigning 23 through TelnetPort announces port to key-value
                // observers and HostPort to OnPropertyChanged; observers of hostPort get no
                // key-value notice.
                if (cd086811d5d8f7c62d7377123c5ff2e40.HostPort != value)
                {
                    WillChangeValue("port");
                    cd086811d5d8f7c62d7377123c5ff2e40.HostPort = value;
                    DidChangeValue("port");
                    OnPropertyChanged("HostPort");
                }
            }
        }

        #endregion

        #region ImplicitCRinLF
        [Export("implicitCRinLF")]
        public bool ImplicitCRinLF
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.ImplicitCRinLF;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ImplicitCRinLF != value)
                {
                    WillChangeValue("implicitCRinLF");
                    cd086811d5d8f7c62d7377123c5ff2e40.ImplicitCRinLF = value;
                    DidChangeValue("implicitCRinLF");
                    OnPropertyChanged("ImplicitCRinLF");
                }
            }
        }

        /// <summary>
        /// IsImplicitCarriageReturnInLinefeed is a second key over the stored ImplicitCRinLF flag,
        /// so both keys always read the same value.
        /// </summary>
        [Export("isImplicitCarriageReturnInLinefeed")]
        public bool IsImplicitCarriageReturnInLinefeed
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.ImplicitCRinLF;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ImplicitCRinLF != value)
                {
                    // Only this longer key is announced to key-value observers, while
                    // OnPropertyChanged gets ImplicitCRinLF, the same name the first property
                    // sends.
                    WillChangeValue("isImplicitCarriageReturnInLinefeed");
                    cd086811d5d8f7c62d7377123c5ff2e40.ImplicitCRinLF = value;
                    DidChangeValue("isImplicitCarriageReturnInLinefeed");
                    OnPropertyChanged("ImplicitCRinLF");
                }
            }
        }
        #endregion

        #region ImplicitLFinCR
        /// <summary>
        /// ImplicitLFinCR is a different stored flag from ImplicitCRinLF; setting one leaves the
        /// other unchanged.
        /// </summary>
        [Export("implicitLFinCR")]
        public bool ImplicitLFinCR
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.ImplicitLFinCR;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ImplicitLFinCR != value)
                {
                    WillChangeValue("implicitLFinCR");
                    cd086811d5d8f7c62d7377123c5ff2e40.ImplicitLFinCR = value;
                    DidChangeValue("implicitLFinCR");
                    OnPropertyChanged("ImplicitLFinCR");
                }
            }
        }

        /// <summary>
        /// IsImplicitLinefeedInCarriageReturn is a second key over the stored ImplicitLFinCR flag;
        /// e.g. setting ImplicitLFinCR to true makes this getter return true as well.
        /// </summary>
        [Export("isImplicitLinefeedInCarriageReturn")]
        public bool IsImplicitLinefeedInCarriageReturn
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return false;
                return cd086811d5d8f7c62d7377123c5ff2e40.ImplicitLFinCR;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.ImplicitLFinCR != value)
                {
                    // Observers of implicitLFinCR get no key-value notice from this setter, only
                    // observers of isImplicitLinefeedInCarriageReturn, while OnPropertyChanged is
                    // given the shared name ImplicitLFinCR.
                    WillChangeValue("isImplicitLinefeedInCarriageReturn");
                    cd086811d5d8f7c62d7377123c5ff2e40.ImplicitLFinCR = value;
                    DidChangeValue("isImplicitLinefeedInCarriageReturn");
                    OnPropertyChanged("ImplicitLFinCR");
                }
            }
        }
        #endregion

        #region LinkedProxyID
        [Export("linkedProxyID")]
        public string LinkedProxyID
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                // An unset link reads back as an empty string; only an absent backing object
                // yields null.
                if (cd086811d5d8f7c62d7377123c5ff2e40.LinkedProxyID == null)
                    return String.Empty;
                return cd086811d5d8f7c62d7377123c5ff2e40.LinkedProxyID;
            }
            set
            {
                // Assigning an empty string over a stored null counts as a change, so clearing a
                // link that was never set still raises the full set of notifications and stores
                // "".
                if (cd086811d5d8f7c62d7377123c5ff2e40.LinkedProxyID != value)
                {
                    WillChangeValue("linkedProxyID");
                    cd086811d5d8f7c62d7377123c5ff2e40.LinkedProxyID = value;
                    DidChangeValue("linkedProxyID");
                    OnPropertyChanged("LinkedProxyID");
                }
            }
        }
        #endregion
    }
}
