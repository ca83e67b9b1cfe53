/*
 * Lists the ARD session selection request modes as a shared-model enum with no explicit values, so
 * AskToShare is 0 and VirtualDisplay, the eighteenth member, is 17.
 */
namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ARDSessionSelectRequestType
    {
        AskToShare,
        Share,
        Virtual,
        PromptOtherUser,
        ShareTheVirtualScreen,
        CreateVirtualScreen,
        AskOtherLoginToShareDisplay,
        ShareTheDisplay,
        ConnectToVirtualDisplay,
        GNOME,
        MACOS,
        AskUser,
        NoUserPermissionNeeded,
        StartNewDesktop,
        Ask,
        AskToShareDisplay,
        ShareDisplay,
        VirtualDisplay,
    }
}
