/*
 * Declares RDP helpers: conversions between the app's enums (authentication level, color, keyboard
 * hook, sound hook) and their integer values, keyboard layout lookups, credential targets, plugin
 * DLLs and gateway injection.
 */
using Core;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRDPService : IService
    {
        bool IsRemoteDesktop60 { get; }

        string BuildCredentialTarget(string host);

        /// <summary>
        /// This and the next method convert in opposite directions between a uint and
        /// AuthentificationLevel.
        /// </summary>
        AuthentificationLevel GetAuthenticationLevel(uint authenticationLevel);

        uint GetAuthentificationLevelIntValue(AuthentificationLevel authentificationLevel);

        int GetColorIntValue(ScreenColor color);

        int GetKeyboardHookIntValue(KeyboardHook hook);

        DataTable GetKeyboardLayoutDataTable();

        int GetKeyboardLayoutId(string layoutID);

        string GetKeyboardLayoutName(string layoutID);

        string GetRdpPluginDlls();

        /// <summary>
        /// Sound hooks convert both ways; color and keyboard hook only have enum-to-int methods
        /// here.
        /// </summary>
        SoundHook GetSoundHook(int value);

        int GetSoundHookIntValue(SoundHook hook);

        void InjectGateway(Connection connection, string gatewayId);

        ClientSpec ToClientProtocolSpec(RDPClientSpec clientSpec);
    }
}
