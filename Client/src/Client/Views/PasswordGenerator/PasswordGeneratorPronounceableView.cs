/*
 * Edits the pronounceable password settings: length, case mode, digits, a more-pronounceable flag
 * and extra characters. The constructor loads a configuration into the widgets.
 * SaveToPasswordConfiguration writes the widget values back and marks the mode as Pronounceable.
 */
using System;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorPronounceableView : PasswordGeneratorModeView
    {
        [Builder.Object] private readonly SpinButton spinPasswordLength;
        [Builder.Object] private readonly ComboBox cbCaseMode;
        [Builder.Object] private readonly CheckButton chkDigits;
        [Builder.Object] private readonly CheckButton chkMorePronounceable;
        [Builder.Object] private readonly Entry txtIncludeChars;
        [Builder.Object] private readonly ListStore caseModeStore;

        public PasswordGeneratorPronounceableView(PasswordConfiguration passwordConfiguration)
            : this(passwordConfiguration, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordGeneratorPronounceableView(PasswordConfiguration passwordConfiguration, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(PasswordGeneratorPronounceableView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            LoadPasswordConfigurationIntoView(passwordConfiguration);
        }

        /// <summary>
        /// Column 1 of the case store holds the enum value and column 0 its localized text. With no
        /// active entry the mode falls back to None.
        /// </summary>
        private PronounceableCaseMode SelectedCaseMode => cbCaseMode.GetActiveIter(out var iter)
            ? (PronounceableCaseMode) caseModeStore.GetValue(iter, 1)
            : PronounceableCaseMode.None;

        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            // Values are copied as they stand in the widgets, so the length is whatever integer
            // the spin button holds.
            newConfiguration.Length = spinPasswordLength.ValueAsInt;
            newConfiguration.PronounceableCaseMode = SelectedCaseMode;
            newConfiguration.IncludeDigits = chkDigits.Active;
            newConfiguration.MorePronounceable = chkMorePronounceable.Active;
            newConfiguration.CustomCharacters = txtIncludeChars.Text;
            newConfiguration.Mode = PasswordGeneratorMode.Pronounceable;
        }

        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            // Each localized case mode is appended to the store, and the entry equal to the
            // configured mode becomes the active one.
            EnumHelper.EachLocalizedValue<PronounceableCaseMode>((mode, value) =>
            {
                var iter = caseModeStore.AppendValues(value, mode);
                if (mode == passwordConfiguration.PronounceableCaseMode)
                {
                    cbCaseMode.SetActiveIter(iter);
                }
            });

            // The remaining widgets are filled straight from the configuration.
            spinPasswordLength.Value = passwordConfiguration.Length;
            chkDigits.Active = passwordConfiguration.IncludeDigits;
            chkMorePronounceable.Active = passwordConfiguration.MorePronounceable;
            txtIncludeChars.Text = passwordConfiguration.CustomCharacters;
        }
    }
}
