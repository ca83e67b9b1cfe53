namespace Daldevel.RemoteConnections;

/// <summary>
/// Data that arrived on one of the session's jump channels.
/// </summary>
public delegate void OnJumpMessageReceived(string channelName, string data);
