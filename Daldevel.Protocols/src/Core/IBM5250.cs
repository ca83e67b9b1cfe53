using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// TN5250 session: a 3179 model 2 display (24 x 80) fed by the host's 5250 data stream. Each
    /// record has a 10-byte header (length, type 0x12A0, flags, opcode) and ESC-prefixed commands:
    /// clear unit, write to display (orders and data), read input or modified fields, read
    /// screen, save and restore. The screen is drawn on the terminal as text; the keys typed there
    /// fill the input fields and the attention keys send them back.
    /// </summary>
    internal class IBM5250 : IBMx2x0
    {
        private const int kScreenSize = kTermRow * kTermWidth;

        private const byte ESC = 0x04;

        // Commands.
        private const byte CMD_CLEAR_UNIT = 0x40;
        private const byte CMD_CLEAR_UNIT_ALTERNATE = 0x20;
        private const byte CMD_CLEAR_FORMAT_TABLE = 0x50;
        private const byte CMD_WRITE_TO_DISPLAY = 0x11;
        private const byte CMD_WRITE_ERROR_CODE = 0x21;
        private const byte CMD_READ_INPUT_FIELDS = 0x42;
        private const byte CMD_READ_MDT_FIELDS = 0x52;
        private const byte CMD_READ_MDT_ALTERNATE = 0x82;
        private const byte CMD_READ_SCREEN = 0x62;
        private const byte CMD_READ_IMMEDIATE = 0x72;
        private const byte CMD_SAVE_SCREEN = 0x02;
        private const byte CMD_RESTORE_SCREEN = 0x12;
        private const byte CMD_ROLL = 0x23;
        private const byte CMD_WRITE_STRUCTURED_FIELD = 0xF3;

        // Orders of a write to display.
        private const byte ORDER_SOH = 0x01;
        private const byte ORDER_RA = 0x02;
        private const byte ORDER_EA = 0x03;
        private const byte ORDER_TD = 0x10;
        private const byte ORDER_SBA = 0x11;
        private const byte ORDER_WEA = 0x12;
        private const byte ORDER_IC = 0x13;
        private const byte ORDER_MC = 0x14;
        private const byte ORDER_WDSF = 0x15;
        private const byte ORDER_SF = 0x1D;

        // Opcodes of the record header.
        private const byte OPCODE_PUT_GET = 0x03;
        private const byte OPCODE_SAVE_SCREEN = 0x04;
        private const byte OPCODE_READ_IMMEDIATE = 0x06;
        private const byte OPCODE_READ_SCREEN = 0x08;

        // Header flags.
        private const ushort FLAG_ATN = 0x4000;
        private const ushort FLAG_SRQ = 0x0400;

        // Attention identifiers.
        private const byte AID_ENTER = 0xF1;
        private const byte AID_CLEAR = 0xBD;
        private const byte AID_HELP = 0xF3;
        private const byte AID_ROLL_DOWN = 0xF4;
        private const byte AID_ROLL_UP = 0xF5;

        // Field format word, first byte: bypass (protected) and the shift/edit bits.
        private const byte FFW_BYPASS = 0x20;
        private const byte FFW_MDT = 0x08;
        private const byte FFW_SHIFT_MASK = 0x07;

        private sealed class Field
        {
            public int Start;
            public int Length;
            public byte Format;

            public bool IsInput => (Format & FFW_BYPASS) == 0;

            public bool IsNumeric => (Format & FFW_SHIFT_MASK) is 2 or 3 or 5 or 7;
        }

        /// <summary>
        /// EBCDIC characters; 0x20 to 0x3F are display attributes, which take a position.
        /// </summary>
        private byte[] screen = new byte[kScreenSize];

        private List<Field> fields = new();

        private byte[] savedScreen;

        private List<Field> savedFields;

        private int cursor;

        private int address;

        private byte pendingRead;

        private IBMCommun.eTouche5250[] keymap;

        public IBM5250(Terminal pTerminal, Upper pUpper, Stream pStreamTcpIp)
            : base(pTerminal, pUpper, pStreamTcpIp)
        {
            void Set(IBMCommun.eTouche5250 key, Action action) => keyboardActions[(int)key] = action;

            Set(IBMCommun.eTouche5250.ATTN, () => SendRecord(OPCODE_PUT_GET, FLAG_ATN, ReadOnlySpan<byte>.Empty));
            Set(IBMCommun.eTouche5250.SYSREQ, () => SendRecord(OPCODE_PUT_GET, FLAG_SRQ, ReadOnlySpan<byte>.Empty));
            Set(IBMCommun.eTouche5250.HELP, () => SendAid(AID_HELP));
            Set(IBMCommun.eTouche5250.CLEAR, () => SendAid(AID_CLEAR));
            Set(IBMCommun.eTouche5250.RESET, () => { IsKeyboardLock = 0; IsInsertMode = 0; });
            Set(IBMCommun.eTouche5250.ENTER, () => SendAid(AID_ENTER));
            Set(IBMCommun.eTouche5250.FIELDEXIT, () => FieldExit(null));
            Set(IBMCommun.eTouche5250.FIELDPLUS, () => FieldExit(false));
            Set(IBMCommun.eTouche5250.FIELDMINUS, () => FieldExit(true));
            Set(IBMCommun.eTouche5250.NEWLINE, () => cursor = NextInput((cursor / kTermWidth + 1) * kTermWidth % kScreenSize - 1));
            Set(IBMCommun.eTouche5250.TAB, () => cursor = NextInput(cursor));
            Set(IBMCommun.eTouche5250.BACKTAB, BackTab);
            Set(IBMCommun.eTouche5250.INSERT, () => IsInsertMode = (byte)(IsInsertMode == 0 ? 1 : 0));
            Set(IBMCommun.eTouche5250.DELETE, () => DeleteAt(cursor));
            Set(IBMCommun.eTouche5250.LEFTDELETE, Backspace);
            Set(IBMCommun.eTouche5250.HOME, () => cursor = NextInput(kScreenSize - 1));
            Set(IBMCommun.eTouche5250.END, EndOfField);
            Set(IBMCommun.eTouche5250.UP, () => cursor = (cursor + kScreenSize - kTermWidth) % kScreenSize);
            Set(IBMCommun.eTouche5250.DOWN, () => cursor = (cursor + kTermWidth) % kScreenSize);
            Set(IBMCommun.eTouche5250.LEFT, () => cursor = (cursor + kScreenSize - 1) % kScreenSize);
            Set(IBMCommun.eTouche5250.RIGTH, () => cursor = (cursor + 1) % kScreenSize);
            Set(IBMCommun.eTouche5250.ROLLUP, () => SendAid(AID_ROLL_UP));
            Set(IBMCommun.eTouche5250.ROLLDOWN, () => SendAid(AID_ROLL_DOWN));
            Set(IBMCommun.eTouche5250.ERASEEOF, EraseToEndOfField);
            Set(IBMCommun.eTouche5250.ERASEINPUT, () => { var f = FieldAt(cursor); if (f != null) { cursor = f.Start; EraseToEndOfField(); } });
            Set(IBMCommun.eTouche5250.ERASEALLINPUTS, EraseAllInputs);
            Set(IBMCommun.eTouche5250.DUP, () => Type(0x1C));
            // PA keys have no 5250 meaning; they are left unassigned.
            for (int i = 0; i < 24; i++)
            {
                // PF1 to PF12 are 0x31 to 0x3C, PF13 to PF24 0xB1 to 0xBC.
                byte aid = (byte)(i < 12 ? 0x31 + i : 0xB1 + i - 12);
                Set(IBMCommun.eTouche5250.PF1 + i, () => SendAid(aid));
            }

            StartSession();
        }

        /// <summary>
        /// The keys of the terminal (eToucheMac values) mapped to 5250 keys.
        /// </summary>
        public void PerformKeymapInitialisation(IBMCommun.eTouche5250[] pKeymap)
        {
            lock (CriticalRegion)
            {
                keymap = pKeymap;
            }
        }

        #region Keys

        protected override void PerformKey(IBMCommun.eToucheMac key)
        {
            if (keymap != null && (int)key < keymap.Length)
            {
                keyboardActions[(int)keymap[(int)key]]?.Invoke();
            }
        }

        /// <summary>
        /// Types into the input field at the cursor; numeric fields take digits, '+', '-', ',', '.'
        /// and space.
        /// </summary>
        protected override void PerformCharacter(char c)
        {
            var field = FieldAt(cursor);
            if (field != null && field.IsNumeric && !char.IsDigit(c) && "+-,. ".IndexOf(c) < 0)
            {
                IsBeepNeeded = 1;
                return;
            }

            Type(c < 256 ? Latin1Cp037[c] : Latin1Cp037['?']);
        }

        private void Type(byte code)
        {
            var field = FieldAt(cursor);
            if (IsKeyboardLock != 0 || field == null || !field.IsInput)
            {
                IsBeepNeeded = 1;
                return;
            }

            int end = field.Start + field.Length - 1;
            if (IsInsertMode != 0)
            {
                if (screen[end] != 0 && screen[end] != 0x40)
                {
                    IsBeepNeeded = 1;
                    return;
                }

                Array.Copy(screen, cursor, screen, cursor + 1, end - cursor);
            }

            screen[cursor] = code;
            field.Format |= FFW_MDT;
            cursor = cursor < end ? cursor + 1 : NextInput(cursor);
        }

        /// <summary>
        /// Clears the field from the cursor and moves to the next one; Field Minus marks a
        /// numeric field negative (its last digit's zone becomes 0xD0), Field Plus leaves it
        /// positive.
        /// </summary>
        private void FieldExit(bool? negative)
        {
            var field = FieldAt(cursor);
            if (field == null || !field.IsInput)
            {
                IsBeepNeeded = 1;
                return;
            }

            int end = field.Start + field.Length;
            Array.Clear(screen, cursor, end - cursor);
            if (negative == true && cursor > field.Start && screen[cursor - 1] >= 0xF0)
            {
                screen[cursor - 1] = (byte)(screen[cursor - 1] & 0x0F | 0xD0);
            }

            field.Format |= FFW_MDT;
            cursor = NextInput(end - 1);
        }

        private void Backspace()
        {
            var field = FieldAt(cursor);
            if (field == null || cursor == field.Start)
            {
                IsBeepNeeded = 1;
                return;
            }

            cursor--;
            DeleteAt(cursor);
        }

        private void DeleteAt(int pos)
        {
            var field = FieldAt(pos);
            if (field == null || !field.IsInput)
            {
                IsBeepNeeded = 1;
                return;
            }

            int end = field.Start + field.Length - 1;
            Array.Copy(screen, pos + 1, screen, pos, end - pos);
            screen[end] = 0;
            field.Format |= FFW_MDT;
        }

        private void EndOfField()
        {
            var field = FieldAt(cursor);
            if (field == null)
            {
                return;
            }

            int last = field.Start;
            for (int p = field.Start; p < field.Start + field.Length; p++)
            {
                if (screen[p] != 0 && screen[p] != 0x40)
                {
                    last = Math.Min(p + 1, field.Start + field.Length - 1);
                }
            }

            cursor = last;
        }

        private void EraseToEndOfField()
        {
            var field = FieldAt(cursor);
            if (field == null || !field.IsInput)
            {
                IsBeepNeeded = 1;
                return;
            }

            Array.Clear(screen, cursor, field.Start + field.Length - cursor);
            field.Format |= FFW_MDT;
        }

        private void EraseAllInputs()
        {
            foreach (var field in fields)
            {
                if (field.IsInput)
                {
                    Array.Clear(screen, field.Start, field.Length);
                    field.Format &= unchecked((byte)~FFW_MDT);
                }
            }

            cursor = NextInput(kScreenSize - 1);
        }

        private void BackTab()
        {
            var current = FieldAt(cursor);
            if (current != null && current.IsInput && cursor != current.Start)
            {
                cursor = current.Start;
                return;
            }

            Field previous = null;
            foreach (var field in fields)
            {
                if (field.IsInput && field.Start < cursor)
                {
                    previous = field;
                }
            }

            previous ??= fields.FindLast(f => f.IsInput);
            if (previous != null)
            {
                cursor = previous.Start;
            }
        }

        private Field FieldAt(int pos) => fields.Find(f => pos >= f.Start && pos < f.Start + f.Length);

        /// <summary>
        /// The start of the first input field after pos, wrapping; pos + 1 on a screen without
        /// input fields.
        /// </summary>
        private int NextInput(int pos)
        {
            Field first = null;
            foreach (var field in fields)
            {
                if (!field.IsInput)
                {
                    continue;
                }

                if (field.Start > pos)
                {
                    return field.Start;
                }

                first ??= field;
            }

            return first?.Start ?? (pos + 1) % kScreenSize;
        }

        #endregion

        #region Host data stream

        private static int Address(byte row, byte column) => Math.Clamp((row - 1) * kTermWidth + column - 1, 0, kScreenSize - 1);

        protected override int ParseCommand()
        {
            lock (CriticalRegion)
            {
                ReadOnlySpan<byte> record = mScreenBloc.Span;
                if (record.Length < 10 || record[2] != 0x12 || record[3] != 0xA0)
                {
                    return 0;
                }

                byte opcode = record[9];
                var data = record.Slice(6 + record[6]);
                switch (opcode)
                {
                    case OPCODE_SAVE_SCREEN:
                        SaveScreen();
                        break;
                    case OPCODE_READ_IMMEDIATE:
                        SendFields(0, CMD_READ_INPUT_FIELDS);
                        break;
                    case OPCODE_READ_SCREEN:
                        SendRecord(OPCODE_READ_SCREEN, 0, screen);
                        break;
                }

                int i = 0;
                while (i + 1 < data.Length)
                {
                    if (data[i] != ESC)
                    {
                        i++;
                        continue;
                    }

                    byte command = data[i + 1];
                    i += 2;
                    switch (command)
                    {
                        case CMD_CLEAR_UNIT:
                        case CMD_CLEAR_UNIT_ALTERNATE:
                            if (command == CMD_CLEAR_UNIT_ALTERNATE)
                            {
                                i++;
                            }

                            Array.Clear(screen);
                            fields.Clear();
                            cursor = 0;
                            pendingRead = 0;
                            break;
                        case CMD_CLEAR_FORMAT_TABLE:
                            fields.Clear();
                            break;
                        case CMD_WRITE_TO_DISPLAY:
                            i = WriteToDisplay(data, i + 2);
                            break;
                        case CMD_WRITE_ERROR_CODE:
                            // The message goes on the last row.
                            address = (kTermRow - 1) * kTermWidth;
                            while (i < data.Length && data[i] != ESC && address < kScreenSize)
                            {
                                screen[address++] = data[i++];
                            }

                            break;
                        case CMD_READ_INPUT_FIELDS:
                        case CMD_READ_MDT_FIELDS:
                        case CMD_READ_MDT_ALTERNATE:
                            pendingRead = command;
                            i += 2;
                            break;
                        case CMD_READ_SCREEN:
                            SendRecord(OPCODE_READ_SCREEN, 0, screen);
                            break;
                        case CMD_READ_IMMEDIATE:
                            SendFields(0, CMD_READ_INPUT_FIELDS);
                            break;
                        case CMD_SAVE_SCREEN:
                            SaveScreen();
                            break;
                        case CMD_RESTORE_SCREEN:
                            if (savedScreen != null)
                            {
                                screen = (byte[])savedScreen.Clone();
                                fields = savedFields.ConvertAll(f => new Field { Start = f.Start, Length = f.Length, Format = f.Format });
                            }

                            break;
                        case CMD_ROLL:
                            i += 3;
                            break;
                        case CMD_WRITE_STRUCTURED_FIELD:
                            if (i + 5 <= data.Length && data[i + 2] == 0xD9 && data[i + 3] == 0x70)
                            {
                                SendQueryReply();
                            }

                            i += i + 2 <= data.Length ? data[i] << 8 | data[i + 1] : 0;
                            break;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Orders and data of a write to display, from i up to the next command; returns where it
        /// stopped.
        /// </summary>
        private int WriteToDisplay(ReadOnlySpan<byte> data, int i)
        {
            address = cursor;
            while (i < data.Length && data[i] != ESC)
            {
                byte b = data[i++];
                switch (b)
                {
                    case ORDER_SBA when i + 2 <= data.Length:
                    case ORDER_IC when i + 2 <= data.Length:
                    case ORDER_MC when i + 2 <= data.Length:
                        int a = Address(data[i], data[i + 1]);
                        i += 2;
                        if (b == ORDER_SBA)
                        {
                            address = a;
                        }
                        else
                        {
                            cursor = a;
                        }

                        break;
                    case ORDER_RA when i + 3 <= data.Length:
                        int stop = Address(data[i], data[i + 1]);
                        byte c = data[i + 2];
                        i += 3;
                        while (address <= stop && address < kScreenSize)
                        {
                            screen[address++] = c;
                        }

                        break;
                    case ORDER_EA when i + 3 <= data.Length:
                        int end = Address(data[i], data[i + 1]);
                        i += 2 + data[i + 2];
                        while (address <= end && address < kScreenSize)
                        {
                            screen[address++] = 0;
                        }

                        break;
                    case ORDER_TD when i + 2 <= data.Length:
                        int length = Math.Min(data[i] << 8 | data[i + 1], data.Length - i - 2);
                        for (int k = 0; k < length && address < kScreenSize; k++)
                        {
                            screen[address++] = data[i + 2 + k];
                        }

                        i += 2 + length;
                        break;
                    case ORDER_SOH when i < data.Length:
                        i += 1 + data[i];
                        break;
                    case ORDER_WEA:
                        i += 2;
                        break;
                    case ORDER_WDSF when i + 2 <= data.Length:
                        i += data[i] << 8 | data[i + 1];
                        break;
                    case ORDER_SF when i < data.Length:
                        i = StartField(data, i);
                        break;
                    default:
                        if (address < kScreenSize)
                        {
                            screen[address++] = b;
                        }

                        break;
                }
            }

            return i;
        }

        /// <summary>
        /// SF: an optional field format word (first byte 01xxxxxx) and control words (1xxxxxxx),
        /// the display attribute, which takes this position, and the field length.
        /// </summary>
        private int StartField(ReadOnlySpan<byte> data, int i)
        {
            byte format = FFW_BYPASS;
            if ((data[i] & 0xC0) == 0x40 && i + 2 <= data.Length)
            {
                format = data[i];
                i += 2;
                while (i + 2 <= data.Length && (data[i] & 0x80) != 0)
                {
                    i += 2;
                }
            }

            if (i + 3 > data.Length)
            {
                return data.Length;
            }

            screen[address] = data[i];
            int length = data[i + 1] << 8 | data[i + 2];
            int start = address + 1;
            fields.RemoveAll(f => f.Start == start);
            if (start < kScreenSize)
            {
                fields.Add(new Field { Start = start, Length = Math.Min(length, kScreenSize - start), Format = format });
                fields.Sort((x, y) => x.Start.CompareTo(y.Start));
            }

            address = start;
            return i + 3;
        }

        private void SaveScreen()
        {
            savedScreen = (byte[])screen.Clone();
            savedFields = fields.ConvertAll(f => new Field { Start = f.Start, Length = f.Length, Format = f.Format });
        }

        /// <summary>
        /// The reply to a 5250 query: a 3179 model 2 display, 24 x 80, no extended features.
        /// </summary>
        private void SendQueryReply()
        {
            var reply = new byte[]
            {
                0x00, 0x00, 0x88, 0x00, 0x3A, 0xD9, 0x70, 0x80, 0x06, 0x00, 0x01, 0x01, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x01, 0xF3, 0xF1, 0xF7, 0xF9, 0xF0, 0xF2, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            };
            SendRecord(0, 0, reply);
        }

        #endregion

        #region Inbound

        private void SendAid(byte aid)
        {
            lock (CriticalRegion)
            {
                if (IsKeyboardLock != 0)
                {
                    IsBeepNeeded = 1;
                    return;
                }

                IsKeyboardLock = 1;
                ScreenUpDate();
                SendFields(aid, pendingRead == 0 ? CMD_READ_MDT_FIELDS : pendingRead);
                pendingRead = 0;
            }
        }

        /// <summary>
        /// Cursor row and column, the AID, then each input field (read input fields) or each
        /// modified one as SBA row column and its data.
        /// </summary>
        private void SendFields(byte aid, byte read)
        {
            var buffer = new WorkBuffer(256);
            buffer.AppendByte((byte)(cursor / kTermWidth + 1));
            buffer.AppendByte((byte)(cursor % kTermWidth + 1));
            buffer.AppendByte(aid);
            if (aid != AID_CLEAR && aid != AID_HELP)
            {
                foreach (var field in fields)
                {
                    if (!field.IsInput || read != CMD_READ_INPUT_FIELDS && (field.Format & FFW_MDT) == 0)
                    {
                        continue;
                    }

                    buffer.AppendByte(ORDER_SBA);
                    buffer.AppendByte((byte)(field.Start / kTermWidth + 1));
                    buffer.AppendByte((byte)(field.Start % kTermWidth + 1));
                    int length = field.Length;
                    while (length > 0 && screen[field.Start + length - 1] == 0)
                    {
                        length--;
                    }

                    buffer.Append(screen.AsSpan(field.Start, length));
                }
            }

            SendRecord(OPCODE_PUT_GET, 0, buffer.Span);
        }

        /// <summary>
        /// A record with its header: length, type 0x12A0, reserved, header length 4, flags,
        /// opcode.
        /// </summary>
        private void SendRecord(byte opcode, ushort flags, ReadOnlySpan<byte> data)
        {
            int length = 10 + data.Length;
            var record = new byte[length];
            record[0] = (byte)(length >> 8);
            record[1] = (byte)length;
            record[2] = 0x12;
            record[3] = 0xA0;
            record[6] = 0x04;
            record[7] = (byte)(flags >> 8);
            record[8] = (byte)flags;
            record[9] = opcode;
            data.CopyTo(record.AsSpan(10));
            SendRecord(record);
        }

        #endregion

        #region Display

        /// <summary>
        /// Draws the screen on the terminal: display attributes as blanks that set the style
        /// (0x22 high intensity in bold, 0x27 and 0x2F non-display); the status line shows a
        /// locked keyboard and insert mode when the terminal has a 25th row.
        /// </summary>
        protected override void ScreenUpDate()
        {
            lock (CriticalRegion)
            {
                var text = new StringBuilder("\x1b[0m");
                bool hidden = false;
                for (int p = 0; p < kScreenSize; p++)
                {
                    if (p % kTermWidth == 0)
                    {
                        text.Append($"\x1b[{p / kTermWidth + 1};1H");
                    }

                    byte b = screen[p];
                    if (b >= 0x20 && b <= 0x3F)
                    {
                        hidden = (b & 0x07) == 0x07;
                        text.Append((b & 0x02) != 0 && !hidden ? " \x1b[1m" : " \x1b[22m");
                        continue;
                    }

                    text.Append(hidden ? ' ' : (char)Cp037Screen[b]);
                }

                text.Append("\x1b[0m");
                if (Terminal.Buffer.CellCount.H > kTermRow)
                {
                    text.Append($"\x1b[{kTermRow + 1};1H\x1b[K{(IsKeyboardLock != 0 ? "X SYSTEM" : "")}{(IsInsertMode != 0 ? "  INSERT" : "")}");
                }

                text.Append($"\x1b[{cursor / kTermWidth + 1};{cursor % kTermWidth + 1}H");
                Terminal.ParseData(Encoding.UTF8.GetBytes(text.ToString()));
            }
        }

        #endregion

        #region Telnet options

        /// <summary>
        /// Agrees to send the terminal type and sends it at once (IBM-3179-2).
        /// </summary>
        protected override int TnDoTerminalType()
        {
            envoyerCommandeTelnet(TELNET_WILL, TELNET_TERMINAL_TYPE);
            SendTerminalType("IBM-3179-2");
            return 0;
        }

        protected override int TnWillTerminalType()
        {
            envoyerCommandeTelnet(TELNET_DONT, TELNET_TERMINAL_TYPE);
            return 0;
        }

        /// <summary>
        /// No device name or user is sent: the host names the device itself.
        /// </summary>
        protected override int TnDoNewEnviron()
        {
            envoyerCommandeTelnet(TELNET_DONT, TELNET_NEW_ENVIRON);
            return 0;
        }

        protected override int TnWillNewEnviron()
        {
            envoyerCommandeTelnet(TELNET_WONT, TELNET_NEW_ENVIRON);
            return 0;
        }

        #endregion
    }
}
