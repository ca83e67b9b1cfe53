using System.Globalization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Accessors of the strings this code reads by number (A.Z, A.StringTable.Get and the nested
    /// accessor classes). Their table is not part of this source, so each number gives itself as its
    /// string (each stays distinct); nothing is decoded.
    /// </summary>
    internal static class A
    {
        public static string Z(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A table read by index (WaitProgressWindowController): element i is i's string.
        /// </summary>
        public static string[] c00d()
        {
            var table = new string[12];
            for (var i = 0; i < table.Length; i++)
            {
                table[i] = Z(i);
            }

            return table;
        }

        internal static class StringTable
        {
            public static string Get(int id)
            {
                return Z(id);
            }
        }

        internal static class c67b90ba0f74c5c010e1349bc35cb2671
        {
            public static string cdb4e4dafdd283303a7a2ae4ad7df810c(int id)
            {
                return Z(id);
            }
        }

        internal static class cd48ca04dd4dccf1be894a882c9925fe3
        {
            public static string cdb4e4dafdd283303a7a2ae4ad7df810c(int id)
            {
                return Z(id);
            }
        }

        internal static class ae9796a813c5b4e370300d34c52fed221
        {
            public static string _(int id)
            {
                return Z(id);
            }
        }
    }
}
