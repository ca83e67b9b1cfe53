/*
 * Describes where media comes from: a URI, an open stream, or a storage file with a preference
 * between reading it as a stream or by URI. URI sources compare by URI, storage file sources by
 * file and priority, and stream sources by an id taken from a shared counter. StreamSource's
 * Dispose closes its stream, while the other two Dispose methods do nothing.
 */
using System;
using System.IO;
using System.Threading;
using Avalonia.Platform.Storage;

namespace Avalonia.Media;

public abstract class MediaSource : IDisposable
{
    public abstract void Dispose();
}


public sealed class UriSource : MediaSource, IEquatable<UriSource>
{
    public Uri Source { get; }

    public UriSource(Uri source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        Source = source;
    }

    public UriSource(string source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        // new Uri requires an absolute URI, so a relative or malformed string throws
        // UriFormatException here.
        Source = new Uri(source);
    }

    public bool Equals(UriSource? other)
    {
        if (other == null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        return Source.Equals(other.Source);
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        // Because the class is sealed, this check rejects only other media source kinds and
        // unrelated objects.
        if (obj.GetType() != this.GetType())
            return false;

        return Equals((UriSource)obj);
    }

    public override int GetHashCode()
    {
        return Source.GetHashCode();
    }

    public override void Dispose()
    {

    }
}
public sealed class StreamSource : MediaSource, IEquatable<StreamSource>
{
    /// <summary>
    /// Shared by all instances; Interlocked.Increment gives each instance a distinct id starting at
    /// 1, even when instances are created on several threads.
    /// </summary>
    private static long _count = 0;
    private bool _disposed = false;
    private readonly Stream _targetStream;
    private readonly long _id;

    public Stream TargetStream
    {
        get
        {
            if (_disposed) throw new ObjectDisposedException(nameof(_targetStream));
            if (_targetStream == null) throw new NullReferenceException(nameof(_targetStream));
            return _targetStream;
        }
    }

    public StreamSource(Stream targetStream)
    {
        this._targetStream = targetStream;
        _id = Interlocked.Increment(ref _count);
    }

    public bool IsSeekable
    {
        get
        {
            // Returns false after disposal, while TargetStream throws.
            if (_disposed)
                return false;
            return _targetStream.CanSeek;
        }
    }

    public bool Equals(StreamSource? other)
    {
        if (other is null)
            return false;
        // Two instances wrapping the same stream are still unequal, since each has its own id.
        return other._id == _id;
    }

    public override void Dispose()
    {
        // The flag makes repeated Dispose calls close the stream only once.
        if (!_disposed)
        {
            _targetStream.Dispose();
            _disposed = true;
        }
    }
}


public enum StorageFileSourcePriority
{
    StreamFirst,
    UriFirst,
}
public sealed class StorageFileSource : MediaSource, IEquatable<StorageFileSource>
{
    public StorageFileSourcePriority Priority { get; }

    public IStorageFile Source { get; }

    public StorageFileSource(IStorageFile source, StorageFileSourcePriority priority = StorageFileSourcePriority.StreamFirst)
    {
        this.Priority = priority;
        Source = source ?? throw new ArgumentNullException(nameof(source));
    }

    public bool Equals(StorageFileSource? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(this, other))
            return true;
        return Source.Equals(other.Source) && Priority.Equals(other.Priority);
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        return Equals((StorageFileSource)obj);
    }

    public override int GetHashCode()
    {
        // Hashes only the file, so sources that differ only in priority share a hash but stay
        // unequal.
        return Source.GetHashCode();
    }

    public override void Dispose()
    {
        
    }
}
