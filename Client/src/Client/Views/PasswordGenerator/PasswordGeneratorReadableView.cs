/*
 * Edits the readable password settings, the syllable, numeric and symbol counts, and writes them
 * back with the mode set to Readable.
 */
using System;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorReadableView : PasswordGeneratorModeView
    {
        [Builder.Object] private readonly SpinButton spinSyllables;
        [Builder.Object] private readonly SpinButton spinNumeric;
        [Builder.Object] private readonly SpinButton spinSymbols;

        public PasswordGeneratorReadableView(PasswordConfiguration passwordConfiguration)
            : this(passwordConfiguration, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordGeneratorReadableView(PasswordConfiguration passwordConfiguration, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(PasswordGeneratorReadableView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            LoadPasswordConfigurationIntoView(passwordConfiguration);
        }

        /// <summary>
        /// Each count is taken as an integer from its spin button. Other fields of the
        /// configuration are left untouched.
        /// </summary>
        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            newConfiguration.Syllables = spinSyllables.ValueAsInt;
            newConfiguration.Numerics = spinNumeric.ValueAsInt;
            newConfiguration.Symbols = spinSymbols.ValueAsInt;
            newConfiguration.Mode = PasswordGeneratorMode.Readable;
        }

        /// <summary>
        /// Counts are copied into the spin buttons, which are the same values
        /// SaveToPasswordConfiguration reads back.
        /// </summary>
        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            spinSyllables.Value = passwordConfiguration.Syllables;
            spinNumeric.Value = passwordConfiguration.Numerics;
            spinSymbols.Value = passwordConfiguration.Symbols;
        }
    }
}
