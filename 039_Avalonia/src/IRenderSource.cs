using System.ComponentModel;
using Avalonia;
using Avalonia.Media;

internal interface IRenderSource : INotifyPropertyChanged
{
    MediaRenderer Renderer { get; }

    MediaStatistics Statistics { get; }
}

/// <summary>
/// OnAttach gives the host the visual it renders into.
/// </summary>
internal interface IVisualHost : IRenderSource, INotifyPropertyChanged
{
    void OnAttach(Visual visual);
}
