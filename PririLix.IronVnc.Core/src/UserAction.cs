/*
 * Packs one queued user input or session request into a value type: ActionType names the kind, and
 * the matching nullable payload field holds its data.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.IronVnc;
using PririLix.Core;

namespace PririLix.IronVnc.Core;

internal struct UserAction
{
    public UserActionType ActionType;
    public Daldevel.IronVnc.Action? ReadyAction;

    public TaskCompletionSource? WriteCompletion;

    public (double X, double Y)? PointerMovedData;
    public (bool IsPressed, MouseButton Button)? MouseButtonData;
    public (bool IsPressed, Key Key)? KeyData;
    public (int Width, int Height)? SetDesktopSizeData;
    public (double DeltaX, double DeltaY)? MouseWheelData;
    public string? ClipboardText;
    public ArdScrollWheelData? ArdScrollWheelData;
    public uint? SetArdDisplayData;

    /// <summary>
    /// The token and EmptyWriteError travel with each action, whatever its kind.
    /// </summary>
    public CancellationToken CancellationToken;
    public SessionError? EmptyWriteError;
}

internal enum UserActionType
{
    PointerMoved,
    MouseButton,
    Key,
    SetDesktopSize,
    MouseWheel,
    SendClipboardText,
    ArdScrollWheel,
    SetArdDisplay,
    /// <summary>
    /// This kind pairs with the ReadyAction field instead of a tuple payload.
    /// </summary>
    ReadyAction,
}
