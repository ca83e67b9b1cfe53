/*
 * Pairs a linked Connection with a LinkedConnectionInfoOrigin value. The constructor sets both,
 * and both stay settable afterwards.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class LinkedConnectionInfo
    {

        public LinkedConnectionInfo(Connection connection, LinkedConnectionInfoOrigin linkedConnectionInfoOrigin)
        {
            LinkedConnection = connection;
            LinkedConnectionOrigin = linkedConnectionInfoOrigin;
        }

        public Connection LinkedConnection { get; set; }
        public LinkedConnectionInfoOrigin LinkedConnectionOrigin { get; set; }
    }
}
