// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the SMB entry's file explorer
// protocol (EmbeddedSMBConnector), over the served SMBLibrary client: the shares of the entry's server at the top, a
// share's folders below; a failed request becomes the core's SMB messages (SMBHelper).
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.SMB;
using SMBLibrary;
using SMBLibrary.Client;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    public class SMBBehaviors : FileExplorerBehaviors
    {
        private readonly SMBConnection settings;
        private SMB2Client client;

        public SMBBehaviors(ConnectionEngine engine, Connection connection)
        {
            settings = connection.SMB;
        }

        public override bool TryList(string path, out IReadOnlyList<string> names, out string errorMessage)
        {
            names = null;
            errorMessage = SMBTaskType.List.ToErrorString();
            try
            {
                // The server couldn't be reached: the client gives no reason.
                if (!EnsureConnected())
                {
                    return false;
                }

                names = List(path);
                errorMessage = null;
                return true;
            }
            catch (Exception e)
            {
                string reason = null;
                SMBHelper.TryGetErrorMessage(e, ref reason);
                errorMessage += Environment.NewLine + reason;
                return false;
            }
        }

        public override void Disconnect()
        {
            client?.Logoff();
            client?.Disconnect();
            client = null;
        }

        private bool EnsureConnected()
        {
            if (client != null)
            {
                return true;
            }

            var smbClient = new SMB2Client();
            if (!smbClient.Connect(settings.Host, SMBTransportType.DirectTCPTransport))
            {
                return false;
            }

            // DOMAIN\user signs in to the domain.
            var user = settings.UserName ?? string.Empty;
            var separator = user.IndexOf('\\');
            var status = smbClient.Login(separator < 0 ? string.Empty : user[..separator], user[(separator + 1)..], settings.Password);
            if (status != NTStatus.STATUS_SUCCESS)
            {
                smbClient.Disconnect();
                throw new SMBException(status);
            }

            client = smbClient;
            return true;
        }

        private IReadOnlyList<string> List(string path)
        {
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            NTStatus status;
            if (parts.Length == 0)
            {
                var shares = client.ListShares(out status);
                Check(status);
                return shares;
            }

            var store = client.TreeConnect(parts[0], out status);
            Check(status);
            try
            {
                status = store.CreateFile(out var handle, out _, string.Join("\\", parts.Skip(1)), AccessMask.GENERIC_READ, SMBLibrary.FileAttributes.Directory,
                    ShareAccess.Read | ShareAccess.Write, CreateDisposition.FILE_OPEN, CreateOptions.FILE_DIRECTORY_FILE, null);
                Check(status);
                status = store.QueryDirectory(out var entries, handle, "*", FileInformationClass.FileDirectoryInformation);
                store.CloseFile(handle);
                if (status != NTStatus.STATUS_NO_MORE_FILES)
                {
                    Check(status);
                }

                return entries.OfType<FileDirectoryInformation>().Select(e => e.FileName).Where(n => n != "." && n != "..").ToList();
            }
            finally
            {
                store.Disconnect();
            }
        }

        private static void Check(NTStatus status)
        {
            if (status != NTStatus.STATUS_SUCCESS)
            {
                throw new SMBException(status);
            }
        }
    }
}
