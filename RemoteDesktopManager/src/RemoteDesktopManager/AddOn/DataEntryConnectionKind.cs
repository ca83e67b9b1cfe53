namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// A data entry's kind as the add-ons name it: its numbers are those of DataEntryConnectionType.
    /// </summary>
    public enum DataEntryConnectionKind
    {
    }
}
