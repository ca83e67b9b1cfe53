/*
 * Supplies tooltip content made of a display string and an optional key gesture, plus a read-only
 * text form of the gesture that OnPropertyChanged rewrites whenever the gesture changes.
 * CreateHosted wraps a new instance in a ToolTip and gives that ToolTip a ControlTheme looked up
 * through a resource host.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Styling;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

public class EditorToolTip : TemplatedControl {
    // Public Static Properties
    public static readonly StyledProperty<string?> DisplayTextProperty =
        AvaloniaProperty.Register<EditorToolTip, string?>(nameof(DisplayText));
    
    public static readonly StyledProperty<KeyGesture?> GestureProperty =
        AvaloniaProperty.Register<EditorToolTip, KeyGesture?>(nameof(Gesture));
    
    /// <summary>
    /// Read-only from outside, because its only writer is OnPropertyChanged; SetAndRaise raises the
    /// change notification so that template bindings update.
    /// </summary>
    public static readonly DirectProperty<EditorToolTip, string?> GestureTextProperty =
        AvaloniaProperty.RegisterDirect<EditorToolTip, string?>(nameof(GestureText), o => o.GestureText);
    
    // Non-static Public Properties
    public string? DisplayText {
        get => this.GetValue(DisplayTextProperty);
        set => this.SetValue(DisplayTextProperty, value);
    }

    public KeyGesture? Gesture {
        get => this.GetValue(GestureProperty);
        set => this.SetValue(GestureProperty, value);
    }
    
    public string? GestureText {
        get => this.myGestureText;
        private set => this.SetAndRaise(GestureTextProperty, ref this.myGestureText, value);
    }
    
    // Public static methods
    public static ToolTip CreateHosted(Control resourceHost, string? displayText, KeyGesture? gesture) {
        EditorToolTip content = new EditorToolTip() { DisplayText = displayText, Gesture = gesture };
        ToolTip toolTip = new ToolTip() { Content = content };
        // The theme is applied only when the key resolves from resourceHost and the resource is a
        // ControlTheme; otherwise the ToolTip keeps its default theme.
        if (resourceHost.TryFindResource("EditorToolTipChromeTheme", null, out object? theme) && theme is ControlTheme typed) {
            toolTip.Theme = typed;
        }

        return toolTip;
    }
    
    // OnXXX Methods
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change) {
        base.OnPropertyChanged(change);
        if (change.Property == GestureProperty) {
            // A null gesture, or a value that is not a KeyGesture, leaves GestureText null.
            this.GestureText = (change.NewValue as KeyGesture)?.ToString("p", null);
        }
    }
    
    private string? myGestureText;
}
