/*
 * Readable mode panel for the password generator. It maps the syllable, numeric and symbol counts
 * between three spin buttons and a PasswordConfiguration, and Save also marks the configuration as
 * Readable mode.
 */
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorReadableView : PasswordGeneratorModeView
    {   
        #region Widgets
        
        [UI] private readonly SpinButton spinSyllables;
        [UI] private readonly SpinButton spinNumeric;
        [UI] private readonly SpinButton spinSymbols;

        #endregion
        
        #region Constructors
        
        public PasswordGeneratorReadableView(PasswordConfiguration passwordConfiguration) 
            : this(passwordConfiguration, BuilderHelper.CreateBuilder())
        {
        }
        
        private PasswordGeneratorReadableView(PasswordConfiguration passwordConfiguration, Builder builder) 
            : base(builder.GetRawOwnedObject("PasswordGeneratorReadableView"))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
        }
        
        #endregion
        
        #region Abstract methods
        
        /// <summary>
        /// Each count is read as a whole number, within the limits the spin buttons allow.
        /// </summary>
        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            newConfiguration.Syllables = spinSyllables.ValueAsInt;
            newConfiguration.Numerics = spinNumeric.ValueAsInt;
            newConfiguration.Symbols = spinSymbols.ValueAsInt;
            newConfiguration.Mode = PasswordGeneratorMode.Readable;
        }

        /// <summary>
        /// Loads the three counts straight into the spin buttons, which hold their own limits.
        /// </summary>
        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            spinSyllables.Value = passwordConfiguration.Syllables;
            spinNumeric.Value = passwordConfiguration.Numerics;
            spinSymbols.Value = passwordConfiguration.Symbols;
        }
        
        #endregion
    }
}
