/*
 * Runs one Telnet client session: it builds a connection (direct TCP or through a proxy,
 * optionally wrapped in a gateway), connects, offers its option negotiation, and then reads the
 * server stream, separating Telnet commands from terminal data. Commands update a per-option
 * negotiation table and may queue replies, while terminal data goes to the terminal and is also
 * matched against the configured user and password prompts to drive automatic login. Outgoing
 * bytes from negotiation, login and the terminal's TelnetStream are all appended to a shared
 * output buffer under outputLock. The buffer is then swapped into outputQueue, which
 * WriteLoopAsync drains to the socket. Connect starts the session on the thread pool, and
 * Disconnect and Abort end it through upper's cancellation sources.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Channels;
using System.Threading.Tasks;

#nullable enable

namespace Daldevel.Protocols.Core;

internal class Telnet
{
    /// <summary>
    /// Telnet command bytes from the standard protocol; IAC (255) starts every command, and a
    /// doubled IAC in the stream stands for one literal 255 data byte.
    /// </summary>
    private const byte IAC = 255;
    private const byte DONT = 254;
    private const byte DO = 253;
    private const byte WONT = 252;
    private const byte WILL = 251;
    private const byte SB = 250;
    private const byte SE = 240;
    private const byte GA = 249;
    private const byte EL = 248;
    private const byte EC = 247;
    private const byte AYT = 246;
    private const byte AO = 245;
    private const byte IP = 244;
    private const byte BREAK = 243;
    private const byte DM = 242;
    private const byte NOP = 241;
    private const byte EOR = 239;
    private const byte ABORT = 238;
    private const byte SUSP = 237;
    private const byte telnetEOF = 236;

    /// <summary>
    /// Option codes as sent in WILL/WONT/DO/DONT and subnegotiations; each one is also an index
    /// into the options table.
    /// </summary>
    private const byte optionBinaryTransmission = 0;
    private const byte optionEcho = 1;
    private const byte optionSuppressGoAhead = 3;
    private const byte optionTerminalType = 24;
    private const byte optionTerminalSpeed = 32;
    private const byte optionAuthenticate = 37;
    private const byte optionNewEnvironment = 39;
    private const byte optionNegotiateAboutWindowSize = 31;

    /// <summary>
    /// Negotiation states kept in Option.value (our side) and Option.remoteValue (the server's
    /// side); Off and On are settled states, and the Request values mark that we sent a request and
    /// are waiting for the server's answer.
    /// </summary>
    private const byte optionOff = 0;
    private const byte optionOn = 0x1;
    private const byte optionWillRequest = 0x10;
    private const byte optionWontRequest = 0x11;
    private const byte optionDoRequest = 0x20;
    private const byte optionDontRequest = 0x21;

    /// <summary>
    /// Subnegotiation codes for NEW-ENVIRON; WriteNewEnvironment writes the VAR and VALUE markers
    /// as the literals 0 and 1.
    /// </summary>
    private const byte optionNewEnvironmentIs = 0;
    private const byte optionNewEnvironmentSend = 1;
    private const byte optionNewEnvironmentInfo = 2;
    private const byte optionNewEnvironmentVar = 0;
    private const byte optionNewEnvironmentValue = 1;
    private const byte optionNewEnvironmentEsc = 2;
    private const byte optionNewEnvironmentUserVar = 3;

    /// <summary>
    /// IS/SEND codes for the terminal type and terminal speed subnegotiations; the server sends
    /// SEND and the replies carry IS.
    /// </summary>
    private const byte optionTerminalTypeIs = 0;
    private const byte optionTerminalTypeSend = 1;
    private const byte optionTerminalSpeedIs = 0;
    private const byte optionTerminalSpeedSend = 1;

    /// <summary>
    /// Last window size sent to the server; WriteWindowSizeAndAck sends nothing while the terminal
    /// size still equals these, and starting at 0 makes the first call send.
    /// </summary>
    private int columnCount;
    /// <summary>
    /// One entry per possible option byte, so an option byte received from the server can index
    /// this array without a range check.
    /// </summary>
    private readonly Option[] options = new Option[256];
    private readonly WorkBufferPool outputBuffers = new();
    private readonly AsyncFifo<WorkBuffer> outputQueue = new();
    private readonly Terminal terminal;
    private readonly Upper upper;
    /// <summary>
    /// Buffer currently collecting outgoing bytes; it is read and replaced only under outputLock,
    /// and once queued it is replaced by a fresh buffer from the pool.
    /// </summary>
    private WorkBuffer output;
    private readonly object outputLock = new();
    private int rowCount;
    /// <summary>
    /// Login state flags that ProcessConnectionAsync reads and sets across its repeated calls.
    /// </summary>
    public bool hasPassword;
    public bool hasReceivedTerminalData;
    public bool hasUser;
    public bool isConnectedSent;
    public bool isNewEnvironmentAccepted;
    public bool isOptionsSent;
    public bool isPasswordPromptFound;
    public bool isPasswordSent;
    public bool isUserNameSent;
    public bool isUserPromptFound;
    public bool noAutoFill;
    private string host = string.Empty;
    /// <summary>
    /// Starts true and is switched by the server's ECHO negotiation in ParseRequest.
    /// </summary>
    public bool isLocalEcho = true;
    public string? passwordPrompt;
    public string? userPrompt;

    /// <summary>
    /// Every options slot is filled so later lookups never see null, and the first output buffer is
    /// taken so Send can append before anything is queued.
    /// </summary>
    public Telnet(Terminal terminal, Upper upper)
    {
        this.terminal = terminal;
        this.upper = upper;
        this.upper.Terminal = terminal;

        for (int i = 0; i < options.Length; i++)
        {
            options[i] = new Option();
        }

        output = outputBuffers.Get();
    }

    /// <summary>
    /// Reads until the server closes the stream (a read of 0 bytes). Each read is appended to
    /// buffer, and ParseDataAsync reports how many bytes it fully handled. The rest, an incomplete
    /// command, stays at the front to be completed by the next read. For example, a read ending in
    /// IAC WILL without its option byte leaves those 2 bytes in the buffer. After parsing, any
    /// replies that Send appended are queued for the writer.
    /// </summary>
    private async Task DoInputLoopAsync(Stream stream)
    {
        var buffer = new WorkBuffer(4000);
        // Holds terminal bytes across reads, so a prompt split over two reads can still be matched
        // and bytes the terminal did not consume are kept.
        var terminalData = new WorkBuffer(100);

        while (true)
        {
            var count = await stream.ReadAsync(buffer.AvailableMemory(), upper.Combined.Token);

            if (count == 0)
            {
                break;
            }

            // Marks the count bytes just read as part of the buffer's data.
            buffer.AvailableCommit(count);

            var consumed = await ParseDataAsync(buffer.Memory, terminalData);

            // Drops only the handled prefix; an incomplete command left by ParseDataAsync stays
            // for the next read.
            buffer.Delete(0, consumed);

            // The current output buffer is swapped out under the output lock so that writers on
            // other threads never append to a buffer already queued.
            lock (outputLock)
            {
                if (output.Size > 0)
                {
                    outputQueue.Enqueue(output);
                    output = outputBuffers.Get();
                }
            }
        }
    }

    /// <summary>
    /// Runs the whole session in order: it initializes the terminal, builds the connection, reads
    /// host, port and network family settings, connects, and starts the writer. It then sends the
    /// opening negotiation and attaches the terminal before reading until the server closes. Any
    /// failure other than a graceful cancellation is logged and passed to upper.SendResult. Both
    /// cancellation sources are cancelled in every case, which also stops the writer loop, before
    /// the terminal is detached and upper is told the session ended.
    /// </summary>
    private async Task DoSessionAsync()
    {
        try
        {
            terminal.Init();

            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Starting {nameof(Telnet)}, verbose level: {upper.VerboseLevel}");
            }

            var connection = Setup();

            // A missing host name is reported as an ArgumentException, which the catch below logs
            // and reports.
            var hostString = upper.String(Settings.Hostname);

            if (hostString == null)
            {
                throw new ArgumentException("No host provided");
            }

            host = hostString;

            var hostPort = (int)upper.Value(Settings.Port);

            // The stored setting is a number and is cast through int to the hint enum.
            var networkFamilyHint = (NetworkFamilyHint)(int)upper.Value(Settings.NetworkFamily);

            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Connecting to: {hostString}:{hostPort} ({networkFamilyHint})");
            }

            await connection.ConnectAsync(host, hostPort, networkFamilyHint, upper.Cancel.Token);

            // The writer loop is not awaited; it runs until it dequeues an empty buffer or
            // upper.Cancel fires, and it closes the connection when it ends.
            _ = WriteLoopAsync(connection);

            // This first call only sends the initial option requests; they stay in output until
            // the input loop queues them after its first read.
            await ProcessConnectionAsync();

            terminal.SetEcho(isLocalEcho);
            // Keystrokes from the terminal go through TelnetStream. The resize callback passes
            // isWriteNow true, because a resize is not followed by an input-loop flush that would
            // send the pending bytes.
            terminal.SetServer(new TelnetStream(this),
                (_, _) =>
                {
                    WriteWindowSizeAndAck(false, true);
                });

            await DoInputLoopAsync(connection.Stream);
            // After the server closes its side, the end of our stream is signalled. The empty
            // buffer queued next is the stop signal for WriteLoopAsync.
            await connection.SendEofAsync(upper.Cancel.Token);

            outputQueue.Enqueue(outputBuffers.Get());
        }
        catch (OperationCanceledException) when (upper.Graceful.IsCancellationRequested)
        {
            // The graceful stop Disconnect asks for ends the session without an error.
        }
        catch (Exception ex)
        {
            upper.LogMessage(ex.Message);
            upper.SendResult(ex);
        }
        finally
        {
            // Cancelling both sources here stops WriteLoopAsync if it is still waiting in
            // DequeueAsync.
            upper.Cancel.Cancel();
            upper.Graceful.Cancel();
        }

        terminal.SetServer(null, null);
        upper.Disconnected();
    }

    /// <summary>
    /// Applies the standard reply rules for options this client supports. A request that would move
    /// an option into a new state is accepted and answered: DO on an off option replies WILL, and
    /// DONT on an on option replies WONT. A request that only answers one of our own requests is
    /// taken as the acknowledgement without a reply. For example, after we send DO ECHO
    /// (remoteValue = optionDoRequest), the server's WILL ECHO sets remoteValue to On and writes
    /// nothing. A request for a state already held writes nothing, so the two sides do not loop
    /// answering each other.
    /// </summary>
    private void DoStandardOption(byte request, byte option, Option telnetOption)
    {
        if (request == DO)
        {
            if (telnetOption.value == optionOff)
            {
                telnetOption.value = optionOn;
                WriteOption(option, WILL);
            }
            else if (telnetOption.value == optionWillRequest)
            {
                telnetOption.value = optionOn;
            }
            else if (telnetOption.value == optionWontRequest)
            {
                telnetOption.value = optionOff;
            }
        }
        else if (request == DONT)
        {
            if (telnetOption.value == optionOn)
            {
                telnetOption.value = optionOff;
                WriteOption(option, WONT);
            }
            else if (telnetOption.value == optionWillRequest)
            {
                telnetOption.value = optionOff;
            }
            else if (telnetOption.value == optionWontRequest)
            {
                telnetOption.value = optionOff;
            }
        }
        else if (request == WILL)
        {
            if (telnetOption.remoteValue == optionOff)
            {
                telnetOption.remoteValue = optionOn;
                WriteOption(option, DO);
            }
            else if (telnetOption.remoteValue == optionDoRequest)
            {
                telnetOption.remoteValue = optionOn;
            }
            else if (telnetOption.remoteValue == optionDontRequest)
            {
                telnetOption.remoteValue = optionOff;
            }
        }
        else if (request == WONT)
        {
            if (telnetOption.remoteValue == optionOn)
            {
                telnetOption.remoteValue = optionOff;
                WriteOption(option, DONT);
            }
            else if (telnetOption.remoteValue == optionDoRequest)
            {
                telnetOption.remoteValue = optionOff;
            }
            else if (telnetOption.remoteValue == optionDontRequest)
            {
                telnetOption.remoteValue = optionOff;
            }
        }
    }

    /// <summary>
    /// Drives connection and login and is called repeatedly: once from DoSessionAsync, then from
    /// ParseDataAsync (first terminal data, prompt found) and ParseNewEnvironmentAsync. The first
    /// call reads the credential settings and sends the opening option requests. Later calls send
    /// the user name, then the password, and call SignalConnected when both are done. Once
    /// isConnectedSent is set, every later call returns at once.
    /// </summary>
    private async Task ProcessConnectionAsync()
    {
        if (isConnectedSent)
        {
            return;
        }

        if (!isOptionsSent)
        {
            // An empty configured prompt becomes null, meaning the step does not wait for a
            // prompt.
            passwordPrompt = upper.String(Settings.PasswordPrompt);

            if (string.IsNullOrEmpty(passwordPrompt))
            {
                passwordPrompt = null;
            }

            // Anonymous mode disables the user prompt and the user name, and below it marks the
            // user name as already sent, so only the password step remains.
            var isAnonymous = upper.Value(Settings.IsAnonymous) != 0;

            userPrompt = isAnonymous ? null : upper.String(Settings.UserPrompt);

            if (string.IsNullOrEmpty(userPrompt))
            {
                userPrompt = null;
            }

            hasUser = !isAnonymous && !string.IsNullOrEmpty(upper.String(Settings.Username));
            hasPassword = !string.IsNullOrEmpty(upper.String(Settings.Password));

            if (upper.VerboseLevel > 0)
            {
                if (isAnonymous)
                {
                    upper.LogVerbose($"Credentials provided: anonymous, {(hasPassword ? "password" : "empty password")}({passwordPrompt ?? "no prompt"})");
                }
                else
                {
                    upper.LogVerbose($"Credentials provided: {(hasUser ? "user" : "empty user")}({userPrompt ?? "no prompt"}), {(hasPassword ? "password" : "empty password")}({passwordPrompt ?? "no prompt"})");
                }
            }

            // With no user, password or prompts configured there is nothing to fill in, so the
            // session counts as connected as soon as terminal data arrives.
            if (!hasUser && !hasPassword && userPrompt == null && passwordPrompt == null)
            {
                noAutoFill = true;
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose("Skipping auto fill for username and password");
                }
            }
            else
            {
                if (isAnonymous)
                {
                    isUserNameSent = true;
                }
            }

            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose("Starting Telnet negociation");
            }

            // Marking optionWillRequest lets ParseRequest treat the server's DO as the answer to
            // this WILL and send the size without another WILL.
            WriteOption(optionNegotiateAboutWindowSize, WILL);
            options[optionNegotiateAboutWindowSize].value = optionWillRequest;

            // NEW-ENVIRON is offered only when a user name must be sent but there is no prompt to
            // answer, so the name can be passed as the USER variable instead.
            if (!isAnonymous && userPrompt == null && !noAutoFill)
            {
                WriteOption(optionNewEnvironment, WILL);
                options[optionNewEnvironment].value = optionWillRequest;
            }

            // Echo is asked of the server, Suppress Go Ahead is offered and asked in both
            // directions, and so is Binary Transmission.
            WriteOption(optionEcho, DO);
            options[optionEcho].remoteValue = optionDoRequest;

            WriteOption(optionSuppressGoAhead, WILL);
            options[optionSuppressGoAhead].value = optionWillRequest;

            WriteOption(optionSuppressGoAhead, DO);
            options[optionSuppressGoAhead].remoteValue = optionDoRequest;

            WriteOption(optionBinaryTransmission, WILL);
            options[optionBinaryTransmission].value = optionWillRequest;

            WriteOption(optionBinaryTransmission, DO);
            options[optionBinaryTransmission].remoteValue = optionDoRequest;

            isOptionsSent = true;
        }
        else
        {
            // Without auto fill, the only remaining step is to signal the connection once terminal
            // data has arrived.
            if (noAutoFill)
            {
                if (hasReceivedTerminalData)
                {
                    if (upper.VerboseLevel > 0)
                    {
                        upper.LogVerbose("Connected after Telnet negociation");
                    }

                    SignalConnected();
                }

                return;
            }

            if (!isUserNameSent)
            {
                // A configured user name with no prompt to answer and no accepted NEW-ENVIRON
                // cannot be sent, so the session fails with an authentication error.
                if (userPrompt == null && !isNewEnvironmentAccepted && hasUser)
                {
                    throw new System.Security.Authentication.AuthenticationException("Unable to auto fill user name, consider setting the \"Expected user prompt\" option");
                }

                if (isNewEnvironmentAccepted || isUserPromptFound)
                {
                    // The user name comes from upper.InteractiveStringAsync; an empty result is
                    // taken as an anonymous login.
                    var s1 = await upper.InteractiveStringAsync(1, "User:",Interactive.Type.ECHO_ON | Interactive.Type.OPTIONAL, host);

                    var foundAnonymous = string.IsNullOrEmpty(s1);

                    if (foundAnonymous && upper.VerboseLevel > 0)
                    {
                        upper.LogVerbose("No user name provided: performing anonymous connection");
                    }

                    if (isNewEnvironmentAccepted)
                    {
                        if (!foundAnonymous && upper.VerboseLevel > 0)
                        {
                            upper.LogVerbose("Sending user name in new environment");
                        }
                        // Through NEW-ENVIRON the name goes out as the USER variable in an IS
                        // reply; a null name sends an IS with no variables.
                        WriteNewEnvironment(s1);
                    }
                    else
                    {
                        if (foundAnonymous)
                        {
                            // Anonymous login at a prompt answers with a bare carriage return.
                            byte[] buffer = [13];
                            Send(buffer);
                        }
                        else
                        {
                            if (upper.VerboseLevel > 0)
                            {
                                upper.LogVerbose("Sending user name on prompt");
                            }

                            Send(Encoding.ASCII.GetBytes(s1 + '\r'));
                        }

                        // With local echo, the terminal is only given CR LF so the cursor moves to
                        // the next line as after Enter; the name itself is not shown locally.
                        if (isLocalEcho)
                        {
#nullable disable
                            // The terminal is locked here as in ParseDataAsync, so feeds from the
                            // login steps and from the read path never run at the same time.
                            lock (terminal)
                            {
                                terminal.ParseData([13, 10]);
                            }
#nullable enable
                        }
                    }

                    isUserNameSent = true;
                }
            }

            // With a password prompt configured, the password waits until that prompt is seen;
            // without one, it is sent as soon as any terminal data has arrived.
            if (!isPasswordSent)
            {
                if (passwordPrompt != null)
                {
                    if (isPasswordPromptFound)
                    {
                        if (upper.VerboseLevel > 0)
                        {
                            upper.LogVerbose("Sending password on prompt");
                        }

                        await WritePasswordAsync();
                        isPasswordSent = true;
                    }
                }
                else if (hasReceivedTerminalData)
                {
                    if (upper.VerboseLevel > 0)
                    {
                        upper.LogVerbose("Sending password");
                    }

                    await WritePasswordAsync();
                    isPasswordSent = true;
                }
            }

            // Both steps done ends the login; SignalConnected sets isConnectedSent so later calls
            // return at once.
            if (isPasswordSent && isUserNameSent)
            {
                SignalConnected();
            }
        }
    }

    /// <summary>
    /// data starts at an IAC. The method returns how many bytes the command took, or 0 when the
    /// command is not complete yet, so that ParseDataAsync stops and waits for more data. For
    /// example, IAC DO 31 calls ParseRequest(DO, 31) and returns 3. Commands other than SB and the
    /// four option requests are two bytes and are skipped without effect.
    /// </summary>
    private async Task<int> ParseCommandAsync(Memory<byte> data)
    {
        var pos = 0;

        if (pos + 1 >= data.Length)
        {
            return 0;
        }

        var command = data.Span[pos + 1];

        switch (command)
        {
            case SB:
                return await ParseSubOptionAsync(data[pos..]);

            case WILL:
            case WONT:
            case DO:
            case DONT:
                if (pos + 2 >= data.Length)
                {
                    return 0;
                }

                ParseRequest(data.Span[pos + 1], data.Span[pos + 2]);

                return 1 + 2;

            default:
                return 1 + 1;
        }
    }

    /// <summary>
    /// Walks data byte by byte and returns the index of the first byte not handled;
    /// DoInputLoopAsync keeps the bytes from there on. IAC IAC adds a literal 255 to terminalData,
    /// other IAC sequences go to ParseCommandAsync, and plain bytes are appended to terminalData
    /// and checked against the prompts. At the end, the terminal is fed terminalData and the bytes
    /// it consumed are removed.
    /// </summary>
    private async Task<int> ParseDataAsync(Memory<byte> data, WorkBuffer terminalData)
    {
        var newTerminalData = false;

        var index = 0;

        while (index < data.Length)
        {
            if (data.Span[index] == IAC)
            {
                // A lone IAC at the end of the read cannot be classified yet, so parsing stops
                // before it.
                if (index + 1 >= data.Length)
                {
                    break;
                }

                if (data.Span[index + 1] == IAC)
                {
                    terminalData.AppendByte(IAC);
                    index += 1 + 1;
                }
                else
                {
                    var incrementCount = await ParseCommandAsync(data[index..]);

                    if (incrementCount == 0)
                    {
                        break;
                    }

                    index += incrementCount;
                }
            }
            else
            {
                newTerminalData = true;

                terminalData.AppendByte(data.Span[index]);

                index += 1;

                // The whole pending terminalData is decoded after each byte and tested with
                // EndsWith, so a prompt is detected at the byte that completes it. For example,
                // with "Password:" this happens when the ':' is appended.
                if (passwordPrompt != null)
                {
                    var value = Encoding.UTF8.GetString(terminalData.Span);

                    if (value.EndsWith(passwordPrompt))
                    {
                        isPasswordPromptFound = true;
                        await ProcessConnectionAsync();

                        // The prompt is cleared only after the call, because
                        // ProcessConnectionAsync checks that passwordPrompt is non-null before
                        // sending. Clearing it also keeps the prompt from being matched a second
                        // time.
                        passwordPrompt = null;
                    }
                }

                if (userPrompt != null)
                {
                    var value = Encoding.UTF8.GetString(terminalData.Span);

                    if (value.EndsWith(userPrompt))
                    {
                        isUserPromptFound = true;
                        await ProcessConnectionAsync();

                        // Cleared after the call for the same reason, so the user prompt triggers
                        // the user name step only once.
                        userPrompt = null;
                    }
                }
            }
        }

        if (newTerminalData)
        {
            // The first terminal data from the server is itself a login event: it can signal the
            // connection when there is no auto fill, or send a password when no prompt is
            // configured.
            if (!hasReceivedTerminalData)
            {
                hasReceivedTerminalData = true;

                await ProcessConnectionAsync();
            }
#nullable disable
            int count;
            lock (terminal)
            {
                count = terminal.ParseData(terminalData.Span);
            }
#nullable enable
            // The terminal reports how many bytes it consumed; any rest, such as an incomplete
            // sequence, stays in terminalData for the next call.
            if (count > 0)
            {
                terminalData.Delete(0, count);
            }
        }

        return index;
    }

    /// <summary>
    /// input is the subnegotiation payload after IAC SB NEW-ENVIRON, so its first byte is the
    /// subcommand. On SEND while the user name is still to be sent this way, the option is marked
    /// accepted and ProcessConnectionAsync sends the USER variable. In any other state an empty IS
    /// is returned. Other subcommands are only logged.
    /// </summary>
    private async Task ParseNewEnvironmentAsync(Memory<byte> input)
    {
        var pos = 0;

        if (input.Length == 0)
        {
            return;
        }

        if (input.Span[pos] == optionNewEnvironmentSend)
        {
            if (isConnectedSent == false && isUserNameSent == false && noAutoFill == false && userPrompt == null)
            {
                isNewEnvironmentAccepted = true;
                await ProcessConnectionAsync();
            }
            else
            {
                WriteNewEnvironment(null);
            }
        }
        else
        {
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Subcommand is {input.Span[pos]}");
            }
        }
    }

    /// <summary>
    /// Handles a WILL/WONT/DO/DONT from the server. It logs the request, then applies the rules for
    /// that option, which can update the local echo setting or the NEW-ENVIRON acceptance.
    /// </summary>
    private void ParseRequest(byte request, byte option)
    {
        StandardOptionVerbose(true, request, option);

        var optionState = options[option];

        switch (option)
        {
            case optionNegotiateAboutWindowSize:
                // DO turns window size reporting on. If we had already offered WILL, the DO is its
                // answer and only the size is sent. Otherwise the reply also includes IAC WILL
                // NAWS. Any other request switches the option off.
                if (request == DO)
                {
                    if (optionState.value == optionWillRequest)
                    {
                        optionState.value = optionOn;
                        WriteWindowSizeAndAck(false, false);
                    }
                    else
                    {
                        optionState.value = optionOn;
                        WriteWindowSizeAndAck(true, false);
                    }
                }
                else
                {
                    optionState.value = optionOff;
                }
                break;

            case optionEcho:
                DoStandardOption(request, option, optionState);

                // Remote echo on means the server echoes, so local echo is turned off; while a
                // request is still pending, local echo is left as it was.
                if (optionState.remoteValue == optionOff)
                {
                    isLocalEcho = true;
                }
                else if (optionState.remoteValue == optionOn)
                {
                    isLocalEcho = false;
                }

                terminal.SetEcho(isLocalEcho);

                break;

            case optionNewEnvironment:
                // DO is counted as acceptance only when the user name is not being sent on a
                // prompt.
                if (request == DO && userPrompt == null)
                {
                    isNewEnvironmentAccepted = true;
                }

                DoStandardOption(request, option, optionState);
                break;

            case optionBinaryTransmission:
            case optionSuppressGoAhead:
            case optionTerminalType:
            case optionTerminalSpeed:
                DoStandardOption(request, option, optionState);
                break;

            default:
                // Unsupported options, including Authenticate, are refused: DO gets WONT and WILL
                // gets DONT. DONT and WONT need no answer because such options are always off.
                if (request == DO)
                {
                    WriteOption(option, WONT);
                }
                else if (request == WILL)
                {
                    WriteOption(option, DONT);
                }
                break;
        }
    }

    /// <summary>
    /// input starts at IAC SB followed by the option byte. The method finds the closing IAC SE,
    /// hands the bytes between the option byte and IAC to the option's parser, and returns the
    /// count through SE. It returns 0 while IAC SE has not arrived. For example, IAC SB 24 1 IAC SE
    /// finds IAC at index 4, passes the one payload byte 1, and returns 6. Subnegotiations for
    /// other options are consumed and ignored.
    /// </summary>
    private async Task<int> ParseSubOptionAsync(Memory<byte> input)
    {
        var pos = 0;

        var subOptionEnd = pos;

        for (var i = 2; i + 1 < input.Length; i++)
        {
            if (input.Span[i] == IAC && input.Span[i + 1] == SE)
            {
                subOptionEnd = i;
                break;
            }
        }

        // subOptionEnd stays 0 when IAC SE is not found, because the search starts at index 2.
        if (subOptionEnd == 0)
        {
            return 0;
        }

        var suboption = input.Slice(0, subOptionEnd).Slice(3);

        switch (input.Span[pos + 2])
        {
            case optionTerminalType:
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose("Received terminal type suboption");
                }

                ParseTerminalType(suboption.Span);
                break;

            case optionTerminalSpeed:
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose("Received terminal speed suboption");
                }

                ParseTerminalSpeed(suboption.Span);
                break;

            case optionNewEnvironment:
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose("Received new environment suboption");
                }

                await ParseNewEnvironmentAsync(suboption);
                break;
        }

        return subOptionEnd + 2;
    }

    /// <summary>
    /// Answers a SEND request with a fixed IS reply for both speeds; anything else is ignored.
    /// </summary>
    private void ParseTerminalSpeed(Span<byte> input)
    {
        if (input.Length > 0 && input[0] == optionTerminalSpeedSend)
        {
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose("Sending terminal speed (38400,38400)");
            }

            var writer = new WorkBuffer(100);

            writer.AppendByte(IAC);
            writer.AppendByte(SB);
            writer.AppendByte(optionTerminalSpeed);
            writer.AppendByte(optionTerminalSpeedIs);

            writer.AppendUtf8("38400,38400");

            writer.AppendByte(IAC);
            writer.AppendByte(SE);

            Send(writer.Span);
        }
    }

    /// <summary>
    /// Only a SEND request gets the terminal type reply; anything else is ignored.
    /// </summary>
    private void ParseTerminalType(Span<byte> input)
    {
        if (input.Length > 0 && input[0] == optionTerminalTypeSend)
        {
            WriteTerminalType();
        }
    }

    /// <summary>
    /// Appends under outputLock but does not queue. The bytes are sent after the next flush by the
    /// input loop, by WriteWindowSizeAndAck with isWriteNow, or by TelnetStream.Write.
    /// </summary>
    private void Send(Span<byte> buffer)
    {
        lock (outputLock)
        {
            output.Append(buffer);
        }
    }

    /// <summary>
    /// Chooses a direct TCP connection, with keep-alive from settings, or a proxy connection. When
    /// a gateway host name is set, either one is wrapped in a DaldevelGateway.
    /// </summary>
    private Connection Setup()
    {
        Connection connection;

        var proxyType = DaldevelProtocolsHelper.GetProxyType(upper);

        if (proxyType == ProxyType.PROXY_TYPE_NONE)
        {
            connection = new TcpConnection
            {
                KeepAlive = upper.Value(Settings.KeepAlive) != 0
            };
        }
        else
        {
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Using proxy type: {proxyType}");
            }

            connection = SetupProxy(proxyType);
        }

        if (!string.IsNullOrEmpty(upper.String(Settings.GatewayHostname)))
        {
            connection = new DaldevelGateway(connection, upper);
        }

        return connection;
    }

    /// <summary>
    /// Each proxy type runs over a new TCP connection; the ProxySocks4 flag separates SOCKS4 from
    /// SOCKS4A.
    /// </summary>
    private Connection SetupProxy(ProxyType proxyType)
    {
        switch (proxyType)
        {
            case ProxyType.PROXY_TYPE_SOCKS4:
                return new ProxySocks4(new TcpConnection(), upper, false);

            case ProxyType.PROXY_TYPE_SOCKS4A:
                return new ProxySocks4(new TcpConnection(), upper, true);

            case ProxyType.PROXY_TYPE_SOCKS5:
                return new ProxySocks5(new TcpConnection(), upper);

            case ProxyType.PROXY_TYPE_HTTP:
                return new ProxyHttp(new TcpConnection(), upper);

            case ProxyType.PROXY_TYPE_SSH:
                return new ProxySsh(new TcpConnection(), upper, -1);

            case ProxyType.PROXY_TYPE_TELNET:
                return new ProxyTelnet(new TcpConnection(), upper);

            default:
                throw new NotSupportedException($"Unsupported proxy type {proxyType}");
        }
    }

    private void SignalConnected()
    {
        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose("Connection process complete");
        }

        // Setting this before upper.Connected makes every later ProcessConnectionAsync call return
        // at once.
        isConnectedSent = true;

        upper.Connected();
    }

    /// <summary>
    /// Logs one option request when verbose logging is on; isServer tells received requests from
    /// sent ones, and options with no name are logged by number.
    /// </summary>
    private void StandardOptionVerbose(bool isServer, byte request, byte option)
    {
        if (upper.VerboseLevel == 0)
        {
            return;
        }

        var who = isServer ? "Server" : "Client";

        var requestName = request switch
        {
            DO => "do",
            DONT => "don't",
            WILL => "will",
            WONT => "wont",
            _ => "---"
        };

        var optionName = option switch
        {
            optionBinaryTransmission => "Binary Transmission",
            optionEcho => "Echo",
            optionSuppressGoAhead => "Suppress Go Ahead",
            optionTerminalType => "Terminal Type",
            optionTerminalSpeed => "Terminal Speed",
            optionAuthenticate => "Authenticate",
            optionNewEnvironment => "New Environment",
            optionNegotiateAboutWindowSize => "Negotiate Window Size",
            _ => null,
        };

        if (optionName == null)
        {
            upper.LogVerbose($"{who} {requestName} option({option})");
        }
        else
        {
            upper.LogVerbose($"{who} {requestName} {optionName}");
        }
    }

    /// <summary>
    /// Dequeues buffers in order, writes each one to the stream, and returns it to the pool. An
    /// empty buffer, like the one DoSessionAsync queues after the read loop ends, stops the loop.
    /// Cancellation of upper.Cancel ends it with an exception. The connection is closed in every
    /// case.
    /// </summary>
    private async Task WriteLoopAsync(Connection connection)
    {
        try
        {
            while (true)
            {
                var buffer = await outputQueue.DequeueAsync(upper.Cancel.Token);

                if (buffer.Size == 0)
                {
                    break;
                }

                await connection.Stream.WriteAsync(buffer.Memory, upper.Cancel.Token);

                outputBuffers.Return(buffer);
            }
        }
        finally
        {
            connection.Close();
        }
    }

    /// <summary>
    /// Builds IAC SB NEW-ENVIRON IS, then VAR "USER" VALUE name when a name is given, then IAC SE.
    /// With null the IS carries no variables.
    /// </summary>
    private void WriteNewEnvironment(string? userString)
    {
        var writer = new WorkBuffer(100);

        writer.AppendByte(IAC);
        writer.AppendByte(SB);
        writer.AppendByte(optionNewEnvironment);
        writer.AppendByte(optionNewEnvironmentIs);

        if (userString != null)
        {
            writer.AppendByte(0);
            writer.AppendUtf8("USER");
            writer.AppendByte(1);
            writer.AppendUtf8(userString);
        }

        writer.AppendByte(IAC);
        writer.AppendByte(SE);

        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose("Sending new environment");
        }

        Send(writer.Span);
    }

    /// <summary>
    /// Writes the three-byte request IAC request option and logs it as a client request.
    /// </summary>
    private void WriteOption(byte option, byte request)
    {
        StandardOptionVerbose(false, request, option);

        Span<byte> buffer = [IAC, request, option];

        Send(buffer);
    }

    /// <summary>
    /// The password comes from upper.InteractiveStringAsync. An empty result sends nothing, but
    /// callers still set isPasswordSent. As with the user name, local echo shows only the line
    /// break, never the password.
    /// </summary>
    private async Task WritePasswordAsync()
    {
        var password = await upper.InteractiveStringAsync(3, "Password:",Interactive.Type.OPTIONAL, host);

        if (string.IsNullOrEmpty(password))
        {
            return;
        }

        var writer = new WorkBuffer(100);
        writer.AppendUtf8(password + '\r');

        Send(writer.Span);

        if (isLocalEcho)
        {
#nullable disable
            lock (terminal)
            {
                terminal.ParseData([13, 10]);
            }
#nullable enable
        }
    }

    private void WriteTerminalType()
    {
        byte[] data1 =
        [
            IAC, SB, optionTerminalType, optionTerminalTypeIs
        ];

        byte[] data2 =
        [
            IAC, SE
        ];

        var writer = new WorkBuffer(100);

        writer.Append(data1);

        var termTypeName = upper.String(Settings.TermType);

        if (termTypeName == null)
        {
            // Used when no terminal type is configured.
            termTypeName = "xterm-256color";
        }

        writer.AppendUtf8(termTypeName);
        writer.Append(data2);

        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose("Sending terminal type: " + termTypeName);
        }

        Send(writer.Span);
    }

    /// <summary>
    /// Sends the terminal size only while NAWS is on and only when it differs from the last size
    /// sent. The size is two 16-bit big-endian numbers, width then height: 132 by 50 goes out as 0,
    /// 132, 0, 50. The 12-byte packet fits the optional 3-byte IAC WILL NAWS plus the 9-byte
    /// subnegotiation. With isWriteNow the pending output is queued at once instead of waiting for
    /// the input loop.
    /// </summary>
    private void WriteWindowSizeAndAck(bool isWriteAck, bool isWriteNow)
    {
        if (options[optionNegotiateAboutWindowSize].value != optionOn)
        {
            return;
        }

        if (terminal.Buffer.CellCount.W == columnCount && terminal.Buffer.CellCount.H == rowCount)
        {
            return;
        }

        columnCount = terminal.Buffer.CellCount.W;
        rowCount = terminal.Buffer.CellCount.H;

        byte[] packet = new byte[12];
        byte i = 0;

        if (isWriteAck)
        {
            packet[i++] = IAC;
            packet[i++] = WILL;
            packet[i++] = optionNegotiateAboutWindowSize;
        }

        packet[i++] = IAC;
        packet[i++] = SB;
        packet[i++] = optionNegotiateAboutWindowSize;
        packet[i++] = (byte)(columnCount >> 8);
        packet[i++] = (byte)(columnCount & 0xff);
        packet[i++] = (byte)(rowCount >> 8);
        packet[i++] = (byte)(rowCount & 0xff);
        packet[i++] = IAC;
        packet[i++] = SE;

        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose($"Client sends Window Size: width = {columnCount} height = {rowCount}");
        }

        Send(packet.AsSpan(0, i));

        if (isWriteNow)
        {
            lock (outputLock)
            {
                outputQueue.Enqueue(output);
                output = outputBuffers.Get();
            }
        }
    }

    public void Abort()
    {
        // Cancels immediately, without the graceful step Disconnect takes.
        upper.Cancel.Cancel();
    }

    public void Connect()
    {
        // Returns at once; the session runs on the thread pool and reports through
        // upper.Connected, SendResult and Disconnected.
        _ = Task.Run(DoSessionAsync);
    }

    public void Disconnect()
    {
        // Graceful cancellation is requested first, and the hard token follows 500 ms later;
        // DoSessionAsync treats a cancellation as a normal end when Graceful is set.
        upper.Graceful.Cancel();
        upper.Cancel.CancelAfter(500);
    }

    /// <summary>
    /// Negotiation state for one option; both fields start at 0, which is optionOff.
    /// </summary>
    private class Option
    {
        public byte value;
        public byte remoteValue;
    }

    /// <summary>
    /// Write-only stream given to the terminal for outgoing keystrokes. Each Write escapes 255
    /// bytes and queues them at once together with any pending protocol output. Read, Seek, Length
    /// and Position throw.
    /// </summary>
    private class TelnetStream(Telnet telnet) : Stream
    {
        private readonly WorkBuffer data = new(100);

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;

        public override long Length => throw new NotImplementedException();

        public override long Position { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// Write already queues everything it receives, so there is nothing left to flush.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Doubles each IAC byte so the data is not read as a command. Each chunk up to and
        /// including an IAC is copied, then inputPosition stays on that IAC so the next chunk
        /// starts with it again. For example, 65, 255, 66 copies 65, 255, then the tail 255, 66,
        /// giving 65, 255, 255, 66.
        /// </summary>
        private static WorkBuffer MakeIacEscape(Span<byte> data)
        {
            var dataOut = new WorkBuffer(100);

            var inputPosition = 0;

            for (var index = 0; index < data.Length; index++)
            {
                if (data[index] == IAC)
                {
                    var count = index + 1 - inputPosition;

                    dataOut.Append(data.Slice(inputPosition, count));

                    inputPosition = index;
                }
            }

            if (inputPosition < data.Length)
            {
                dataOut.Append(data.Slice(inputPosition));
            }

            return dataOut;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var newBuffer = MakeIacEscape(buffer.AsSpan(offset, count));

            // Uses the same lock as Send and the input loop, so keystrokes never split a protocol
            // sequence; bytes already pending in output are queued ahead of the keystrokes.
            lock (telnet.outputLock)
            {
                telnet.output.Append(newBuffer);

                telnet.outputQueue.Enqueue(telnet.output);
                telnet.output = telnet.outputBuffers.Get();
            }
        }
    }
}
