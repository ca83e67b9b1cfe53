/*
 * Pronounceable mode panel for the password generator. It maps length, case mode, digits, the
 * more-pronounceable flag and extra characters to and from a PasswordConfiguration, and Save also
 * sets the Pronounceable mode. The case mode combo is filled during load, not in the constructor,
 * so it stays empty until LoadPasswordConfigurationIntoView runs.
 */
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorPronounceableView : PasswordGeneratorModeView
    {
        #region Widgets
        
        [UI] private readonly SpinButton spinPasswordLength;
        [UI] private readonly ComboBox cbCaseMode;
        [UI] private readonly CheckButton chkDigits;
        [UI] private readonly CheckButton chkMorePronounceable;
        [UI] private readonly Entry txtIncludeChars;
        [UI] private readonly ListStore caseModeStore;
        
        #endregion
        
        #region Constructors
        
        public PasswordGeneratorPronounceableView(PasswordConfiguration passwordConfiguration)
            : this(passwordConfiguration, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordGeneratorPronounceableView(PasswordConfiguration passwordConfiguration, Builder builder)
            : base(builder.GetRawOwnedObject("PasswordGeneratorPronounceableView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
        }
        
        #endregion

        /// <summary>
        /// Column 1 of the store holds the enum value. With no active row it falls back to
        /// CapitalizeFirst.
        /// </summary>
        private PronounceableCaseMode SelectedCaseMode
        {
            get
            {
                if (cbCaseMode.GetActiveIter(out TreeIter iter))
                    return (PronounceableCaseMode)caseModeStore.GetValue(iter, 1);

                return PronounceableCaseMode.CapitalizeFirst;
            }
        }
        
        #region Abstract class

        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            // The spin value is taken as a whole number.
            newConfiguration.Length = spinPasswordLength.ValueAsInt;
            newConfiguration.PronounceableCaseMode = SelectedCaseMode;
            newConfiguration.IncludeDigits = chkDigits.Active;
            newConfiguration.MorePronounceable = chkMorePronounceable.Active;
            newConfiguration.CustomCharacters = txtIncludeChars.Text;
            newConfiguration.Mode = PasswordGeneratorMode.Pronounceable;
        }

        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            // Appends each case mode as localized text (column 0) with its value (column 1), and
            // activates the row that matches the saved mode while the store is being built.
            EnumHelper.EachLocalizedValue<PronounceableCaseMode>((mode, value) =>
            {
                var iter = caseModeStore.AppendValues(value, mode);

                if (mode == passwordConfiguration.PronounceableCaseMode)
                {
                    cbCaseMode.SetActiveIter(iter);
                }
            });
            spinPasswordLength.Value = passwordConfiguration.Length;
            chkDigits.Active = passwordConfiguration.IncludeDigits;
            chkMorePronounceable.Active = passwordConfiguration.MorePronounceable;
            // Extra characters are copied as typed, with no filtering here.
            txtIncludeChars.Text = passwordConfiguration.CustomCharacters;
        }
        
        #endregion
    }
}
