using System;
using System.IO;
using System.Text;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// TN3270 session: a 3278 model 2 display (24 x 80) fed by the host's 3270 data stream. Write
    /// commands fill the screen buffer and its fields, read commands send them back; the screen is
    /// drawn on the terminal as text, and the keys typed there edit the unprotected fields or send
    /// an attention key (AID) with the modified fields.
    /// </summary>
    internal class IBM3270 : IBMx2x0
    {
        private const int kScreenSize = kTermRow * kTermWidth;

        // Commands, as the host codes them in a TN3270 record.
        private const byte CMD_W = 0xF1;
        private const byte CMD_EW = 0xF5;
        private const byte CMD_EWA = 0x7E;
        private const byte CMD_RB = 0xF2;
        private const byte CMD_RM = 0xF6;
        private const byte CMD_RMA = 0x6E;
        private const byte CMD_EAU = 0x6F;
        private const byte CMD_WSF = 0xF3;

        // Orders of a write.
        private const byte ORDER_PT = 0x05;
        private const byte ORDER_GE = 0x08;
        private const byte ORDER_SBA = 0x11;
        private const byte ORDER_EUA = 0x12;
        private const byte ORDER_IC = 0x13;
        private const byte ORDER_SF = 0x1D;
        private const byte ORDER_SA = 0x28;
        private const byte ORDER_SFE = 0x29;
        private const byte ORDER_MF = 0x2C;
        private const byte ORDER_RA = 0x3C;

        // Attention identifiers.
        private const byte AID_NONE = 0x60;
        private const byte AID_ENTER = 0x7D;
        private const byte AID_CLEAR = 0x6D;
        private const byte AID_PA1 = 0x6C;
        private const byte AID_PA2 = 0x6E;
        private const byte AID_PA3 = 0x6B;
        private const byte AID_SYSREQ = 0xF0;
        private const byte AID_STRUCTURED_FIELD = 0x88;

        private static readonly byte[] AidPF =
        {
            0xF1, 0xF2, 0xF3, 0xF4, 0xF5, 0xF6, 0xF7, 0xF8, 0xF9, 0x7A, 0x7B, 0x7C,
            0xC1, 0xC2, 0xC3, 0xC4, 0xC5, 0xC6, 0xC7, 0xC8, 0xC9, 0x4A, 0x4B, 0x4C,
        };

        // Field attribute bits.
        private const byte FA_PROTECT = 0x20;
        private const byte FA_NUMERIC = 0x10;
        private const byte FA_DISPLAY_MASK = 0x0C;
        private const byte FA_INTENSIFIED = 0x08;
        private const byte FA_MDT = 0x01;

        private const byte EBCDIC_DUP = 0x1C;
        private const byte EBCDIC_FM = 0x1E;

        /// <summary>
        /// The graphic codes of a 12-bit buffer address, six bits each.
        /// </summary>
        private static readonly byte[] AddressCodes =
        {
            0x40, 0xC1, 0xC2, 0xC3, 0xC4, 0xC5, 0xC6, 0xC7, 0xC8, 0xC9, 0x4A, 0x4B, 0x4C, 0x4D, 0x4E, 0x4F,
            0x50, 0xD1, 0xD2, 0xD3, 0xD4, 0xD5, 0xD6, 0xD7, 0xD8, 0xD9, 0x5A, 0x5B, 0x5C, 0x5D, 0x5E, 0x5F,
            0x60, 0x61, 0xE2, 0xE3, 0xE4, 0xE5, 0xE6, 0xE7, 0xE8, 0xE9, 0x6A, 0x6B, 0x6C, 0x6D, 0x6E, 0x6F,
            0xF0, 0xF1, 0xF2, 0xF3, 0xF4, 0xF5, 0xF6, 0xF7, 0xF8, 0xF9, 0x7A, 0x7B, 0x7C, 0x7D, 0x7E, 0x7F,
        };

        /// <summary>
        /// EBCDIC characters, or the attribute byte where isAttribute is set.
        /// </summary>
        private readonly byte[] screen = new byte[kScreenSize];

        private readonly bool[] isAttribute = new bool[kScreenSize];

        private int cursor;

        private int address;

        private IBMCommun.eTouche3270[] keymap;

        public IBM3270(Terminal pTerminal, Upper pUpper, Stream pStreamTcpIp)
            : base(pTerminal, pUpper, pStreamTcpIp)
        {
            void Set(IBMCommun.eTouche3270 key, Action action) => keyboardActions[(int)key] = action;

            Set(IBMCommun.eTouche3270.ATTN, ActionAttn);
            Set(IBMCommun.eTouche3270.CLEAR, ActionClear);
            Set(IBMCommun.eTouche3270.DELETE, () => DeleteAt(cursor));
            Set(IBMCommun.eTouche3270.DOWN, () => cursor = (cursor + kTermWidth) % kScreenSize);
            Set(IBMCommun.eTouche3270.UP, () => cursor = (cursor + kScreenSize - kTermWidth) % kScreenSize);
            Set(IBMCommun.eTouche3270.LEFT, () => cursor = (cursor + kScreenSize - 1) % kScreenSize);
            Set(IBMCommun.eTouche3270.RIGTH, () => cursor = (cursor + 1) % kScreenSize);
            Set(IBMCommun.eTouche3270.DUP, () => TypeCode(EBCDIC_DUP, true));
            Set(IBMCommun.eTouche3270.FM, () => TypeCode(EBCDIC_FM, false));
            Set(IBMCommun.eTouche3270.ENDF, EndOfField);
            Set(IBMCommun.eTouche3270.ENTER, () => SendAid(AID_ENTER));
            Set(IBMCommun.eTouche3270.ERASEINPUT, ActionErase);
            Set(IBMCommun.eTouche3270.ERASEALLINPUTS, EraseAllInputs);
            Set(IBMCommun.eTouche3270.ERASETOEOF, ActionEraseEOF);
            Set(IBMCommun.eTouche3270.HOME, () => cursor = NextUnprotected(kScreenSize - 1));
            Set(IBMCommun.eTouche3270.INSERT, ActionInsert);
            Set(IBMCommun.eTouche3270.LEFTDELETE, Backspace);
            Set(IBMCommun.eTouche3270.NEWLINE, () => cursor = NextUnprotected((cursor / kTermWidth + 1) * kTermWidth % kScreenSize - 1));
            Set(IBMCommun.eTouche3270.TAB, () => cursor = NextUnprotected(cursor));
            Set(IBMCommun.eTouche3270.BACKTAB, BackTab);
            Set(IBMCommun.eTouche3270.RESET, () => { IsKeyboardLock = 0; IsInsertMode = 0; });
            Set(IBMCommun.eTouche3270.ROLLUP, ActionPF7);
            Set(IBMCommun.eTouche3270.ROLLDOWN, ActionPF8);
            Set(IBMCommun.eTouche3270.SYSREQ, ActionSysReq);
            Set(IBMCommun.eTouche3270.PA1, ActionPA1);
            Set(IBMCommun.eTouche3270.PA2, ActionPA2);
            Set(IBMCommun.eTouche3270.PA3, ActionPA3);
            for (int i = 0; i < AidPF.Length; i++)
            {
                byte aid = AidPF[i];
                Set(IBMCommun.eTouche3270.PF1 + i, () => SendAid(aid));
            }

            StartSession();
        }

        /// <summary>
        /// The keys of the terminal (eToucheMac values) mapped to 3270 keys.
        /// </summary>
        public void PerformKeyboardActionInitialisationUsingKeymap(IBMCommun.eTouche3270[] pKeymap)
        {
            lock (CriticalRegion)
            {
                keymap = pKeymap;
            }
        }

        #region Keys

        /// <summary>
        /// Attention goes out as a telnet interrupt.
        /// </summary>
        public void ActionAttn() => StreamTcpIp.Write(new byte[] { TELNET_IAC, TELNET_IP });

        public void ActionClear()
        {
            lock (CriticalRegion)
            {
                Array.Clear(screen);
                Array.Clear(isAttribute);
                cursor = 0;
                SendAid(AID_CLEAR);
            }
        }

        public void ActionInsert()
        {
            lock (CriticalRegion)
            {
                IsInsertMode = (byte)(IsInsertMode == 0 ? 1 : 0);
                ScreenUpDate();
            }
        }

        /// <summary>
        /// Erases the field the cursor is in.
        /// </summary>
        public void ActionErase()
        {
            lock (CriticalRegion)
            {
                int fa = FieldAttribute(cursor);
                if (!IsProtected(cursor) && fa >= 0)
                {
                    cursor = (fa + 1) % kScreenSize;
                    ActionEraseEOF();
                }
            }
        }

        /// <summary>
        /// Erases from the cursor to the end of its field.
        /// </summary>
        public void ActionEraseEOF()
        {
            lock (CriticalRegion)
            {
                if (IsProtected(cursor))
                {
                    IsBeepNeeded = 1;
                    return;
                }

                for (int p = cursor; !isAttribute[p]; p = (p + 1) % kScreenSize)
                {
                    screen[p] = 0;
                    if (p == (cursor + kScreenSize - 1) % kScreenSize)
                    {
                        break;
                    }
                }

                SetModified(cursor);
                ScreenUpDate();
            }
        }

        public void ActionSysReq() => SendAid(AID_SYSREQ);

        public void ActionPA1() => SendAid(AID_PA1);

        public void ActionPA2() => SendAid(AID_PA2);

        public void ActionPA3() => SendAid(AID_PA3);

        public void ActionPF1() => SendAid(AidPF[0]);

        public void ActionPF2() => SendAid(AidPF[1]);

        public void ActionPF3() => SendAid(AidPF[2]);

        public void ActionPF4() => SendAid(AidPF[3]);

        public void ActionPF5() => SendAid(AidPF[4]);

        public void ActionPF6() => SendAid(AidPF[5]);

        public void ActionPF7() => SendAid(AidPF[6]);

        public void ActionPF8() => SendAid(AidPF[7]);

        public void ActionPF9() => SendAid(AidPF[8]);

        public void ActionPF10() => SendAid(AidPF[9]);

        public void ActionPF11() => SendAid(AidPF[10]);

        public void ActionPF12() => SendAid(AidPF[11]);

        public void ActionPF13() => SendAid(AidPF[12]);

        public void ActionPF14() => SendAid(AidPF[13]);

        public void ActionPF15() => SendAid(AidPF[14]);

        public void ActionPF16() => SendAid(AidPF[15]);

        public void ActionPF17() => SendAid(AidPF[16]);

        public void ActionPF18() => SendAid(AidPF[17]);

        public void ActionPF19() => SendAid(AidPF[18]);

        public void ActionPF20() => SendAid(AidPF[19]);

        public void ActionPF21() => SendAid(AidPF[20]);

        public void ActionPF22() => SendAid(AidPF[21]);

        public void ActionPF23() => SendAid(AidPF[22]);

        public void ActionPF24() => SendAid(AidPF[23]);

        protected override void PerformKey(IBMCommun.eToucheMac key)
        {
            if (keymap != null && (int)key < keymap.Length)
            {
                keyboardActions[(int)keymap[(int)key]]?.Invoke();
            }
        }

        /// <summary>
        /// Types into the unprotected field at the cursor (digits, '.' and '-' only in a numeric
        /// field); the cursor then skips to the next field when it reaches an attribute.
        /// </summary>
        protected override void PerformCharacter(char c)
        {
            int fa = FieldAttribute(cursor);
            if (fa >= 0 && (screen[fa] & FA_NUMERIC) != 0 && !char.IsDigit(c) && c != '.' && c != '-')
            {
                IsBeepNeeded = 1;
                return;
            }

            TypeCode(c < 256 ? Latin1Cp037[c] : Latin1Cp037['?'], false);
        }

        private void TypeCode(byte code, bool tab)
        {
            if (IsKeyboardLock != 0 || IsProtected(cursor))
            {
                IsBeepNeeded = 1;
                return;
            }

            if (IsInsertMode != 0)
            {
                // The field's last position must be free to shift the rest right.
                int end = cursor;
                while (!isAttribute[(end + 1) % kScreenSize] && (end + 1) % kScreenSize != cursor)
                {
                    end = (end + 1) % kScreenSize;
                }

                if (screen[end] != 0 && screen[end] != 0x40)
                {
                    IsBeepNeeded = 1;
                    return;
                }

                for (int p = end; p != cursor; p = (p + kScreenSize - 1) % kScreenSize)
                {
                    screen[p] = screen[(p + kScreenSize - 1) % kScreenSize];
                }
            }

            screen[cursor] = code;
            SetModified(cursor);
            cursor = (cursor + 1) % kScreenSize;
            if (tab || isAttribute[cursor])
            {
                cursor = NextUnprotected(cursor);
            }
        }

        private void Backspace()
        {
            int previous = (cursor + kScreenSize - 1) % kScreenSize;
            if (IsProtected(previous))
            {
                IsBeepNeeded = 1;
                return;
            }

            cursor = previous;
            DeleteAt(cursor);
        }

        /// <summary>
        /// Deletes the character at pos; the rest of its field moves left and ends with a null.
        /// </summary>
        private void DeleteAt(int pos)
        {
            if (IsProtected(pos))
            {
                IsBeepNeeded = 1;
                return;
            }

            int p = pos;
            while (!isAttribute[(p + 1) % kScreenSize] && (p + 1) % kScreenSize != pos)
            {
                screen[p] = screen[(p + 1) % kScreenSize];
                p = (p + 1) % kScreenSize;
            }

            screen[p] = 0;
            SetModified(pos);
        }

        private void EndOfField()
        {
            int fa = FieldAttribute(cursor);
            if (fa < 0 || IsProtected(cursor))
            {
                return;
            }

            int last = (fa + 1) % kScreenSize;
            for (int p = last; !isAttribute[p]; p = (p + 1) % kScreenSize)
            {
                if (screen[p] != 0 && screen[p] != 0x40)
                {
                    last = (p + 1) % kScreenSize;
                }
            }

            cursor = isAttribute[last] ? (last + kScreenSize - 1) % kScreenSize : last;
        }

        private void EraseAllInputs()
        {
            for (int p = 0; p < kScreenSize; p++)
            {
                if (isAttribute[p])
                {
                    screen[p] &= unchecked((byte)~FA_MDT);
                }
                else if (!IsProtected(p))
                {
                    screen[p] = 0;
                }
            }

            cursor = NextUnprotected(kScreenSize - 1);
        }

        private void BackTab()
        {
            // Back to the start of this field, or else of the previous unprotected one.
            int fa = FieldAttribute(cursor);
            int start = (fa + 1) % kScreenSize;
            if (fa >= 0 && !IsProtected(cursor) && cursor != start)
            {
                cursor = start;
                return;
            }

            for (int i = 2; i <= kScreenSize + 1; i++)
            {
                int p = (cursor - i + 2 * kScreenSize) % kScreenSize;
                if (isAttribute[p] && (screen[p] & FA_PROTECT) == 0 && !isAttribute[(p + 1) % kScreenSize])
                {
                    cursor = (p + 1) % kScreenSize;
                    return;
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The attribute position of the field that holds pos, or -1 on an unformatted screen.
        /// </summary>
        private int FieldAttribute(int pos)
        {
            for (int i = 0; i < kScreenSize; i++)
            {
                int p = (pos - i + kScreenSize) % kScreenSize;
                if (isAttribute[p])
                {
                    return p;
                }
            }

            return -1;
        }

        private bool IsProtected(int pos)
        {
            int fa = FieldAttribute(pos);
            return fa == pos || fa >= 0 && (screen[fa] & FA_PROTECT) != 0;
        }

        private void SetModified(int pos)
        {
            int fa = FieldAttribute(pos);
            if (fa >= 0)
            {
                screen[fa] |= FA_MDT;
            }
        }

        /// <summary>
        /// The first position of the next unprotected field after pos (0 when there is none).
        /// </summary>
        private int NextUnprotected(int pos)
        {
            if (FieldAttribute(0) < 0)
            {
                return (pos + 1) % kScreenSize;
            }

            for (int i = 0; i < kScreenSize; i++)
            {
                int p = (pos + i) % kScreenSize;
                if (isAttribute[p] && (screen[p] & FA_PROTECT) == 0 && !isAttribute[(p + 1) % kScreenSize])
                {
                    return (p + 1) % kScreenSize;
                }
            }

            return 0;
        }

        #endregion

        #region Host data stream

        private static int DecodeAddress(byte b1, byte b2)
        {
            // 14-bit binary when the two high bits are clear, else two 6-bit codes.
            int address = (b1 & 0xC0) == 0 ? (b1 & 0x3F) << 8 | b2 : (b1 & 0x3F) << 6 | b2 & 0x3F;
            return address % kScreenSize;
        }

        private static void AppendAddress(WorkBuffer buffer, int address)
        {
            buffer.AppendByte(AddressCodes[address >> 6 & 0x3F]);
            buffer.AppendByte(AddressCodes[address & 0x3F]);
        }

        /// <summary>
        /// One record from the host; SNA-coded commands (0x01 write, 0x05 erase/write, ...) are
        /// taken as their TN3270 codes.
        /// </summary>
        protected override int ParseCommand()
        {
            lock (CriticalRegion)
            {
                ReadOnlySpan<byte> record = mScreenBloc.Span;
                if (record.Length == 0)
                {
                    return 0;
                }

                byte command = record[0] switch
                {
                    0x01 => CMD_W,
                    0x05 => CMD_EW,
                    0x0D => CMD_EWA,
                    0x02 => CMD_RB,
                    0x06 => CMD_RM,
                    0x0E => CMD_RMA,
                    0x0F => CMD_EAU,
                    0x11 => CMD_WSF,
                    _ => record[0],
                };
                switch (command)
                {
                    case CMD_EW:
                    case CMD_EWA:
                        Array.Clear(screen);
                        Array.Clear(isAttribute);
                        cursor = 0;
                        Write(record.Slice(1));
                        break;
                    case CMD_W:
                        Write(record.Slice(1));
                        break;
                    case CMD_RB:
                        SendReadBuffer();
                        break;
                    case CMD_RM:
                    case CMD_RMA:
                        SendRead(AID_NONE);
                        break;
                    case CMD_EAU:
                        EraseAllInputs();
                        break;
                    case CMD_WSF:
                        StructuredFields(record.Slice(1));
                        break;
                }
            }

            return 0;
        }

        private void Write(ReadOnlySpan<byte> data)
        {
            if (data.Length == 0)
            {
                return;
            }

            byte wcc = data[0];
            if ((wcc & 0x01) != 0)
            {
                for (int p = 0; p < kScreenSize; p++)
                {
                    if (isAttribute[p])
                    {
                        screen[p] &= unchecked((byte)~FA_MDT);
                    }
                }
            }

            address = cursor;
            int i = 1;
            while (i < data.Length)
            {
                byte b = data[i++];
                switch (b)
                {
                    case ORDER_SBA when i + 2 <= data.Length:
                        address = DecodeAddress(data[i], data[i + 1]);
                        i += 2;
                        break;
                    case ORDER_SF when i < data.Length:
                        PutAttribute(data[i++]);
                        break;
                    case ORDER_SFE when i < data.Length:
                        // Pairs of attribute type and value; type 0xC0 is the 3270 field attribute.
                        int pairs = data[i++];
                        byte fa = 0;
                        for (int k = 0; k < pairs && i + 2 <= data.Length; k++, i += 2)
                        {
                            if (data[i] == 0xC0)
                            {
                                fa = data[i + 1];
                            }
                        }

                        PutAttribute(fa);
                        break;
                    case ORDER_IC:
                        cursor = address;
                        break;
                    case ORDER_PT:
                        address = NextUnprotected(address);
                        break;
                    case ORDER_RA when i + 3 <= data.Length:
                        int stop = DecodeAddress(data[i], data[i + 1]);
                        byte c = data[i + 2];
                        i += 3;
                        if (c == ORDER_GE && i < data.Length)
                        {
                            c = data[i++];
                        }

                        do
                        {
                            PutCharacter(c);
                        }
                        while (address != stop);
                        break;
                    case ORDER_EUA when i + 2 <= data.Length:
                        int end = DecodeAddress(data[i], data[i + 1]);
                        i += 2;
                        do
                        {
                            if (!IsProtected(address))
                            {
                                screen[address] = 0;
                            }

                            address = (address + 1) % kScreenSize;
                        }
                        while (address != end);
                        break;
                    case ORDER_SA:
                        i += 2;
                        break;
                    case ORDER_MF when i < data.Length:
                        i += 1 + 2 * data[i];
                        break;
                    case ORDER_GE when i < data.Length:
                        PutCharacter(data[i++]);
                        break;
                    default:
                        PutCharacter(b);
                        break;
                }
            }

            if ((wcc & 0x04) != 0)
            {
                IsBeepNeeded = 1;
            }
        }

        private void PutCharacter(byte c)
        {
            screen[address] = c;
            isAttribute[address] = false;
            address = (address + 1) % kScreenSize;
        }

        private void PutAttribute(byte fa)
        {
            screen[address] = fa;
            isAttribute[address] = true;
            address = (address + 1) % kScreenSize;
        }

        /// <summary>
        /// Structured fields (length, id, data); a Read Partition query is answered with a null
        /// query reply, since this display has no features beyond a model 2.
        /// </summary>
        private void StructuredFields(ReadOnlySpan<byte> data)
        {
            while (data.Length >= 3)
            {
                int length = data[0] << 8 | data[1];
                if (length < 3 || length > data.Length)
                {
                    length = data.Length;
                }

                if (data[2] == 0x01 && length >= 5 && (data[4] == 0x02 || data[4] == 0x03))
                {
                    SendRecord(new byte[] { AID_STRUCTURED_FIELD, 0x00, 0x04, 0x81, 0xFF });
                }

                data = data.Slice(length);
            }
        }

        #endregion

        #region Inbound

        /// <summary>
        /// Sends an attention key: Clear, PA keys and SysReq alone, the others with the cursor
        /// and the modified fields. The keyboard stays locked until the host writes again.
        /// </summary>
        private void SendAid(byte aid)
        {
            lock (CriticalRegion)
            {
                if (IsKeyboardLock != 0 && aid != AID_CLEAR && aid != AID_SYSREQ)
                {
                    IsBeepNeeded = 1;
                    return;
                }

                IsKeyboardLock = 1;
                ScreenUpDate();
                SendRead(aid);
            }
        }

        private void SendRead(byte aid)
        {
            var buffer = new WorkBuffer(256);
            buffer.AppendByte(aid);
            if (aid != AID_CLEAR && aid != AID_PA1 && aid != AID_PA2 && aid != AID_PA3 && aid != AID_SYSREQ)
            {
                AppendAddress(buffer, cursor);
                if (FieldAttribute(0) < 0)
                {
                    // Unformatted: the whole screen, nulls left out.
                    foreach (byte b in screen)
                    {
                        if (b != 0)
                        {
                            buffer.AppendByte(b);
                        }
                    }
                }
                else
                {
                    for (int fa = 0; fa < kScreenSize; fa++)
                    {
                        if (!isAttribute[fa] || (screen[fa] & FA_MDT) == 0)
                        {
                            continue;
                        }

                        int p = (fa + 1) % kScreenSize;
                        buffer.AppendByte(ORDER_SBA);
                        AppendAddress(buffer, p);
                        for (; !isAttribute[p]; p = (p + 1) % kScreenSize)
                        {
                            if (screen[p] != 0)
                            {
                                buffer.AppendByte(screen[p]);
                            }
                        }
                    }
                }
            }

            SendRecord(buffer.Span);
        }

        private void SendReadBuffer()
        {
            var buffer = new WorkBuffer(kScreenSize + 64);
            buffer.AppendByte(AID_NONE);
            AppendAddress(buffer, cursor);
            for (int p = 0; p < kScreenSize; p++)
            {
                if (isAttribute[p])
                {
                    buffer.AppendByte(ORDER_SF);
                }

                buffer.AppendByte(screen[p]);
            }

            SendRecord(buffer.Span);
        }

        #endregion

        #region Display

        /// <summary>
        /// Draws the screen on the terminal: attributes as blanks, intensified fields in bold,
        /// non-display fields blank; the status line (25th row) shows a locked keyboard and
        /// insert mode when the terminal has that row.
        /// </summary>
        protected override void ScreenUpDate()
        {
            lock (CriticalRegion)
            {
                var text = new StringBuilder("\x1b[0m");
                int start = FieldAttribute(kScreenSize - 1);
                byte attribute = start >= 0 ? screen[start] : (byte)0;
                for (int p = 0; p < kScreenSize; p++)
                {
                    if (p % kTermWidth == 0)
                    {
                        text.Append($"\x1b[{p / kTermWidth + 1};1H");
                    }

                    if (isAttribute[p])
                    {
                        attribute = screen[p];
                        text.Append((attribute & FA_DISPLAY_MASK) == FA_INTENSIFIED ? " \x1b[1m" : " \x1b[22m");
                        continue;
                    }

                    text.Append((attribute & FA_DISPLAY_MASK) == FA_DISPLAY_MASK ? ' ' : (char)Cp037Screen[screen[p]]);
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
        /// Agrees to send the terminal type and sends it at once (IBM-3278-2).
        /// </summary>
        protected override int TnDoTerminalType()
        {
            envoyerCommandeTelnet(TELNET_WILL, TELNET_TERMINAL_TYPE);
            SendTerminalType("IBM-3278-2");
            return 0;
        }

        protected override int TnWillTerminalType()
        {
            envoyerCommandeTelnet(TELNET_DONT, TELNET_TERMINAL_TYPE);
            return 0;
        }

        /// <summary>
        /// A 3270 session has no environment to send.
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
