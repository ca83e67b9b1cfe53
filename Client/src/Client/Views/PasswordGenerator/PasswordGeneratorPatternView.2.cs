/*
 * Pattern mode panel for the password generator. It offers the stored SELROVIA patterns in an
 * editable combo box and maps the pattern text and the shuffle flag to and from a
 * PasswordConfiguration. Save also stamps the configuration with the Pattern mode. A help button
 * opens a window that explains the pattern syntax.
 */
using System;
using Gtk;
using Client.Helpers;
using Client.Windows.PasswordGenerator;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorPatternView : PasswordGeneratorModeView
    {
        #region Widgets

        [UI] private readonly ComboBox cbPattern;
        [UI] private readonly Entry txtPattern;
        [UI] private readonly ListStore patternStore;
        [UI] private readonly CheckButton chkShuffleCharacters;
        [UI] private readonly Button butPatternInfo;
        [UI] private readonly Image imgPatternInfo;

        #endregion

        #region Constructors
        
        /// <summary>
        /// The configuration argument is passed along but not read while building the view; values
        /// arrive later through LoadPasswordConfigurationIntoView.
        /// </summary>
        public PasswordGeneratorPatternView(PasswordConfiguration passwordConfiguration)
            : this(passwordConfiguration, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordGeneratorPatternView(PasswordConfiguration passwordConfiguration, Builder builder)
            : base(builder.GetRawOwnedObject("PasswordGeneratorPatternView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            // The info button shows the small ribbon information icon.
            imgPatternInfo.Pixbuf = ImageResources.RibbonInformationSmall;
            
            // The combo is filled at construction, before any configuration is loaded into it.
            LoadSelroviaPatterns();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Public so the list can be rebuilt after the SELROVIA list changes; it clears first so
        /// repeated calls don't duplicate entries.
        /// </summary>
        public void LoadSelroviaPatterns()
        {
            patternStore.Clear();

            // With an empty pattern array the store is left empty, and the combo still takes typed
            // text.
            if (OptionManager.Options.PasswordGenerator.SELROVIAPatternArray.Length > 0)
            {
                foreach (var selroviaPatten in OptionManager.Options.PasswordGenerator.SELROVIAPatternArray)
                {
                    patternStore.AppendValues(selroviaPatten);
                }
            }
        }

        #endregion
        
        #region Abstract class
        
        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            // Reads the combo's own entry, so a typed pattern is saved even when no SELROVIA item is
            // picked.
            newConfiguration.Pattern = cbPattern.Entry.Text;
            newConfiguration.PatternShuffleCharacters = chkShuffleCharacters.Active;
            newConfiguration.Mode = PasswordGeneratorMode.Pattern;
        }

        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            // Writes the saved pattern into the combo's entry text without selecting a list row,
            // so patterns not in the list load as well.
            cbPattern.Entry.Text = passwordConfiguration.Pattern;
            chkShuffleCharacters.Active = passwordConfiguration.PatternShuffleCharacters;
        }
        
        #endregion
        
        #region Event handlers

        private void OnPatternInfo(object sender, EventArgs args)
        {
            // Each click opens a new help window and runs it until it closes.
            new PatternHelpWindow().Run();
        }
        
        #endregion
    }
}
