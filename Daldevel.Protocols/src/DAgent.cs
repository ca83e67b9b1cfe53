/*
 * Exposes one process-wide SSH agent as a static facade over a single AgentManager, which Start
 * creates and Stop clears. Start copies ActionOnClose and VerboseLevel into the Upper object it
 * builds, so both must be set before it. Adding or listing keys throws unless Start succeeded,
 * while mirror refresh and removals quietly do nothing then. Each operation runs the manager's
 * async method on the thread pool and blocks for the result. Key loading asks the NeedKeyPassword
 * handler once when a password is missing, and the manager's log callbacks reach the Log event
 * with a null sender.
 */
using System.Buffers.Binary;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

/// <summary>
/// DAgent is a class that manages internal ssh-agent with extended options.
///
/// After calling Start() it will replace any existing Pageant or OpenSSH
/// agent with its own implementation.
///
/// After calling Stop() it will give back the control to the OS.
///
/// Method Description Remarks
/// AddKeyFromFile Adds a single key to the agent from a file, password is optional
/// AddKeyFromText Adds a single key to the agent from a string buffer, password is optional
/// RemoveKey Removes a single key from the agent
/// RemoveAllKeys Removes all keys from the agent
/// GetKeyList Gets the key list of the managed agent
/// RefreshMirror Refreshes the mirrored keys of the remote system agent
///
/// VerboseLevel can be set to have more information
///
/// ActionOnClose can be set to choose the behavior of the underlying agent OnClose (call before Start)
/// </summary>
public static class DAgent
{
    public enum CloseMode
    {
        KEEP_ALL,
        KEEP_EXTERNAL,
        DELETE_ALL
    }

    /// <summary>
    /// Describes one key held by the agent: it keeps the PublicKey it was built from and exposes
    /// display fields derived from it.
    /// </summary>
    public class Key
    {
        internal Key(PublicKey key)
        {
            // The fingerprint is an MD5 over the public blob written into the work buffer,
            // skipping the buffer's first four bytes. It is rendered as uppercase hex with no
            // separators.
            WorkBuffer workBuffer = new WorkBuffer(100);
            key.AppendPublicBlob(workBuffer);
            Md5 md5 = new Md5();
            byte[] fingerprintRaw = md5.Compute(workBuffer.AsSpan(4));

            // Version is always SSH2 here. Info and Path stay empty until AddKeyFromTextOrThrow or
            // AddKeyFromFileOrThrow sets them on the key object the load returns.
            Version = "SSH2";
            key.GetAlgo(out string algo, out int bits, out SshKeyType _);
            Comment = key.Comment;
            this.key = key;
            Fingerprint = Convert.ToHexString(fingerprintRaw);
            Algorithm = algo;
            BitCount = bits;
            Info = string.Empty;
            Path = string.Empty;
        }

        public string Version { get; internal set; }
        public int BitCount { get; internal set; }
        public string Algorithm { get; internal set; }
        public string Comment { get; internal set; }
        public string Info { get; internal set; }
        public string Path { get; internal set; }
        public string Fingerprint { get; internal set; }
        internal PublicKey key { get; set; }
        public bool IsExternal { get; internal set; }
        public bool IsMirrored { get; internal set; }
    }

    static class CallbackHolder
    {
        public static Callback.Delegate Handler;
    }

    /// <summary>
    /// Non-null only between a successful Start and the next Stop; IsRunning and every operation
    /// test it.
    /// </summary>
    private static AgentManager? manager;

    /// <summary>
    /// The event LogEventHandler is called when a message is printed.
    /// </summary>
    public static event LogEventHandler Log;

    /// <summary>
    /// The event NeedSecretStringHandler is called when a password is required but not provided.
    /// </summary>
    public static event NeedSecretStringHandler NeedKeyPassword;
    
    /// <summary>
    /// For file loads the handler receives the key path with a null info; for text loads it
    /// receives a null path with the caller's info. The secret it returns is used for exactly one
    /// retry.
    /// </summary>
    public delegate SecretString NeedSecretStringHandler(string keyPath, string keyInfo);

    public static bool IsRunning => manager != null;

    public static int VerboseLevel { get; set; }

    public static CloseMode ActionOnClose { get; set; }

    /// <summary>
    /// Wraps the throwing variant and maps known load failures to completion codes; any other
    /// exception is cast from its HResult. A null path or a missing Start still throws, because
    /// those checks run before the try.
    /// </summary>
    [Obsolete("Use AddKeyFromFileOrThrow instead. This method will be removed in a future version.")]
    public static CompletionCode AddKeyFromFile(string path, SecretString password = null)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        if (manager == null)
        {
            throw new Exception("Need to call Start before");
        }

        try
        {
            AddKeyFromFileOrThrow(path, password);
            return CompletionCode.SUCCESS;
        }
        catch (NeedPasswordException)
        {
            return CompletionCode.FAIL_NEED_PASSWORD;
        }
        catch (InvalidPasswordException)
        {
            return CompletionCode.FAIL_PERMISSION_DENIED;
        }
        catch (DuplicateKeyException)
        {
            return CompletionCode.SSH_FAIL_KEY_DUPLICATE;
        }
        catch (Exception e)
        {
            return (CompletionCode)e.HResult;
        }
    }

    public static void AddKeyFromFileOrThrow(string path, SecretString password = null)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        if (manager == null)
        {
            throw new Exception("Need to call Start before");
        }

        var keyText = File.ReadAllText(path);

        // The certificate is looked up beside the key by appending -cert.pub, so id_ed25519 pairs
        // with id_ed25519-cert.pub. When that file is absent, null is passed.
        var certPath = path + "-cert.pub";
        string certText = null;

        if (File.Exists(certPath))
        {
            certText = File.ReadAllText(certPath);
        }

        Key key = null;
        try
        {
            // Task.Run moves the async load to the thread pool and the call blocks for it, so its
            // continuations do not need the caller's synchronization context.
            Task.Run(async () => key = await manager.LoadFromTextAsync(keyText, certText, password?.ToString()))
                .GetAwaiter().GetResult();
        }
        catch (NeedPasswordException)
        {
            // Without a handler, the missing-password error reaches the caller. With one, its
            // answer is tried once, and any second failure, including a wrong password,
            // propagates.
            if (NeedKeyPassword == null)
            {
                throw;
            }
            password = NeedKeyPassword(path, null);
            Task.Run(async () => key = await manager.LoadFromTextAsync(keyText, certText, password?.ToString()))
                .GetAwaiter().GetResult();
        }

        // A load that completes without returning a key is reported as a plain exception.
        if (key == null)
        {
            throw new Exception();
        }

        // Path is recorded only after a successful load.
        key.Path = path;
    }

    [Obsolete("Use AddKeyFromTextOrThrow instead. This method will be removed in a future version.")]
    public static CompletionCode AddKeyFromText(string text, string info,
        SecretString password = null)
    {
        if (text == null)
        {
            throw new ArgumentNullException("text");
        }

        if (info == null)
        {
            throw new ArgumentNullException("info");
        }

        if (manager == null)
        {
            throw new Exception("Need to call Start before");
        }

        try
        {
            AddKeyFromTextOrThrow(text, info, password);
            return CompletionCode.SUCCESS;
        }
        catch (NeedPasswordException)
        {
            return CompletionCode.FAIL_NEED_PASSWORD;
        }
        catch (InvalidPasswordException)
        {
            return CompletionCode.FAIL_PERMISSION_DENIED;
        }
        catch (DuplicateKeyException)
        {
            return CompletionCode.SSH_FAIL_KEY_DUPLICATE;
        }
        catch (Exception e)
        {
            return (CompletionCode)e.HResult;
        }
    }

    public static void AddKeyFromTextOrThrow(string text, string info,
        SecretString password = null)
    {
        if (text == null)
        {
            throw new ArgumentNullException("text");
        }

        if (info == null)
        {
            throw new ArgumentNullException("info");
        }

        if (manager == null)
        {
            throw new Exception("Need to call Start before");
        }

        Key key = null;
        try
        {
            Task.Run(async () => key = await manager.LoadFromTextAsync(text, null, password?.ToString()))
                .GetAwaiter().GetResult();
        }
        catch (NeedPasswordException)
        {
            if (NeedKeyPassword == null)
            {
                throw;
            }
            // Same retry rule as the file variant, except the handler gets the info text instead
            // of a path.
            password = NeedKeyPassword(null, info);
            Task.Run(async () => key = await manager.LoadFromTextAsync(text, null, password?.ToString()))
                .GetAwaiter().GetResult();
        }

        if (key == null)
        {
            throw new Exception();
        }

        key.Info = info;
    }


    public static void Create()
    {
    }

    /// <summary>
    /// Any failure is logged through Log and becomes an empty array, so an empty result can mean
    /// either an error or an agent with no keys.
    /// </summary>
    public static Key[] GetKeyList()
    {
        if (manager == null)
        {
            throw new Exception("Need to call Start before");
        }

        try
        {
            return Task.Run(manager.GetKeysAsync).GetAwaiter().GetResult().ToArray();
        }
        catch (Exception e)
        {
            Log?.Invoke(null, LogType.LOG_TYPE_MESSAGE, e.Message);
        }

        return Array.Empty<Key>();
    }

    /// <summary>
    /// Unlike the add methods, refresh and removal return quietly when the agent is not running.
    /// </summary>
    public static void RefreshMirror()
    {
        if (manager == null)
        {
            return;
        }

        Task.Run(manager.RefreshMirrorAsync).GetAwaiter().GetResult();
    }

    public static void Release()
    {
    }

    public static void RemoveKey(Key key)
    {
        // The null check comes before the running check, so a null key throws even when no agent
        // is running.
        if (key == null)
        {
            throw new ArgumentNullException("key");
        }

        if (manager == null)
        {
            return;
        }

        Task.Run(async () => await manager.RemoveKeyAsync(key)).GetAwaiter().GetResult();
    }

    public static void RemoveAllKeys()
    {
        if (manager == null)
        {
            return;
        }

        // Passes null through the same call RemoveKey uses with a specific key. RemoveKey rejects
        // null, so only this path sends it.
        Task.Run(async () => await manager.RemoveKeyAsync(null)).GetAwaiter().GetResult();
    }

    public static void Start()
    {
        // Calling Start again while a manager exists does nothing.
        if (manager != null)
        {
            return;
        }
        // ActionOnClose and VerboseLevel are read only here, so later changes do not reach an
        // already running agent.
        Upper upper = new Upper(OnCallback);
        upper.SetValue(Upper.Argument.ACTION_ONCLOSE, (long)ActionOnClose);
        upper.VerboseLevel = VerboseLevel;

        AgentManager am = null;

        // Pageant is chosen only on Windows with AUTO or DUAL, and its flag is true only for DUAL.
        // Every other case uses the OpenSSH manager, including non-Windows systems, where
        // SshAgentType always reports OPENSSH.
        if (DaldevelProtocols.SshAgentType == SshAgentType.AUTO ||
            DaldevelProtocols.SshAgentType == SshAgentType.DUAL)
        {
            if (OperatingSystem.IsWindows())
            {
                am = new PageantManager(upper, DaldevelProtocols.SshAgentType == SshAgentType.DUAL);
            }
        }

        if (am == null)
        {
            am = new OpenSshAgentManager(upper);
        }

        // manager is assigned only after StartAsync succeeds. On failure the error is logged,
        // IsRunning stays false and nothing is thrown.
        try
        {
            Task.Run(am.StartAsync).GetAwaiter().GetResult();
            manager = am;
        }
        catch (Exception ex)
        {
            Log?.Invoke(null, LogType.LOG_TYPE_MESSAGE, "Unable to start agent: " + ex.Message);
        }
    }

    public static void Stop()
    {
        if (manager == null)
        {
            return;
        }

        try
        {
            Task.Run(manager.StopAsync).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            Log?.Invoke(null, LogType.LOG_TYPE_MESSAGE, "Error stopping agent: " + e.Message);
        }
        // Cleared even when StopAsync fails, so a later Start builds a fresh manager.
        manager = null;
    }

    /// <summary>
    /// Only LOG callbacks are handled. A LOG callback whose object is not a CallbackLog is ignored,
    /// as are all other method ids.
    /// </summary>
    static void OnCallback(Callback args)
    {
        switch (args.MethodId)
        {
        case Callback.Method.LOG:
            var log = args as CallbackLog;
            if (log != null)
            {
                Log?.Invoke(null, log.Type, log.Text);
            }

            break;
        }
    }
}
