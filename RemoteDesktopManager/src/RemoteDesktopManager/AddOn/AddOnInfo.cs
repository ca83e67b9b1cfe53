using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// What the program knows of an installed add-on: its identity, its name and whether it ships with the program.
    /// </summary>
    public class AddOnInfo
    {
        public AddOnInfo(Guid addOnID, string name, bool isIntegrated)
        {
            AddOnID = addOnID;
            Name = name;
            IsIntegrated = isIntegrated;
        }

        public Guid AddOnID { get; }

        public string Name { get; }

        public bool IsIntegrated { get; }
    }
}
