/*
 * Serializable value object holding an alarm entry's code, employee, note and protection flag. The
 * constructor assigns the starting values, because DefaultValue attributes only describe defaults
 * and never assign them.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryAlarmValue
    {
        public DataEntryAlarmValue()
        {
            this.Employee = String.Empty;
            this.AlarmCode = String.Empty;
            this.Note = String.Empty;
            // Entries start protected, matching the DefaultValue(true) on IsProtected.
            this.IsProtected = true;
        }

        [DefaultValue("")]
        public string AlarmCode { get; set; }

        [DefaultValue("")]
        public string EmployeeCode { get; set; }

        [DefaultValue(true)]
        public bool IsProtected { get; set; }

        [DefaultValue("")]
        public string Employee { get; set; }

        [DefaultValue("")]
        public string Note { get; set; }
    }
}
