/*
 * Proxy choices None, Link and Custom, numbered 0 to 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Includes holds 0, from None, and the plain integer 4.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { (int)ProxyMode.None, 4 })]
    public enum ProxyMode
    {
        None = 0,
        Link = 1,
        Custom = 2
    }
}
