/*
 * Internal role enum: Main is 0, and the uppercase names alias Proxy and Jump.
 */
namespace Daldevel.Protocols;

internal enum SshTransport
{
    Main,
    Proxy,
    Jump,
    PROXY_SSH = Proxy,
    PROXY_JUMP = Jump
}
