/*
 * Citrix encryption strengths, numbered implicitly from Basic (0) to Bit56 (7).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum CitrixEncryptionStrength
    {
        Basic,
        E128BitLogonOnly,
        E40Bit,
        E56Bit,
        E128Bit,
        Bit128Login,
        Bit40,
        Bit56,
    }
}
