namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerCredentialMethod
    {
        Advance,
        Ask,
        Criteria,
        Filter,
        Id,
        Name,
        NameSearch,
        PromptForCredentials,
        Script,
        Search,
        SecretID,
        SecretName,
        SecretSlug,
        SelectFromList,
        Template,
        UseDynamicSearch,
        UseFixedConnectionInformation,
    }
}
