/*
 * Wraps an underlying connection object held in c776a41b8682456bb5342249892ced939 for Cocoa
 * binding through Foundation exports. The WebDav and XenServer sub-models are created on first
 * access and cached in their own fields. The static keyPathsForValuesAffecting methods declare, by
 * the Key-Value Observing naming convention, which key changes also announce a change to a
 * dependent key. The predicate helpers compare a candidate choice, connection or list item with
 * the matching value on the underlying object or on this model, returning true for the current
 * selection. InitializeSecurityGroupList rebuilds the security group choices from the security
 * managers, with a leading "none" entry tagged Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Assets;
using Daldevel.RemoteDesktopManager.Base;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Tools.ToolsStore;
using Daldevel.Utils;
using Foundation;

namespace Client.Scaffolds {
   public partial class ConnectionModel : NSObject {

        [Export("webDav")]
        public WebDavConnectionModel WebDav
        {
            // Built on the first get and then reused, so every later caller shares one wrapper
            // around the underlying WebDav settings.
            get
            {
                if (cd4ea7b92cddafd32e935b9ac372d9f24 == null)
                    cd4ea7b92cddafd32e935b9ac372d9f24 = new WebDavConnectionModel(c776a41b8682456bb5342249892ced939.WebDav);

                return cd4ea7b92cddafd32e935b9ac372d9f24;
            }
        }

        [Export("xenServer")]
        public XenServerConnectionModel XenServer
        {
            // Cached the same way as WebDav: one XenServerConnectionModel per ConnectionModel,
            // made on first access.
            get
            {
                if (c2005709d47f9d95698af02f6b8593f89 == null)
                    c2005709d47f9d95698af02f6b8593f89 = new XenServerConnectionModel(c776a41b8682456bb5342249892ced939.XenServer);

                return c2005709d47f9d95698af02f6b8593f89;
            }
        }

        /// <summary>
        /// Any change reported for the key path AllKeys also makes observers of EmbeddedMode
        /// re-read it. The next three methods give UndockedMode and the two Support keys the same
        /// dependency.
        /// </summary>
        [Export("keyPathsForValuesAffectingEmbeddedMode")]
        public static NSSet KeyPathsForValuesAffectingEmbeddedMode() => new NSSet("AllKeys");

        [Export("keyPathsForValuesAffectingSupportLogClose")]
        public static NSSet KeyPathsForValuesAffectingSupportLogClose() => new NSSet("AllKeys");

        [Export("keyPathsForValuesAffectingSupportUseOverSecureGateway")]
        public static NSSet KeyPathsForValuesAffectingSupportUseOverSecureGateway() => new NSSet("AllKeys");
        
        [Export("keyPathsForValuesAffectingUndockedMode")]
        public static NSSet KeyPathsForValuesAffectingUndockedMode() => new NSSet("AllKeys");

        /// <summary>
        /// UseHostRepository is re-read whenever either source mode changes.
        /// </summary>
        [Export("keyPathsForValuesAffectingUseHostRepository")]
        public static NSSet KeyPathsForValuesAffectingUseHostRepository() => new NSSet("CredentialSourceMode","HostSourceMode");

        [Export("keyPathsForValuesAffectingCredentialConnection")]
        public static NSSet KeyPathsForValuesAffectingCredentialConnection() => new NSSet("CredentialConnectionSavedPath","CredentialSourceMode");
        
        [Export("keyPathsForValuesAffectingCredentialGroupName")]
        public static NSSet KeyPathsForValuesAffectingCredentialGroupName() => new NSSet("CredentialConnection","CredentialSourceMode");
        
        /// <summary>
        /// This dependency is on the lowercase key "credentials", not on the Credentials property.
        /// </summary>
        [Export("keyPathsForValuesAffectingEmbeddedCredentialName")]
        public static NSSet KeyPathsForValuesAffectingEmbeddedCredentialName() => new NSSet("credentials");

        [Export("keyPathsForValuesAffectingIsDefaultAlternateHostMode")]
        public static NSSet KeyPathsForValuesAffectingIsDefaultAlternateHostMode() => new NSSet("AlternateHostMode");

        [Export("keyPathsForValuesAffectingNameFormatted")]
        public static NSSet KeyPathsForValuesAffectingNameFormatted() => new NSSet("Name");

        /// <summary>
        /// Swaps in a fresh wrapper over the underlying Credentials, so values cached in the old
        /// wrapper are no longer used.
        /// </summary>
        public void ResetCredentialsModel()
        {
            Credentials = new CredentialsConnectionModel(c776a41b8682456bb5342249892ced939.Credentials);
        }

        /// <summary>
        /// A null value gives an empty string. Otherwise the date is formatted with
        /// FormatManager.GetDateTimeFormat(false, false).
        /// </summary>
        private static string ParseDateTimeString(DateTime? d)
        {
            if (!d.HasValue)
                return string.Empty;

            return d.Value.ToString(FormatManager.GetDateTimeFormat(false, false));
        }

        /// <summary>
        /// Accepts either a boxed Guid or a string. Null, any other type, or an unparsable string
        /// such as "abc" all give Guid.Empty, so callers cannot tell a missing value from an empty
        /// Guid.
        /// </summary>
        private static Guid ParseGuid(object o)
        {
            if (o is Guid)
                return (Guid)o;

            Guid guid;
            if (o is string && Guid.TryParse((string)o, out guid))
                return guid;

            return Guid.Empty;
        }
        
        /// <summary>
        /// The list is replaced before any early return. With security unsupported, or when no
        /// groups come back, it stays empty and has no "none" entry either.
        /// </summary>
        private void InitializeSecurityGroupList()
        {
            c5319e2d477dd20f7b39e7ca4272da852 = new List();

            if (!ConnectionService.DataSource.Security.IsSupported)
                return;

            GroupInfoEntity[] groups = null;
            // With no current user ID, or for an administrator, every group is listed. Anyone else
            // sees only their own groups that they may add to or edit.
            if (!SecurityManager.UserInfoID.HasValue ||
                SecurityManager.IsAdministrator)
            {
                groups = GroupInfoManager.GetAllGroupInfos();
            }
            else
            {
                groups = GroupInfoManager.GetGroupInfos(SecurityManager.UserInfoID.Value, true);

                // An empty result skips the filter. If the filter removes every group the array is
                // empty but not null, so the list still gets its "none" entry.
                if (!ArrayUtils.IsNullOrEmpty(groups))
                    groups = groups.Where(x => SecurityGroupManager.CanAdd(x.ID) || SecurityGroupManager.CanEdit(x.ID)).ToArray();
            }

            if (groups == null)
                return;

            // The "none" entry carries Guid.Empty, so it is the one IsSecurityGroup matches when
            // the underlying SecurityGroup is Guid.Empty.
            var c = new ListItem(UIResources.lblNone);
            c.Tag = Guid.Empty;
            c5319e2d477dd20f7b39e7ca4272da852.ListItemCollection.Add(c);

            foreach (var group in groups)
            {
                c = new ListItem(group.Name);
                c.Tag = group.ID;
                c5319e2d477dd20f7b39e7ca4272da852.ListItemCollection.Add(c);
            }
        }

        /// <summary>
        /// Each enum predicate casts the underlying enum to int and compares it with the choice's
        /// Value. For example, a choice whose Value is 2 matches only when that enum's numeric
        /// value is 2.
        /// </summary>
        private bool IsDefaultAlternateHostMode(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.AlternateHostMode;
        }

        private bool IsApplicationIntegrationMode(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.ApplicationIntegrationMode;
        }

        private bool IsAuthentificationLevel(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.AuthentificationLevel;
        }

        /// <summary>
        /// Compares with ContactLinkID on this model's own MetaInformation, whereas
        /// IsMetaInformationContactMode reads MetaInformation from the underlying object.
        /// </summary>
        private bool IsMetaInformationContactConnectionID(ConnectionModel entry)
        {
            return entry.ID == MetaInformation.ContactLinkID;
        }

        private bool IsMetaInformationContactMode(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.MetaInformation.ContactMode;
        }

        private bool IsCredentialConnectionID(ConnectionModel entry)
        {
            return entry.ID == c776a41b8682456bb5342249892ced939.CredentialConnectionID;
        }

        /// <summary>
        /// Matches by full name with case-sensitive ordinal string equality, not by ID.
        /// </summary>
        private bool IsCredentialConnectionSavedPath(ConnectionModel entry)
        {
            return entry.FullName == c776a41b8682456bb5342249892ced939.CredentialConnectionSavedPath;
        }

        private bool IsDescriptionMode(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.DescriptionMode;
        }

        private bool IsDisplayMode(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.DisplayMode;
        }

        private bool IsDisplayMonitor(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.DisplayMonitor;
        }

        /// <summary>
        /// Unlike the other connection predicates, this one compares with this model's
        /// HostConnectionID property, not a field of the underlying object.
        /// </summary>
        private bool IsHostConnectionID(ConnectionModel entry)
        {
            return entry.ID == HostConnectionID;
        }

        private bool IsHostMode(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.HostSourceMode;
        }

        private bool IsKeyboardHook(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.KeyboardHook;
        }

        private bool IsPersonalConnectionID(ConnectionModel entry)
        {
            return entry.ID == c776a41b8682456bb5342249892ced939.PersonalConnectionID;
        }

        private bool IsScreenColor(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.ScreenColor;
        }

        private bool IsScreenSize(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.ScreenSize;
        }

        /// <summary>
        /// Items whose Tag is not a Guid, including a null Tag, never match.
        /// </summary>
        private bool IsSecurityGroup(IListItem listItem)
        {
            if (listItem.Tag is Guid)
                return (Guid)listItem.Tag == c776a41b8682456bb5342249892ced939.SecurityGroup;
            return false;
        }

        private bool IsSecurityRoleOverride(EnumValueModel arg)
        {
            return arg.Value == (int)c776a41b8682456bb5342249892ced939.Security.RoleOverride;
        }

        private bool IsWebBrowserApplication(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.WebBrowserApplication;
        }

        private bool IsBrowserExtensionLinkerCompareType(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.Web.BrowserExtensionLinkerCompareType;
        }
        
        private bool IsSoundHook(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.SoundHook;
        }
        
        private bool IsUserNameFormat(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.UserNameFormat;
        }
        
        private bool IsVisibilty(EnumValueModel choice)
        {
            return choice.Value == (int)c776a41b8682456bb5342249892ced939.Visibility;
        }
    }
}
