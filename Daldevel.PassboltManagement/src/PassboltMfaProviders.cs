/*
 * Bit-flag set of multi-factor providers; each member has its own bit so several combine, for
 * example Totp | Yubikey gives 3.
 */
using Daldevel.Resources.Attributes;
using Daldevel.Resources.Localization;

namespace Daldevel.PassboltManagement;

[Flags]
public enum PassboltMfaProviders
{
    [ResourceName(StringLocalizer.None)]
    None = 0,

    [ResourceName("TOTP", Resource.Common)]
    Totp = 0b0001,

    [ResourceName("YubiKey", Resource.Common)]
    Yubikey = 0b0010,

    Duo = 0b0100
}
