using System;
using System.Net;
using System.Net.Sockets;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Wakes a machine on the network: the magic packet (six 0xFF bytes, then the MAC address sixteen
    /// times) sent by UDP broadcast.
    /// </summary>
    public static class WakeOnLANManager
    {
        public static void SendMagicPacket(SendMagicPacketParameters parameters)
        {
            if (parameters?.MacAddress == null || parameters.MacAddress.Length != 6)
            {
                throw new ArgumentException("A MAC address of 6 bytes is required.", nameof(parameters));
            }

            var packet = new byte[6 + 16 * 6];
            for (int i = 0; i < 6; i++)
            {
                packet[i] = 0xFF;
            }

            for (int i = 0; i < 16; i++)
            {
                Buffer.BlockCopy(parameters.MacAddress, 0, packet, 6 + i * 6, 6);
            }

            using var client = new UdpClient { EnableBroadcast = true };
            var target = new IPEndPoint(parameters.BroadcastIPAddress ?? IPAddress.Broadcast, parameters.Port);
            for (int i = 0; i < Math.Max(1, parameters.SendCount); i++)
            {
                client.Send(packet, packet.Length, target);
            }
        }
    }
}
