/*
 * Plain data holders for a company and for a machine, each identified by a string ID; the
 * constructors set every string to empty so a new object has no null fields.
 */
using Newtonsoft.Json;
using System.Net.WebSockets;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoToAssistCompany
    {
        public GoToAssistCompany()
        {
            CompanyName = string.Empty;
            CompanyId = string.Empty;
        }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
    }

    public class GoToAssistMachine
    {
        public GoToAssistMachine()
        {
            MachineName = string.Empty;
            MachineStatus = string.Empty;
            MachineUuid = string.Empty;
        }
        public string MachineName { get; set; }
        public string MachineStatus { get; set; }
        public string MachineUuid { get; set; }
    }
}
