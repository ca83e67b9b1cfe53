/*
 * Adds the account name and a description drawn from a caller-chosen attribute. The base
 * constructor has already set Description from "description", and InitializeSamAccountObject then
 * overwrites it with the chosen attribute's value.
 */
using System.DirectoryServices;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActiveDirectorySamAccountObject : ActiveDirectoryObject
    {
        public const uint ACCOUNT_DISABLED = 0x2;

        public ActiveDirectorySamAccountObject(DirectoryEntry directoryEntry, string descriptionAttributeOverride) : base(directoryEntry)
        {
            InitializeSamAccountObject(directoryEntry, descriptionAttributeOverride);
        }

        protected void InitializeSamAccountObject(DirectoryEntry directoryEntry, string descriptionAttributeOverride)
        {
            if (directoryEntry == null)
            {
                // With no entry, the values set by the base class are left unchanged.
                return;
            }

            // let the caller specify the description to use
            if (string.IsNullOrEmpty(descriptionAttributeOverride))
            {
                // A null or empty override falls back to the same attribute the base class reads.
                descriptionAttributeOverride = "description";
            }

            var samAccountCol = directoryEntry.Properties["samAccountname"];
            if (samAccountCol.Count > 0)
            {
                // When the attribute is absent, AccountName stays null.
                AccountName = samAccountCol[0].ToString();
            }

            // A missing override attribute sets Description to an empty string, even if the base
            // found a description.
            Description = directoryEntry.Properties[descriptionAttributeOverride].Value == null ? string.Empty : directoryEntry.Properties[descriptionAttributeOverride].Value.ToString();
        }
    }
}
