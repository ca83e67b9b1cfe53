/*
 * Five connection editor modes, with Default first so it is the zero value.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionEditorMode
    {
        Default,
        PersonalCredential,
        PersonalPrivateKey,
        EmbeddedCredential,
        Root,
    }
}
