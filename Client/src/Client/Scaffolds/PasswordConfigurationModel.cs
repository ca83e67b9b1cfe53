/*
 * Wraps a PasswordConfiguration record in an NSObject so that Cocoa bindings can read and edit it
 * through key-value coding, with one exported key per record field. Each setter skips unchanged
 * values, brackets the write with WillChangeValue and DidChangeValue, and then raises the managed
 * PropertyChanged event with the C# property name. These setters announce their own changes, so
 * AutomaticallyNotifiesObserversForKey turns off automatic KVO for their keys and each edit is
 * announced once. Enum fields are offered as EnumValueModel choices drawn from cached arrays. A
 * nested PasswordComplexityModel is rebuilt whenever the record's complexity object changes.
 */
using System;
using AppKit;
using Foundation;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;

namespace Client.Scaffolds
{
	/// <summary>
	/// Getters handle a null record and answer false, 0 or null. Setters and the two mode-matching
	/// helpers read the record directly, so they need a non-null record.
	/// </summary>
	public class PasswordConfigurationModel : NSObject
	{
		/// <summary>
		/// The record that every exported property reads and writes.
		/// </summary>
		PasswordConfiguration mPasswordConfiguration;
		/// <summary>
		/// Keys found in this array are refused automatic KVO notification before the switch in
		/// AutomaticallyNotifiesObserversForKey is consulted. That check allows the array to be
		/// null.
		/// </summary>
		static readonly string[] KeyPathAffectingKeys;
        /// <summary>
        /// Raises PropertyChanged for managed listeners after the KVO notices. It takes the C#
        /// property name, such as "BracketsMin", not the exported KVO key "bracketsMin".
        /// </summary>
        protected void OnPropertyChanged(String name)
        {
            // The delegate is copied to a local first. A listener removed between the null check
            // and the call then cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Used when the native side creates the object from a handle. It starts with a new default
		/// PasswordConfiguration, so the setters have a record to write to.
		/// </summary>
		public PasswordConfigurationModel(IntPtr handle) : base(handle)
		{
			mPasswordConfiguration = new PasswordConfiguration();
		}

		/// <summary>
		/// Stores the caller's own instance, so edits made through this model land in that
		/// instance. A null argument leaves only the getters usable.
		/// </summary>
		public PasswordConfigurationModel(PasswordConfiguration passwordConfiguration)
		{
			mPasswordConfiguration = passwordConfiguration;
		}

		[Export("availablePasswordGeneratorModes")]
        public NSArray AvailablePasswordGeneratorModes
        {
            get
            {
                // The array is built on first read and reused after that. Bindings see the same
                // NSArray each time, and the enum values are converted only once.
                if (_availablePasswordGeneratorModes == null)
                {
                    _availablePasswordGeneratorModes = UIHelper.GetEnumValues<PasswordGeneratorMode>(null);
                }
                return _availablePasswordGeneratorModes;
            }
        }


        /// <summary>
        /// Backing field; null until AvailablePasswordGeneratorModes is first read.
        /// </summary>
        NSArray _availablePasswordGeneratorModes;
		[Export("availablePronounceableCaseModes")]
		public NSArray AvailablePronounceableCaseModes
        {
            get
            {
                if (_availablePronounceableCaseModes == null)
                {
                    _availablePronounceableCaseModes = UIHelper.GetEnumValues<PronounceableCaseMode>(null);
                }
                return _availablePronounceableCaseModes;
            }
        }
        NSArray _availablePronounceableCaseModes;

		[Export("complexity")]
		public PasswordComplexityModel Complexity
		{
			get
			{
				// Answers null when there is no record or no complexity object, instead of
				// wrapping nothing.
				if (mPasswordConfiguration == null || mPasswordConfiguration.Complexity == null)
				{
					return null;
				}

				// The cached wrapper is replaced only when the record now holds a different
				// complexity object from the one it wraps. Otherwise repeated reads return the
				// same PasswordComplexityModel.
				if (_complexity == null || _complexity.PasswordComplexity != mPasswordConfiguration.Complexity)
				{
					_complexity = new PasswordComplexityModel(mPasswordConfiguration.Complexity);
				}
				return _complexity;
			}
		}
		/// <summary>
		/// Cached wrapper, matched against the record's complexity object by the check in
		/// Complexity.
		/// </summary>
		PasswordComplexityModel _complexity;

		[Export("bracketsMin")]
		public int BracketsMin
		{
			get
			{
				// Every int key reads this way: a missing record reads as 0 instead of throwing.
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.BracketsMin;
			}
			set
			{
				// Every writable key uses this setter pattern, and an equal value returns without
				// any notice. For example, with BracketsMin at 2, setting 2 does nothing. Setting
				// 3 sends willChange and didChange for "bracketsMin" and then PropertyChanged for
				// "BracketsMin".
				if (mPasswordConfiguration.BracketsMin != value)
				{
					// WillChangeValue has to come before the write, so observers asking for the
					// old value still see 2. DidChangeValue after the write delivers the new
					// value.
					WillChangeValue("bracketsMin");
					mPasswordConfiguration.BracketsMin = value;
					DidChangeValue("bracketsMin");
					OnPropertyChanged("BracketsMin");
				}
			}
		}

		[Export("customCharacters")]
		public string CustomCharacters
		{
			get
			{
				// String keys separate two cases. No record gives null, while a record whose field
				// is null gives an empty string, so a bound text field shows nothing instead of
				// receiving nil.
				return (mPasswordConfiguration == null) ? null : ((mPasswordConfiguration.CustomCharacters == null) ? string.Empty : mPasswordConfiguration.CustomCharacters);
			}
			set
			{
				if (mPasswordConfiguration.CustomCharacters != value)
				{
					WillChangeValue("customCharacters");
					mPasswordConfiguration.CustomCharacters = value;
					DidChangeValue("customCharacters");
					OnPropertyChanged("CustomCharacters");
				}
			}
		}

		[Export("customCharactersMin")]
		public int CustomCharactersMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.CustomCharactersMin;
			}
			set
			{
				if (mPasswordConfiguration.CustomCharactersMin != value)
				{
					WillChangeValue("customCharactersMin");
					mPasswordConfiguration.CustomCharactersMin = value;
					DidChangeValue("customCharactersMin");
					OnPropertyChanged("CustomCharactersMin");
				}
			}
		}

		[Export("customExcludeCharacters")]
		public string CustomExcludeCharacters
		{
			get
			{
				return (mPasswordConfiguration == null) ? null : ((mPasswordConfiguration.CustomExcludeCharacters == null) ? string.Empty : mPasswordConfiguration.CustomExcludeCharacters);
			}
			set
			{
				if (mPasswordConfiguration.CustomExcludeCharacters != value)
				{
					WillChangeValue("customExcludeCharacters");
					mPasswordConfiguration.CustomExcludeCharacters = value;
					DidChangeValue("customExcludeCharacters");
					OnPropertyChanged("CustomExcludeCharacters");
				}
			}
		}

		[Export("digitsMin")]
		public int DigitsMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.DigitsMin;
			}
			set
			{
				if (mPasswordConfiguration.DigitsMin != value)
				{
					WillChangeValue("digitsMin");
					mPasswordConfiguration.DigitsMin = value;
					DidChangeValue("digitsMin");
					OnPropertyChanged("DigitsMin");
				}
			}
		}

		[Export("excludeCharacters")]
		public string ExcludeCharacters
		{
			get
			{
				return (mPasswordConfiguration == null) ? null : ((mPasswordConfiguration.ExcludeCharacters == null) ? string.Empty : mPasswordConfiguration.ExcludeCharacters);
			}
			set
			{
				if (mPasswordConfiguration.ExcludeCharacters != value)
				{
					WillChangeValue("excludeCharacters");
					mPasswordConfiguration.ExcludeCharacters = value;
					DidChangeValue("excludeCharacters");
					OnPropertyChanged("ExcludeCharacters");
				}
			}
		}

		[Export("excludeLookAlike")]
		public bool ExcludeLookAlike
		{
			get
			{
				// Bool keys read a missing record as false.
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.ExcludeLookAlike;
			}
			set
			{
				if (mPasswordConfiguration.ExcludeLookAlike != value)
				{
					WillChangeValue("excludeLookAlike");
					mPasswordConfiguration.ExcludeLookAlike = value;
					DidChangeValue("excludeLookAlike");
					OnPropertyChanged("ExcludeLookAlike");
				}
			}
		}

		[Export("highAnsiMin")]
		public int HighAnsiMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.HighAnsiMin;
			}
			set
			{
				if (mPasswordConfiguration.HighAnsiMin != value)
				{
					WillChangeValue("highAnsiMin");
					mPasswordConfiguration.HighAnsiMin = value;
					DidChangeValue("highAnsiMin");
					OnPropertyChanged("HighAnsiMin");
				}
			}
		}

		/// <summary>
		/// Whether this is the template with that ID (a stored template ID, as DefaultPasswordTemplate holds);
		/// the blank template matches an empty ID.
		/// </summary>
		public bool IsEqual(string id)
		{
			// The ID getter turns a null record ID into an empty string, so null and empty both
			// count as blank here. With a blank ID, "" and null match and "x" does not. Otherwise
			// this is an exact, case-sensitive ordinal comparison.
			return string.IsNullOrEmpty(ID) ? string.IsNullOrEmpty(id) : ID == id;
		}

		/// <summary>
		/// The exported key is "iD". That exact string has to be used in WillChangeValue,
		/// DidChangeValue and the KVO switch.
		/// </summary>
		[Export("iD")]
		public string ID
		{
			get
			{
				return (mPasswordConfiguration == null) ? null : ((mPasswordConfiguration.ID == null) ? string.Empty : mPasswordConfiguration.ID);
			}
			set
			{
				if (mPasswordConfiguration.ID != value)
				{
					WillChangeValue("iD");
					mPasswordConfiguration.ID = value;
					DidChangeValue("iD");
					OnPropertyChanged("ID");
				}
			}
		}

		[Export("includeBrackets")]
		public bool IncludeBrackets
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeBrackets;
			}
			set
			{
				if (mPasswordConfiguration.IncludeBrackets != value)
				{
					WillChangeValue("includeBrackets");
					mPasswordConfiguration.IncludeBrackets = value;
					DidChangeValue("includeBrackets");
					OnPropertyChanged("IncludeBrackets");
				}
			}
		}

		[Export("includeDigits")]
		public bool IncludeDigits
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeDigits;
			}
			set
			{
				if (mPasswordConfiguration.IncludeDigits != value)
				{
					WillChangeValue("includeDigits");
					mPasswordConfiguration.IncludeDigits = value;
					DidChangeValue("includeDigits");
					OnPropertyChanged("IncludeDigits");
				}
			}
		}

		[Export("includeHighAnsi")]
		public bool IncludeHighAnsi
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeHighAnsi;
			}
			set
			{
				if (mPasswordConfiguration.IncludeHighAnsi != value)
				{
					WillChangeValue("includeHighAnsi");
					mPasswordConfiguration.IncludeHighAnsi = value;
					DidChangeValue("includeHighAnsi");
					OnPropertyChanged("IncludeHighAnsi");
				}
			}
		}

		[Export("includeHyphenate")]
		public bool IncludeHyphenate
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeHyphenate;
			}
			set
			{
				if (mPasswordConfiguration.IncludeHyphenate != value)
				{
					WillChangeValue("includeHyphenate");
					mPasswordConfiguration.IncludeHyphenate = value;
					DidChangeValue("includeHyphenate");
					OnPropertyChanged("IncludeHyphenate");
				}
			}
		}

		[Export("includeLowerCase")]
		public bool IncludeLowerCase
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeLowerCase;
			}
			set
			{
				if (mPasswordConfiguration.IncludeLowerCase != value)
				{
					WillChangeValue("includeLowerCase");
					mPasswordConfiguration.IncludeLowerCase = value;
					DidChangeValue("includeLowerCase");
					OnPropertyChanged("IncludeLowerCase");
				}
			}
		}

		[Export("includeMinus")]
		public bool IncludeMinus
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeMinus;
			}
			set
			{
				if (mPasswordConfiguration.IncludeMinus != value)
				{
					WillChangeValue("includeMinus");
					mPasswordConfiguration.IncludeMinus = value;
					DidChangeValue("includeMinus");
					OnPropertyChanged("IncludeMinus");
				}
			}
		}

		[Export("includeSpace")]
		public bool IncludeSpace
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeSpace;
			}
			set
			{
				if (mPasswordConfiguration.IncludeSpace != value)
				{
					WillChangeValue("includeSpace");
					mPasswordConfiguration.IncludeSpace = value;
					DidChangeValue("includeSpace");
					OnPropertyChanged("IncludeSpace");
				}
			}
		}

		[Export("includeSpecialChar")]
		public bool IncludeSpecialChar
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeSpecialChar;
			}
			set
			{
				if (mPasswordConfiguration.IncludeSpecialChar != value)
				{
					WillChangeValue("includeSpecialChar");
					mPasswordConfiguration.IncludeSpecialChar = value;
					DidChangeValue("includeSpecialChar");
					OnPropertyChanged("IncludeSpecialChar");
				}
			}
		}

		[Export("includeUnderline")]
		public bool IncludeUnderline
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeUnderline;
			}
			set
			{
				if (mPasswordConfiguration.IncludeUnderline != value)
				{
					WillChangeValue("includeUnderline");
					mPasswordConfiguration.IncludeUnderline = value;
					DidChangeValue("includeUnderline");
					OnPropertyChanged("IncludeUnderline");
				}
			}
		}

		[Export("includeUpperCase")]
		public bool IncludeUpperCase
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IncludeUpperCase;
			}
			set
			{
				if (mPasswordConfiguration.IncludeUpperCase != value)
				{
					WillChangeValue("includeUpperCase");
					mPasswordConfiguration.IncludeUpperCase = value;
					DidChangeValue("includeUpperCase");
					OnPropertyChanged("IncludeUpperCase");
				}
			}
		}

		[Export("isShared")]
		public bool IsShared
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.IsShared;
			}
			set
			{
				if (mPasswordConfiguration.IsShared != value)
				{
					WillChangeValue("isShared");
					mPasswordConfiguration.IsShared = value;
					DidChangeValue("isShared");
					OnPropertyChanged("IsShared");
				}
			}
		}

		[Export("length")]
		public int Length
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.Length;
			}
			set
			{
				if (mPasswordConfiguration.Length != value)
				{
					WillChangeValue("length");
					mPasswordConfiguration.Length = value;
					DidChangeValue("length");
					OnPropertyChanged("Length");
				}
			}
		}

		[Export("lowerCaseMin")]
		public int LowerCaseMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.LowerCaseMin;
			}
			set
			{
				if (mPasswordConfiguration.LowerCaseMin != value)
				{
					WillChangeValue("lowerCaseMin");
					mPasswordConfiguration.LowerCaseMin = value;
					DidChangeValue("lowerCaseMin");
					OnPropertyChanged("LowerCaseMin");
				}
			}
		}

		/// <summary>
		/// Read-only; reports Length under another key.
		/// </summary>
		[Export("minimumLengthCount")]
		public int MinimumLengthCount
		{
			get
			{
				return Length;
			}
		}

		/// <summary>
		/// These derived counts drop to 0 when their character class is switched off. With
		/// IncludeLowerCase false and LowerCaseMin 3, this answers 0; with it true, it answers 3.
		/// They have no setters, and nothing in this class sends change notices for them.
		/// </summary>
		[Export("minimumLowerCaseCount")]
		public int MinimumLowerCaseCount
		{
			get
			{
				return (IncludeLowerCase) ? LowerCaseMin : 0;
			}
		}

		[Export("minimumNumericCount")]
		public int MinimumNumericCount
		{
			get
			{
				return (IncludeDigits) ? DigitsMin : 0;
			}
		}

		/// <summary>
		/// Follows IncludeSpecialChar and SpecialCharMin, not the Symbols field.
		/// </summary>
		[Export("minimumSymbolCount")]
		public int MinimumSymbolCount
		{
			get
			{
				return (IncludeSpecialChar) ? SpecialCharMin : 0;
			}
		}

		[Export("minimumUpperCaseCount")]
		public int MinimumUpperCaseCount
		{
			get
			{
				return (IncludeUpperCase) ? UpperCaseMin : 0;
			}
		}

		[Export("minusMin")]
		public int MinusMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.MinusMin;
			}
			set
			{
				if (mPasswordConfiguration.MinusMin != value)
				{
					WillChangeValue("minusMin");
					mPasswordConfiguration.MinusMin = value;
					DidChangeValue("minusMin");
					OnPropertyChanged("MinusMin");
				}
			}
		}

		/// <summary>
		/// Read-only, with the same null-record and null-field rules as the other string keys.
		/// </summary>
		[Export("modeString")]
		public string ModeString
		{
			get
			{
				return (mPasswordConfiguration == null) ? null : ((mPasswordConfiguration.ModeString == null) ? string.Empty : mPasswordConfiguration.ModeString);
			}
		}

		[Export("morePronounceable")]
		public bool MorePronounceable
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.MorePronounceable;
			}
			set
			{
				if (mPasswordConfiguration.MorePronounceable != value)
				{
					WillChangeValue("morePronounceable");
					mPasswordConfiguration.MorePronounceable = value;
					DidChangeValue("morePronounceable");
					OnPropertyChanged("MorePronounceable");
				}
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				return (mPasswordConfiguration == null) ? null : ((mPasswordConfiguration.Name == null) ? string.Empty : mPasswordConfiguration.Name);
			}
			set
			{
				if (mPasswordConfiguration.Name != value)
				{
					WillChangeValue("name");
					mPasswordConfiguration.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("Name");
				}
			}
		}

		[Export("noRepeatingCharacters")]
		public bool NoRepeatingCharacters
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.NoRepeatingCharacters;
			}
			set
			{
				if (mPasswordConfiguration.NoRepeatingCharacters != value)
				{
					WillChangeValue("noRepeatingCharacters");
					mPasswordConfiguration.NoRepeatingCharacters = value;
					DidChangeValue("noRepeatingCharacters");
					OnPropertyChanged("NoRepeatingCharacters");
				}
			}
		}

		[Export("numerics")]
		public int Numerics
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.Numerics;
			}
			set
			{
				if (mPasswordConfiguration.Numerics != value)
				{
					WillChangeValue("numerics");
					mPasswordConfiguration.Numerics = value;
					DidChangeValue("numerics");
					OnPropertyChanged("Numerics");
				}
			}
		}

		/// <summary>
		/// The get answers the choice of the record's mode. Bindings push the selected EnumValueModel in, and the
		/// record keeps only the integer value, cast to the enum.
		/// </summary>
		[Export("passwordGeneratorMode")]
		public EnumValueModel PasswordGeneratorModeValue
		{
			// Each read converts the cached NSArray to a managed array and scans it. The result is
			// null when no entry's Value equals the record's Mode cast to int.
			get => AvailablePasswordGeneratorModes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsCurrentPasswordGeneratorMode);
			set
			{
				// Unlike the other setters, this one has no equality check and raises no
				// PropertyChanged event. Every assignment sends the KVO pair, even when the mode
				// stays the same.
				WillChangeValue("passwordGeneratorMode");
                // A null selection, or a Value that is not a defined PasswordGeneratorMode member,
                // falls back to Pattern instead of storing an out-of-range value.
                if (value != null && Enum.IsDefined(typeof(PasswordGeneratorMode), value.Value))
                {
                    mPasswordConfiguration.Mode = (PasswordGeneratorMode)value.Value;
                }
                else
                {
                    mPasswordConfiguration.Mode = PasswordGeneratorMode.Pattern;
                }
                DidChangeValue("passwordGeneratorMode");
			}
		}

		[Export("pattern")]
		public string Pattern
		{
			get
			{
				return (mPasswordConfiguration == null) ? null : ((mPasswordConfiguration.Pattern == null) ? string.Empty : mPasswordConfiguration.Pattern);
			}
			set
			{
				if (mPasswordConfiguration.Pattern != value)
				{
					WillChangeValue("pattern");
					mPasswordConfiguration.Pattern = value;
					DidChangeValue("pattern");
					OnPropertyChanged("Pattern");
				}
			}
		}

		[Export("patternShuffleCharacters")]
		public bool PatternShuffleCharacters
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.PatternShuffleCharacters;
			}
			set
			{
				if (mPasswordConfiguration.PatternShuffleCharacters != value)
				{
					WillChangeValue("patternShuffleCharacters");
					mPasswordConfiguration.PatternShuffleCharacters = value;
					DidChangeValue("patternShuffleCharacters");
					OnPropertyChanged("PatternShuffleCharacters");
				}
			}
		}

		[Export("previewPasswordCount")]
		public int PreviewPasswordCount
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.PreviewPasswordCount;
			}
			set
			{
				if (mPasswordConfiguration.PreviewPasswordCount != value)
				{
					WillChangeValue("previewPasswordCount");
					mPasswordConfiguration.PreviewPasswordCount = value;
					DidChangeValue("previewPasswordCount");
					OnPropertyChanged("PreviewPasswordCount");
				}
			}
		}

		/// <summary>
		/// Read-only; answers the record's value, or 0 when there is no record.
		/// </summary>
		[Export("requiredChars")]
		public int RequiredChars
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.RequiredChars;
			}
		}

		[Export("spaceMin")]
		public int SpaceMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.SpaceMin;
			}
			set
			{
				if (mPasswordConfiguration.SpaceMin != value)
				{
					WillChangeValue("spaceMin");
					mPasswordConfiguration.SpaceMin = value;
					DidChangeValue("spaceMin");
					OnPropertyChanged("SpaceMin");
				}
			}
		}

		[Export("specialCharMin")]
		public int SpecialCharMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.SpecialCharMin;
			}
			set
			{
				if (mPasswordConfiguration.SpecialCharMin != value)
				{
					WillChangeValue("specialCharMin");
					mPasswordConfiguration.SpecialCharMin = value;
					DidChangeValue("specialCharMin");
					OnPropertyChanged("SpecialCharMin");
				}
			}
		}

		[Export("syllables")]
		public int Syllables
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.Syllables;
			}
			set
			{
				if (mPasswordConfiguration.Syllables != value)
				{
					WillChangeValue("syllables");
					mPasswordConfiguration.Syllables = value;
					DidChangeValue("syllables");
					OnPropertyChanged("Syllables");
				}
			}
		}

		[Export("symbols")]
		public int Symbols
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.Symbols;
			}
			set
			{
				if (mPasswordConfiguration.Symbols != value)
				{
					WillChangeValue("symbols");
					mPasswordConfiguration.Symbols = value;
					DidChangeValue("symbols");
					OnPropertyChanged("Symbols");
				}
			}
		}

		[Export("underlineMin")]
		public int UnderlineMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.UnderlineMin;
			}
			set
			{
				if (mPasswordConfiguration.UnderlineMin != value)
				{
					WillChangeValue("underlineMin");
					mPasswordConfiguration.UnderlineMin = value;
					DidChangeValue("underlineMin");
					OnPropertyChanged("UnderlineMin");
				}
			}
		}

		[Export("upperCaseMin")]
		public int UpperCaseMin
		{
			get
			{
				return (mPasswordConfiguration == null) ? 0 : mPasswordConfiguration.UpperCaseMin;
			}
			set
			{
				if (mPasswordConfiguration.UpperCaseMin != value)
				{
					WillChangeValue("upperCaseMin");
					mPasswordConfiguration.UpperCaseMin = value;
					DidChangeValue("upperCaseMin");
					OnPropertyChanged("UpperCaseMin");
				}
			}
		}

		/// <summary>
		/// Gives managed code the wrapped record itself. It has no Export attribute, so bindings
		/// cannot reach it.
		/// </summary>
		public PasswordConfiguration PasswordConfiguration
		{
			get
			{
				return mPasswordConfiguration;
			}
		}

		[Export("pronounceableCaseMode")]
		public EnumValueModel PronounceableCaseModeValue
		{
			// Same lookup as PasswordGeneratorModeValue, applied to the pronounceable case modes
			// and the record's PronounceableCaseMode.
			get => AvailablePronounceableCaseModes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsCurrentPronounceableCaseMode);
			set
			{
				WillChangeValue("pronounceableCaseMode");
				// Null or undefined selections store WordsCapitalized. As with the generator mode,
				// the setter always sends the KVO pair and raises no PropertyChanged.
				if (value != null && Enum.IsDefined(typeof(PronounceableCaseMode), value.Value))
				{
					mPasswordConfiguration.PronounceableCaseMode = (PronounceableCaseMode)value.Value;
				}
				else
				{
					mPasswordConfiguration.PronounceableCaseMode = PronounceableCaseMode.WordsCapitalized;
				}
				DidChangeValue("pronounceableCaseMode");
			}
		}

		/// <summary>
		/// Predicate for FirstOrDefault that compares an entry's Value with the enum cast to int.
		/// Each EnumValueModel must therefore carry the enum member's numeric value.
		/// </summary>
		bool IsCurrentPasswordGeneratorMode(EnumValueModel enumValue)
		{
			return enumValue.Value == (int)mPasswordConfiguration.Mode;
		}

		bool IsCurrentPronounceableCaseMode(EnumValueModel enumValue)
		{
			return enumValue.Value == (int)mPasswordConfiguration.PronounceableCaseMode;
		}

		[Export("xmlCompliant")]
		public bool XmlCompliant
		{
			get
			{
				return (mPasswordConfiguration == null) ? false : mPasswordConfiguration.XmlCompliant;
			}
			set
			{
				if (mPasswordConfiguration.XmlCompliant != value)
				{
					WillChangeValue("xmlCompliant");
					mPasswordConfiguration.XmlCompliant = value;
					DidChangeValue("xmlCompliant");
					OnPropertyChanged("XmlCompliant");
				}
			}
		}

		#region Key Value Observing
		/// <summary>
		/// KVO asks this, by selector, about each key. False means the class sends that key's
		/// notices itself. True lets KVO send them automatically when the key is set through its
		/// accessor.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Checked first, so a key listed in KeyPathAffectingKeys is manual even if it is
			// missing from the switch.
			if (KeyPathAffectingKeys != null && KeyPathAffectingKeys.Contains(key))
			{
				return false;
			}
			// Every key here has a setter that notifies manually. A key added to a
			// manual-notifying setter has to be added here too, or it is announced twice.
			switch (key)
			{
				// The two enum selection keys are included because their setters also call
				// WillChangeValue and DidChangeValue themselves.
				case "passwordGeneratorMode":
				case "pronounceableCaseMode":
				case "bracketsMin":
				case "customCharacters":
				case "customCharactersMin":
				case "customExcludeCharacters":
				case "digitsMin":
				case "excludeCharacters":
				case "excludeLookAlike":
				case "highAnsiMin":
				case "iD":
				case "includeBrackets":
				case "includeDigits":
				case "includeHighAnsi":
				case "includeHyphenate":
				case "includeLowerCase":
				case "includeMinus":
				case "includeSpace":
				case "includeSpecialChar":
				case "includeUnderline":
				case "includeUpperCase":
				case "isShared":
				case "length":
				case "lowerCaseMin":
				case "minusMin":
				case "name":
				case "noRepeatingCharacters":
				case "numerics":
				case "pattern":
				case "patternShuffleCharacters":
				case "previewPasswordCount":
				case "spaceMin":
				case "specialCharMin":
				case "syllables":
				case "symbols":
				case "underlineMin":
				case "upperCaseMin":
				case "xmlCompliant":
					return false;
			}
			// Unlisted keys have no setters here and keep the default automatic behaviour. These
			// include complexity, modeString, requiredChars and the minimum counts.
			return true;
		}
		#endregion
	}
}
