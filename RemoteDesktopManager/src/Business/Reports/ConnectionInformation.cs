/*
 * Groups twelve lists of string-array rows, each list one named section of a connection
 * information report. The constructor reads the sections by position, and GetAll returns them in
 * that same order. GetAll's result can therefore be passed back to the constructor to rebuild the
 * same sections.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Reports
{
    public class ConnectionInformation
    {
        public ConnectionInformation(List<string[]>[] list)
        {
            // The array must hold at least twelve entries, or indexing throws
            // IndexOutOfRangeException. Entries past index 11 are ignored, and the lists
            // themselves are shared rather than copied.
            this.TitleSection = list[0];
            this.ComputerList1 = list[1];
            this.ComputerLinks = list[2];
            this.ComputerList2 = list[3];
            this.ContactList = list[4];
            this.ContactPhones = list[5];
            this.ContactLinks = list[6];
            this.PurchaseList = list[7];
            this.NotesList = list[8];
            this.CustomList = list[9];
            this.DriveList = list[10];
            this.StatisticsList = list[11];
        }

        public List<string[]> ComputerLinks { get; }

        public List<string[]> ComputerList1 { get; }

        public List<string[]> ComputerList2 { get; }

        public List<string[]> ContactLinks { get; }

        public List<string[]> ContactList { get; }

        public List<string[]> ContactPhones { get; }

        public List<string[]> CustomList { get; }

        public List<string[]> DriveList { get; }

        public List<string[]> NotesList { get; }

        public List<string[]> PurchaseList { get; }

        public List<string[]> StatisticsList { get; }

        public List<string[]> TitleSection { get; }

        public List<string[]>[] GetAll()
        {
            // A new array is built on each call, but it holds the same list instances as the
            // properties.
            return new List<string[]>[]
            {
                this.TitleSection,
                this.ComputerList1,
                this.ComputerLinks,
                this.ComputerList2,
                this.ContactList,
                this.ContactPhones,
                this.ContactLinks,
                this.PurchaseList,
                this.NotesList,
                this.CustomList,
                this.DriveList,
                this.StatisticsList
            };
        }
    }
}
