using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The descriptor of a macro, script or tool kind (SessionToolConnectionType): where it shows
    /// and how it runs.
    /// </summary>
    public abstract class SessionToolConnectionTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<SessionToolConnectionType>
    {
        protected SessionToolConnectionTypeDescriptor(string name, SessionToolConnectionType connectionType, string svgName)
            : base(name, connectionType, svgName)
        {
        }

        public virtual MacroScriptToolCategory Category => MacroScriptToolCategory.Macro;

        public SessionToolConnectionType ConnectionType
        {
            get => (SessionToolConnectionType)this.TypeValue;
            protected set => this.TypeValue = value;
        }

        public MacroScriptToolVisibility DefaultVisibility { get; protected set; }

        /// <summary>Where the add-entry window lists the kind; Undefined unless a kind says.</summary>
        public ConnectionUniversalCategory UniversalCategory { get; protected set; }

        /// <summary>
        /// A kind no longer offered: its entries stay readable but new ones can't be made.
        /// </summary>
        public bool IsRemoved { get; protected set; }

        public override string NameID => NameIDManager.GetNameID(this.ConnectionType, this.SubType);

        /// <summary>
        /// Whether the tool can also run against the host of the session it is started from.
        /// </summary>
        public bool SupportHostSessionTool { get; protected set; }

        /// <summary>
        /// Whether the tool can run on its own, outside a session.
        /// </summary>
        public bool CanExecuteStandalone { get; protected set; } = true;

        /// <summary>
        /// The options a tool's entry offers (batch, agent, target connection, prompts); on unless the kind turns them off.
        /// </summary>
        public bool SupportAllowBatchExecute { get; protected set; } = true;

        public bool SupportAllowRunViaAgent { get; protected set; } = true;

        public bool SupportAutomaticallyOpenTargetConnection { get; protected set; } = true;

        public bool SupportCloseTargetConnectionAfterExecution { get; protected set; } = true;

        public bool SupportPromptForConfirmation { get; protected set; } = true;

        public bool SupportPromptForHost { get; protected set; } = true;

        public override string TypeID => SessionToolTypeManager.GetTypeID(this.ConnectionType, this.SubType);

        /// <summary>
        /// The runner that executes the tool; null for a kind that can't run here.
        /// </summary>
        public virtual BaseSessionToolRunner CreateRunner()
        {
            return null;
        }

        public override object GetConnectionType()
        {
            return this.ConnectionType;
        }

        /// <summary>
        /// A descriptor's type value as a tool kind; null maps to None, any other value must unbox to
        /// SessionToolConnectionType.
        /// </summary>
        public static SessionToolConnectionType ToSessionToolConnectionType(object connectionTypeValue)
        {
            return connectionTypeValue == null ? SessionToolConnectionType.None : (SessionToolConnectionType)connectionTypeValue;
        }
    }
}
