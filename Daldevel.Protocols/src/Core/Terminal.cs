using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// The terminal emulator between a session and its view: ParseData runs the server's output
    /// (UTF-8 text with VT100/xterm control sequences) into the buffer, and Send turns the user's
    /// keys into the bytes the server expects and writes them to the server stream.
    /// </summary>
    internal class Terminal : ITerminalLink
    {
        public delegate void WriteSizeDelegate(int width, int height);

        private enum State
        {
            GROUND,
            ESCAPE,
            CHARSET,
            CSI,
            OSC,
            OSC_ESCAPE,
        }

        private readonly Upper upper;

        private readonly Lock serverLock = new();

        private readonly StringBuilder parameters = new();

        private readonly StringBuilder osc = new();

        private State state;

        private Task writeChain = Task.CompletedTask;

        private Stream server;

        private WriteSizeDelegate writeSize;

        private bool isLocalEcho;

        private bool isCursorApplication;

        private bool isKeypadApplication;

        private int updatePauseCount;

        private StringBuilder prompt;

        private bool isPromptEcho;

        private TaskCompletionSource<string> promptCompletion;

        private readonly List<(char c, TerminalKeys key, TerminalModifier modifier, TerminalModifier mask, byte[] sequence)> keyMap = new();

        // Mouse reporting asked by the host: 9 (presses), 1000 (presses and releases), 1002 (and
        // drags), 1003 (and moves); 0 for none. isMouseSgr: the 1006 encoding.
        private int mouseMode;

        private bool isMouseSgr;

        private bool isBracketedPaste;

        private StreamWriter log;

        private TerminalRecorder recorder;

        private int group;

        private static readonly Dictionary<int, List<Terminal>> groups = new();

        public TerminalBuffer Buffer { get; }

        public CellCount InitialSize => this.Buffer.CellCount;

        public bool IsParser => true;

        public bool IsApplicationKeypadDisabled { get; set; }

        public bool IsAutoWrap { get; set; } = true;

        public bool IsBackspaceNotDestructive { get; set; }

        public bool IsCursorKeyAnsi { get; set; }

        public bool IsKeypadNormal { get; set; }

        public bool IsNewLineOnReturn { get; set; }

        public bool IsReturnOnNewLine { get; set; }

        public bool IsSubstituteCharacterPrinted { get; set; }

        public int LineCountMax
        {
            get => this.Buffer.LineCountMax;
            set => this.Buffer.LineCountMax = value;
        }

        public Terminal(TerminalBuffer buffer, Upper upper)
        {
            this.Buffer = buffer;
            this.upper = upper;
        }

        /// <summary>
        /// Back to the ground state with the view's settings, ready for a new session.
        /// </summary>
        public void Init()
        {
            // The settings the view gave for the session (an unset one reads 0).
            this.LineCountMax = (int)this.upper.Value(ValueId.TERMINAL_LINE_COUNT_MAX);
            this.IsAutoWrap = this.upper.Value(ValueId.IS_AUTO_WRAP) != 0;
            this.IsCursorKeyAnsi = this.upper.Value(ValueId.IS_CURSOR_KEY_ANSI) != 0;
            this.IsKeypadNormal = this.upper.Value(ValueId.IS_KEYPAD_NORMAL) != 0;
            this.IsApplicationKeypadDisabled = this.upper.Value(ValueId.IS_APPLICATION_KEYPAD_DISABLED) != 0;
            this.IsBackspaceNotDestructive = this.upper.Value(ValueId.IS_BACKSPACE_NOT_DESTRUCTIVE) != 0;
            this.IsNewLineOnReturn = this.upper.Value(ValueId.IS_NEWLINE_ON_RETURN) != 0;
            this.IsReturnOnNewLine = this.upper.Value(ValueId.IS_RETURN_ON_NEWLINE) != 0;
            this.IsSubstituteCharacterPrinted = this.upper.Value(ValueId.PRINT_SUBSTITUTE_CHAR) != 0;
            this.state = State.GROUND;
            this.parameters.Clear();
            this.osc.Clear();
            this.isCursorApplication = false;
            this.isKeypadApplication = false;
        }

        /// <summary>
        /// Modes for playing an asciinema recording, which holds a plain xterm session.
        /// </summary>
        public void AsciinemaSetup()
        {
            this.IsApplicationKeypadDisabled = false;
            this.IsAutoWrap = true;
            this.IsBackspaceNotDestructive = false;
            this.IsCursorKeyAnsi = false;
            this.IsKeypadNormal = false;
            this.IsNewLineOnReturn = false;
            this.IsReturnOnNewLine = false;
            this.IsSubstituteCharacterPrinted = false;
        }

        /// <summary>
        /// Applies a recorded setup chunk: entries of a 16-bit tag and a 32-bit value, as the
        /// standard recorder writes them.
        /// </summary>
        public void ParseSetup(ReadOnlySpan<byte> data)
        {
            for (int i = 0; i + 6 <= data.Length; i += 6)
            {
                Record.Tag tag = (Record.Tag)System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(i));
                int value = System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(data.Slice(i + 2));
                switch (tag)
                {
                    case Record.Tag.TERMINAL_LINE_COUNT_MAX: this.LineCountMax = value; break;
                    case Record.Tag.IS_APPLICATION_KEYPAD_DISABLED: this.IsApplicationKeypadDisabled = value != 0; break;
                    case Record.Tag.IS_BACKSPACE_NOT_DESTRUCTIVE: this.IsBackspaceNotDestructive = value != 0; break;
                    case Record.Tag.IS_NEWLINE_ON_RETURN: this.IsNewLineOnReturn = value != 0; break;
                    case Record.Tag.IS_RETURN_ON_NEWLINE: this.IsReturnOnNewLine = value != 0; break;
                    case Record.Tag.PRINT_SUBSTITUTE_CHAR: this.IsSubstituteCharacterPrinted = value != 0; break;
                    case Record.Tag.IS_CURSOR_KEY_ANSI: this.IsCursorKeyAnsi = value != 0; break;
                    case Record.Tag.IS_KEYPAD_NORMAL: this.IsKeypadNormal = value != 0; break;
                    case Record.Tag.IS_AUTO_WRAP: this.IsAutoWrap = value != 0; break;
                }
            }
        }

        public void ClearAll()
        {
            lock (this.Buffer)
            {
                this.Buffer.Clear();
            }
        }

        public void PauseUpdate()
        {
            Interlocked.Increment(ref this.updatePauseCount);
        }

        public void ResumeUpdate()
        {
            if (Interlocked.Decrement(ref this.updatePauseCount) <= 0)
            {
                this.updatePauseCount = 0;
                this.upper.NewData();
            }
        }

        public void SetEcho(bool isOn)
        {
            this.isLocalEcho = isOn;
        }

        /// <summary>
        /// The stream that receives the user's input, and the call that tells the server a new
        /// size; null for both when the session ends.
        /// </summary>
        public void SetServer(Stream stream, WriteSizeDelegate writeSizeDelegate)
        {
            using Lock.Scope scope = this.serverLock.EnterScope();
            this.server = stream;
            this.writeSize = writeSizeDelegate;
        }

        public void SetSize(int width, int height)
        {
            lock (this.Buffer)
            {
                this.Buffer.SetSize(width, height);
            }

            this.recorder?.RecordSizeChange(width, height);
            this.writeSize?.Invoke(width, height);
        }

        /// <summary>
        /// Shows a message from the session (such as the server's banner) as terminal output.
        /// </summary>
        public void DisplayMessage(string text)
        {
            this.ParseData(Encoding.UTF8.GetBytes(text.Replace("\r\n", "\n").Replace("\n", "\r\n")));
        }

        /// <summary>
        /// Shows the prompt and collects what the user types up to Enter, without sending it to
        /// the server; the answer is echoed only when echo is set.
        /// </summary>
        public Task<string> DoPromptAsync(string text, bool echo)
        {
            this.promptCompletion = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            this.prompt = new StringBuilder();
            this.isPromptEcho = echo;
            this.DisplayMessage(text);
            return this.promptCompletion.Task;
        }

        #region Output from the server

        /// <summary>
        /// Returns how many bytes were used: a UTF-8 sequence cut at the end of data is left for
        /// the next call.
        /// </summary>
        public int ParseData(ReadOnlySpan<byte> data)
        {
            int end = data.Length;
            // Leaves an incomplete trailing UTF-8 sequence unconsumed.
            for (int back = 1; back <= Math.Min(3, data.Length); back++)
            {
                byte b = data[data.Length - back];
                if ((b & 0xc0) == 0x80)
                {
                    continue;
                }

                int need = b >= 0xf0 ? 4 : b >= 0xe0 ? 3 : b >= 0xc0 ? 2 : 1;
                if (need > back)
                {
                    end = data.Length - back;
                }

                break;
            }

            string text = Encoding.UTF8.GetString(data.Slice(0, end));
            this.recorder?.RecordChunk(Record.ChunkType.TERMINAL_OUTPUT, data.Slice(0, end));
            lock (this.Buffer)
            {
                foreach (char c in text)
                {
                    this.Parse(c);
                }
            }

            if (this.updatePauseCount == 0)
            {
                this.upper.NewData();
            }

            return end;
        }

        private void Parse(char c)
        {
            switch (this.state)
            {
                case State.GROUND:
                    this.Ground(c);
                    break;

                case State.ESCAPE:
                    this.state = State.GROUND;
                    switch (c)
                    {
                        case '[':
                            this.parameters.Clear();
                            this.state = State.CSI;
                            break;
                        case ']':
                            this.osc.Clear();
                            this.state = State.OSC;
                            break;
                        case '(':
                        case ')':
                        case '*':
                        case '+':
                            this.state = State.CHARSET;
                            break;
                        case '=':
                            this.isKeypadApplication = !this.IsApplicationKeypadDisabled;
                            break;
                        case '>':
                            this.isKeypadApplication = false;
                            break;
                        case 'D':
                            this.Buffer.LineFeed();
                            break;
                        case 'E':
                            this.Buffer.CarriageReturn();
                            this.Buffer.LineFeed();
                            break;
                        case 'c':
                            this.ResetModes();
                            this.Buffer.Clear();
                            break;
                    }

                    break;

                case State.CHARSET:
                    this.state = State.GROUND;
                    break;

                case State.CSI:
                    if (c >= 0x40 && c <= 0x7e)
                    {
                        this.state = State.GROUND;
                        this.Csi(c);
                    }
                    else
                    {
                        this.parameters.Append(c);
                    }

                    break;

                case State.OSC:
                    if (c == '\a')
                    {
                        this.Osc();
                    }
                    else if (c == '\x1b')
                    {
                        this.state = State.OSC_ESCAPE;
                    }
                    else
                    {
                        this.osc.Append(c);
                    }

                    break;

                case State.OSC_ESCAPE:
                    // ESC \ ends the string; any other escape starts over.
                    this.Osc();
                    if (c != '\\')
                    {
                        this.state = State.ESCAPE;
                        this.Parse(c);
                    }

                    break;
            }
        }

        private void Ground(char c)
        {
            switch (c)
            {
                case '\x1b':
                    this.state = State.ESCAPE;
                    break;
                case '\r':
                    this.Buffer.CarriageReturn();
                    if (this.IsNewLineOnReturn)
                    {
                        this.Buffer.LineFeed();
                    }

                    break;
                case '\n':
                case '\v':
                case '\f':
                    if (this.IsReturnOnNewLine)
                    {
                        this.Buffer.CarriageReturn();
                    }

                    this.Buffer.LineFeed();
                    this.log?.Write('\n');
                    break;
                case '\b':
                    this.Buffer.Backspace();
                    break;
                case '\t':
                    this.Buffer.Tab();
                    break;
                case '\a':
                    this.upper.Bell();
                    break;
                default:
                    if (c >= ' ' && c != '\x7f')
                    {
                        this.Buffer.Put(c, this.IsAutoWrap);
                        this.log?.Write(c);
                    }
                    else if (this.IsSubstituteCharacterPrinted && c != '\0')
                    {
                        this.Buffer.Put('\ufffd', this.IsAutoWrap);
                    }

                    break;
            }
        }

        private void Csi(char final)
        {
            string text = this.parameters.ToString();
            bool isPrivate = text.StartsWith('?');
            string[] parts = text.TrimStart('?', '>', '=').Split(';');
            int Arg(int index, int fallback)
            {
                return index < parts.Length && int.TryParse(parts[index], out int v) && v > 0 ? v : fallback;
            }

            switch (final)
            {
                case 'A':
                    this.Buffer.MoveBy(0, -Arg(0, 1));
                    break;
                case 'B':
                case 'e':
                    this.Buffer.MoveBy(0, Arg(0, 1));
                    break;
                case 'C':
                case 'a':
                    this.Buffer.MoveBy(Arg(0, 1), 0);
                    break;
                case 'D':
                    this.Buffer.MoveBy(-Arg(0, 1), 0);
                    break;
                case 'G':
                case '`':
                    this.Buffer.MoveTo(Arg(0, 1) - 1, this.Buffer.CursorY);
                    break;
                case 'd':
                    this.Buffer.MoveTo(this.Buffer.CursorX, Arg(0, 1) - 1);
                    break;
                case 'H':
                case 'f':
                    this.Buffer.MoveTo(Arg(1, 1) - 1, Arg(0, 1) - 1);
                    break;
                case 'J':
                    this.Buffer.EraseDisplay(Arg(0, 0));
                    break;
                case 'K':
                    this.Buffer.EraseLine(Arg(0, 0));
                    break;
                case 'h':
                case 'l':
                    if (isPrivate)
                    {
                        bool on = final == 'h';
                        foreach (string mode in parts)
                        {
                            switch (mode)
                            {
                                case "1":
                                    this.isCursorApplication = on;
                                    break;
                                case "7":
                                    this.IsAutoWrap = on;
                                    break;
                                case "25":
                                    this.Buffer.IsCursorVisible = on;
                                    break;
                                case "47":
                                case "1047":
                                case "1049":
                                    this.Buffer.SetAlternate(on);
                                    break;
                                case "9":
                                case "1000":
                                case "1002":
                                case "1003":
                                    this.mouseMode = on ? int.Parse(mode) : 0;
                                    break;
                                case "1006":
                                    this.isMouseSgr = on;
                                    break;
                                case "2004":
                                    this.isBracketedPaste = on;
                                    break;
                            }
                        }
                    }

                    break;
                case 'm' when !text.StartsWith('>'):
                    this.SelectGraphicRendition(text.Length == 0 ? new[] { "0" } : parts);
                    break;
                case 'n':
                    if (Arg(0, 0) == 6)
                    {
                        // Cursor position report.
                        this.Write(Encoding.ASCII.GetBytes($"\x1b[{this.Buffer.CursorY + 1};{this.Buffer.CursorX + 1}R"));
                    }

                    break;
            }
        }

        private void Osc()
        {
            this.state = State.GROUND;
            string text = this.osc.ToString();
            int separator = text.IndexOf(';');
            if (text == "104")
            {
                this.Buffer.SetColorPalette(255, 0, 0, 0);
            }

            if (separator < 0)
            {
                return;
            }

            string value = text.Substring(separator + 1);
            switch (text.Substring(0, separator))
            {
                case "4":
                    // Palette entries: index;rgb:rr/gg/bb, possibly several.
                    string[] items = value.Split(';');
                    for (int i = 0; i + 1 < items.Length; i += 2)
                    {
                        string[] rgb = items[i + 1].StartsWith("rgb:") ? items[i + 1].Substring(4).Split('/') : Array.Empty<string>();
                        if (int.TryParse(items[i], out int index) && index < 16 && rgb.Length == 3)
                        {
                            byte Channel(string hex) => (byte)(Convert.ToInt32(hex, 16) >> (4 * hex.Length - 8));
                            this.Buffer.SetColorPalette(index, Channel(rgb[0]), Channel(rgb[1]), Channel(rgb[2]));
                        }
                    }

                    break;
                case "0":
                    this.upper.SendIconName(value);
                    this.upper.SendWindowTitle(value);
                    break;
                case "1":
                    this.upper.SendIconName(value);
                    break;
                case "2":
                    this.upper.SendWindowTitle(value);
                    break;
            }
        }

        #endregion

        #region Input from the user

        public void Send(string text, TerminalModifier modifier)
        {
            foreach (char c in text)
            {
                this.Send(c, modifier);
            }
        }

        public void Send(char c, TerminalModifier modifier)
        {
            byte[] sequence = this.MappedSequence(c, TerminalKeys.TERMINAL_KEY_NORMAL, modifier)
                ?? KeyTranslation.Translate(c, TerminalKeys.TERMINAL_KEY_NORMAL, this.Modifiers(modifier));
            this.Send(sequence ?? Encoding.UTF8.GetBytes(c.ToString()));
        }

        /// <summary>
        /// Sends a key's sequence (the key map's first). Returns true when nothing was sent and the
        /// view keeps the key: Page Up and Down page the view unless the alternate screen is on
        /// or the page keys always go to the host.
        /// </summary>
        public bool Send(TerminalKeys key, TerminalModifier modifier)
        {
            byte[] mapped = this.MappedSequence('\0', key, modifier);
            if (mapped != null)
            {
                this.Send(mapped);
                return false;
            }

            if ((key == TerminalKeys.TERMINAL_KEY_PAGEUP || key == TerminalKeys.TERMINAL_KEY_PAGEDOWN)
                && !this.Buffer.IsAlternate && this.upper.Value(ValueId.TERMINAL_ALWAYS_SEND_PAGE_KEYS) == 0)
            {
                return true;
            }

            if (key == TerminalKeys.TERMINAL_KEY_BACKSPACE && this.prompt == null)
            {
                this.Send([this.IsBackspaceNotDestructive ? (byte)8 : (byte)127]);
                return false;
            }

            byte[] sequence = KeyTranslation.Translate('\0', key, this.Modifiers(modifier));
            if (sequence != null)
            {
                this.Send(sequence);
            }

            return sequence == null;
        }

        /// <summary>
        /// Raw bytes to the server, or to a pending prompt.
        /// </summary>
        public void Send(ReadOnlySpan<byte> data)
        {
            if (this.prompt != null)
            {
                this.Prompt(Encoding.UTF8.GetString(data));
                return;
            }

            if (this.isLocalEcho)
            {
                this.ParseData(data);
            }

            this.Write(data);
        }

        private TerminalModifier Modifiers(TerminalModifier modifier)
        {
            if (this.isCursorApplication && !this.IsCursorKeyAnsi)
            {
                modifier |= TerminalModifier.CURSOR;
            }

            if (this.isKeypadApplication && !this.IsKeypadNormal)
            {
                modifier |= TerminalModifier.APP;
            }

            return modifier;
        }

        private void Prompt(string text)
        {
            foreach (char c in text)
            {
                if (c == '\r' || c == '\n')
                {
                    TaskCompletionSource<string> completion = this.promptCompletion;
                    string answer = this.prompt.ToString();
                    this.prompt = null;
                    this.DisplayMessage("\r\n");
                    completion.TrySetResult(answer);
                    return;
                }

                if (c == '\b' || c == '\x7f')
                {
                    if (this.prompt.Length > 0)
                    {
                        this.prompt.Length--;
                        if (this.isPromptEcho)
                        {
                            this.DisplayMessage("\b \b");
                        }
                    }
                }
                else if (c >= ' ')
                {
                    this.prompt.Append(c);
                    if (this.isPromptEcho)
                    {
                        this.DisplayMessage(c.ToString());
                    }
                }
            }
        }

        #region Key map

        /// <summary>
        /// Maps a character (key NORMAL) or a key, with the modifiers that match under mask, to
        /// the sequence sent instead of its usual one.
        /// </summary>
        public void KeyMapAdd(char c, TerminalKeys key, TerminalModifier modifier, TerminalModifier mask, byte[] sequence)
        {
            this.keyMap.Add((c, key, modifier & mask, mask, sequence));
        }

        public void KeyMapClear()
        {
            this.keyMap.Clear();
        }

        private byte[] MappedSequence(char c, TerminalKeys key, TerminalModifier modifier)
        {
            foreach (var entry in this.keyMap)
            {
                if (entry.c == c && entry.key == key && (modifier & entry.mask) == entry.modifier)
                {
                    return entry.sequence;
                }
            }

            return null;
        }

        #endregion

        #region Mouse, paste and sequences

        /// <summary>
        /// Whether the host asked for this kind of mouse event.
        /// </summary>
        public bool WantsMouse(TerminalEvent terminalEvent) => terminalEvent switch
        {
            TerminalEvent.MOUSE_DOWN => this.mouseMode != 0,
            TerminalEvent.MOUSE_UP => this.mouseMode >= 1000,
            TerminalEvent.MOUSE_DRAG => this.mouseMode >= 1002,
            TerminalEvent.MOUSE_MOVE => this.mouseMode == 1003,
            _ => false,
        };

        /// <summary>
        /// Reports a mouse event at cell x, y (from 0) in the encoding the host asked for: SGR
        /// (ESC [ &lt; b ; x ; y M or m) or the classic ESC [ M with three bytes. Returns 0 when
        /// the host didn't ask for it.
        /// </summary>
        public int SendMouse(TerminalButton button, TerminalEvent terminalEvent, int x, int y)
        {
            if (!this.WantsMouse(terminalEvent))
            {
                return 0;
            }

            int code = (int)button + terminalEvent switch
            {
                TerminalEvent.MOUSE_DRAG => 32,
                TerminalEvent.MOUSE_MOVE => 32,
                _ => 0,
            };
            if (terminalEvent == TerminalEvent.MOUSE_MOVE || terminalEvent == TerminalEvent.MOUSE_UP && !this.isMouseSgr)
            {
                code = code & ~3 | 3;
            }

            if (this.isMouseSgr)
            {
                this.Send(Encoding.ASCII.GetBytes($"\x1b[<{code};{x + 1};{y + 1}{(terminalEvent == TerminalEvent.MOUSE_UP ? 'm' : 'M')}"));
            }
            else
            {
                this.Send([0x1b, (byte)'[', (byte)'M', (byte)(32 + code), (byte)Math.Min(255, 33 + x), (byte)Math.Min(255, 33 + y)]);
            }

            return 1;
        }

        /// <summary>
        /// Pastes text: line ends become CR, and it goes between the bracketed-paste marks when the
        /// host asked for them (and the setting allows them) unless noBracket is set. Text of
        /// more lines than the paste line count goes out a line at a time, the paste delay apart.
        /// </summary>
        public void SendPaste(string text, bool noBracket)
        {
            text = text.Replace("\r\n", "\r").Replace('\n', '\r');
            if (this.upper.Value(ValueId.TRIM_TRAILLING_ON_PASTE) != 0)
            {
                text = text.TrimEnd('\r', ' ', '\t');
            }

            var bracket = (TriState)this.upper.Value(ValueId.BRACKETED_PASTE);
            bool isBracketed = !noBracket && (bracket == TriState.ForceOn || bracket == TriState.Auto && this.isBracketedPaste);
            string[] pieces = text.Split('\r');
            long lineCount = this.upper.Value(ValueId.PASTE_LINE_COUNT);
            if (lineCount <= 0 || pieces.Length <= lineCount)
            {
                this.Send(Encoding.UTF8.GetBytes(isBracketed ? $"\x1b[200~{text}\x1b[201~" : text));
                return;
            }

            int delay = (int)this.upper.Value(ValueId.PASTE_DELAY);
            _ = Task.Run(async () =>
            {
                for (int i = 0; i < pieces.Length; i++)
                {
                    string piece = i < pieces.Length - 1 ? pieces[i] + "\r" : pieces[i];
                    this.Send(Encoding.UTF8.GetBytes(isBracketed ? $"\x1b[200~{piece}\x1b[201~" : piece));
                    await Task.Delay(delay).ConfigureAwait(false);
                }
            });
        }

        /// <summary>
        /// Runs a command sequence: each step sends its text after its delay, or sends it and
        /// waits for its prompt in the output that follows (up to its timeout; a step that times
        /// out may end the sequence). Completes the sequence's task and reports the result.
        /// </summary>
        public void SendSequence(CommandSequence sequence)
        {
            _ = Task.Run(async () =>
            {
                CompletionCode result = CompletionCode.SUCCESS;
                try
                {
                    foreach (var step in sequence.Steps)
                    {
                        string command = string.Empty;
                        foreach (var segment in step.Command)
                        {
                            command += segment switch
                            {
                                CommandSequence.Segment.Text t => t.text,
                                CommandSequence.Segment.Clipboard c => await this.upper.ClipboardContentAsync(c.isPrimary ? 1 : 0).ConfigureAwait(false),
                                _ => string.Empty,
                            };
                        }

                        if (step is CommandSequence.NormalStep normal)
                        {
                            await Task.Delay(normal.Delay, sequence.cancel).ConfigureAwait(false);
                            this.Send(Encoding.UTF8.GetBytes(command));
                            continue;
                        }

                        var prompt = (CommandSequence.PromptStep)step;
                        int mark;
                        lock (this.Buffer)
                        {
                            mark = this.Buffer.Origin + this.Buffer.Text.Count;
                        }

                        this.Send(Encoding.UTF8.GetBytes(command));
                        if (!await this.WaitTextAsync(prompt.ExpectedPrompt, mark, prompt.Timeout, sequence.cancel).ConfigureAwait(false)
                            && prompt.AbortSequenceOnTimeout)
                        {
                            result = CompletionCode.FAIL_TIMEOUT;
                            break;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    result = CompletionCode.FAIL_ABORTED;
                }

                sequence.tcs.TrySetResult();
                this.upper.SequenceCompleted(result);
            });
        }

        /// <summary>
        /// Waits until text appears in the output written after mark (a position counted from the
        /// buffer's first text, see TerminalBuffer.Origin).
        /// </summary>
        private async Task<bool> WaitTextAsync(string expected, int mark, int timeout, CancellationToken cancel)
        {
            long end = Environment.TickCount64 + timeout;
            while (Environment.TickCount64 < end)
            {
                lock (this.Buffer)
                {
                    var text = this.Buffer.Text;
                    int from = Math.Clamp(mark - this.Buffer.Origin, 0, text.Count);
                    if (text.GetData(from, text.Count - from).Span.IndexOf(expected.AsSpan()) >= 0)
                    {
                        return true;
                    }
                }

                await Task.Delay(50, cancel).ConfigureAwait(false);
            }

            return false;
        }

        #endregion

        #region Groups, log, recording and reset

        /// <summary>
        /// Joins a group of terminals: what is typed in one goes to the hosts of all.
        /// </summary>
        public void JoinGroup(int group)
        {
            this.LeaveGroup();
            lock (groups)
            {
                this.group = group;
                if (!groups.TryGetValue(group, out var members))
                {
                    groups[group] = members = new List<Terminal>();
                }

                members.Add(this);
            }
        }

        public void LeaveGroup()
        {
            lock (groups)
            {
                if (this.group != 0 && groups.TryGetValue(this.group, out var members))
                {
                    members.Remove(this);
                    if (members.Count == 0)
                    {
                        groups.Remove(this.group);
                    }
                }

                this.group = 0;
            }
        }

        /// <summary>
        /// Logs the printable output to a file (appended unless overwrite), or stops with null.
        /// </summary>
        public void Config(string logFileName, bool overwrite)
        {
            lock (this.Buffer)
            {
                this.log?.Dispose();
                this.log = null;
                if (!string.IsNullOrEmpty(logFileName))
                {
                    this.log = new StreamWriter(logFileName, !overwrite, Encoding.UTF8) { AutoFlush = true };
                }
            }
        }

        /// <summary>
        /// Records the output to a file, or in memory for GetRecordData when the path is empty.
        /// </summary>
        public void StartRecording(string path, RecordingFormat format)
        {
            this.StopRecording();
            TerminalRecorder newRecorder = format == RecordingFormat.Asciicast
                ? new TerminalRecorderAsciinema(path, this.upper)
                : new TerminalRecorderStandard(path, this.upper);
            lock (this.Buffer)
            {
                newRecorder.RecordSetup(this);
                this.recorder = newRecorder;
            }
        }

        public void StopRecording()
        {
            this.recorder?.Stop();
            this.recorder = null;
        }

        public byte[] GetRecordData()
        {
            return this.recorder?.GetData() ?? Array.Empty<byte>();
        }

        /// <summary>
        /// A full reset: modes, attributes, main screen, screen and scrollback cleared.
        /// </summary>
        public void Reset()
        {
            lock (this.Buffer)
            {
                this.Init();
                this.ResetModes();
                this.Buffer.Clear();
            }

            this.upper.NewData();
        }

        public void ClearScrollback()
        {
            lock (this.Buffer)
            {
                this.Buffer.ClearScrollback();
            }

            this.upper.NewData();
        }

        private void ResetModes()
        {
            this.Buffer.SetAlternate(false);
            this.Buffer.CurrentAttribute = default;
            this.Buffer.IsCursorVisible = true;
            this.mouseMode = 0;
            this.isMouseSgr = false;
            this.isBracketedPaste = false;
            this.IsAutoWrap = true;
        }

        /// <summary>
        /// SGR: bold, italic, underline, inverse and their resets; the 8 and 16 colours, 256
        /// colours (the first 16 as palette entries, the others as RGB) and RGB colours.
        /// </summary>
        private void SelectGraphicRendition(string[] parts)
        {
            ref Attribute a = ref this.Buffer.CurrentAttribute;
            for (int i = 0; i < parts.Length; i++)
            {
                int p = int.TryParse(parts[i], out int v) ? v : 0;
                switch (p)
                {
                    case 0:
                        a = default;
                        break;
                    case 1:
                        a.Flags |= CharacterAttribute.CA_BOLD;
                        break;
                    case 3:
                        a.Flags |= CharacterAttribute.CA_ITALIC;
                        break;
                    case 4:
                        a.Flags |= CharacterAttribute.CA_UNDERLINE;
                        break;
                    case 7:
                        a.Flags |= CharacterAttribute.CA_INVERSE;
                        break;
                    case 22:
                        a.Flags &= ~CharacterAttribute.CA_BOLD;
                        break;
                    case 23:
                        a.Flags &= ~CharacterAttribute.CA_ITALIC;
                        break;
                    case 24:
                        a.Flags &= ~CharacterAttribute.CA_UNDERLINE;
                        break;
                    case 27:
                        a.Flags &= ~CharacterAttribute.CA_INVERSE;
                        break;
                    case >= 30 and <= 37:
                    case >= 90 and <= 97:
                        SetColor(ref a, true, p % 10 + (p >= 90 ? 8 : 0));
                        break;
                    case >= 40 and <= 47:
                    case >= 100 and <= 107:
                        SetColor(ref a, false, p % 10 + (p >= 100 ? 8 : 0));
                        break;
                    case 39:
                        a.Flags &= ~(CharacterAttribute.CA_TEXT_COLOR | CharacterAttribute.CA_TEXT_RGB);
                        break;
                    case 49:
                        a.Flags &= ~(CharacterAttribute.CA_BACK_COLOR | CharacterAttribute.CA_BACK_RGB);
                        break;
                    case 38:
                    case 48:
                        bool isText = p == 38;
                        int Arg(int k) => i + k < parts.Length && int.TryParse(parts[i + k], out int n) ? Math.Clamp(n, 0, 255) : 0;
                        if (i + 2 < parts.Length && parts[i + 1] == "5")
                        {
                            int n = Arg(2);
                            if (n < 16)
                            {
                                SetColor(ref a, isText, n);
                            }
                            else if (n < 232)
                            {
                                static byte Level(int l) => (byte)(l == 0 ? 0 : 55 + 40 * l);
                                SetRgb(ref a, isText, Level((n - 16) / 36), Level((n - 16) / 6 % 6), Level((n - 16) % 6));
                            }
                            else
                            {
                                byte gray = (byte)(8 + 10 * (n - 232));
                                SetRgb(ref a, isText, gray, gray, gray);
                            }

                            i += 2;
                        }
                        else if (i + 4 < parts.Length && parts[i + 1] == "2")
                        {
                            SetRgb(ref a, isText, (byte)Arg(2), (byte)Arg(3), (byte)Arg(4));
                            i += 4;
                        }

                        break;
                }
            }
        }

        private static void SetColor(ref Attribute a, bool isText, int index)
        {
            if (isText)
            {
                a.Flags = a.Flags & ~CharacterAttribute.CA_TEXT_RGB | CharacterAttribute.CA_TEXT_COLOR;
                a.TextColor = (byte)index;
            }
            else
            {
                a.Flags = a.Flags & ~CharacterAttribute.CA_BACK_RGB | CharacterAttribute.CA_BACK_COLOR;
                a.BackColor = (byte)index;
            }
        }

        private static void SetRgb(ref Attribute a, bool isText, byte red, byte green, byte blue)
        {
            if (isText)
            {
                a.Flags |= CharacterAttribute.CA_TEXT_COLOR | CharacterAttribute.CA_TEXT_RGB;
                (a.TextR, a.TextG, a.TextB) = (red, green, blue);
            }
            else
            {
                a.Flags |= CharacterAttribute.CA_BACK_COLOR | CharacterAttribute.CA_BACK_RGB;
                (a.BackR, a.BackG, a.BackB) = (red, green, blue);
            }
        }

        #endregion

        private void Write(ReadOnlySpan<byte> data)
        {
            Terminal[] members = null;
            lock (groups)
            {
                if (this.group != 0 && groups.TryGetValue(this.group, out var list))
                {
                    members = list.ToArray();
                }
            }

            if (members != null)
            {
                foreach (var member in members)
                {
                    member.WriteServer(data);
                }

                return;
            }

            this.WriteServer(data);
        }

        private void WriteServer(ReadOnlySpan<byte> data)
        {
            Stream stream;
            using (this.serverLock.EnterScope())
            {
                stream = this.server;
            }

            if (stream == null)
            {
                return;
            }

            // Writes are chained so the server gets the keys in the order they were typed.
            byte[] copy = data.ToArray();
            using (this.serverLock.EnterScope())
            {
                this.writeChain = this.writeChain.ContinueWith(async _ =>
                {
                    try
                    {
                        await stream.WriteAsync(copy, this.upper.Cancel.Token).ConfigureAwait(false);
                        await stream.FlushAsync(this.upper.Cancel.Token).ConfigureAwait(false);
                    }
                    catch (Exception e) when (e is IOException or ObjectDisposedException or OperationCanceledException)
                    {
                        this.upper.LogException(e);
                    }
                }, TaskScheduler.Default).Unwrap();
            }
        }

        #endregion
    }
}
