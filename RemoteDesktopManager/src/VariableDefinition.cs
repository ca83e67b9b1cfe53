namespace Daldevel.RemoteDesktopManager
{
    /// <summary>A built-in variable the variable service lists: its name (as typed in a field) and what it stands for.</summary>
    public class VariableDefinition
    {
        public VariableDefinition(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Description { get; set; }
        public string Name { get; set; }

        /// <summary>The group the variable is listed under: the built-in variables are all the entry's.</summary>
        public string GroupName => "Session";

        /// <summary>The built-in variables are expanded on an entry, so they are offered in the entry's (Session) mode.</summary>
        public bool IsSupportedMode(VariableMode mode) => mode == VariableMode.Session;

        /// <summary>Whether the variable is expanded in an ad hoc value (a host typed to connect): the built-in ones all are.</summary>
        public bool SupportAddhoc => true;

        /// <summary>The name as it is typed in a field: $NAME$.</summary>
        public string GetFormatedName(VariableMode mode) => "$" + Name + "$";
    }
}
