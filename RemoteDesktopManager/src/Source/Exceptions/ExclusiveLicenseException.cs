using System;

namespace Daldevel.RemoteDesktopManager.Source.Exceptions
{
    /// <summary>
    /// An exclusive licence would stand beside other licences of the data source; the licence
    /// dialog throws it to stop validating the token's other licences.
    /// </summary>
    public class ExclusiveLicenseException : Exception
    {
    }
}
