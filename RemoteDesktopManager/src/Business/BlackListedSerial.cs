/*
 * Groups a comment, a date string and the serial numbers they apply to.
 */
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BlackListedSerial
    {
        public BlackListedSerial(string comment, string date, string[] serials)
        {
            Comment = comment;
            Date = date;
            Serials = serials;

            // At construction a null serial array becomes ArrayUtils.Empty, so Serials can be
            // enumerated without a null check unless it is later set to null.
            if (Serials == null)
            {
                Serials = ArrayUtils.Empty;
            }
        }
        
        public string Comment { get; set; }

        public string Date { get; set; }

        public string[] Serials { get; set; }
    }
}
