// Stand-in for the Rebex SSH library's SSH and SFTP clients (a paid package, not to be used here): the calls the
// inventory report makes (connect, log in with a password, run a command, bind SFTP to the session, download a file),
// over SSH.NET. Host keys are accepted as SSH.NET accepts them by default.
using Renci.SshNet;

namespace Rebex.Net
{
    /// <summary>The logged-in connection an SSH client shares with the SFTP client bound to it.</summary>
    public class SshSession
    {
        internal SshSession(ConnectionInfo connectionInfo) => ConnectionInfo = connectionInfo;

        internal ConnectionInfo ConnectionInfo { get; }
    }

    public class Ssh : IDisposable
    {
        private string host;
        private int port;
        private SshClient client;

        public SshSession Session { get; private set; }

        public void Connect(string serverName, int serverPort = 22)
        {
            host = serverName;
            port = serverPort;
        }

        public void Login(string userName, string password)
        {
            Session = new SshSession(new PasswordConnectionInfo(host, port, userName, password));
            client = new SshClient(Session.ConnectionInfo);
            client.Connect();
        }

        /// <summary>The command's standard output.</summary>
        public string RunCommand(string command) => client.RunCommand(command).Result;

        public void Dispose() => client?.Dispose();
    }

    public class Sftp : IDisposable
    {
        private SftpClient client;

        public void Bind(SshSession session)
        {
            client = new SftpClient(session.ConnectionInfo);
            client.Connect();
        }

        /// <summary>Downloads the remote file (relative to the login folder) to the local path.</summary>
        public void GetFile(string remotePath, string localPath)
        {
            using var file = File.Create(localPath);
            client.DownloadFile(remotePath, file);
        }

        public void Dispose() => client?.Dispose();
    }
}
