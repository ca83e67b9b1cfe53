/*
 * Configures the personal-credentials variant of the in-memory credential base with one sensitive
 * password field, two required ids, at-least-one rule and a formatted title.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business;

public class MyPersonalInMemoryCredentials : BaseInMemoryCredentials
{
    /// <summary>
    /// Each read builds a new dictionary, so changes made by a caller are not kept.
    /// </summary>
    public override Dictionary<Guid, (string name, bool isSensitive)>? Fields => new()
    {
        {new Guid("96827B82-93F5-409D-8A6B-67774F8D6060"), (UIResources.lblPassword, true)}
    };

    public override Guid[] RequiredFields =>
    [
        new Guid("F57DBE6B-3A29-4702-B366-FE54C47D0F9E"),//username
        new Guid("96827B82-93F5-409D-8A6B-67774F8D6060")//password
    ];

    public override RequiredMode RequiredFieldsMode => RequiredMode.AtLeastOne;

    public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyPersonalCredentials);
}
