using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The forms of the display properties that take the application's services as callbacks
    /// (ConnectionExtensions hands them in). Each follows its property's rule and cache, with the
    /// callback in place of the manager the property calls.
    /// </summary>
    public partial class Connection
    {
        public Connection[] GetChildrenSorted(IComparer<Connection> comparer)
        {
            return children == null ? new Connection[0] : children.OrderBy(child => child, comparer).ToArray();
        }

        /// <summary>The name of the contact whose ID is MetaInformation.ContactLinkID, found through findContact.</summary>
        public string GetContactReference(Func<Guid, Connection> findContact)
        {
            string join = metaInformation != null ? MetaInformation.ContactLinkID : string.Empty;
            if (string.IsNullOrEmpty(contactReference) && Guid.TryParse(join, out var contactId))
            {
                contactReference = findContact(contactId)?.Name;
            }
            return contactReference;
        }

        public string GetCustomField1ValueLabel(Func<string, Connection, string> format) => GetCustomFieldValueLabel(metaInformation?.CustomField1Value, metaInformation?.CustomField1Hidden, format);

        public string GetCustomField2ValueLabel(Func<string, Connection, string> format) => GetCustomFieldValueLabel(metaInformation?.CustomField2Value, metaInformation?.CustomField2Hidden, format);

        public string GetCustomField3ValueLabel(Func<string, Connection, string> format) => GetCustomFieldValueLabel(metaInformation?.CustomField3Value, metaInformation?.CustomField3Hidden, format);

        public string GetCustomField4ValueLabel(Func<string, Connection, string> format) => GetCustomFieldValueLabel(metaInformation?.CustomField4Value, metaInformation?.CustomField4Hidden, format);

        public string GetCustomField5ValueLabel(Func<string, Connection, string> format) => GetCustomFieldValueLabel(metaInformation?.CustomField5Value, metaInformation?.CustomField5Hidden, format);

        // Hidden or empty values give an empty label; placeholders in visible values are replaced.
        private string GetCustomFieldValueLabel(string value, bool? hidden, Func<string, Connection, string> format)
        {
            if (metaInformation == null)
            {
                return string.Empty;
            }
            return format(!string.IsNullOrEmpty(value) && hidden != true ? value : string.Empty, this);
        }

        public string GetDefaultOS(Func<Connection, string> getDefaultOS)
        {
            return defaultOS ??= getDefaultOS(this);
        }

        /// <summary>The description with its variables replaced, on one line (new lines as a literal \n).</summary>
        public string GetDescriptionColumnValue(Func<string, Connection, string> format)
        {
            return StringUtils.NullToEmpty(format(StringUtils.NullToEmpty(description), this)).Replace(Environment.NewLine, @"\n");
        }

        public string GetDescriptionRtfPlain(Func<string, string> rtfToText)
        {
            return descriptionRtfPlain ??= rtfToText(DescriptionRtf);
        }

        public string GetDescriptionUrlFormatted(Func<Connection, string> format) => format(this);

        /// <summary>With a parent, the parent's formatted group name is shown instead of this entry's.</summary>
        public string GetGroupMainWithParent(Func<Connection, string> formatGroup) => (Parent ?? this).GetGroupNameFormatted(formatGroup);

        public string GetGroupNameFormatted(Func<Connection, string> formatGroup)
        {
            // Same re-entrancy guard and cache as GroupNameFormatted.
            if (formatingGroupName)
            {
                return groupMain;
            }
            if (formattedGroupName == null)
            {
                formatingGroupName = true;
                try
                {
                    formattedGroupName = formatGroup(this) ?? string.Empty;
                }
                finally
                {
                    formatingGroupName = false;
                }
            }
            return formattedGroupName;
        }

        public string GetHostExpanded(Func<Connection, string, string> expand)
        {
            // Same rule and cache as HostExpanded.
            if (!string.IsNullOrEmpty(hostExpanded))
            {
                return hostExpanded;
            }
            var host = Host;
            if (string.IsNullOrEmpty(host))
            {
                return string.Empty;
            }
            if (!host.Contains(ExpandedVariables.NameStart))
            {
                return hostExpanded = host;
            }
            if (Name == ExpandedVariables.Name)
            {
                return Name;
            }
            return hostExpanded = expand(this, host);
        }

        public string GetHostLabel(Func<Connection, string, string> format)
        {
            return hostLabel ??= format(this, Host);
        }

        public ImagePaletteType GetImagePaletteType(Func<Connection, ImagePaletteType> getImagePaletteType) => getImagePaletteType(this);

        public Image GetLargeImage(Func<Connection, Image> getImage)
        {
            return largeImage ??= getImage(this);
        }

        public Image GetSmallImage(Func<Connection, Image> getImage)
        {
            return smallImage ??= getImage(this);
        }

        /// <summary>The small image of the entry's repository, found by its ID.</summary>
        public Image SmallRepositoryImage(Func<string, Image> getRepositoryImage) => getRepositoryImage(RepositoryID);

        public string GetSvgName(Func<Connection, string> getSvgName) => getSvgName(this);

        /// <summary>The name of the entry's repository (vault), found by its ID.</summary>
        public string GetVaultName(Func<string, string> getRepositoryName) => getRepositoryName(RepositoryID);

        public string GetNameExpanded(Func<Connection, string> expand)
        {
            // Same re-entrancy guard and cache as NameExpanded.
            if (formatingName || Name == "..")
            {
                return formatingName ? name : Name;
            }
            if (string.IsNullOrEmpty(expandedName))
            {
                formatingName = true;
                try
                {
                    expandedName = expand(this);
                }
                finally
                {
                    formatingName = false;
                }
            }
            return expandedName;
        }

        /// <summary>
        /// As NameFormatted: the expanded name, with the status text in grey after it when hasStatus says so.
        /// While the data source isn't ready (or the entry is loading) the raw name is returned.
        /// </summary>
        public string GetNameFormatted(Func<bool> isReady, Func<Connection, bool> hasStatus, Func<Connection, string> expand, Func<Connection, string> getStatusText)
        {
            if (IsLoading || !isReady() || formatingName)
            {
                return name;
            }
            if (Name == "..")
            {
                return Name;
            }
            if (string.IsNullOrEmpty(formattedName))
            {
                formatingName = true;
                try
                {
                    formattedName = expand(this);
                    expandedName = formattedName;
                    if (hasStatus(this))
                    {
                        string status = getStatusText(this);
                        if (!string.IsNullOrEmpty(status))
                        {
                            formattedName = string.Format("{0}   <span style=\"font-size:small; color:#777\">{1}</span>", formattedName, status);
                        }
                    }
                }
                finally
                {
                    formatingName = false;
                }
            }
            return formattedName;
        }

        /// <summary>As NameWithParent: "parent ► name", each part formatted as GetNameFormatted does.</summary>
        public string GetNameWithParent(Func<bool> isReady, Func<Connection, bool> hasStatus, Func<Connection, string> expand, Func<Connection, string> getStatusText)
        {
            string nameFormatted = GetNameFormatted(isReady, hasStatus, expand, getStatusText);
            return Parent == null ? nameFormatted : Parent.GetNameFormatted(isReady, hasStatus, expand, getStatusText) + @" ► " + nameFormatted;
        }

        /// <summary>As NameFull (ToString): the group path, or the parent's path, then the expanded name.</summary>
        public string GetNameFull(Func<Connection, string> expand)
        {
            if (ConnectionType == ConnectionType.Group)
            {
                return Group;
            }
            string nameExpanded = StringUtils.NullToEmpty(GetNameExpanded(expand));
            if (Parent != null)
            {
                return StringUtils.EnsureTraillingSlash(Parent.GetNameFull(expand)) + nameExpanded;
            }
            if (string.IsNullOrEmpty(GroupMain))
            {
                return nameExpanded;
            }
            return string.IsNullOrEmpty(nameExpanded) ? GroupMain : StringUtils.EnsureTraillingSlash(StringUtils.NullToEmpty(GroupMain)) + nameExpanded;
        }

        /// <summary>As NameLabel: a child shows "parent\name", a top-level entry "name (group)".</summary>
        public string GetNameLabel(Func<Connection, string> expand)
        {
            if (ConnectionType == ConnectionType.Group)
            {
                return Group;
            }
            string nameExpanded = StringUtils.NullToEmpty(GetNameExpanded(expand));
            if (Parent != null)
            {
                return Parent.GetNameLabel(expand) + @"\" + nameExpanded;
            }
            if (string.IsNullOrEmpty(GroupMain))
            {
                return nameExpanded;
            }
            return string.IsNullOrEmpty(nameExpanded) ? GroupMain : nameExpanded + " (" + StringUtils.RemoveTraillingSlash(GroupMain) + ")";
        }

        /// <summary>As PermissionLabel, with the role names formatted by formatRoles.</summary>
        public string GetPermissionLabel(Func<string[], string> formatRoles)
        {
            if (ConnectionManager.DataSource == null)
            {
                return string.Empty;
            }
            if (permissionLabel == null)
            {
                permissionLabel = security == null ? string.Empty : Security.RoleOverride switch
                {
                    SecurityRoleOverride.Default => string.Empty,
                    SecurityRoleOverride.Custom => Security.ViewOverride switch
                    {
                        SecurityRoleOverride.Default => string.Empty,
                        SecurityRoleOverride.Custom => formatRoles(Security.ViewRoles),
                        _ => Security.ViewOverride.ToValueString(),
                    },
                    _ => Security.RoleOverride.ToValueString(),
                };
            }
            return permissionLabel;
        }
    }
}
