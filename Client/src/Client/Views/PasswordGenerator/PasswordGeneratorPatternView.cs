/*
 * Edits pattern-based generation: a pattern typed or chosen from a list, whether to shuffle the
 * generated characters, and the ambiguity option. The constructor builds and localizes the
 * widgets, sets the info button's icon and the tooltip, and fills the pattern list from the
 * application options. Only then does it load the given configuration. Saving takes the combo's
 * entry text and marks the configuration as Pattern mode. The info button opens a help page.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorPatternView : PasswordGeneratorModeView
    {
        [UI] readonly ComboBox cbPattern = null;

        [UI] readonly Entry txtPattern = null;

        /// <summary>
        /// Model behind cbPattern's drop-down list; LoadSelroviaPatterns fills it.
        /// </summary>
        [UI] readonly ListStore patternStore = null;

        [UI] readonly CheckButton chkShuffleCharacters = null;

        [UI] readonly Button butPatternInfo = null;

        [UI] readonly Image imgPatternInfo = null;

        [UI] readonly CheckButton chkExcludeAmbiguousCharacters = null;

        public PasswordGeneratorPatternView(PasswordConfiguration passwordConfiguration) : this(passwordConfiguration, BuilderHelper.CreateBuilder()) { }

        PasswordGeneratorPatternView(PasswordConfiguration passwordConfiguration, Builder builder) : base(builder.GetRawOwnedObject("PasswordGeneratorPatternView"))
        {
            builder.Autoconnect(this);

            this.Translate();

            // Small information icon, converted to a Pixbuf for the info button's image.
            imgPatternInfo.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.Information, ImagePaletteType.PaletteClassic).ToPixbuf();
            chkExcludeAmbiguousCharacters.TooltipText = $"{UIResources.lblExcludeAmbiguousCharacters}: O0l1I|,.;:";

            LoadSelroviaPatterns();

            LoadPasswordConfigurationIntoView(passwordConfiguration);
        }

        /// <summary>
        /// Clearing first lets the method be called again: a second call replaces the list instead
        /// of adding the patterns twice.
        /// </summary>
        public void LoadSelroviaPatterns()
        {
            patternStore.Clear();

            if (OptionManager.Options.PasswordGenerator.SELROVIAPatternArray.Length > 0)
            {
                foreach (var pattern in OptionManager.Options.PasswordGenerator.SELROVIAPatternArray)
                    patternStore.AppendValues(pattern);
            }
        }

        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            // Reads the combo's entry text, so a pattern typed by hand is saved just like one
            // picked from the list.
            newConfiguration.Pattern = cbPattern.Entry.Text;
            newConfiguration.PatternShuffleCharacters = chkShuffleCharacters.Active;
            newConfiguration.ExcludeAmbiguousCharacters = chkExcludeAmbiguousCharacters.Active;
            newConfiguration.Mode = PasswordGeneratorMode.Pattern;
        }

        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            cbPattern.Entry.Text = passwordConfiguration.Pattern;
            chkShuffleCharacters.Active = passwordConfiguration.PatternShuffleCharacters;
            chkExcludeAmbiguousCharacters.Active = passwordConfiguration.ExcludeAmbiguousCharacters;
        }

        /// <summary>
        /// Opens the pattern help page through TrackingManager, tagged with its help campaign.
        /// </summary>
        void OnPatternInfo(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://redirection.example/password-generator-use-a-pattern", TrackingManager.CampaignHelp);
        }
    }

}
