using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

/// <summary>Passwords the generator builds from a pattern or from class minimums.</summary>
public class PasswordGeneratorTests
{
    [Fact]
    public void APatternWithANegativeRepeatCountDropsTheCount()
    {
        var configuration = new PasswordConfiguration { Mode = PasswordGeneratorMode.Pattern, Pattern = "go{-2}t" };

        Assert.Equal("got", PasswordGeneratorHelper.Generate(configuration));
    }

    [Fact]
    public void AMinimumOfAClassThatIsWhollyExcludedGivesNoPassword()
    {
        var configuration = new PasswordConfiguration
        {
            Mode = PasswordGeneratorMode.SpecifiedSettings,
            Length = 8,
            IncludeLowerCase = true,
            LowerCaseMin = 2,
            IncludeDigits = true,
            DigitsMin = 2,
            ExcludeCharacters = "0123456789",
        };

        Assert.Null(PasswordGeneratorHelper.Generate(configuration));
    }
}
