/*
 * Edits the strong password option that excludes ambiguous characters, and writes it back with the
 * mode set to Strong.
 */
using Gtk;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorStrongView : PasswordGeneratorModeView
    {
        [UI] private readonly CheckButton chkExcludeAmbiguousCharacters;

        public PasswordGeneratorStrongView(PasswordConfiguration passwordConfiguration)
            : this(passwordConfiguration, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordGeneratorStrongView(PasswordConfiguration passwordConfiguration, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(PasswordGeneratorStrongView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            // The tooltip appends the literal set of characters the option refers to after the
            // localized label.
            chkExcludeAmbiguousCharacters.TooltipText = UIResources.lblExcludeAmbiguousCharacters + ": O0l1I|,.;:";
            LoadPasswordConfigurationIntoView(passwordConfiguration);
        }

        /// <summary>
        /// Only the flag and the mode are written. Every other field of newConfiguration keeps its
        /// existing value.
        /// </summary>
        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            newConfiguration.ExcludeAmbiguousCharacters = chkExcludeAmbiguousCharacters.Active;
            newConfiguration.Mode = PasswordGeneratorMode.Strong;
        }

        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            chkExcludeAmbiguousCharacters.Active = passwordConfiguration.ExcludeAmbiguousCharacters;
        }
    }
}
