namespace PririLix.ILo;

using System.Buffers.Binary;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using PririLix.Core;
using PririLix.ILo.Input;
using PririLix.ILo.Protocol;

/// <summary>
/// Input translation. Pointer moves are held as a pending report; button and wheel events
/// replace it with their own report, and key events send any pending movement first so the
/// report order matches what the user did.
/// </summary>
public partial class ILoSession
    {
    // Fixed key sequences (NativeBmcPlugIn.SendKeyCombo).
    private static readonly byte[] CtrlAltDeleteUsages = { HidUsage.LeftCtrl, HidUsage.LeftAlt, HidUsage.Delete };

    /// <summary>Pointer position (absolute server pixels), held as the pending move report.</summary>
    public void SendMouseMove(int x, int y)
        {
        if (!CanSendInput())
            {
            return;
            }

        lock (inputLock)
            {
            // Only the newest position is kept. Moves within one pump interval collapse into a
            // single report.
            lastMouseX = x;
            lastMouseY = y;
            // The report is scaled by the display size current at the time of the move.
            pendingMoveReport = ToMouseReport(x, y, 0, mouseButtonMask);
            }
        }

    /// <summary>
    /// Mouse button state change; discards any pending movement and sends the
    /// button-down/up report at the last pointer position immediately.
    /// </summary>
    public void SendMouseButton(int button, bool isDown)
        {
        if (!CanSendInput())
            {
            return;
            }

        byte mask = button switch
            {
            0 => HidMouse.Left,
            1 => HidMouse.Middle,
            2 => HidMouse.Right,
            _ => HidMouse.None,
            };

        // Button indices other than 0, 1 and 2 are ignored.
        if (mask == HidMouse.None)
            {
            return;
            }

        byte[] report;
        lock (inputLock)
            {
            if (isDown)
                {
                mouseButtonMask |= mask;
                }
            else
                {
                // ~ on a byte yields an int, hence the cast back.
                mouseButtonMask &= (byte)~mask;
                }

            // The report below carries the last position, so dropping the pending move loses no
            // position.
            pendingMoveReport = null;
            report = ToMouseReport(lastMouseX, lastMouseY, 0, mouseButtonMask);
            }

        dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.MouseEvents, report));
        }

    /// <summary>Scroll wheel at the last pointer position, discarding pending movement.</summary>
    public void SendMouseWheel(int delta)
        {
        // A zero delta sends nothing.
        if (!CanSendInput() || delta == 0)
            {
            return;
            }

        byte[] report;
        lock (inputLock)
            {
            pendingMoveReport = null;
            report = ToMouseReport(lastMouseX, lastMouseY, delta, mouseButtonMask);
            }

        dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.MouseEvents, report));
        }

    /// <summary>
    /// Key with a portable HID usage code (see <see cref="HidUsage"/>). Modifier usages fold
    /// into the report's modifier byte rather than occupying a slot.
    /// </summary>
    public void SendKey(byte hidUsage, bool isDown)
        {
        if (!CanSendInput() || hidUsage == HidUsage.None)
            {
            return;
            }

        byte[] report;
        lock (inputLock)
            {
            FlushPendingMoveLocked();
            report = isDown ? keyboard.KeyDown(hidUsage) : keyboard.KeyUp(hidUsage);
            }

        dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.KeyEvents, report));
        }

    /// <summary>
    /// Releases every host-held key (SendKeys.KeyboardClean analog), preventing stuck
    /// modifiers when the viewer loses focus.
    /// </summary>
    public void ReleaseAllKeys()
        {
        byte[] report;
        lock (inputLock)
            {
            // With nothing held, no report is sent at all.
            if (!keyboard.AnyPressed)
                {
                return;
                }

            report = keyboard.ReleaseAll();
            }

        // The local key state is cleared even when not connected. The release report goes out only
        // while connected.
        if (State == SessionState.Connected)
            {
            dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.KeyEvents, report));
            }
        }

    /// <summary>
    /// Types text by sending each character as a down/up pair with any required modifier,
    /// then restores the report of keys that are still held.
    /// </summary>
    public Task SendTextAsync(string text, CancellationToken cancellationToken = default)
        {
        // This runs synchronously and returns a completed task. Cancellation is checked between
        // characters and throws rather than producing a cancelled task.
        if (string.IsNullOrEmpty(text) || !CanSendInput())
            {
            return Task.CompletedTask;
            }

        // Letters/Enter/space/etc. via the embedding editor's per-character HID hook;
        // unmapped characters fall back to the ASCII mapper (or are dropped and logged).
        foreach (var character in text)
            {
            cancellationToken.ThrowIfCancellationRequested();
            // If the override is unset or returns null, AsciiHidMap is used instead.
            var hid = settings.TextKeyOverride?.Invoke(character)
                ?? (AsciiHidMap.TryMap(character, out var k, out var shift) ? (k, shift) : null);
            if (hid is null)
                {
                settings.Log?.Invoke($"cannot type character '{character}' (U+{(int)character:X4})");
                continue;
                }

            var modifier = hid.Value.NeedsShift ? HidUsage.ModifierBit(HidUsage.LeftShift) : HidUsage.None;
            // Each character is sent as a press report followed by an all-zero report. These
            // reports bypass the tracked keyboard state.
            dvcChannel?.Send(IrcMessages.Build(
                IrcMessages.Commands.KeyEvents,
                ILoKeyboard.BuildSingle(modifier, hid.Value.Key)));
            dvcChannel?.Send(IrcMessages.Build(
                IrcMessages.Commands.KeyEvents,
                ILoKeyboard.BuildSingle(HidUsage.None, HidUsage.None)));
            }

        // The all-zero reports released everything on the host, so keys the user still holds are
        // sent again here.
        lock (inputLock)
            {
            if (keyboard.AnyPressed)
                {
                dvcChannel?.Send(IrcMessages.Build(
                    IrcMessages.Commands.KeyEvents,
                    keyboard.CurrentReport()));
                }
            }

        return Task.CompletedTask;
        }

    /// <summary>Sends Ctrl+Alt+Del as a self-contained sequence (NativeBmcPlugIn.SendKeyCombo).</summary>
    public void SendCtrlAltDelete()
        {
        if (!CanSendInput())
            {
            return;
            }

        this.SendKeySequence(CtrlAltDeleteUsages);
        }

    /// <summary>
    /// Sends a self-contained key sequence: modifiers first, then each key down in order and
    /// up in reverse while modifiers stay held, then an all-zero report so nothing stays
    /// stuck on the host (NativeBmcPlugIn.SendKeySequence(Keys[])).
    /// </summary>
    public void SendKeySequence(IReadOnlyList<byte> usages)
        {
        if (!CanSendInput())
            {
            return;
            }

        // Byte 0 holds the modifier bits and byte 1 stays zero. Bytes 2 to 7 hold at most six
        // keys; any further keys are dropped.
        var report = new byte[8];
        var slot = 2;
        List<byte> pressed = new();

        // Modifiers stay held until after the main key.
        foreach (var usage in usages)
            {
            if (HidUsage.IsModifier(usage))
                {
                report[0] |= HidUsage.ModifierBit(usage);
                }
            else if (pressed.Count < 8 - slot)
                {
                pressed.Add(usage);
                }
            }

        // Ctrl+Alt+Del yields four reports: modifiers only, modifiers with Delete, modifiers only,
        // then all zero.
        this.SendRawKeyReport(report);
        foreach (var usage in pressed)
            {
            report[slot++] = usage;
            this.SendRawKeyReport(report);
            }

        for (var i = pressed.Count - 1; i >= 0; i--)
            {
            // The most recently filled slot is cleared first, so keys release in reverse order.
            report[--slot] = HidUsage.None;
            this.SendRawKeyReport(report);
            }

        report[0] = HidUsage.None;
        this.SendRawKeyReport(report);
        }

    /// <summary>
    /// Sends a power command as an IRC message on the console channel. View-only sessions
    /// and disconnected states ignore it.
    /// </summary>
    public void SendPowerCommand(ILoPowerCommand command)
        {
        // This is the same gate as CanSendInput.
        if (State != SessionState.Connected || settings.ViewOnly)
            {
            return;
            }

        // The command value goes out as two little-endian bytes, so a value of 3 becomes 03 00.
        Span<byte> argument = stackalloc byte[2];
        BinaryPrimitives.WriteUInt16LittleEndian(argument, (ushort)command);
        dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.PowerCommand, argument));
        }

    private void SendRawKeyReport(byte[] report)
        => dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.KeyEvents, report));

    private bool CanSendInput() => State == SessionState.Connected && !settings.ViewOnly;

    /// <summary>Sends any coalesced movement immediately, before a non-move event.</summary>
    private void FlushPendingMoveLocked()
        {
        var pending = pendingMoveReport;
        if (pending is not null)
            {
            pendingMoveReport = null;
            dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.MouseEvents, pending));
            }
        }

    private void StartPointerPump(CancellationToken cancellationToken)
        {
        // Task.Run gets no token, so the loop always starts. A cancelled delay throws and ends the
        // loop, and the resulting task is discarded.
        _ = Task.Run(
            async () =>
                {
                while (!cancellationToken.IsCancellationRequested)
                    {
                    // At the 30 ms default this sends at most about 33 move reports per second.
                    await Task.Delay(settings.PointerCoalesceInterval, cancellationToken).ConfigureAwait(false);
                    lock (inputLock)
                        {
                        // The flush holds inputLock, so it never interleaves with a button, wheel
                        // or key event building its report.
                        FlushPendingMoveLocked();
                        }
                    }
                },
            CancellationToken.None);
        }

    private byte[] ToMouseReport(int x, int y, int delta, byte mask)
        => ILoMouseReport.Build(x, y, delta, mask, displayWidth, displayHeight);
}
