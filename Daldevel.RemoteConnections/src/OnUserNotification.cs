/*
 * Callback that receives a correlation id, a cancel flag, a message, a millisecond timeout and a
 * native notification message.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnUserNotification(ulong correlationId, bool cancel, string message, uint timeoutMs, Daldevel.Rdp.Native.NativeRdp.UserNotificationMessage notificationMessage);
