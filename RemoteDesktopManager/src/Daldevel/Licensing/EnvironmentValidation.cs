namespace Daldevel.Licensing.Entities
{
    /// <summary>
    /// Which licensing environment a token must come from: production, or any (a data source that
    /// redirects its licences to staging).
    /// </summary>
    public enum EnvironmentValidation
    {
        Prod,
        SkipEnv,
    }
}
