using Daldevel.Resources.Attributes;

namespace Daldevel.Resources.Generated;

internal sealed class EnumResourceNameRegistrar_Daldevel_PassboltManagement_Mac : IEnumResourceNameRegistrar
{
    public void Register()
    {
        Register0();
    }

    private static void Register0()
    {
        EnumResourceNameRegistry.Register(typeof(Daldevel.PassboltManagement.PassboltMfaProviders), (Resource[]?)null, new[]
        {
            new EnumResourceNameFieldEntry("None", (Resource)0, (string?)null),
            new EnumResourceNameFieldEntry("Totp", (Resource)2, "TOTP"),
            new EnumResourceNameFieldEntry("Yubikey", (Resource)2, "YubiKey"),
        });
    }
}
