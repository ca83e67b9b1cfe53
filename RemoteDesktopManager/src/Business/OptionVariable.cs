using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// A variable the user defines in the options, with the value it expands to.
    /// </summary>
    [Serializable]
    public class OptionVariable
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }
    }
}
