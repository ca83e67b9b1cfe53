/*
 * Plain settable data for one intermediate SSH host, passed through SshAuthorizedKeys.Jumps to the
 * SFTP client.
 */
namespace Daldevel.Protocols;

public class SshJump
{
    public string? Host { get; set; }

    public SecretString? KeyFilePassword { get; set; }

    public string? KeyData { get; set; }

    public string? CertificateData { get; set; }

    public string? KeyFilePath { get; set; }

    public SecretString? Password { get; set; }

    public int Port { get; set; }

    public string? User { get; set; }
}
