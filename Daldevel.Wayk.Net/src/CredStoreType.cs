/*
 * Byte-coded credential store kinds; numeric values don't follow declaration order.
 */
namespace Daldevel.Wayk.Net
{
    public enum CredStoreType : byte
    {
        None = 0,

        Srp = 0x01,

        Srd = 0x03,

        Ntlm = 0x02
    }
}
