using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base for the folder kinds. Each kind has its folder icon and a legacy icon that
    /// GroupConnectionTypeManager.UseLegacyImage switches to, and the variable mode and prefix its
    /// variables use.
    /// </summary>
    public class GroupConnectionTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<GroupConnectionType>
    {
        #region Constructors
        protected GroupConnectionTypeDescriptor(string name, GroupConnectionType connectionType, string svgName, string svgLegacyName)
            : base(name, connectionType, svgName)
        {
            SvgLegacyName = svgLegacyName;
        }
        #endregion

        #region Properties

        public GroupConnectionType ConnectionType
        {
            get { return ToGroupConnectionType(TypeValue); }
            protected set { TypeValue = value; }
        }

        /// <summary>The add-entry window's section for the kind: General unless a kind says.</summary>
        public virtual GroupCategory Category => GroupCategory.General;

        public override ImagePaletteType ImagePaletteType => ImagePaletteType.BlackAndWhite;

        /// <summary>Where the add-entry window lists the kind; Undefined unless a kind says.</summary>
        public ConnectionUniversalCategory UniversalCategory { get; protected set; }

        public override string NameID => NameIDManager.GetNameID(ConnectionType, SubType);

        public new string SvgName
        {
            get { return base.SvgName; }
            set { base.SvgName = value; }
        }

        public string SvgLegacyName { get; }

        public bool SupportCredentialRepository { get; protected set; }

        public bool SupportCredentials { get; protected set; }

        public override string TypeID => GroupConnectionTypeManager.GetTypeID(ConnectionType, SubType);

        public virtual VariableMode VariableMode => VariableMode.Group;

        public virtual string VariablePrefix => "GROUP";

        #endregion

        #region Methods

        /// <summary>
        /// A descriptor's type value as a folder kind; anything else is a plain folder.
        /// </summary>
        public static GroupConnectionType ToGroupConnectionType(object typeValue)
        {
            return typeValue is GroupConnectionType groupConnectionType ? groupConnectionType : GroupConnectionType.Folder;
        }

        #endregion
    }
}
