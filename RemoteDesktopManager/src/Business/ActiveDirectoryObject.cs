/*
 * Wraps a DirectoryEntry and reads its common name, distinguished name, timestamps and description
 * once at construction through GetProperty. GetProperty returns the first value of an attribute,
 * or null when the attribute is absent. ContainersOU walks up the entry's parents, collecting
 * names until it reaches a DC= component. It joins those names outermost first with backslashes
 * and caches the result. Disposing the object disposes the wrapped entry.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActiveDirectoryObject : IDisposable
    {
        /// <summary>
        /// This cache is refilled whenever it is null or whitespace, so an entry with no OU
        /// ancestors repeats the walk on every access.
        /// </summary>
        private string containersOU;

        public readonly DirectoryEntry Entry;

        public string ContainersOU
        {
            get
            {
                if (string.IsNullOrWhiteSpace(containersOU))
                {
                    // The walk starts at the parent, so the entry's own name never appears in the
                    // path, and each parent visited is disposed by GetRDMGroup.
                    containersOU = CreateRDMGroup(GetRDMGroup(Entry.Parent, new List<string>()).ToArray());
                }
                return containersOU;
            }
        }
        private string CreateRDMGroup(IEnumerable<string> groups)
        {
            string groupName = string.Empty;
            // The names arrive innermost first, so reversing them puts the top-level OU first. For
            // example, [Sales, Corp] becomes "Corp\Sales".
            foreach (var group in groups.Reverse())
            {
                // The separator goes only between names, and an empty input yields an empty
                // string.
                if (groupName != string.Empty)
                {
                    groupName += @"\";
                }

                groupName += group;
            }
            return groupName;
        }

        /// <summary>
        /// Recursive function getting the rdm group from the involved ou.
        /// </summary>
        private List<string> GetRDMGroup(DirectoryEntry de, List<string> group)
        {
            try
            {
                if (de == null)
                {
                    return group;
                }
                else if (!de.Name.StartsWith(@"DC="))
                {
                    // This drops the three-character prefix, such as "OU=" or "CN=", keeping only
                    // the value, then recurses on the parent.
                    group.Add(de.Name.Substring(3));
                    return GetRDMGroup(de.Parent, group);
                }
                else
                {
                    return group;
                }
            }
            catch (COMException ex)
            {
                // If reading a name or parent fails, the walk ends and the names gathered so far
                // are returned.
                BusinessManager.LogService.LogDebug(ex);
                return group;
            }
            finally
            {
                // Each visited ancestor is disposed only after its own recursive call returns, so
                // disposal runs from the top down.
                de?.Dispose();
            }
        }

        /// <summary>
        /// This is the default icon; derived constructors replace it after this initializer runs.
        /// </summary>
        public Image ObjectImage { get; set; } = ImageResources.GetSvgSmallImage(SvgNames.AddOn, ImagePaletteType.BiColor);

        public ActiveDirectoryObject(DirectoryEntry directoryEntry)
        {
            Entry = directoryEntry;
            // Properties are read at once, so later changes to the entry are not reflected in
            // these fields.
            InitializeObject();
        }

        // CN Attribute
        //
        // Type: Unicode String
        // Single-Valued: True
        // Indexed: False
        // Is On Partial Replica: True
        // Common Name

        public string CommonName
        {
            get;
            set;
        }

        public string DistinguishedName
        {
            get;
            set;
        }

        public string Path
        {
            get
            {
                return Entry.Path;
            }
        }

        public string ObjectType
        {
            get
            {
                return Entry.SchemaClassName;
            }
        }

        // Disabled Attribute
        //
        // Type: Boolean
        // Single-Valued: True
        // Indexed: False
        // Is On Partial Replica: False
        // Determines whether a user account is disabled.

        public bool Disabled
        {
            get;
            set;
        }

        // DisplayName Attribute
        //
        // Type: Unicode String
        // Single-Valued: True
        // Indexed: False
        // Is On Partial Replica: True
        // DisplayName value on a user account.

        public string DisplayName
        {
            get;
            set;
        }

        // Email Attribute
        public string Email { get; set; }

        public bool IsLocked
        {
            get;
            set;
        }

        public DateTime? LastLogon
        {
            get;
            set;
        }

        public DateTime? WhenChanged
        {
            get;
            set;
        }

        public DateTime? WhenCreated
        {
            get;
            set;
        }

        // Must Change Password Attribute
        //
        // Type: Boolean
        // Single-Valued: True
        // Indexed: False
        // Is On Partial Replica: False
        // Determines whether the user account password needs to be changed at next sign-in.
        public bool MustChangePasswordAtNextLogon
        {
            get;
            set;
        }

        public string SAMAccountName { get; set; }

        public string AccountName { get; set; }

        public string Description { get; set; }

        public ActiveDirectoryObject[] Children { get; set; }

        public void Dispose()
        {
            // This object owns the entry passed to its constructor, so it must not be disposed
            // separately while this object is in use.
            Entry.Dispose();
        }

        public object GetProperty(string name)
        {
            // A missing attribute gives an empty collection rather than null, so Count
            // distinguishes absence. Multi-valued attributes return only their first value.
            if (Entry != null && (Entry.Properties[name]).Count > 0)
            {
                return Entry.Properties[name][0];
            }

            return null;
        }

        protected void InitializeObject()
        {
            // The name is taken from cn first, then ou, then the raw relative name such as
            // "OU=Sales", which keeps its prefix.
            if (GetProperty("cn") != null)
            {
                CommonName = GetProperty("cn").ToString();
            }
            else if (GetProperty("ou") != null)
            {
                CommonName = GetProperty("ou").ToString();
            }
            else
            {
                CommonName = Entry.Name;
            }

            // A missing attribute leaves these three properties null.
            DistinguishedName = (string)GetProperty("distinguishedName");
            WhenCreated = (DateTime?)GetProperty("whenCreated");
            WhenChanged = (DateTime?)GetProperty("whenChanged");
            // A missing description becomes an empty string instead of null.
            Description = GetProperty("description") == null ? string.Empty : GetProperty("description").ToString();
        }
    }
}
