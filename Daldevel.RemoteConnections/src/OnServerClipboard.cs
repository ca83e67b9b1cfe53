/*
 * Callback that receives a text string through the session's OnServerClipboard property.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnServerClipboard(string text);
