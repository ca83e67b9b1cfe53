/*
 * Hosts a media player inside a templated control. The constructor creates the player and
 * subscribes to its events. Player property changes are posted to the UI thread and mirrored into
 * styled and direct properties, while changes made on the control are pushed back to the player by
 * OnPropertyChanged; a re-entrancy flag keeps the two directions from echoing each other. Source
 * changes go through SetPlayerSourceAsync, which drops repeated requests and prepares only the
 * latest one. A one-second timer plus pointer, key and focus handlers drive IsOverlayIdle, and
 * while media is active, hovering controls tagged with OverlayDisableClass suspends it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Rendering.Composition;
using Avalonia.Threading;
using Avalonia;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

/// <summary>
/// Represents a control that encapsulates a <see cref="MediaPlayer" />.
/// </summary>
/// <inheritdoc />
/// <remarks>By default, the PART_MediaPlayerPresenter is required to display video.</remarks>
[TemplatePart("PART_MediaPlayerPresenter", typeof(MediaPlayerPresenter))]
public class MediaPlayerControl : TemplatedControl
{
    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, Avalonia.Media.MediaPlayer?> PlayerProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, Avalonia.Media.MediaPlayer?>(nameof(Player),
            static o => o.Player);

    /// <inheritdoc />
    public static readonly StyledProperty<MediaPlayerLoadedBehavior> LoadedBehaviorProperty =
        AvaloniaProperty.Register<MediaPlayerControl, MediaPlayerLoadedBehavior>(nameof(LoadedBehavior));

    /// <inheritdoc />
    public static readonly StyledProperty<MediaSource?> SourceProperty =
        AvaloniaProperty.Register<MediaPlayerControl, MediaSource?>(nameof(Source));

    /// <inheritdoc />
    public static readonly StyledProperty<TimeSpan> PositionProperty =
        AvaloniaProperty.Register<MediaPlayerControl, TimeSpan>(nameof(Position));

    /// <inheritdoc />
    public static readonly StyledProperty<double> VolumeProperty =
        AvaloniaProperty.Register<MediaPlayerControl, double>(nameof(Volume), defaultValue: 1.0);

    /// <inheritdoc />
    public static readonly StyledProperty<bool> IsLoopingEnabledProperty =
        AvaloniaProperty.Register<MediaPlayerControl, bool>(nameof(IsLoopingEnabled));

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, bool> IsBufferingProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, bool>(nameof(IsBuffering),
            static o => o.IsBuffering);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, double?> BufferProgressProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, double?>(nameof(BufferProgress),
            static o => o.BufferProgress);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, TimeSpan?> DurationProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, TimeSpan?>(nameof(Duration),
            static o => o.Duration);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, bool> IsPausedProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, bool>(nameof(IsPaused),
            static o => o.IsPaused);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, bool> IsMutedProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, bool>(nameof(IsMuted),
            static o => o.IsMuted);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, bool> IsMediaActiveProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, bool>(nameof(IsMediaActive),
            static o => o.IsMediaActive);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, bool> HasVideoProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, bool>(nameof(HasVideo),
            static o => o.HasVideo);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, bool> IsOverlayTimeoutEnabledProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, bool>(nameof(IsOverlayIdleEnabled),
            static o => o.IsOverlayIdleEnabled,
            static (o, v) => o.IsOverlayIdleEnabled = v);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, bool> IsSeekableProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, bool>(nameof(IsSeekable),
            static o => o.IsSeekable);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, ICommand?> MuteCommandProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, ICommand?>(nameof(MuteCommand),
            static o => o.MuteCommand, static (o, v) => o.MuteCommand = v);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, ICommand?> PlayPauseCommandProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, ICommand?>(nameof(PlayPauseCommand),
            static o => o.PlayPauseCommand, static (o, v) => o.PlayPauseCommand = v);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, ICommand?> StopCommandProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, ICommand?>(nameof(StopCommand),
            static o => o.StopCommand, static (o, v) => o.StopCommand = v);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, ICommand?> SkipForwardCommandProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, ICommand?>(nameof(SkipForwardCommand),
            static o => o.SkipForwardCommand, static (o, v) => o.SkipForwardCommand = v);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, ICommand?> SkipBackwardCommandProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, ICommand?>(nameof(SkipBackwardCommand),
            static o => o.SkipBackwardCommand,
            static (o, v) => o.SkipBackwardCommand = v);

    /// <inheritdoc />
    public static readonly DirectProperty<MediaPlayerControl, ICommand?> IsLoopingEnabledCommandProperty =
        AvaloniaProperty.RegisterDirect<MediaPlayerControl, ICommand?>(nameof(IsLoopingEnabledCommand),
            static o => o.IsLoopingEnabledCommand,
            static (o, v) => o.IsLoopingEnabledCommand = v);

    /// <inheritdoc />
    public static readonly StyledProperty<TimeSpan> SkipTimeProperty =
        AvaloniaProperty.Register<MediaPlayerControl, TimeSpan>(nameof(SkipTime),
            defaultValue: TimeSpan.FromSeconds(10));

    /// <inheritdoc />
    public static readonly StyledProperty<bool> IsOverlayIdleProperty =
        AvaloniaProperty.Register<MediaPlayerControl, bool>(nameof(IsOverlayIdle));

    /// <inheritdoc />
    public static readonly StyledProperty<TimeSpan>
        OverlayIdleTimeoutProperty =
            AvaloniaProperty.Register<MediaPlayerControl, TimeSpan>(nameof(OverlayIdleTimeout),
                defaultValue: TimeSpan.FromSeconds(5));

    /// <inheritdoc />
    public static readonly StyledProperty<string?> OverlayDisableClassProperty =
        AvaloniaProperty.Register<MediaPlayerControl, string?>(nameof(OverlayDisableClass));

    /// <summary>
    /// True while DispatchedPlayerPropertyChanged copies player values into the control. During
    /// that time OnPropertyChanged skips forwarding, so a value read from the player is not written
    /// straight back to it; for Position, that would seek on every position report.
    /// </summary>
    private bool _ignorePropChange;


    /// <summary>
    /// Controls collected by FindAndAttachToClassControls whose pointer enter and exit toggle
    /// IsOverlayIdleEnabled; their handlers are attached only while media is active.
    /// </summary>
    private readonly List<Control> _overlayDisableControls = [];

    /// <summary>
    /// Ticks once per second from construction on; its Tick handler is hooked only while the
    /// control is in the visual tree.
    /// </summary>
    private DispatcherTimer _idleTimer;
    /// <summary>
    /// Time of the last pointer, key or focus input seen by OnIdleActivity; it stays
    /// DateTime.MinValue until the first such input.
    /// </summary>
    private DateTime _lastActivityTime;
    /// <summary>
    /// Template part found in OnApplyTemplate; when the template lacks it, this is null and
    /// natural-size updates are ignored.
    /// </summary>
    private MediaPlayerPresenter? _presenter;
    /// <summary>
    /// Latest source handed to SetPlayerSourceAsync, compared by reference to drop repeats and to
    /// tell whether an awaited request is still the current one.
    /// </summary>
    private MediaSource? _requestedSource;

    /// <summary>
    /// Backing fields of the read-only direct properties, written through their private setters so
    /// change notifications are raised.
    /// </summary>
    private Avalonia.Media.MediaPlayer? _player;
    private TimeSpan? _duration;
    private bool _isBuffering;
    private double? _bufferProgress;
    /// <summary>
    /// Starts true so the first play/pause command calls PlayAsync.
    /// </summary>
    private bool _isPaused = true;
    private bool _isMuted;
    private bool _isMediaActive;
    private bool _hasVideo;
    private bool _isSeekable;

    /// <summary>
    /// Creates the player, starts its initialization, mirrors its events into the control's state and
    /// builds the commands the template binds to.
    /// </summary>
    public MediaPlayerControl()
    {
        // Assigned only here, through the private setter, so PlayerProperty raises its change
        // once.
        Player = new Avalonia.Media.MediaPlayer();
        // PlayerOnPropertyChanged posts to the UI dispatcher before touching control state, while
        // the other handlers below write control properties directly.
        Player.PropertyChanged += PlayerOnPropertyChanged;
        Player.ErrorOccurred += PlayerOnErrorOccurred;
        Player.NaturalSizeChanged += PlayerOnNaturalSizeChanged;
        Player.MediaStarted += PlayerOnMediaStarted;
        Player.MediaPaused += PlayerOnMediaPaused;
        Player.MediaStopped += PlayerOnMediaStopped;
        Player.MediaPlaybackCompleted += PlayerMediaPlaybackCompleted;
        // Queued before any source request, so the backend is initialized when the source arrives.
        _ = Player.InitializeAsync();

        // The timer runs for the control's whole lifetime; attaching and detaching only add and
        // remove IdleTimer_Tick.
        _idleTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _idleTimer.Start();

        // Each command watches this control, so every property change on it raises
        // CanExecuteChanged for all six commands.
        PlayPauseCommand = new InteractiveCommand(DoPlayPause, CanExecutePlayPause, this);
        StopCommand = new InteractiveCommand(DoStop, CanExecuteStop, this);
        MuteCommand = new InteractiveCommand(DoMute, CanExecuteMute, this);
        SkipForwardCommand = new InteractiveCommand(DoSkipForward, CanExecuteSkipForward, this);
        SkipBackwardCommand = new InteractiveCommand(DoSkipBackward, CanExecuteSkipBackward, this);
        IsLoopingEnabledCommand = new InteractiveCommand(DoIsLoopingEnabled, CanExecuteIsLoopingEnabled, this);
    }
    
    /// <inheritdoc />
    public event EventHandler<MediaPlayerControlErrorEventArgs>? ErrorOccurred;

    /// <inheritdoc />
    public Avalonia.Media.MediaPlayer? Player
    {
        get => _player;
        private set => SetAndRaise(PlayerProperty, ref _player, value);
    }

    /// <inheritdoc />
    public MediaPlayerLoadedBehavior LoadedBehavior
    {
        get => GetValue(LoadedBehaviorProperty);
        set => SetValue(LoadedBehaviorProperty, value);
    }

    /// <inheritdoc />
    public MediaSource? Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    /// <inheritdoc />
    public TimeSpan Position
    {
        get => GetValue(PositionProperty);
        set => SetValue(PositionProperty, value);
    }

    /// <inheritdoc />
    public TimeSpan? Duration
    {
        get => _duration;
        private set => SetAndRaise(DurationProperty, ref _duration, value);
    }

    /// <inheritdoc />
    public TimeSpan SkipTime
    {
        get => GetValue(SkipTimeProperty);
        set => SetValue(SkipTimeProperty, value);
    }

    /// <inheritdoc />
    public double Volume
    {
        get => GetValue(VolumeProperty);
        set => SetValue(VolumeProperty, value);
    }

    /// <inheritdoc />
    public bool IsLoopingEnabled
    {
        get => GetValue(IsLoopingEnabledProperty);
        set => SetValue(IsLoopingEnabledProperty, value);
    }

    /// <inheritdoc />
    public bool IsBuffering
    {
        get => _isBuffering;
        private set => SetAndRaise(IsBufferingProperty, ref _isBuffering, value);
    }

    /// <inheritdoc />
    public double? BufferProgress
    {
        get => _bufferProgress;
        private set => SetAndRaise(BufferProgressProperty, ref _bufferProgress, value);
    }

    /// <inheritdoc />
    public bool IsPaused
    {
        get => _isPaused;
        private set => SetAndRaise(IsPausedProperty, ref _isPaused, value);
    }

    /// <inheritdoc />
    public bool IsMuted
    {
        get => _isMuted;
        private set => SetAndRaise(IsMutedProperty, ref _isMuted, value);
    }

    /// <inheritdoc />
    public bool IsMediaActive
    {
        get => _isMediaActive;
        private set => SetAndRaise(IsMediaActiveProperty, ref _isMediaActive, value);
    }

    /// <inheritdoc />
    public bool HasVideo
    {
        get => _hasVideo;
        private set => SetAndRaise(HasVideoProperty, ref _hasVideo, value);
    }

    /// <inheritdoc />
    public bool IsOverlayIdleEnabled
    {
        get => _isOverlayTimeoutEnabled;
        // Public setter: besides styles and bindings, the playback handlers and the hover handlers
        // of tagged controls write it.
        set => SetAndRaise(IsOverlayTimeoutEnabledProperty, ref _isOverlayTimeoutEnabled, value);
    }

    /// <inheritdoc />
    public bool IsSeekable
    {
        get => _isSeekable;
        private set => SetAndRaise(IsSeekableProperty, ref _isSeekable, value);
    }

    /// <inheritdoc />
    public ICommand? MuteCommand
    {
        get => _muteCommand;
        private set => SetAndRaise(MuteCommandProperty, ref _muteCommand, value);
    }

    /// <inheritdoc />
    public ICommand? PlayPauseCommand
    {
        get => _playPauseCommand;
        private set => SetAndRaise(PlayPauseCommandProperty, ref _playPauseCommand, value);
    }

    /// <inheritdoc />
    public ICommand? StopCommand
    {
        get => _stopCommand;
        private set => SetAndRaise(StopCommandProperty, ref _stopCommand, value);
    }

    /// <inheritdoc />
    public ICommand? SkipForwardCommand
    {
        get => _skipForwardCommand;
        private set => SetAndRaise(SkipForwardCommandProperty, ref _skipForwardCommand, value);
    }

    /// <inheritdoc />
    public ICommand? SkipBackwardCommand
    {
        get => _skipBackwardCommand;
        private set => SetAndRaise(SkipBackwardCommandProperty, ref _skipBackwardCommand, value);
    }

    /// <inheritdoc />
    public ICommand? IsLoopingEnabledCommand
    {
        get => _isLoopingEnabledCommand;
        private set => SetAndRaise(IsLoopingEnabledCommandProperty, ref _isLoopingEnabledCommand, value);
    }

    /// <inheritdoc />
    public bool IsOverlayIdle
    {
        get => GetValue(IsOverlayIdleProperty);
        set => SetValue(IsOverlayIdleProperty, value);
    }

    /// <inheritdoc />
    public TimeSpan OverlayIdleTimeout
    {
        get => GetValue(OverlayIdleTimeoutProperty);
        set => SetValue(OverlayIdleTimeoutProperty, value);
    }

    /// <summary>
    /// Class name marking descendant controls whose hover suspends the idle timeout; it is read
    /// when the template is applied and when it changes after initialization.
    /// </summary>
    public string? OverlayDisableClass
    {
        get => GetValue(OverlayDisableClassProperty);
        set => SetValue(OverlayDisableClassProperty, value);
    }

    /// <summary>
    /// The source is awaited before the idle handlers are added, so input is not tracked until
    /// setting and preparing the source finishes. A failure is logged and the handlers are still
    /// added.
    /// </summary>
    protected override async void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        try
        {
            // A no-op when the same Source reference was already requested, because
            // SetPlayerSourceAsync skips repeats.
            await SetPlayerSourceAsync(Source);
        }
        catch (Exception ex)
        {
            Logger.TryGet(LogEventLevel.Error, "Control")?
                .Log(this, "Failed to set the media source: {Message}", ex.Message);
        }
        _idleTimer.Tick += IdleTimer_Tick;
        // Tunnel routing reaches this control before its descendants, so input handled inside the
        // template still counts as activity.
        AddHandler(PointerMovedEvent, OnPointerIdleActivity, RoutingStrategies.Tunnel);
        AddHandler(KeyDownEvent, OnKeyIdleActivity, RoutingStrategies.Tunnel);
        AddHandler(GotFocusEvent, OnFocusIdleActivity, RoutingStrategies.Tunnel);
        AddHandler(LostFocusEvent, OnIdleFocusLost, RoutingStrategies.Tunnel);
    }

    private void IdleTimer_Tick(object sender, EventArgs e)
    {
        // While idle handling is disabled, the tick leaves IsOverlayIdle unchanged.
        if (!IsOverlayIdleEnabled) return;

        // Example: with the default 5 s timeout and last activity at t = 0 s, ticks before t = 5 s
        // keep this false and the first tick at or after 5 s makes it true, so the switch can lag
        // the timeout by up to about one interval. With no input yet, _lastActivityTime is
        // DateTime.MinValue and the first enabled tick goes idle at once.
        var shouldBeIdle = DateTime.Now - _lastActivityTime >= OverlayIdleTimeout;

        // Compared first so the styled property is written only on a real change.
        if (shouldBeIdle != IsOverlayIdle) IsOverlayIdle = shouldBeIdle;
    }

    /// <summary>
    /// Any input both restarts the timeout window and wakes the overlay at once instead of waiting
    /// for the next tick.
    /// </summary>
    private void OnIdleActivity()
    {
        // Input while disabled does not move _lastActivityTime, so the first tick after
        // re-enabling may go idle at once if the timeout has already passed.
        if (!IsOverlayIdleEnabled) return;

        _lastActivityTime = DateTime.Now;


        {
            if (IsOverlayIdle)
            {
                IsOverlayIdle = false;
            }
        }
    }

    private void OnIdleLostFocus()
    {
        if (!IsOverlayIdleEnabled) return;

        // Go idle when focus moves to an element outside MediaPlayerControl
        var focusedElement = TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement();
        // Focus moving to nothing, or to an element whose Parent chain doesn't reach this control,
        // makes the overlay idle without waiting for the timeout; a focused element that is not a
        // Control counts as outside.
        if (focusedElement is null || !IsElementWithinControlTree(focusedElement as Control))
            if (!IsOverlayIdle) IsOverlayIdle = true;
    }

    /// <summary>
    /// Walks Parent links upward, not visual children, and returns true as soon as it meets this
    /// control; reaching null ends the walk with false.
    /// </summary>
    private bool IsElementWithinControlTree(Control? element)
    {
        while (element is not null)
        {
            if (element == this) return true;
            element = element.Parent as Control;
        }

        return false;
    }

    private void OnPointerIdleActivity(object? sender, EventArgs e)
    {
        OnIdleActivity();
    }

    private void OnKeyIdleActivity(object? sender, EventArgs e)
    {
        OnIdleActivity();
    }

    private void OnFocusIdleActivity(object? sender, EventArgs e)
    {
        OnIdleActivity();
    }

    private void OnIdleFocusLost(object? sender, EventArgs e)
    {
        OnIdleLostFocus();
    }

    /// <summary>
    /// Hovering a tagged control turns idle handling off, so the timer and input leave
    /// IsOverlayIdle as it is while the pointer is there; leaving turns it back on.
    /// </summary>
    private void AnchorOnPointerEntered(object? sender, PointerEventArgs e)
    {
        IsOverlayIdleEnabled = false;
    }

    private void AnchorOnPointerExited(object? sender, PointerEventArgs e)
    {
        IsOverlayIdleEnabled = true;
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        if (Player == null) return;

        // Null when the template has no such part; UpdateTargetVisual then receives null.
        _presenter = e.NameScope.Find<MediaPlayerPresenter>("PART_MediaPlayerPresenter");

        // The tagged-control list is rebuilt for the new template: old subscriptions are removed
        // first, and the new ones are attached later when IsMediaActive turns true.
        if (!string.IsNullOrEmpty(OverlayDisableClass))
        {
            ClearOverlayDisableControls();
            FindAndAttachToClassControls(this);
        }

        Player.UpdateTargetVisual(_presenter);
        // Re-sends Source, Volume, IsLoopingEnabled and LoadedBehavior now that the target visual
        // is set; this runs as async void and returns before the source is ready.
        SyncPropertiesToPlayer();

        base.OnApplyTemplate(e);
    }

    /// <summary>
    /// Recursively searches the visual tree for controls containing the class name and collects them
    /// By default, this does not include MediaPlayerControl itself
    /// </summary>
    private void FindAndAttachToClassControls(Control? parent)
    {
        if (parent == null || OverlayDisableClass == null) return;

        // Matching uses the exact class name and skips this control itself. Matching controls are
        // still descended into, so nested tagged controls are all collected. Only collection
        // happens here; handlers are attached by AttachOverlayDisableHandlers.
        if (parent != this && parent.Classes.Contains(OverlayDisableClass))
            _overlayDisableControls.Add(parent);

        foreach (var child in parent.GetVisualChildren())
        {
            if (child is not Control control) continue;
            FindAndAttachToClassControls(control);
        }
    }

    /// <summary>
    /// Unsubscribes and forgets the controls, whereas DetachOverlayDisableHandlers only
    /// unsubscribes and keeps the list so the same controls can be re-attached when media becomes
    /// active again.
    /// </summary>
    private void ClearOverlayDisableControls()
    {
        foreach (var control in _overlayDisableControls)
        {
            control.PointerEntered -= AnchorOnPointerEntered;
            control.PointerExited -= AnchorOnPointerExited;
        }

        _overlayDisableControls.Clear();
    }

    /// <summary>
    /// Called when IsMediaActive turns true and after a rescan while media is active.
    /// </summary>
    private void AttachOverlayDisableHandlers()
    {
        foreach (var control in _overlayDisableControls)
        {
            control.PointerEntered += AnchorOnPointerEntered;
            control.PointerExited += AnchorOnPointerExited;
        }
    }

    private void DetachOverlayDisableHandlers()
    {
        foreach (var control in _overlayDisableControls)
        {
            control.PointerEntered -= AnchorOnPointerEntered;
            control.PointerExited -= AnchorOnPointerExited;
        }
    }

    /// <summary>
    /// A new DataContext can bring new bound values, so they are resent to the player; a null
    /// DataContext skips the sync.
    /// </summary>
    protected override void OnDataContextChanged(EventArgs e)
    {
        if (DataContext != null) SyncPropertiesToPlayer();
        base.OnDataContextChanged(e);
    }

    /// <summary>
    /// Runs as async void, so callers continue before the source is set. Volume, IsLoopingEnabled
    /// and LoadedBehavior are pushed only after that await finishes or fails. A null Source is not
    /// sent, so the player keeps whatever source it already has.
    /// </summary>
    private async void SyncPropertiesToPlayer()
    {
        if (Player != null)
        {
            try
            {
                if (Source is not null)
                    await SetPlayerSourceAsync(Source);
            }
            catch (Exception ex)
            {
                Logger.TryGet(LogEventLevel.Error, "Control")?
                    .Log(this, "Failed to set the media source: {Message}", ex.Message);
            }

            Player.Volume = Volume;
            Player.IsLoopingEnabled = IsLoopingEnabled;
            Player.LoadedBehavior = LoadedBehavior;
        }
    }

    /// <summary>
    /// Sizes the video to the media's native resolution: the presenter gets the size for layout and
    /// its child composition visual is resized to match. Example: a 1920x1080 stream sets the
    /// visual's Size to (1920, 1080), then the presenter is re-measured and re-arranged.
    /// </summary>
    private void PlayerOnNaturalSizeChanged(object? sender, NaturalSizeChangedEventArgs e)
    {
        // Nothing to do without a presenter or when the player reports no size.
        if (_presenter is null ||
            e.NewSize is not { } naturalSize)
        {
            return;
        }

        _presenter.SetNaturalSize(naturalSize);
        var mediaVisual = ElementComposition.GetElementChildVisual(_presenter);

        // The presenter must already have a child composition visual with a compositor; otherwise
        // this throws inside the player's event.
        if (mediaVisual?.Compositor is null || mediaVisual is null)
            throw new InvalidOperationException("Compositor can't be null.");

        mediaVisual.Size = new Vector(naturalSize.Width, naturalSize.Height);

        // Both invalidations make layout pick up the natural size just set.
        _presenter.InvalidateMeasure();
        _presenter.InvalidateArrange();
    }

    /// <summary>
    /// Only the property name is carried over; DispatchedPlayerPropertyChanged reads the value from
    /// Player when it runs, so it sees the latest value rather than the one current when the event
    /// was raised.
    /// </summary>
    private void PlayerOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        Dispatcher.UIThread.Post(
            () => DispatchedPlayerPropertyChanged(e.PropertyName)
        );
    }

    private void DispatchedPlayerPropertyChanged(string? propName)
    {
        if (Player is null) return;

        // Set around the whole switch so the writes below do not reach PropertyChangedAsync and
        // get sent back to the player.
        _ignorePropChange = true;
        switch (propName)
        {
            // SetCurrentValue updates the styled properties without replacing their bindings or
            // local values.
            case nameof(Avalonia.Media.MediaPlayer.Position):
                SetCurrentValue(PositionProperty, Player!.Position);
                break;
            case nameof(Avalonia.Media.MediaPlayer.Volume):
                SetCurrentValue(VolumeProperty, Player!.Volume);
                break;
            case nameof(Avalonia.Media.MediaPlayer.IsLoopingEnabled):
                SetCurrentValue(IsLoopingEnabledProperty, Player!.IsLoopingEnabled);
                break;
            // Read-only state goes through the private setters of the direct properties.
            case nameof(Avalonia.Media.MediaPlayer.Duration):
                Duration = Player.Duration;
                break;
            case nameof(Avalonia.Media.MediaPlayer.IsSeekable):
                IsSeekable = Player.IsSeekable;
                break;
            case nameof(Avalonia.Media.MediaPlayer.HasVideo):
                HasVideo = Player.HasVideo;
                break;
            case nameof(Avalonia.Media.MediaPlayer.IsBuffering):
                IsBuffering = Player.IsBuffering;
                break;
            case nameof(Avalonia.Media.MediaPlayer.BufferProgress):
                BufferProgress = Player.BufferProgress;
                // Any other name is ignored; the control's IsMuted changes only in DoMute.
                break;
        }

        _ignorePropChange = false;
    }

    /// <summary>
    /// Raises the control's ErrorOccurred with the player as sender; if no subscriber sets Handled,
    /// the message is logged instead.
    /// </summary>
    private void PlayerOnErrorOccurred(object? sender, MediaPlayerErrorEventArgs e)
    {
        var handledArgs = new MediaPlayerControlErrorEventArgs(e.Message);
        ErrorOccurred?.Invoke(sender, handledArgs);

        if (handledArgs.Handled) return;

        Logger.TryGet(LogEventLevel.Error, "Control")?
            .Log(this, "MediaPlayer reported an unhandled error: {Message}", e.Message);
    }

    /// <summary>
    /// Every change, including changes to read-only and unrelated properties, starts
    /// PropertyChangedAsync unless player values are being mirrored. Its task is discarded, so this
    /// returns before a source change finishes.
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        if (!_ignorePropChange)
        {
            _ = PropertyChangedAsync(change);
        }
        base.OnPropertyChanged(change);
    }
    
    /// <summary>
    /// Source, Volume, IsLoopingEnabled, Position and LoadedBehavior are forwarded to the player
    /// and return early; IsMediaActive and OverlayDisableClass manage the tagged-control handlers;
    /// other properties fall through and do nothing.
    /// </summary>
    private async Task PropertyChangedAsync(AvaloniaPropertyChangedEventArgs change)
    {
        if (Player == null) return;

        if (change.Property == SourceProperty)
        {
            // A null Source is not forwarded here and falls through to the checks below; clearing
            // the source happens on detach.
            if (change.NewValue is MediaSource source)
            {
                await SetPlayerSourceAsync(source);
                return;
            }
        }

        if (change.Property == VolumeProperty)
            if (change.NewValue is double volume)
            {
                Player.Volume = volume;
                return;
            }

        if (change.Property == IsLoopingEnabledProperty)
            if (change.NewValue is bool isLooping)
            {
                Player.IsLoopingEnabled = isLooping;
                return;
            }

        // Setting Position seeks, which is how the skip commands work; positions reported by the
        // player arrive under _ignorePropChange and don't seek back.
        if (change.Property == PositionProperty)
            if (change.NewValue is TimeSpan position)
            {
                Player.Position = position;
                return;
            }

        if (change.Property == LoadedBehaviorProperty)
            if (change.NewValue is MediaPlayerLoadedBehavior loadedBehavior)
            {
                Player.LoadedBehavior = loadedBehavior;
                return;
            }

        // Hover handling on tagged controls works only while media is active, so hovering them
        // before playback or after a stop has no effect.
        if (change.Property == IsMediaActiveProperty)
        {
            if (change.GetNewValue<bool>())
                AttachOverlayDisableHandlers();
            else
                DetachOverlayDisableHandlers();
        }
        else if (change.Property == OverlayDisableClassProperty && IsInitialized)
        {
            // Runs only after initialization, so a class set during construction is picked up by
            // OnApplyTemplate instead. A rescan drops the old controls first and re-attaches only
            // if media is active now.
            ClearOverlayDisableControls();
            if (!string.IsNullOrEmpty(OverlayDisableClass))
            {
                FindAndAttachToClassControls(this);
                if (IsMediaActive)
                    AttachOverlayDisableHandlers();
            }
        }
    }

    /// <summary>
    /// Stops playback and clears the source, then removes the idle handlers; because this is async
    /// void, the handler removal and the base call run only after those awaits complete.
    /// </summary>
    protected override async void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        if (Player is not null) await Player.StopAsync();
        try
        {
            // Setting _requestedSource to null means a later attach with the same Source is no
            // longer a repeat and is set again.
            await SetPlayerSourceAsync(null);
        }
        catch (Exception ex)
        {
            Logger.TryGet(LogEventLevel.Error, "Control")?
                .Log(this, "Failed to clear the media source: {Message}", ex.Message);
        }

        // The timer itself keeps running; only its handler is removed.
        _idleTimer.Tick -= IdleTimer_Tick;
        RemoveHandler(PointerMovedEvent, OnPointerIdleActivity);
        RemoveHandler(KeyDownEvent, OnKeyIdleActivity);
        RemoveHandler(GotFocusEvent, OnFocusIdleActivity);
        RemoveHandler(LostFocusEvent, OnIdleFocusLost);
        base.OnDetachedFromVisualTree(e);
    }

    /// <summary>
    /// Example of overlapping calls: source A is requested, then B before A's SetSourceAsync
    /// finishes; when A's await returns, _requestedSource is B, so A is not prepared and only B's
    /// call goes on to PrepareAsync.
    /// </summary>
    private async Task SetPlayerSourceAsync(MediaSource? source)
    {
        var player = Player;
        // A request for the reference already requested returns at once, even if that earlier call
        // is still running.
        if (player is null || ReferenceEquals(_requestedSource, source)) return;

        _requestedSource = source;

        try
        {
            await player.SetSourceAsync(source);

            // Both the player and the request are rechecked after the await, since either could
            // have changed while it ran.
            if (ReferenceEquals(Player, player) && ReferenceEquals(_requestedSource, source))
                await player.PrepareAsync();
        }
        catch
        {
            // Only the failing request resets the marker, so a retry with the same source isn't
            // dropped as a repeat and a newer request made meanwhile stays in place. The exception
            // then goes to the caller, which logs it on attach, detach and template sync.
            if (ReferenceEquals(_requestedSource, source))
                _requestedSource = null;

            throw;
        }
    }

    /// <summary>
    /// End of playback resets the same state as a stop: not paused-active, idle handling off and
    /// the overlay not idle.
    /// </summary>
    private void PlayerMediaPlaybackCompleted(object? sender, EventArgs e)
    {
        IsMediaActive = false;
        IsOverlayIdleEnabled = false;
        IsOverlayIdle = false;
        IsPaused = true;
    }

    /// <summary>
    /// Starting playback turns idle handling on; from then on each tick compares the time against
    /// _lastActivityTime.
    /// </summary>
    private void PlayerOnMediaStarted(object? sender, EventArgs e)
    {
        IsPaused = false;
        IsMediaActive = true;
        IsOverlayIdleEnabled = true;
    }

    /// <summary>
    /// Also requests a repaint of the presenter after the state reset.
    /// </summary>
    private void PlayerOnMediaStopped(object? sender, EventArgs e)
    {
        IsPaused = true;
        IsMediaActive = false;
        IsOverlayIdleEnabled = false;
        IsOverlayIdle = false;
        _presenter?.InvalidateVisual();
    }

    /// <summary>
    /// Only IsPaused changes; IsMediaActive stays true, so stop, mute, looping and skip remain
    /// available while paused.
    /// </summary>
    private void PlayerOnMediaPaused(object? sender, EventArgs e)
    {
        IsPaused = true;
    }

    #region Commands

    #region Utilities

    /// <summary>
    /// ICommand that runs a parameterless action and a predicate on the UI thread and raises
    /// CanExecuteChanged whenever the watched object reports any property change.
    /// </summary>
    private class InteractiveCommand : ICommand, IDisposable
    {
        private readonly Func<object?, bool> _canExecute;
        private readonly Action _action;
        private bool _isDisposed;
        private readonly INotifyPropertyChanged? _watchedObject;

        public InteractiveCommand(Action action, Func<object?, bool>? canExecute = null,
            INotifyPropertyChanged? objectWatch = null)
        {
            _action = action;
            // Without a predicate the command is always executable until disposed.
            _canExecute = canExecute ?? (_ => true);

            if (objectWatch != null)
            {
                _watchedObject = objectWatch;
                objectWatch.PropertyChanged += WatchedObjectPropertyChanged;
            }
        }

        private void WatchedObjectPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        public event EventHandler? CanExecuteChanged;

        /// <summary>
        /// Dispatcher.UIThread.Invoke runs synchronously, directly when already on the UI thread,
        /// so result is set before it is returned. The parameter reaches the predicate, but Execute
        /// ignores it.
        /// </summary>
        public bool CanExecute(object? parameter)
        {
            if (_isDisposed) return false;

            var result = false;
            Dispatcher.UIThread.Invoke(() => result = _canExecute(parameter));
            return result;
        }

        public void Execute(object? parameter)
        {
            if (_isDisposed) return;
            Dispatcher.UIThread.Invoke(() => _action());
        }

        private void RaiseCanExecuteChanged()
        {
            if (_isDisposed) return;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Idempotent; after disposal CanExecute returns false, Execute does nothing and no more
        /// CanExecuteChanged events are raised.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            if (_watchedObject is not null)
                _watchedObject.PropertyChanged -= WatchedObjectPropertyChanged;
        }
    }

    /// <summary>
    /// Play/pause is available while media is active and also as soon as any Source is set, before
    /// playback has started.
    /// </summary>
    private bool CanExecutePlayPause(object? arg)
    {
        return IsMediaActive || Source is not null ||
               (Source is StreamSource { IsSeekable: true });
    }

    /// <summary>
    /// Skipping needs active media that the player reports as seekable; IsSeekable arrives through
    /// DispatchedPlayerPropertyChanged.
    /// </summary>
    private bool CanExecuteSkipBackward(object? arg)
    {
        return IsMediaActive && IsSeekable;
    }

    private bool CanExecuteSkipForward(object? arg)
    {
        return IsMediaActive && IsSeekable;
    }

    /// <summary>
    /// Looping, stop and mute are available only while media is active.
    /// </summary>
    private bool CanExecuteIsLoopingEnabled(object? arg)
    {
        return IsMediaActive;
    }

    private bool CanExecuteStop(object? arg)
    {
        return IsMediaActive;
    }

    private bool CanExecuteMute(object? arg)
    {
        return IsMediaActive;
    }

    #endregion

    /// <summary>
    /// Backing fields for the settable direct properties; each command field is filled once in the
    /// constructor.
    /// </summary>
    private bool _isOverlayTimeoutEnabled;
    private ICommand? _muteCommand;
    private ICommand? _playPauseCommand;
    private ICommand? _stopCommand;
    private ICommand? _skipForwardCommand;
    private ICommand? _skipBackwardCommand;
    private ICommand? _isLoopingEnabledCommand;

    /// <summary>
    /// Goes through Position so OnPropertyChanged forwards the seek. Example: at 00:01:00 with the
    /// default SkipTime of 10 s, the new Position is 00:01:10.
    /// </summary>
    private void DoSkipForward()
    {
        Position += SkipTime;
    }

    /// <summary>
    /// Same path as DoSkipForward: with the default SkipTime, 00:01:00 becomes 00:00:50.
    /// </summary>
    private void DoSkipBackward()
    {
        Position -= SkipTime;
    }

    /// <summary>
    /// Chooses by the control's IsPaused, not the player's. The returned tasks are not awaited, and
    /// IsPaused flips later when MediaStarted or MediaPaused is raised.
    /// </summary>
    private void DoPlayPause()
    {
        if (Player is null)
            return;

        if (!IsPaused)
            Player.PauseAsync();
        else
            Player.PlayAsync();
    }

    /// <summary>
    /// The control's state is reset at once rather than waiting for MediaStopped, and the stop task
    /// is not awaited.
    /// </summary>
    private void DoStop()
    {
        if (Player is null)
            return;
        IsPaused = true;
        IsMediaActive = false;
        IsOverlayIdleEnabled = false;
        IsOverlayIdle = false;
        Player.StopAsync();
    }

    /// <summary>
    /// Toggles relative to the control's IsMuted, then reads back the value the player actually
    /// holds.
    /// </summary>
    private void DoMute()
    {
        if (Player is null)
            return;

        Player.IsMuted = !IsMuted;
        IsMuted = Player?.IsMuted ?? false;
    }

    /// <summary>
    /// Writing IsLoopingEnabled raises OnPropertyChanged, which forwards the value to the player
    /// again; that second write carries the value just read from the player.
    /// </summary>
    private void DoIsLoopingEnabled()
    {
        if (Player is null)
            return;

        Player.IsLoopingEnabled = !IsLoopingEnabled;
        IsLoopingEnabled = Player?.IsLoopingEnabled ?? false;
    }

    #endregion
}
