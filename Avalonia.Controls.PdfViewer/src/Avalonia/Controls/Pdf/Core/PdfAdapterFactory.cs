/*
 * Chooses one adapter factory from a registry kept in priority order and creates PDF adapters
 * through it. Registering a factory re-sorts the list with the highest priority first and clears
 * the cached choice. GetFactory caches the first factory that reports support, registers the
 * default factory when the list is empty, and throws PlatformNotSupportedException when no factory
 * is supported. Every read or write of the list and the cache happens under one lock.
 */
using System;
using System.Collections.Generic;
namespace Avalonia.Controls.Pdf.Core;
public static class PdfAdapterFactory
{
    private static readonly List<IPdfAdapterFactory> s_factories = new();
    private static readonly object s_lock = new();
    private static IPdfAdapterFactory? s_selectedFactory;
    public static void RegisterFactory(IPdfAdapterFactory factory)
    {
        lock (s_lock)
        {
            s_factories.Add(factory);
            // List.Sort is not stable, so factories with equal priority can end up in any order.
            s_factories.Sort((a, b) => b.Priority.CompareTo(a.Priority));
            // Clearing the cached choice lets a factory registered later take over if it outranks
            // the one picked before.
            s_selectedFactory = null;
        }
    }
    public static IPdfAdapter CreateAdapter()
        => GetFactory().CreateAdapter();
    public static IPdfAdapterFactory GetFactory()
    {
        lock (s_lock)
        {
            if (s_selectedFactory is not null)
                return s_selectedFactory;
            if (s_factories.Count == 0)
                RegisterDefaultFactories();
            foreach (var factory in s_factories)
            {
                if (factory.IsSupported)
                {
                    s_selectedFactory = factory;
                    return factory;
                }
            }
            throw new PlatformNotSupportedException("No PDF adapter factory is available for the current platform.");
        }
    }
    public static bool IsSupported
    {
        get
        {
            try
            {
                GetFactory();
                return true;
            }
            catch (PlatformNotSupportedException)
            {
                return false;
            }
        }
    }
    internal static void ResetFactories()
    {
        lock (s_lock)
        {
            s_factories.Clear();
            s_selectedFactory = null;
        }
    }
    private static void RegisterDefaultFactories()
    {
        RegisterFactory(new DefaultPdfAdapterFactory());
    }
}
