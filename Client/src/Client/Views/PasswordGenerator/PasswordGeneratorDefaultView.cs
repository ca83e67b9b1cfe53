/*
 * Edits the default password generator settings, where the user sets a minimum length and a
 * minimum count per character class instead of ticking classes on and off. The constructor builds
 * the widgets, localizes them, sets the ambiguity tooltip and loads the given configuration.
 * Saving writes each count both to the configuration's flat fields and to its Complexity object,
 * and derives each class's include flag from whether its count is above zero.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorDefaultView : PasswordGeneratorModeView
    {
        [UI] readonly SpinButton spinMinimumLength = null;

        [UI] readonly SpinButton spinMinimumLowercase = null;

        [UI] readonly SpinButton spinMinimumUppercase = null;

        [UI] readonly SpinButton spinMinimumNumeric = null;

        [UI] readonly SpinButton spinMinimumSymbol = null;

        [UI] readonly CheckButton chkExcludeAmbiguousCharacters = null;

        public PasswordGeneratorDefaultView(PasswordConfiguration passwordConfiguration) : this(passwordConfiguration, BuilderHelper.CreateBuilder()) { }

        PasswordGeneratorDefaultView(PasswordConfiguration passwordConfiguration, Builder builder) : base(builder.GetRawOwnedObject("PasswordGeneratorDefaultView"))
        {
            // Populates the [UI] fields; it must run before any field is read.
            builder.Autoconnect(this);

            this.Translate();

            chkExcludeAmbiguousCharacters.TooltipText = $"{UIResources.lblExcludeAmbiguousCharacters}: O0l1I|,.;:";

            LoadPasswordConfigurationIntoView(passwordConfiguration);
        }

        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            // A configuration may have no Complexity; one is created so the chained assignments
            // below have an object to write to.
            if (newConfiguration.Complexity == null) 
                newConfiguration.Complexity = new PasswordComplexity();

            // Chained assignment: the spin value goes to Complexity first, then the same value to
            // the flat field, so both match after a save.
            newConfiguration.Length = newConfiguration.Complexity.MinimumLengthCount = spinMinimumLength.ValueAsInt;
            newConfiguration.LowerCaseMin = newConfiguration.Complexity.MinimumLowerCaseCount = spinMinimumLowercase.ValueAsInt;
            newConfiguration.UpperCaseMin = newConfiguration.Complexity.MinimumUpperCaseCount = spinMinimumUppercase.ValueAsInt;
            newConfiguration.DigitsMin = newConfiguration.Complexity.MinimumNumericCount = spinMinimumNumeric.ValueAsInt;
            newConfiguration.SpecialCharMin = newConfiguration.Complexity.MinimumSymbolCount = spinMinimumSymbol.ValueAsInt;

            // Include flags follow the counts: 0 turns a class off, e.g. 0 symbols gives
            // IncludeSpecialChar false, while 2 gives true.
            newConfiguration.IncludeLowerCase = spinMinimumLowercase.ValueAsInt > 0;
            newConfiguration.IncludeUpperCase = spinMinimumUppercase.ValueAsInt > 0;
            newConfiguration.IncludeDigits = this.spinMinimumNumeric.ValueAsInt > 0;
            newConfiguration.IncludeSpecialChar = this.spinMinimumSymbol.ValueAsInt > 0;
            newConfiguration.ExcludeAmbiguousCharacters = chkExcludeAmbiguousCharacters.Active;
            newConfiguration.Mode = PasswordGeneratorMode.Default;
        }

        /// <summary>
        /// Reads the flat fields rather than Complexity; after a save by this view the two hold the
        /// same values.
        /// </summary>
        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            spinMinimumLowercase.Value = passwordConfiguration.LowerCaseMin;
            spinMinimumUppercase.Value = passwordConfiguration.UpperCaseMin;
            spinMinimumNumeric.Value = passwordConfiguration.DigitsMin;
            spinMinimumSymbol.Value = passwordConfiguration.SpecialCharMin;
            spinMinimumLength.Value = passwordConfiguration.Length;
            chkExcludeAmbiguousCharacters.Active = passwordConfiguration.ExcludeAmbiguousCharacters;
        }
    }
}
