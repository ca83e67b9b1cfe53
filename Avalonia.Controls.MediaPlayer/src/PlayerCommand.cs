using Avalonia.Media;

/// <summary>
/// Renderer message of the Media Foundation backend: the command and one optional parameter, which
/// the renderer reads but no command needs yet.
/// </summary>
internal readonly record struct PlayerCommand(HandlerCommand Command, object? Parameter1);
