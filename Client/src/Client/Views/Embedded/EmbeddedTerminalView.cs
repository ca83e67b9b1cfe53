/*
 * Embedded view hosting a local xterm terminal whose setup happens in the constructor and which is
 * added to the view only when it is shown. Connect runs the terminal's connect through
 * ThreadManager and reports failure with an error message. The key handlers record which keys are
 * held in PressedKeys and use that record to send a Control press or release to the terminal when
 * the Control modifier state disagrees with the recorded keys. Focusing the terminal sends
 * releases for every recorded key and clears the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Context;
using Core;
using Client.Enums;
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GLib;
using Key = Gdk.Key;

namespace Client.Views.Embedded;

public class EmbeddedTerminalView : BaseEmbeddedView, IDaldevelTerminalView
{
    private readonly XtermLocalContainer xtermContainer = new();
    protected readonly List<Key> PressedKeys = [];
    /// <summary>
    /// Guards Disconnect so it runs only once; never reset.
    /// </summary>
    protected bool disconnecting;
    protected bool connected;

    public EmbeddedTerminalView() : base(null)
    {
        DaldevelTerminalManager.SetupLocalTerminal(xtermContainer.Terminal);

        Terminal.ButtonPressEvent += OnButtonPressed;
        Terminal.KeyPressEvent += OnKeyPressed;
        Terminal.KeyReleaseEvent += OnKeyReleased;
        Terminal.FocusInEvent += OnFocusIn;
    }

    public override string Title => UIResources.lblTerminal;

    public Xterm Terminal => xtermContainer.Terminal;

    public override bool Connect()
    {
        connected = ThreadManager.InvokeAndReturn(Terminal.Connect, false, false);
        if (connected)
        {
            FocusContent();
        }
        else
        {
            ThreadManager.Invoke(
                () =>
                {
                    // The host name shown in the message is fixed to "zsh".
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, "zsh"));
                }, false, false);
        }

        return connected;
    }

    public override void Disconnect()
    {
        if (disconnecting)
        {
            return;
        }

        disconnecting = true;
        // Only an XtermLocal terminal receives its own Disconnect; base.Disconnect runs either
        // way.
        if (Terminal is XtermLocal terminalLocal)
        {
            terminalLocal.Disconnect();
        }

        base.Disconnect();
    }

    public override void FocusContent()
    {
        Terminal.GrabFocus();
    }

    protected override void OnShown()
    {
        base.OnShown();

        Add(xtermContainer);

        xtermContainer.ShowAll();
    }

    private void ProcessEventKey(EventKey eventKey)
    {
        // Control keys themselves are only recorded by the handlers, not forwarded from here.
        if (eventKey.Key is Key.Control_L or Key.Control_R)
        {
            return;
        }

        var keyCode = Key.Control_L;
        bool isDown = eventKey.Type == EventType.KeyPress;
        bool processKeys;
        if (isDown)
        {
            // Press path: the modifier is set but no Control key is recorded, e.g. Ctrl held
            // before the terminal had focus and then C pressed, so Control_L down is sent.
            processKeys = eventKey.State.HasFlag(ModifierType.ControlMask) &&
                          !PressedKeys.Contains(Key.Control_L) && !PressedKeys.Contains(Key.Control_R);
        }
        else
        {
            // Release path: keyCode is 0, the default Key value, when no Control key is recorded.
            keyCode = PressedKeys.FirstOrDefault(key => key is Key.Control_L or Key.Control_R);
            // Sends a release for the recorded Control key once the modifier is no longer set.
            processKeys = !eventKey.State.HasFlag(ModifierType.ControlMask) && keyCode != 0;
        }

        if (processKeys)
        {
            _ = KeyboardManager.SendKey(keyCode, isDown, Terminal);
        }
    }

    /// <summary>
    /// ConnectBefore runs the handler before the terminal's default handling; left or right button
    /// clicks focus the terminal.
    /// </summary>
    [ConnectBefore]
    private void OnButtonPressed(object sender, ButtonPressEventArgs args)
    {
        if (args.Event.Button is 1 or 3)
        {
            FocusContent();
        }
    }

    [ConnectBefore]
    private void OnKeyPressed(object sender, KeyPressEventArgs args)
    {
        var eventKey = args.Event;
        ProcessEventKey(eventKey);
        // Control keys are added here too, because ProcessEventKey returning early does not stop
        // recording.
        if (!PressedKeys.Contains(eventKey.Key))
        {
            PressedKeys.Add(eventKey.Key);
        }
    }

    [ConnectBefore]
    private void OnKeyReleased(object sender, KeyReleaseEventArgs args)
    {
        var eventKey = args.Event;
        ProcessEventKey(eventKey);
        if (PressedKeys.Contains(eventKey.Key))
        {
            PressedKeys.Remove(eventKey.Key);
        }
    }

    private void OnFocusIn(object sender, FocusInEventArgs args)
    {
        // NOTE: Prevent control state to get stuck after focusing the terminal.
        foreach (var key in PressedKeys)
        {
            // The handler is unhooked around each synthetic release, in case SendKey raises
            // KeyReleaseEvent and OnKeyReleased removes from PressedKeys while it is being
            // enumerated.
            Terminal.KeyReleaseEvent -= OnKeyReleased;
            _ = KeyboardManager.SendKey(key, false, Terminal);
            Terminal.KeyReleaseEvent += OnKeyReleased;
        }
        PressedKeys.Clear();
    }
}
