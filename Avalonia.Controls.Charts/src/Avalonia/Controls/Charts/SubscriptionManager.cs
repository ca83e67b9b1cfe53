using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Tracks the collection and property handlers a map layer attached, so each is attached once and
/// all can be detached together.
/// </summary>
internal sealed class SubscriptionManager
{
    private readonly HashSet<(INotifyCollectionChanged, NotifyCollectionChangedEventHandler)> _collections = new();
    private readonly HashSet<(AvaloniaObject, EventHandler<AvaloniaPropertyChangedEventArgs>)> _properties = new();

    public void Observe(INotifyCollectionChanged collection, NotifyCollectionChangedEventHandler handler)
    {
        if (_collections.Add((collection, handler)))
            collection.CollectionChanged += handler;
    }

    public void Unobserve(INotifyCollectionChanged collection, NotifyCollectionChangedEventHandler handler)
    {
        if (_collections.Remove((collection, handler)))
            collection.CollectionChanged -= handler;
    }

    public void Observe(AvaloniaObject source, EventHandler<AvaloniaPropertyChangedEventArgs> handler)
    {
        if (_properties.Add((source, handler)))
            source.PropertyChanged += handler;
    }

    public void Unobserve(AvaloniaObject source, EventHandler<AvaloniaPropertyChangedEventArgs> handler)
    {
        if (_properties.Remove((source, handler)))
            source.PropertyChanged -= handler;
    }

    public void Clear()
    {
        foreach (var (collection, handler) in _collections)
            collection.CollectionChanged -= handler;
        foreach (var (source, handler) in _properties)
            source.PropertyChanged -= handler;
        _collections.Clear();
        _properties.Clear();
    }
}
