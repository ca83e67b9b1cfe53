/*
 * VNC client types numbered 0 to 6; RealVNC is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Includes holds 0 and 4, cast from RealVNC and DefaultEmbeddedConfiguration.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { (int)VNCType.RealVNC, (int)VNCType.DefaultEmbeddedConfiguration })]
    public enum VNCType
    {
        RealVNC = 0,
        TightVNC = 1,
        UltraVNC = 2,
        Configured = 3,
        DefaultEmbeddedConfiguration = 4,
        RealVNCPlus = 5,
        TigerVNC = 6,
    }
}
