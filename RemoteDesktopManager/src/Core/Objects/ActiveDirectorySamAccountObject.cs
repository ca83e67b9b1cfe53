/*
 * Builds a directory object for an account entry and fills AccountName from samAccountName. It
 * fills Description from a chosen attribute, which is "description" unless the caller names
 * another one.
 */
using Daldevel.NetworkManagement.LDAP;

namespace Core.Objects;

public class ActiveDirectorySamAccountObject : ActiveDirectoryObject
{
    public const uint ACCOUNT_DISABLED = 0x0002;


    public ActiveDirectorySamAccountObject(LDAPEntry directoryEntry, string descriptionAttributeOverride)
        : base(directoryEntry)
    {
        InitializeSamAccountObject(directoryEntry, descriptionAttributeOverride);
    }

    protected void InitializeSamAccountObject(LDAPEntry directoryEntry, string descriptionAttributeOverride)
    {
        // A null entry leaves AccountName and Description unset.
        if (directoryEntry is null)
        {
            return;
        }
        // A null or empty override falls back to the standard "description" attribute.
        if (string.IsNullOrEmpty(descriptionAttributeOverride))
        {
            descriptionAttributeOverride = "description";
        }
        var samAccount = directoryEntry.Properties["samAccountName"];
        // Only the first samAccountName value is used; with no values, AccountName is left
        // unchanged.
        if (samAccount.Count > 0)
        {
            AccountName = samAccount[0].ToString();
        }
        // description: If the 'description' attribute is empty of null, the method Properties.Value[index] returns null and causes an exception
        Description = directoryEntry.Properties[descriptionAttributeOverride].Value == null ? string.Empty : directoryEntry.Properties[descriptionAttributeOverride].First().StringValue;
    }
}
