/*
 * Declares one sensitive password field and a combined title; it keeps the base's empty
 * RequiredFields and All mode.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business;

public class OnePasswordInMemoryCredentials : BaseInMemoryCredentials
{
    public override Dictionary<Guid, (string name, bool isSensitive)>? Fields => new()
    {
        {new Guid("CD1047AF-3306-4A9D-9FA3-04259F0AC6CE"), (UIResources.lblPassword, true)}
    };

    public override string Title => string.Format(UIResources.gbXInMemory, $"{UIResources.gbMyAccountSettings} - {StaticResources.OnePassword}");
}
