/*
 * Edits the advanced password generator settings: one checkbox per character class, most paired
 * with a spin button for that class's minimum count, plus include and exclude text entries and XML
 * and ambiguity options. The constructor builds the widget tree, connects the fields, localizes
 * and decorates the labels, then copies a PasswordConfiguration into the widgets through
 * LoadPasswordConfigurationIntoView. SaveToPasswordConfiguration copies the widgets back into a
 * configuration the caller supplies and marks it as Advanced mode. The OnToggle handlers enable or
 * disable each minimum spin button as its checkbox changes.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.PasswordGenerator
{
    public class PasswordGeneratorAdvancedSettingsView : PasswordGeneratorModeView
    {
        /// <summary>
        /// Total length written to Length; this view does not compare it with the per-class
        /// minimums below.
        /// </summary>
        [UI] readonly SpinButton spinPasswordLength = null;

        [UI] readonly SpinButton spinUpperCase = null;

        [UI] readonly SpinButton spinLowerCase = null;

        [UI] readonly SpinButton spinDigits = null;

        [UI] readonly SpinButton spinMinus = null;

        [UI] readonly SpinButton spinUnderline = null;

        [UI] readonly SpinButton spinSpace = null;

        [UI] readonly SpinButton spinSpecial = null;

        [UI] readonly SpinButton spinBrackets = null;

        [UI] readonly SpinButton spinAnsi = null;

        /// <summary>
        /// Minimum count for the characters typed in txtIncludeChars; it has no checkbox, so on
        /// save an empty entry decides whether this count is kept.
        /// </summary>
        [UI] readonly SpinButton spinIncludeChars = null;

        [UI] readonly CheckButton chkUpperCase = null;

        [UI] readonly CheckButton chkLowerCase = null;

        [UI] readonly CheckButton chkDigits = null;

        [UI] readonly CheckButton chkMinus = null;

        [UI] readonly CheckButton chkUnderline = null;

        [UI] readonly CheckButton chkSpace = null;

        [UI] readonly CheckButton chkSpecial = null;

        [UI] readonly CheckButton chkBrackets = null;

        [UI] readonly CheckButton chkAnsi = null;

        /// <summary>
        /// XML option; unlike the class checkboxes it has no count spin button, and on save it adds
        /// characters to ExcludeCharacters.
        /// </summary>
        [UI] readonly CheckButton chkXml = null;

        [UI] readonly Entry txtIncludeChars = null;

        [UI] readonly Entry txtExcludeChars = null;

        [UI] readonly CheckButton chkExcludeAmbiguousCharacters = null;

        /// <summary>
        /// Creates a fresh Builder, so each instance gets its own widget tree from the UI
        /// definition.
        /// </summary>
        public PasswordGeneratorAdvancedSettingsView(PasswordConfiguration passwordConfiguration) : this(passwordConfiguration, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Uses the builder's "PasswordGeneratorAdvancedSettingsView" object as this Grid's native
        /// handle, so the view wraps that widget rather than creating a new one.
        /// </summary>
        PasswordGeneratorAdvancedSettingsView(PasswordConfiguration passwordConfiguration, Builder builder) : base(builder.GetRawOwnedObject("PasswordGeneratorAdvancedSettingsView"))
        {
            // Fills every [UI] field and connects the handlers named in the UI definition; the
            // fields are null until this runs, so it must come before every line below.
            builder.Autoconnect(this);

            // Translation runs before the suffixes are appended, so the sample characters follow
            // the translated label text.
            this.Translate();

            // Each suffix shows sample characters of its class, e.g. the upper-case box reads its
            // translated label followed by " (A, B, C, ...)".
            chkUpperCase.Label += " (A, B, C, ...)";
            chkLowerCase.Label += " (a, b, c, ...)";
            chkDigits.Label += " (0, 1, 2, ...)";
            chkMinus.Label += " (-)";
            chkUnderline.Label += " (_)";
            chkSpace.Label += " ( )";
            chkSpecial.Label += " (!, $, %, &, ...)";
            chkBrackets.Label += " ([, ], {, }, (, ), <, >)";

            // Tooltip shows the localized label followed by the literal list of characters this
            // option treats as ambiguous.
            chkExcludeAmbiguousCharacters.TooltipText = $"{UIResources.lblExcludeAmbiguousCharacters}: O0l1I|,.;:";

            // Loading last means the widgets exist and are labelled; setting a checkbox to a new
            // state fires its toggled handler, which updates its spin button's sensitivity.
            LoadPasswordConfigurationIntoView(passwordConfiguration);
        }

        /// <summary>
        /// Overwrites only the fields assigned below; any other field of newConfiguration keeps its
        /// value.
        /// </summary>
        public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
        {
            newConfiguration.Length = spinPasswordLength.ValueAsInt;
            newConfiguration.IncludeUpperCase = chkUpperCase.Active;
            newConfiguration.IncludeLowerCase = chkLowerCase.Active;
            newConfiguration.IncludeDigits = chkDigits.Active;
            newConfiguration.IncludeSpecialChar = chkSpecial.Active;
            newConfiguration.IncludeHighAnsi = chkAnsi.Active;
            newConfiguration.IncludeMinus = chkMinus.Active;
            newConfiguration.IncludeUnderline = chkUnderline.Active;
            newConfiguration.IncludeSpace = chkSpace.Active;
            newConfiguration.IncludeBrackets = chkBrackets.Active;
            newConfiguration.CustomCharacters = txtIncludeChars.Text;
            newConfiguration.CustomExcludeCharacters = txtExcludeChars.Text;
            // A class's minimum is kept only while its checkbox is checked, otherwise 0 is stored,
            // e.g. digits unchecked with 3 in spinDigits gives DigitsMin 0.
            newConfiguration.BracketsMin = this.chkBrackets.Active ? this.spinBrackets.ValueAsInt : 0;
            newConfiguration.DigitsMin = this.chkDigits.Active ? this.spinDigits.ValueAsInt : 0;
            newConfiguration.HighAnsiMin = this.chkAnsi.Active ? this.spinAnsi.ValueAsInt : 0;
            newConfiguration.LowerCaseMin = this.chkLowerCase.Active ? this.spinLowerCase.ValueAsInt : 0;
            newConfiguration.UpperCaseMin = this.chkUpperCase.Active ? this.spinUpperCase.ValueAsInt : 0;
            newConfiguration.MinusMin = this.chkMinus.Active ? this.spinMinus.ValueAsInt : 0;
            newConfiguration.SpaceMin = this.chkSpace.Active ? this.spinSpace.ValueAsInt : 0;
            newConfiguration.UnderlineMin = this.chkUnderline.Active ? this.spinUnderline.ValueAsInt : 0;
            newConfiguration.SpecialCharMin = this.chkSpecial.Active ? this.spinSpecial.ValueAsInt : 0;
            // Null or empty include text gives 0; any text keeps the spin button's count.
            newConfiguration.CustomCharactersMin = !string.IsNullOrEmpty(txtIncludeChars.Text) ? this.spinIncludeChars.ValueAsInt : 0;

            // When checked, the flag is set and the ampersand, angle brackets and both quote
            // characters are appended to ExcludeCharacters.
            if (chkXml.Active)
            {
                newConfiguration.XmlCompliant = chkXml.Active;
                newConfiguration.ExcludeCharacters += "&<>'\"";
            }

            newConfiguration.ExcludeAmbiguousCharacters = chkExcludeAmbiguousCharacters.Active;
            // Records that these settings came from the Advanced view.
            newConfiguration.Mode = PasswordGeneratorMode.Advanced;
        }

        /// <summary>
        /// Copies the configuration into the widgets; GTK clamps a spin value to its button's
        /// range, so loading then saving can change an out-of-range number.
        /// </summary>
        public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
        {
            spinPasswordLength.Value = passwordConfiguration.Length;
            chkUpperCase.Active = passwordConfiguration.IncludeUpperCase;
            chkLowerCase.Active = passwordConfiguration.IncludeLowerCase;
            chkDigits.Active = passwordConfiguration.IncludeDigits;
            chkSpecial.Active = passwordConfiguration.IncludeSpecialChar;
            chkAnsi.Active = passwordConfiguration.IncludeHighAnsi;
            chkMinus.Active = passwordConfiguration.IncludeMinus;
            chkUnderline.Active = passwordConfiguration.IncludeUnderline;
            chkSpace.Active = passwordConfiguration.IncludeSpace;
            chkBrackets.Active = passwordConfiguration.IncludeBrackets;
            txtIncludeChars.Text = passwordConfiguration.CustomCharacters;
            txtExcludeChars.Text = passwordConfiguration.CustomExcludeCharacters;
            // Minimums load whatever the checkbox state; a class saved unchecked therefore comes
            // back with 0.
            this.spinBrackets.Value = passwordConfiguration.BracketsMin;
            this.spinDigits.Value = passwordConfiguration.DigitsMin;
            this.spinAnsi.Value = passwordConfiguration.HighAnsiMin;
            this.spinLowerCase.Value = passwordConfiguration.LowerCaseMin;
            this.spinUpperCase.Value = passwordConfiguration.UpperCaseMin;
            this.spinMinus.Value = passwordConfiguration.MinusMin;
            this.spinSpace.Value = passwordConfiguration.SpaceMin;
            this.spinUnderline.Value = passwordConfiguration.UnderlineMin;
            this.spinSpecial.Value = passwordConfiguration.SpecialCharMin;
            this.spinIncludeChars.Value = passwordConfiguration.CustomCharactersMin;
            chkXml.Active = passwordConfiguration.XmlCompliant;
            chkExcludeAmbiguousCharacters.Active = passwordConfiguration.ExcludeAmbiguousCharacters;
        }

        /// <summary>
        /// Connected by Autoconnect through its name in the UI definition; the spin button is
        /// usable only while the checkbox is active. The handlers below do the same for their own
        /// classes.
        /// </summary>
        void OnToggleUpperCase(object sender, EventArgs args)
        {
            this.spinUpperCase.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleLowerCase(object sender, EventArgs args)
        {
            this.spinLowerCase.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleDigits(object sender, EventArgs args)
        {
            this.spinDigits.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleMinus(object sender, EventArgs args)
        {
            this.spinMinus.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleUnderline(object sender, EventArgs args)
        {
            this.spinUnderline.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleSpace(object sender, EventArgs args)
        {
            this.spinSpace.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleSpecial(object sender, EventArgs args)
        {
            this.spinSpecial.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleBrackets(object sender, EventArgs args)
        {
            this.spinBrackets.Sensitive = ((ToggleButton)sender).Active;
        }

        void OnToggleAnsi(object sender, EventArgs args)
        {
            this.spinAnsi.Sensitive = ((ToggleButton)sender).Active;
        }
    }
}
