/*
 * Runs a record-oriented Telnet session between a host stream and an attached Terminal, and leaves
 * the contents of each record to subclasses. StartSession starts two loops. A long-running task
 * calls TelnetMEF, which reads the host stream, answers DO and WILL negotiations and strips the
 * IAC framing into mScreenBloc; at each IAC EOR it lets the subclass's ParseCommand and
 * ScreenUpDate consume that record. Keys typed on the Terminal come back through a pipe. They are
 * decoded from UTF-8, turned into eToucheMac keys by ParseKeys with the static fnMap, and handed
 * to the subclass under the CriticalRegion lock. Subclasses answer with SendRecord or
 * SendTerminalType, which write IAC-framed blocks to the same host stream.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.IO.Pipelines;
using System.Buffers;
using System.Reflection.PortableExecutable;
using SkiaSharp;
using Avalonia.Controls;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Numerics;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Subclasses supply ParseCommand, ScreenUpDate, the four Tn negotiation hooks, PerformKey and
    /// PerformCharacter. This base class owns the streams, the Telnet state machine and both
    /// session loops. The constructor only stores its arguments, so no host data or keys flow until
    /// StartSession has been called.
    /// </summary>
    internal abstract class IBMx2x0
    {
        // const de 2x0
        public readonly byte[] Cp037Latin1 = {
      0,  1,  2,  3,156,  9,134,127,151,141,142, 11, 12, 13, 14, 15,
     16, 17, 18, 19,157,133,  8,135, 24, 25,146,143, 28, 29, 30, 31,
     128,129,130, 131, 132, 10, 23,27, 136,137,138,139,140,  5,  6,  7,
     144,145, 22,147,148,149,150,  4,152,153,154,155, 20, 21,158, 26,
      32,160,226,228,224,225,227,229,231,241,162, 46, 60, 40, 43,124,
      38,233,234,235,232,237,238,239,236,223, 33, 36, 42, 41, 59,172,
      45, 47,194,196,192,193,195,197,199,209,166, 44, 37, 95, 62,63,
     248,201,202,203,200,205,206,207,204, 96,58, 35, 64, 39, 61, 34,
     216, 97, 98, 99,100,101,102,103,104,105,171,187,240,253,254,177,
     176,106,107,108,109,110,111,112,113,114,170,186,230,184,198,164,
     181,126,115,116,117,118,119,120,121,122,161,191,208,221,222,174,
     94,163, 165,183,169,167,182,188,189,190, 91, 93,175,168,180,215,
     123, 65, 66, 67, 68, 69, 70, 71, 72, 73,173,244,246,242,243,245,
     125, 74, 75, 76, 77, 78, 79, 80, 81, 82,185,251,252,249,250,255,
      92,247, 83, 84, 85, 86, 87, 88, 89, 90,178,212,214,210,211,213,
      48, 49, 50, 51, 52, 53, 54, 55, 56, 57,179,219,220,217,218,159,
     };

        /// <summary>
        /// Same 256-entry, byte-indexed shape as the table above, so any byte value is a valid
        /// index.
        /// </summary>
        public readonly byte[] Latin1Cp037 = {
      0,  1,  2,  3, 55, 45, 46, 47, 22,  5, 37, 11, 12, 13, 14, 15,
     16, 17, 18, 19, 60, 61, 50, 38, 24, 25, 63, 39, 28, 29, 30, 31,
     64, 90,127,123, 91,108, 80,125, 77, 93, 92, 78,107, 96, 75, 97,
    240,241,242,243,244,245,246,247,248,249,122, 94, 76,126,110,111,
    124,193,194,195,196,197,198,199,200,201,209,210,211,212,213,214,
    215,216,217,226,227,228,229,230,231,232,233,186,224,187,176,109,
    121,129,130,131,132,133,134,135,136,137,145,146,147,148,149,150,
    151,152,153,162,163,164,165,166,167,168,169,192, 79,208,161,  7,
     32, 33, 34, 35, 36, 21,  6, 23, 40, 41, 42, 43, 44,  9, 10, 27,
     48, 49, 26, 51, 52, 53, 54,  8, 56, 57, 58, 59,  4, 20, 62,255,
     65,170, 74,177,159,178,106,181,189,180,154,138, 95,202,175,188,
    144,143,234,250,190,160,182,179,157,218,155,139,183,184,185,171,
    100,101, 98,102, 99,103,158,104,116,113,114,115,120,117,118,119,
    172,105,237,238,235,239,236,191,128,253,254,251,252,173,174, 89,
     68, 69, 66, 70, 67, 71,156, 72, 84, 81, 82, 83, 88, 85, 86, 87,
    140, 73,205,206,203,207,204,225,112,221,222,219,220,141,142,223
    };

        /// <summary>
        /// Also 256 entries indexed by a byte; its first 64 entries and its last one hold 32, and
        /// every other entry equals the entry at the same index in Cp037Latin1.
        /// </summary>
        public readonly byte[] Cp037Screen = {
      32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32,
      32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32,
      32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32,
      32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32,
      32,160,226,228,224,225,227,229,231,241,162, 46, 60, 40, 43,124,
      38,233,234,235,232,237,238,239,236,223, 33, 36, 42, 41, 59,172,
      45, 47,194,196,192,193,195,197,199,209,166, 44, 37, 95, 62,63,
     248,201,202,203,200,205,206,207,204, 96,58, 35, 64, 39, 61, 34,
     216, 97, 98, 99,100,101,102,103,104,105,171,187,240,253,254,177,
     176,106,107,108,109,110,111,112,113,114,170,186,230,184,198,164,
     181,126,115,116,117,118,119,120,121,122,161,191,208,221,222,174,
     94,163, 165,183,169,167,182,188,189,190, 91, 93,175,168,180,215,
     123, 65, 66, 67, 68, 69, 70, 71, 72, 73,173,244,246,242,243,245,
     125, 74, 75, 76, 77, 78, 79, 80, 81, 82,185,251,252,249,250,255,
      92,247, 83, 84, 85, 86, 87, 88, 89, 90,178,212,214,210,211,213,
      48, 49, 50, 51, 52, 53, 54, 55, 56, 57,179,219,220,217,218, 32,
     };

        protected const int kBufferSize = 4096;
        /// <summary>
        /// With kTermWidth these give the subclasses a 24 × 80 screen, that is 1920 cells.
        /// </summary>
        protected const int kTermRow = 24;
        protected const int kTermWidth = 80;

        /// <summary>
        /// KeyboardLoopAsync holds this lock while it runs ParseKeys, ScreenUpDate and the beep, so
        /// one batch of keys is applied and drawn as a unit; it is public so code outside the class
        /// can take the same lock.
        /// </summary>
        public readonly object CriticalRegion = new object();

        /// <summary>
        /// Largest single read from the host. A longer record is not a problem: mScreenBloc keeps
        /// accumulating across TelnetMEF calls until IAC EOR arrives.
        /// </summary>
        private const int kTelnetBufferSize = 2048;

        /// <summary>
        /// Telnet parser state, kept between reads so that a command split across two reads is
        /// finished on the next one. It holds cMefData (0) or cMefSbIac (7) from eTelnetMEF, or
        /// else the command byte itself (255 for IAC, 253 DO, 254 DONT, 250 SB, 251 WILL, 252
        /// WONT), and those values never overlap.
        /// </summary>
        private byte mMEFTelnet = 0;

        /// <summary>
        /// Reused by every Recevoir call; only the first l bytes returned by that read are
        /// meaningful.
        /// </summary>
        private readonly byte[] mBufferTelnet = new byte[kTelnetBufferSize];

        /// <summary>
        /// Collects the data bytes of the current host record, with the Telnet framing removed,
        /// from one IAC EOR to the next; it is emptied right after ParseCommand.
        /// </summary>
        protected readonly WorkBuffer mScreenBloc = new WorkBuffer(100);

        /// <summary>
        /// Stays null until StartSession creates it, and both ReceiveLoop and KeyboardLoopAsync
        /// dereference it, so neither may run before StartSession.
        /// </summary>
        protected System.IO.Pipelines.Pipe StreamingPipe;

        /// <summary>
        /// Starts as Stream.Null, which discards writes, until StartSession replaces it with the
        /// pipe's write end.
        /// </summary>
        protected Stream StreamVt100 = Stream.Null;

        /// <summary>
        /// The one host connection: Recevoir reads from it with a blocking Read, and
        /// envoyerCommandeTelnet and envoyerBlocTelnet write to it synchronously.
        /// </summary>
        protected Stream StreamTcpIp;

        // orign pTerminal->HWND hVisionTerm
        protected Terminal Terminal;

        /// <summary>
        /// Receives log lines, exceptions and the Connected/Disconnected notices; negotiation
        /// logging only happens when its VerboseLevel is above 1.
        /// </summary>
        protected Upper Upper;

        /// <summary>
        /// The flag bytes below use 0 for off and any other value for on.
        /// </summary>
        public byte IsInsertMode;

        /// <summary>
        /// Cleared to 0 after every complete host record (IAC EOR).
        /// </summary>
        public byte IsKeyboardLock;

        /// <summary>
        /// Checked after each host record and after each batch of keys: when nonzero, Bip sends a
        /// bell to the terminal and the flag goes back to 0.
        /// </summary>
        public byte IsBeepNeeded;

        /// <summary>
        /// Set to 1 by ReceiveLoop when the session ends. Both loops test it only between
        /// iterations, so a Read already blocked on the host is not interrupted by setting it.
        /// </summary>
        public byte mQuit;

        /// <summary>
        /// perform each command/touch
        /// </summary>
        protected readonly Action[] keyboardActions;

        // Telnet commands and option (we don't use all)
        public const int TELNET_IAC = 255; /* interpret as command: */
        public const int TELNET_DO = 253; /* you are to use option */
        public const int TELNET_DONT = 254; /* you are not to use option */
        public const int TELNET_WILL = 251; /* I will use option */
        public const int TELNET_WONT = 252; /* I won't use option */
        public const int TELNET_SB = 250; /* interpret as subnegotiation */
        public const int TELNET_GA = 249; /* you may reverse the line */
        public const int TELNET_EL = 248; /* erase the current line */
        public const int TELNET_EC = 247; /* erase the current character */
        public const int TELNET_AYT = 246; /* are you there */
        public const int TELNET_AO = 245; /* abort output--but let prog finish */
        public const int TELNET_IP = 244; /* interrupt process--permanently */
        public const int TELNET_BREAK = 243; /* break */
        public const int TELNET_DM = 242; /* data mark--for connect. cleaning */
        public const int TELNET_NOP = 241; /* nop */
        public const int TELNET_SE = 240; /* end sub negotiation */
        /// <summary>
        /// This is the end-of-record command byte (239) that closes a host record; TELNET_EOR_
        /// (0x19) is the EOR option number used in DO/WILL negotiation, and the two must not be
        /// swapped.
        /// </summary>
        public const int TELNET_EOR = 239; /* end of record (transparent mode) */
        public const int TELNET_SUSP = 237; /* suspend process */
        public const int TELNET_EOF = 236; /* end of file: EOF is already used... */

        public const int TELNET_DATA = 0x00;

        /// <summary>
        /// TELNET_IS has the value 0, the same as TELNET_BIN_TRANSMIT and TELNET_DATA, so a case
        /// TELNET_IS in the option switches below matches option 0.
        /// </summary>
        public const int TELNET_IS = 0x00;
        public const int TELNET_SEND = 0x01;
        public const int TELNET_REPLY = 0x02;
        public const int TELNET_NAME = 0x03;

        /* 0 33*/  public const int TELNET_BIN_TRANSMIT = 0x00; // rfc856 Binary Transmission
        /* 1 29*/  public const int TELNET_ECHO = 0x01; // rfc857 Echo
        /* 2 13*/  public const int TELNET_RECONNECTION = 0x02; ////?
                                                              /* 3  9?*/  public const int TELNET_SUPRESSGOAHEAD = 0x03;  // SUPRESS GOAHEAD prefered 3
        /* 4  5?*/  public const int TELNET_WTF0 = 0x04;
        /* 5  5?*/  public const int TELNET_STATUS = 0x05; // rfc859 STATUS prefered by Ditoc5 but denied by others
        /* 6  9?*/  public const int TELNET_TIMEMARK = 0x06; // rfc860 Timing Mark
        /* 7  1 */   public const int TELNET_WTF1 = 0x07;
        /* 8  5?*/  public const int TELNET_OutputLineWidth = 0x08;
        /* 9  5?*/  public const int TELNET_OutputPageSize = 0x09;
        /*10 1 */   public const int TELNET_WTF2 = 0x0a;
        /*11 1 */   public const int TELNET_WTF3 = 0x0b;
        /*12 1 */   public const int TELNET_WTF4 = 0x0c;
        /*13 1 */   public const int TELNET_WTF5 = 0x0d;
        /*14 1 */   public const int TELNET_WTF6 = 0x0e;
        /*15 1 */   public const int TELNET_WTF7 = 0x0f;
        /*16 1 */   public const int TELNET_WTF8 = 0x10;
        /*17 9?*/  public const int TELNET_Xtnd_ASCII = 0x11; // Extended ASCII
        /*18 9?*/  public const int TELNET_LOGOUT = 0x12; // not seen or time needed to log in 
        /*19 21*/  public const int TELNET_BYTYMACRO = 0x13; // Byte Macro
        /*20 9?*/  public const int TELNET_DATAENTRYTERM = 0x14; // DATA ENTRY TERMINAL
        /*21 9?*/  public const int TELNET_SUPDUP = 0x15; // SUPDUP
        /*22 9?*/  public const int TELNET_SUPDUP_OUTPUT = 0x16; /////
        /*23 9?*/  public const int TELNET_SEND_LOCATION = 0x17; // SEND-LOCATION
        /*24  29*/ public const int TELNET_TERMINAL_TYPE = 0x18; // TERMINAL-TYPE prefered 3
        /*25 11*/  public const int TELNET_EOR_ = 0x19; // EOR  prefered 9
        /*26 9?*/  public const int TELNET_TACACS = 0x1a; // TACACS UID
        /*27 9?*/  public const int TELNET_OUPUT_MARKIMG = 0x1b; // OUTPUTMARKIMGING
        /*28 9?*/  public const int TELNET_TERM_LOC_NUMBER = 0x1c; // TERMINAL-LOCATION-NUMBER 
        /*29 9?*/  public const int TELNET_Telnet3270Regime = 0x1d; // Telnet3270Regime
        /*30 9?*/  public const int TELNET_X3PAD = 0x1e; // X.3 PAD
        /*31 9?*/  public const int TELNET_WINSIZE = 0x1f; // NAWS Windows Size
        /*32 9?*/  public const int TELNET_TERMSPEED = 0x20; /// TERMINAL-SPEED
        /*33 9?*/  public const int TELNET_REMOTEFLOWCNTL = 0x21; // REMOTE-FLOW-CONTROL 	[RFC1080]
        /*34 5?*/  public const int TELNET_LINE_MODE = 0x22;
        /*35 9?*/  public const int TELNET_XDIPSLOC = 0x23; // X DISPLAY LOCATION 	RFC1096
        /* 36 9?*/ public const int TELNET_NEW_ENVIRON = 0x27; //  NEW-ENVIRON  	RFC1572
        /* 37 9?*/ public const int TELNET_TN3270E = 0x28; //  TN3270E  	RFC2355
        /* 38 9?*/ public const int TELNET_XTND_OPT_LIST = 0xff; // EXTENDED-OPTIONS-LIST

        /// <summary>
        /// Stores the Terminal, the Upper callbacks and the host stream; it neither reads nor
        /// writes anything.
        /// </summary>
        protected IBMx2x0(Terminal pTerminal, Upper pUpper, Stream pStreamTcpIp)
        {
            this.StreamTcpIp = pStreamTcpIp;
            this.Terminal = pTerminal;
            this.Upper = pUpper;

            // All 130 slots start null; nothing in this class fills or calls them.
            this.keyboardActions = new Action[130];
        }

        /// <summary>
        /// Builds the lookup from the parameter text of a VT "ESC [ params ~" sequence to a key: a
        /// bare number, or a number followed by ";2" (Shift), ";3" (Option) or ";5" (Control).
        /// </summary>
        static Dictionary<string, IBMCommun.eToucheMac > BuildFnMap()
        {
            var d = new Dictionary<string, IBMCommun.eToucheMac>();

            // F1–F24
            var funcs = new int[] { 11, 12, 13, 14, 15, 17, 18, 19,
                20, 21, 23, 24, 25, 26,
                28, 29, 31,
                32, 33, 34,
                          36, 37, 38, 39};

            // funcs holds 24 parameter numbers in order, and index i stands for function key i +
            // 1.
            for (int i = 0; i < funcs.Length; i++)
            {
                var basePid = funcs[i];
                var f = i + 1;

                // Worked example: i = 0 gives basePid 11, so "11" maps to F1 and "11;2" to
                // F1Shift. i = 8 gives basePid 20, so "20" maps to F9 and "20;2" to ShiftF9. The
                // last entry, basePid 39, gives F24.
                d[$"{basePid}"] = Enum.Parse<IBMCommun.eToucheMac>($"F{f}");
                // eToucheMac names F1 to F8 with the modifier after the key (F1Shift), F9 up
                // with it before (ShiftF9).
                d[$"{basePid};2"] = Enum.Parse<IBMCommun.eToucheMac>(f <= 8 ? $"F{f}Shift" : $"ShiftF{f}");
                d[$"{basePid};3"] = Enum.Parse<IBMCommun.eToucheMac>(f <= 8 ? $"F{f}Option" : $"OptionF{f}");
                // Control (";5") gets the same Option key as ";3", so the two modifiers cannot be
                // told apart for function keys.
                d[$"{basePid};5"] = Enum.Parse<IBMCommun.eToucheMac>(f <= 8 ? $"F{f}Option" : $"OptionF{f}");
            }


            // Nav/editing
            d["1"] = IBMCommun.eToucheMac.Home;
            d["2"] = IBMCommun.eToucheMac.Insert;
            d["3"] = IBMCommun.eToucheMac.Delete;
            d["3;2"] = IBMCommun.eToucheMac.DeleteShift;
            d["3;3"] = IBMCommun.eToucheMac.DeleteOption;
            d["3;5"] = IBMCommun.eToucheMac.DeleteControl;
            // ";7" on Delete gives the same key as ";3".
            d["3;7"] = IBMCommun.eToucheMac.DeleteOption;

            d["5"] = IBMCommun.eToucheMac.PageUp;    // PageUp
            d["6"] = IBMCommun.eToucheMac.PageDown;  // PageDown
            // "1" and "7" both map to Home; "4" has no entry, so ParseKeys ignores "ESC [ 4 ~".
            d["7"] = IBMCommun.eToucheMac.Home;      // typical Home
            d["8"] = IBMCommun.eToucheMac.End;      // typical End

            return d;
        }

        /// <summary>
        /// Built once, in the static initializer. If Enum.Parse meets a name that eToucheMac lacks,
        /// it throws there, and the first use of this class then fails with a
        /// TypeInitializationException.
        /// </summary>
        protected static readonly Dictionary<string, IBMCommun.eToucheMac> fnMap = BuildFnMap();

        // from the stream, try to understand commands
        protected abstract int ParseCommand();

        // display the crt screen
        protected abstract void ScreenUpDate();

        // is not important
        protected abstract int TnDoNewEnviron();

        /// <summary>
        /// Abstract hooks for option negotiation. Their int results are ignored by the callers in
        /// this class.
        /// </summary>
        protected abstract int TnWillNewEnviron();

        /// <summary>
        /// Called by PerformTelnetDoOption when the host sends DO TERMINAL-TYPE; any reply has to
        /// be sent by the subclass.
        /// </summary>
        protected abstract int TnDoTerminalType();

        /// <summary>
        /// Called by PerformTelnetWillOption when the host sends WILL TERMINAL-TYPE; any reply has
        /// to be sent by the subclass.
        /// </summary>
        protected abstract int TnWillTerminalType();


        /// <summary>
        /// Tests ASCII letters only, so bytes above 127, accented Latin-1 letters among them,
        /// return false.
        /// </summary>
        protected static bool IsByteAlpha(byte c)
        {
            return ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'));
        }

        protected static bool IsByteNumeric(byte c)
        {
            return (c >= '0' && c <= '9');
        }

        /// <summary>
        /// The exact negation of IsByteNumeric.
        /// </summary>
        protected static bool IsByteNotNumeric(byte c)
        {
            return (c < '0' || c > '9');
        }

        /// <summary>
        /// Feeds a single BEL (7) to the Terminal as if it were host output; it does not write to
        /// the host stream.
        /// </summary>
        protected void Bip()
        {
            this.Terminal.ParseData(Encoding.Latin1.GetBytes("\a"));
        }

        /// <summary>
        /// Times two routines and prints their average cost in microseconds, then how many times
        /// faster the quicker one is.
        /// </summary>
        protected static void ComparerPerformances(Action routineA, Action routineB, int iterations = 1000)
        {
            // Échauffement JIT
            routineA();
            // One call of each runs before timing so that JIT compilation is not counted in the
            // first measured iteration.
            routineB();

            // --- Mesure Routine A (Temps Total) ---
            long totalTicksA = 0;

            for (int i = 0; i < iterations; i++)
            {
                var sw = Stopwatch.StartNew();
                routineA();
                sw.Stop();
                totalTicksA += sw.ElapsedTicks; // Somme des temps bruts
            }

            // Calcul du temps moyen en secondes réelles (Ticks / TicksPerSecond)
            double avgA = ((double)totalTicksA / iterations) / Stopwatch.Frequency;

            // --- Mesure Routine B (Temps Total) ---
            long totalTicksB = 0;

            for (int i = 0; i < iterations; i++)
            {
                var sw = Stopwatch.StartNew();
                routineB();
                sw.Stop();
                totalTicksB += sw.ElapsedTicks;
            }

            // Average seconds per call = total ticks / iterations / Stopwatch.Frequency; for
            // example, 5000 ticks over 1000 calls at 10,000,000 ticks per second gives 5e-7 s,
            // printed as 0.5 μs.
            double avgB = ((double)totalTicksB / iterations) / Stopwatch.Frequency;

            // --- Résultats ---
            Console.WriteLine($"RoutineA - Temps moyen : {avgA * 1_000_000} μs");
            Console.WriteLine($"RoutineB - Temps moyen : {avgB * 1_000_000} μs");

            // Guards the division. If avgA is 2 μs and avgB is 1 μs the ratio is 2, and RoutineB
            // is reported 2.00 times faster; a ratio of 0.5 reports RoutineA 2.00 times faster.
            if (avgB != 0)
            {
                double ratio = avgA / avgB;
                if (ratio > 1)
                    Console.WriteLine($"RoutineB est {ratio:F2} fois plus rapide que RoutineA.");
                else
                    Console.WriteLine($"RoutineA est {(1 / ratio):F2} fois plus rapide que RoutineB.");
            }
            else
            {
                Console.WriteLine("RoutineB a un temps d'exécution nul ou négligeable.");
            }
        }

        /// <summary>
        /// Blocks until the host sends something, then returns the number of bytes read (at most
        /// 2048); a return of 0 means the stream has ended.
        /// </summary>
        private int Recevoir()
        {
            return StreamTcpIp.Read(mBufferTelnet, 0, mBufferTelnet.Length);
        }

        /// <summary>
        /// Writes the three-byte negotiation reply IAC, command, option in one write.
        /// </summary>
        public void envoyerCommandeTelnet(byte pCommande, byte pOption)
        {
            // The int constants can go into a byte array because they are compile-time constants
            // within 0 to 255.
            byte[] lBufEnvoyer = new byte[] { TELNET_IAC, pCommande, pOption };
            StreamTcpIp.Write(lBufEnvoyer, 0, lBufEnvoyer.Length);
        }

        public void envoyerBlocTelnet(WorkBuffer pBloc)
        {
            // Copies the block's bytes to a new array and writes them in one synchronous call.
            StreamTcpIp.Write(pBloc.Span.ToArray(), 0, pBloc.Span.Length);
        }

        /// <summary>
        /// Only cMefData and cMefSbIac are stored in mMEFTelnet; the other states are held as the
        /// Telnet command byte itself (see mMEFTelnet).
        /// </summary>
        private enum eTelnetMEF
        {
            cMefData = 0,    /* normal data byte */
            cMefIAC,          /* just read an TELNET_IAC */
            cMefWill,         /* Recu if option si device WILL have the option */
            cMefWont,         /* Recu if option si device WON'T have the option */
            cMefDo,           /* Recu if option si device DO have the option */
            cMefDont,         /* Recu if option si device DON'T have the option */
            cMefSB,           /* just interpreted as start of subnegotiation */
            cMefSbIac         /* just read TELNET_IAC while in cMefSB */
        };

        // A lot of things depends of what the server tell us and protocol option economisations
        private void PerformTelnetDoOption(byte option)
        {
            // Answers a host DO: it accepts TERMINAL-TYPE through the subclass hook, and EOR,
            // option 0 and TIMEMARK with WILL; every other option is refused with WONT.
            switch (option)
            {
                case TELNET_TERMINAL_TYPE:
                    // Unlike the cases below, nothing is sent here; any WILL or subnegotiation
                    // that the log lines mention has to come from the subclass.
                    TnDoTerminalType();

                    
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. DO TERMINAL-TYPE");
                        Upper.LogVerbose("IBMTN - Snd. WILL TERMINAL-TYPE");
                        Upper.LogVerbose("IBMTN - Snd. SB TERMINAL-TYPE xxxxx");
                    }
                    
                    break;

                case TELNET_EOR_:
                    envoyerCommandeTelnet(TELNET_WILL, TELNET_EOR_);
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. DO EOR");
                        Upper.LogVerbose("IBMTN - Snd. WILL EOR");
                    }
                   
                    break;

                // Because TELNET_IS is 0, this case answers DO for option 0 (binary transmission)
                // with WILL 0.
                case TELNET_IS:
                    envoyerCommandeTelnet(TELNET_WILL, TELNET_IS);
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. DO IS");
                        Upper.LogVerbose("IBMTN - Snd. WILL IS");
                    }
                   
                    break;
                case TELNET_TIMEMARK:
                    envoyerCommandeTelnet(TELNET_WILL, TELNET_TIMEMARK);
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. DO TIMEMARK");
                        Upper.LogVerbose("IBMTN - Snd. WILL TIMEMARK");
                    }
                    
                    break;

                default:
                    if (Upper.VerboseLevel > 1)
                    {
                        if (option == TELNET_TN3270E)
                        {
                            Upper.LogVerbose("TN Rcv. DO TN3270E\r\n");
                            Upper.LogVerbose("TN Snd. WONT TN3270E\r\n");
                        }
                        else
                        {
                            Upper.LogVerbose($"IBMTN - Rcv. DO, unknow option: {option}");
                            Upper.LogVerbose("TN Snd. WONT unknow\r\n");
                        }
                        
                    }
                    // Each DO this class does not handle, TN3270E among them, is refused, whatever
                    // the verbose level.
                    envoyerCommandeTelnet(TELNET_WONT, option);
                    break;

            }
        }

        private void PerformTelnetWillOption(byte option)
        {
            // Mirror of PerformTelnetDoOption for a host WILL: it accepts with DO or through the
            // subclass hooks, and refuses everything else with DONT.
            switch (option)
            {
                case TELNET_NEW_ENVIRON:
                    // A WILL NEW-ENVIRON goes to TnDoNewEnviron, and no DO or DONT is sent from
                    // here.
                    TnDoNewEnviron();
                    break;
                case TELNET_TERMINAL_TYPE:
                    TnWillTerminalType();
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. WILL TERMINAL-TYPE");
                        Upper.LogVerbose("IBMTN - Snd. DO TERMINAL-TYPE");
                        Upper.LogVerbose("IBMTN - Snd. SB TERMINAL-TYPE xxxxx");
                    }
                    
                    break;
                case TELNET_EOR_:
                    envoyerCommandeTelnet(TELNET_DO, TELNET_EOR_);
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. WILL EOR");
                        Upper.LogVerbose("IBMTN - Snd. DO EOR");
                    }
                   
                    break;
                case TELNET_IS:
                    // Option 0 again, through the shared value of TELNET_IS.
                    envoyerCommandeTelnet(TELNET_DO, TELNET_IS);
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. WILL IS");
                        Upper.LogVerbose("IBMTN - Snd. DO IS");
                    }
                    
                    break;
                case TELNET_TIMEMARK:
                    envoyerCommandeTelnet(TELNET_DO, TELNET_TIMEMARK);
                    if (Upper.VerboseLevel > 1)
                    {
                        Upper.LogVerbose("IBMTN - Rcv. DO TIMEMARK");
                        Upper.LogVerbose("IBMTN - Snd. DO TIMEMARK");
                    }
                   
                    break;

                default:
                    // The refusal is sent before logging, so it goes out whatever the verbose
                    // level.
                    envoyerCommandeTelnet(TELNET_DONT, option);
                    if (Upper.VerboseLevel > 1)
                    {
                        if (option == TELNET_TN3270E)
                        {
                            Upper.LogVerbose("TN Rcv. WILL TN3270E\r\n");
                            Upper.LogVerbose("TN Snd. DONT TN3270E\r\n");
                        }
                        else
                        {
                            Upper.LogVerbose($"IBMTN - Rcv. DO, unknow option: {option}");
                        }
                        
                    }

                    break;
            }
        }

        // From the server stream;0 = success, -1 when the server closed it
        public int TelnetMEF()
        {
            // Performs one read and runs every byte through the state machine. Example: with the
            // state at data, the bytes 41 FF FF 42 FF EF append 41, then the doubled FF appends
            // one FF, 42 is appended, and FF EF ends the record, so ParseCommand sees 41 FF 42.
            // Exceptions from the read are not caught here.
            var l = Recevoir();
            if (0 < l)
            {
                for (var i = 0; i < l; i++)
                {
                    var bc = mBufferTelnet[i];

                    // Plain data: any byte other than IAC belongs to the current record.
                    if (mMEFTelnet == (int)eTelnetMEF.cMefData)
                    {
                        if (TELNET_IAC == bc)
                        {
                            // The state becomes the IAC byte itself, 255, not eTelnetMEF.cMefIAC.
                            mMEFTelnet = TELNET_IAC;

                            if (Upper.VerboseLevel > 1)
                            {
                                Upper.LogVerbose("IBMTN - Rcv. IAC");
                            }
                        }
                        else
                        {
                            // mBufferTelnet data is inserted in the mScreenBloc to parse each command
                            mScreenBloc.AppendByte(bc);
                        }
                    }
                    else if (TELNET_IAC == mMEFTelnet)
                    {
                        // IAC IAC is an escaped data byte 255. It is appended once, and the state
                        // returns to data.
                        if (TELNET_IAC == bc)
                        {
                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                            mScreenBloc.AppendByte(bc);
                        }
                        else if (TELNET_DO == bc)
                        {
                            mMEFTelnet = TELNET_DO;
                        }
                        else if (TELNET_DONT == bc)
                        {
                            mMEFTelnet = TELNET_DONT;
                        }
                        else if (TELNET_SB == bc)
                        {
                            mMEFTelnet = TELNET_SB;
                        }
                        else if (TELNET_SE == bc)
                        {
                            // A stray IAC SE outside a subnegotiation is dropped.
                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                        }
                        else if (TELNET_WILL == bc)
                        {
                            mMEFTelnet = TELNET_WILL;
                        }
                        else if (TELNET_WONT == bc)
                        {
                            mMEFTelnet = TELNET_WONT;
                        }
                        else if (TELNET_EOR == bc)
                        {
                            // End of record: the subclass parses mScreenBloc, then the block is
                            // emptied so the next record starts clean. The keyboard is unlocked
                            // before ScreenUpDate so the redraw shows it unlocked. This runs on
                            // the receive thread without taking CriticalRegion.
                            ParseCommand();
                            mScreenBloc.Delete(0, mScreenBloc.Size);
                            IsKeyboardLock = 0;
                            ScreenUpDate();

                            if (0 != IsBeepNeeded)
                            {
                                Bip();
                                IsBeepNeeded = 0;
                            }

                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                        }
                        else
                        {
                            // Other two-byte commands (NOP, GA, AYT and the rest) are consumed and
                            // ignored.
                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                        }
                    }
                    else if (TELNET_DO == mMEFTelnet)
                    {
                        // The byte after IAC DO is the option number. Example: FF FD 18 asks for
                        // TERMINAL-TYPE and reaches TnDoTerminalType.
                        PerformTelnetDoOption(bc);
                        mMEFTelnet = (int)eTelnetMEF.cMefData;
                    }
                    else if (TELNET_WILL == mMEFTelnet)
                    {
                     
                        bc = mBufferTelnet[i];
                        PerformTelnetWillOption(bc);

                        mMEFTelnet = (int)eTelnetMEF.cMefData;
                    }
                    else if (TELNET_SB == mMEFTelnet)
                    {
                        // A subnegotiation is skipped up to its IAC SE; the answers it asks for
                        // (such as the terminal type) go out with the WILL.
                        if (TELNET_IAC == bc)
                        {
                            mMEFTelnet = (int)eTelnetMEF.cMefSbIac;
                        }
                    }
                    else if ((int)eTelnetMEF.cMefSbIac == mMEFTelnet)
                    {
                        // Inside a subnegotiation, IAC SE ends it. Any other byte after IAC, such
                        // as a doubled FF, returns to skipping. Example: FF FA 18 01 FF F0 leaves
                        // the state at data, and nothing is appended.
                        mMEFTelnet = TELNET_SE == bc ? (byte)eTelnetMEF.cMefData : (byte)TELNET_SB;
                    }
                    else
                    {
                        // DONT and WONT need no answer.
                        mMEFTelnet = (int)eTelnetMEF.cMefData;
                    }

                  
                }
                
            }

            // The end of the stream reads nothing.
            return 0 < l ? 0 : -1;
        }

        #region Session and keys

        /// <summary>
        /// Starts the session once the connection is open: the keys typed on the terminal come
        /// back through a pipe (StreamVt100), and the host's stream is read until it ends.
        /// </summary>
        protected void StartSession()
        {
            // The pipe must exist before SetServer hands its write end to the Terminal, and before
            // either loop reads StreamingPipe.
            StreamingPipe = new Pipe();
            StreamVt100 = StreamingPipe.Writer.AsStream();
            Terminal.SetServer(StreamVt100, null);
            // LongRunning suits this task, because ReceiveLoop spends its life blocked in a
            // synchronous Read on the host stream.
            System.Threading.Tasks.Task.Factory.StartNew(ReceiveLoop, System.Threading.Tasks.TaskCreationOptions.LongRunning);
            // The keyboard loop runs on its own and is not awaited; it ends when ReceiveLoop
            // completes the pipe writer.
            _ = KeyboardLoopAsync();
            // Upper hears of the connection only after both loops have been started.
            Upper.Connected();
        }

        private void ReceiveLoop()
        {
            try
            {
                // Keeps reading until mQuit is set or TelnetMEF reports end of stream (-1).
                while (mQuit == 0 && TelnetMEF() == 0)
                {
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException or InvalidOperationException)
            {
                // Only I/O, disposed-stream and invalid-operation errors are logged and turned
                // into a normal disconnect; any other exception ends the task without the cleanup
                // below.
                Upper.LogException(e);
            }

            // Teardown order: flag the quit, detach the Terminal so no more keys reach the pipe,
            // complete the writer so the pending ReadAsync in KeyboardLoopAsync returns with
            // IsCompleted and the loop exits, then tell Upper.
            mQuit = 1;
            Terminal.SetServer(null, null);
            StreamingPipe.Writer.Complete();
            Upper.Disconnected();
        }

        private async System.Threading.Tasks.Task KeyboardLoopAsync()
        {
            // A single decoder is kept across reads so that a UTF-8 character whose bytes arrive
            // split between two reads is still decoded whole.
            var decoder = Encoding.UTF8.GetDecoder();
            while (mQuit == 0)
            {
                var result = await StreamingPipe.Reader.ReadAsync();
                // The bytes are copied before AdvanceTo, because the pipe's buffer may not be
                // touched after it has been released.
                var bytes = result.Buffer.ToArray();
                // Marks everything read as consumed, so the next ReadAsync waits for new input.
                StreamingPipe.Reader.AdvanceTo(result.Buffer.End);
                var chars = new char[decoder.GetCharCount(bytes, 0, bytes.Length)];
                decoder.GetChars(bytes, 0, bytes.Length, chars, 0);
                // Key handling, redraw and the beep happen as one unit under CriticalRegion.
                lock (CriticalRegion)
                {
                    ParseKeys(new string(chars));
                    ScreenUpDate();
                    if (0 != IsBeepNeeded)
                    {
                        Bip();
                        IsBeepNeeded = 0;
                    }
                }

                // Set once ReceiveLoop has completed the writer. The final bytes above are still
                // processed before the loop exits.
                if (result.IsCompleted)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// A key the terminal sent as an escape sequence, Enter, Tab or Backspace.
        /// </summary>
        protected abstract void PerformKey(IBMCommun.eToucheMac key);

        /// <summary>
        /// A character typed on the terminal.
        /// </summary>
        protected abstract void PerformCharacter(char c);

        /// <summary>
        /// Turns the terminal's VT sequences back into keys: "ESC [ n ~" through fnMap, cursor
        /// keys with their modifier (";2" Shift, ";3" Option, ";5" Control), "ESC O P" to "S" for
        /// F1 to F4, "ESC [ Z" for Shift Tab.
        /// </summary>
        private void ParseKeys(string text)
        {
            // Walks the decoded text one character at a time. An escape sequence is consumed as a
            // whole; other characters become single keys or typed characters.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // A sequence needs at least three characters: ESC, '[' or 'O', and a final
                // character. With only "ESC [" left, ESC falls to the Esc branch below and '[' is
                // then typed as a character.
                if (c == '\x1b' && i + 2 < text.Length && (text[i + 1] == '[' || text[i + 1] == 'O'))
                {
                    int end = i + 2;
                    // Skips the parameter digits and ';' separators to reach the final character.
                    while (end < text.Length && (char.IsDigit(text[end]) || text[end] == ';'))
                    {
                        end++;
                    }

                    // If the text ends inside the parameters, the unfinished sequence and anything
                    // after it in this text are ignored.
                    if (end == text.Length)
                    {
                        break;
                    }

                    string parameters = text.Substring(i + 2, end - i - 2);
                    // The modifier is the text after the first ';', or "1" when there is none. For
                    // "1;5" the modifier is "5".
                    string modifier = parameters.Contains(';') ? parameters.Substring(parameters.IndexOf(';') + 1) : "1";
                    // Modifiers other than 2, 3 and 5 give no suffix, so the plain key is used.
                    string suffix = modifier switch { "2" => "Shift", "3" => "Option", "5" => "Control", _ => "" };
                    // Puts i on the final character; the loop's i++ then moves past it.
                    i = end;
                    switch (text[end])
                    {
                        case '~':
                            // The whole parameter text is the key into fnMap. "15" gives F5 and
                            // "3;2" gives DeleteShift, and a combination missing from fnMap is
                            // dropped.
                            if (fnMap.TryGetValue(parameters, out var key))
                            {
                                PerformKey(key);
                            }

                            break;
                        case 'A':
                        case 'B':
                        case 'C':
                        case 'D':
                            // Worked example: "ESC [ 1 ; 5 C" gives modifier "5", suffix
                            // "Control", and the name "ArrowRigthControl"; "ESC [ A" gives
                            // "ArrowUp". Enum.Parse throws if the name it builds is absent from
                            // eToucheMac.
                            PerformKey(Enum.Parse<IBMCommun.eToucheMac>((text[end] switch { 'A' => "ArrowUp", 'B' => "ArrowDown", 'C' => "ArrowRigth", _ => "ArrowLeft" }) + suffix));
                            break;
                        case 'P':
                        case 'Q':
                        case 'R':
                        case 'S':
                            // 'P' to 'S' give F1 to F4. For example, "ESC O R" gives "F3", and
                            // with ";2" it gives "F3Shift".
                            string f = "F" + (text[end] - 'P' + 1);
                            PerformKey(Enum.Parse<IBMCommun.eToucheMac>(suffix == "Control" ? f + "Control" : f + suffix));
                            break;
                        case 'H':
                            PerformKey(IBMCommun.eToucheMac.Home);
                            break;
                        case 'F':
                            PerformKey(IBMCommun.eToucheMac.End);
                            break;
                        case 'E':
                            PerformKey(IBMCommun.eToucheMac.Begin);
                            break;
                        case 'Z':
                            PerformKey(IBMCommun.eToucheMac.TabShift);
                            break;
                    }
                }
                else if (c == '\x1b')
                {
                    // An ESC with fewer than two characters after it, or not followed by '[' or
                    // 'O', is the Esc key itself.
                    PerformKey(IBMCommun.eToucheMac.Esc);
                }
                else if (c == '\r')
                {
                    PerformKey(IBMCommun.eToucheMac.Enter);
                }
                else if (c == '\n')
                {
                    // A bare line feed is treated as a distinct key from carriage return.
                    PerformKey(IBMCommun.eToucheMac.EnterShift);
                }
                else if (c == '\t')
                {
                    PerformKey(IBMCommun.eToucheMac.Tab);
                }
                else if (c == '\b' || c == '\x7f')
                {
                    // Both BS (8) and DEL (127) are Backspace.
                    PerformKey(IBMCommun.eToucheMac.Backspace);
                }
                else if (c >= ' ')
                {
                    // Other control characters below space are dropped.
                    PerformCharacter(c);
                }
            }
        }

        /// <summary>
        /// IAC SB TERMINAL-TYPE IS name IAC SE.
        /// </summary>
        protected void SendTerminalType(string name)
        {
            // The name is encoded as ASCII, which turns non-ASCII characters into '?' and never
            // yields the byte 255, so it needs no IAC doubling inside the subnegotiation.
            var bloc = new WorkBuffer(32);
            bloc.Append(new byte[] { TELNET_IAC, TELNET_SB, TELNET_TERMINAL_TYPE, TELNET_IS });
            bloc.Append(Encoding.ASCII.GetBytes(name));
            bloc.Append(new byte[] { TELNET_IAC, TELNET_SE });
            envoyerBlocTelnet(bloc);
        }

        /// <summary>
        /// Sends a record to the host: IAC doubled, IAC EOR at the end.
        /// </summary>
        protected void SendRecord(ReadOnlySpan<byte> record)
        {
            // The extra 16 bytes are only initial room for doubled IACs and the two-byte trailer.
            var bloc = new WorkBuffer(record.Length + 16);
            foreach (var b in record)
            {
                bloc.AppendByte(b);
                // Each data byte 255 is doubled so the host does not read it as a command.
                // Example: the record 7D FF goes out as 7D FF FF FF EF.
                if (b == TELNET_IAC)
                {
                    bloc.AppendByte(b);
                }
            }

            // A record ends with the command byte EOR (239), not the option number 0x19.
            bloc.AppendByte(TELNET_IAC);
            bloc.AppendByte(TELNET_EOR);
            envoyerBlocTelnet(bloc);
        }

        #endregion

        // From the server stream SIMD version
        protected int TelnetMEF_SIMD()
        {
            // Same state machine as TelnetMEF, but in the data state it checks Vector<byte>.Count
            // bytes at once for IAC. It returns 0 even when the read returns nothing, so its
            // result does not signal end of stream.
            int i = 0;

            int l = Recevoir();


            if (l > 0)
            {
                // SIMD vector [255, 255, 255...] pour cMefData
                var iacVector = new Vector<byte>((byte)TELNET_IAC);
                while (i < l)
                {
                    if (mMEFTelnet == (int)eTelnetMEF.cMefData)
                    {
                        // Vérifie si au moins une vector[x] entière restante
                        if (l - i > Vector<byte>.Count)
                        {
                            // This path runs only when more than one vector's worth of bytes
                            // remains. With Count 16 and 40 bytes holding no IAC, i goes 0, 16,
                            // 32, and the last 8 bytes go one at a time through the else branch.
                            var vecBuffer = new Vector<byte>(mBufferTelnet, i);

                            // Comparaison SIMD : détecte les 255
                            Vector<byte> comparison = Vector.Equals(vecBuffer, iacVector);

                            // Si aucun IAC (255) détecté : insertion rapide
                            if (Vector<byte>.Zero.Equals(comparison))
                            {
                                // No lane equals 255, so the whole vector is record data.
                                mScreenBloc.AppendBytes(mBufferTelnet, i, Vector<byte>.Count);
                                i += Vector<byte>.Count;
                                continue;
                            }
                            else
                            {
                                // At least one lane is IAC. The data before the first IAC is
                                // appended, i moves just past that IAC, and the rest of the vector
                                // is read again in the IAC state. Example: an IAC at lane 5
                                // appends 5 bytes and i advances by 6.
                                mMEFTelnet = TELNET_IAC;

                                for (int j = 0; j < Vector<byte>.Count; j++)
                                {
                                    if (vecBuffer[j] == TELNET_IAC)
                                    {
                                        mScreenBloc.AppendBytes(mBufferTelnet, i, j);
                                        i += j + 1;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // je m'assure que le SIMD ne ralentie jamais.
                            var bc = mBufferTelnet[i];
                            // Byte-at-a-time fallback for the last bytes, with the same rules as
                            // TelnetMEF.
                            if (TELNET_IAC == bc)
                            {
                                mMEFTelnet = TELNET_IAC;
                            }
                            else
                            {
                                mScreenBloc.AppendByte(bc);
                            }

                            i += 1;
                        }
                    }
                    else if (TELNET_IAC == mMEFTelnet)
                    {
                        var bc = mBufferTelnet[i];
                        if (TELNET_IAC == bc)
                        {
                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                            mScreenBloc.AppendByte(bc);
                        }
                        else if (TELNET_DO == bc)
                        {
                            mMEFTelnet = TELNET_DO;
                        }
                        else if (TELNET_DONT == bc)
                        {
                            mMEFTelnet = TELNET_DONT;
                        }
                        else if (TELNET_SB == bc)
                        {
                            mMEFTelnet = TELNET_SB;
                        }
                        else if (TELNET_SE == bc)
                        {
                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                        }
                        else if (TELNET_WILL == bc)
                        {
                            mMEFTelnet = TELNET_WILL;
                        }
                        else if (TELNET_WONT == bc)
                        {
                            mMEFTelnet = TELNET_WONT;
                        }
                        else if (TELNET_EOR == bc)
                        {
                            // End of record, handled exactly as in TelnetMEF: parse, empty the
                            // block, unlock, redraw, then beep if asked.
                            ParseCommand();
               
                            mScreenBloc.Delete(0, mScreenBloc.Size);
                            IsKeyboardLock = 0;
                            ScreenUpDate();

                            if (0 != IsBeepNeeded)
                            {
                                Bip();
                                IsBeepNeeded = 0;
                            }

                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                        }
                        else
                        {
                            mMEFTelnet = (int)eTelnetMEF.cMefData;
                        }

                        i += 1;
                    }
                    else if (TELNET_DO == mMEFTelnet)
                    {
                        var bc = mBufferTelnet[i];

                        PerformTelnetDoOption(bc);
                        mMEFTelnet = (int)eTelnetMEF.cMefData;

                        i += 1;
                    }
                    else if (TELNET_WILL == mMEFTelnet)
                    {
                        var bc = mBufferTelnet[i];
                        PerformTelnetWillOption(bc);

                        mMEFTelnet = (int)eTelnetMEF.cMefData;

                        i += 1;
                    }
                    else if (TELNET_DONT == mMEFTelnet || TELNET_WONT == mMEFTelnet)
                    {
                        mMEFTelnet = (int)eTelnetMEF.cMefData;

                        i += 1;
                    }
                    else if (TELNET_SB == mMEFTelnet)
                    {
                        // Subnegotiation bytes are skipped until IAC, which may begin IAC SE.
                        if (TELNET_IAC == mBufferTelnet[i])
                        {
                            mMEFTelnet = (int)eTelnetMEF.cMefSbIac;
                        }

                        i += 1;
                    }
                    else if ((int)eTelnetMEF.cMefSbIac == mMEFTelnet)
                    {
                        mMEFTelnet = TELNET_SE == mBufferTelnet[i] ? (byte)eTelnetMEF.cMefData : (byte)TELNET_SB;

                        i += 1;
                    }

                }
           
            }

            // Always 0.
            return 0;
        }
            


    }
}
