using Avalonia.Controls;

namespace Avalonia.Themes.MiniBehaviors;

/// <summary>
/// A behaviour attached to one control: Attach sets AssociatedObject and calls OnAttached, Detach
/// calls OnDetaching and clears it.
/// </summary>
internal abstract class MiniBehavior : AvaloniaObject
{
    public Control? AssociatedObject { get; private set; }

    public void Attach(Control control)
    {
        AssociatedObject = control;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
}
