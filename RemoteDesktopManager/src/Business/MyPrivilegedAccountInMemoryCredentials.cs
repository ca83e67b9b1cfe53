/*
 * Configures the privileged-account variant of the in-memory credential base: one sensitive
 * password field, two required ids of which at least one must be filled, and a formatted title.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business;

public class MyPrivilegedAccountInMemoryCredentials : BaseInMemoryCredentials
{
    public override Dictionary<Guid, (string name, bool isSensitive)>? Fields => new()
    {
        {new Guid("EC9474F7-8FDE-40F3-B0A9-EE90E7353267"), (UIResources.lblPassword, true)}//password
    };

    public override Guid[] RequiredFields =>
    [
        new Guid("533AEDDE-EC69-4D5C-89C3-C7D39771C571"),//username
        new Guid("EC9474F7-8FDE-40F3-B0A9-EE90E7353267")//password
    ];

    public override RequiredMode RequiredFieldsMode => RequiredMode.AtLeastOne;

    public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyPrivilegedAccount);
}
