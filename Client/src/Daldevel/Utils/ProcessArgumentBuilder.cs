using System.Collections.Generic;

namespace Daldevel.Utils
{
    /// <summary>
    /// Collects a process's command-line arguments in order; ToString joins them with spaces.
    /// </summary>
    public class ProcessArgumentBuilder
    {
        private readonly List<string> arguments = new List<string>();

        public void AddSwitch(string name)
        {
            arguments.Add(name);
        }

        public void AddSwitch(string name, string value)
        {
            arguments.Add(name.TrimEnd() + " " + value);
        }

        public void AddValue(string value)
        {
            arguments.Add(value);
        }

        public override string ToString()
        {
            return string.Join(" ", arguments);
        }
    }
}
