/*
 * Callback that receives a message, its type and display and consent flags, and returns a bool.
 */
namespace Daldevel.RemoteConnections;

public delegate bool OnGatewayMessage(uint type, bool displayMandatory, bool consentMandatory, string message);
