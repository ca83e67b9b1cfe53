/*
 * Three-state boolean: Default (0) means unset, then True 1 and False 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum DefaultBoolean : int
    {
        Default = 0,
        True = 1,
        False = 2
    }
}
