/*
 * Lets the user tune advanced password generation: a switch turns each character category on or
 * off, a spin button gives that category's minimum count, and two entries hold extra characters to
 * include or exclude. LoadPasswordConfigurationIntoView copies a PasswordConfiguration into the
 * widgets. SaveToPasswordConfiguration writes them back and marks the configuration as Advanced
 * mode. The toggle handlers grey out a category's spin button while its switch is off, so the
 * widget state and the saved minimums agree.
 */
using Client.Helpers;

namespace Client.Views.PasswordGenerator;

public class PasswordGeneratorAdvancedSettingsView : PasswordGeneratorModeView
{
    #region UI Component

    [Builder.Object] private readonly SpinButton spinPasswordLength;
    [Builder.Object] private readonly SpinButton spinUpperCase;
    [Builder.Object] private readonly SpinButton spinLowerCase;
    [Builder.Object] private readonly SpinButton spinDigits;
    [Builder.Object] private readonly SpinButton spinMinus;
    [Builder.Object] private readonly SpinButton spinUnderline;
    [Builder.Object] private readonly SpinButton spinSpace;
    [Builder.Object] private readonly SpinButton spinSpecial;
    [Builder.Object] private readonly SpinButton spinBrackets;
    [Builder.Object] private readonly SpinButton spinAnsi;
    [Builder.Object] private readonly SpinButton spinIncludeChars;
    
    [Builder.Object] private readonly CheckButton chkUpperCase;
    [Builder.Object] private readonly CheckButton chkLowerCase;
    [Builder.Object] private readonly CheckButton chkDigits;
    [Builder.Object] private readonly CheckButton chkMinus;
    [Builder.Object] private readonly CheckButton chkUnderline;
    [Builder.Object] private readonly CheckButton chkSpace;
    [Builder.Object] private readonly CheckButton chkSpecial;
    [Builder.Object] private readonly CheckButton chkBrackets;
    [Builder.Object] private readonly CheckButton chkAnsi;
    [Builder.Object] private readonly CheckButton chkXml;
    
    [Builder.Object] private readonly Entry txtIncludeChars;
    [Builder.Object] private readonly Entry txtExcludeChars;
    #endregion
 
    /// <summary>
    /// Builds the widget tree from the builder definition named after this class; the configuration
    /// values are put into the widgets by LoadPasswordConfigurationIntoView.
    /// </summary>
    public PasswordGeneratorAdvancedSettingsView(PasswordConfiguration passwordConfiguration) : this(passwordConfiguration, BuilderHelper.CreateBuilder())
    {
    }
    
    private PasswordGeneratorAdvancedSettingsView(PasswordConfiguration passwordConfiguration, Builder builder) : base(builder.GetRawOwnedObject(nameof(PasswordGeneratorAdvancedSettingsView)))
    {
        // Autoconnect fills the Builder.Object fields and wires the OnToggle handlers, so it must
        // run before any field below is used.
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        // These run after Translate, so each sample of characters is added to the label text as it
        // stands once translated.
        chkUpperCase.Label += " (A, B, C, ...)";
        chkLowerCase.Label += " (a, b, c, ...)";
        chkDigits.Label += " (0, 1, 2, ...)";
        chkMinus.Label += " (-)";
        chkUnderline.Label += " (_)";
        chkSpace.Label += " ( )";
        chkSpecial.Label += " (!, $, %, &, ...)";
        chkBrackets.Label += " ([, ], {, }, (, ), <, >)";
    }

    /// <summary>
    /// Fills the given configuration from the current widget state and sets Mode to Advanced.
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

        // A category's minimum counts only while its switch is on. For example, with chkDigits off
        // and spinDigits at 3, DigitsMin is saved as 0.
        newConfiguration.BracketsMin = chkBrackets.Active ? spinBrackets.ValueAsInt : 0;
        newConfiguration.DigitsMin = chkDigits.Active ? spinDigits.ValueAsInt : 0;
        newConfiguration.HighAnsiMin = chkAnsi.Active ? spinAnsi.ValueAsInt : 0;
        newConfiguration.LowerCaseMin = chkLowerCase.Active ? spinLowerCase.ValueAsInt : 0;
        newConfiguration.UpperCaseMin = chkUpperCase.Active ? spinUpperCase.ValueAsInt : 0;
        newConfiguration.MinusMin = chkMinus.Active ? spinMinus.ValueAsInt : 0;
        newConfiguration.SpaceMin = chkSpace.Active ? spinSpace.ValueAsInt : 0;
        newConfiguration.UnderlineMin = chkUnderline.Active ? spinUnderline.ValueAsInt : 0;
        newConfiguration.SpecialCharMin = chkSpecial.Active ? spinSpecial.ValueAsInt : 0;
        // The custom-character minimum has no switch of its own. It is kept only when the include
        // entry holds text, so an empty entry gives 0.
        newConfiguration.CustomCharactersMin = !string.IsNullOrEmpty(txtIncludeChars.Text) ? spinIncludeChars.ValueAsInt : 0;
        
        // XmlCompliant is written only when the switch is on. When it is off, the field keeps
        // whatever value newConfiguration already had.
        if(chkXml.Active)
        {
            newConfiguration.XmlCompliant = chkXml.Active;
            // Adds ampersand, less-than, greater-than, apostrophe and double quote to
            // ExcludeCharacters. This is a separate field from CustomExcludeCharacters, which the
            // entry fills.
            newConfiguration.ExcludeCharacters += "&<>'\"";
        }
        
        newConfiguration.Mode = PasswordGeneratorMode.Advanced;
    }

    /// <summary>
    /// Loading sets the XML switch but does not clear ExcludeCharacters; spin sensitivity follows
    /// the switches only through the toggle handlers.
    /// </summary>
    public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
    {
        // The spin button stores a double, so the integer length is widened here;
        // SaveToPasswordConfiguration reads it back with ValueAsInt.
        spinPasswordLength.Value = (double) passwordConfiguration.Length;

        chkUpperCase.Active = passwordConfiguration.IncludeUpperCase;
        chkLowerCase.Active = passwordConfiguration.IncludeLowerCase;
        chkDigits.Active = passwordConfiguration.IncludeDigits;
        chkSpecial.Active = passwordConfiguration.IncludeSpecialChar;
        chkAnsi.Active = passwordConfiguration.IncludeHighAnsi;
        chkMinus.Active = passwordConfiguration.IncludeMinus;
        chkUnderline.Active = passwordConfiguration.IncludeUnderline;
        chkSpace.Active = passwordConfiguration.IncludeSpace;
        chkBrackets.Active = passwordConfiguration.IncludeBrackets;
        chkXml.Active = passwordConfiguration.XmlCompliant;

        txtIncludeChars.Text = passwordConfiguration.CustomCharacters;
        txtExcludeChars.Text = passwordConfiguration.CustomExcludeCharacters;

        spinBrackets.Value = passwordConfiguration.BracketsMin;
        spinDigits.Value = passwordConfiguration.DigitsMin;
        spinAnsi.Value = passwordConfiguration.HighAnsiMin;
        spinLowerCase.Value = passwordConfiguration.LowerCaseMin;
        spinUpperCase.Value = passwordConfiguration.UpperCaseMin;
        spinMinus.Value = passwordConfiguration.MinusMin;
        spinSpace.Value = passwordConfiguration.SpaceMin;
        spinUnderline.Value = passwordConfiguration.UnderlineMin;
        spinSpecial.Value = passwordConfiguration.SpecialCharMin;
        spinIncludeChars.Value = passwordConfiguration.CustomCharactersMin;
    }

    #region Events

    /// <summary>
    /// Each toggle handler casts sender to CheckButton, so it must be connected only to a check
    /// button's toggle signal. It makes the matching spin button editable only while the switch is
    /// active.
    /// </summary>
    private void OnToggleUpperCase(object sender, EventArgs args) => spinUpperCase.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleLowerCase(object sender, EventArgs args) => spinLowerCase.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleDigits(object sender, EventArgs args) => spinDigits.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleMinus(object sender, EventArgs args) => spinMinus.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleUnderline(object sender, EventArgs args) => spinUnderline.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleSpace(object sender, EventArgs args) => spinSpace.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleSpecial(object sender, EventArgs args) => spinSpecial.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleBrackets(object sender, EventArgs args) => spinBrackets.Sensitive = ((CheckButton)sender).Active;

    private void OnToggleAnsi(object sender, EventArgs args) => spinAnsi.Sensitive = ((CheckButton)sender).Active;
    #endregion
}
