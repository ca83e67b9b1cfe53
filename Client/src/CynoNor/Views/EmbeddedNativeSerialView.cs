// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view of a serial entry's
// terminal tab, found by ViewLocator for EmbeddedNativeSerialViewModel. It shows the terminal's buffer (refreshed as
// often as the GTK terminal host refreshes) and sends what is typed to the terminal, special keys as terminal keys.
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;
using Daldevel.CynoNor;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager.CynoNor.Views
{
    public class EmbeddedNativeSerialView : BaseAvaloniaView<EmbeddedNativeSerialViewModel>
    {
        private static readonly Dictionary<Key, TerminalKeys> keys = new()
        {
            [Key.Enter] = TerminalKeys.TERMINAL_KEY_ENTER, [Key.Tab] = TerminalKeys.TERMINAL_KEY_TAB,
            [Key.Back] = TerminalKeys.TERMINAL_KEY_BACKSPACE, [Key.Escape] = TerminalKeys.TERMINAL_KEY_ESCAPE,
            [Key.Up] = TerminalKeys.TERMINAL_KEY_UP, [Key.Down] = TerminalKeys.TERMINAL_KEY_DOWN,
            [Key.Right] = TerminalKeys.TERMINAL_KEY_RIGHT, [Key.Left] = TerminalKeys.TERMINAL_KEY_LEFT,
            [Key.Delete] = TerminalKeys.TERMINAL_KEY_DELETE, [Key.Home] = TerminalKeys.TERMINAL_KEY_HOME,
            [Key.End] = TerminalKeys.TERMINAL_KEY_END,
        };

        private readonly TextBlock output = new TextBlock { FontFamily = new FontFamily("monospace") };
        private readonly DispatcherTimer refresh = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };

        public EmbeddedNativeSerialView()
        {
            Focusable = true;
            Content = new ScrollViewer { Content = output };
            refresh.Tick += (_, _) => output.Text = ViewModel?.Terminal.GetTerminalOutput();
            KeyDown += OnKeyDown;
            TextInput += OnTextInput;
            // The terminal's grid follows the view (and the remote side with it), as the GTK terminal host sizes it.
            SizeChanged += (_, e) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.Terminal.Frame = new CoreGraphics.CGRect(0, 0, e.NewSize.Width, e.NewSize.Height);
                }
            };
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            refresh.Start();
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            refresh.Stop();
            base.OnDetachedFromVisualTree(e);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel != null && keys.TryGetValue(e.Key, out var key))
            {
                ViewModel.Terminal.Send(key, TerminalModifier.NONE);
                e.Handled = true;
            }
        }

        private void OnTextInput(object sender, TextInputEventArgs e)
        {
            if (ViewModel != null && !string.IsNullOrEmpty(e.Text))
            {
                ViewModel.Terminal.Send(e.Text);
                e.Handled = true;
            }
        }
    }
}
