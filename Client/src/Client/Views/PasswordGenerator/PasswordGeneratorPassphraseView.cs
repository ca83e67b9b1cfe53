/*
 * Edits passphrase settings: length, word separator, capitalization, appended number and
 * dictionary. The constructor builds the widgets from the UI definition, localizes them and loads
 * the given configuration. Saving copies the widgets back and marks the configuration as
 * Passphrase mode. The three choices are enum values held in combo boxes: PopulateLocalized fills
 * them and GetSelectedValue reads them back.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Gtk;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorPassphraseView : PasswordGeneratorModeView
    {
        #region UI

        /// <summary>
        /// Written to PassphraseLength, not to the Length field the other mode views use.
        /// </summary>
        [UI] readonly SpinButton spinPasswordLength = null;

        [UI] readonly Entry txtWordSeparator = null;

        [UI] readonly ComboBox cbCapitalizeFirstLetter = null;

        [UI] readonly ComboBox cbAppendNumber = null;

        [UI] readonly ComboBox cbDictionary = null;

        #endregion

        public PasswordGeneratorPassphraseView(Daldevel.RemoteDesktopManager.Business.PasswordConfiguration passwordConfiguration) : this(passwordConfiguration, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Wraps the builder's "PasswordGeneratorPassphraseView" object as this grid; Autoconnect
        /// must run before any field is read.
        /// </summary>
        PasswordGeneratorPassphraseView(Daldevel.RemoteDesktopManager.Business.PasswordConfiguration passwordConfiguration, Builder builder) : base(builder.GetRawOwnedObject("PasswordGeneratorPassphraseView"))
        {
            builder.Autoconnect(this);

            this.Translate();

            LoadPasswordConfigurationIntoView(passwordConfiguration);
        }
        
        public override void SaveToPasswordConfiguration(Daldevel.RemoteDesktopManager.Business.PasswordConfiguration newConfiguration)
        {
            newConfiguration.PassphraseLength = spinPasswordLength.ValueAsInt;
            // The separator is stored exactly as typed, so an empty entry saves an empty
            // separator.
            newConfiguration.WordSeperator = txtWordSeparator.Buffer.Text;
            // Each combo's current selection is read back as its enum type.
            newConfiguration.PassphraseCapitalizeFirstLetter = cbCapitalizeFirstLetter.GetSelectedValue<PassphraseCapitalizeFirstLetter>(-1);
            newConfiguration.PassphraseAppendNumber = cbAppendNumber.GetSelectedValue<PassphraseAppendNumber>(-1);
            newConfiguration.PassphraseDictionary = cbDictionary.GetSelectedValue<PassphraseDictionary>(-1);
            newConfiguration.Mode = PasswordGeneratorMode.Passphrase;
        }

        /// <summary>
        /// Each combo is filled on every load with its enum's localized entries, given the
        /// configuration's current value.
        /// </summary>
        public override void LoadPasswordConfigurationIntoView(Daldevel.RemoteDesktopManager.Business.PasswordConfiguration passwordConfiguration)
        {
            spinPasswordLength.Value = passwordConfiguration.PassphraseLength;
            txtWordSeparator.Buffer.Text = passwordConfiguration.WordSeperator;
            cbCapitalizeFirstLetter.PopulateLocalized(passwordConfiguration.PassphraseCapitalizeFirstLetter);
            cbAppendNumber.PopulateLocalized(passwordConfiguration.PassphraseAppendNumber);
            cbDictionary.PopulateLocalized(passwordConfiguration.PassphraseDictionary);
        }

    }
}
