// Stand-in for the Rebex SSH library (a paid package, not to be used here): what the front end's start and its
// keyboard-interactive prompts use. The key is only held: this stand-in has no licensing of its own.
using System.Collections.ObjectModel;

namespace Rebex
{
    public static class Licensing
    {
        public static string Key { get; set; }
    }
}

namespace Rebex.Net
{
    /// <summary>
    /// One question of a keyboard-interactive SSH authentication and the user's answer.
    /// </summary>
    public class SshAuthenticationRequestItem
    {
        public SshAuthenticationRequestItem(string prompt, bool isSecret)
        {
            Prompt = prompt;
            IsSecret = isSecret;
        }

        public string Prompt { get; }

        public bool IsSecret { get; }

        public string Response { get; set; }
    }

    public class SshAuthenticationRequestItemCollection : Collection<SshAuthenticationRequestItem>
    {
    }
}
