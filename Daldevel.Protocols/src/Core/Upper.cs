/*
 * Bridges protocol code to a single host callback delegate and holds per-session settings.
 * Notifications go through Post, which queues the delegate on the captured synchronization context
 * and returns at once. Requests that need an answer go through SendAsync, which runs the delegate
 * on that context or on a worker thread and then awaits the callback object. Answers are read back
 * from the callback's Response. Strings and numeric values are kept in two dictionaries, keyed
 * mostly by Helper.IndexedId(id, index), and interactive prompts fill the string cache. Clear
 * resets both caches and the cancellation sources between uses.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Runtime.CompilerServices;

namespace Daldevel.Protocols.Core
{
    internal partial class Upper
    {
        /// <summary>
        /// Hard cancellation; WaitCancelAsync and SendResult observe only this source, not
        /// Graceful.
        /// </summary>
        public CancellationTokenSource Cancel { get; private set; } = new ();

        /// <summary>
        /// Separate source for a graceful stop, kept apart from Cancel so code can tell the two
        /// requests apart.
        /// </summary>
        public CancellationTokenSource Graceful { get; private set; } = new ();

        /// <summary>
        /// Linked to Cancel and Graceful, so it is cancelled as soon as either of them is; rebuilt
        /// in Clear whenever those two are replaced.
        /// </summary>
        public CancellationTokenSource Combined { get; private set; }

        public bool IsAuthOnTerminal { get; set; }

        public bool IsLogToTerminal { get; set; }

        public Exception LastException { get; private set; }

        public Terminal Terminal { get; set; }

        public int VerboseLevel { get; set; }

        /// <summary>
        /// These five flags choose whether the matching request callback runs on a thread-pool
        /// thread instead of the synchronization context; they are set only on iOS and Android, and
        /// are false elsewhere.
        /// </summary>
        private readonly bool fileExistsAsWorker;

        private readonly bool interactiveAsWorker;

        private readonly bool isServerKnownAsWorker;

        private readonly bool sshServerAuthenticationAsWorker;

        private readonly bool sslCertificateVerifyAsWorker;

        private bool hasLogged = false;

        private readonly Lock logMutex = new();

        /// <summary>
        /// Holds strings, SecretString values and arbitrary objects stored through
        /// SetDynamicProperty, so readers must type-check what they get back.
        /// </summary>
        private readonly Dictionary<int, object> strings = new();

        private readonly SynchronizationContext sync;

        /// <summary>
        /// Numeric settings; a zero or false value is never stored, because SetValue removes the
        /// key instead and Value returns 0 for a missing key.
        /// </summary>
        private readonly Dictionary<int, long> values = new();

        private Callback.Delegate upper;

        public Upper(Callback.Delegate upper)
        {
            this.upper = upper;

            this.Combined = CancellationTokenSource.CreateLinkedTokenSource(this.Cancel.Token, this.Graceful.Token);

            // The context is captured once here, and every Post and every non-worker SendAsync
            // queues onto it.
            this.sync = DaldevelProtocols.SyncContext;

            if(OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
            {
                this.fileExistsAsWorker = true;
                this.interactiveAsWorker = true;
                this.isServerKnownAsWorker = true;
                this.sshServerAuthenticationAsWorker = true;
                this.sslCertificateVerifyAsWorker = true;
            }
        }

        /// <summary>
        /// Disposes the three token sources only when the object is finalized.
        /// </summary>
        ~Upper()
        {
            this.Combined?.Dispose();
            this.Cancel?.Dispose();
            this.Graceful?.Dispose();
        }

        /// <summary>
        /// Shows the banner on the attached terminal, if any; the host argument is not used.
        /// </summary>
        public void Banner(string banner, string host)
        {
            this.Terminal?.DisplayMessage(banner);
        }

        public void Bell()
        {
            this.Post(new(Callback.Method.BELL));
        }

        /// <summary>
        /// Drops cached strings, values and the last error, then creates fresh Cancel and Graceful
        /// sources and relinks Combined so earlier cancellation does not carry into the next use.
        /// </summary>
        public void Clear()
        {
            this.LastException = null;
            this.strings.Clear();
            this.values.Clear();
            this.Cancel = new();
            this.Graceful = new();
            this.Combined = CancellationTokenSource.CreateLinkedTokenSource(this.Cancel.Token, this.Graceful.Token);
        }

        public async Task<string> ClipboardContentAsync(int clipboardIndex)
        {
            CallbackGetClipboard args = new(clipboardIndex);

            // Always dispatched on the synchronization context, never on a worker thread.
            await this.SendAsync(args, false).ConfigureAwait(false);

            return args.Response;
        }

        public void Connected()
        {
            this.Post(new(Callback.Method.CONNECTED));
        }

        public void CurrentSessionTime(ulong time)
        {
            CallbackCurrectSessionTime args = new(time);

            this.Post(args);
        }

        public void Disconnected()
        {
            this.Post(new(Callback.Method.DISCONNECTED));
        }

        public void Disconnecting()
        {
            this.Post(new(Callback.Method.DISCONNECTING));
        }

        public object? DynamicProperty(int id, int index = 0)
        {
            int identifier = Helper.IndexedId(id, index);

            // Returns whatever object is stored, not only strings, unlike String.
            if(this.strings.TryGetValue(identifier, out object value))
            {
                return value;
            }

            return null;
        }

        public async Task<FileExistsResponse> FileExistsAsync(string fileName)
        {
            CallbackFileExists args = new(fileName);

            await this.SendAsync(args, this.fileExistsAsWorker).ConfigureAwait(false);

            return args.Response;
        }

        public bool HasString(int stringId, int index = 0)
        {
            int identifier = Helper.IndexedId(stringId, index);

            return this.strings.ContainsKey(identifier);
        }

        public async Task InteractiveAsync(Interactive interactive)
        {
            CallbackInteractive args = new(interactive);

            await this.SendAsync(args, this.interactiveAsWorker).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds an Interactive request from the flags: the response is hidden unless ECHO_ON is
        /// set, and OPTIONAL marks it as skippable.
        /// </summary>
        private async Task<string?> InteractiveObjectAsync(int stringId, int index, string prompt, Interactive.Type flags, string host)
        {
            Interactive interactiveArgs = new()
            {
                Host = host,
                StringId = Helper.IndexedId(stringId, index),
                Prompt = prompt,
                IsHideResponse = !flags.HasFlag(Interactive.Type.ECHO_ON),
                IsOptional = flags.HasFlag(Interactive.Type.OPTIONAL),
                IsAuthOnTerminal = this.IsAuthOnTerminal,
            };

            await this.InteractiveAsync(interactiveArgs).ConfigureAwait(false);

            // A cancelled prompt surfaces as OperationCanceledException rather than a null result,
            // so callers cannot confuse cancel with an empty answer.
            if(interactiveArgs.IsCancel)
            {
                throw new OperationCanceledException();
            }

            if(interactiveArgs.Response is string interactiveInput)
            {
                return interactiveInput;
            }

            // SecretString answers are turned into plain strings here.
            if(interactiveArgs.Response is SecretString secretInput)
            {
                return secretInput.ToString();
            }

            return null;
        }

        /// <summary>
        /// Resolves a string in three steps: the cache, then the interactive callback, then a
        /// terminal prompt when auth on terminal is enabled and a terminal is attached.
        /// </summary>
        public async Task<string?> InteractiveStringAsync(int stringId, int index, string prompt, Interactive.Type flags, string host)
        {
            string value = this.String(stringId, index);

            if(value != null)
            {
                return value;
            }

            value = await this.InteractiveObjectAsync(stringId, index, prompt, flags, host).ConfigureAwait(false);

            if(value == null && this.IsAuthOnTerminal && this.Terminal != null)
            {
                // Falls back to ": " when no prompt text is given; echo follows the ECHO_ON flag.
                value = await this.Terminal.DoPromptAsync(prompt ?? ": ", flags.HasFlag(Interactive.Type.ECHO_ON)).ConfigureAwait(false);
            }

            // Id 0 is never cached, so a prompt with stringId 0 is asked again on every call.
            if(value != null && stringId != 0)
            {
                int identifier = Helper.IndexedId(stringId, index);

                this.strings[identifier] = value;
            }

            return value;
        }

        public async Task<string?> InteractiveStringAsync(int stringId, string prompt, Interactive.Type flags, string host)
        {
            return await this.InteractiveStringAsync(stringId, 0, prompt, flags, host).ConfigureAwait(false);
        }

        public async Task<SshIsServerKnownResponse> IsServerKnownAsync(string keyBlob, string host, int port, bool isCa)
        {
            CallbackIsSshServerKnown args = new(keyBlob, host, port, isCa);

            await this.SendAsync(args, this.isServerKnownAsWorker).ConfigureAwait(false);

            return args.Response;
        }

        public void LogCommand(string text)
        {
            this.Post(new CallbackLog(LogType.LOG_TYPE_COMMAND, text));
        }

        public void LogException(Exception e, bool forceStackLogging = false, [CallerMemberName] string caller = "")
        {
            // The non-short-circuit | evaluates both sides. With VerboseLevel 2 only "caller:
            // message" is logged; with 3 or more the stack trace follows; forceStackLogging logs
            // both at any level.
            if((this.VerboseLevel > 1) | forceStackLogging)
            {
                this.LogMessage(caller + ": " + e.Message);
                if((this.VerboseLevel > 2) | forceStackLogging)
                {
                    if(string.IsNullOrEmpty(e.StackTrace))
                    {
                        this.LogMessage("Empty StackTrace");
                    }
                    else
                    {
                        this.LogMessage(e.StackTrace);
                    }
                }
            }
        }

        public void LogMessage(string text)
        {
            this.Log(new CallbackLog(LogType.LOG_TYPE_MESSAGE, text));
        }

        public void LogReply(string text)
        {
            this.Post(new CallbackLog(LogType.LOG_TYPE_REPLY, text));
        }

        public void LogVerbose(string text)
        {
            this.Log(new CallbackLog(LogType.LOG_TYPE_VERBOSE, text));
        }

        private void Log(CallbackLog args)
        {
            // On the first log call the version line is written ahead of it; the flag is set
            // before the recursive call so that call does not repeat this step.
            if(!this.hasLogged)
            {
                this.hasLogged = true;
                this.Log(new(LogType.LOG_TYPE_VERBOSE, DaldevelProtocols.Version));
            }

            if(this.IsLogToTerminal)
            {
                using Lock.Scope scope = this.logMutex.EnterScope();

                if(this.Terminal != null)
                {
                    this.Terminal.ParseData(args.Text.GetUtf8());
                    this.Terminal.ParseData("\r\n".GetUtf8());
                }
            }

            // Every message is also posted to the host, whether or not it went to the terminal.
            this.Post(args);
        }

        public void Monitoring(Monitoring monitoring)
        {
            CallbackSshMonitoring args = new(monitoring);

            this.Post(args);
        }

        /// <summary>
        /// Expands %h to the string with id 2, %p to value id 1, %u to the user string with id 1
        /// (prompting if absent), and %% to a single %. Any other % pair stays as written. Returns
        /// null when the template is missing or empty.
        /// </summary>
        public string NeedCommand(int stringId)
        {
            string s = this.String(stringId);
            if(string.IsNullOrEmpty(s))
            {
                return null;
            }

            StringBuilder sb = new();
            int i = 0;
            int last = 0;
            while(i < s.Length)
            {
                if(s[i] != '%')
                {
                    i++;
                    continue;
                }

                // A trailing lone % reads as '\0' and falls to default, so it is copied literally;
                // for example "50%" stays "50%".
                char c = i + 1 < s.Length ? s[i + 1] : '\0';
                switch(c)
                {
                    case 'h':
                    {
                        // Flushes the literal text between the previous token and this %, then
                        // skips the two-character token and moves last past it.
                        sb.Append(s, last, i - last);
                        i += 2;
                        last = i;
                        string host = this.String(2);
                        sb.Append(host);
                        break;
                    }

                    case 'p':
                    {
                        sb.Append(s, last, i - last);
                        i += 2;
                        last = i;
                        int port = (int)this.Value(1);
                        sb.Append($"{port}");
                        break;
                    }

                    case 'u':
                    {
                        sb.Append(s, last, i - last);
                        i += 2;
                        last = i;
                        Task<string> task = this.InteractiveStringAsync(1, "User:", Interactive.Type.ECHO_ON | Interactive.Type.OPTIONAL, "");
                        // Blocks this thread until the user prompt finishes; a cancelled prompt
                        // throws out of NeedCommand.
                        sb.Append(task.GetAwaiter().GetResult());
                        break;
                    }

                    // Trace: "a%%b" copies "a", appends "%", then the tail "b", giving "a%b".
                    case '%':
                    {
                        sb.Append(s, last, i - last);
                        i += 2;
                        last = i;
                        sb.Append("%");
                        break;
                    }

                    default:
                    {
                        // Steps over only the %, so the next character is scanned normally and
                        // later copied as literal text.
                        i++;
                        break;
                    }
                }
            }

            // Copies any text after the last token; "%h:22" appends ":22" here.
            if(i > last)
            {
                sb.Append(s, last, i - last);
            }

            return sb.ToString();
        }

        public void NewData()
        {
            this.Post(new(Callback.Method.NEW_DATA));
        }

        public void NewRecordData()
        {
            this.Post(new(Callback.Method.NEW_RECORD_DATA));
        }

        private void Post(Callback args)
        {
            // Fire-and-forget: exceptions thrown by the delegate are not reported back to the
            // caller.
            this.sync.Post(_ => { this.upper(args); }, null);
        }

        public async Task RemoteResizeAsync(int width, int height)
        {
            CallbackTerminalRemoteResize args = new(width, height);
            
            await this.SendAsync(args, false).ConfigureAwait(false);
        }

        public void ReplaceCallback(Upper other)
        {
            // Takes over the other instance's host delegate, so later callbacks from this instance
            // reach that host.
            this.upper = other.upper;
        }

        public void ResetString(int stringId, int index = 0)
        {
            int identifier = Helper.IndexedId(stringId, index);

            _ = this.strings.Remove(identifier);
        }

        /// <summary>
        /// Runs the delegate either on a thread-pool thread or queued onto the synchronization
        /// context. In both paths the callback is marked completed, or given the exception, so the
        /// final WaitAsync can finish.
        /// </summary>
        private async Task SendAsync(Callback args, bool asWorkerThread)
        {
            if(asWorkerThread)
            {
                // Task.Run is awaited first, so on the worker path the delegate has already
                // returned before WaitAsync.
                await Task.Run(() =>
                {
                    try
                    {
                        this.upper(args);
                        args.SetCompleted();
                    }
                    catch(Exception e)
                    {
                        args.SetException(e);
                    }
                });
            }
            else
            {
                this.sync.Post(_ =>
                {
                    try
                    {
                        this.upper(args);
                        args.SetCompleted();
                    }
                    catch(Exception e)
                    {
                        args.SetException(e);
                    }
                }, null);
            }

            await args.WaitAsync().ConfigureAwait(false);
        }

        public void SendIconName(string name)
        {
            CallbackIconName args = new(name);

            this.Post(args);
        }

        /// <summary>
        /// Without a progress reporter a CallbackProgress is posted; otherwise a 0.0 to 1.0
        /// fraction is reported. For example, 250 of 1000 gives 0.25, a size of 0 gives 0, and
        /// isLast forces 1.0.
        /// </summary>
        public void SendProgress(Transfer transfer, long progress, long size, bool isLast)
        {
            if(transfer.caller == null)
            {
                CallbackProgress args = new(transfer, (ulong)progress, (ulong)size);

                this.Post(args);
            }
            else
            {
                double percent = 0;

                if(isLast)
                {
                    percent = 1.0;
                }
                else
                {
                    if(size > 0)
                    {
                        percent = (double)progress / (double)size;
                    }
                }

                transfer.caller?.Report(percent);
            }
        }

        public void SendResult(Exception e)
        {
            // Once hard cancellation has been requested, later errors are ignored, so
            // LastException keeps its earlier value.
            if(this.Cancel.IsCancellationRequested)
            {
                return;
            }

            this.LastException = e;
        }

        public void SendSelectionData(byte[] data)
        {
            CallbackSelectionData args = new(data);

            this.Post(args);
        }

        public void SendWindowTitle(string title)
        {
            CallbackWindowTitle args = new(title);

            this.Post(args);
        }

        public void SequenceCompleted(CompletionCode result)
        {
            CallbackSequenceComplete args = new(result);

            this.Post(args);
        }

        public void SetDynamicProperty(int id, object property)
        {
            this.strings[id] = property;
        }

        public void SetPauseSupported()
        {
            this.Post(new(Callback.Method.PAUSE_SUPPORTED));
        }

        /// <summary>
        /// Stores the algorithm lists under fixed raw ids 44 to 47, without Helper.IndexedId.
        /// </summary>
        public void SetSshAlgorithms(SshAlgorithms algos)
        {
            this.strings[46] = algos.MakeSshCipherList();
            this.strings[45] = algos.MakeSshHostKeyList();
            this.strings[44] = algos.MakeSshKexList();
            this.strings[47] = algos.MakeSshMacList();
        }

        public void SetString(int id, string? value)
        {
            if(value == null)
            {
                _ = this.strings.Remove(id);
            }
            else
            {
                this.strings[id] = value;
            }
        }

        public void SetString(int id, SecretString? value)
        {
            if(value == null)
            {
                _ = this.strings.Remove(id);
            }
            else
            {
                this.strings[id] = value;
            }
        }

        public void SetValue(int id, long value)
        {
            // Zero removes the entry; Value then still returns 0 through its default.
            if(value == 0)
            {
                _ = this.values.Remove(id);
            }
            else
            {
                this.values[id] = value;
            }
        }

        public void SetValue(int id, bool value)
        {
            if(!value)
            {
                _ = this.values.Remove(id);
            }
            else
            {
                // True is stored as Helper.ToByte(true); false removes the key, so Value reads 0.
                this.values[id] = Helper.ToByte(value);
            }
        }

        public void ShowCursor(bool isOn)
        {
            CallbackShowCursor args = new(isOn);

            this.Post(args);
        }

        public async Task SizeChangedAsync(int width, int height)
        {
            CallbackPlayerSizeChange args = new(width, height);
            
            // Unlike the other awaits this one has no ConfigureAwait(false), so it resumes on the
            // captured context, if there is one.
            await this.SendAsync(args, false);
        }

        public async Task<SshServerAuthenticationResponse> SshServerAuthenticationAsync(string fingerPrint, SshServerAuthenticationCode code)
        {
            CallbackSshServerAuthentication args = new(fingerPrint, code);

            await this.SendAsync(args, this.sshServerAuthenticationAsWorker).ConfigureAwait(false);

            return args.Response;
        }

        public async Task<SslCertificateVerifyResponse> SslCertificateVerifyAsync(X509Certificate2 certificate, SslCertificateVerifyCode reason)
        {
            CallbackSslCertificateVerify args = new(certificate, reason);

            await this.SendAsync(args, this.sslCertificateVerifyAsWorker).ConfigureAwait(false);

            return args.Response;
        }

        public async Task<SslCertificateVerifyResponse> SslCertificateVerifyAsync(X509Certificate certificate, SslCertificateVerifyCode reason)
        {
            CallbackSslCertificateVerify args = new(certificate, reason);

            await this.SendAsync(args, this.sslCertificateVerifyAsWorker).ConfigureAwait(false);

            return args.Response;
        }

        /// <summary>
        /// Returns null both for a missing key and for a stored object that is neither string nor
        /// SecretString.
        /// </summary>
        public string? String(int stringId, int index = 0)
        {
            int identifier = Helper.IndexedId(stringId, index);

            if(this.strings.TryGetValue(identifier, out object value))
            {
                if(value is string stringValue)
                {
                    return stringValue;
                }

                if(value is SecretString secretValue)
                {
                    return secretValue.ToString();
                }
            }

            return null;
        }

        public void TransferCompleted(Transfer transfer)
        {
            // Resumable transfers are terminated before completion is signalled.
            if(transfer is TransferResumable resumable)
            {
                resumable.Terminate();
            }

            // Transfers without a completion object notify the host by callback; otherwise the
            // awaiting caller's completion is set directly.
            if(transfer.completion == null)
            {
                CallbackCompleted args = new(transfer);

                this.Post(args);
            }
            else
            {
                transfer.completion.SetResult();
            }
        }

        public long Value(int valueId, int index = 0)
        {
            return this.values.GetValueOrDefault(Helper.IndexedId(valueId, index), 0);
        }

        /// <summary>
        /// Never returns normally: it polls once a second until Cancel is triggered, then
        /// Task.Delay throws a TaskCanceledException; Graceful alone does not end it.
        /// </summary>
        public async Task WaitCancelAsync()
        {
            while(true)
            {
                await Task.Delay(1000, this.Cancel.Token);
            }
        }
    }
}
