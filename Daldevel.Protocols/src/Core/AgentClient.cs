using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Client of an OpenSSH agent (the agent protocol of draft-miller-ssh-agent): lists its keys
    /// and has it sign with them. The agent is reached at the configured socket, else at
    /// SSH_AUTH_SOCK, or through the OpenSSH named pipe on Windows.
    /// </summary>
    internal class AgentClient
    {
        private const byte SSH_AGENT_FAILURE = 5;
        private const byte SSH2_AGENTC_REQUEST_IDENTITIES = 11;
        private const byte SSH2_AGENT_IDENTITIES_ANSWER = 12;
        private const byte SSH2_AGENTC_SIGN_REQUEST = 13;
        private const byte SSH2_AGENT_SIGN_RESPONSE = 14;
        private const byte SSH_AGENT_SUCCESS = 6;
        private const byte SSH2_AGENTC_ADD_IDENTITY = 17;
        private const byte SSH2_AGENTC_REMOVE_IDENTITY = 18;
        private const byte SSH2_AGENTC_REMOVE_ALL_IDENTITIES = 19;

        protected readonly Upper upper;

        private readonly string path;

        private readonly SemaphoreSlim mutex = new(1, 1);

        private Connection connection;

        protected AgentClient(Upper upper, string path)
        {
            this.upper = upper;
            this.path = path;
        }

        public static AgentClient GetAgentClient(Upper upper)
        {
            string path = upper.String(StringId.AGENT_SOCKET);
            if (string.IsNullOrEmpty(path))
            {
                path = OperatingSystem.IsWindows() ? "openssh-ssh-agent" : Environment.GetEnvironmentVariable("SSH_AUTH_SOCK");
            }

            return new AgentClient(upper, path);
        }

        public virtual async Task ConnectAsync()
        {
            if (this.connection != null && this.connection.Connected)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.path))
            {
                throw new InvalidOperationException("No SSH agent available");
            }

            if (OperatingSystem.IsWindows())
            {
                this.connection = new PipeConnection();
                await this.connection.ConnectAsync(this.path, 0, NetworkFamilyHint.IPV_ANY, this.upper.Cancel.Token);
            }
            else
            {
                this.connection = new TcpConnection();
                await this.connection.ConnectAsync(new UnixDomainSocketEndPoint(this.path), this.upper.Cancel.Token);
            }

            if (this.upper.VerboseLevel > 1)
            {
                this.upper.LogVerbose("Connected to SSH agent: " + this.path);
            }
        }

        public async Task<List<PublicKey>> GetKeysAsync()
        {
            WorkBuffer request = new(10);
            request.WriteSshInt8(SSH2_AGENTC_REQUEST_IDENTITIES);
            byte[] reply = await this.ExchangeAsync(request, SSH2_AGENT_IDENTITIES_ANSWER);

            Span<byte> data = reply;
            int i = 1;
            int count = data.ReadSshInt32(ref i);
            List<PublicKey> keys = new();
            for (int k = 0; k < count; k++)
            {
                Span<byte> blob = data.ReadSshString(ref i);
                string comment = data.ReadSshUtf8String(ref i);
                try
                {
                    PublicKey key = PublicKey.PublicFromBlob(blob, this.upper);
                    key.Comment = comment;
                    keys.Add(new OpenSshAgentKey(key, blob, this));
                }
                catch (Exception e) when (e is NotSupportedException or FormatException or InvalidDataException)
                {
                    this.upper.LogMessage("Agent key ignored: " + e.Message);
                }
            }

            if (this.upper.VerboseLevel > 1)
            {
                this.upper.LogVerbose($"SSH agent keys: {keys.Count}");
            }

            return keys;
        }

        /// <summary>
        /// Writes the agent's signature (name and signature bytes) to output as one SSH string.
        /// </summary>
        public async Task SignAsync(WorkBuffer output, byte[] keyBlob, ReadOnlyMemory<byte> data, int flags)
        {
            WorkBuffer request = new(keyBlob.Length + data.Length + 20);
            request.WriteSshInt8(SSH2_AGENTC_SIGN_REQUEST);
            request.WriteSshString(keyBlob);
            request.WriteSshString(data.Span);
            request.WriteSshInt32(flags);
            byte[] reply = await this.ExchangeAsync(request, SSH2_AGENT_SIGN_RESPONSE);

            Span<byte> span = reply;
            int i = 1;
            output.WriteSshString(span.ReadSshString(ref i));
        }

        /// <summary>
        /// Hands the private key to the agent, with its comment.
        /// </summary>
        public async Task AddIdentityAsync(PublicKey key)
        {
            WorkBuffer request = new(2000);
            request.WriteSshInt8(SSH2_AGENTC_ADD_IDENTITY);
            key.AppendIdentityBlob(request);
            request.WriteSshString(key.Comment);
            await this.ExchangeAsync(request, SSH_AGENT_SUCCESS);
        }

        /// <summary>
        /// Removes the key with this public blob, or every key when blob is null.
        /// </summary>
        public async Task RemoveIdentityAsync(byte[] blob)
        {
            WorkBuffer request = new(blob?.Length + 10 ?? 10);
            request.WriteSshInt8(blob == null ? SSH2_AGENTC_REMOVE_ALL_IDENTITIES : SSH2_AGENTC_REMOVE_IDENTITY);
            if (blob != null)
            {
                request.WriteSshString(blob);
            }

            await this.ExchangeAsync(request, SSH_AGENT_SUCCESS);
        }

        /// <summary>
        /// One request and its answer, which must be of the expected type.
        /// </summary>
        private async Task<byte[]> ExchangeAsync(WorkBuffer body, byte expected)
        {
            await this.mutex.WaitAsync(this.upper.Cancel.Token);
            try
            {
                WorkBuffer message = new(body.Size + 4);
                message.WriteSshString(body.Span);
                byte[] reply = await this.TransactAsync(message);
                if (reply[0] != expected)
                {
                    throw new InvalidOperationException(reply[0] == SSH_AGENT_FAILURE ? "The SSH agent refused the request" : $"Unexpected SSH agent reply {reply[0]}");
                }

                return reply;
            }
            finally
            {
                this.mutex.Release();
            }
        }

        /// <summary>
        /// Sends a whole message (length included) and returns the answer without its length.
        /// </summary>
        protected virtual async Task<byte[]> TransactAsync(WorkBuffer message)
        {
            try
            {
                await this.ConnectAsync();
                Stream stream = this.connection.Stream;
                await stream.WriteAsync(message.Memory, this.upper.Cancel.Token);

                byte[] header = new byte[4];
                await stream.ReadExactlyAsync(header, this.upper.Cancel.Token);
                int length = ((ReadOnlySpan<byte>)header).Unpack32(0);
                if (length <= 0 || length > 256 * 1024)
                {
                    throw new InvalidDataException("Invalid SSH agent reply length: " + length);
                }

                byte[] reply = new byte[length];
                await stream.ReadExactlyAsync(reply, this.upper.Cancel.Token);
                return reply;
            }
            catch (Exception e) when (e is IOException or SocketException)
            {
                this.connection?.Close();
                this.connection = null;
                throw;
            }
        }
    }
}
