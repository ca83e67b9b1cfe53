/*
 * Plays media through a Media Foundation engine wrapper and passes its frames to a renderer that
 * draws into the attached visual. Initialization binds the current graphics device to a DXGI
 * device manager. Opening a source builds a new engine on that manager, subscribes OnMediaEvent
 * and moves State to Preparing. Engine events become queued async work, UI-thread posts, or
 * pending flags that HandlePendingFlags later turns into property notifications. Play, pause and
 * stop check State before touching the engine and send a matching PlayerCommand to the renderer;
 * discarded render targets wait in a dispose queue until uninitialization drains it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using Vortice.Direct3D11;
using Vortice.MediaFoundation;

/// <summary>
/// Provides media playback capabilities using Media Foundation.
/// </summary>
internal partial class MediaFoundationPlayer : MediaBackend<MediaPlayerRenderer>
{
	/// <summary>
	/// Interval in milliseconds of the background dispatcher timer that keeps sending Step commands
	/// while paused, so the renderer can draw a frame without playback running.
	/// </summary>
	const int FirstFrameTimeout = 100;

	private MediaFoundationPlayer2? _mediaEngine;
	private TimeSpan _position;
	private GraphicsDevice? _graphicsDevice;
	private bool _isMuted;
	private MediaSource? _source;
	private ConcurrentQueue<IDisposable>? _disposeCollector;
	private IMFDXGIDeviceManager? _manager;
	private PixelSize _viewportSize;
	private object? _surface;
	private IDisposable? _renderTarget;
	private bool _loopEnabled;
	private object? _renderSurface;
	private StreamState _renderMode;
	private IDisposable? _renderTimer;
	private bool _surfaceDirty;
	private bool _isAttached;
	private TimeSpan? _naturalDuration = TimeSpan.Zero;
	private double _volume = 1;

	protected override MediaPlayerRenderer CreateRenderer(Action readyAction, Action stateChangedAction)
	{
		return new MediaPlayerRenderer(readyAction, stateChangedAction)
		{
			ContentSource = GetSurface
		};
	}

	protected override MediaPlayerRenderer CreateExplicitRenderer()
	{
		return new MediaPlayerRenderer()
		{
			ContentSource = GetSurface
		};
	}

	/// <summary>
	/// Starts Media Foundation once per process, before any instance exists. The Failure result of
	/// MFStartup is read and discarded, so a failed startup is not reported here.
	/// </summary>
	static MediaFoundationPlayer()
	{
		_ = MediaFactory.MFStartup(false).Failure;
	}

	private StreamState CurrentRenderMode => Renderer2?.RenderMode ?? StreamState.Idle;

	/// <inheritdoc/>
	public override MediaSource? Source => _source;

	private void SetSourceProperty(MediaSource? value)
	{
		SetField(ref _source, value, PropertyArgs.SourceArgs);
	}

	/// <inheritdoc/>
	public override TimeSpan Position => _position;

	/// <summary>
	/// Starts at TimeSpan.Zero and changes only when a DurationChange event posts the engine's
	/// duration to the UI thread.
	/// </summary>
	public override TimeSpan? Duration => _naturalDuration;

	/// <inheritdoc/>
	public override bool IsSeekable => _mediaEngine?.CanSeek ?? false;

	/// <inheritdoc/>
	public override bool IsBuffering => _mediaEngine?.IsBuffering ?? false;

	/// <inheritdoc/>
	public override double? BufferProgress => _mediaEngine?.BufferedFraction ?? 0d;

	/// <inheritdoc/>
	public override double Volume
	{
		get => _volume;
		// The value is always stored, so OpenSourceAsync can apply it to the next engine. It
		// reaches the current engine only when unmuted and State is Initialized or later but
		// before Loading.
		set
		{
			_volume = value;

			if (_isMuted) return;

			if (State < PlayerState.Initialized || State >= PlayerState.Loading) return;

			if (_mediaEngine is null) return;

			// The queued action reads _volume when it runs, so several quick sets apply only the
			// latest value.
			EnqueueAction(() =>
			{
				_mediaEngine.Volume = _volume;
			});
		}
	}

	/// <inheritdoc/>
	public override bool IsLoopingEnabled
	{
		get => _loopEnabled;
		// Stored first for the same reason as Volume. The engine is captured in a local so the
		// queued action targets the engine present at set time, even if OpenSourceAsync replaces
		// _mediaEngine before it runs.
		set
		{
			_loopEnabled = value;
			if (State < PlayerState.Initialized || State >= PlayerState.Loading)
				return;
			var player = _mediaEngine;

			if (player is not null)
			{
				EnqueueAction(() =>
				{
					player.Loop = _loopEnabled;
				});
			}
		}
	}

	/// <inheritdoc/>
	public override bool IsMuted
	{
		get => _isMuted;
		// Unlike Volume and IsLoopingEnabled, a value set outside the allowed states is discarded,
		// not stored. A missing engine raises an error instead of doing nothing.
		set
		{
			if (State < PlayerState.Initialized || State >= PlayerState.Loading)
				return;

			if (_mediaEngine is null)
			{
				RaiseError("Backend _mediaPlayer is already null.", null, null);
				return;
			}

			_isMuted = value;
			EnqueueAction(() =>
			{
				_mediaEngine.Muted = _isMuted;
			});
		}
	}

	/// <inheritdoc/>
	public override bool HasVideo => _mediaEngine?.HasVideo2 ?? false;

	/// <inheritdoc/>
	public override MediaStatistics? Statistics => _mediaEngine?.Statistics;

	public override event EventHandler<NaturalSizeChangedEventArgs>? NaturalSizeChanged;

	/// <inheritdoc/>
	async protected override Task InitializeCoreAsync()
	{
		// A second call while Initializing or Initialized reports an error and leaves the existing
		// device manager untouched.
		if (State is PlayerState.Initializing or PlayerState.Initialized)
		{
			RaiseError("Backend is already initializing or initialized.", null, null);
			return;
		}

		_graphicsDevice = GraphicsDevice.Current;
		// Turns on Direct3D 11 multithread protection for the shared device before Media
		// Foundation uses it through the device manager. The queried interface is released
		// immediately afterwards.
		var multithread = _graphicsDevice.Device?.QueryInterface<ID3D11Multithread>();
		if (multithread is not null)
		{
			multithread.SetMultithreadProtected(true);
			multithread.Dispose();
		}
		// DisposeSurface fills this queue and UnInitializeCoreAsync empties it.
		_disposeCollector = new ConcurrentQueue<IDisposable>();
		_manager = MediaFactory.MFCreateDXGIDeviceManager();
		// CheckError throws on a failed result, so State only reaches Initialized once the manager
		// is bound to the device.
		_manager.ResetDevice(_graphicsDevice.Device).CheckError();
		await SetStateAsync(PlayerState.Initialized);
	}

	private void OnMediaEvent(object? sender, MediaEngineEventArgs args)
	{
		// Events that change State go through EnqueueAsync or PostToUIThread instead of running
		// inline. Progress and buffering events only refresh cached values.
		switch (args.Event)
		{
			case MediaEngineEvent.Progress:
				UpdateBuffering();
				break;
			case MediaEngineEvent.Error:
				if (args is MediaEngineErrorEventArgs e)
				{
					RaiseError(e.Event, null, e.Details);
				}
				break;
			case MediaEngineEvent.Play:
				EnqueueAsync(SetBackendPlayingAsync);
				break;
			case MediaEngineEvent.Pause:
				EnqueueAsync(SetBackendPausedAsync);
				break;
			case MediaEngineEvent.LoadedMetadata:
				EnqueueAsync(ReloadAsync);
				break;
			case MediaEngineEvent.Playing:
				EnqueueAsync(SetPlayingStateAsync);
				break;
			case MediaEngineEvent.CanPlay:
				PostToUIThread(OnCanPlay);
				break;
			case MediaEngineEvent.Seeked:
				// After a seek while paused, and only if no timer is already running, this starts
				// a timer that steps the renderer every 100 ms. The callback returns false once
				// State leaves Paused, which ends the timer.
				if (State == PlayerState.Paused && _renderTimer is null)
				{
					PostToUIThread(() =>
					{
						_renderTimer = DispatcherTimer.Run(() =>
						{
							if (State == PlayerState.Paused)
							{
								SendRendererMessage(new PlayerCommand(HandlerCommand.Step, null));
							}
							return State == PlayerState.Paused;
						}, TimeSpan.FromMilliseconds(FirstFrameTimeout), DispatcherPriority.Background);
					});
				}
				break;
			case MediaEngineEvent.TimeUpdate:
				if (_mediaEngine is not null)
				{
					// The Third flag is always added. Position and the Render flag are added only
					// when the engine reports a duration, so media without a duration updates only
					// statistics.
					var flags = PendingFlags.Third;
					if (_mediaEngine.Duration.HasValue)
					{
						SetPosition(TimeSpan.FromSeconds(_mediaEngine.CurrentTime));
						flags |= PendingFlags.Render;
					}
					AddPendingFlags(flags);
				}
				break;
			case MediaEngineEvent.Ended:
				EnqueueAsync(OnPlaybackEndedAsync);
				break;
			case MediaEngineEvent.DurationChange:
				if (_mediaEngine is not null)
				{
					var duration = _mediaEngine.Duration;
					// The duration is read before posting, so the UI thread stores the value from
					// the time of the event.
					PostToUIThread(() => SetField(ref _naturalDuration, duration, PropertyArgs.DurationArgs));
				}
				break;
			case MediaEngineEvent.FormatChange:
				EnqueueAsync(ReloadAsync);
				break;
			case MediaEngineEvent.BufferingStarted:
			case MediaEngineEvent.BufferingEnded:
				UpdateBuffering();
				break;
			default:
				break;
		}
	}

	async private Task OnPlaybackEndedAsync()
	{
		// An end event during loading or teardown is ignored. Otherwise the render target is
		// dropped and State becomes Closed, which makes PlayCoreAsync rewind to zero on the next
		// play.
		if (State is PlayerState.Loading or PlayerState.Uninitializing or PlayerState.Closing)
		{
			return;
		}

		_renderTarget?.Dispose();
		_renderTarget = null;
		_surface = null;
		_renderSurface = null;
		await InvokeActionOnUIThreadAsync(() =>
		{
			SendRendererMessage(new PlayerCommand(HandlerCommand.Clear, null));
			State = PlayerState.Closed;
		});
	}

	/// <summary>
	/// Serves as ContentSource for both renderer factories. It returns null without an engine;
	/// otherwise it lets CreateRenderTarget run before returning the current render surface.
	/// </summary>
	private object? GetSurface()
	{
		if (_mediaEngine is null) return null;
		CreateRenderTarget();
		return _renderSurface;
	}

	/// <summary>
	/// Runs on LoadedMetadata, FormatChange, renderer attachment, and on play when no render target
	/// exists. It copies the engine's video size, applies it on the UI thread, then marks the
	/// surface dirty.
	/// </summary>
	async private Task ReloadAsync()
	{
		if (_mediaEngine is null) return;
		_viewportSize = _mediaEngine.VideoSize;
		await InvokeActionOnUIThreadAsync(ApplyVideoSize);
		await MarkSurfaceDirtyAsync();
	}

	/// <summary>
	/// Only raises the dirty flag; it is a Task so EnqueueAsync can queue it.
	/// </summary>
	async private Task MarkSurfaceDirtyAsync()
	{
		_surfaceDirty = true;
	}

	async protected override Task PlayCoreAsync()
	{
		var state = State;
		// Calls before initialization, or while already playing, return silently. Other states
		// outside Ready, Paused, Stopped and Closed raise an error; for example, Loading reports
		// "Cannot play in current state Loading".
		if (state <= PlayerState.Initialized || state == PlayerState.Playing)
		{
			return;
		}

		if (state is not (PlayerState.Ready or PlayerState.Paused or PlayerState.Stopped or PlayerState.Closed))
		{
			RaiseError($"Cannot play in current state {State}", null, null);
			return;
		}

		try
		{
			_renderTimer?.Dispose();
			_renderTimer = null;
			// Playback after Stopped or Closed rewinds to zero so it restarts from the beginning.
			if (State is PlayerState.Stopped or PlayerState.Closed)
			{
				_mediaEngine.PauseAndRewind();
				_mediaEngine.CurrentTime = 0;
			}
			// Stop and the end of playback drop the render target, so the video size and dirty
			// flag are refreshed before playing again.
			if (_renderTarget is null)
			{
				await ReloadAsync();
			}
			_mediaEngine.Play2();
			await InvokeActionOnUIThreadAsync(() =>
			{
				SendRendererMessage(new PlayerCommand(HandlerCommand.Resume, null));
			});
		}
		catch (Exception ex)
		{
			RaiseError(ex.Message, ex, null);
		}
	}

	async protected override Task PauseCoreAsync()
	{
		var state = State;
		// Pausing while Paused, Stopped or Closed is a silent no-op. Only Playing proceeds.
		if (state <= PlayerState.Initialized)
		{
			return;
		}

		if (state != PlayerState.Playing)
		{
			if (state is PlayerState.Paused or PlayerState.Stopped or PlayerState.Closed)
			{
				return;
			}
			RaiseError($"Cannot pause in current state {State}", null, null);
			return;
		}

		try
		{
			// State becomes Paused and the renderer pauses before the engine does. The step timer
			// is posted, so it starts after this UI action finishes.
			await InvokeActionOnUIThreadAsync(() =>
			{
				_renderTimer?.Dispose();
				_renderTimer = null;
				SendRendererMessage(new PlayerCommand(HandlerCommand.Pause, null));
				State = PlayerState.Paused;
				PostToUIThread(() =>
				{
					_renderTimer = DispatcherTimer.Run(() =>
					{
						if (State == PlayerState.Paused)
						{
							SendRendererMessage(new PlayerCommand(HandlerCommand.Step, null));
						}
						return State == PlayerState.Paused;
					}, TimeSpan.FromMilliseconds(FirstFrameTimeout), DispatcherPriority.Background);
				});
			});
			// The engine's Pause event then reaches SetBackendPausedAsync, which does nothing
			// because State is already Paused.
			_mediaEngine.Pause2();
		}
		catch (Exception ex)
		{
			RaiseError(ex.Message, ex, null);
		}
	}

	/// <inheritdoc/>
	async protected override Task StopCoreAsync()
	{
		var state = State;
		if (state <= PlayerState.Initialized)
		{
			return;
		}

		// Stopping is allowed only from Playing or Paused. Stopped and Closed return silently;
		// anything else raises an error.
		if (state is not (PlayerState.Playing or PlayerState.Paused))
		{
			if (state is PlayerState.Stopped or PlayerState.Closed)
			{
				return;
			}
			RaiseError($"Cannot stop in current state {State}", null, null);
			return;
		}

		try
		{
			_renderTimer?.Dispose();
			_renderTimer = null;
			await InvokeActionOnUIThreadAsync(() =>
			{
				State = PlayerState.Stopped;
				SendRendererMessage(new PlayerCommand(HandlerCommand.Clear, null));
			});
			// The render target is queued for later disposal rather than disposed here. The engine
			// then rewinds, and a Position change is raised.
			DisposeSurface();
			_mediaEngine.PauseAndRewind();
			RaisePropertyChangedOnUIThread(PropertyArgs.PositionArgs);
		}
		catch (Exception ex)
		{
			RaiseError(ex.Message, ex, null);
		}
	}

	/// <summary>
	/// Caches the buffering flag and fraction now and defers their notifications to
	/// HandlePendingFlags through the Second flag.
	/// </summary>
	private void UpdateBuffering()
	{
		SetAtomicFlag(_mediaEngine?.IsBuffering ?? false);
		SetCachedDouble(_mediaEngine?.BufferedFraction);
		AddPendingFlags(PendingFlags.Second);
	}

	protected override void HandlePendingFlags(PendingFlags flags)
	{
		// Render refreshes _position from GetPosition. Second raises both buffering properties,
		// and Third raises Statistics; flags combine, so one call can raise all four.
		if (flags.HasFlag(PendingFlags.Render))
		{
			SetField(ref _position, GetPosition(), PropertyArgs.PositionArgs);
		}
		if (flags.HasFlag(PendingFlags.Second))
		{
			RaisePropertyChanged(PropertyArgs.BufferProgressArgs);
			RaisePropertyChanged(PropertyArgs.IsBufferingArgs);
		}
		if (flags.HasFlag(PendingFlags.Third))
		{
			RaisePropertyChanged(PropertyArgs.StatisticsArgs);
		}
	}

	/// <summary>
	/// Nothing is released here; engine, device manager and surfaces are freed in
	/// UnInitializeCoreAsync.
	/// </summary>
	protected override Task ReleaseCoreAsync()
	{
		return Task.CompletedTask;
	}

	/// <summary>
	/// Opens a new media source for playback, releasing resources associated with the
	/// previous source.
	/// </summary>
	/// <param name="source">The media source to open. Can be a URI, stream or file source. Must not be null.</param>
	async protected override Task OpenSourceAsync(MediaSource? source)
	{
		// Validation order is null, then supported source type, then state. A state outside
		// Initialized to before Loading returns without an error.
		if (source is null)
		{
			RaiseError("Source cannot be null.", null, null);
			return;
		}

		if (source is not (UriSource or StreamSource or StorageFileSource))
		{
			RaiseError("MediaFoundation Backend only supports UriSource, StreamSource and StorageFileSource media sources at the moment.", null, null);
			return;
		}
		if (State < PlayerState.Initialized || State >= PlayerState.Loading)
		{
			return;
		}

		// The old target is queued for disposal, the surface is marked dirty and the renderer is
		// cleared before the engine is replaced.
		DisposeSurface();
		_surfaceDirty = true;
		await SendMessageAsync(new PlayerCommand(HandlerCommand.Clear, null));
		// When replacing an engine, the old one is unsubscribed and disposed, and the device
		// manager is recreated and rebound. The first open reuses the manager from
		// InitializeCoreAsync.
		if (_mediaEngine != null)
		{
			_mediaEngine.MediaEventRaised -= OnMediaEvent;
			_mediaEngine.Dispose();
			_manager?.Dispose();
			_manager = MediaFactory.MFCreateDXGIDeviceManager();
			_manager.ResetDevice(_graphicsDevice.Device).CheckError();
		}
		_mediaEngine = new MediaFoundationPlayer2(_manager);
		_mediaEngine.MediaEventRaised += OnMediaEvent;
		try
		{
			// Stored volume and loop values are applied before the source, so settings made before
			// opening take effect.
			_mediaEngine.Volume = _volume;
			_mediaEngine.Loop = _loopEnabled;
			_mediaEngine.SetSource2(source);

			// Preparing and the Source property are published only after SetSource2 returns
			// without throwing.
			await InvokeActionOnUIThreadAsync(() =>
			{
				State = PlayerState.Preparing;
				SetSourceProperty(source);
			});
		}
		catch { }
	}

	/// <inheritdoc/>
	async protected override Task PrepareCoreAsync()
	{
		// From Preparing or Stopped, State passes through Prepared to Ready. Playback then starts
		// automatically when LoadedBehavior has its default value.
		if (State is PlayerState.Preparing or PlayerState.Stopped)
		{
			await InvokeActionOnUIThreadAsync(() =>
			{
				State = PlayerState.Prepared;
				RaisePropertyChanged(PropertyArgs.VolumeArgs);
			});
			await SetStateAsync(PlayerState.Ready);

			if (LoadedBehavior == default(MediaPlayerLoadedBehavior))
			{
				await PlayCoreAsync();
			}
		}
		else
		{
			RaiseError("Cannot prepare in current state.", null, null);
		}
	}

	async private Task AttachRendererAsync()
	{
		// Without a target visual nothing is attached. An existing renderer is unsubscribed and
		// sent Dispose before a new one is created, subscribed and attached.
		if (TargetVisual is null)
		{
			return;
		}

		if (Renderer2 is not null)
		{
			Renderer2.RenderModeChanged -= OnRenderModeChanged;
			SendRendererMessage(new PlayerCommand(HandlerCommand.Dispose, null));
		}
		InitRenderer();
		if (Renderer2 is not null)
		{
			Renderer2.RenderModeChanged += OnRenderModeChanged;
			AttachCustomVisual();
			await InvokeActionOnUIThreadAsync(ApplyRendererSettings);
		}
		_isAttached = true;
		await ReloadAsync();
	}

	protected override void OnVisualAttached()
	{
		base.OnVisualAttached();
		// Attachment is posted to the UI thread, so it runs after base.OnVisualAttached has
		// returned.
		Dispatcher.UIThread.Post(async () =>
		{
			await AttachRendererAsync();
		});
	}

	private void OnRenderModeChanged(object? sender, MediaPlayerRenderer.ModeChangedEventArgs e)
	{
		// Repeated reports of the same mode are ignored; a real change marks the surface dirty on
		// the queue.
		if (e.RenderMode == _renderMode) return;
		_renderMode = e.RenderMode;
		EnqueueAsync(MarkSurfaceDirtyAsync);
	}

	private void DisposeSurface()
	{
		// The target is queued, not disposed, and the fields are cleared right away so GetSurface
		// builds a new one.
		var currentSurface = _renderTarget;
		if (currentSurface is not null)
		{
			_disposeCollector?.Enqueue(currentSurface);
		}
		_renderTarget = null;
		_surface = null;
		_renderSurface = null;
	}

	async private Task SetBackendPlayingAsync()
	{
		// Sets Playing unconditionally, unlike the pause handler, which checks State first.
		await InvokeActionOnUIThreadAsync(() =>
		{
			SendRendererMessage(new PlayerCommand(HandlerCommand.Resume, null));
			State = PlayerState.Playing;
		});
	}

	async private Task SetBackendPausedAsync()
	{
		await InvokeActionOnUIThreadAsync(() =>
		{
			// The check keeps an engine pause event from overriding a state already set by
			// PauseCoreAsync or StopCoreAsync.
			if (State == PlayerState.Playing)
			{
				SendRendererMessage(new PlayerCommand(HandlerCommand.Pause, null));
				State = PlayerState.Paused;
			}
		});
	}

	async private Task SetPlayingStateAsync()
	{
		await SetStateAsync(PlayerState.Playing);
	}

	/// <inheritdoc/>
	async protected override Task UnInitializeCoreAsync()
	{
		// Teardown order: stop the timer and clear the renderer, dispose the engine, dispose the
		// renderer, drain deferred surfaces, release device references and the manager, then clear
		// Source and set Closing. Any exception is routed to RaiseError.
		try
		{
			if (Renderer2 is not null)
			{
				Renderer2.RenderModeChanged -= OnRenderModeChanged;
			}

			await InvokeActionOnUIThreadAsync(() =>
			{
				_renderTimer?.Dispose();
				_renderTimer = null;
				State = PlayerState.Uninitializing;
				SendRendererMessage(new PlayerCommand(HandlerCommand.Clear, null));
			});
			if (_mediaEngine is not null)
			{
				_mediaEngine.MediaEventRaised -= OnMediaEvent;
				_mediaEngine.Dispose();
			}
			_mediaEngine = null;

			await SendMessageAsync(new PlayerCommand(HandlerCommand.Dispose, null));

			var queue = _disposeCollector;
			// Deferred render targets are disposed only after the engine and renderer are gone.
			if (queue is not null) while (queue.TryDequeue(out var item)) item.Dispose();

			_renderTarget?.Dispose();
			_renderTarget = null;
			_surface = null;
			_renderSurface = null;
			_graphicsDevice = null;

			_manager?.Dispose();
			_manager = null;

			await InvokeActionOnUIThreadAsync(() =>
			{
				SetSourceProperty(null);
				State = PlayerState.Closing;
			});
		}
		catch (Exception e)
		{
			RaiseError(e.Message, e, null);
		}
	}
}
