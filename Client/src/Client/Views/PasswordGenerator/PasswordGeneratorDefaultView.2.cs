/*
 * Offers a simple password mode in which the user sets only minimum counts: total length,
 * lowercase, uppercase, digits and symbols. The constructor builds the widgets and loads the given
 * configuration right away. Saving writes each count both to the configuration's flat fields and
 * to its Complexity object. Each category's include flag is derived from whether its minimum is
 * above zero.
 */
using Client.Helpers;

namespace Client.Views.PasswordGenerator;

public class PasswordGeneratorDefaultView : PasswordGeneratorModeView
{
    [Builder.Object] private readonly SpinButton spinMinimumLength;
    [Builder.Object] private readonly SpinButton spinMinimumLowercase;
    [Builder.Object] private readonly SpinButton spinMinimumUppercase;
    [Builder.Object] private readonly SpinButton spinMinimumNumeric;
    [Builder.Object] private readonly SpinButton spinMinimumSymbol;

    public PasswordGeneratorDefaultView(PasswordConfiguration passwordConfiguration) : this(passwordConfiguration, BuilderHelper.CreateBuilder())
    {
    }

    private PasswordGeneratorDefaultView(PasswordConfiguration passwordConfiguration, Builder builder) : base(builder.GetRawOwnedObject(nameof(PasswordGeneratorDefaultView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        // Unlike the advanced view, this one shows the passed configuration as soon as it is
        // built.
        LoadPasswordConfigurationIntoView(passwordConfiguration);
    }
        
    public override void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration)
    {
        // Creates Complexity only when it is missing, so an existing object is updated in place
        // rather than replaced.
        newConfiguration.Complexity ??= new PasswordComplexity();

        // Each chained assignment stores the same spin value in both places, so the flat field and
        // Complexity always match after a save.
        newConfiguration.Length = newConfiguration.Complexity.MinimumLengthCount = spinMinimumLength.ValueAsInt;
        newConfiguration.LowerCaseMin = newConfiguration.Complexity.MinimumLowerCaseCount = spinMinimumLowercase.ValueAsInt;
        newConfiguration.UpperCaseMin = newConfiguration.Complexity.MinimumUpperCaseCount = spinMinimumUppercase.ValueAsInt;
        newConfiguration.DigitsMin = newConfiguration.Complexity.MinimumNumericCount = spinMinimumNumeric.ValueAsInt;
        newConfiguration.SpecialCharMin = newConfiguration.Complexity.MinimumSymbolCount = spinMinimumSymbol.ValueAsInt;

        // A category is included only if its minimum is at least 1. For example, a symbol minimum
        // of 0 gives IncludeSpecialChar false.
        newConfiguration.IncludeLowerCase = spinMinimumLowercase.ValueAsInt > 0;
        newConfiguration.IncludeUpperCase = spinMinimumUppercase.ValueAsInt > 0;
        newConfiguration.IncludeDigits = spinMinimumNumeric.  ValueAsInt > 0;
        newConfiguration.IncludeSpecialChar = spinMinimumSymbol.ValueAsInt > 0;
        
        newConfiguration.Mode = PasswordGeneratorMode.Default;
    }

    /// <summary>
    /// Reads only the flat fields and ignores Complexity, so the two must agree for a save and
    /// reload to show the same numbers.
    /// </summary>
    public override void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration)
    {
        spinMinimumLowercase.Value = passwordConfiguration.LowerCaseMin;
        spinMinimumUppercase.Value = passwordConfiguration.UpperCaseMin;
        spinMinimumNumeric.Value = passwordConfiguration.DigitsMin;
        spinMinimumSymbol.Value = passwordConfiguration.SpecialCharMin;
        spinMinimumLength.Value = (double) passwordConfiguration.Length;
    }
}
