/*
 * Generates passwords from a PasswordConfiguration in one of six modes, and spells a password out
 * as one word per character. Generate picks the mode. Default and Strong build a fresh
 * configuration and reuse the SpecifiedSettings and Pattern paths, while HumanReadable and
 * Pronounceable hand off to their own generators. The Pattern and SpecifiedSettings paths share
 * one toolkit: character sets are filtered, GetRandomChar draws from them using GetRandomInteger's
 * cryptographic bytes and can remove each pick so it cannot recur, and Shuffle mixes the result. A
 * set that runs dry makes GetRandomChar return '\0', which callers turn into an empty or null
 * password.
 */
using Daldevel.RemoteDesktopManager.Business.Passwords;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Every member is static and there are no fields, so calls share no state beyond the objects
    /// passed in.
    /// </summary>
    public static class PasswordGeneratorHelper
    {
        /// <summary>
        /// Dispatches on Mode alone; the other fields are read only by the chosen path. A Mode
        /// outside the six listed returns an empty string instead of throwing. Callers can get an
        /// empty string (unknown mode, empty or fruitless pattern), null (the SpecifiedSettings
        /// path ran out of characters) or whatever the external generators return.
        /// </summary>
        public static string Generate(PasswordConfiguration passwordConfiguration)
        {
            switch (passwordConfiguration.Mode)
            {
                case PasswordGeneratorMode.Default:
                    return GenerateDefault(passwordConfiguration);
                case PasswordGeneratorMode.Pattern:
                    return GeneratePattern(passwordConfiguration);
                case PasswordGeneratorMode.Strong:
                    return GenerateStrongPassword();
                case PasswordGeneratorMode.HumanReadable:
                    return GenerateHumanReadablePassword(passwordConfiguration);
                case PasswordGeneratorMode.Pronounceable:
                    return GeneratePronounceablePassword(passwordConfiguration);
                case PasswordGeneratorMode.SpecifiedSettings:
                    return GenerateSpecifiedSettingsPassword(passwordConfiguration);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reads only Complexity from the caller. Every other setting, such as exclusions,
        /// no-repeat and custom characters, comes from a newly constructed configuration. If
        /// Complexity is null, SetSpecifiedSettings leaves the fresh object untouched, so
        /// generation runs with its constructor defaults.
        /// </summary>
        private static string GenerateDefault(PasswordConfiguration passwordConfiguration)
        {
            PasswordConfiguration newPasswordConfiguration = new PasswordConfiguration();

            SetSpecifiedSettings(passwordConfiguration.Complexity, newPasswordConfiguration);
            return GenerateSpecifiedSettingsPassword(newPasswordConfiguration);
        }

        /// <summary>
        /// Only the syllable, numeric and symbol counts are passed. Length, exclusions and case
        /// settings play no part in this mode.
        /// </summary>
        private static string GenerateHumanReadablePassword(PasswordConfiguration passwordConfiguration)
        {
            return HumanReadablePasswordGenerator.Generate(passwordConfiguration.Syllables, passwordConfiguration.Numerics, passwordConfiguration.Symbols);
        }

        /// <summary>
        /// Builds a password by reading the pattern one character at a time after repeat counts are
        /// expanded. A character that AddCharSet recognises as a class code draws one random
        /// character from that class. '[' ... ']' collects class codes and literals into one set
        /// and draws one character from it. A backslash makes the next character literal. Literals
        /// are copied unfiltered, but every random draw passes through RemoveParameters and, with
        /// NoRepeatingCharacters, skips everything already emitted. Returns an empty string for an
        /// empty pattern, an empty result, or any draw from an empty set.
        /// </summary>
        private static string GeneratePattern(PasswordConfiguration passwordConfiguration)
        {
            if (string.IsNullOrEmpty(passwordConfiguration.Pattern))
            {
                return string.Empty;
            }

            // characterList holds the output in order. generatedCharSet mirrors it for the
            // no-repeat filter. patternCharSet accumulates a bracket group across iterations.
            // setCharSet is the set a single draw uses.
            System.Collections.Generic.LinkedList<char> characterList = new LinkedList<char>();
            PasswordCharSet setCharSet = new PasswordCharSet();
            PasswordCharSet patternCharSet = new PasswordCharSet();
            PasswordCharSet generatedCharSet = new PasswordCharSet();
            bool insideBrackets = false;

            // Repeat counts are expanded first, so 'a{3}' reaches the loop as 'aaa'. Expansion can
            // empty the pattern: 'a{0}' becomes '', hence the second length check.
            string pattern = BuildExpandedPassword(passwordConfiguration.Pattern);
            if (pattern.Length == 0)
            {
                return string.Empty;
            }
            // The stream supplies one character per call; the loop below stops when ReadChar
            // returns '\0', which it takes as the end of the pattern.
            PasswordGeneratorCharStream stream = new PasswordGeneratorCharStream(pattern);

            // Read characters in password pattern
            for (char c = stream.ReadChar(); c != '\0'; c = stream.ReadChar())
            {
                // Cleared on every character so each draw uses only the class named for it;
                // without this, classes from earlier codes would pile up into later draws.
                setCharSet.Clear();
                bool applyCharSet = false;
                if (c == '\\')		// Backslash
                {
                    // The escaped character is taken as it is. A trailing backslash with nothing
                    // after it is kept as a literal backslash and ends the pattern.
                    c = stream.ReadChar();
                    if (c == '\0')
                    {
                        characterList.AddLast('\\');
                        break;
                    }

                    // Inside a group the escaped character becomes a member, so '[\]]' makes ']'
                    // selectable instead of closing the group.
                    if (insideBrackets)
                    {
                        patternCharSet.Add(c);
                    }
                    else
                    {
                        characterList.AddLast(c);
                        generatedCharSet.Add(c);
                    }
                }
                else if (c == '[')	// Open bracket
                {
                    // A new group starts empty; a second '[' before ']' restarts the group and
                    // discards what was collected.
                    patternCharSet.Clear();
                    insideBrackets = true;
                }
                else if (c == ']')	// Close bracket
                {
                    // The group's collected characters become the draw set, and the draw happens
                    // below, so a group yields exactly one character however many it lists. An
                    // empty group '[]' leaves an empty set, and the whole password comes back
                    // empty.
                    setCharSet.Add(patternCharSet.ToString());
                    insideBrackets = false;
                    applyCharSet = true;
                }
                else if (insideBrackets)
                {
                    // AddCharSet returning false means c is not a class code, so c itself becomes
                    // a member of the group.
                    if (!patternCharSet.AddCharSet(c))
                    {
                        // Not a special pattern character
                        patternCharSet.Add(c);
                    }
                }
                else if (!setCharSet.AddCharSet(c))
                {
                    // Outside brackets an unrecognised character is a literal. It is recorded in
                    // generatedCharSet so that, with no-repeat on, later draws avoid it, but the
                    // literal itself is never filtered or checked for repeats.
                    characterList.AddLast(c);
                    generatedCharSet.Add(c);
                }
                else
                {
                    // c was a class code and its class is now in setCharSet, so one character is
                    // drawn from it below.
                    applyCharSet = true;
                }

                if (applyCharSet)
                {
                    // Filtering happens at each draw, after the set is built, so exclusions apply
                    // to class codes and bracket groups alike.
                    RemoveParameters(setCharSet, passwordConfiguration);
                    if (passwordConfiguration.NoRepeatingCharacters)
                    {
                        // Drops every character already emitted, literals included. For example,
                        // after 'ab' has been produced, a draw from a set of a, b and c can only
                        // give c.
                        setCharSet.Remove(generatedCharSet.ToString());
                    }

                    // Select random character from charset
                    char randomCharacter = GetRandomChar(passwordConfiguration.NoRepeatingCharacters, setCharSet);
                    // '\0' means the filtered set was empty. The whole password is abandoned
                    // instead of being returned short.
                    if (randomCharacter == '\0')
                    {
                        return string.Empty;
                    }
                    characterList.AddLast(randomCharacter);
                    generatedCharSet.Add(randomCharacter);
                }
            }

            // Reached when nothing produced output, for example an unclosed group such as '[ab',
            // which never draws.
            if (characterList.Count == 0)
            {
                return string.Empty;
            }

            // The linked list is copied into an array so Shuffle can swap by index.
            char[] password = new char[characterList.Count];
            characterList.CopyTo(password, 0);

            // Shuffling moves literals and drawn characters alike, so the order given by the
            // pattern is lost.
            if (passwordConfiguration.PatternShuffleCharacters)
            {
                Shuffle(password);
            }

            // The UTF-8 encode and decode turn the char array into a string; for ordinary
            // characters the text equals the array's contents.
            Encoding encoding = System.Text.Encoding.UTF8;
            byte[] passwordbytes = encoding.GetBytes(password);
            return encoding.GetString(passwordbytes, 0, passwordbytes.Length);
        }

        /// <summary>
        /// Translates the configuration's case mode into the generator's own enum; a value matching
        /// none of the five cases keeps MixedCase. Length, digits, custom characters and the
        /// more-pronounceable flag pass straight through, while exclusions and no-repeat are not
        /// passed.
        /// </summary>
        private static string GeneratePronounceablePassword(PasswordConfiguration passwordConfiguration)
        {
            Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.CaseMode caseMode = Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.CaseMode.MixedCase;
            switch (passwordConfiguration.PronounceableCaseMode)
            {
                case PronounceableCaseMode.LowerCase:
                    caseMode = Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.CaseMode.LowerCase;
                    break;
                case PronounceableCaseMode.UpperCase:
                    caseMode = Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.CaseMode.UpperCase;
                    break;
                case PronounceableCaseMode.MixedCase:
                    caseMode = Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.CaseMode.MixedCase;
                    break;
                case PronounceableCaseMode.RandomCase:
                    caseMode = Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.CaseMode.RandomCase;
                    break;
                case PronounceableCaseMode.RandomMixedCase:
                    caseMode = Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.CaseMode.RandomMixedCase;
                    break;
            }

            return Daldevel.RemoteDesktopManager.Business.Passwords.PronounceablePasswordGenerator.Generate(
                passwordConfiguration.Length,
                passwordConfiguration.IncludeDigits,
                passwordConfiguration.CustomCharacters,
                false,
                caseMode,
                passwordConfiguration.MorePronounceable);
        }

        /// <summary>
        /// RequiredChars chooses one of two paths. When it is non-zero, each enabled class first
        /// contributes its minimum count drawn from that class alone. Then Length minus
        /// RequiredChars filler characters come from the full BuildCharSet set, and the list is
        /// shuffled. When it is zero, Length characters are drawn straight from BuildCharSet, which
        /// falls back to AddDefaults if empty. Either path returns null when a draw meets an empty
        /// set.
        /// </summary>
        private static string GenerateSpecifiedSettingsPassword(PasswordConfiguration passwordConfiguration)
        {
            // SetCharSetFiltering resets this one object for each class; it is later replaced by
            // BuildCharSet's result for the filler step.
            PasswordCharSet charset = new PasswordCharSet();

            bool noRepeatingCharacters = passwordConfiguration.NoRepeatingCharacters;

            if (passwordConfiguration.RequiredChars != 0)
            {
                // Build the charset
                List<char> temporaryCharacterList = new List<char>();

                // The set is replaced by this class minus both exclusion lists. With no-repeat,
                // each draw also removes its pick, so a minimum larger than the filtered class
                // appends '\0' entries, which the check further down turns into null.
                if (passwordConfiguration.IncludeUpperCase)
                {
                    SetCharSetFiltering(PasswordCharSet.UpperChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.UpperCaseMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                if (passwordConfiguration.IncludeLowerCase)
                {
                    SetCharSetFiltering(PasswordCharSet.LowerChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.LowerCaseMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                // Classes are appended in this fixed order (upper, lower, digits, minus,
                // underline, space, special, brackets, high-ANSI, custom), so the list is grouped
                // by class until the shuffle.
                if (passwordConfiguration.IncludeDigits)
                {
                    SetCharSetFiltering(PasswordCharSet.DigitChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.DigitsMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                if (passwordConfiguration.IncludeMinus)
                {
                    SetCharSetFiltering(PasswordCharSet.MinusChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.MinusMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                if (passwordConfiguration.IncludeUnderline)
                {
                    SetCharSetFiltering(PasswordCharSet.UnderlineChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.UnderlineMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                if (passwordConfiguration.IncludeSpace)
                {
                    SetCharSetFiltering(PasswordCharSet.SpaceChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.SpaceMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                if (passwordConfiguration.IncludeSpecialChar)
                {
                    SetCharSetFiltering(PasswordCharSet.SpecialChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.SpecialCharMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                if (passwordConfiguration.IncludeBrackets)
                {
                    SetCharSetFiltering(PasswordCharSet.BracketChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.BracketsMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                if (passwordConfiguration.IncludeHighAnsi)
                {
                    SetCharSetFiltering(PasswordCharSet.HighAnsiChars, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.HighAnsiMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                // Custom characters act as one more class; a null or empty string skips them even
                // when CustomCharactersMin is above zero.
                if (!string.IsNullOrEmpty(passwordConfiguration.CustomCharacters))
                {
                    SetCharSetFiltering(passwordConfiguration.CustomCharacters, passwordConfiguration, charset);
                    for (int i = 0; i < passwordConfiguration.CustomCharactersMin; i++)
                    {
                        temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                    }
                }

                // The filler set is built fresh, so removals made during the per-class draws do
                // not carry over. With no-repeat, every required pick is removed from it
                // explicitly instead. Before that step, each class block started from its own
                // fresh set, so a character present in two blocks could be drawn twice.
                charset = passwordConfiguration.BuildCharSet();
                if (noRepeatingCharacters)
                {
                    charset.Remove(new string(temporaryCharacterList.ToArray()));
                }
                // The filler count is Length minus RequiredChars. If that is zero or negative the
                // loop does nothing and the password is only the required picks. For example,
                // UpperCaseMin 2 and DigitsMin 1 give 3 required picks; with Length 8 and
                // RequiredChars 3, 5 filler characters follow, for 8 in all.
                for (int i = 0; i < passwordConfiguration.Length - passwordConfiguration.RequiredChars; i++)
                {
                    temporaryCharacterList.Add(GetRandomChar(noRepeatingCharacters, charset));
                }

                // A class or filler set that ran out yields '\0'; as in the other path, null is returned.
                if (temporaryCharacterList.Contains('\0'))
                {
                    return null;
                }

                char[] temporaryPassword = temporaryCharacterList.ToArray();
                // Without this shuffle the password would start with its upper-case picks, then
                // its lower-case ones, and so on, followed by the filler.
                Shuffle(temporaryPassword);

                Encoding encoding = System.Text.Encoding.UTF8;
                byte[] tempPasswordbytes = encoding.GetBytes(temporaryPassword);
                return encoding.GetString(tempPasswordbytes, 0, tempPasswordbytes.Length);
            }
            else
            {
                // Without required counts there is no per-class step; the whole password is drawn
                // from one set.
                charset = passwordConfiguration.BuildCharSet();
                if (charset.IsEmpty)
                {
                    // A configuration with every class disabled still yields a password, drawn
                    // from AddDefaults' characters, instead of failing.
                    charset.AddDefaults();
                }

                char[] password = new char[passwordConfiguration.Length];
                for (int i = 0; i < passwordConfiguration.Length; i++)
                {
                    // With no-repeat each pick leaves the set, so a Length larger than the set's
                    // size returns null once the set is used up.
                    char randomChar = GetRandomChar(noRepeatingCharacters, charset);
                    if (randomChar == '\0')
                    {
                        return null;
                    }
                    password[i] = randomChar;
                }

                Encoding encoding = System.Text.Encoding.UTF8;
                byte[] passwordbytes = encoding.GetBytes(password);
                return encoding.GetString(passwordbytes, 0, passwordbytes.Length);
            }

        }

        /// <summary>
        /// Ignores the caller's configuration entirely. A fresh configuration with a fixed pattern
        /// and shuffling on is run through GeneratePattern, so exclusions and no-repeat take the
        /// new object's defaults. BuildExpandedPassword deletes each empty '{}' pair before the
        /// pattern is read.
        /// </summary>
        private static string GenerateStrongPassword()
        {
            PasswordConfiguration patternPasswordConfiguration = new PasswordConfiguration();
            patternPasswordConfiguration.PatternShuffleCharacters = true;
            patternPasswordConfiguration.Pattern = @"\w\w\w\w\w\d\d\d\d\p{}\p{}";
            patternPasswordConfiguration.Mode = PasswordGeneratorMode.Pattern;

            string password = GeneratePattern(patternPasswordConfiguration);
            return password;
        }

        /// <summary>
        /// Copies a PasswordComplexity's length and minimum counts into an existing configuration
        /// and switches it to SpecifiedSettings mode. A null on either side returns without
        /// changing anything. GenerateDefault calls it on a fresh configuration, but it is public
        /// and works on whatever object it is given.
        /// </summary>
        public static void SetSpecifiedSettings(PasswordComplexity complexity, PasswordConfiguration passwordConfiguration)
        {
            if (complexity == null || passwordConfiguration == null)
            {
                return;
            }

            // Use PasswordGeneratorMode.SpecifiedSettings
            passwordConfiguration.Mode = PasswordGeneratorMode.SpecifiedSettings;

            // Length
            passwordConfiguration.Length = complexity.Length;

            // Upper case letters
            if (complexity.MinimumUpperCaseCount > 0)
            {
                // Enabling a class and setting its minimum go together. A minimum of zero or less
                // disables the class and zeroes its count, so values left in the target
                // configuration are cleared.
                passwordConfiguration.IncludeUpperCase = true;
                passwordConfiguration.UpperCaseMin = complexity.MinimumUpperCaseCount;
            }
            else
            {
                passwordConfiguration.IncludeUpperCase = false;
                passwordConfiguration.UpperCaseMin = 0;
            }

            // Lower case letters
            if (complexity.MinimumLowerCaseCount > 0)
            {
                passwordConfiguration.IncludeLowerCase = true;
                passwordConfiguration.LowerCaseMin = complexity.MinimumLowerCaseCount;
            }
            else
            {
                passwordConfiguration.IncludeLowerCase = false;
                passwordConfiguration.LowerCaseMin = 0;
            }

            // Digits
            if (complexity.MinimumNumericCount > 0)
            {
                passwordConfiguration.IncludeDigits = true;
                passwordConfiguration.DigitsMin = complexity.MinimumNumericCount;
            }
            else
            {
                passwordConfiguration.IncludeDigits = false;
                passwordConfiguration.DigitsMin = 0;
            }

            // Symbol
            if (complexity.MinimumSymbolCount > 0)
            {
                // Each required symbol goes to one of four groups chosen by System.Random; Next(1,
                // 5) returns 1 to 4 because the upper bound is exclusive. Counts are incremented
                // from the configuration's current values, not reset first, and space and
                // high-ANSI are left as they are in this branch. For example, MinimumSymbolCount 3
                // with draws 2, 2, 4 adds 2 to UnderlineMin and 1 to BracketsMin.
                Random randomSymbolSelector = new Random();
                for (int addedSymbol = 0; addedSymbol < complexity.MinimumSymbolCount; addedSymbol++)
                {
                    int symbolSelector = randomSymbolSelector.Next(1, 5);
                    switch (symbolSelector)
                    {
                        case 1:     // {1} minus
                            passwordConfiguration.IncludeMinus = true;
                            passwordConfiguration.MinusMin++;
                            break;

                        case 2:     // {2} underline
                            passwordConfiguration.IncludeUnderline = true;
                            passwordConfiguration.UnderlineMin++;
                            break;

                        case 3:     // {3} special characters
                            passwordConfiguration.IncludeSpecialChar = true;
                            passwordConfiguration.SpecialCharMin++;
                            break;

                        case 4:     // {4} parenthesis
                            passwordConfiguration.IncludeBrackets = true;
                            passwordConfiguration.BracketsMin++;
                            break;
                    }
                }
            }
            else
            {
                // With no symbols required, all six symbol groups are switched off and zeroed,
                // space and high-ANSI included.
                passwordConfiguration.IncludeMinus = false;
                passwordConfiguration.IncludeUnderline = false;
                passwordConfiguration.IncludeSpace = false;
                passwordConfiguration.IncludeSpecialChar = false;
                passwordConfiguration.IncludeBrackets = false;
                passwordConfiguration.IncludeHighAnsi = false;

                passwordConfiguration.MinusMin = 0;
                passwordConfiguration.UnderlineMin = 0;
                passwordConfiguration.SpaceMin = 0;
                passwordConfiguration.SpecialCharMin = 0;
                passwordConfiguration.BracketsMin = 0;
                passwordConfiguration.HighAnsiMin = 0;
            }
        }

        /// <summary>
        /// Expand password using broken syntax with repeat count: abc{2}d will result with abccd after expansion.
        /// </summary>
        /// <param name="pattern">password</param>
        /// <returns>Expanded password.</returns>
        private static string BuildExpandedPassword(string pattern)
        {
            string password = pattern;
            while (true)
            {
                // Each pass handles the first '{' and the first '}' in the string. The loop ends
                // when there is no '{' or the first '}' comes before it, so in 'a}b{2}' nothing is
                // expanded. Expansion runs on the raw pattern, before escapes are read, so a
                // backslash does not protect a brace.
                int indexOpenBracket = password.IndexOf('{');
                int indexCloseBracket = password.IndexOf('}');

                if (indexOpenBracket < 0 || indexOpenBracket >= indexCloseBracket)
                {
                    break;
                }

                // The braces and their contents are removed before parsing, so a body that is
                // empty, non-numeric or negative simply disappears: 'x{}' becomes 'x'.
                string characterCountString = password.Substring(indexOpenBracket + 1, indexCloseBracket - indexOpenBracket - 1);
                password = password.Remove(indexOpenBracket, indexCloseBracket - indexOpenBracket + 1);

                // Parse number inside the brackets
                int characterCount;
                if (Int32.TryParse(characterCountString, out characterCount))
                {
                    // Braces at index 0 have no preceding character to repeat, so they are only
                    // removed.
                    if (indexOpenBracket >= 1)
                    {
                        if (characterCount == 0)
                        {
                            // Zero removes the character before the braces: 'ab{0}c' gives 'ac'.
                            password = password.Remove(indexOpenBracket - 1, 1);
                        }
                        else if (characterCount > 0)
                        {
                            // The preceding character is already there once, so count − 1 copies
                            // are inserted after it: 'ab{3}c' gives 'abbbc'. Only that single
                            // character is repeated, never a longer group.
                            password = password.Insert(indexOpenBracket, new string(password[indexOpenBracket - 1], characterCount - 1));
                        }
                    }
                }
            }
            return password;
        }

        /// <summary>
        /// This function determines the random character based on the list of possible characters.
        /// </summary>
        private static char GetRandomChar(bool remove, PasswordCharSet secureString)
        {
            // '\0' is returned when the set has no characters; every caller checks for it as the
            // sign that a draw failed.
            if (secureString.Size == 0)
            {
                return '\0';
            }

            // GetRandomInteger is never negative, so the remainder is a valid index from 0 to Size
            // − 1. For example, 1000 with Size 26 selects index 12.
            int randomValue = GetRandomInteger();
            randomValue %= secureString.Size;

            char character = secureString[(uint)randomValue];
            // Removing the pick from the caller's set is how no-repeat works: later draws from the
            // same set object cannot return it.
            if (remove)
            {
                bool removeResult = secureString.Remove(character);
            }

            return character;
        }

        private static int GetRandomInteger()
        {
            // Fills four bytes from RNGCryptoServiceProvider and joins them big-endian into an
            // int. Masking the first byte with 127 clears the sign bit, so the result runs from 0
            // to Int32.MaxValue. For example, bytes FF 00 00 01 give 0x7F000001. A new provider is
            // created and disposed on every call.
            byte[] randomBytes = new byte[4];
            using (RNGCryptoServiceProvider randomNumberGenerator = new RNGCryptoServiceProvider())
            {
                randomNumberGenerator.GetBytes(randomBytes);
            }
            return (randomBytes[0] & 127) << 24 | randomBytes[1] << 16 | randomBytes[2] << 8 | randomBytes[3];
        }

        /// <summary>
        /// Filters a draw set in place. Definitions.InvalidPasswordSymbols are always removed,
        /// look-alikes only when ExcludeLookAlike is set, then both exclusion strings. The Length
        /// checks read ExcludeCharacters and CustomExcludeCharacters directly, so both must be
        /// non-null.
        /// </summary>
        private static void RemoveParameters(PasswordCharSet setCharSet, PasswordConfiguration passwordConfiguration)
        {
            bool result = setCharSet.Remove(Definitions.InvalidPasswordSymbols);

            if (passwordConfiguration.ExcludeLookAlike)
            {
                result = setCharSet.Remove(Definitions.LookAlike);
            }

            if (passwordConfiguration.ExcludeCharacters.Length > 0)
            {
                setCharSet.Remove(passwordConfiguration.ExcludeCharacters);
            }

            if (passwordConfiguration.CustomExcludeCharacters.Length > 0)
            {
                bool result2 = setCharSet.Remove(passwordConfiguration.CustomExcludeCharacters);
            }
        }

        /// <summary>
        /// Replaces the set's contents with the given characters minus both exclusion strings.
        /// Unlike RemoveParameters it does not remove InvalidPasswordSymbols or look-alikes, so the
        /// per-class minimum picks are filtered only by the exclusion lists.
        /// </summary>
        private static void SetCharSetFiltering(string characters, PasswordConfiguration passwordConfiguration, PasswordCharSet charSet)
        {
            charSet.Clear();
            charSet.Add(characters);
            charSet.Remove(passwordConfiguration.ExcludeCharacters);
            charSet.Remove(passwordConfiguration.CustomExcludeCharacters);
        }

        /// <summary>
        /// Shuffles the characters in the array.
        /// </summary>
        /// <param name="chars">Characters array to shuffle.</param>
        private static void Shuffle(char[] chars)
        {
            // Arrays of zero or one element are left as they are.
            if (chars.Length <= 1)
                return;

            // Knuth-Durstenfeld shuffle modern algorithm
            for (int i = 0; i < chars.Length; i++)
            {
                // Each step picks an index from i to Length − 1 and swaps it into position i, so
                // position i is final after step i. For example, with Length 3 at i = 0, a value
                // of 7 gives 7 % 3 = 1 and swaps chars[0] with chars[1]. The last step has a range
                // of 1 and swaps an element with itself.
                int randomValue = GetRandomInteger();
                randomValue %= (chars.Length - i);
                char temp = chars[i];
                chars[i] = chars[i + randomValue];
                chars[i + randomValue] = temp;
            }
        }

        /// <summary>
        /// Spells a password as space-separated words, one per character, taken from
        /// BusinessResources. Returns false as soon as a character has no entry, leaving result
        /// empty instead of partly built. An empty password returns true with an empty result. A
        /// null password throws when enumerated.
        /// </summary>
        public static bool GetPhoneticRepresentationOfString(string password, out string result)
        {
            StringBuilder sb = new StringBuilder();

            result = string.Empty;

            foreach (var c in password)
            {
                // The separator goes before every word but the first, so 'aB' gives the word for
                // a, a space, then the word for B.
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }

                string crt;
                if (GetPhoneticRepresentationOfChar(c, out crt) == false)
                {
                    return false;
                }
                sb.Append(crt);
            }

            result = sb.ToString();

            return true;
        }

        /// <summary>
        /// Maps each printable ASCII character, from space through '~', to its resource string,
        /// with upper- and lower-case letters given separate entries. Anything else, such as
        /// accented letters or control characters, returns false with result empty.
        /// </summary>
        private static bool GetPhoneticRepresentationOfChar(Char p, out String result)
        {
            result = String.Empty;

            switch (p)
            {

                case 'a':
                    result = BusinessResources.Phonetic_a;
                    break;
                case 'A':
                    result = BusinessResources.Phonetic_ACaps;
                    break;
                case 'b':
                    result = BusinessResources.Phonetic_b;
                    break;
                case 'B':
                    result = BusinessResources.Phonetic_BCaps;
                    break;
                case 'c':
                    result = BusinessResources.Phonetic_c;
                    break;
                case 'C':
                    result = BusinessResources.Phonetic_CCaps;
                    break;
                case 'd':
                    result = BusinessResources.Phonetic_d;
                    break;
                case 'D':
                    result = BusinessResources.Phonetic_DCaps;
                    break;
                case 'e':
                    result = BusinessResources.Phonetic_e;
                    break;
                case 'E':
                    result = BusinessResources.Phonetic_ECaps;
                    break;
                case 'f':
                    result = BusinessResources.Phonetic_f;
                    break;
                case 'F':
                    result = BusinessResources.Phonetic_FCaps;
                    break;
                case 'g':
                    result = BusinessResources.Phonetic_g;
                    break;
                case 'G':
                    result = BusinessResources.Phonetic_GCaps;
                    break;
                case 'h':
                    result = BusinessResources.Phonetic_h;
                    break;
                case 'H':
                    result = BusinessResources.Phonetic_HCaps;
                    break;
                case 'i':
                    result = BusinessResources.Phonetic_i;
                    break;
                case 'I':
                    result = BusinessResources.Phonetic_ICaps;
                    break;
                case 'j':
                    result = BusinessResources.Phonetic_j;
                    break;
                case 'J':
                    result = BusinessResources.Phonetic_JCaps;
                    break;
                case 'k':
                    result = BusinessResources.Phonetic_k;
                    break;
                case 'K':
                    result = BusinessResources.Phonetic_KCaps;
                    break;
                case 'l':
                    result = BusinessResources.Phonetic_l;
                    break;
                case 'L':
                    result = BusinessResources.Phonetic_LCaps;
                    break;
                case 'm':
                    result = BusinessResources.Phonetic_m;
                    break;
                case 'M':
                    result = BusinessResources.Phonetic_MCaps;
                    break;
                case 'n':
                    result = BusinessResources.Phonetic_n;
                    break;
                case 'N':
                    result = BusinessResources.Phonetic_NCaps;
                    break;
                case 'o':
                    result = BusinessResources.Phonetic_o;
                    break;
                case 'O':
                    result = BusinessResources.Phonetic_OCaps;
                    break;
                case 'p':
                    result = BusinessResources.Phonetic_p;
                    break;
                case 'P':
                    result = BusinessResources.Phonetic_PCaps;
                    break;
                case 'q':
                    result = BusinessResources.Phonetic_q;
                    break;
                case 'Q':
                    result = BusinessResources.Phonetic_QCaps;
                    break;
                case 'r':
                    result = BusinessResources.Phonetic_r;
                    break;
                case 'R':
                    result = BusinessResources.Phonetic_RCaps;
                    break;
                case 's':
                    result = BusinessResources.Phonetic_s;
                    break;
                case 'S':
                    result = BusinessResources.Phonetic_SCaps;
                    break;
                case 't':
                    result = BusinessResources.Phonetic_t;
                    break;
                case 'T':
                    result = BusinessResources.Phonetic_TCaps;
                    break;
                case 'u':
                    result = BusinessResources.Phonetic_u;
                    break;
                case 'U':
                    result = BusinessResources.Phonetic_UCaps;
                    break;
                case 'v':
                    result = BusinessResources.Phonetic_v;
                    break;
                case 'V':
                    result = BusinessResources.Phonetic_VCaps;
                    break;
                case 'w':
                    result = BusinessResources.Phonetic_w;
                    break;
                case 'W':
                    result = BusinessResources.Phonetic_WCaps;
                    break;
                case 'x':
                    result = BusinessResources.Phonetic_x;
                    break;
                case 'X':
                    result = BusinessResources.Phonetic_XCaps;
                    break;
                case 'y':
                    result = BusinessResources.Phonetic_y;
                    break;
                case 'Y':
                    result = BusinessResources.Phonetic_YCaps;
                    break;
                case 'z':
                    result = BusinessResources.Phonetic_z;
                    break;
                case 'Z':
                    result = BusinessResources.Phonetic_ZCaps;
                    break;
                case '0':
                    result = BusinessResources.Phonetic_0;
                    break;
                case '1':
                    result = BusinessResources.Phonetic_1;
                    break;
                case '2':
                    result = BusinessResources.Phonetic_2;
                    break;
                case '3':
                    result = BusinessResources.Phonetic_3;
                    break;
                case '4':
                    result = BusinessResources.Phonetic_4;
                    break;
                case '5':
                    result = BusinessResources.Phonetic_5;
                    break;
                case '6':
                    result = BusinessResources.Phonetic_6;
                    break;
                case '7':
                    result = BusinessResources.Phonetic_7;
                    break;
                case '8':
                    result = BusinessResources.Phonetic_8;
                    break;
                case '9':
                    result = BusinessResources.Phonetic_9;
                    break;
                case ' ':
                    result = BusinessResources.Phonetic_Space;
                    break;
                case '!':
                    result = BusinessResources.Phonetic_ExclamationMark;
                    break;
                case '"':
                    result = BusinessResources.Phonetic_QuotationMark;
                    break;
                case '#':
                    result = BusinessResources.Phonetic_Pound;
                    break;
                case '$':
                    result = BusinessResources.Phonetic_Dollar;
                    break;
                case '%':
                    result = BusinessResources.Phonetic_Percent;
                    break;
                case '&':
                    result = BusinessResources.Phonetic_Ampersand;
                    break;
                case '\'':
                    result = BusinessResources.Phonetic_Apostrophe;
                    break;
                case '(':
                    result = BusinessResources.Phonetic_LeftParenthesis;
                    break;
                case ')':
                    result = BusinessResources.Phonetic_RightParenthesis;
                    break;
                case '*':
                    result = BusinessResources.Phonetic_Asterisk;
                    break;
                case '+':
                    result = BusinessResources.Phonetic_Plus;
                    break;
                case ',':
                    result = BusinessResources.Phonetic_Comma;
                    break;
                case '-':
                    result = BusinessResources.Phonetic_Hyphen;
                    break;
                case '.':
                    result = BusinessResources.Phonetic_Period;
                    break;
                case '/':
                    result = BusinessResources.Phonetic_Slash;
                    break;
                case ':':
                    result = BusinessResources.Phonetic_Colon;
                    break;
                case ';':
                    result = BusinessResources.Phonetic_SemiColon;
                    break;
                case '<':
                    result = BusinessResources.Phonetic_LessThan;
                    break;
                case '=':
                    result = BusinessResources.Phonetic_Equals;
                    break;
                case '>':
                    result = BusinessResources.Phonetic_GreaterThan;
                    break;
                case '?':
                    result = BusinessResources.Phonetic_QuestionMark;
                    break;
                case '@':
                    result = BusinessResources.Phonetic_At;
                    break;
                case '[':
                    result = BusinessResources.Phonetic_LeftSquareBracket;
                    break;
                case '\\':
                    result = BusinessResources.Phonetic_Backslash;
                    break;
                case ']':
                    result = BusinessResources.Phonetic_RightSquareBraquet;
                    break;
                case '^':
                    result = BusinessResources.Phonetic_Caret;
                    break;
                case '_':
                    result = BusinessResources.Phonetic_Underscore;
                    break;
                case '`':
                    result = BusinessResources.Phonetic_GraveAccent;
                    break;
                case '{':
                    result = BusinessResources.Phonetic_LeftCurlyBrace;
                    break;
                case '|':
                    result = BusinessResources.Phonetic_VerticalBar;
                    break;
                case '}':
                    result = BusinessResources.Phonetic_RightCurlyBrace;
                    break;
                case '~':
                    result = BusinessResources.Phonetic_Tilde;
                    break;
                // A character outside the table ends the lookup with false; result stays
                // String.Empty as set at the top.
                default:
                    return false;
            }
            return true;
        }
    }
}
