// Stand-in for Daldevel.Az.Bastion (the maker's Azure Bastion client, not published): how a tunnel reaches
// the bastion host (proxy, certificate check).
using System.Net;
using System.Net.Security;

namespace Daldevel.Az.Bastion;

public sealed class WebContext
{
    public IWebProxy Proxy { get; set; }

    public RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get; set; }
}
