using System.Text;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// Jobs 3 and 4: FTP and TFTP list, upload and download against vsftpd and tftpd-hpa, and
/// WebDAV against lighttpd's WebDAV module with basic authentication.
/// </summary>
public class TransferTests(Servers servers)
{
    private string NewDir(string name)
    {
        string dir = Path.Combine(servers.Home, name);
        Directory.CreateDirectory(dir);
        Servers.Run("chown", $"{Servers.User} {dir}");
        return dir;
    }

    [Fact]
    public async Task FtpListUploadDownload()
    {
        string dir = NewDir("ftp");
        FtpClient ftp = new() { Host = "127.0.0.1", Port = servers.FtpPort, User = Servers.User, Password = new SecretString(servers.Password), IsPassive = true };
        await Wait.ConnectedAsync(ftp, ftp.Connect);

        byte[] content = Encoding.UTF8.GetBytes("hello over ftp");
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(ftp, ftp.Upload(content, dir + "/a.txt"))).Result);
        Assert.Equal("hello over ftp", File.ReadAllText(dir + "/a.txt"));

        IDaldevelProtocolsResult list = await Wait.ResultAsync(ftp, ftp.List(dir));
        Assert.Equal(CompletionCode.SUCCESS, list.Result);
        Assert.Equal(content.Length, Assert.Single(list.GetList(), i => i.Name == "a.txt").Size);

        byte[] downloaded = new byte[content.Length];
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(ftp, ftp.Download(dir + "/a.txt", downloaded))).Result);
        Assert.Equal(content, downloaded);
        ftp.Disconnect();
    }

    [Fact]
    public async Task FtpWrongPasswordIsRefused()
    {
        FtpClient ftp = new() { Host = "127.0.0.1", Port = servers.FtpPort, User = Servers.User, Password = new SecretString("wrong"), IsPassive = true };
        ftp.Interactive += (_, interactive) => interactive.SetResponseCancelConnection();
        await Assert.ThrowsAsync<System.Security.Authentication.AuthenticationException>(() => Wait.ConnectedAsync(ftp, ftp.Connect));
    }

    [Fact]
    public async Task TftpUploadDownload()
    {
        TftpClient tftp = new() { Host = "127.0.0.1", Port = servers.TftpPort };
        await Wait.ConnectedAsync(tftp, tftp.Connect);

        byte[] content = new byte[1500];
        Random.Shared.NextBytes(content);
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(tftp, tftp.Upload(content, "t.bin"))).Result);
        // tftpd acknowledges the last block before it closes the file: wait for the whole file.
        string uploaded = Path.Combine(servers.TftpRoot, "t.bin");
        SpinWait.SpinUntil(() => new FileInfo(uploaded).Length == content.Length, TimeSpan.FromSeconds(10));
        Assert.Equal(content, File.ReadAllBytes(uploaded));

        MemoryStream downloaded = new();
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(tftp, tftp.Download("t.bin", downloaded))).Result);
        Assert.Equal(content, downloaded.ToArray());
        tftp.Disconnect();
    }

    [Fact]
    public async Task WebDavListUploadDownload()
    {
        Directory.CreateDirectory(Path.Combine(servers.WebDavRoot, "d"));
        WebDavClient dav = new() { Host = "127.0.0.1", Port = servers.WebDavPort, User = Servers.User, Password = new SecretString(servers.Password) };
        await Wait.ConnectedAsync(dav, dav.Connect);

        byte[] content = Encoding.UTF8.GetBytes("hello over webdav");
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(dav, dav.Upload(content, "/d/a b.txt"))).Result);
        Assert.Equal("hello over webdav", File.ReadAllText(Path.Combine(servers.WebDavRoot, "d", "a b.txt")));

        IDaldevelProtocolsResult list = await Wait.ResultAsync(dav, dav.List("/d"));
        Assert.Equal(CompletionCode.SUCCESS, list.Result);
        Assert.Equal(content.Length, Assert.Single(list.GetList(), i => i.Name == "a b.txt").Size);

        byte[] downloaded = new byte[content.Length];
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(dav, dav.Download("/d/a b.txt", downloaded))).Result);
        Assert.Equal(content, downloaded);
        dav.Disconnect();
    }

    [Fact]
    public async Task WebDavCollectedTransferIsNoLongerCurrent()
    {
        WebDavClient dav = new() { Host = "127.0.0.1", Port = servers.WebDavPort, User = Servers.User, Password = new SecretString(servers.Password) };
        await Wait.ConnectedAsync(dav, dav.Connect);
        Assert.Equal(CompletionCode.SUCCESS, (await Wait.ResultAsync(dav, dav.List("/"))).Result);
        Assert.Equal(0, dav.CurrentTransfers);
        dav.Disconnect();
    }

    [Fact]
    public async Task WebDavWrongPasswordIsRefused()
    {
        WebDavClient dav = new() { Host = "127.0.0.1", Port = servers.WebDavPort, User = Servers.User, Password = new SecretString("wrong") };
        await Wait.ConnectedAsync(dav, dav.Connect);
        Assert.Equal(CompletionCode.FAIL_PERMISSION_DENIED, (await Wait.ResultAsync(dav, dav.List("/"))).Result);
        dav.Disconnect();
    }
}
