/*
 * Callback signatures for client events. The FileExists, LogOverwrite and MultilineWarning
 * handlers return a value the raiser acts on. With several subscribers attached, only the last
 * handler's return value is seen. Progress here uses ulong, whereas ITransferProgress uses long.
 */
namespace Daldevel.Protocols;

public delegate FileExistsResponse FileExistsEventHandler(object sender, string fileName);

public delegate string GetLocalizedStringDelegate(string stringId);

public delegate void InteractiveHandler(object sender, Interactive interactive);

public delegate void LogEventHandler(object sender, LogType type, string message);

public delegate LogOverwriteResponse LogOverwriteEventHandler(object sender);

public delegate void MultiProgressEventHandler(object sender, nint transferId, ulong progress, ulong size);

public delegate (bool, string) MultilineWarningHandler(object sender, string text);

public delegate void PlaySizeChangeHandler(object sender, int width, int height);

public delegate void SessionTimeEventHandler(object sender, long time);

public delegate void SizeChangeHandler(object sender, int requestedWidth, int requestedHeight);

public delegate void SshMonitoringHandler(object sender, SshMonitoring monitoring);
