/*
 * External RDP application choice; Default is 0 and Thinstuff 1.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Includes holds 0, from Default, and the plain integer 4.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { (int)RDPApplicationExternal.Default, 4 })]
    public enum RDPApplicationExternal
    {
        Default = 0,
        Thinstuff = 1,
    }
}
