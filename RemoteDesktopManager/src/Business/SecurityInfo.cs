using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Rights and identity data for a user. When SerializeForOffline is set, extra members are
    /// written for offline login.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    public class SecurityInfo
    {
        public SecurityInfo()
        {
            // A new instance always lists one repository with the empty ID, never an empty array.
            this.Repositories = new Repository[] { new Repository(Guid.Empty) };
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can change add.
        /// </summary>
        /// <value><c>true</c> if this instance can change add; otherwise, <c>false</c>.</value>
        public bool CanAdd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can delete.
        /// </summary>
        /// <value><c>true</c> if this instance can delete; otherwise, <c>false</c>.</value>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can change edit.
        /// </summary>
        /// <value><c>true</c> if this instance can change edit; otherwise, <c>false</c>.</value>
        public bool CanEdit { get; set; }

        /// <summary>
        /// Gets or sets the current Roles for Admin, ReadOnly, ReadWrite, readWriteOwner and GroupInfoList
        /// </summary>
        /// <value>The current Roles.</value>
        public string[] CurrentRolesForOfflineOnly { get; set; }

        /// <summary>
        /// The customSecurity parameters
        /// </summary>
        /// <value>The customSecurity elements.</value>
        public CustomSecurity CustomSecurity { get; set; }

        /// <summary>
        /// Gets or sets the group infos
        /// </summary>
        /// <value>The group infos.</value>
        public String[] GroupInfos { get; set; }

        /// <summary>
        /// Gets or sets if all groupinfo
        /// </summary>
        /// <value>The group info list.</value>
        public GroupInfoEntity[] AllGroupInfos { get; set; }

        /// <summary>
        /// Gets or sets if the user is an administrator
        /// </summary>
        /// <value>Administrator value.</value>
        public bool IsAdministrator { get; set; }

        /// <summary>
        /// Gets or sets whether changing password should be allowed locally when supported.
        /// </summary>
        /// <value><c>true</c> if this instance can change add; otherwise, <c>false</c>.</value>
        public bool IsChangePasswordAllowed { get; set; }

        /// <summary>
        /// Whether the user owns the current vault, kept with the rest for offline use.
        /// </summary>
        public bool IsVaultOwner { get; set; }

        /// <summary>
        /// Gets or sets the offline hash.
        /// </summary>
        /// <value>The offline hash.</value>
        public string OfflineHash { get; set; }

        /// <summary>
        /// Gets or sets the username used to connect to the data.
        /// </summary>
        /// <value>The username used to connect to the data.</value>
        public string OfflineUser { get; set; }

        /// <summary>
        /// Gets or sets the user used to connect to the data.
        /// </summary>
        /// <value>The user used to connect to the data.</value>
        public UserEntity OfflineUserEntity { get; set; }

        /// <summary>
        /// Gets or sets the repositories
        /// </summary>
        /// <value>The repositories.</value>
        public Repository[] Repositories { get; set; }

        /// <summary>
        /// The security values to set group info on the server
        /// </summary>
        /// <value>The security values.</value>
        public List<string> SecurityValues { get; set; }

        /// <summary>
        /// Gets or sets if we want to serialize the object in an extended format
        /// </summary>
        /// <value><c>true</c> if [serialize for offline]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool SerializeForOffline { get; set; }

        /// <summary>
        /// XmlSerializer's ShouldSerialize pattern. Since SerializeForOffline carries [XmlIgnore],
        /// this method has no effect on output.
        /// </summary>
        public bool ShouldSerializeSerializeForOffline()
        {
            return this.SerializeForOffline;
        }

        /// <summary>
        /// UserOverrideString is written only when SerializeForOffline is true. Otherwise it is
        /// omitted and reads back as null.
        /// </summary>
        public bool ShouldSerializeUserOverrideString()
        {
            return this.SerializeForOffline;
        }

        /// <summary>
        /// User unique ID.
        /// </summary>
        /// <value>The user unique ID.</value>
        public Guid? UserInfoID { get; set; }

        /// <summary>
        /// User information to override username(connection).
        /// </summary>
        /// <value>The user override string.</value>
        public string UserOverrideString { get; set; }
    }
}
