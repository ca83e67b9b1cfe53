using System.Text;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// Job 2: SFTP and SCP list, upload, download, rename and delete on the test sshd.
/// </summary>
public class SftpTests(Servers servers)
{
    private static CancellationTokenSource Cancel() => new(TimeSpan.FromSeconds(60));

    [Fact]
    public async Task SftpListUploadDownloadRenameDelete()
    {
        string dir = servers.Home + "/sftp";
        Directory.CreateDirectory(dir);
        Servers.Run("chown", $"{Servers.User} {dir}");
        SftpClient sftp = new() { Host = "127.0.0.1", Port = servers.SshPort, User = Servers.User, Password = new SecretString(servers.Password) };
        sftp.SshServerAuthentication += (_, _, _) => SshServerAuthenticationResponse.AuthorizeOneTime;
        await sftp.ConnectAsync();

        byte[] content = Encoding.UTF8.GetBytes("hello over sftp");
        SftpResult upload = await sftp.UploadAsync(content, dir + "/a.txt", null, Cancel(), new PauseSource());
        Assert.Equal(CompletionCode.SUCCESS, upload.Result);
        Assert.Equal("hello over sftp", File.ReadAllText(dir + "/a.txt"));

        SftpResult list = await sftp.ListAsync(dir + "/", Cancel());
        Assert.Equal(CompletionCode.SUCCESS, list.Result);
        IDaldevelProtocolsResultListItem item = Assert.Single(list.GetList(), i => i.Name == "a.txt");
        Assert.Equal(content.Length, item.Size);

        byte[] downloaded = new byte[content.Length];
        SftpResult download = await sftp.DownloadAsync(dir + "/a.txt", downloaded, null, Cancel(), new PauseSource());
        Assert.Equal(CompletionCode.SUCCESS, download.Result);
        Assert.Equal(content, downloaded);

        SftpResult rename = await sftp.RenameAsync(dir + "/a.txt", "b.txt", Cancel());
        Assert.Equal(CompletionCode.SUCCESS, rename.Result);
        Assert.True(File.Exists(dir + "/b.txt"));
        Assert.False(File.Exists(dir + "/a.txt"));

        SftpResult delete = await sftp.DeleteAsync([dir + "/b.txt"], Cancel());
        Assert.Equal(CompletionCode.SUCCESS, delete.Result);
        Assert.False(File.Exists(dir + "/b.txt"));
        sftp.Disconnect();
    }

    [Fact]
    public async Task SftpDownloadOfMissingFileFails()
    {
        SftpClient sftp = new() { Host = "127.0.0.1", Port = servers.SshPort, User = Servers.User, SshKeyPath = servers.KeyPath };
        sftp.SshServerAuthentication += (_, _, _) => SshServerAuthenticationResponse.AuthorizeOneTime;
        await sftp.ConnectAsync();
        SftpResult download = await sftp.DownloadAsync(servers.Home + "/missing.txt", new byte[10], null, Cancel(), new PauseSource());
        Assert.Equal(CompletionCode.FAIL_PATH_DOES_NOT_EXIST, download.Result);
        sftp.Disconnect();
    }

    [Fact]
    public async Task ScpListUploadDownloadRenameDelete()
    {
        string dir = servers.Home + "/scp";
        Directory.CreateDirectory(dir);
        Servers.Run("chown", $"{Servers.User} {dir}");
        ScpClient scp = new() { Host = "127.0.0.1", Port = servers.SshPort, User = Servers.User, Password = new SecretString(servers.Password) };
        await Wait.ConnectedAsync(scp, scp.Connect);

        byte[] content = Encoding.UTF8.GetBytes("hello over scp");
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(scp, scp.Upload(content, dir + "/a.txt"))).Result);
        Assert.Equal("hello over scp", File.ReadAllText(dir + "/a.txt"));

        IDaldevelProtocolsResult list = await Wait.ResultAsync(scp, scp.List(dir + "/"));
        Assert.Equal(CompletionCode.SUCCESS, list.Result);
        Assert.Equal(content.Length, Assert.Single(list.GetList(), i => i.Name == "a.txt").Size);

        byte[] downloaded = new byte[content.Length];
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(scp, scp.Download(dir + "/a.txt", downloaded))).Result);
        Assert.Equal(content, downloaded);

        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(scp, scp.Rename(dir + "/a.txt", "b.txt"))).Result);
        Assert.True(File.Exists(dir + "/b.txt"));

        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(scp, scp.Delete(dir + "/b.txt"))).Result);
        Assert.False(File.Exists(dir + "/b.txt"));
        scp.Disconnect();
    }

    [Fact]
    public async Task SftpDownloadOfFolderKeepsFileNames()
    {
        string dir = servers.Home + "/tree";
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "/x.txt", "x");
        File.WriteAllText(dir + "/y.txt", "y");
        string local = Directory.CreateTempSubdirectory("dptest-get-").FullName;
        SftpClient sftp = new() { Host = "127.0.0.1", Port = servers.SshPort, User = Servers.User, SshKeyPath = servers.KeyPath };
        sftp.SshServerAuthentication += (_, _, _) => SshServerAuthenticationResponse.AuthorizeOneTime;
        await sftp.ConnectAsync();
        SftpResult download = await sftp.DownloadAsync([dir], local, null, Cancel(), new PauseSource());
        Assert.Equal(CompletionCode.SUCCESS, download.Result);
        Assert.Equal("x", File.ReadAllText(local + "/tree/x.txt"));
        Assert.Equal("y", File.ReadAllText(local + "/tree/y.txt"));
        sftp.Disconnect();
    }

    [Fact]
    public async Task ScpUploadIntoFolderWithoutWriteAccessFails()
    {
        // Created by root, so the test account may not write in it.
        string dir = servers.Home + "/scp-readonly";
        Directory.CreateDirectory(dir);
        string local = Path.Combine(servers.Dir, "refused.txt");
        File.WriteAllText(local, "refused");
        ScpClient scp = new() { Host = "127.0.0.1", Port = servers.SshPort, User = Servers.User, SshKeyPath = servers.KeyPath };
        await Wait.ConnectedAsync(scp, scp.Connect);
        Assert.NotEqual(CompletionCode.SUCCESS, (await Wait.ResultAsync(scp, scp.Upload(local, dir + "/"))).Result);
        Assert.False(File.Exists(dir + "/refused.txt"));
        scp.Disconnect();
    }

    [Fact]
    public async Task ScpThroughShellRunsEachCommand()
    {
        string dir = servers.Home + "/scp-shell";
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "/s.txt", "shell");
        ScpClient scp = new() { Host = "127.0.0.1", Port = servers.SshPort, User = Servers.User, SshKeyPath = servers.KeyPath, Shell = "/bin/sh" };
        await Wait.ConnectedAsync(scp, scp.Connect);
        for (int i = 0; i < 2; i++)
        {
            IDaldevelProtocolsResult list = await Wait.ResultAsync(scp, scp.List(dir + "/"));
            Assert.Equal(CompletionCode.SUCCESS, list.Result);
            Assert.Single(list.GetList(), item => item.Name == "s.txt");
        }

        scp.Disconnect();
    }
}
