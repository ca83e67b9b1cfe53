using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Default is 0, so an unset value means Default.
    /// </summary>
    [AngularModelGenerator]
    public enum VNCEmbeddedType
    {
        Default = 0,
        UltraVNC = 1,
        // The application's own embedded VNC client, the default SetDefaultOptions gives new entries.
        Embedded = 2,
    }
}
