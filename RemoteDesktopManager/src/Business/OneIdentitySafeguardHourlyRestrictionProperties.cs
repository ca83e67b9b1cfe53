/*
 * Per-weekday arrays of valid hours plus a flag that turns the restriction on.
 * EnableHourlyRestrictions starts false, and each day's array starts null. The class only stores
 * the values, so nothing here checks the range, order or duplicates of the integers.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardHourlyRestrictionProperties
    {
        public bool EnableHourlyRestrictions {
            get;
            set;
        }

        public int[] FridayValidHours {
            get;
            set;
        }

        public int[] MondayValidHours {
            get;
            set;
        }

        public int[] SaturdayValidHours {
            get;
            set;
        }

        public int[] SundayValidHours {
            get;
            set;
        }

        public int[] ThursdayValidHours {
            get;
            set;
        }

        public int[] TuesdayValidHours {
            get;
            set;
        }

        public int[] WednesdayValidHours {
            get;
            set;
        }

        public OneIdentitySafeguardHourlyRestrictionProperties()
        {
        }
    }
}
