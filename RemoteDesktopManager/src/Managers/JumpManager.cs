using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The virtual channels a jump host's agent has opened on each jump client: the agent announces a
    /// channel with a ChannelOpen message and withdraws it with ChannelClose (JSON JumpMessage).
    /// </summary>
    public static class JumpManager
    {
        private static readonly ConditionalWeakTable<IJumpClient, HashSet<string>> openChannels = new();

        /// <summary>
        /// The title of an entry's jump button: the linked entry's name, the user vault search text, or else the
        /// jump type's text (the default type's without settings).
        /// </summary>
        public static string GetJumpLabel(JumpConnection jump)
        {
            if (jump == null)
            {
                return JumpType.Default.GetEnumText();
            }

            if (jump.JumpType == JumpType.LinkedConnection && jump.ConnectionID != System.Guid.Empty)
            {
                var linked = ConnectionManager.FindConnectionByID(jump.ConnectionID);
                if (linked != null)
                {
                    return linked.Name;
                }
            }

            if (jump.JumpType == JumpType.SpecificVaultSearch && !string.IsNullOrEmpty(jump.PrivateVaultSearchString))
            {
                return jump.PrivateVaultSearchString;
            }

            return jump.JumpType.GetEnumText();
        }

        /// <summary>
        /// Whether the named channel is open on the client; an empty name asks for any channel.
        /// </summary>
        public static bool IsChannelOpened(IJumpClient client, string channelName)
        {
            if (client == null || !openChannels.TryGetValue(client, out var channels))
                return false;

            lock (channels)
                return string.IsNullOrEmpty(channelName) ? channels.Count > 0 : channels.Contains(channelName);
        }

        /// <summary>
        /// Records the channel state a message from the agent announces, on the channel it came on.
        /// </summary>
        public static void OnJumpMessageReceived(IJumpClient client, string data, string channelName)
        {
            if (client == null || string.IsNullOrEmpty(data))
                return;

            JumpMessage message;
            try
            {
                message = JsonConvert.DeserializeObject<JumpMessage>(data);
            }
            catch (JsonException ex)
            {
                LogManager.LogSilentError(ex, true);
                return;
            }

            var channels = openChannels.GetOrCreateValue(client);
            lock (channels)
            {
                if (message?.Type == JumpMessageType.ChannelOpen)
                    channels.Add(channelName ?? string.Empty);
                else if (message?.Type == JumpMessageType.ChannelClose)
                    channels.Remove(channelName ?? string.Empty);
            }
        }

        /// <summary>
        /// Sends the message to the jump host's agent as JSON, on the client's jump channel (RDMJump).
        /// </summary>
        public static void SendJumpMessage(IJumpClient client, JumpMessage message, System.Action<JumpMessage> onResult = null)
        {
            if (client == null || message == null)
                return;

            client.SendOnVirtualChannel("RDMJump", JsonConvert.SerializeObject(message));
        }

        /// <summary>
        /// Asks the agent to open the entry (a Session message naming it); a positive time-out, in seconds, is the
        /// message's lifetime.
        /// </summary>
        public static void SendJumpMessage(IJumpClient client, Connection connection, System.Action<JumpMessage> onResult, int timeOut, bool showWaitDialog)
        {
            if (connection == null)
                return;

            var message = new JumpMessage { Type = JumpMessageType.Session, ConnectionID = connection.ID, ShowWaitDialog = showWaitDialog };
            if (timeOut > 0)
                message.SetExpiration(System.TimeSpan.FromSeconds(timeOut));

            SendJumpMessage(client, message, onResult);
        }
    }
}
