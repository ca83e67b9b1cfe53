/*
 * Sets out the contract of a file-transfer client in layers. The base interface covers connecting,
 * the connection state and transfer bookkeeping. The next layer adds events and file operations,
 * and the last adds remote copy. Every file operation returns an nint id rather than its outcome.
 * That id is later passed to GetCompletedTransfer, PeekTransferProgress, Abort or the Resume
 * methods. A completed result reports which operation ran through ResultType, how it ended through
 * CompletionCode, and any listing through GetList.
 */
namespace Daldevel.Protocols;

/// <summary>
/// Mkdir shares the value 3 with NewDir. A switch can therefore list only one of them as a case
/// label, and ToString on the value 3 may return either name.
/// </summary>
public enum ResultType
{
    Empty = 0,
    List = 1,
    Rename = 2,
    NewDir = 3,
    Delete = 4,
    Download = 5,
    Upload = 6,
    Move = 7,
    Copy = 8,
    IsConnected = 9,
    EmptyTrash = 10,
    Command = 11,
    Mkdir = NewDir,
}

/// <summary>
/// Connect reports its outcome as a CompletionCode. DisconnectionCause, State and CurrentTransfers
/// describe the session between calls, and every per-transfer member is keyed by the nint id.
/// </summary>
public interface IBaseDaldevelProtocolsClient
{
    Exception DisconnectionCause { get; }

    string HomeDir { get; }

    ConnectionState State { get; }

    int CurrentTransfers { get; }

    string User { get; }

    void Abort(nint transfer);

    void AbortAll();

    IDaldevelProtocolsResult[] GetCompletedTransfers();

    IDaldevelProtocolsResult GetCompletedTransfer(nint transferId);

    CompletionCode Connect();

    void Disconnect();

    nint ResumeSkipAll(nint transferId);

    nint ResumeOverwriteAll(nint transferId);

    nint Resume(nint transferId, string[] overwritePaths);

    ITransferProgress PeekTransferProgress(nint transferId);
}

/// <summary>
/// Several of these events ask the caller a question as well as notifying it. FileExist and the
/// host-key and certificate handlers return a response value, and the client acts on that response.
/// </summary>
public interface IDaldevelProtocolsClient : IBaseDaldevelProtocolsClient
{
    event EventHandler Completed;

    event EventHandler Connected;

    event EventHandler Disconnected;

    event FileExistsEventHandler FileExist;

    event InteractiveHandler Interactive;

    event LogEventHandler Log;

    event MultiProgressEventHandler Progress;

    event SshServerAuthenticationHandler SshServerAuthentication;

    event SslCertificateVerifyHandler SslCertificateVerify;

    string Host { get; }

    int Port { get; }

    int TransferChannelCount { get; }

    nint Delete(string remotePath);

    nint Delete(string[] remotePaths);

    nint Download(string remotePath, byte[] data);

    nint Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);

    nint Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);

    nint List(string path);

    nint Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);

    nint Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);

    nint NewDir(string path);

    nint Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);

    nint Upload(byte[] data, string remotePath);

    nint Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);

    nint Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
}

public interface IDaldevelProtocolsRemoteCopyClient : IDaldevelProtocolsClient
{
    nint Copy(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);

    nint Copy(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL);
}

public interface IDaldevelProtocolsResult
{
    BaseTransferItem[] Details { get; }

    ResultType DaldevelProtocolsCommandType { get; }

    nint Id { get; }

    CompletionCode Result { get; }

    IDaldevelProtocolsResultListItem[] GetList();
}

public interface IDaldevelProtocolsResultListItem
{
    bool IsBrokenLink { get; }

    bool IsDirectory { get; }

    bool IsLink { get; }

    DateTime LastModified { get; }

    string Name { get; }

    long Size { get; }
}

/// <summary>
/// Pausing is offered as a separate interface, so a client may or may not implement it. Callers
/// test for it with a type check and then read IsPauseTransferSupported.
/// </summary>
public interface IDaldevelProtocolsTransferStatus
{
    bool IsPauseTransferSupported { get; }

    void PauseTransfer(nint transferId);

    void UnpauseTransfer(nint transferId);
}

/// <summary>
/// Progress and Size are both long, so a percentage must be computed with a guard for Size being
/// zero. For example, 512 of 2048 gives 512 * 100 / 2048 = 25.
/// </summary>
public interface ITransferProgress
{
    bool Completed { get; }

    long Progress { get; }

    long Size { get; }
}
