// Stand-in for the maker's RPC library (not in the first commit): what a generated proxy hands each of its calls to;
// the handler sends the call to the peer and returns the peer's result, converted to the method's return type.
using System.Reflection;

namespace Daldevel.Rpc.Proxy
{
    public interface IProxyCallbackHandler
    {
        object HandleProxyCallback(string interfaceName, string methodName, object[] parameters, MethodBase methodInfo);
    }
}
