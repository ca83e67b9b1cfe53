/*
 * Access and refresh token pair that LucidContext stores and passes to subscribers.
 */
namespace Daldevel.Hub.Interoperability.Entities.Authentication
{
    public class LucidTokens
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
