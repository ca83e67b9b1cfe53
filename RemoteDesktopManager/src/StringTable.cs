using System.Globalization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Accessor of the strings this code reads by number. Their table is not part of this source, so
    /// each number gives itself as its string (each stays distinct); nothing is decoded.
    /// </summary>
    internal static class StringTable
    {
        public static string Get(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
