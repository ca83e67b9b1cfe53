using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class CreditCardManagerTests
{
    [Fact]
    public void ACardNumberTypedInFullWidthDigitsIsValid()
    {
        Assert.Equal(CreditCardValidationResult.Valid, CreditCardManager.IsValid("４１１１ １１１１ １１１１ １１１１"));
    }
}
