/*
 * Layers handle interfaces, each disposable: one exposes a raw pointer, the next adds an owning
 * MediaLibrary, and the last adds a MediaEventManager resource.
 */
using System;

internal interface IHandle : IDisposable
{
    unsafe void* Pointer { get; }
}

internal interface IOwnedHandle : IHandle, IDisposable
{
    MediaLibrary Owner { get; }
}

internal interface IManagedHandle : IOwnedHandle, IHandle, IDisposable
{
    MediaEventManager Resource { get; }
}
