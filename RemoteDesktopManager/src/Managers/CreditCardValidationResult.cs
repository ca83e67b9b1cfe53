namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What CreditCardManager.IsValid finds in a card number.
    /// </summary>
    public enum CreditCardValidationResult
    {
        Valid,
        UnknownCardType,
        NotEnoughNumbers,
        TooMuchNumbers,
        NotMatchingWithCardtype,
    }
}
