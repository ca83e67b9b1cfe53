/*
 * Sets one of three style classes on the control the behavior is attached to, chosen from a volume
 * clamped to 0–1. speaker0 marks exactly zero, speakerBelow50 marks values under half, and
 * speakerAbove50 marks half and above. The classes are applied on attach and refreshed on each
 * volume change while attached. All three are removed when detaching.
 */
using System;
using Avalonia.Data;

namespace Avalonia.Themes.MiniBehaviors;

internal class VolumePseudoClassBehavior : MiniBehavior
{
    /// <summary>
    /// Values are clamped into 0 to 1 before they are stored, so 1.4 is stored as 1 and shows
    /// speakerAbove50.
    /// </summary>
    public static readonly StyledProperty<double> CurrentVolumeProperty =
        AvaloniaProperty.Register<VolumePseudoClassBehavior, double>(
            nameof(CurrentVolume),
            defaultValue: 0d,
            inherits: false,
            defaultBindingMode: BindingMode.OneWay,
            validate: null,
            coerce: (_, value) => Math.Clamp(value, 0d, 1d),
            enableDataValidation: false);

    /// <summary>
    /// Tracks attachment so that volume changes arriving before OnAttached or after OnDetaching
    /// leave the control's classes alone.
    /// </summary>
    private bool isAttached;

    static VolumePseudoClassBehavior()
    {
        CurrentVolumeProperty.Changed.AddClassHandler<VolumePseudoClassBehavior>((s, _) => CurrentVolumePropertyChanged(s));
    }

    public double CurrentVolume
    {
        get => GetValue(CurrentVolumeProperty);
        set => SetValue(CurrentVolumeProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        isAttached = true;
        UpdatePseudoClasses(CurrentVolume);
    }

    private static void CurrentVolumePropertyChanged(VolumePseudoClassBehavior sender)
    {
        // Changes before attach are ignored. The classes are first set from the current volume
        // when attaching.
        if (!sender.isAttached)
            return;

        sender.UpdatePseudoClasses(sender.CurrentVolume);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        isAttached = false;

        if (AssociatedObject != null)
        {
            AssociatedObject.Classes.Remove("speaker0");
            AssociatedObject.Classes.Remove("speakerBelow50");
            AssociatedObject.Classes.Remove("speakerAbove50");
        }
    }

    private void UpdatePseudoClasses(double volume)
    {
        if (AssociatedObject != null)
        {
            // For example, 0 sets speaker0, 0.3 sets speakerBelow50 and 0.5 sets speakerAbove50,
            // and each of these clears the other two.
            AssociatedObject.Classes.Set("speaker0", volume == 0d);
            AssociatedObject.Classes.Set("speakerBelow50", volume > 0d && volume < 0.5);
            AssociatedObject.Classes.Set("speakerAbove50", volume >= 0.5);
        }
    }
}
