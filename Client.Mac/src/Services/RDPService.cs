using System;
using System.Globalization;
using System.Linq;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The RDP values the macOS views hand to the session, written from their callers: the numbers of the RDP file
    /// and engine settings for the entry's enums, the keychain target of a host's saved password, and the keyboard
    /// layouts as Windows layout codes ("00000409" for English (United States)).
    /// </summary>
    public class RDPService : IRDPService
    {
        public string ServiceName => "RDPService";

        /// <summary>
        /// The session here is the program's own engine, not an older Remote Desktop client.
        /// </summary>
        public bool IsRemoteDesktop60 => true;

        /// <summary>
        /// The terminal server's credential target, "TERMSRV/host"; none for an empty host.
        /// </summary>
        public string BuildCredentialTarget(string host)
        {
            return string.IsNullOrEmpty(host) ? null : "TERMSRV/" + host;
        }

        /// <summary>
        /// The RDP file's authentication level: 0 connects without warning, 1 doesn't connect, 2 warns.
        /// </summary>
        public AuthentificationLevel GetAuthenticationLevel(uint authenticationLevel)
        {
            return (AuthentificationLevel)authenticationLevel;
        }

        public uint GetAuthentificationLevelIntValue(AuthentificationLevel authentificationLevel)
        {
            return (uint)authentificationLevel;
        }

        /// <summary>
        /// The colour depth in bits.
        /// </summary>
        public int GetColorIntValue(ScreenColor color)
        {
            switch (color)
            {
                case ScreenColor.C256:
                    return 8;
                case ScreenColor.C15Bits:
                    return 15;
                case ScreenColor.C16Bits:
                    return 16;
                case ScreenColor.C24Bits:
                    return 24;
                default:
                    return 32;
            }
        }

        /// <summary>
        /// The RDP file's keyboard hook: 0 on the local computer, 1 on the remote one, 2 in full screen only.
        /// </summary>
        public int GetKeyboardHookIntValue(KeyboardHook hook)
        {
            return (int)hook;
        }

        /// <summary>
        /// The layouts of the system's specific cultures, one row each (LayoutCode, Name).
        /// </summary>
        public DataTable GetKeyboardLayoutDataTable()
        {
            var table = new DataTable();
            table.Columns.Add("LayoutCode");
            table.Columns.Add("Name");
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures).Where(c => c.LCID != CultureInfo.InvariantCulture.LCID && c.LCID != 0x1000).GroupBy(c => c.LCID).Select(g => g.First()))
            {
                table.Rows.Add(culture.LCID.ToString("X8"), culture.DisplayName);
            }

            return table;
        }

        /// <summary>
        /// The layout code read as its hexadecimal number, for example "00000409" is 0x409; 0 when it is none.
        /// </summary>
        public int GetKeyboardLayoutId(string layoutID)
        {
            return int.TryParse(layoutID, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int id) ? id : 0;
        }

        /// <summary>
        /// The name of the layout's language, or the code itself when no culture has it.
        /// </summary>
        public string GetKeyboardLayoutName(string layoutID)
        {
            int id = GetKeyboardLayoutId(layoutID) & 0xFFFF;
            try
            {
                return id == 0 ? layoutID : CultureInfo.GetCultureInfo(id).DisplayName;
            }
            catch (CultureNotFoundException)
            {
                return layoutID;
            }
        }

        /// <summary>
        /// The engine loads no Remote Desktop plug-in DLLs here.
        /// </summary>
        public string GetRdpPluginDlls()
        {
            return string.Empty;
        }

        /// <summary>
        /// The RDP file's audio mode: 0 plays on this computer, 1 on the remote one, 2 not at all.
        /// </summary>
        public SoundHook GetSoundHook(int value)
        {
            switch (value)
            {
                case 1:
                    return SoundHook.LeaveAtRemoteComputer;
                case 2:
                    return SoundHook.DoNotPlay;
                default:
                    return SoundHook.BringToThisComputer;
            }
        }

        public int GetSoundHookIntValue(SoundHook hook)
        {
            switch (hook)
            {
                case SoundHook.LeaveAtRemoteComputer:
                    return 1;
                case SoundHook.DoNotPlay:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Nothing in this version names a gateway by id (RDPManager.InjectGateway has no caller).
        /// </summary>
        public void InjectGateway(Connection connection, string gatewayId)
        {
            throw new NotSupportedException();
        }

        public ClientSpec ToClientProtocolSpec(RDPClientSpec clientSpec)
        {
            switch (clientSpec)
            {
                case RDPClientSpec.ThinClientMode:
                    return ClientSpec.ThinClientMode;
                case RDPClientSpec.SmallCacheMode:
                    return ClientSpec.SmallCacheMode;
                default:
                    return ClientSpec.FullMode;
            }
        }
    }
}
