/*
 * Reads and rewrites a remote user's authorized_keys file over SFTP, and models each line of that
 * file as an Item. An Item slides a window over the line's fields until KeyConverter accepts one
 * span as a public key, and records the options, type, key and comment around that span; edits
 * rebuild the line text from those parts. The outer class wraps one SftpClient, forwards its
 * settings and events, and offers two styles of operation: callback methods that run on a worker
 * task and block on an AutoResetEvent signaled by the client's Completed event, and Task-returning
 * overloads. Listing caches the parsed lines per user path, and committing compares against that
 * cache so an unchanged list is not uploaded. The result and resultException fields are shared by
 * every callback operation.
 */
using System.Text;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

public class SshAuthorizedKeys : IDisposable
{
    #region Structures

    public delegate void CompletedCommitHandler(CompletionCode result, Exception? e);

    public delegate void CompletedListHandler(List<Item> keys, CompletionCode result, Exception? e);

    public delegate void CompletedUserListHandler(List<string> users, CompletionCode result, Exception? e);

    /// <summary>
    /// One line of the file. OriginalLine is the text written back; Type, Key, Options, Comment and
    /// BitCount are set only when some span of the line is accepted as a public key.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// An empty item: IsEmpty is true and nothing is parsed.
        /// </summary>
        public Item()
        {
            OriginalLine = String.Empty;
        }

        /// <summary>
        /// Reparses the source's OriginalLine rather than copying its fields, so the copy holds
        /// whatever parsing that text yields.
        /// </summary>
        public Item(Item source)
        {
            InitFromLine(source.OriginalLine);
        }

        internal Item(string line)
        {
            InitFromLine(line);
        }

        public string? OriginalLine { get; private set; }

        public string? Type { get; private set; }

        public string? Key { get; private set; }

        public string? Comment { get; private set; }

        public string? Options { get; private set; }

        /// <summary>
        /// Stays 0 until a key is recognized.
        /// </summary>
        public int BitCount { get; private set; }

        public bool IsEmpty => String.IsNullOrEmpty(OriginalLine);

        public bool IsComment => !String.IsNullOrEmpty(OriginalLine) && OriginalLine![0] == '#';

        /// <summary>
        /// True for a non-empty, non-comment line in which no span was accepted as a key.
        /// </summary>
        public bool IsInvalid => !String.IsNullOrEmpty(OriginalLine) && OriginalLine[0] != '#' && Key == null;

        /// <summary>
        /// Only OriginalLine changes, so parsed fields survive and UncommentIn can restore them. An
        /// empty-string line becomes "#"; a null or already-commented line is left alone.
        /// </summary>
        public void CommentOut()
        {
            if (IsComment || OriginalLine == null)
                return;

            var line = OriginalLine!;
            OriginalLine = '#' + line;
        }

        /// <summary>
        /// If the converter rejects the text, its code is returned and the item is left unchanged.
        /// </summary>
        public CompletionCode InitFromPublicKey(string keyText)
        {
            ArgumentNullException.ThrowIfNull(keyText);

            using (var keyConverter = new KeyConverter())
            {
                var result = keyConverter.SetPublic(keyText);
                if (result != CompletionCode.SUCCESS)
                    return result;

                return InitFromKeyConverter(keyConverter);
            }
        }

        /// <summary>
        /// First tries the text as a private key exposed as public, then falls back to a full load
        /// with the password. If both fail, the second code is returned and the item is unchanged.
        /// </summary>
        public CompletionCode InitFromKey(string keyText, SecretString password)
        {
            ArgumentNullException.ThrowIfNull(keyText);

            using (var keyConverter = new KeyConverter())
            {
                var result = keyConverter.SetPrivateAsPublic(keyText);
                if (result != CompletionCode.SUCCESS)
                {
                    result = keyConverter.Set(keyText, password);
                    if (result != CompletionCode.SUCCESS)
                        return result;
                }

                return InitFromKeyConverter(keyConverter);
            }
        }

        /// <summary>
        /// Ignored for comment, empty or invalid lines, which have no parsed key to rebuild from.
        /// Passing null or "" removes the comment from the rebuilt line.
        /// </summary>
        public void SetComment(string? comment)
        {
            if (IsComment || IsEmpty || IsInvalid)
                return;

            if (comment != Comment)
            {
                Comment = comment;
                UpdateLine();
            }
        }

        /// <summary>
        /// Same rules as SetComment: only a parsed key line is rebuilt, and null or "" drops the
        /// options prefix.
        /// </summary>
        public void SetOptions(string? options)
        {
            if (IsComment || IsEmpty || IsInvalid)
                return;

            if (options != Options)
            {
                Options = options;
                UpdateLine();
            }
        }

        /// <summary>
        /// Strips one leading '#' and reparses from scratch, so "#ssh-rsa AAA" regains its fields
        /// while "##x" becomes "#x" and stays a comment.
        /// </summary>
        public void UncommentIn()
        {
            if (!IsComment || OriginalLine == null)
                return;

            var line = OriginalLine.Substring(1);
            Reset();

            InitFromLine(line);
        }

        /// <summary>
        /// OriginalLine keeps any leading '#', while the '#' is stripped before parsing, so
        /// commented keys still get their fields.
        /// </summary>
        private void InitFromLine(string? line)
        {
            using (var keyConverter = new KeyConverter())
            {
                OriginalLine = line;

                if (String.IsNullOrEmpty(line))
                    return;

                if (line[0] == '#')
                    line = line.Substring(1);

                int st = 0;
                // start begins one field boundary ahead of st, so each window runs from st across
                // the field at start to the next boundary.
                int start = DaldevelProtocolsHelper.NextField(line, 0);
                int end = 0;

                // Each pass tests the text from st to the boundary after start, then moves st and
                // start up one boundary, so the window slides along the line one field at a time
                // until a key is accepted or the line ends.
                while (end < line.Length)
                {
                    end = DaldevelProtocolsHelper.NextField(line, start);
                    var key = line.Substring(st, end - st);
                    if (keyConverter.SetPublic(key) == CompletionCode.SUCCESS)
                    {
                        // Text before the accepted window is options; the window's first field is
                        // the type, its second is the key, and anything after end is the comment.
                        // Trailing spaces and tabs are trimmed from each.
                        if (st > 0)
                            Options = line.Substring(0, st).TrimEnd(' ', '\t');
                        Type = line.Substring(st, start - st).TrimEnd(' ', '\t');
                        Key = line.Substring(start, end - start).TrimEnd(' ', '\t');

                        // Options and Comment are assigned only when present, so a reparse depends
                        // on Reset having cleared them.
                        if (end < line.Length)
                            Comment = line.Substring(end).TrimEnd(' ', '\t');

                        BitCount = keyConverter.GetBitCount();
                        return;
                    }
                    st = start;
                    start = end;
                }
            }
        }

        /// <summary>
        /// Parsing runs even when MakePublicText reports a failure, and that code is what the
        /// caller gets back. Trailing newlines are removed so the last field does not carry one.
        /// </summary>
        private CompletionCode InitFromKeyConverter(KeyConverter keyConverter)
        {
            Reset();

            var result = keyConverter.MakePublicText();

            InitFromLine(keyConverter.GetKeyText().TrimEnd('\n'));

            return result;
        }

        /// <summary>
        /// Needed before reparsing because InitFromLine leaves Options and Comment untouched when a
        /// line has none, so stale values would otherwise survive.
        /// </summary>
        private void Reset()
        {
            OriginalLine = null;
            Type = null;
            Key = null;
            Comment = null;
            Options = null;
            BitCount = 0;
        }

        /// <summary>
        /// Rebuilds the line as "options type key comment" with single spaces, replacing the
        /// original spacing. With no options, Type "ssh-rsa", Key "AAA" and Comment "me", the
        /// result is "ssh-rsa AAA me".
        /// </summary>
        private void UpdateLine()
        {
            StringBuilder sb = new StringBuilder();

            if (!String.IsNullOrEmpty(Options))
            {
                sb.Append(Options);
                sb.Append(' ');
            }
            sb.Append(Type);
            sb.Append(' ');
            sb.Append(Key);
            if (!String.IsNullOrEmpty(Comment))
            {
                sb.Append(' ');
                sb.Append(Comment);
            }

            OriginalLine = sb.ToString();
        }
    }

    #endregion

    #region Constants

    /// <summary>
    /// Appended directly to the user path, so "/home/bob" gives "/home/bob/.ssh/authorized_keys".
    /// </summary>
    private const string AUTH_KEYS_RELATIVE_PATH = @"/.ssh/authorized_keys";
    private const string SSH_RELATIVE_PATH = @"/.ssh/";

    #endregion

    #region Fields

    private readonly SftpClient sftp;
    /// <summary>
    /// Set by the client's Completed event; each callback-style SFTP call is followed by one
    /// GetCompletedTransfer, which waits on it. The event resets itself after releasing one waiter.
    /// </summary>
    private readonly AutoResetEvent sftpEvent;
    /// <summary>
    /// Outcome of the most recent callback operation. Written from worker tasks and passed to the
    /// completion events.
    /// </summary>
    private CompletionCode result;
    private Exception? resultException;
    /// <summary>
    /// Last listed or committed lines for each user path; the commit methods compare against it to
    /// skip an unchanged upload.
    /// </summary>
    private readonly Dictionary<string, List<Item>> userItems = new Dictionary<string, List<Item>>();

    #endregion

    #region Constructors

    public SshAuthorizedKeys()
    {
        sftpEvent = new AutoResetEvent(false);
        sftp = new SftpClient
        {
            ServerType = ServerType.UNIX,
            IsShowingHiddenFiles = true
        };
        // Completed must be wired here, before any operation relies on GetCompletedTransfer;
        // otherwise the worker would wait forever.
        sftp.Log += Sftp_Log;

        sftp.Completed += Sftp_Completed;
    }

    /// <summary>
    /// Dispose(false) releases nothing, so finalization does not touch the client or the event.
    /// </summary>
    ~SshAuthorizedKeys()
    {
        Dispose(false);
    }
    #endregion

    #region Properties and events

    /// <summary>
    /// Raised on the worker task, not on the caller's thread, and receives copies of the cached
    /// items.
    /// </summary>
    public event CompletedListHandler? CompletedList;

    public event CompletedUserListHandler? CompletedUserList;

    /// <summary>
    /// Raised on the worker task for every commit, including one skipped because nothing changed.
    /// </summary>
    public event CompletedCommitHandler? CompletedCommit;

    /// <summary>
    /// These events and most of the properties below forward straight to the wrapped SFTP client.
    /// </summary>
    public event EventHandler? Connected
    {
        add { sftp.Connected += value; }
        remove { sftp.Connected -= value; }
    }

    public event EventHandler? Disconnected
    {
        add { sftp.Disconnected += value; }
        remove { sftp.Disconnected -= value; }
    }

    public event InteractiveHandler? Interactive
    {
        add { sftp.Interactive += value; }
        remove { sftp.Interactive -= value; }
    }

    /// <summary>
    /// Re-raised from Sftp_Log with this object as sender instead of the client.
    /// </summary>
    public event LogEventHandler? Log;

    public event SshServerAuthenticationHandler? SshServerAuthentication
    {
        add { sftp.SshServerAuthentication += value; }
        remove { sftp.SshServerAuthentication -= value; }
    }

    public event SslCertificateVerifyHandler? SslCertificateVerify
    {
        add { sftp.SslCertificateVerify += value; }
        remove { sftp.SslCertificateVerify -= value; }
    }

    public Exception? DisconnectionCause => sftp.DisconnectionCause;

    public bool GssapiAuthentication
    {
        get => sftp.GssapiAuthentication;
        set => sftp.GssapiAuthentication = value;
    }

    public bool GssapiDelegation
    {
        get => sftp.GssapiDelegation;
        set => sftp.GssapiDelegation = value;
    }

    public string? GssapiServerName
    {
        get => sftp.GssapiServerName;
        set => sftp.GssapiServerName = value;
    }

    public string? Host
    {
        get => sftp.Host;
        set => sftp.Host = value;
    }

    public NetworkFamilyHint InternetProtocol
    {
        get => sftp.InternetProtocol;
        set => sftp.InternetProtocol = value;
    }

    public SshJump[] Jumps
    {
        get => sftp.Jumps;
        set => sftp.Jumps = value;
    }

    public SecretString? Password
    {
        get => sftp.Password;
        set => sftp.Password = value;
    }

    public SecretString? Pin
    {
        get => sftp.Pin;
        set => sftp.Pin = value;
    }

    public int Port
    {
        get => sftp.Port;
        set => sftp.Port = value;
    }

    public string? PreConnectionBlob
    {
        get => sftp.PreConnectionBlob;
        set => sftp.PreConnectionBlob = value;
    }

    public string? ProxyConnectCommand
    {
        get => sftp.ProxyConnectCommand;
        set => sftp.ProxyConnectCommand = value;
    }

    public string? ProxyHost
    {
        get => sftp.ProxyHost;
        set => sftp.ProxyHost = value;
    }

    public SecretString? ProxyPassword
    {
        get => sftp.ProxyPassword;
        set => sftp.ProxyPassword = value;
    }

    public int ProxyPort
    {
        get => sftp.ProxyPort;
        set => sftp.ProxyPort = value;
    }

    public ProxyResolveHint ProxyResolveHint
    {
        get => sftp.ProxyResolveHint;
        set => sftp.ProxyResolveHint = value;
    }

    public ProxyType ProxyType
    {
        get => sftp.ProxyType;
        set => sftp.ProxyType = value;
    }

    public string? ProxyUser
    {
        get => sftp.ProxyUser;
        set => sftp.ProxyUser = value;
    }

    public SshAlgorithms SelectedAlgorithms
    {
        get => sftp.SelectedAlgorithms;
        set => sftp.SelectedAlgorithms = value;
    }

    public string? ServerCommand
    {
        get => sftp.ServerCommand;
        set => sftp.ServerCommand = value;
    }

    public SetSmartCardCertificateMethod SmartcardMethod
    {
        get => sftp.SmartcardMethod;
        set => sftp.SmartcardMethod = value;
    }

    public string? SshKeyData
    {
        get => sftp.SshKeyData;
        set => sftp.SshKeyData = value;
    }

    public string? SshCertificateData
    {
        get => sftp.SshCertificateData;
        set => sftp.SshCertificateData = value;
    }

    public SecretString? SshKeyPassword
    {
        get => sftp.SshKeyPassword;
        set => sftp.SshKeyPassword = value;
    }

    public string? SshKeyPath
    {
        get => sftp.SshKeyPath;
        set => sftp.SshKeyPath = value;
    }

    public ConnectionState State => sftp.State;

    public bool TrySmartCardCertificateAuthentication
    {
        get => sftp.TrySmartCardCertificateAuthentication;
        set => sftp.TrySmartCardCertificateAuthentication = value;
    }

    public bool UseAgent
    {
        get => sftp.UseAgent;
        set => sftp.UseAgent = value;
    }

    public string? User
    {
        get => sftp.User;
        set => sftp.User = value;
    }

    public string? UserSpecifiedServerName
    {
        get => sftp.UserSpecifiedServerName;
        set => sftp.UserSpecifiedServerName = value;
    }

    /// <summary>
    /// Overrides the home folder when locating .ssh. When it is null, GetUserPath falls back to the
    /// client's HomeDir and then to "", which gives "/.ssh/authorized_keys".
    /// </summary>
    public string? UserPath { get; set; }

    public short VerboseLevel
    {
        get => sftp.VerboseLevel;
        set => sftp.VerboseLevel = value;
    }

    #endregion

    #region Public functions

    /// <summary>
    /// Copies the items on the calling thread, so edits the caller makes after this returns do not
    /// reach the upload. Returns at once; the outcome arrives through CompletedCommit.
    /// </summary>
    public void CommitKeysAsync(List<Item> newItems)
    {
        ArgumentNullException.ThrowIfNull(newItems);

        if (sftp.State != ConnectionState.Connected)
            throw new InvalidOperationException("Not connected to server");

        var clonedItems = newItems.ConvertAll(item => new Item(item));

        Task.Run(() =>
            {
                var userPath = GetUserPath();
                result = CompletionCode.SUCCESS;
                resultException = null;
                var saveFile = true;

                // The upload is skipped only when the count matches the cache and every
                // OriginalLine is equal in order; a path never listed or committed is always
                // written.
                if (userItems.TryGetValue(userPath, out var items))
                {
                    if (clonedItems.Count == items.Count)
                    {
                        saveFile = false;

                        for (var i = 0; i < items.Count; ++i)
                        {
                            if (clonedItems[i].OriginalLine != items[i].OriginalLine)
                            {
                                saveFile = true;
                                break;
                            }
                        }
                    }
                }

                if (saveFile)
                {
                    try
                    {
                        string sshDir = GetUserPath() + SSH_RELATIVE_PATH;

                        // Its result code is not checked: GetCompletedTransfer throws only when no
                        // result arrives, so a directory that already exists does not stop the
                        // upload.
                        sftp.NewDir(sshDir);

                        GetCompletedTransfer();

                        string authKeys = GetUserPath() + AUTH_KEYS_RELATIVE_PATH;
                        var sb = new StringBuilder();

                        // Every line ends in '\n', so items "a" and "b" upload as "a\nb\n".
                        foreach (var item in clonedItems)
                        {
                            sb.Append(item.OriginalLine);
                            sb.Append('\n');
                        }

                        var str = sb.ToString();
                        var data = Encoding.UTF8.GetBytes(str);

                        sftp.Upload(data, authKeys);

                        var sftpResult = GetCompletedTransfer();

                        if (sftpResult.Result != CompletionCode.SUCCESS)
                        {
                            // A missing path is reported as a permission failure.
                            if (sftpResult.Result == CompletionCode.FAIL_PATH_DOES_NOT_EXIST)
                                sftpResult.Result = CompletionCode.FAIL_PERMISSION_DENIED;

                            result = sftpResult.Result;
                            // Caught below; result already holds the transfer code, so it is kept.
                            throw new Exception($"Setting file content result: {sftpResult.Result}");
                        }

                        // The cache is replaced only after a successful upload.
                        userItems[userPath] = clonedItems;
                    }
                    catch (Exception e)
                    {
                        resultException = e;

                        // Covers exceptions that did not set result themselves.
                        if (result == CompletionCode.SUCCESS)
                            result = CompletionCode.FAIL;
                    }
                }
                CompletedCommit?.Invoke(result, resultException);
            }
        );

        return;
    }

    /// <summary>
    /// Unlike the callback overload, this one does not check the connection and sends failures to
    /// the awaiter as exceptions. The result field is set only when the upload fails.
    /// </summary>
    public async Task CommitKeysAsync(List<Item> newItems, CancellationTokenSource cancel)
    {
        ArgumentNullException.ThrowIfNull(newItems);
        ArgumentNullException.ThrowIfNull(cancel);

        var clonedItems = newItems.ConvertAll(item => new Item(item));
        var userPath = GetUserPath();
        var saveFile = true;

        // Compares newItems rather than the clones; their OriginalLine text is the same, so the
        // outcome is the same.
        if (userItems.TryGetValue(userPath, out var items))
        {
            if (newItems.Count == items.Count)
            {
                saveFile = false;

                for (var i = 0; i < items.Count; ++i)
                {
                    if (newItems[i].OriginalLine != items[i].OriginalLine)
                    {
                        saveFile = true;
                        break;
                    }
                }
            }
        }

        if (saveFile)
        {
            string sshDir = GetUserPath() + SSH_RELATIVE_PATH;

            // As in the callback overload, the directory step's outcome is not checked.
            await sftp.NewDirAsync(sshDir, cancel);

            string authKeys = GetUserPath() + AUTH_KEYS_RELATIVE_PATH;
            var sb = new StringBuilder();

            foreach (var item in clonedItems)
            {
                sb.Append(item.OriginalLine);
                sb.Append('\n');
            }

            var str = sb.ToString();
            var data = Encoding.UTF8.GetBytes(str);

            var sftpResult = await sftp.UploadAsync(data, authKeys, new Progress<double>(), cancel, new PauseSource());

            if (sftpResult.Result != CompletionCode.SUCCESS)
            {
                if (sftpResult.Result == CompletionCode.FAIL_PATH_DOES_NOT_EXIST)
                    sftpResult.Result = CompletionCode.FAIL_PERMISSION_DENIED;

                result = sftpResult.Result;
                throw new Exception($"Setting file content result: {sftpResult.Result}");
            }

            userItems[userPath] = clonedItems;
        }
    }

    public CompletionCode Connect()
    {
        return sftp.Connect();
    }

    /// <summary>
    /// Cancelling aborts all client operations through the registration, which is removed once the
    /// connect finishes, whether it succeeds or throws.
    /// </summary>
    public async Task ConnectAsync(CancellationTokenSource cancel)
    {
        ArgumentNullException.ThrowIfNull(cancel);

#pragma warning disable CA2016
        var registration = cancel.Token.Register(sftp.AbortAll);
#pragma warning restore

        try
        {
            await sftp.ConnectAsync();
        }
        finally
        {
            registration.Dispose();
        }
    }

    public void Disconnect()
    {
        sftp.Disconnect();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Exceptions are caught and reported through CompletedList with an empty list.
    /// </summary>
    public void ListKeysAsync()
    {
        if (sftp.State != ConnectionState.Connected) throw new InvalidOperationException("Not connected to server");

        Task.Run(() =>
            {
                result = CompletionCode.SUCCESS;
                resultException = null;

                try
                {
                    var userPath = GetUserPath();
                    string authKeys = userPath + AUTH_KEYS_RELATIVE_PATH;

                    // Lists the file itself to learn its size. A failed listing, such as a missing
                    // file, is treated as size 0 and gives an empty list with SUCCESS.
                    sftp.List(authKeys);

                    SftpResult? sftpItem = GetCompletedTransfer();

                    if (sftpItem.Result != CompletionCode.SUCCESS)
                        sftpItem = null;

                    var size = GetTransferItemSize(sftpItem);
                    var data = new byte[size];

                    // Downloads only when there are bytes, so an empty or missing file skips the
                    // transfer.
                    if (size > 0)
                    {
                        sftp.Download(authKeys, data);

                        sftpItem = GetCompletedTransfer();

                        if (sftpItem.Result != CompletionCode.SUCCESS)
                        {
                            result = sftpItem.Result;
                            throw new Exception($"Getting file content result: {sftpItem.Result}");
                        }
                    }

                    List<Item> items = new List<Item>();

                    foreach (var line in Encoding.UTF8.GetString(data).Split('\n'))
                    {
                        Item item = new Item(line);
                        items.Add(item);
                    }

                    // A file ending in '\n' splits into one extra empty string, which is dropped:
                    // "a\nb\n" gives ["a","b",""] and then two items. An empty file gives [""] and
                    // then no items. Only one trailing empty line is removed.
                    if (items.Count > 0 && items[items.Count - 1].IsEmpty)
                        items.RemoveAt(items.Count - 1);

                    // The cache keeps the parsed originals and the callback receives copies, so
                    // caller edits cannot alter the comparison baseline.
                    userItems[userPath] = items;
                    CompletedList?.Invoke(items.ConvertAll(item => new Item(item)), result, resultException);
                }
                catch (Exception e)
                {
                    resultException = e;

                    if (result == CompletionCode.SUCCESS)
                        result = CompletionCode.FAIL;

                    CompletedList?.Invoke(new List<Item>(), result, resultException);
                }
            }
        );

        return;
    }

    public async Task<List<Item>> ListKeysAsync(CancellationTokenSource cancel)
    {
        ArgumentNullException.ThrowIfNull(cancel);

        if (sftp.State != ConnectionState.Connected)
            throw new InvalidOperationException("Not connected to server");

        var userPath = GetUserPath();
        string authKeys = userPath + AUTH_KEYS_RELATIVE_PATH;

        var sftpItem = await sftp.ListAsync(authKeys, cancel);

        // A failed listing returns an empty list and leaves the cache and the result field
        // untouched.
        if (sftpItem.Result != CompletionCode.SUCCESS)
        {
            return new List<Item>();
        }

        var size = GetTransferItemSize(sftpItem);
        var data = new byte[size];

        if (size > 0)
        {
            sftpItem = await sftp.DownloadAsync(authKeys, data, new Progress<double>(), cancel, new PauseSource());

            if (sftpItem.Result != CompletionCode.SUCCESS)
            {
                result = sftpItem.Result;
                throw new Exception($"Getting file content result: {sftpItem.Result}");
            }
        }

        List<Item> items = new List<Item>();

        foreach (var line in Encoding.UTF8.GetString(data).Split('\n'))
        {
            Item item = new Item(line);
            items.Add(item);
        }

        if (items.Count > 0 && items[items.Count - 1].IsEmpty)
            items.RemoveAt(items.Count - 1);

        // The returned list is the same instance stored in the cache.
        userItems[userPath] = items;

        return items;
    }

    /// <summary>
    /// The folder to list defaults to the parent of the home folder. "/home/alice/" becomes
    /// "/home/", and a home of "/" becomes "/". The resolved folder is returned at once; the names
    /// arrive through CompletedUserList. A failed listing is reported there with an empty list.
    /// </summary>
    public string ListUsersAsync(string? usersDirectory)
    {
        if (String.IsNullOrEmpty(usersDirectory))
        {
            if (sftp.HomeDir == null)
            {
                usersDirectory = "";
            }
            else
            {
                usersDirectory = sftp.HomeDir;

                // A home of "/" or "" resolves to "", then to "/" below.
                if (usersDirectory.Length <= 1)
                {
                    usersDirectory = "";
                }
                else
                {
                    usersDirectory = usersDirectory.TrimEnd('/');
                    var i = usersDirectory.LastIndexOf('/');

                    // A home with no '/' at all, such as "alice", is kept whole and becomes
                    // "alice/".
                    if (i >= 0)
                        usersDirectory = usersDirectory.Substring(0, i);
                }
            }
        }

        usersDirectory += "/";

        Task.Run(() =>
            {
                // Runs on a worker task and shares sftpEvent with the other callback operations.
                sftp.List(usersDirectory);

                SftpResult sftpItem = GetCompletedTransfer();

                if (sftpItem.Result != CompletionCode.SUCCESS)
                {
                    result = sftpItem.Result;
                    resultException = new Exception($"Getting users list result: {sftpItem.Result}");
                    CompletedUserList?.Invoke(new List<string>(), result, resultException);
                    return;
                }

                var users = new List<string>();

                foreach (var item in sftpItem.List ?? Array.Empty<SftpResult.ListItem>())
                {
                    var name = item.Name;

                    // Only directories count as users; the "." and ".." entries are skipped.
                    if (item.IsDirectory && name != "." && name != "..")
                        users.Add(name);
                }

                CompletedUserList?.Invoke(users, result, resultException);
            }
        );

        return usersDirectory;
    }

    /// <summary>
    /// Resolves the folder the same way as the callback overload, but throws when the listing fails
    /// instead of returning an empty list. Returns the resolved folder together with the names.
    /// </summary>
    public async Task<(string, List<string>)> ListUsersAsync(string? usersDirectory, CancellationTokenSource cancel)
    {
        if (String.IsNullOrEmpty(usersDirectory))
        {
            if (sftp.HomeDir == null)
            {
                usersDirectory = "";
            }
            else
            {
                usersDirectory = sftp.HomeDir;

                if (usersDirectory.Length <= 1)
                {
                    usersDirectory = "";
                }
                else
                {
                    usersDirectory = usersDirectory.TrimEnd('/');
                    var i = usersDirectory.LastIndexOf('/');

                    if (i >= 0)
                        usersDirectory = usersDirectory.Substring(0, i);
                }
            }
        }

        usersDirectory += "/";

        var sftpItem = await sftp.ListAsync(usersDirectory, cancel);

        if (sftpItem.Result != CompletionCode.SUCCESS)
        {
            result = sftpItem.Result;
            throw new Exception($"Getting users list result: {sftpItem.Result}");
        }

        var users = new List<string>();

        foreach (var item in sftpItem.List ?? Array.Empty<SftpResult.ListItem>())
        {
            var name = item.Name;

            if (item.IsDirectory && name != "." && name != "..")
                users.Add(name);
        }

        return (usersDirectory, users);
    }

    #endregion

    #region Private functions

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            sftp.Dispose();
            sftpEvent.Dispose();
        }
    }

    private SftpResult GetCompletedTransfer()
    {
        // Blocks the worker with no timeout until Completed fires, then takes the first completed
        // transfer.
        sftpEvent.WaitOne();
        var results = sftp.CompletedTransfers;

        if (results == null || results.Length == 0 || results[0] == null)
        {
            // Sets FAIL before throwing, so the callers' catch blocks keep that code.
            result = CompletionCode.FAIL;
            throw new Exception("SFTP operation resulted in null data");
        }

        return results[0];
    }

    /// <summary>
    /// Returns the first listed entry's size, or 0 when there is no result or no entries, which
    /// makes the list methods skip the download.
    /// </summary>
    private static long GetTransferItemSize(SftpResult? item)
    {
        if (item == null || item.List == null || item.List.Length == 0)
            return 0;

        return item.List[0].Size;
    }

    /// <summary>
    /// UserPath takes precedence, then the client's home folder, then "".
    /// </summary>
    private string GetUserPath()
    {
        return UserPath ?? sftp.HomeDir ?? String.Empty;
    }

    private void Sftp_Completed(object? sender, EventArgs e)
    {
        // Releases the one worker waiting in GetCompletedTransfer.
        sftpEvent.Set();
    }

    private void Sftp_Log(object? sender, LogType type, string? message)
    {
        Log?.Invoke(this, type, message);
    }

    #endregion
}
