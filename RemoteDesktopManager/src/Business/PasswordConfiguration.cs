using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Passwords;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password generator template: the mode and, for each mode, its settings (character classes and their
    /// minimums, pattern, syllables, passphrase). Stored in the data source settings' template list.
    /// </summary>
    [Serializable]
    public class PasswordConfiguration
    {
        public PasswordConfiguration()
        {
            ID = Guid.NewGuid().ToString();
        }

        [DefaultValue("")]
        public string ID { get; set; }

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        /// <summary>True for a template of the data source, false for one of the user alone.</summary>
        public bool IsShared { get; set; }

        public PasswordGeneratorMode Mode { get; set; }

        /// <summary>The complexity the Default mode follows.</summary>
        public PasswordComplexity Complexity { get; set; }

        [DefaultValue(12)]
        public int Length { get; set; } = 12;

        public bool IncludeUpperCase { get; set; }
        public int UpperCaseMin { get; set; }
        public bool IncludeLowerCase { get; set; }
        public int LowerCaseMin { get; set; }
        public bool IncludeDigits { get; set; }
        public int DigitsMin { get; set; }
        public bool IncludeMinus { get; set; }
        public int MinusMin { get; set; }
        public bool IncludeUnderline { get; set; }
        public int UnderlineMin { get; set; }
        public bool IncludeSpace { get; set; }
        public int SpaceMin { get; set; }
        public bool IncludeSpecialChar { get; set; }
        public int SpecialCharMin { get; set; }
        public bool IncludeBrackets { get; set; }
        public int BracketsMin { get; set; }
        public bool IncludeHighAnsi { get; set; }
        public int HighAnsiMin { get; set; }

        [DefaultValue("")]
        public string CustomCharacters { get; set; } = string.Empty;
        public int CustomCharactersMin { get; set; }

        [DefaultValue("")]
        public string ExcludeCharacters { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomExcludeCharacters { get; set; } = string.Empty;

        public bool ExcludeLookAlike { get; set; }

        /// <summary>The GTK views' name for ExcludeLookAlike (the same setting).</summary>
        [XmlIgnore]
        public bool ExcludeAmbiguousCharacters { get => ExcludeLookAlike; set => ExcludeLookAlike = value; }

        public bool NoRepeatingCharacters { get; set; }
        public bool IncludeCharFromBeginning { get; set; }
        public bool IncludeCharFromLast { get; set; }
        public bool IncludeCharBetweenFirstAndLast { get; set; }

        [DefaultValue("")]
        public string Pattern { get; set; } = string.Empty;
        public bool PatternShuffleCharacters { get; set; }

        /// <summary>Human-readable mode: syllables, then digits and symbols.</summary>
        public int Syllables { get; set; } = 3;
        public int Numerics { get; set; } = 2;
        public int Symbols { get; set; } = 1;

        public PronounceableCaseMode PronounceableCaseMode { get; set; } = PronounceableCaseMode.MixedCase;
        public bool MorePronounceable { get; set; }

        public int PassphraseLength { get; set; } = 4;
        public bool PassphraseAppendNumber { get; set; }
        public int PassphraseAppendNumberFrequency { get; set; }
        public bool PassphraseCapitalizeFirstLetter { get; set; }
        public string PassphraseDictionary { get; set; }
        public string WordSeperator { get; set; } = "-";
        public bool IncludeHyphenate { get; set; }

        /// <summary>Set when the template leaves out the characters XML gives a meaning to (&amp;, &lt;, &gt;, quotes).</summary>
        public bool XmlCompliant { get; set; }

        /// <summary>How many passwords the generator shows as a preview.</summary>
        public int PreviewPasswordCount { get; set; }

        [XmlIgnore]
        public string ModeString => Mode.ToString();

        /// <summary>How many characters the classes' minimums require together (included classes only).</summary>
        [XmlIgnore]
        public int RequiredChars =>
            (IncludeUpperCase ? UpperCaseMin : 0) + (IncludeLowerCase ? LowerCaseMin : 0) + (IncludeDigits ? DigitsMin : 0) +
            (IncludeMinus ? MinusMin : 0) + (IncludeUnderline ? UnderlineMin : 0) + (IncludeSpace ? SpaceMin : 0) +
            (IncludeSpecialChar ? SpecialCharMin : 0) + (IncludeBrackets ? BracketsMin : 0) + (IncludeHighAnsi ? HighAnsiMin : 0) +
            (string.IsNullOrEmpty(CustomCharacters) ? 0 : CustomCharactersMin);

        /// <summary>
        /// The characters of every included class and the custom ones, less the excluded and (when asked) the
        /// look-alike characters.
        /// </summary>
        public PasswordCharSet BuildCharSet()
        {
            var set = new PasswordCharSet();
            if (IncludeUpperCase) set.Add(PasswordCharSet.UpperChars);
            if (IncludeLowerCase) set.Add(PasswordCharSet.LowerChars);
            if (IncludeDigits) set.Add(PasswordCharSet.DigitChars);
            if (IncludeMinus) set.Add(PasswordCharSet.MinusChars);
            if (IncludeUnderline) set.Add(PasswordCharSet.UnderlineChars);
            if (IncludeSpace) set.Add(PasswordCharSet.SpaceChars);
            if (IncludeSpecialChar) set.Add(PasswordCharSet.SpecialChars);
            if (IncludeBrackets) set.Add(PasswordCharSet.BracketChars);
            if (IncludeHighAnsi) set.Add(PasswordCharSet.HighAnsiChars);
            set.Add(CustomCharacters);
            set.Remove(ExcludeCharacters);
            set.Remove(CustomExcludeCharacters);
            if (ExcludeLookAlike)
                set.Remove(Definitions.LookAlike);
            return set;
        }

        /// <summary>
        /// The complexity this template guarantees: its length and the minimum of each included class; the
        /// symbols count brackets, minus, underline, space and special characters together.
        /// </summary>
        public PasswordComplexity ToComplexity()
        {
            return new PasswordComplexity
            {
                ID = ID,
                Name = Name,
                MinimumLengthCount = Length,
                MinimumLowerCaseCount = IncludeLowerCase ? LowerCaseMin : 0,
                MinimumUpperCaseCount = IncludeUpperCase ? UpperCaseMin : 0,
                MinimumNumericCount = IncludeDigits ? DigitsMin : 0,
                MinimumSymbolCount = (IncludeSpecialChar ? SpecialCharMin : 0) + (IncludeBrackets ? BracketsMin : 0) +
                                     (IncludeMinus ? MinusMin : 0) + (IncludeUnderline ? UnderlineMin : 0) + (IncludeSpace ? SpaceMin : 0),
            };
        }

        public override string ToString() => Name;
    }
}
