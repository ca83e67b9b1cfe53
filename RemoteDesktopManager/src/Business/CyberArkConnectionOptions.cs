/*
 * Holds three values supplied when a connection is opened; the private setters mean they cannot
 * change after construction.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkConnectionOptions
    {
        #region Properties

        public string Reason { get; private set; }
        public string TicketingSystem { get; private set; }
        public string TicketNumber { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Arguments come in number, system, reason order, which differs from the order the
        /// properties are declared in.
        /// </summary>
        public CyberArkConnectionOptions(string ticketNumber, string ticketingSystem, string reason)
        {
            TicketNumber = ticketNumber;
            TicketingSystem = ticketingSystem;
            Reason = reason;
        }

        #endregion Constructors
    }
}
