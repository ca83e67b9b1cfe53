/*
 * Font rendering quality numbered 0 to 3; Default 0 comes before the specific choices.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalFontQuality
    {
        Default = 0,
        AntiAliased = 1,
        NonAntiAliased = 2,
        ClearType = 3,
    }
}
