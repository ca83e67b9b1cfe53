/*
 * Builds diagnostic records and routes each one to a single destination. The Log overloads create
 * an entry stamped with local time and merge the caller's metadata with the exception's Data. They
 * then pass the entry to the sink returned by the configured provider. When no provider is set, or
 * it returns null, the text from ToString goes to Avalonia's logger under the MediaPlayer area,
 * but only if that area is enabled. The Type overload takes the component from the type name and
 * infers the backend from name patterns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Avalonia.Media;

/// <summary>
/// Unified immutable diagnostic record produced by <see cref="MediaPlayer"/>,
/// media sessions, renderers, backend readers, sinks, and platform integration
/// services.
/// </summary>
public sealed record MediaPlayerLogEntry
{
    public MediaPlayerLogEntry(
        DateTimeOffset timestamp,
        Logging.LogEventLevel level,
        string component,
        string message)
    {
        // Both checks reject null, empty and whitespace-only values, so every entry has a
        // component and a message to print.
        if (string.IsNullOrWhiteSpace(component)) throw new ArgumentException("A log component is required.", nameof(component));
        if (string.IsNullOrWhiteSpace(message)) throw new ArgumentException("A log message is required.", nameof(message));
        Timestamp = timestamp;
        Level = level;
        Component = component;
        Message = message;
    }

    public DateTimeOffset Timestamp { get; }
    public Logging.LogEventLevel Level { get; }
    public string Component { get; }
    public string? Backend { get; init; }
    public string Message { get; }
    public Exception? Exception { get; init; }
    public IReadOnlyDictionary<string, string>? Metadata { get; init; }
    public override string ToString()
    {
        // The output is the timestamp, the level and component in brackets, an optional backend,
        // the message, then " | key=value" pairs and, on a new line, the exception text.
        var text = new StringBuilder()
            .Append(Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff"))
            .Append(" [").Append(Level).Append("] [")
            .Append(Component).Append(']');
        if (!string.IsNullOrWhiteSpace(Backend)) text.Append(" [").Append(Backend).Append(']');
        text.Append(' ').Append(Message);
        if (Metadata is { Count: > 0 })
        {
            foreach (var item in Metadata)
                text.Append(" | ").Append(item.Key).Append('=').Append(SingleLine(item.Value));
        }
        if (Exception is not null) text.AppendLine().Append(Exception);
        return text.ToString();
    }
    /// <summary>
    /// Values are flattened so all metadata pairs stay on the entry's first line; only the
    /// exception text spans later lines.
    /// </summary>
    private static string SingleLine(string value) => value.Replace('\r', ' ').Replace('\n', ' ');
}

internal static class MediaPlayerLogDispatcher
{
    private const string MediaPlayerLogArea = "MediaPlayer";
    /// <summary>
    /// Stores a provider rather than a sink, so the destination is looked up on every Log call and
    /// can change or disappear without reconfiguring.
    /// </summary>
    private static Func<Action<MediaPlayerLogEntry>?>? s_sinkProvider;

    /// <summary>
    /// The volatile write pairs with the volatile read in Log, so a provider set on one thread is
    /// seen by loggers on other threads.
    /// </summary>
    internal static void Configure(Func<Action<MediaPlayerLogEntry>?> sinkProvider)
        => Volatile.Write(ref s_sinkProvider, sinkProvider);

    internal static void Log(Logging.LogEventLevel level, Type componentType, string message, Exception? exception = null, IReadOnlyDictionary<string, string>? metadata = null)
    {
        ArgumentNullException.ThrowIfNull(componentType);
        // The backend is null when InferBackendName matches no pattern.
        Log(level, componentType.Name, message, InferBackendName(componentType), exception, metadata);
    }

    internal static void Log(Logging.LogEventLevel level, string component, string message, string? backend = null, Exception? exception = null, IReadOnlyDictionary<string, string>? metadata = null)
    {
        var entry = new MediaPlayerLogEntry(DateTimeOffset.Now, level, component, message)
        {
            Backend = backend,
            Exception = exception,
            Metadata = CombineMetadata(metadata, exception)
        };
        // A sink that is present receives every level without filtering; the level check applies
        // only on the fallback path.
        var sink = Volatile.Read(ref s_sinkProvider)?.Invoke();
        if (sink is not null)
            sink(entry);
        else if (Logging.Logger.Sink is { } legacySink
                 && legacySink.IsEnabled(level, MediaPlayerLogArea))
            legacySink.Log(level, MediaPlayerLogArea, entry.Component, entry.ToString());
    }

    internal static string? InferBackendName(Type componentType)
    {
        var fullName = componentType.FullName ?? componentType.Name;
        // The checks run in order and the first hit wins. For example, a type named MFVlcReader
        // yields VLC, because the Vlc test comes before the MF prefix test.
        if (fullName.Contains(".Media.Vlc", StringComparison.Ordinal)
            || componentType.Name.Contains("Vlc", StringComparison.Ordinal)) return "VLC";
        if (fullName.Contains(".MediaFoundation.", StringComparison.Ordinal)
            || componentType.Name.StartsWith("MF", StringComparison.Ordinal)) return "MediaFoundation";
        if (fullName.Contains(".AVFoundation.", StringComparison.Ordinal)
            || componentType.Name.Contains("AVFoundation", StringComparison.Ordinal)) return "AVFoundation";
        if (fullName.Contains(".Media.Android.", StringComparison.Ordinal)
            || componentType.Name.Contains("Android", StringComparison.Ordinal)) return "Android";
        return null;
    }

    /// <summary>
    /// Returns null when there is neither metadata nor exception data; otherwise it returns a new
    /// ordinal dictionary, so the caller's dictionary is never modified.
    /// </summary>
    private static IReadOnlyDictionary<string, string>? CombineMetadata(IReadOnlyDictionary<string, string>? metadata, Exception? exception)
    {
        Dictionary<string, string>? combined = null;
        if (metadata is not null)
            combined = new Dictionary<string, string>(metadata, StringComparer.Ordinal);

        // Preserve the exception's diagnostic data alongside the supplied metadata.
        var data = exception?.Data;
        if (data is not { Count: > 0 })
            return combined;

        // Exception data overwrites caller metadata on duplicate keys; for example, metadata
        // code=1 with Data["code"]=2 yields code=2.
        combined ??= new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (DictionaryEntry item in data)
        {
            if (item.Key is null || item.Value is null)
                continue;

            var key = item.Key.ToString();
            var value = item.Value.ToString();
            // Pairs whose key or value text is empty or whitespace after ToString are dropped.
            if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(value))
                combined[key] = value;
        }
        return combined;
    }
}
