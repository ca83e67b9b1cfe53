using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base for the contact kinds: the kind's name, contact type and icon.
    /// </summary>
    public class ContactTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<ContactConnectionType>
    {
        #region Constructors
        protected ContactTypeDescriptor(string name, ContactConnectionType connectionType, string svgName)
            : base(name, connectionType, svgName)
        {
        }
        #endregion

        #region Properties

        public ContactConnectionType ConnectionType
        {
            get { return ToContactConnectionType(TypeValue); }
            protected set { TypeValue = value; }
        }

        public override string NameID => NameIDManager.GetNameID(ConnectionType, SubType);

        public override string TypeID => ContactTypeManager.GetTypeID(ConnectionType, SubType);

        /// <summary>Where the add-entry window lists the kind; Undefined unless a kind says.</summary>
        public ConnectionUniversalCategory UniversalCategory { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// A descriptor's type value as a contact kind; anything else is the default kind.
        /// </summary>
        public static ContactConnectionType ToContactConnectionType(object typeValue)
        {
            return typeValue is ContactConnectionType contactConnectionType ? contactConnectionType : ContactConnectionType.Default;
        }

        #endregion
    }
}
