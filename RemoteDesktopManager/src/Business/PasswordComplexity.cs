/*
 * Sets the minimum count of each character kind and the overall minimum length that a password
 * must meet, and turns them into a generator configuration. Length derives a target length from
 * these minimums. IsDefaultComplexity tells whether the settings match the default generator's.
 * Copy and Clone give independent instances.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [ValidateSerializationAttribute]
    [System.Xml.Serialization.XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class PasswordComplexity
    {
        /// <summary>
        /// Every minimum starts at zero and each string at empty, matching the DefaultValue
        /// attributes, so an unchanged value is left out of the XML.
        /// </summary>
        public PasswordComplexity()
        {
            this.MinimumLowerCaseCount = 0;
            this.MinimumUpperCaseCount = 0;
            this.MinimumNumericCount = 0;
            this.MinimumSymbolCount = 0;
            this.MinimumLengthCount = 0;
            this.Name = string.Empty;
            this.ID = string.Empty;
        }

        [System.ComponentModel.DefaultValue("")]
        [System.Xml.Serialization.XmlAttribute]
        public string ID { get; set; }

        /// <summary>
        /// Sums the four per-kind minimums, raises the sum to MinimumLengthCount when that is
        /// larger, and falls back to 8 when the result is zero. For example, 2 lower, 1 digit and 1
        /// symbol with a minimum length of 10 give 10. The same counts with a minimum length of 3
        /// give 4.
        /// </summary>
        public int Length
        {
            get
            {
                int codeLen = this.MinimumLowerCaseCount + this.MinimumNumericCount + this.MinimumSymbolCount + this.MinimumUpperCaseCount;

                if (codeLen < this.MinimumLengthCount)
                    codeLen = this.MinimumLengthCount;

                if (codeLen == 0)
                    return 8;

                return codeLen; 
            }
        }

        /// <summary>
        /// True when the complexity sets no minimum and no validation, so it asks nothing of a password.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsEmpty => this.MinimumLengthCount == 0 && this.MinimumLowerCaseCount == 0 && this.MinimumNumericCount == 0
            && this.MinimumSymbolCount == 0 && this.MinimumUpperCaseCount == 0 && this.Validation == default;

        [System.ComponentModel.DefaultValue(0)]
        public int MinimumLengthCount { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int MinimumLowerCaseCount { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int MinimumNumericCount { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int MinimumSymbolCount { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int MinimumUpperCaseCount { get; set; }

        [System.ComponentModel.DefaultValue("")]
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public PasswordComplexityValidation Validation { get; set; }

        /// <summary>
        /// Builds a new instance and copies all eight settable properties one at a time, giving the
        /// same values as Clone.
        /// </summary>
        public PasswordComplexity Copy()
        {
            var pwd = new PasswordComplexity();
            pwd.MinimumLengthCount = this.MinimumLengthCount;
            pwd.MinimumLowerCaseCount = this.MinimumLowerCaseCount;
            pwd.MinimumUpperCaseCount = this.MinimumUpperCaseCount;
            pwd.MinimumNumericCount = this.MinimumNumericCount;
            pwd.MinimumSymbolCount = this.MinimumSymbolCount;
            pwd.Name = this.Name;
            pwd.ID = this.ID;
            pwd.Validation = this.Validation;

            return pwd;
        }

        /// <summary>
        /// An empty ID counts as default whatever the minimums are. The default generator's ID
        /// counts only while every minimum is zero or less. Any other ID never counts. Validation
        /// is not checked.
        /// </summary>
        public bool IsDefaultComplexity()
        {
            if (string.IsNullOrEmpty(this.ID))
                return true;

            if (this.ID == DefaultPasswordGenerator.PasswordComplexityName)
                return this.MinimumLengthCount <= 0
                    && this.MinimumLowerCaseCount <= 0
                    && this.MinimumNumericCount <= 0
                    && this.MinimumSymbolCount <= 0
                    && this.MinimumUpperCaseCount <= 0;

            return false;
        }

        /// <summary>
        /// Maps each minimum to its Include flag and count, turning a character kind on only when
        /// its minimum is above zero. Length takes MinimumLengthCount as it is, not the Length
        /// property, so it can be 0 here where Length would give 8.
        /// </summary>
        public PasswordConfiguration ToPasswordConfiguration()
        {
            return new PasswordConfiguration()
            {
                Mode = PasswordGeneratorMode.Default,
                ID = this.ID,
                Name = this.Name,
                Length = this.MinimumLengthCount,

                IncludeLowerCase = MinimumLowerCaseCount > 0,
                LowerCaseMin = this.MinimumLowerCaseCount,

                IncludeUpperCase = MinimumUpperCaseCount > 0,
                UpperCaseMin = this.MinimumUpperCaseCount,

                IncludeDigits = MinimumNumericCount > 0,
                DigitsMin = this.MinimumNumericCount,

                IncludeSpecialChar = MinimumSymbolCount > 0,
                SpecialCharMin =this.MinimumSymbolCount,
            };
        }

        /// <summary>
        /// A copy to change without touching this one (every member is a value or a string).
        /// </summary>
        public PasswordComplexity Clone()
        {
            return (PasswordComplexity)this.MemberwiseClone();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
