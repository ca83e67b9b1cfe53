using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The password generator's own settings, saved with the options (Option.PasswordGenerator): the Default template
    /// the generator edits, plus the recently used patterns its pattern list offers.
    /// </summary>
    [Serializable]
    public class PasswordGeneratorSettings : PasswordConfiguration
    {
        /// <summary>The Default mode follows the built-in generator's own complexity, which the generator's fields edit.</summary>
        public PasswordGeneratorSettings()
        {
            Complexity = new PasswordComplexity { ID = DefaultPasswordGenerator.PasswordComplexityName };
        }

        /// <summary>The recent patterns, oldest first; at most SELROVIAPasswordPatternMaxItem of them are kept.</summary>
        public List<string> SELROVIAPatterns { get; set; } = new List<string>();

        [XmlIgnore]
        public string[] SELROVIAPatternArray => SELROVIAPatterns.ToArray();

        /// <summary>Moves the pattern to the end of the recent list (newest), dropping the oldest beyond the maximum.</summary>
        public void AddSELROVIAPattern(string pattern)
        {
            SELROVIAPatterns.Remove(pattern);
            SELROVIAPatterns.Add(pattern);
            int max = OptionManager.Options.SELROVIAPasswordPatternMaxItem;
            if (max > 0 && SELROVIAPatterns.Count > max)
                SELROVIAPatterns.RemoveRange(0, SELROVIAPatterns.Count - max);
        }
    }
}
