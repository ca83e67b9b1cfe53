/*
 * Exposes the settings of one terminal connection as key-value coded properties that Cocoa
 * bindings and observers can read and write. Every property forwards to the same-named member of
 * the object held in cd6640f1485045441103803d73dbb1d19, which is the only state they share. While
 * that field is null, reads answer null, false or 0, and string reads turn a stored null into an
 * empty string. A write changes the backing value only when it differs. It brackets the assignment
 * with WillChangeValue and DidChangeValue on the exported key, then raises OnPropertyChanged for
 * .NET listeners.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionMacModel : NSObject
    {
		/// <summary>
		/// Export registers the property with the Objective-C runtime under the key
		/// colorANSIRedBold, and bindings and observers address it by that key rather than by the
		/// C# name.
		/// </summary>
		[Export("colorANSIRedBold")]
		public string ColorANSIRedBold { 
			get { 
				// Before the backing object is assigned, the getter returns null instead of
				// throwing. After that, a stored null comes back as string.Empty, so a caller can
				// tell "no object" from "no value".
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorANSIRedBold ?? string.Empty; 
			} 
			set { 
				// The setter reads the backing field with no null check, so the field must be
				// assigned before any write. The comparison is string value equality. For example,
				// if the stored value is null the getter shows "", yet writing "" still counts as
				// a change because null != "", so the notifications fire and "" is stored.
				if (cd6640f1485045441103803d73dbb1d19.ColorANSIRedBold != value) { 
					// WillChangeValue runs before the assignment so that observers asking for the
					// old value still see it, and DidChangeValue runs after it to close the pair.
					WillChangeValue("colorANSIRedBold"); 
					cd6640f1485045441103803d73dbb1d19.ColorANSIRedBold = value; 
					DidChangeValue("colorANSIRedBold"); 
					// This is raised after the Cocoa notification for .NET listeners, which do not
					// see key-value observing. The string passed here is the C# property name;
					// WillChangeValue and DidChangeValue take the camel-case Export key.
					OnPropertyChanged("ColorANSIRedBold"); 
				} 
			} 
		}
		
		/// <summary>
		/// The forward-and-notify pattern repeats for every property below, so each change to one
		/// of them needs its Export key, its two KVO key strings and its OnPropertyChanged name
		/// kept in step.
		/// </summary>
		[Export("colorANSIWhite")]
		public string ColorANSIWhite { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorANSIWhite ?? string.Empty; 
			} 
			set { 
				// The equality guard means that when a binding writes back the value it has just
				// read, no notification is raised.
				if (cd6640f1485045441103803d73dbb1d19.ColorANSIWhite != value) { 
					WillChangeValue("colorANSIWhite"); 
					cd6640f1485045441103803d73dbb1d19.ColorANSIWhite = value; 
					DidChangeValue("colorANSIWhite"); 
					// The name passed here must match the C# property name exactly, or .NET
					// listeners filtering on "ColorANSIWhite" will not react.
					OnPropertyChanged("ColorANSIWhite"); 
				} 
			} 
		}
		
		[Export("colorANSIWhiteBold")]
		public string ColorANSIWhiteBold { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorANSIWhiteBold ?? string.Empty; 
			} 
			set { 
				// Bold variants are stored in their own members, so this setter changes and
				// announces only colorANSIWhiteBold and never the plain white value.
				if (cd6640f1485045441103803d73dbb1d19.ColorANSIWhiteBold != value) { 
					WillChangeValue("colorANSIWhiteBold"); 
					cd6640f1485045441103803d73dbb1d19.ColorANSIWhiteBold = value; 
					DidChangeValue("colorANSIWhiteBold"); 
					OnPropertyChanged("ColorANSIWhiteBold"); 
				} 
			} 
		}
		
		[Export("colorANSIYellow")]
		public string ColorANSIYellow { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorANSIYellow ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ColorANSIYellow != value) { 
					WillChangeValue("colorANSIYellow"); 
					cd6640f1485045441103803d73dbb1d19.ColorANSIYellow = value; 
					DidChangeValue("colorANSIYellow"); 
					OnPropertyChanged("ColorANSIYellow"); 
				} 
			} 
		}
		
		[Export("colorANSIYellowBold")]
		public string ColorANSIYellowBold { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorANSIYellowBold ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ColorANSIYellowBold != value) { 
					WillChangeValue("colorANSIYellowBold"); 
					cd6640f1485045441103803d73dbb1d19.ColorANSIYellowBold = value; 
					DidChangeValue("colorANSIYellowBold"); 
					OnPropertyChanged("ColorANSIYellowBold"); 
				} 
			} 
		}
		
		/// <summary>
		/// The cursor colour and cursor text colour are separate stored strings, and a write to one
		/// raises notifications only for its own key.
		/// </summary>
		[Export("colorCursorColor")]
		public string ColorCursorColor { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorCursorColor ?? string.Empty; 
			} 
			set { 
				// An empty string written over a stored null is treated as a real change here as
				// well, so both the KVO notifications and OnPropertyChanged fire.
				if (cd6640f1485045441103803d73dbb1d19.ColorCursorColor != value) { 
					WillChangeValue("colorCursorColor"); 
					cd6640f1485045441103803d73dbb1d19.ColorCursorColor = value; 
					DidChangeValue("colorCursorColor"); 
					OnPropertyChanged("ColorCursorColor"); 
				} 
			} 
		}
		
		[Export("colorCursorText")]
		public string ColorCursorText { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorCursorText ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ColorCursorText != value) { 
					WillChangeValue("colorCursorText"); 
					cd6640f1485045441103803d73dbb1d19.ColorCursorText = value; 
					DidChangeValue("colorCursorText"); 
					OnPropertyChanged("ColorCursorText"); 
				} 
			} 
		}
		
		[Export("colorDefaultBackground")]
		public string ColorDefaultBackground { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorDefaultBackground ?? string.Empty; 
			} 
			set { 
				// The same rule holds for every setter: if the backing object is still null,
				// reading its current value throws before any notification is sent.
				if (cd6640f1485045441103803d73dbb1d19.ColorDefaultBackground != value) { 
					WillChangeValue("colorDefaultBackground"); 
					cd6640f1485045441103803d73dbb1d19.ColorDefaultBackground = value; 
					DidChangeValue("colorDefaultBackground"); 
					OnPropertyChanged("ColorDefaultBackground"); 
				} 
			} 
		} 
		
		/// <summary>
		/// ColorDefaultBoldBackground is backed apart from ColorDefaultBackground, and changing one
		/// leaves the other and its observers untouched.
		/// </summary>
		[Export("colorDefaultBoldBackground")]
		public string ColorDefaultBoldBackground { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorDefaultBoldBackground ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ColorDefaultBoldBackground != value) { 
					WillChangeValue("colorDefaultBoldBackground"); 
					cd6640f1485045441103803d73dbb1d19.ColorDefaultBoldBackground = value; 
					DidChangeValue("colorDefaultBoldBackground"); 
					OnPropertyChanged("ColorDefaultBoldBackground"); 
				} 
			} 
		}
		
		[Export("colorDefaultBoldForeground")]
		public string ColorDefaultBoldForeground { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorDefaultBoldForeground ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ColorDefaultBoldForeground != value) { 
					WillChangeValue("colorDefaultBoldForeground"); 
					cd6640f1485045441103803d73dbb1d19.ColorDefaultBoldForeground = value; 
					DidChangeValue("colorDefaultBoldForeground"); 
					OnPropertyChanged("ColorDefaultBoldForeground"); 
				} 
			} 
		}
		
		[Export("colorDefaultForeground")]
		public string ColorDefaultForeground { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ColorDefaultForeground ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ColorDefaultForeground != value) { 
					WillChangeValue("colorDefaultForeground"); 
					cd6640f1485045441103803d73dbb1d19.ColorDefaultForeground = value; 
					DidChangeValue("colorDefaultForeground"); 
					OnPropertyChanged("ColorDefaultForeground"); 
				} 
			} 
		}
		
		/// <summary>
		/// Domain uses the same null and empty-string fallbacks as the colour strings.
		/// </summary>
		[Export("domain")]
		public string Domain { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.Domain ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.Domain != value) { 
					WillChangeValue("domain"); 
					cd6640f1485045441103803d73dbb1d19.Domain = value; 
					DidChangeValue("domain"); 
					OnPropertyChanged("Domain"); 
				} 
			} 
		}
		
		/// <summary>
		/// Getters return the stored string as it is, so the delimiters set here come back
		/// unchanged except when a stored null is turned into "".
		/// </summary>
		[Export("doubleClickDelimiters")]
		public string DoubleClickDelimiters { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.DoubleClickDelimiters ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.DoubleClickDelimiters != value) { 
					WillChangeValue("doubleClickDelimiters"); 
					cd6640f1485045441103803d73dbb1d19.DoubleClickDelimiters = value; 
					DidChangeValue("doubleClickDelimiters"); 
					OnPropertyChanged("DoubleClickDelimiters"); 
				} 
			} 
		}
		
		/// <summary>
		/// For booleans the no-backing-object fallback is false, so callers cannot tell a missing
		/// object from a setting that is off.
		/// </summary>
		[Export("enableLogging")]
		public bool EnableLogging { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return false; 
				else 
					return cd6640f1485045441103803d73dbb1d19.EnableLogging; 
			} 
			set { 
				// Booleans are compared by value, so assigning the same flag again is a no-op with
				// no notifications.
				if (cd6640f1485045441103803d73dbb1d19.EnableLogging != value) { 
					WillChangeValue("enableLogging"); 
					cd6640f1485045441103803d73dbb1d19.EnableLogging = value; 
					DidChangeValue("enableLogging"); 
					OnPropertyChanged("EnableLogging"); 
				} 
			} 
		}
		
		[Export("enableTCPKeepalives")]
		public bool EnableTCPKeepalives { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return false; 
				else 
					return cd6640f1485045441103803d73dbb1d19.EnableTCPKeepalives; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.EnableTCPKeepalives != value) { 
					WillChangeValue("enableTCPKeepalives"); 
					cd6640f1485045441103803d73dbb1d19.EnableTCPKeepalives = value; 
					DidChangeValue("enableTCPKeepalives"); 
					OnPropertyChanged("EnableTCPKeepalives"); 
				} 
			} 
		}
		
		/// <summary>
		/// The two expected-prompt strings are independent members that share the same getter
		/// fallbacks and change-guard rules.
		/// </summary>
		[Export("expectedPasswordPrompt")]
		public string ExpectedPasswordPrompt { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ExpectedPasswordPrompt ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ExpectedPasswordPrompt != value) { 
					WillChangeValue("expectedPasswordPrompt"); 
					cd6640f1485045441103803d73dbb1d19.ExpectedPasswordPrompt = value; 
					DidChangeValue("expectedPasswordPrompt"); 
					OnPropertyChanged("ExpectedPasswordPrompt"); 
				} 
			} 
		}
		
		[Export("expectedUserPrompt")]
		public string ExpectedUserPrompt { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ExpectedUserPrompt ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ExpectedUserPrompt != value) { 
					WillChangeValue("expectedUserPrompt"); 
					cd6640f1485045441103803d73dbb1d19.ExpectedUserPrompt = value; 
					DidChangeValue("expectedUserPrompt"); 
					OnPropertyChanged("ExpectedUserPrompt"); 
				} 
			} 
		}
		
		/// <summary>
		/// Font and FontMac are distinct stored values. Writing Font does not update FontMac or
		/// notify the fontMac key, and the reverse also holds.
		/// </summary>
		[Export("font")]
		public string Font { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.Font ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.Font != value) { 
					WillChangeValue("font"); 
					cd6640f1485045441103803d73dbb1d19.Font = value; 
					DidChangeValue("font"); 
					OnPropertyChanged("Font"); 
				} 
			} 
		}
		
		/// <summary>
		/// FontIsBold is a stored flag of its own and is not worked out from the Font string.
		/// </summary>
		[Export("fontIsBold")]
		public bool FontIsBold { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return false; 
				else 
					return cd6640f1485045441103803d73dbb1d19.FontIsBold; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.FontIsBold != value) { 
					WillChangeValue("fontIsBold"); 
					cd6640f1485045441103803d73dbb1d19.FontIsBold = value; 
					DidChangeValue("fontIsBold"); 
					OnPropertyChanged("FontIsBold"); 
				} 
			} 
		}
		
		[Export("fontMac")]
		public string FontMac { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return null; 
				else 
					return cd6640f1485045441103803d73dbb1d19.FontMac ?? string.Empty; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.FontMac != value) { 
					WillChangeValue("fontMac"); 
					cd6640f1485045441103803d73dbb1d19.FontMac = value; 
					DidChangeValue("fontMac"); 
					OnPropertyChanged("FontMac"); 
				} 
			} 
		}
		
		/// <summary>
		/// An int getter returns 0 while there is no backing object, which cannot be told apart
		/// from a stored size of 0.
		/// </summary>
		[Export("fontSize")]
		public int FontSize { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return 0; 
				else 
					return cd6640f1485045441103803d73dbb1d19.FontSize; 
			} 
			set { 
				// No range check is applied here, so any int, including 0 or a negative value, is
				// stored and announced as long as it differs from the current one.
				if (cd6640f1485045441103803d73dbb1d19.FontSize != value) { 
					WillChangeValue("fontSize"); 
					cd6640f1485045441103803d73dbb1d19.FontSize = value; 
					DidChangeValue("fontSize"); 
					OnPropertyChanged("FontSize"); 
				} 
			} 
		}
		
		/// <summary>
		/// FontSizeMac mirrors FontSize but is stored on its own, so each size key notifies only
		/// its own observers.
		/// </summary>
		[Export("fontSizeMac")]
		public int FontSizeMac { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return 0; 
				else 
					return cd6640f1485045441103803d73dbb1d19.FontSizeMac; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.FontSizeMac != value) { 
					WillChangeValue("fontSizeMac"); 
					cd6640f1485045441103803d73dbb1d19.FontSizeMac = value; 
					DidChangeValue("fontSizeMac"); 
					OnPropertyChanged("FontSizeMac"); 
				} 
			} 
		}
		
		/// <summary>
		/// This flag follows the same boolean pattern: false when there is no backing object, and
		/// notifications only on a real change.
		/// </summary>
		[Export("forceNonDestructiveBackspace")]
		public bool ForceNonDestructiveBackspace { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return false; 
				else 
					return cd6640f1485045441103803d73dbb1d19.ForceNonDestructiveBackspace; 
			} 
			set { 
				if (cd6640f1485045441103803d73dbb1d19.ForceNonDestructiveBackspace != value) { 
					WillChangeValue("forceNonDestructiveBackspace"); 
					cd6640f1485045441103803d73dbb1d19.ForceNonDestructiveBackspace = value; 
					DidChangeValue("forceNonDestructiveBackspace"); 
					OnPropertyChanged("ForceNonDestructiveBackspace"); 
				} 
			} 
		}
		
		/// <summary>
		/// GssApiAuthentication is the last boolean in the set and keeps the same fallback and
		/// guard rules as the other flags.
		/// </summary>
		[Export("gssApiAuthentication")]
		public bool GssApiAuthentication { 
			get { 
				if (cd6640f1485045441103803d73dbb1d19 == null) 
					return false; 
				else 
					return cd6640f1485045441103803d73dbb1d19.GssApiAuthentication; 
			} 
			set { 
				// As in every setter, the backing object must already be assigned here, because
				// the comparison dereferences it before anything is notified.
				if (cd6640f1485045441103803d73dbb1d19.GssApiAuthentication != value) { 
					WillChangeValue("gssApiAuthentication"); 
					cd6640f1485045441103803d73dbb1d19.GssApiAuthentication = value; 
					DidChangeValue("gssApiAuthentication"); 
					OnPropertyChanged("GssApiAuthentication"); 
				} 
			} 
		}
    }
}
