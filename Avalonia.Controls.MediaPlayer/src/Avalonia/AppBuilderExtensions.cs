using Avalonia.Media;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Avalonia;

/// <summary>
/// Provides extension methods for customizing and extending the behavior of the <see cref="AppBuilder"/> class.
/// </summary>
/// <remarks>The methods in this class enable configuration of platform-specific and backend-specific options when
/// initializing an Avalonia application. Use these extensions to integrate custom media player options or backends
/// without modifying application setup code directly.</remarks>
public static class AppBuilderExtensions
{
    /// <summary>
    /// Sets the configuration options for the media player used by the application.
    /// </summary>
    /// <param name="app">The application builder instance used to configure the app.</param>
    /// <param name="options">The media player options to apply.</param>
    /// <returns>The same <see cref="AppBuilder"/> instance, allowing for fluent API chaining.</returns>
    public static AppBuilder WithMediaPlayerOptions(this AppBuilder app, MediaPlayerOptions options)
    {
        // Configured on every call, even when options is null. The lambda reads Options each time
        // it runs instead of capturing this argument, so a later replacement of Options changes
        // the log sink.
        MediaPlayerLogDispatcher.Configure(() => IMediaBackendProvider.Options?.LogSink);
        // A null options leaves the current Options untouched without throwing, unlike
        // UseCustomMediaBackend.
        if (options is not null)
        {
            // Replaces the whole Options object with no merging, so the last call wins.
            IMediaBackendProvider.Options = options;
        }

        return app;
    }

    /// <summary>
    /// Registers a custom media backend with the application that uses the specified asynchronous factory method for
    /// session creation.
    /// </summary>
    /// <remarks>Call this method before building the application to ensure the custom backend is used for media
    /// playback. The provided delegate is responsible for creating backend sessions as required by the application
    /// lifecycle.</remarks>
    /// <param name="app">The application builder instance to configure with the custom media backend.</param>
    /// <param name="openAsync">A delegate that creates and opens a custom media backend session for a specified media source. The delegate
    /// receives the media source and a cancellation token, and must return a ValueTask that resolves to the backend
    /// session instance.</param>
    /// <returns>The same AppBuilder instance, allowing for fluent chaining of configuration calls.</returns>
    public static AppBuilder UseCustomMediaBackend(
        this AppBuilder app,
        Func<MediaSource, CancellationToken, ValueTask<ICustomMediaBackendSession>> openAsync)
    {
        ArgumentNullException.ThrowIfNull(app);
        ArgumentNullException.ThrowIfNull(openAsync);

        // Replaces any earlier provider, so the last registration wins. openAsync is stored here
        // and not invoked.
        IMediaBackendProvider.Current = new CustomMediaBackendFactory(openAsync);
        return app;
    }

    /// <summary>
    /// Provides a media backend implementation that uses a custom asynchronous method to open backend sessions.
    /// </summary>
    /// <remarks>This class enables scenarios where media playback backend selection or instantiation needs to
    /// be controlled by the consumer. Use this factory when you need runtime-configurable media backends, such as
    /// custom platform integrations or advanced playback scenarios.</remarks>
    private sealed class CustomMediaBackendFactory : IMediaBackendProvider
    {
        private readonly Func<MediaSource, CancellationToken, ValueTask<ICustomMediaBackendSession>> _openAsync;

        /// <summary>
        /// Each CreateBackend call wraps the same stored delegate, so every backend from this
        /// factory opens sessions through one shared callback.
        /// </summary>
        public CustomMediaBackendFactory(
            Func<MediaSource, CancellationToken, ValueTask<ICustomMediaBackendSession>> openAsync)
        {
            _openAsync = openAsync;
        }

        /// <summary>
        /// Gets a value indicating whether the current platform supports this implementation.
        /// </summary>
        public bool IsSupportedOnPlatform => true;

        /// <summary>
        /// Creates a new custom media backend instance using the configured callback for opening backend
        /// sessions.
        /// </summary>
        /// <returns>A new <see cref="IRenderSource"/> instance that uses the provided callback to open backend sessions.
        /// </returns>
        public IRenderSource CreateBackend() =>
            new CustomMediaBackend(_openAsync);
    }
}
