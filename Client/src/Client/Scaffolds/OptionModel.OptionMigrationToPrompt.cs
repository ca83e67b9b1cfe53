/*
 * Exposes a run of option settings to Objective-C key-value coding and observing by wrapping
 * values held in c243c40e8506061110f9ed0179cedfe3e, which every property here reads and writes
 * directly. Each getter returns a neutral default (null, false or 0) when that object is null, and
 * string getters turn a stored null into an empty string. Each setter does nothing when the new
 * value equals the stored one. Otherwise it calls WillChangeValue, writes the value, calls
 * DidChangeValue with the same key, and then raises OnPropertyChanged with a second key. Both keys
 * are fetched from EncodedStrings by number.
 */
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// The Export attribute registers this property with the Objective-C runtime under the
        /// given key, so key-value coding and bindings on the native side can get and set it by
        /// that name. All later properties follow the same getter and setter shape, so changes to
        /// the pattern usually apply to each of them.
        /// </summary>
        [Export("optionMigrationVersion")]
        public string OptionMigrationVersion
        {
            get
            {
                // A null result from a string getter only happens when the wrapped object itself
                // is null. Callers can tell that case apart from an unset value, because an unset
                // value comes back as an empty string below.
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }
                // Maps a stored null to an empty string, so a stored null reads as "" while a
                // stored "3" reads as "3".
                if (c243c40e8506061110f9ed0179cedfe3e.OptionMigrationVersion == null)
                {
                    return string.Empty;
                }
                return c243c40e8506061110f9ed0179cedfe3e.OptionMigrationVersion;
            }
            set
            {
                // The comparison uses the raw stored value, not the getter's result. If the stored
                // value is null, assigning "" counts as a change: it stores "" and raises all
                // notifications. Assigning null again raises nothing.
                if (c243c40e8506061110f9ed0179cedfe3e.OptionMigrationVersion != value)
                {
                    // WillChangeValue has to run before the write so key-value observers can
                    // capture the old value. DidChangeValue after the write completes the pair; a
                    // missing or reordered call would leave observers with an unbalanced change.
                    WillChangeValue(EncodedStrings.Get(395294));
                    c243c40e8506061110f9ed0179cedfe3e.OptionMigrationVersion = value;
                    DidChangeValue(EncodedStrings.Get(395294));
                    // OnPropertyChanged runs last, with its own key, so listeners of this second
                    // notification already see the new value in the wrapped object.
                    OnPropertyChanged(EncodedStrings.Get(395339));
                }
            }
        }

        /// <summary>
        /// Boolean getters report false when the wrapped object is null, so a missing object and a
        /// stored false look the same to callers.
        /// </summary>
        [Export("optionsLoaded")]
        public bool OptionsLoaded
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.OptionsLoaded;
            }
            set
            {
                // Assigning the value already stored skips all three notifications, so repeated
                // identical writes cause no observer traffic.
                if (c243c40e8506061110f9ed0179cedfe3e.OptionsLoaded != value)
                {
                    WillChangeValue(EncodedStrings.Get(395384));
                    c243c40e8506061110f9ed0179cedfe3e.OptionsLoaded = value;
                    DidChangeValue(EncodedStrings.Get(395384));
                    OnPropertyChanged(EncodedStrings.Get(395411));
                }
            }
        }

        /// <summary>
        /// Uses the same null and empty-string handling as OptionMigrationVersion: null means there
        /// is no wrapped object, and empty means no path is stored.
        /// </summary>
        [Export("passwordVaultManagerInstallationPath")]
        public string PasswordVaultManagerInstallationPath
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }
                if (c243c40e8506061110f9ed0179cedfe3e.PasswordVaultManagerInstallationPath == null)
                {
                    return string.Empty;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PasswordVaultManagerInstallationPath;
            }
            set
            {
                // The string is stored exactly as given, with no trimming or path normalisation.
                // For example, " /x" and "/x" count as different values, and switching between
                // them raises notifications.
                if (c243c40e8506061110f9ed0179cedfe3e.PasswordVaultManagerInstallationPath != value)
                {
                    WillChangeValue(EncodedStrings.Get(395438));
                    c243c40e8506061110f9ed0179cedfe3e.PasswordVaultManagerInstallationPath = value;
                    DidChangeValue(EncodedStrings.Get(395438));
                    OnPropertyChanged(EncodedStrings.Get(395511));
                }
            }
        }

        /// <summary>
        /// The Export key lowercases only the first letter of the property name and keeps the rest
        /// unchanged, which gives "pCAnywhere…" rather than "pcAnywhere…". Native code must use
        /// this exact spelling.
        /// </summary>
        [Export("pCAnywhereInstallationPath")]
        public string PCAnywhereInstallationPath
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }
                if (c243c40e8506061110f9ed0179cedfe3e.PCAnywhereInstallationPath == null)
                {
                    return string.Empty;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PCAnywhereInstallationPath;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PCAnywhereInstallationPath != value)
                {
                    WillChangeValue(EncodedStrings.Get(395584));
                    c243c40e8506061110f9ed0179cedfe3e.PCAnywhereInstallationPath = value;
                    DidChangeValue(EncodedStrings.Get(395584));
                    OnPropertyChanged(EncodedStrings.Get(395637));
                }
            }
        }

        /// <summary>
        /// Stored separately from PCAnywhereInstallationPath; changing one raises notifications
        /// only under its own keys and leaves the other untouched.
        /// </summary>
        [Export("pCAnywherePath")]
        public string PCAnywherePath
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }
                if (c243c40e8506061110f9ed0179cedfe3e.PCAnywherePath == null)
                {
                    return string.Empty;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PCAnywherePath;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PCAnywherePath != value)
                {
                    // The same EncodedStrings number goes to WillChangeValue and DidChangeValue.
                    // Editing one number without the other would split the key-value observing
                    // pair across two keys.
                    WillChangeValue(EncodedStrings.Get(395690));
                    c243c40e8506061110f9ed0179cedfe3e.PCAnywherePath = value;
                    DidChangeValue(EncodedStrings.Get(395690));
                    OnPropertyChanged(EncodedStrings.Get(395719));
                }
            }
        }

        /// <summary>
        /// Boolean option with the standard wrapper behaviour: false without a wrapped object, and
        /// notifications only on a real change.
        /// </summary>
        [Export("personalApplyFilter")]
        public bool PersonalApplyFilter
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PersonalApplyFilter;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PersonalApplyFilter != value)
                {
                    WillChangeValue(EncodedStrings.Get(395748));
                    c243c40e8506061110f9ed0179cedfe3e.PersonalApplyFilter = value;
                    DidChangeValue(EncodedStrings.Get(395748));
                    OnPropertyChanged(EncodedStrings.Get(395787));
                }
            }
        }

        /// <summary>
        /// Boolean option passed straight through to the wrapped object. The getter only guards
        /// against a null object and never transforms the stored value.
        /// </summary>
        [Export("pingBeforeLoadFromInventory")]
        public bool PingBeforeLoadFromInventory
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PingBeforeLoadFromInventory;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PingBeforeLoadFromInventory != value)
                {
                    WillChangeValue(EncodedStrings.Get(395826));
                    c243c40e8506061110f9ed0179cedfe3e.PingBeforeLoadFromInventory = value;
                    DidChangeValue(EncodedStrings.Get(395826));
                    OnPropertyChanged(EncodedStrings.Get(395881));
                }
            }
        }

        /// <summary>
        /// Boolean option using the same change check and the same three-step notification order as
        /// the other boolean properties.
        /// </summary>
        [Export("pingContinuousUndocked")]
        public bool PingContinuousUndocked
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PingContinuousUndocked;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PingContinuousUndocked != value)
                {
                    WillChangeValue(EncodedStrings.Get(395936));
                    c243c40e8506061110f9ed0179cedfe3e.PingContinuousUndocked = value;
                    DidChangeValue(EncodedStrings.Get(395936));
                    OnPropertyChanged(EncodedStrings.Get(395981));
                }
            }
        }

        /// <summary>
        /// Integer getters return 0 when the wrapped object is null, so 0 can mean either a stored
        /// zero or no object. The setter stores any int, including negative values, without a range
        /// check.
        /// </summary>
        [Export("pingContinuousWaitTime")]
        public int PingContinuousWaitTime
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PingContinuousWaitTime;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PingContinuousWaitTime != value)
                {
                    WillChangeValue(EncodedStrings.Get(396026));
                    c243c40e8506061110f9ed0179cedfe3e.PingContinuousWaitTime = value;
                    DidChangeValue(EncodedStrings.Get(396026));
                    OnPropertyChanged(EncodedStrings.Get(396071));
                }
            }
        }

        /// <summary>
        /// No unit conversion happens here: the int read from or written to the wrapped object
        /// passes through unchanged in both directions.
        /// </summary>
        [Export("pingTimeout")]
        public int PingTimeout
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PingTimeout;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PingTimeout != value)
                {
                    WillChangeValue(EncodedStrings.Get(396116));
                    c243c40e8506061110f9ed0179cedfe3e.PingTimeout = value;
                    DidChangeValue(EncodedStrings.Get(396116));
                    OnPropertyChanged(EncodedStrings.Get(396139));
                }
            }
        }

        /// <summary>
        /// Boolean option. Because of the change check, a binding that writes the current value
        /// back does not trigger WillChangeValue, DidChangeValue or OnPropertyChanged.
        /// </summary>
        [Export("playListConfirmationAtStartup")]
        public bool PlayListConfirmationAtStartup
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PlayListConfirmationAtStartup;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PlayListConfirmationAtStartup != value)
                {
                    WillChangeValue(EncodedStrings.Get(396162));
                    c243c40e8506061110f9ed0179cedfe3e.PlayListConfirmationAtStartup = value;
                    DidChangeValue(EncodedStrings.Get(396162));
                    OnPropertyChanged(EncodedStrings.Get(396221));
                }
            }
        }

        /// <summary>
        /// Boolean option with its own Export key and its own pair of EncodedStrings numbers, as
        /// every property here has.
        /// </summary>
        [Export("playListDisableCountWarningOnOpen")]
        public bool PlayListDisableCountWarningOnOpen
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PlayListDisableCountWarningOnOpen;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PlayListDisableCountWarningOnOpen != value)
                {
                    WillChangeValue(EncodedStrings.Get(396280));
                    c243c40e8506061110f9ed0179cedfe3e.PlayListDisableCountWarningOnOpen = value;
                    DidChangeValue(EncodedStrings.Get(396280));
                    OnPropertyChanged(EncodedStrings.Get(396347));
                }
            }
        }

        /// <summary>
        /// Boolean option stored alongside the port generator values. This property does not read
        /// or change PortGeneratorFromValue or PortGeneratorToValue.
        /// </summary>
        [Export("portGeneratorBoundaries")]
        public bool PortGeneratorBoundaries
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PortGeneratorBoundaries;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PortGeneratorBoundaries != value)
                {
                    WillChangeValue(EncodedStrings.Get(396414));
                    c243c40e8506061110f9ed0179cedfe3e.PortGeneratorBoundaries = value;
                    DidChangeValue(EncodedStrings.Get(396414));
                    OnPropertyChanged(EncodedStrings.Get(396461));
                }
            }
        }

        /// <summary>
        /// Stored independently of PortGeneratorToValue, and nothing here relates the two. A from
        /// value of 5000 and a to value of 1000 are each accepted and stored as set.
        /// </summary>
        [Export("portGeneratorFromValue")]
        public int PortGeneratorFromValue
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PortGeneratorFromValue;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PortGeneratorFromValue != value)
                {
                    WillChangeValue(EncodedStrings.Get(396508));
                    c243c40e8506061110f9ed0179cedfe3e.PortGeneratorFromValue = value;
                    DidChangeValue(EncodedStrings.Get(396508));
                    OnPropertyChanged(EncodedStrings.Get(396553));
                }
            }
        }

        /// <summary>
        /// Boolean flag written straight to the wrapped object. Toggling it raises notifications
        /// only under its own keys, not for the other port generator settings.
        /// </summary>
        [Export("portGeneratorIncludePortsUsedInSessions")]
        public bool PortGeneratorIncludePortsUsedInSessions
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludePortsUsedInSessions;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludePortsUsedInSessions != value)
                {
                    WillChangeValue(EncodedStrings.Get(396598));
                    c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludePortsUsedInSessions = value;
                    DidChangeValue(EncodedStrings.Get(396598));
                    OnPropertyChanged(EncodedStrings.Get(396677));
                }
            }
        }

        /// <summary>
        /// Boolean flag with the standard change check; setting true twice in a row raises
        /// notifications only on the first set.
        /// </summary>
        [Export("portGeneratorIncludeRegisteredPorts")]
        public bool PortGeneratorIncludeRegisteredPorts
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludeRegisteredPorts;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludeRegisteredPorts != value)
                {
                    WillChangeValue(EncodedStrings.Get(396756));
                    c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludeRegisteredPorts = value;
                    DidChangeValue(EncodedStrings.Get(396756));
                    OnPropertyChanged(EncodedStrings.Get(396827));
                }
            }
        }

        /// <summary>
        /// Boolean flag using the same wrapper pattern; the getter returns false, not an error,
        /// when the wrapped object is null.
        /// </summary>
        [Export("portGeneratorIncludeWellKnownPorts")]
        public bool PortGeneratorIncludeWellKnownPorts
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludeWellKnownPorts;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludeWellKnownPorts != value)
                {
                    WillChangeValue(EncodedStrings.Get(396898));
                    c243c40e8506061110f9ed0179cedfe3e.PortGeneratorIncludeWellKnownPorts = value;
                    DidChangeValue(EncodedStrings.Get(396898));
                    OnPropertyChanged(EncodedStrings.Get(396967));
                }
            }
        }

        /// <summary>
        /// Integer passed through unchanged. Like PortGeneratorFromValue, it is not checked against
        /// any range or against the other bound before being stored.
        /// </summary>
        [Export("portGeneratorToValue")]
        public int PortGeneratorToValue
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PortGeneratorToValue;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PortGeneratorToValue != value)
                {
                    WillChangeValue(EncodedStrings.Get(397036));
                    c243c40e8506061110f9ed0179cedfe3e.PortGeneratorToValue = value;
                    DidChangeValue(EncodedStrings.Get(397036));
                    OnPropertyChanged(EncodedStrings.Get(397077));
                }
            }
        }

        /// <summary>
        /// Integer option. The getter's 0 fallback for a null wrapped object looks the same as a
        /// stored timeout of 0.
        /// </summary>
        [Export("portScanTimeout")]
        public int PortScanTimeout
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PortScanTimeout;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PortScanTimeout != value)
                {
                    WillChangeValue(EncodedStrings.Get(397118));
                    c243c40e8506061110f9ed0179cedfe3e.PortScanTimeout = value;
                    DidChangeValue(EncodedStrings.Get(397118));
                    OnPropertyChanged(EncodedStrings.Get(397149));
                }
            }
        }

        /// <summary>
        /// Columns and rows are separate properties. For example, moving from 120 by 3000 to 80 by
        /// 2000 takes two sets and raises two separate rounds of notifications.
        /// </summary>
        [Export("powerShellBufferSizeCols")]
        public int PowerShellBufferSizeCols
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PowerShellBufferSizeCols;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PowerShellBufferSizeCols != value)
                {
                    WillChangeValue(EncodedStrings.Get(397180));
                    c243c40e8506061110f9ed0179cedfe3e.PowerShellBufferSizeCols = value;
                    DidChangeValue(EncodedStrings.Get(397180));
                    OnPropertyChanged(EncodedStrings.Get(397229));
                }
            }
        }

        /// <summary>
        /// The row count is stored as given. No relation to PowerShellWindowSizeRows is enforced
        /// here, so each can be set to any int on its own.
        /// </summary>
        [Export("powerShellBufferSizeRows")]
        public int PowerShellBufferSizeRows
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PowerShellBufferSizeRows;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PowerShellBufferSizeRows != value)
                {
                    WillChangeValue(EncodedStrings.Get(397278));
                    c243c40e8506061110f9ed0179cedfe3e.PowerShellBufferSizeRows = value;
                    DidChangeValue(EncodedStrings.Get(397278));
                    OnPropertyChanged(EncodedStrings.Get(397327));
                }
            }
        }

        /// <summary>
        /// String option with the same null-to-empty mapping as the other paths. A getter result of
        /// null signals only that the wrapped object is null.
        /// </summary>
        [Export("powerShellInstallationPath")]
        public string PowerShellInstallationPath
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }
                if (c243c40e8506061110f9ed0179cedfe3e.PowerShellInstallationPath == null)
                {
                    return string.Empty;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PowerShellInstallationPath;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PowerShellInstallationPath != value)
                {
                    WillChangeValue(EncodedStrings.Get(397376));
                    c243c40e8506061110f9ed0179cedfe3e.PowerShellInstallationPath = value;
                    DidChangeValue(EncodedStrings.Get(397376));
                    OnPropertyChanged(EncodedStrings.Get(397429));
                }
            }
        }

        /// <summary>
        /// Window column count, independent of PowerShellBufferSizeCols. Setting one does not
        /// adjust or notify the other.
        /// </summary>
        [Export("powerShellWindowSizeCols")]
        public int PowerShellWindowSizeCols
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PowerShellWindowSizeCols;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PowerShellWindowSizeCols != value)
                {
                    WillChangeValue(EncodedStrings.Get(397482));
                    c243c40e8506061110f9ed0179cedfe3e.PowerShellWindowSizeCols = value;
                    DidChangeValue(EncodedStrings.Get(397482));
                    OnPropertyChanged(EncodedStrings.Get(397531));
                }
            }
        }

        /// <summary>
        /// Window row count with the standard integer behaviour: 0 without a wrapped object, and
        /// any int accepted on set.
        /// </summary>
        [Export("powerShellWindowSizeRows")]
        public int PowerShellWindowSizeRows
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PowerShellWindowSizeRows;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PowerShellWindowSizeRows != value)
                {
                    WillChangeValue(EncodedStrings.Get(397580));
                    c243c40e8506061110f9ed0179cedfe3e.PowerShellWindowSizeRows = value;
                    DidChangeValue(EncodedStrings.Get(397580));
                    OnPropertyChanged(EncodedStrings.Get(397629));
                }
            }
        }

        /// <summary>
        /// Boolean option passed straight through, with notifications raised only when the stored
        /// value actually flips.
        /// </summary>
        [Export("preResolveHostname")]
        public bool PreResolveHostname
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PreResolveHostname;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PreResolveHostname != value)
                {
                    WillChangeValue(EncodedStrings.Get(397678));
                    c243c40e8506061110f9ed0179cedfe3e.PreResolveHostname = value;
                    DidChangeValue(EncodedStrings.Get(397678));
                    OnPropertyChanged(EncodedStrings.Get(397715));
                }
            }
        }

        /// <summary>
        /// Its key-value observing key comes from an EncodedStrings number outside the ascending
        /// run used by neighbouring properties. The same number is still used for both
        /// WillChangeValue and DidChangeValue, as the pairing requires.
        /// </summary>
        [Export("profilerLevel")]
        public int ProfilerLevel
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return 0;
                }
                return c243c40e8506061110f9ed0179cedfe3e.ProfilerLevel;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ProfilerLevel != value)
                {
                    WillChangeValue(EncodedStrings.Get(102959));
                    c243c40e8506061110f9ed0179cedfe3e.ProfilerLevel = value;
                    DidChangeValue(EncodedStrings.Get(102959));
                    OnPropertyChanged(EncodedStrings.Get(397752));
                }
            }
        }

        /// <summary>
        /// Boolean option using the same change check and notification order as ProfilerLevel above
        /// it.
        /// </summary>
        [Export("profilerShowByThread")]
        public bool ProfilerShowByThread
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.ProfilerShowByThread;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ProfilerShowByThread != value)
                {
                    WillChangeValue(EncodedStrings.Get(397779));
                    c243c40e8506061110f9ed0179cedfe3e.ProfilerShowByThread = value;
                    DidChangeValue(EncodedStrings.Get(397779));
                    OnPropertyChanged(EncodedStrings.Get(397820));
                }
            }
        }

        /// <summary>
        /// Like ProfilerLevel, its key-value observing key comes from a number outside the
        /// neighbouring run. OnPropertyChanged still uses a separate number from that run.
        /// </summary>
        [Export("promptDataSourceOnStartUp")]
        public bool PromptDataSourceOnStartUp
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PromptDataSourceOnStartUp;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PromptDataSourceOnStartUp != value)
                {
                    WillChangeValue(EncodedStrings.Get(28345));
                    c243c40e8506061110f9ed0179cedfe3e.PromptDataSourceOnStartUp = value;
                    DidChangeValue(EncodedStrings.Get(28345));
                    OnPropertyChanged(EncodedStrings.Get(397861));
                }
            }
        }

        /// <summary>
        /// Boolean option with the longest Export key here. Native callers must match this spelling
        /// exactly for key-value coding to find the property.
        /// </summary>
        [Export("promptForCredentialsOnEmptyPrivateVaultSearchResult")]
        public bool PromptForCredentialsOnEmptyPrivateVaultSearchResult
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PromptForCredentialsOnEmptyPrivateVaultSearchResult;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PromptForCredentialsOnEmptyPrivateVaultSearchResult != value)
                {
                    WillChangeValue(EncodedStrings.Get(397912));
                    c243c40e8506061110f9ed0179cedfe3e.PromptForCredentialsOnEmptyPrivateVaultSearchResult = value;
                    DidChangeValue(EncodedStrings.Get(397912));
                    OnPropertyChanged(EncodedStrings.Get(398015));
                }
            }
        }

        /// <summary>
        /// The last property follows the same rules: false when the wrapped object is null, no
        /// effect when unchanged, and otherwise WillChangeValue, write, DidChangeValue and
        /// OnPropertyChanged in that order, with a key-value observing number outside the
        /// neighbouring run.
        /// </summary>
        [Export("promptForOfflineAccess")]
        public bool PromptForOfflineAccess
        {
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }
                return c243c40e8506061110f9ed0179cedfe3e.PromptForOfflineAccess;
            }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.PromptForOfflineAccess != value)
                {
                    WillChangeValue(EncodedStrings.Get(55603));
                    c243c40e8506061110f9ed0179cedfe3e.PromptForOfflineAccess = value;
                    DidChangeValue(EncodedStrings.Get(55603));
                    OnPropertyChanged(EncodedStrings.Get(398118));
                }
            }
        }
    }
}
