/*
 * Controls a jump session: it jumps to a connection, logs off directly or by macro, and sends
 * messages built from a JumpMessage, a Connection, or a channel name with a Guid and a type.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{

    public interface IJumpView
    {
        bool IsAgentLogOffAvailable { get; }
        IJumpClient JumpClient { get; }

        void Jump(Connection connection);

        void LogOff();

        void LogOffMacro();

        void SendMessage(JumpMessage message);

        void SendMessage(Connection connection);

        void SendMessage(string channelName, Guid jumpID, JumpMessageType messageType);
    }
}
