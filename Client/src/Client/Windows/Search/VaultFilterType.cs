namespace Client.Windows.Search
{
    /// <summary>
    /// Which vaults a multi-vault search goes through, from the vaults the user checked.
    /// </summary>
    public enum VaultFilterType
    {
        /// <summary>Only the checked vaults.</summary>
        Exclusive,

        /// <summary>Every vault but the checked ones.</summary>
        Excluding,
    }
}
