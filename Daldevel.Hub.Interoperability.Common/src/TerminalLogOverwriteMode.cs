/*
 * What to do with an existing log file: Default, Prompt, Append or Overwrite, 0 to 3.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalLogOverwriteMode
    {
        Default = 0,
        Prompt = 1,
        Append = 2,
        Overwrite = 3,
    }
}
