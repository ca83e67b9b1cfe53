/*
 * Gives the connection model its tree, copy and query operations, plus two static helpers that
 * gunzip payloads. Child connections live in the children list and are linked back through Parent:
 * AddConnection, RemoveConnection, ClearChildren and Dispose keep that list and those links
 * consistent. Every Clone overload ends in Clone(cloneId, deep), which copies the instance,
 * optionally gives it a fresh identity, and can rebuild one level of children. The other members
 * read or write named properties, set credentials or URLs by connection type, and answer yes/no
 * questions about the connection's type, tools and server roles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class Connection : BaseConnection, ISessionDataEntry, IDisposable, ISession2, ISession
    {
        /// <summary>
        /// Each call builds a new root node with a freshly generated ID, so two roots never share
        /// an identity; its display name comes from the UI resources.
        /// </summary>
        public static Connection CreateRootConnection()
        {
            return new Connection()
            {
                ID = Guid.NewGuid(),
                ConnectionType = ConnectionType.Root,
                Name = Properties.UIResources.lblRoot
            };
        }

        /// <summary>
        /// Null or empty input is handed back unchanged rather than decompressed, so a null array
        /// stays null and an empty one stays empty.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            if (ArrayUtils.IsNullOrEmpty(data))
            {
                return data;
            }

            using (MemoryStream input = new MemoryStream(data))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                // Reads up to 4096 bytes at a time until Read returns 0. For example, a 10000-byte
                // payload could arrive as 4096 + 4096 + 1808 bytes before the final zero. Data
                // that is not valid GZip makes the stream throw instead of returning.
                byte[] tempBuffer = new byte[4096];
                int outLen;
                do
                {
                    outLen = zip.Read(tempBuffer, 0, tempBuffer.Length);
                    if (outLen > 0)
                    {
                        output.Write(tempBuffer, 0, outLen);
                    }
                } while (outLen > 0);

                return output.ToArray();
            }
        }
        /// <summary>
        /// Same decompression as the byte[] overload, but the input is Base64 text of the GZip
        /// bytes. Null gives null and an empty string gives an empty array, so callers can tell
        /// "absent" from "empty".
        /// </summary>
        public static byte[] Decompress(String data)
        {
            if (data == null)
            {
                return null;
            }
            
            if (data.Length == 0)
            {
                return new byte[0];
            }

            // Text that is not valid Base64 makes Convert.FromBase64String throw a FormatException
            // before any decompression starts.
            byte[] buffer = Convert.FromBase64String(data);
            using (MemoryStream input = new MemoryStream(buffer))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                byte[] tempBuffer = new byte[4096];
                int outLen;
                do
                {
                    outLen = zip.Read(tempBuffer, 0, tempBuffer.Length);
                    if (outLen > 0)
                    {
                        output.Write(tempBuffer, 0, outLen);
                    }
                } while (outLen > 0);

                return output.ToArray();
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against a fixed set of seven literal keys; anything
        /// else, including null, returns false.
        /// </summary>
        public static bool IsReportConnectionType(string param)
        {
            return param == "str_global.sdk_db.hyperv" || param == "chckdata.global.pihole" ||
                   param == "zzz_stand_global.form_find.ovirt" || param == "chck_reports.storage.synology" ||
                   param == "chckdata.global.draytek" ||
                   param == "chck_reports.mac_address.main_routers" ||
                   param == "chck_reports.unknown";
        }
        /// <summary>
        /// Gives the connection a new identity and wipes its creation and update stamps, so it no
        /// longer reads as the saved entry it was copied from. IsCorrectlyLatest reports false
        /// afterwards because CreationDateTime is null.
        /// </summary>
        public static void ResetID(Connection con)
        {
            con.ID = Guid.NewGuid();
            con.CreatedBy = string.Empty;
            con.UpdatedBy = string.Empty; ;
            con.UpdateDateTime = null;
            con.CreationDateTime = null;
        }

        /// <summary>
        /// Expands a backslash group path into all of its ancestor paths, shortest first. For
        /// example "A\B\C" gives ["A", "A\B", "A\B\C"].
        /// </summary>
        public static string[] GetSubRoot(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return ArrayUtils.Empty;
            }

            // Empty segments are kept. A leading backslash such as "\A" yields ["", "A"], because
            // the separator is only added once the accumulated path is non-empty.
            string[] split = group.Split('\\');
            string subroot = string.Empty;
            List<string> list = new List<string>();
            foreach (string s in split)
            {
                if (!string.IsNullOrEmpty(subroot))
                {
                    subroot += "\\";
                }

                subroot += s;
                list.Add(subroot);
            }

            return list.ToArray();
        }

        /// <summary>
        /// InitializeChildren runs first so that adding works even when this node has never had
        /// children (children is null until then, as Clone and Dispose show).
        /// </summary>
        public void AddConnection(Connection con)
        {
            InitializeChildren();

            children.Add(con);
        }

        public void AddDataEntryKind(global::RemoteDesktopManager.AddOn.DataEntryConnectionKind kind)
        {
            // The add-on kind is cast numerically to the internal enum, so the two enums are
            // assumed to share values. An already registered type is skipped, so the list never
            // gets duplicates.
            DataEntryConnectionType dataEntryConnectionType = (DataEntryConnectionType)kind;
            if (DataEntry.HasConnectionType(dataEntryConnectionType))
            {
                return;
            }

            DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(dataEntryConnectionType, null));
        }

        public void BackwardCompatibilityConnection(
            BaseConnectionOverride connectionOverrideEntity, bool legacy)
        {
            OverridePropertyIfExists(this, connectionOverrideEntity, legacy);
        }

        /// <summary>
        /// Data entry connections return their DataEntry part. Every other type returns Web, after
        /// pushing the current WebBrowserUrl into it so the returned object carries the up-to-date
        /// URL.
        /// </summary>
        public BaseConnection GetDataEntryConnection()
        {
            if (this.ConnectionType == ConnectionType.DataEntry)
            {
                return this.DataEntry;
            }

            this.Web.SetWebBrowserUrl(WebBrowserUrl);
            return this.Web;
        }

        public void ClearChildren()
        {
            if (children == null)
            {
                return;
            }

            // Only children whose Parent is this node are detached, so a child that has already
            // been moved under another parent keeps that link.
            foreach (Connection connection in children)
            {
                if (connection.Parent == this)
                {
                    connection.Parent = null;
                }
            }

            this.children.Clear();
        }

        public override void ClearCredentialEntryID()
        {
            bool canSetUserName = CanSetConnectionUserName(this, this.ConnectionType, this.ConnectionSubType, string.Empty);
            bool canSetDomain = CanSetConnectionDomain(this, this.ConnectionType, this.ConnectionSubType, string.Empty);
            bool canSetPassword = CanSetPassword(this, this.ConnectionType, this.ConnectionSubType, string.Empty);

            // Unlinks the credential entry here, then repeats the unlinking on every non-null
            // lazily created sub-connection, so nested parts do not keep pointing at the old
            // credential.
            this.CredentialConnectionID = string.Empty;

            foreach (BaseConnection con in this.LazySubConnections)
            {
                if (con == null)
                {
                    continue;
                }

                con.ClearCredentialEntryID();
            }
        }

        public override void ClearDataEntryPassword()
        {
            // The base class clears its own password first; then each non-null sub-connection
            // clears its own copy.
            base.ClearDataEntryPassword();
            bool canSetPassword = CanSetPassword(this, this.ConnectionType, this.ConnectionSubType, string.Empty);

            foreach (BaseConnection con in this.LazySubConnections)
            {
                if (con == null)
                {
                    continue;
                }

                con.ClearDataEntryPassword();
            }
        }

        public void ClearHost()
        {
            OldPassword = string.Empty;
            MetaInformation.ClearHost();
        }

        /// <summary>
        /// Calls Clone(cloneId: false, deep), because overload resolution prefers the two-parameter
        /// overload over the one with optional parameters. The result therefore always gets a fresh
        /// ID and cleared stamps.
        /// </summary>
        public Connection Clone(bool deep)
        {
            return this.Clone(false, deep);
        }

        /// <summary>
        /// Clone(cloneId, deep); with resetModifiedId the copy also drops the stamps of its last
        /// update, so it reads as unmodified.
        /// </summary>
        public Connection Clone(bool resetModifiedId, bool cloneId = true, bool deep = false)
        {
            // When resetModifiedId is set, the update stamps are blanked after cloning; the
            // creation stamps are left as Clone(cloneId, deep) set them.
            var copy = this.Clone(cloneId, deep);
            if (resetModifiedId && copy != null)
            {
                copy.UpdatedBy = string.Empty;
                copy.UpdateDateTime = null;
            }

            return copy;
        }

        public Connection Clone(bool cloneId, bool deep)
        {
            // RepositoryID and AllowPasswordVariable are saved so the finally block can put them
            // back on this instance, even when cloning throws.
            var oldRepositoryId = RepositoryID;
            bool oldAllowPasswordVariable = AllowPasswordVariable;

            try
            {
                // MemberwiseClone copies the current field values, so the copy is taken while
                // AllowPasswordVariable is false. The copy gets the saved value back further down.
                AllowPasswordVariable = false;

                Connection copy = this.MemberwiseClone() as Connection;
                if (copy != null)
                {
                    if (!cloneId)
                    {
                        Connection.ResetID(copy);
                    }

                    Populate(copy);

                    // MemberwiseClone would leave the copy sharing this node's children list, so
                    // the reference is dropped before any children are added.
                    copy.children = null;
                    if (deep)
                    {
                        foreach (Connection con in this.Children)
                        {
                            // con.Clone(false) resolves to Clone(bool deep) with deep false, so
                            // each child is copied without its own children: a deep clone goes one
                            // level down. With cloneId, the child's original ID is then restored.
                            Connection child = con.Clone(false);
                            if (!cloneId)
                            {
                                Connection.ResetID(child);
                            }
                            else
                            {
                                child.ID = con.ID;
                            }

                            copy.AddConnection(child);
                        }
                    }

                    copy.AllowPasswordVariable = oldAllowPasswordVariable;
                }

                return copy;
            }
            finally
            {
                AllowPasswordVariable = oldAllowPasswordVariable;
                RepositoryID = oldRepositoryId;
            }
        }

        public Connection CloneFastCopy(CloneOptions options = null)
        {
            // Resolves to Clone(cloneId: true, deep: true): IDs are kept and direct children are
            // copied.
            Connection copy = Clone(true, true);
            if (options == null)
            {
                return copy;
            }

            if (options.ResetGroupName)
            {
                // Writing the backing field directly clears the main group of the copy only,
                // without going through the Group property.
                copy.groupMain = null;
            }

            return copy;
        }

        public void Dispose()
        {
            // Image and hash are cleared before the sub-objects are released.
            Image = null;
            ImageMD5 = null;

            if (children != null)
            {
                // Children are detached before the ListChanged handler is removed, and only when
                // the list exists. The sub-objects are checked through their backing fields, so
                // only those that were actually created get disposed.
                ClearChildren();
                children.ListChanged -= OnChildrenChanged;
            }

            if (dataEntry != null)
            {
                dataEntry.Dispose();
            }

            if (ftp != null)
            {
                ftp.Dispose();
            }

            if (security != null)
            {
                security.Dispose();
            }

            if (tools != null)
            {
                tools.Dispose();
            }

            if (web != null)
            {
                web.Dispose();
            }

            base.Dispose();
        }

        public object GetDataEntryProperty(string propertyName)
        {
            return GetProperty("DataEntry", propertyName);
        }

        public object GetProperty(string containerName, string propertyName)
        {
            // With no container name, four aliases map onto connection fields: "Username" reads
            // Parameter and "URL" reads Host. Any other name or container falls through to
            // BusinessHelper.
            if (string.IsNullOrEmpty(containerName))
            {
                switch (propertyName)
                {
                    case "Title":
                        return Name;
                    case "Username":
                        return this.Parameter;
                    case "Notes":
                        return Description;
                    case "URL":
                        return this.Host;
                }
            }

            return BusinessHelper.GetProperty(this, containerName, propertyName);
        }

        public SessionToolsCredential GetToolsCredential()
        {
            // Returns null unless the tools settings allow passing credentials to the tools
            // add-on.
            if (!Tools.AllowCredentialsToToolsAddOn)
            {
                return null;
            }

            // The credentials are prepared on a shallow copy that keeps this ID, and the user
            // name, password and domain are read back from the copy's Tools.
            Connection connection = this.Clone(true, false);
            SessionToolManager.PrepareCredentials(connection);

            return new SessionToolsCredential()
            {
                UserName = connection.Tools.PreparedUserName,
                Password = connection.Tools.PreparedPassword,
                Domain = connection.Tools.PreparedDomain
            };
        }

        public void TryCloneMetaInfo()
        {
            // Clear-text values are moved into their stored fields. A connection string is only
            // copied when the credential type is ConnectionString.
            if (!string.IsNullOrEmpty(ClearTextPassword))
            {
                HostPassword = ClearTextPassword;
            }

            if (!string.IsNullOrEmpty(Credentials.ClearTextConnectionString))
            {
                if (Credentials.CredentialType == CredentialResolverConnectionType.ConnectionString)
                {
                    Credentials.ConnectionString = Credentials.ClearTextConnectionString;
                }
            }

            // OldPassword is captured only when there is no password history and no linked
            // credential entry, since a linked entry supplies its own password.
            if (MetaInformation.PasswordHistory.Length == 0)
            {
                if (string.IsNullOrEmpty(CredentialConnectionID))
                {
                    OldPassword = ConnectionDefinitionManager.GetHostPassword(this);
                }
            }
        }

        public bool HasServerFeatureRole(string role)
        {
            return MetaInformation.CustomServerFeatureRoles != null &&
                   MetaInformation.CustomServerFeatureRoles.Contains(role);
        }

        public bool HasServerFeatureRoleString(string role)
        {
            // The parse is case-sensitive. A numeric string such as "99" also parses, then fails
            // the IsDefined check and returns false. Text that is not an enum name is looked up in
            // the custom roles list instead.
            if (Enum.TryParse(role, false, out ServerFeatureRole serverFeatureRole))
            {
                return HasServerFeatureRole(serverFeatureRole);
            }

            return HasServerFeatureRole(role);
        }

        /// <summary>
        /// Undefined numeric enum values return false. Terminal, VMware, XenServer and HyperV use
        /// dedicated flags, and HyperV is also true for HyperV connections. Every other role is
        /// matched by its enum name in ServerFeatureRoles.
        /// </summary>
        public bool HasServerFeatureRole(ServerFeatureRole role)
        {
            if (!Enum.IsDefined(typeof(ServerFeatureRole), role))
            {
                return false;
            }

            switch (role)
            {
                case ServerFeatureRole.Terminal:
                    return MetaInformation.IsTerminalServer;
                case ServerFeatureRole.VMware:
                    return MetaInformation.IsVMwareServer;
                case ServerFeatureRole.XenServer:
                    return MetaInformation.IsXenServer;
                case ServerFeatureRole.HyperV:
                    return MetaInformation.IsHyperVServer || this.ConnectionType == ConnectionType.HyperV;
                default:
                    return MetaInformation.ServerFeatureRoles != null && MetaInformation.ServerFeatureRoles.Contains(
                        role.ToString());
            }
        }

        public bool IsRemoteApplicationProgram(string name)
        {
            // Null on either side counts as empty, so a null name matches an unset program. The
            // comparison is ordinal and ignores case.
            return string.Compare(StringUtils.NullToEmpty(name),
                StringUtils.NullToEmpty(RDP.RemoteApplicationProgram), StringComparison.OrdinalIgnoreCase) == 0;
        }

        public void RemoveConnection(Connection con)
        {
            if (con == null)
            {
                return;
            }

            if (children != null)
            {
                // Removal first uses the list's own equality. If that finds nothing, the first
                // child with the same ID is removed instead, which covers a different instance of
                // the same entry.
                bool removedOk = children.Remove(con);
                if (!removedOk)
                {
                    foreach (Connection child in children)
                    {
                        if (child.ID == con.ID)
                        {
                            bool removed = children.Remove(child);
                            break;
                        }
                    }
                }
            }

            // Parent is cleared even when con was not found in the list.
            con.Parent = null;
        }

        public bool ReplaceStringInGroupName(string oldGroupName, string newGroupName)
        {
            // Connections with no group are left untouched and report no change.
            if (string.IsNullOrEmpty(Group))
            {
                return false;
            }

            if (this.ConnectionType == ConnectionType.Group)
            {
                // A group node whose path equals the old path takes the last backslash segment of
                // the new path as its name. For example "X\Y\Z" gives "Z".
                if (Group == oldGroupName)
                {
                    this.Name = newGroupName.Substring(newGroupName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1);
                }
            }

            // Group holds ';'-separated paths. Each one is replaced when it equals the old path
            // exactly, or re-rooted when it starts with the old path plus a backslash, so "A" also
            // rewrites "A\B" but not "AB".
            string[] split = Group.Split(';');
            string oldGroup = Group;
            split = split.Select((e) =>
            {
                if (e == oldGroupName)
                {
                    return newGroupName;
                }

                if (e.StartsWith(oldGroupName + "\\"))
                {
                    return newGroupName + e.Substring(oldGroupName.Length);
                }
                return e;
            }).ToArray();

            // Starting from an empty seed, each entry is appended as ';' plus the entry, unless it
            // equals the text accumulated so far, ignoring case. The return value compares the
            // rebuilt string with the previous one.
            Group = split.Aggregate(string.Empty, (x, y) => x.ToLower() == y.ToLower() ? x : $"{x};{y}");
            return oldGroup != Group;
        }

        public void SetGroupMainForSaving(string group)
        {
            groupMain = @group;
        }

        public void SetInternalFormattedName()
        {
            formattedName = null;
        }

        public bool SetCredentials(string userName, string password, string domain)
        {
            // Returns the outcome of CanSetCredentials for this connection's type and subtype with
            // the given values; the same pattern holds for the domain, password, violation and
            // user-name helpers below.
            return CanSetCredentials(this, this.ConnectionType, this.ConnectionSubType, userName, password, domain);
        }

        public bool SetDataEntryProperty(string propertyName, object value)
        {
            return SetProperty("DataEntry", propertyName, value);
        }

        public bool CanSetDomain(string domain)
        {
            return CanSetConnectionDomain(this, this.ConnectionType, this.ConnectionSubType, domain);
        }

        public bool SetPassword(string password)
        {
            return CanSetPassword(this, this.ConnectionType, this.ConnectionSubType, password);
        }

        public bool SetPasswordViolation(bool force)
        {
            return CanSetPasswordViolation(this, this.ConnectionType, this.ConnectionSubType, force);
        }

        public bool SetProperty(string path, string propertyName, object value)
        {
            return BusinessHelper.SetProperty(this, path, propertyName, value);
        }

        public void SetUrl(string url, bool forceVaultUrl = false)
        {
            // Web browser connections store the URL directly. Data entries store it only when a
            // Web connection type is registered; otherwise the URL reaches MetaInformation.Website
            // only if forceVaultUrl is set, and is dropped if not.
            if (connectionType == ConnectionType.WebBrowser)
            {
                WebBrowserUrl = url;
                return;
            }

            if (connectionType == ConnectionType.DataEntry)
            {
                DataEntryConnectionTypeInfo info = this.DataEntry.GetConnectionTypeInfo(DataEntryConnectionType.Web, string.Empty);
                bool type = info != null && this.DataEntry.GetConnectionTypeInfo(DataEntryConnectionType.Web, string.Empty).DataEntryConnectionType == DataEntryConnectionType.Web;
                if (type)
                {
                    this.DataEntry.Url = url;
                    return;
                }
            }

            if (forceVaultUrl)
            {
                MetaInformation.Website = url;
            }
        }

        public bool CanSetUserName(string userName)
        {
            return CanSetConnectionUserName(this, this.ConnectionType, this.ConnectionSubType, userName);
        }

        public bool CanUseCredential()
        {
            // True for AD consoles, or for groups whose details say Domain. The backing field is
            // checked first, so a connection without group details returns false.
            if (this.ConnectionType != ConnectionType.ADConsole && (this.groupDetails == null || this.GroupDetails.GroupType != GroupConnectionType.Domain))
            {
                return false;
            }

            return true;
        }

        public bool IsAddOnConnection()
        {
            return this.ConnectionType == ConnectionType.AddOn;
        }

        public bool IsAgent()
        {
            return this.ConnectionType == ConnectionType.Agent;
        }

        public bool IsAWS()
        {
            return this.ConnectionType == ConnectionType.Aws;
        }

        public bool IsAzure()
        {
            return this.ConnectionType == ConnectionType.Azure;
        }

        public bool IsAzureTableStorage()
        {
            return this.ConnectionType == ConnectionType.AzureTableStorage
                   || this.ConnectionType == ConnectionType.AzureQueueStorage
                   || this.ConnectionType == ConnectionType.AzureBlobStorage;
        }

        public bool IsBeyondTrustPasswordSafe()
        {
            return this.ConnectionType == ConnectionType.BeyondTrustPasswordSafeConsole
                   || this.ConnectionType == ConnectionType.BeyondTrustPasswordSafe;
        }

        public bool IsBoxNet()
        {
            return this.ConnectionType == ConnectionType.BoxNet;
        }

        public bool IsChromeRemoteDesktop()
        {
            return this.ConnectionType == ConnectionType.ChromeRemoteDesktop;
        }

        public bool IsCitrix()
        {
            return this.ConnectionType == ConnectionType.ICA || this.ConnectionType == ConnectionType.CitrixWeb;
        }

        public bool IsCloudBerryRemoteAssistant()
        {
            return this.ConnectionType == ConnectionType.CloudBerryRemoteAssistant;
        }

        public bool IsCommandLine()
        {
            // A connection without a command part is never a command line.
            if (cmd == null)
            {
                return false;
            }

            if (this.ConnectionType == ConnectionType.CommandLine)
            {
                return !this.Cmd.IsEmpty;
            }

            // Tools counts as a script type when the tools part does not exist, has no type, or is
            // one of the listed script runners; only then can session tool types qualify.
            bool scriptType = tools == null || this.Tools.ConnectionType == SessionToolConnectionType.None ||
                              this.Tools.ConnectionType == SessionToolConnectionType.PSExec ||
                              this.Tools.ConnectionType == SessionToolConnectionType.VBScript ||
                              this.Tools.ConnectionType == SessionToolConnectionType.WASPPowerShell ||
                              this.Tools.ConnectionType == SessionToolConnectionType.AutoIT ||
                              this.Tools.ConnectionType == SessionToolConnectionType.AutoHotKey ||
                              this.Tools.ConnectionType == SessionToolConnectionType.JitBit ||
                              this.Tools.ConnectionType == SessionToolConnectionType.SSHCommandLine ||
                              this.Tools.ConnectionType == SessionToolConnectionType.AppleScript;

            if (this.ConnectionType == ConnectionType.SessionTool && scriptType)
            {
                return !this.Cmd.IsEmpty;
            }

            if (this.ConnectionType == ConnectionType.HostSessionTool && scriptType)
            {
                return !this.Cmd.IsEmpty;
            }

            return false;
        }

        public bool IsControlUp()
        {
            // The tools field is checked first, so the ControlUp check does not touch the Tools
            // property when no tools part exists.
            return this.ConnectionType == ConnectionType.ControlUp || (tools != null && this.Tools.ControlUpIsSupported);
        }

        public bool IsCorrectlyLatest()
        {
            // True exactly when a creation time is set; ResetID clears it.
            return CreationDateTime.HasValue;
        }

        public bool IsCredential()
        {
            // Besides Credential entries, a connection counts when its credential link equals one
            // fixed literal key.
            return this.ConnectionType == ConnectionType.Credential || CredentialConnectionID == "str_global.sdk_db.hyperv";
        }

        public bool IsCustomer()
        {
            return this.ConnectionType == ConnectionType.Customer;
        }

        public bool IsCyberArk()
        {
            return this.ConnectionType == ConnectionType.CyberArkPSM || this.ConnectionType == ConnectionType.CyberArkJump;
        }

        public bool IsDameware()
        {
            return this.ConnectionType == ConnectionType.Dameware;
        }

        public bool IsDataEntryEx()
        {
            // Web browser entries count as data entries only when they carry security questions.
            return this.ConnectionType == ConnectionType.DataEntry || (this.ConnectionType == ConnectionType.WebBrowser && HasSecurityQuestions);
        }

        public bool IsDataReporting()
        {
            return this.ConnectionType == ConnectionType.DataReport || this.ConnectionType == ConnectionType.Database;
        }

        public bool IsDescriptionDefined()
        {
            // An empty or null RTF description counts as undefined, and so does an exact match of
            // the fixed RTF literal below, including its line break; any other text counts as
            // defined.
            if (string.IsNullOrEmpty(DescriptionRtf))
            {
                return false;
            }

            return DescriptionRtf != @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fnil\fcharset0 Arial;}}
\viewkind4\uc1\pard\f0\fs20\par}";
        }

        public bool IsDeskRoll()
        {
            return this.ConnectionType == ConnectionType.DeskRoll;
        }
    }
}
