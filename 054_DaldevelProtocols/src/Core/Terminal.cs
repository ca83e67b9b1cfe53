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
        /// Back to the ground state, ready for a new session.
        /// </summary>
        public void Init()
        {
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
                        foreach (string mode in parts)
                        {
                            if (mode == "1")
                            {
                                this.isCursorApplication = final == 'h';
                            }
                            else if (mode == "7")
                            {
                                this.IsAutoWrap = final == 'h';
                            }
                        }
                    }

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
            if (separator < 0)
            {
                return;
            }

            string value = text.Substring(separator + 1);
            switch (text.Substring(0, separator))
            {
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
            byte[] sequence = KeyTranslation.Translate(c, TerminalKeys.TERMINAL_KEY_NORMAL, this.Modifiers(modifier));
            this.Send(sequence ?? Encoding.UTF8.GetBytes(c.ToString()));
        }

        public void Send(TerminalKeys key, TerminalModifier modifier)
        {
            if (key == TerminalKeys.TERMINAL_KEY_BACKSPACE && this.prompt == null)
            {
                this.Send([this.IsBackspaceNotDestructive ? (byte)8 : (byte)127]);
                return;
            }

            byte[] sequence = KeyTranslation.Translate('\0', key, this.Modifiers(modifier));
            if (sequence != null)
            {
                this.Send(sequence);
            }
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

        private void Write(ReadOnlySpan<byte> data)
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
