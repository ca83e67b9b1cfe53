using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Keeps keys in Pageant on Windows. In dual mode the keys it loads are mirrored into the
    /// OpenSSH agent as well, so both kinds of client find them.
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal class PageantManager : OpenSshAgentManager
    {
        private readonly bool isDual;

        private readonly AgentClient mirror;

        public PageantManager(Upper upper, bool isDual)
            : base(upper, new PageantClient(upper))
        {
            this.isDual = isDual;
            this.mirror = isDual ? AgentClient.GetAgentClient(upper) : null;
        }

        public override async Task<DAgent.Key> LoadFromTextAsync(string keyText, string certText, string password)
        {
            DAgent.Key key = await base.LoadFromTextAsync(keyText, certText, password);
            if (this.isDual)
            {
                await this.MirrorAsync(key);
            }

            return key;
        }

        public override async Task RefreshMirrorAsync()
        {
            if (!this.isDual)
            {
                return;
            }

            foreach (DAgent.Key key in this.loaded)
            {
                await this.MirrorAsync(key);
            }
        }

        public override async Task RemoveKeyAsync(DAgent.Key key)
        {
            List<DAgent.Key> mirrored = key == null ? new(this.loaded) : [key];
            await base.RemoveKeyAsync(key);
            foreach (DAgent.Key removed in mirrored)
            {
                if (removed.IsMirrored)
                {
                    await this.mirror.RemoveIdentityAsync(Blob(removed.key));
                }
            }
        }

        /// <summary>
        /// A key the OpenSSH agent holds already counts as mirrored; one it refuses is logged.
        /// </summary>
        private async Task MirrorAsync(DAgent.Key key)
        {
            try
            {
                foreach (PublicKey held in await this.mirror.GetKeysAsync())
                {
                    if (PublicKey.AreEquals(held, key.key))
                    {
                        key.IsMirrored = true;
                        return;
                    }
                }

                await this.mirror.AddIdentityAsync(key.key);
                key.IsMirrored = true;
            }
            catch (Exception e)
            {
                this.upper.LogMessage("Unable to mirror the key in the OpenSSH agent: " + e.Message);
            }
        }

        /// <summary>
        /// Pageant's own transport: the message goes in a named file mapping whose name is sent to
        /// Pageant's window with WM_COPYDATA; the answer comes back in the same mapping.
        /// </summary>
        private class PageantClient : AgentClient
        {
            private const int AGENT_MAX_MSGLEN = 8192;
            private const uint AGENT_COPYDATA_ID = 0x804e50ba;
            private const uint WM_COPYDATA = 0x004A;
            private const uint PAGE_READWRITE = 0x04;
            private const uint FILE_MAP_WRITE = 0x0002;

            public PageantClient(Upper upper)
                : base(upper, "Pageant")
            {
            }

            public override Task ConnectAsync()
            {
                if (FindWindow("Pageant", "Pageant") == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Pageant is not running");
                }

                return Task.CompletedTask;
            }

            protected override Task<byte[]> TransactAsync(WorkBuffer message)
            {
                if (message.Size > AGENT_MAX_MSGLEN)
                {
                    throw new InvalidOperationException("Message too long for Pageant");
                }

                IntPtr window = FindWindow("Pageant", "Pageant");
                if (window == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Pageant is not running");
                }

                string mapName = $"PageantRequest{Environment.CurrentManagedThreadId:x8}{Environment.TickCount:x8}";
                IntPtr mapping = CreateFileMapping(new IntPtr(-1), IntPtr.Zero, PAGE_READWRITE, 0, AGENT_MAX_MSGLEN, mapName);
                if (mapping == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Unable to create the Pageant mapping: " + Win32.GetError(Marshal.GetLastWin32Error()));
                }

                IntPtr view = IntPtr.Zero;
                IntPtr name = Marshal.StringToHGlobalAnsi(mapName);
                try
                {
                    view = MapViewOfFile(mapping, FILE_MAP_WRITE, 0, 0, UIntPtr.Zero);
                    Marshal.Copy(message.Span.ToArray(), 0, view, message.Size);
                    COPYDATASTRUCT data = new() { dwData = (IntPtr)AGENT_COPYDATA_ID, cbData = mapName.Length + 1, lpData = name };
                    if (SendMessage(window, WM_COPYDATA, IntPtr.Zero, ref data) == IntPtr.Zero)
                    {
                        throw new InvalidOperationException("Pageant refused the request");
                    }

                    byte[] header = new byte[4];
                    Marshal.Copy(view, header, 0, 4);
                    int length = ((ReadOnlySpan<byte>)header).Unpack32(0);
                    if (length <= 0 || length > AGENT_MAX_MSGLEN - 4)
                    {
                        throw new InvalidOperationException("Invalid Pageant reply length: " + length);
                    }

                    byte[] reply = new byte[length];
                    Marshal.Copy(view + 4, reply, 0, length);
                    return Task.FromResult(reply);
                }
                finally
                {
                    if (view != IntPtr.Zero)
                    {
                        UnmapViewOfFile(view);
                    }

                    Marshal.FreeHGlobal(name);
                    CloseHandle(mapping);
                }
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct COPYDATASTRUCT
            {
                public IntPtr dwData;
                public int cbData;
                public IntPtr lpData;
            }

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern IntPtr FindWindow(string className, string windowName);

            [DllImport("user32.dll")]
            private static extern IntPtr SendMessage(IntPtr window, uint message, IntPtr wParam, ref COPYDATASTRUCT lParam);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
            private static extern IntPtr CreateFileMapping(IntPtr file, IntPtr attributes, uint protect, uint sizeHigh, uint sizeLow, string name);

            [DllImport("kernel32.dll", SetLastError = true)]
            private static extern IntPtr MapViewOfFile(IntPtr mapping, uint access, uint offsetHigh, uint offsetLow, UIntPtr size);

            [DllImport("kernel32.dll")]
            private static extern bool UnmapViewOfFile(IntPtr view);

            [DllImport("kernel32.dll")]
            private static extern bool CloseHandle(IntPtr handle);
        }
    }
}
