using System;

namespace Client
{
    /// <summary>
    /// The platform the front end runs on, for views that load a platform-specific nib.
    /// </summary>
    public static class ClientApplication
    {
        public static bool IsMac() => OperatingSystem.IsMacOS();
    }
}
