namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The parts of a data entry that its overview can send by message; the credit card overview names the card
    /// number by this enum's member name.
    /// </summary>
    public enum DataEntryPart
    {
        CreditCardNumber,
    }
}
