/*
 * Wraps an LDAPEntry and turns its attributes into typed, read-only properties for display. Each
 * property reads the first value of one named attribute again on every access, and nothing is
 * cached. Entry must be set before any property is read. CommonName tries several naming
 * attributes in turn. LastLogon converts a Windows file time, and ObjectImage picks a small SVG
 * icon from the object class and its locked or disabled state.
 */
using System;
using System.Drawing;
using System.Linq;
using Daldevel.Drawing;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActiveDirectoryEntryObject
    {
        /// <summary>
        /// Reads the same attribute as SAMAccountName further down, so the two always return the
        /// same value.
        /// </summary>
        public string AccountName => this.Entry.Properties["SAMAccountName"][0].StringValue;

        public string CommonName
        {
            get
            {
                // Fallback order is cn, then ou, then name, then dc. For example, an entry with an
                // empty cn and an ou of "Sales" returns "Sales". If all four are empty, the result
                // is an empty string.
                if (this.Entry.Properties["cn"][0].StringValue != string.Empty)
                {
                    return this.Entry.Properties["cn"][0].StringValue;
                }

                if (this.Entry.Properties["ou"][0].StringValue != string.Empty)
                {
                    return this.Entry.Properties["ou"][0].StringValue;
                }

                if (this.Entry.Properties["name"][0].StringValue != string.Empty)
                {
                    return this.Entry.Properties["name"][0].StringValue;
                }

                if (this.Entry.Properties["dc"][0].StringValue != string.Empty)
                {
                    return this.Entry.Properties["dc"][0].StringValue;
                }

                return string.Empty;
            }
        }

        public string Description => this.Entry.Properties["description"][0].StringValue;
        public bool Disabled => this.Entry.IsDisabled;

        public string DisplayName => this.Entry.Properties["DisplayName"][0].StringValue;
        public string DistinguishedName => this.Entry.DistinguishedName;

        public string Email => this.Entry.Properties["mail"][0].StringValue;

        public LDAPEntry Entry { get; set; }
        public bool IsLocked => this.Entry.IsLocked;
        public DateTime? LastLogon
        {
            get
            {
                // Takes the first value. Zero here yields null, meaning no recorded logon.
                long fileFormat = Entry.Properties["lastLogon"].First().LongValue;

                if (fileFormat == 0)
                {
                    return null;
                }

                // FromFileTimeUtc throws for negative or out-of-range file times, and such values
                // are reported as null rather than thrown.
                try
                {
                    return DateTime.FromFileTimeUtc(fileFormat);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// True only when the string value of pwdLastSet is exactly "0". Any other value, including
        /// an empty one, gives false.
        /// </summary>
        public bool MustChangePasswordAtNextLogon => this.Entry.Properties["pwdLastSet"][0].StringValue == "0";

        public Daldevel.Drawing.Image ObjectImage
        {
            get
            {
                // For users, locked is checked before disabled, so a user who is both locked and
                // disabled gets the unlock icon. A class not matched below gets the AddOn icon.
                if (ObjectType == "user")
                {
                    if (IsLocked)
                    {
                        return GetImage(SvgNames.UnlockUser);
                    }
                    if (Disabled)
                    {
                        return GetImage(SvgNames.DisableUser);
                    }

                    return GetImage(SvgNames.User);
                }
                if (ObjectType == "group")
                {
                    return GetImage(SvgNames.Roles);
                }
                if (ObjectType == "computer")
                {
                    if (Disabled)
                    {
                        return GetImage(SvgNames.DisableSession);
                    }

                    return GetImage(SvgNames.Session);
                }

                if (ObjectType == "printQueue")
                {
                    return GetImage(SvgNames.Printer);
                }

                return GetImage(SvgNames.AddOn);
            }
        }
        public string ObjectType => this.Entry.ObjectClass;
        public string SAMAccountName => this.Entry.Properties["SAMAccountName"][0].StringValue;
        public DateTime? WhenChanged => this.Entry.Properties["whenChanged"][0].DateTimeValue;
        public DateTime? WhenCreated => this.Entry.Properties["whenCreated"][0].DateTimeValue;


        /// <summary>
        /// Every icon comes from the small SVG set with the Active palette and no effect.
        /// </summary>
        private static Daldevel.Drawing.Image GetImage(string svgName)
        {
            return ImageResources.GetSvgSmallImage(svgName, ImagePaletteType.Active, ImageEffect.None);
        }
    }
}
