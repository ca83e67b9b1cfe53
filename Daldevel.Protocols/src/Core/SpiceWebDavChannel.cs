using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Handles the WebDAV channel for shared folder redirection.
/// Receives port messages, demultiplexes HTTP data per client and dispatches it
/// to an embedded server that serves the shared folder.
/// Each remote client gets its own <see cref="SpiceWebDavServer"/> instance; the channel
/// manages the mux/demux between the guest port and per-client HTTP servers.
/// </summary>
internal class SpiceWebDavChannel : IDisposable
{
    private readonly Spice spice;
    private readonly Dictionary<long, SpiceWebDavServer> clients = new();

    private string? portName;
    private bool portOpened;
    /// <summary>
    /// Holds partial tunnel messages across calls; it starts at 128 KiB and only grows.
    /// </summary>
    private byte[] receiveBuffer = new byte[128 * 1024];
    private int receiveBufferLength;

    /// <summary>
    /// Absolute path to the shared folder root on disk.
    /// </summary>
    internal string? SharedFolderPath { get; set; }

    public SpiceWebDavChannel(Spice spice)
    {
        this.spice = spice;
    }

    private void Log(string format, params object[] args) { spice.Log(format, args); }
    private void LogImportant(string format, params object[] args) { spice.LogImportant(format, args); }

    public void ProcessMessage(ushort type, ReadOnlySpan<byte> data)
    {
        switch (type)
        {
            case 201:
                ProcessPortInit(data);
                break;
            case 202:
                ProcessPortEvent(data);
                break;
            case 101:
                ProcessVmcData(data);
                break;
            default:
                Log("[WebDAV] Message non géré: type={0}, taille={1}", type, data.Length);
                break;
        }
    }

    // --- Port event handling ---

    private void ProcessPortInit(ReadOnlySpan<byte> data)
    {
        // The message needs at least a 4-byte name length followed by a 1-byte opened flag.
        if (data.Length < 1 + 4) { LogImportant("[WebDAV] PORT_INIT tronqué ({0} octets)", data.Length); return; }

        uint len = BinaryPrimitives.ReadUInt32LittleEndian(data);
        // Length is at least 5 here, so the unsigned subtraction is safe; the name plus the flag
        // must fit, for example len 10 needs 15 bytes.
        if (len > (uint)data.Length - 5u) { LogImportant("[WebDAV] PORT_INIT données insuffisantes ({0} < {1})", data.Length, 4L + len + 1L); return; }

        // Extract port name, strip trailing null terminator if present
        var nameBytes = data.Slice(4, (int)len);
        int nameLen = (int)len;
        // Only one trailing NUL is stripped; embedded NULs are kept in the name.
        if (nameLen > 0 && nameBytes[nameLen - 1] == 0) nameLen--;
        portName = System.Text.Encoding.UTF8.GetString(nameBytes.Slice(0, nameLen));
        byte opened = data[4 + (int)len];
        portOpened = opened != 0;

        LogImportant("[WebDAV] Port initialisé : name={0}, opened={1}", portName, portOpened);

        if (portOpened)
        {
            spice.OnSharedFolderConnected();
        }
    }

    private void ProcessPortEvent(ReadOnlySpan<byte> data)
    {
        if (data.Length < 1) return;

        byte evt = data[0];
        switch (evt)
        {
            case 1:
                LogImportant("[WebDAV] Port ouvert");
                portOpened = true;
                spice.OnSharedFolderConnected();
                break;
            case 2:
                LogImportant("[WebDAV] Port fermé");
                portOpened = false;
                // Sessions are dropped before the disconnect notice, so a reopened port starts
                // with fresh per-client servers.
                CloseAllClients();
                spice.OnSharedFolderDisconnected();
                break;
            default:
                Log("[WebDAV] Événement port inconnu : {0}", evt);
                break;
        }
    }

    // --- Data handling ---

    private void ProcessVmcData(ReadOnlySpan<byte> data)
    {
        if (data.Length == 0) return;

        // Append to receive buffer
        if (receiveBufferLength + data.Length > receiveBuffer.Length)
        {
            // Growth at least doubles the buffer, or grows it to the exact size needed if a single
            // chunk is larger; for example, 128 KiB holding 100 KiB plus a 60 KiB chunk becomes
            // 256 KiB.
            byte[] newBuffer = new byte[Math.Max(receiveBuffer.Length * 2, receiveBufferLength + data.Length)];
            Buffer.BlockCopy(receiveBuffer, 0, newBuffer, 0, receiveBufferLength);
            receiveBuffer = newBuffer;
        }
        data.CopyTo(receiveBuffer.AsSpan(receiveBufferLength));
        receiveBufferLength += data.Length;

        // Process complete tunnel messages (header + payload)
        while (receiveBufferLength >= SpiceWebDav.HEADER_SIZE)
        {
            long clientId = BinaryPrimitives.ReadInt64LittleEndian(receiveBuffer);
            ushort dataSize = BinaryPrimitives.ReadUInt16LittleEndian(receiveBuffer.AsSpan(8));
            int totalMessageSize = SpiceWebDav.HEADER_SIZE + dataSize;

            // An incomplete message stays buffered until more data arrives; it is never routed
            // partially.
            if (receiveBufferLength < totalMessageSize) break;

            ReadOnlySpan<byte> httpData = new(receiveBuffer, SpiceWebDav.HEADER_SIZE, dataSize);
            // The span points into receiveBuffer, so it must be consumed before the shift below
            // overwrites it.
            RouteToClient(clientId, httpData);

            // Shift remaining data
            int remaining = receiveBufferLength - totalMessageSize;
            if (remaining > 0)
            {
                Buffer.BlockCopy(receiveBuffer, totalMessageSize, receiveBuffer, 0, remaining);
            }
            receiveBufferLength = remaining;
        }
    }

    /// <summary>
    /// Route incoming HTTP data to the appropriate client's embedded server,
    /// creating a new server if this is a new client.
    /// </summary>
    private void RouteToClient(long clientId, ReadOnlySpan<byte> httpData)
    {
        // Without a folder, every chunk gets a 404 reply and no per-client server is created.
        if (SharedFolderPath is null)
        {
            // No shared folder configured — return 404
            byte[] notFound = BuildNotFoundResponse();
            SendMuxedData(clientId, notFound);
            return;
        }

        if (!clients.TryGetValue(clientId, out SpiceWebDavServer? server))
        {
            // A server is created for each new client id and kept until the port closes or the
            // channel is disposed.
            server = new SpiceWebDavServer(SharedFolderPath, LogImportant);
            clients[clientId] = server;
            Log("[WebDAV] Nouveau client : id={0}", clientId);
        }

        // A null result means the request is not complete yet, so nothing is sent.
        byte[]? response = server.FeedData(httpData);
        if (response is not null)
        {
            SendMuxedData(clientId, response);
        }
    }

    /// <summary>
    /// Sends HTTP response data muxed with the appropriate client ID.
    /// The data size field is a uint16, so responses are split into chunks of at most 65535 bytes.
    /// </summary>
    private void SendMuxedData(long clientId, ReadOnlySpan<byte> httpData)
    {
        int offset = 0;
        // Empty data sends nothing; for example, 70000 bytes go out as chunks of 65535 and 4465.
        while (offset < httpData.Length)
        {
            int chunkSize = Math.Min(httpData.Length - offset, 0xFFFF);
            byte[] buffer = new byte[SpiceWebDav.HEADER_SIZE + chunkSize];
            BinaryPrimitives.WriteInt64LittleEndian(buffer, clientId);
            BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(8), (ushort)chunkSize);
            httpData.Slice(offset, chunkSize).CopyTo(buffer.AsSpan(SpiceWebDav.HEADER_SIZE));
            spice.SendWebDavMessage(101, buffer);
            offset += chunkSize;
        }
    }

    // --- Cleanup ---

    private static byte[] BuildNotFoundResponse()
    {
        string response = "HTTP/1.1 404 Not Found\r\n"
            + "Content-Type: text/plain\r\n"
            + "Content-Length: 25\r\n\r\n"
            + "Aucun dossier partagé.\r\n";
        return System.Text.Encoding.UTF8.GetBytes(response);
    }

    /// <summary>
    /// Removes all client sessions. Called when the WebDAV port is closed.
    /// </summary>
    private void CloseAllClients()
    {
        clients.Clear();
        Log("[WebDAV] Toutes les sessions client fermées");
    }

    public void Dispose()
    {
        CloseAllClients();
    }
}
