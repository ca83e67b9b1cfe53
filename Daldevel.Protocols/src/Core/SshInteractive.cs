/*
 * Holds one interactive prompt exchange: banner, name and instruction texts, each prompt with its
 * echo flag, and the responses gathered. Reset empties it all for reuse.
 */
using System.Collections.Generic;

namespace Daldevel.Protocols.Core
{
    class SshInteractive
    {
        public string banner;
        public string name;
        public string instruction;
        public List<(string text, bool isEcho)> prompts = new List<(string text, bool isEcho)>();
        public List<object> responses = new List<object>();

        public void Reset()
        {
            banner = null;
            name = null;
            instruction = null;
            prompts.Clear();
            responses.Clear();
        }
    }
}
