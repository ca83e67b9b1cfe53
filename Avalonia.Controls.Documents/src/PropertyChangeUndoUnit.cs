/*
 * Records one Avalonia property change on an object and replays it: Undo writes back the old value
 * and Redo the new one, both at local-value priority.
 */
using System;
using Avalonia;
using Avalonia.Data;
using Avalonia.Controls.Documents.Undo;

internal sealed class PropertyChangeUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly AvaloniaObject _obj;
    private readonly AvaloniaProperty _property;
    private readonly object? _oldValue;
    private readonly object? _newValue;

    internal AvaloniaObject Target => _obj;
    internal AvaloniaProperty Property => _property;
    internal object? OldValue => _oldValue;
    internal object? NewValue => _newValue;

    public PropertyChangeUndoUnit(AvaloniaObject target, AvaloniaProperty property, object? oldValue, object? newValue)
    {
        _obj = target ?? throw new ArgumentNullException(nameof(target));
        _property = property ?? throw new ArgumentNullException(nameof(property));
        _oldValue = oldValue;
        _newValue = newValue;
    }

    public PropertyChangeUndoUnit(AvaloniaObject obj, AvaloniaPropertyChangedEventArgs args)
        : this(obj, args.Property, args.OldValue, args.NewValue)
    {
    }

    public string Description => "Change " + _property.Name;

    public void Undo() => RestoreValue(_oldValue);

    public void Redo() => RestoreValue(_newValue);

    public bool CanMergeWith(IMergeableUndoUnit unit) => false;

    /// <summary>
    /// The copy keeps this unit's old value, so undoing it returns the property to its state before
    /// the first recorded change, even after several updates.
    /// </summary>
    internal PropertyChangeUndoUnit WithNewValue(object? newValue)
    {
        return new PropertyChangeUndoUnit(_obj, _property, _oldValue, newValue);
    }

    private void RestoreValue(object? value)
    {
        // UnsetValue means the property had no local value, so clearing it lets the property fall
        // back to lower-priority values instead of storing the sentinel.
        if (value == AvaloniaProperty.UnsetValue)
        {
            _obj.ClearValue(_property);
        }
        else
        {
            _obj.SetValue(_property,
                value!,
                BindingPriority.LocalValue
            );
        }
    }
}
