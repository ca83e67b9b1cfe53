/*
 * Enforcement choices for password templates, numbered 0 to 5; Default 0 is a separate value from
 * None 1.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum PasswordTemplateEnforcementEnum
    {
        Default = 0,
        None = 1,
        Inherited = 2,
        DataSource = 3,
        Warning = 4,
        Error = 5
    }
}
