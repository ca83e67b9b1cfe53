using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;

/// <summary>
/// The frame side of the Media Foundation backend: the frame pool that matches the renderer's mode,
/// and the video size, seek and renderer state it publishes.
/// </summary>
internal partial class MediaFoundationPlayer
{
	/// <summary>
	/// Runs on the render thread through GetSurface. A dirty or missing target is rebuilt for the
	/// renderer's mode (Opening draws software frames, Open imports shared textures, Closing draws
	/// Vulkan images); then the engine's newest video frame, when it has one, goes into the pool.
	/// </summary>
	private void CreateRenderTarget()
	{
		var engine = _mediaEngine;
		var device = _graphicsDevice;
		PixelSize size = _viewportSize;
		if (engine is null || device is null || size.Width <= 0 || size.Height <= 0)
			return;

		if (_surfaceDirty || _renderTarget is null)
		{
			_surfaceDirty = false;
			DisposeSurface();
			switch (_renderMode)
			{
				case StreamState.Open:
					SetRenderTarget(new SurfaceBufferAlt(size, device));
					break;
				case StreamState.Closing:
					SetRenderTarget(new SurfaceHandle(size, device));
					break;
				default:
					SetRenderTarget(new SurfaceBuffer(size, device));
					break;
			}
		}

		if (!engine.IsVideoFrameReady)
			return;

		switch (_surface)
		{
			case SurfaceBufferAlt textures:
				using (textures.Producer.BeginFrame(size, out SharedTextureFrame? frame))
					frame?.Update(engine, size);
				break;
			case SurfaceBuffer frames:
				using (frames.Producer.BeginFrame(size, out SurfaceFrame? frame))
					frame?.Update(engine, size);
				break;
			case SurfaceHandle images:
				using (images.Producer.BeginFrame(size, out SharedTextureSource? source))
				{
					if (source is null)
						break;
					if (source.Binding is null)
						source.RecreateBinding();
					// The engine draws into the shared surface; Submit copies it into the image
					// the renderer draws.
					engine.TransferFrame(source.CurrentSurface!.DxgiSurface, size);
					device.Flush();
					source.Submit();
				}
				break;
		}
	}

	/// <summary>
	/// The pool's producer is written here; the renderer reads its consumer through the frame.
	/// Disposing the target releases every frame the pool holds.
	/// </summary>
	private void SetRenderTarget<TFrame>(FramePool<TFrame, PixelSize> pool)
		where TFrame : class
	{
		_surface = pool;
		_renderSurface = new FramePool<TFrame, PixelSize>.Frame(pool);
		_renderTarget = DelegateDisposable.CreateDisposable(() =>
		{
			pool.Producer.Dispose();
			pool.Consumer.Dispose();
		});
	}

	/// <summary>
	/// Publishes the engine's video size on the UI thread; media without video report no size.
	/// </summary>
	private void ApplyVideoSize()
	{
		bool hasVideo = _mediaEngine?.HasVideo2 ?? false;
		NaturalSizeChanged?.Invoke(this, new NaturalSizeChangedEventArgs(
			hasVideo ? new Size(_viewportSize.Width, _viewportSize.Height) : null));
		RaisePropertyChanged(PropertyArgs.HasVideoArgs);
	}

	/// <summary>
	/// A renderer attached during playback starts presenting at once; otherwise it waits for the next
	/// play.
	/// </summary>
	private void ApplyRendererSettings()
	{
		if (State == PlayerState.Playing)
			SendRendererMessage(new PlayerCommand(HandlerCommand.Start, null));
	}

	/// <summary>
	/// From CanPlay on, the engine knows whether the media can seek.
	/// </summary>
	private void OnCanPlay()
	{
		RaisePropertyChanged(PropertyArgs.IsSeekableArgs);
	}

	/// <summary>
	/// Seeks only while a seekable media is ready, playing or paused; the position is published at once,
	/// and the Seeked event steps a paused renderer to the new frame.
	/// </summary>
	protected override Task SeekCoreAsync(TimeSpan position)
	{
		if (_mediaEngine is not { CanSeek: true } || State is not (PlayerState.Ready or PlayerState.Playing or PlayerState.Paused))
			return Task.CompletedTask;

		_mediaEngine.CurrentTime = position.TotalSeconds;
		SetPosition(position);
		AddPendingFlags(PendingFlags.Render);
		return Task.CompletedTask;
	}
}
