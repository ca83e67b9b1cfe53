// Stand-in for the Cytenia SDK (not to be had): the account and the replies of the client's calls. A reply is a
// success when the tool ended with 0; otherwise ReasonPhrase holds what it wrote on its error output.
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cytenia.SDK.DTOs
{
    public class Account
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("username")]
        public string Username { get; set; }
    }

    public class CyteniaResponse
    {
        public bool IsSuccess { get; set; }

        public string ReasonPhrase { get; set; }
    }

    public class GetAccountResponse : CyteniaResponse
    {
        public Account Account { get; set; }
    }

    public class SearchAccountsResponse : CyteniaResponse
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
    }

    public class GetPasswordResponse : CyteniaResponse
    {
        public string Password { get; set; }
    }
}
