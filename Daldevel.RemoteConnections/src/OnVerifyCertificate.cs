/*
 * Callback that receives subject, issuer and fingerprint strings and returns a bool verdict.
 */
namespace Daldevel.RemoteConnections;

public delegate bool OnVerifyCertificate(string subject, string issuer, string fingerprint);
