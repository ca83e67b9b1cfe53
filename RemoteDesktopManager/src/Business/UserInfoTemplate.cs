using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    using Daldevel.RemoteDesktopManager;

    /// <summary>
    /// Represents an entity of type <see cref="T:UserInfoTemplate" />.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class UserInfoTemplate
    {
        /// <summary>
        /// Created up front so a new template never returns null here. The setter still accepts
        /// null.
        /// </summary>
        private CustomSecurity customSecurity = new CustomSecurity();

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInfoTemplate"/> class.
        /// </summary>
        public UserInfoTemplate()
        {
            this.HasUserVaultAccess = true;
            // Matches the DefaultValue on UserType, so a new template starts at the declared
            // default.
            this.UserType = UserType.User;
        }

        /// <summary>
        /// The user license type.
        /// <para>
        /// The default value is <see cref="F:UserLicenceTypeMode.Default" />.
        /// </para>
        /// </summary>
        [DefaultValue(UserLicenceTypeMode.Default)]
        public UserLicenceTypeMode UserLicenceType { get; set; }

        /// <summary>
        /// The user type.
        /// <para>
        /// The default value is <see cref="F:UserType.User" />.
        /// </para>
        /// </summary>
        [DefaultValue(UserType.User)]
        public UserType UserType { get; set; }

        /// <summary>
        /// Gets or sets the custom security.
        /// </summary>
        /// <value>The custom security.</value>
        public CustomSecurity CustomSecurity
        {
            get
            {
                return this.customSecurity;
            }

            set
            {
                this.customSecurity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is Empty.
        /// </summary>
        /// <value>
        /// true if this instance is empty; otherwise, false.
        /// </value>
        public bool IsEmpty
        {
            get
            {
                // The whole object is serialized on every read.
                var xml = this.ToXml();

                // Only the root attributes decide emptiness. With the open-tag form, nothing after
                // the opening tag is examined. The strings must match the serialized attribute
                // names, values and order exactly.
                return string.IsNullOrEmpty(xml)
                       || xml.Contains(@"<UserInfoTemplate UserLicenceType=""Default"" UserType=""User"" />")
                       || xml.Contains(@"<UserInfoTemplate UserLicenceType=""Default"" UserType=""User"">");
            }
        }

        /// <summary>
        /// Whether users made from the template get a user vault (as UserSecurityEntity, true by default).
        /// </summary>
        [DefaultValue(true)]
        public bool HasUserVaultAccess { get; set; }

        public UsageProfile UsageProfile { get; set; }

        /// <summary>
        /// The vaults users made from the template are given access to.
        /// </summary>
        public Guid[] UserDefaultVaultIDs { get; set; }
    }
}
