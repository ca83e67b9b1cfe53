namespace PririLix.Avalonia.Core;

/// <summary>How the remote screen is fitted into the view.</summary>
public enum ScaleMode
{
    /// <summary>Scaled to fit the view, keeping its aspect ratio.</summary>
    Fit,

    /// <summary>Remote pixels at <see cref="SessionViewBase.ZoomFactor"/> times their size, scrolled when larger than the view.</summary>
    Native,

    /// <summary>Stretched to fill the view, times the optional stretch zoom multipliers.</summary>
    Stretch,
}
