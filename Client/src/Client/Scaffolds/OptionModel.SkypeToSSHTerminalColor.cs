/*
 * Exposes settings held by the object in c243c40e8506061110f9ed0179cedfe3e as Objective-C-visible
 * properties that support key-value observing, so AppKit bindings can read and write them. Each
 * getter reads through to that backing object, returning null (or 0 for the integer) when it is
 * absent and turning a null string into an empty one. Each setter compares the new value with the
 * stored one and, only when they differ, wraps the assignment in WillChangeValue and
 * DidChangeValue under the property's exported key, then calls OnPropertyChanged with the same
 * key. The exported key is the C# property name with its first letter lowercased, and the four
 * places each property uses it must stay identical.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// The Export name is the key that Objective-C code and bindings use for this property, and
		/// it is the key passed to the change notifications below; if the two differ, observers
		/// registered on the exported key are never told of changes.
		/// </summary>
		[Export("skypeInstallationPath")]
		public string SkypeInstallationPath
		{
			get
			{
				// With no backing object the getter returns null rather than an empty string, so a
				// bound field can tell "no settings object" apart from "setting not filled in".
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                // A stored null is reported as an empty string, so bound text fields get ""
                // instead of nil.
                if (c243c40e8506061110f9ed0179cedfe3e.SkypeInstallationPath == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SkypeInstallationPath;
			}
			set
			{
				// String inequality in C# compares contents, so assigning an equal string sends no
				// notifications. Note that null and "" count as different: setting "" over a
				// stored null notifies observers even though the getter returns "" both before and
				// after.
				if (c243c40e8506061110f9ed0179cedfe3e.SkypeInstallationPath != value)
                {
                    // WillChangeValue has to run before the assignment so key-value observing can
                    // record the old value; calling it after the write would report the new value
                    // as the old one.
                    WillChangeValue("skypeInstallationPath");
                    c243c40e8506061110f9ed0179cedfe3e.SkypeInstallationPath = value;
					DidChangeValue("skypeInstallationPath");
					// OnPropertyChanged runs only after DidChangeValue, so by the time it is
					// called both the stored value and the key-value observers are already up to
					// date.
					OnPropertyChanged("skypeInstallationPath");
                }
			}
		}

		/// <summary>
		/// The key keeps the capital letters that follow its first character ("sNMP..."), because
		/// only the first letter of the C# name is lowercased; bindings must use this exact
		/// spelling.
		/// </summary>
		[Export("sNMPInstallationPath")]
		public string SNMPInstallationPath
		{
			get
			{
				// Returns null, not "", when the backing object is missing, just as the other
				// string properties here do.
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                // Example: a stored null comes back as "", while a stored "C:\\x" comes back
                // unchanged.
                if (c243c40e8506061110f9ed0179cedfe3e.SNMPInstallationPath == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SNMPInstallationPath;
			}
			set
			{
				// Only a real change in content goes on to notify; writing back the value the
				// getter just returned does nothing, unless that value was "" standing in for a
				// stored null.
				if (c243c40e8506061110f9ed0179cedfe3e.SNMPInstallationPath != value)
                {
                    // Begins the change for "sNMPInstallationPath"; each call here must be paired
                    // with the DidChangeValue call two lines below for the same key.
                    WillChangeValue("sNMPInstallationPath");
                    c243c40e8506061110f9ed0179cedfe3e.SNMPInstallationPath = value;
					DidChangeValue("sNMPInstallationPath");
					// Called with the exported key rather than the C# property name, so anything
					// listening through this method must expect "sNMPInstallationPath".
					OnPropertyChanged("sNMPInstallationPath");
                }
			}
		}

		/// <summary>
		/// Bound by the key "sonicVPNClientInstallationPath", the C# name with only its first
		/// letter lowercased.
		/// </summary>
		[Export("sonicVPNClientInstallationPath")]
		public string SonicVPNClientInstallationPath
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                // The null-to-empty mapping applies only to reads; a null assigned through the
                // setter is stored as null.
                if (c243c40e8506061110f9ed0179cedfe3e.SonicVPNClientInstallationPath == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SonicVPNClientInstallationPath;
			}
			set
			{
				// The comparison reads the backing object directly, so it compares against the
				// stored null, not against the "" the getter would report.
				if (c243c40e8506061110f9ed0179cedfe3e.SonicVPNClientInstallationPath != value)
                {
                    WillChangeValue("sonicVPNClientInstallationPath");
                    c243c40e8506061110f9ed0179cedfe3e.SonicVPNClientInstallationPath = value;
					DidChangeValue("sonicVPNClientInstallationPath");
					// All four calls in this block use the same key string, which keeps key-value
					// observers and OnPropertyChanged listeners in step.
					OnPropertyChanged("sonicVPNClientInstallationPath");
                }
			}
		}

		/// <summary>
		/// The one integer property here, exported as "splitterDistance"; its getter has no
		/// empty-string step.
		/// </summary>
		[Export("splitterDistance")]
		public int SplitterDistance
		{
			get
			{
				// With no backing object the getter reports 0; a bound control cannot tell this
				// apart from a stored distance of 0.
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return 0;

				return c243c40e8506061110f9ed0179cedfe3e.SplitterDistance;
			}
			set
			{
				// Integer comparison: setting 250 over a stored 250 is a no-op, while setting 251
				// goes through all three notification calls.
				if (c243c40e8506061110f9ed0179cedfe3e.SplitterDistance != value)
                {
                    WillChangeValue("splitterDistance");
                    // The value is stored as given, with no range check, so negative numbers or
                    // numbers larger than the view are written to the backing object unchanged.
                    c243c40e8506061110f9ed0179cedfe3e.SplitterDistance = value;
					DidChangeValue("splitterDistance");
					OnPropertyChanged("splitterDistance");
                }
			}
		}

		/// <summary>
		/// Exported as "sshAlgorithmCipherString"; the C# name starts with "Ssh", so lowercasing
		/// its first letter gives "ssh" and not "sSH" as in the terminal color keys below.
		/// </summary>
		[Export("sshAlgorithmCipherString")]
		public string SshAlgorithmCipherString
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                // The string is passed through as stored, with no parsing or checking of its
                // contents.
                if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmCipherString == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmCipherString;
			}
			set
			{
				// Comparison is ordinal and case-sensitive, so a value that differs only in letter
				// case counts as a change and notifies observers.
				if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmCipherString != value)
                {
                    WillChangeValue("sshAlgorithmCipherString");
                    c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmCipherString = value;
					DidChangeValue("sshAlgorithmCipherString");
					OnPropertyChanged("sshAlgorithmCipherString");
                }
			}
		}

		/// <summary>
		/// Another plain string setting; it follows the same read-through and notify-on-change
		/// pattern as the cipher string above.
		/// </summary>
		[Export("sshAlgorithmHostKeyString")]
		public string SshAlgorithmHostKeyString
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmHostKeyString == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmHostKeyString;
			}
			set
			{
				// No null check on the backing object guards this comparison, unlike the getter,
				// so the setter reads the stored value directly.
				if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmHostKeyString != value)
                {
                    WillChangeValue("sshAlgorithmHostKeyString");
                    c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmHostKeyString = value;
					DidChangeValue("sshAlgorithmHostKeyString");
					OnPropertyChanged("sshAlgorithmHostKeyString");
                }
			}
		}

		/// <summary>
		/// Key "sshAlgorithmKexString": the same lowercase "ssh" prefix as the other algorithm
		/// strings.
		/// </summary>
		[Export("sshAlgorithmKexString")]
		public string SshAlgorithmKexString
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmKexString == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmKexString;
			}
			set
			{
				// Because of this check, observers see one change per distinct value, however many
				// times the same value is assigned.
				if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmKexString != value)
                {
                    WillChangeValue("sshAlgorithmKexString");
                    c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmKexString = value;
					DidChangeValue("sshAlgorithmKexString");
					// Sent last, after the key-value observing pair has finished, so handlers
					// reading the property through the getter see the new value.
					OnPropertyChanged("sshAlgorithmKexString");
                }
			}
		}

		/// <summary>
		/// Last of the algorithm strings; the terminal color properties below use the same pattern
		/// under "sSH..." keys.
		/// </summary>
		[Export("sshAlgorithmMacString")]
		public string SshAlgorithmMacString
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmMacString == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmMacString;
			}
			set
			{
				// Setting null over a stored "" counts as a change and notifies observers,
				// although the getter shows "" both before and after.
				if (c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmMacString != value)
                {
                    WillChangeValue("sshAlgorithmMacString");
                    c243c40e8506061110f9ed0179cedfe3e.SshAlgorithmMacString = value;
					DidChangeValue("sshAlgorithmMacString");
					OnPropertyChanged("sshAlgorithmMacString");
                }
			}
		}

		/// <summary>
		/// The terminal color keys start with "sSH" because the C# names start with "SSH" and only
		/// the first character is lowercased; bindings must match that spelling exactly.
		/// </summary>
		[Export("sSHTerminalColorBrightBlack")]
		public string SSHTerminalColorBrightBlack
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                // Colors are kept as strings and passed through unchanged; this getter neither
                // parses nor checks their format.
                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlack == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlack;
			}
			set
			{
				// Color strings are compared by content, so "x" and "X" count as different values
				// and the second assignment notifies.
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlack != value)
                {
                    WillChangeValue("sSHTerminalColorBrightBlack");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlack = value;
					DidChangeValue("sSHTerminalColorBrightBlack");
					OnPropertyChanged("sSHTerminalColorBrightBlack");
                }
			}
		}

		/// <summary>
		/// Same pattern as the other color properties, under the key "sSHTerminalColorBrightBlue".
		/// </summary>
		[Export("sSHTerminalColorBrightBlue")]
		public string SSHTerminalColorBrightBlue
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlue == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlue;
			}
			set
			{
				// Each color has its own check and its own notifications, so changing one color
				// leaves observers of the other keys untouched.
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlue != value)
                {
                    WillChangeValue("sSHTerminalColorBrightBlue");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightBlue = value;
					DidChangeValue("sSHTerminalColorBrightBlue");
					OnPropertyChanged("sSHTerminalColorBrightBlue");
                }
			}
		}

		/// <summary>
		/// Exported as "sSHTerminalColorBrightCyan"; the key-value observing pair and
		/// OnPropertyChanged below must use this same key.
		/// </summary>
		[Export("sSHTerminalColorBrightCyan")]
		public string SSHTerminalColorBrightCyan
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightCyan == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightCyan;
			}
			set
			{
				// A repeated assignment of the current color is silently skipped.
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightCyan != value)
                {
                    WillChangeValue("sSHTerminalColorBrightCyan");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightCyan = value;
					DidChangeValue("sSHTerminalColorBrightCyan");
					OnPropertyChanged("sSHTerminalColorBrightCyan");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorBrightGreen".
		/// </summary>
		[Export("sSHTerminalColorBrightGreen")]
		public string SSHTerminalColorBrightGreen
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightGreen == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightGreen;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightGreen != value)
                {
                    WillChangeValue("sSHTerminalColorBrightGreen");
                    // The assignment sits between the Will and Did calls, so observers get both
                    // the old and the new value for this key.
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightGreen = value;
					DidChangeValue("sSHTerminalColorBrightGreen");
					OnPropertyChanged("sSHTerminalColorBrightGreen");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorBrightMagenta".
		/// </summary>
		[Export("sSHTerminalColorBrightMagenta")]
		public string SSHTerminalColorBrightMagenta
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightMagenta == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightMagenta;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightMagenta != value)
                {
                    WillChangeValue("sSHTerminalColorBrightMagenta");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightMagenta = value;
					DidChangeValue("sSHTerminalColorBrightMagenta");
					OnPropertyChanged("sSHTerminalColorBrightMagenta");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorBrightRed".
		/// </summary>
		[Export("sSHTerminalColorBrightRed")]
		public string SSHTerminalColorBrightRed
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightRed == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightRed;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightRed != value)
                {
                    WillChangeValue("sSHTerminalColorBrightRed");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightRed = value;
					DidChangeValue("sSHTerminalColorBrightRed");
					OnPropertyChanged("sSHTerminalColorBrightRed");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorBrightWhite".
		/// </summary>
		[Export("sSHTerminalColorBrightWhite")]
		public string SSHTerminalColorBrightWhite
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightWhite == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightWhite;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightWhite != value)
                {
                    WillChangeValue("sSHTerminalColorBrightWhite");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightWhite = value;
					DidChangeValue("sSHTerminalColorBrightWhite");
					OnPropertyChanged("sSHTerminalColorBrightWhite");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorBrightYellow"; this ends the bright colors, which are followed by
		/// the cursor and default colors.
		/// </summary>
		[Export("sSHTerminalColorBrightYellow")]
		public string SSHTerminalColorBrightYellow
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightYellow == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightYellow;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightYellow != value)
                {
                    WillChangeValue("sSHTerminalColorBrightYellow");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorBrightYellow = value;
					DidChangeValue("sSHTerminalColorBrightYellow");
					OnPropertyChanged("sSHTerminalColorBrightYellow");
                }
			}
		}

		/// <summary>
		/// Color used behind the cursor, exported as "sSHTerminalColorCursorBackground".
		/// </summary>
		[Export("sSHTerminalColorCursorBackground")]
		public string SSHTerminalColorCursorBackground
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                // An unset cursor color reads as "", just as the other unset strings do.
                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorBackground == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorBackground;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorBackground != value)
                {
                    WillChangeValue("sSHTerminalColorCursorBackground");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorBackground = value;
					DidChangeValue("sSHTerminalColorCursorBackground");
					OnPropertyChanged("sSHTerminalColorCursorBackground");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorCursorForeground".
		/// </summary>
		[Export("sSHTerminalColorCursorForeground")]
		public string SSHTerminalColorCursorForeground
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorForeground == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorForeground;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorForeground != value)
                {
                    WillChangeValue("sSHTerminalColorCursorForeground");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorCursorForeground = value;
					DidChangeValue("sSHTerminalColorCursorForeground");
					OnPropertyChanged("sSHTerminalColorCursorForeground");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorDefaultBackground".
		/// </summary>
		[Export("sSHTerminalColorDefaultBackground")]
		public string SSHTerminalColorDefaultBackground
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultBackground == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultBackground;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultBackground != value)
                {
                    WillChangeValue("sSHTerminalColorDefaultBackground");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultBackground = value;
					DidChangeValue("sSHTerminalColorDefaultBackground");
					OnPropertyChanged("sSHTerminalColorDefaultBackground");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorDefaultForeground".
		/// </summary>
		[Export("sSHTerminalColorDefaultForeground")]
		public string SSHTerminalColorDefaultForeground
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultForeground == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultForeground;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultForeground != value)
                {
                    WillChangeValue("sSHTerminalColorDefaultForeground");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorDefaultForeground = value;
					DidChangeValue("sSHTerminalColorDefaultForeground");
					OnPropertyChanged("sSHTerminalColorDefaultForeground");
                }
			}
		}

		/// <summary>
		/// The normal colors start here; they follow the bright ones with identical logic and their
		/// own keys.
		/// </summary>
		[Export("sSHTerminalColorNormalBlack")]
		public string SSHTerminalColorNormalBlack
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlack == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlack;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlack != value)
                {
                    WillChangeValue("sSHTerminalColorNormalBlack");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlack = value;
					DidChangeValue("sSHTerminalColorNormalBlack");
					OnPropertyChanged("sSHTerminalColorNormalBlack");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorNormalBlue".
		/// </summary>
		[Export("sSHTerminalColorNormalBlue")]
		public string SSHTerminalColorNormalBlue
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlue == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlue;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlue != value)
                {
                    WillChangeValue("sSHTerminalColorNormalBlue");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalBlue = value;
					DidChangeValue("sSHTerminalColorNormalBlue");
					OnPropertyChanged("sSHTerminalColorNormalBlue");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorNormalCyan".
		/// </summary>
		[Export("sSHTerminalColorNormalCyan")]
		public string SSHTerminalColorNormalCyan
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalCyan == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalCyan;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalCyan != value)
                {
                    WillChangeValue("sSHTerminalColorNormalCyan");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalCyan = value;
					DidChangeValue("sSHTerminalColorNormalCyan");
					OnPropertyChanged("sSHTerminalColorNormalCyan");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorNormalGreen".
		/// </summary>
		[Export("sSHTerminalColorNormalGreen")]
		public string SSHTerminalColorNormalGreen
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalGreen == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalGreen;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalGreen != value)
                {
                    WillChangeValue("sSHTerminalColorNormalGreen");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalGreen = value;
					DidChangeValue("sSHTerminalColorNormalGreen");
					OnPropertyChanged("sSHTerminalColorNormalGreen");
                }
			}
		}

		/// <summary>
		/// Key "sSHTerminalColorNormalMagenta".
		/// </summary>
		[Export("sSHTerminalColorNormalMagenta")]
		public string SSHTerminalColorNormalMagenta
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalMagenta == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalMagenta;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalMagenta != value)
                {
                    WillChangeValue("sSHTerminalColorNormalMagenta");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalMagenta = value;
					DidChangeValue("sSHTerminalColorNormalMagenta");
					OnPropertyChanged("sSHTerminalColorNormalMagenta");
                }
			}
		}

		/// <summary>
		/// Last property in this part of the class, exported as "sSHTerminalColorNormalRed".
		/// </summary>
		[Export("sSHTerminalColorNormalRed")]
		public string SSHTerminalColorNormalRed
		{
			get
			{
				if(c243c40e8506061110f9ed0179cedfe3e == null)
				return null;

                if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalRed == null)
                      return string.Empty;
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalRed;
			}
			set
			{
				// Same change check as the other properties: only a different string, with null
				// and "" counted as different, goes on to the notification calls.
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalRed != value)
                {
                    WillChangeValue("sSHTerminalColorNormalRed");
                    c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalRed = value;
					DidChangeValue("sSHTerminalColorNormalRed");
					// The final notification uses the exported key, matching the WillChangeValue
					// and DidChangeValue calls above.
					OnPropertyChanged("sSHTerminalColorNormalRed");
                }
			}
		}
}
}
