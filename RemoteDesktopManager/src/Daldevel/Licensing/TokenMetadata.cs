namespace Daldevel.Licensing.Entities
{
    /// <summary>
    /// What a licence token carries about itself: the token as given.
    /// </summary>
    public class TokenMetadata
    {
        public string RawToken { get; set; } = string.Empty;
    }
}
