using System.Globalization;

namespace A
{
    /// <summary>
    /// Accessor of the strings the front end reads by number. Their table is not part of this source, so each
    /// number gives itself as its string (each stays distinct); nothing is decoded.
    /// </summary>
    internal static class cd48ca04dd4dccf1be894a882c9925fe3
    {
        public static string cdb4e4dafdd283303a7a2ae4ad7df810c(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
