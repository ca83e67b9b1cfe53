/*
 * Connection data for an agent session that adds only Copy, a shallow MemberwiseClone sharing
 * reference fields with the original.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AgentConnection : BaseConnection
    {
		#region Constructor

        public AgentConnection()
		{
		}

		#endregion

        public AgentConnection Copy()
        {
            AgentConnection result = MemberwiseClone() as AgentConnection;
            return result;
        }
    }
}
