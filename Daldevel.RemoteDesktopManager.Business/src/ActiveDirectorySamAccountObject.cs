/*
 * Extends the common directory object with the SAM account name and a description read from a
 * caller-chosen attribute. When no attribute is given it falls back to description. This
 * initialisation runs after the base one, so its Description replaces the base value.
 */
using System.DirectoryServices;

namespace Daldevel.RemoteDesktopManager.Business;

public class ActiveDirectorySamAccountObject : ActiveDirectoryObject
{
    /// <summary>
    /// The userAccountControl bit that marks an account as disabled.
    /// </summary>
    public const uint ACCOUNT_DISABLED = 0x00000002;

    public ActiveDirectorySamAccountObject(DirectoryEntry directoryEntry, string descriptionAttributeOverride, Action<Exception>? errorLogger)
        : base(directoryEntry, errorLogger)
    {
        InitializeSamAccountObject(directoryEntry, descriptionAttributeOverride);
    }

    protected void InitializeSamAccountObject(DirectoryEntry directoryEntry, string descriptionAttributeOverride)
    {
        if (directoryEntry == null)
        {
            return;
        }

        // no override get default description
        if (string.IsNullOrEmpty(descriptionAttributeOverride))
        {
            // description attribute by default
            descriptionAttributeOverride = "description";
        }

        var propertyValueCollection = directoryEntry.Properties["samAccountName"];
        // AccountName stays unset when the entry has no samAccountName value.
        if (propertyValueCollection?.Count >= 1)
        {
            AccountName = propertyValueCollection[0]?.ToString() ?? string.Empty;
        }

        // Value is null when the attribute is missing, which gives an empty description.
        Description = directoryEntry.Properties[descriptionAttributeOverride].Value?.ToString() ?? string.Empty;
    }
}
