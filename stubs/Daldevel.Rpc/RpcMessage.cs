// Stand-in for the maker's RPC library (not in the first commit): one message on the wire, a JSON line. "register"
// carries the peer's id (Data), "call" a method call (Interface, Method, Arguments), "result" the answer to the
// call of the same Id (Result, the ref arguments' new values in Arguments, or Error).
using System.Text.Json;

namespace Daldevel.Rpc.Serialization
{
    public sealed class RpcMessage
    {
        public string Type { get; set; }

        public long Id { get; set; }

        public string Data { get; set; }

        public string Interface { get; set; }

        public string Method { get; set; }

        public JsonElement[] Arguments { get; set; }

        public JsonElement? Result { get; set; }

        public string Error { get; set; }

        public string ToLine() => JsonSerializer.Serialize(this);

        public static RpcMessage FromLine(string line) => JsonSerializer.Deserialize<RpcMessage>(line);

        public static JsonElement ToElement(object value) => JsonSerializer.SerializeToElement(value, value?.GetType() ?? typeof(object));
    }
}
