/// <summary>
/// The other spellings of the product name that the licence checks read.
/// </summary>
internal partial class LicenseEntitlement
{
    public string? Name => Id;

    public string? Product => Id;
}
