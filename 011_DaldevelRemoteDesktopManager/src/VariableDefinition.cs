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
    }
}
