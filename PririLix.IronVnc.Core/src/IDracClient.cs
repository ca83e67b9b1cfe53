/*
 * Value-equal records for one client, a sharing request, and a client list that includes its own
 * id.
 */
namespace PririLix.IronVnc.Core;

public sealed record IDracClient(uint ClientId, string UserName, string IpAddress);

public sealed record IDracSharingRequest(uint ClientId, string UserName);

public sealed record IDracClientList(uint SelfClientId, IReadOnlyList<IDracClient> Clients);
