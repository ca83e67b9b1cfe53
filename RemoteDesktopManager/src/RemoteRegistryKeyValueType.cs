/*
 * Registry value types. The REG_ members carry the Win32 type codes, and DWord and QWord are
 * aliases that share the values of DWORD and QWORD.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteRegistryKeyValueType
    {
        REG_BINARY = 3,
        REG_DWORD = 4,
        REG_EXPAND_SZ = 2,
        REG_MULTI_SZ = 7,
        REG_QWORD = 11,
        REG_SZ = 1,
        Binary,
        MultiString,
        ExpandString,
        String,
        DWORD,
        QWORD,
        DWord = DWORD,
        QWord = QWORD,
    }
}
